/*
 * Shows the about screen: the layout is inflated and filled with the app name and the version
 * string, and once the view exists a menu provider is added to the host activity that empties its
 * options menu.
 */
using Android.Views;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Microsoft.Maui.ApplicationModel;

namespace Wordpress.Fragments;

/// <summary>
/// About screen: the app's name and version.
/// </summary>
public class AboutUs : Fragment
{
    public static AboutUs NewInstance()
    {
        return new AboutUs { Arguments = new Bundle() };
    }

    public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        // With a null inflater, view is null, the lookups are skipped and null is returned.
        var view = inflater?.Inflate(Resource.Layout.fragment_about, null);
        var appName = view?.FindViewById<TextView>(Resource.Id.txt_appName);
        var version = view?.FindViewById<TextView>(Resource.Id.txt_version);
        if (appName != null) appName.Text = AppParams.AppName;
        if (version != null) version.Text = AppInfo.VersionString;
        return view;
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        // As on the other drawer screens, a provider that clears the menu hides the options items.
        MainThread.BeginInvokeOnMainThread(() => RequireActivity().AddMenuProvider(new ShowMenu()));
    }

    private class ShowMenu : Java.Lang.Object, IMenuProvider
    {
        public void OnCreateMenu(IMenu? menu, MenuInflater inflater)
        {
            // Removes items already in the menu; a null menu is ignored.
            menu?.Clear();
        }

        public bool OnMenuItemSelected(IMenuItem item)
        {
            // False reports the item as unhandled, so other handlers still get it.
            return false;
        }
    }
}
