/*
 * Handles the delete-confirmation dialog for one favourite: only the positive button deletes the
 * record by its stored Id, after which the fragment's OnResume is called and a toast confirms the
 * deletion.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Helpers;

namespace Wordpress.Adapters;

public class DialogListener : Java.Lang.Object, IDialogInterfaceOnClickListener
{
    private readonly Activity _context;
    private readonly AndroidX.Fragment.App.Fragment _f;
    private readonly int _postId;

    public DialogListener(AndroidX.Fragment.App.Fragment f, Activity context, int postId)
    {
        _f = f;
        _postId = postId;
        _context = context;
    }

    public async void OnClick(IDialogInterface dialog, int which)
    {
        if (which != (int)DialogButtonType.Positive)
        {
            return;
        }

        try
        {
            await Database.DeleteOneAsync(_postId).ConfigureAwait(false);
            // ConfigureAwait(false) can leave this continuation off the UI thread, so fragment and
            // toast work is posted to the main thread. A failed delete shows nothing.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _f?.OnResume();
                Toast.MakeText(_context ?? Platform.AppContext, Resource.String.deleted, ToastLength.Long)?.Show();
            });
        }
        catch (Exception)
        {
            //ignore
        }
    }
}
