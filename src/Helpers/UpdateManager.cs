using Microsoft.Maui.ApplicationModel;
using Xamarin.Google.Android.Play.Core.AppUpdate;
using Xamarin.Google.Android.Play.Core.AppUpdate.Install.Model;

namespace Wordpress.Helpers;

/// <summary>
/// Asks the store's in-app update service for a newer version and, when there is one, starts its
/// immediate update flow. manaual is 1 when the user asked from the menu: then "no update" is
/// said too; at start (0) nothing is said.
/// </summary>
public class UpdateManager
{
    private readonly Activity _activity;
    private readonly int _requestCode;
    private readonly int _manaual;

    public UpdateManager(Activity activity, int requestCode, int manaual)
    {
        _activity = activity;
        _requestCode = requestCode;
        _manaual = manaual;
    }

    public void CheckForUpdates()
    {
        var appUpdateManager = AppUpdateManagerFactory.Create(_activity);
        appUpdateManager.AppUpdateInfo.AddOnSuccessListener(new UpdateInfoListener(this, appUpdateManager));
    }

    private class UpdateInfoListener : Java.Lang.Object, Android.Gms.Tasks.IOnSuccessListener
    {
        private readonly UpdateManager _owner;
        private readonly IAppUpdateManager _appUpdateManager;

        public UpdateInfoListener(UpdateManager owner, IAppUpdateManager appUpdateManager)
        {
            _owner = owner;
            _appUpdateManager = appUpdateManager;
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            if (result is AppUpdateInfo info && info.UpdateAvailability() == UpdateAvailability.UpdateAvailable &&
                info.IsUpdateTypeAllowed(AppUpdateType.Immediate))
                _appUpdateManager.StartUpdateFlowForResult(info, AppUpdateType.Immediate, _owner._activity, _owner._requestCode);
            else if (_owner._manaual == 1)
                MainThread.BeginInvokeOnMainThread(() =>
                    Toast.MakeText(_owner._activity, Resource.String.no_update, ToastLength.Long)?.Show());
        }
    }
}
