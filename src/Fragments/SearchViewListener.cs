/*
 * Handles expanding and collapsing of the search menu item: expansion is allowed, and collapsing
 * pops the activity's back stack, closing the search result screen.
 */
using Android.Views;
using AndroidX.Fragment.App;

namespace Wordpress.Fragments;

public class SearchViewListener : Java.Lang.Object, IMenuItemOnActionExpandListener
{
    private readonly FragmentActivity _context;

    public SearchViewListener(FragmentActivity pContext)
    {
        _context = pContext;
    }

    public bool OnMenuItemActionCollapse(IMenuItem item)
    {
        _context?.SupportFragmentManager.PopBackStack();
        return true;
    }

    public bool OnMenuItemActionExpand(IMenuItem item)
    {
        return true;
    }
}
