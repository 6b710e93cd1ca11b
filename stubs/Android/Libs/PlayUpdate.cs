// Stands in for Google Play In-App Updates (Xamarin.Google.Android.Play.App.Update) and the Play services Task it answers with: the store always answers "no update available".
namespace Android.Gms.Tasks
{
    public partial interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    // A task that has already succeeded: its listeners hear of it on the main thread.
    public partial class Task : Java.Lang.Object
    {
        readonly Java.Lang.Object _result;
        internal Task(Java.Lang.Object result) { _result = result; }
        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            StandIn.Device.Post(() => listener.OnSuccess(_result));
            return this;
        }
    }
}

namespace Xamarin.Google.Android.Play.Core.AppUpdate
{
    public static partial class AppUpdateManagerFactory
    {
        public static IAppUpdateManager Create(global::Android.Content.Context context) => new AppUpdateManager();
    }

    public partial interface IAppUpdateManager
    {
        global::Android.Gms.Tasks.Task AppUpdateInfo { get; }
        bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, global::Android.App.Activity activity, int requestCode);
    }

    sealed partial class AppUpdateManager : Java.Lang.Object, IAppUpdateManager
    {
        public global::Android.Gms.Tasks.Task AppUpdateInfo => new(new AppUpdateInfo());
        public bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, global::Android.App.Activity activity, int requestCode)
        {
            StandIn.Device.Log($"update: update flow started (type {appUpdateType})");
            // This only logs and returns true. No update screen opens and the activity never
            // receives a result for requestCode, unlike Play, which launches the update flow.
            return true;
        }
    }

    public partial class AppUpdateInfo : Java.Lang.Object
    {
        public int UpdateAvailability() => Install.Model.UpdateAvailability.UpdateNotAvailable;
        public bool IsUpdateTypeAllowed(int appUpdateType) => false;
    }
}

namespace Xamarin.Google.Android.Play.Core.AppUpdate.Install.Model
{
    public static partial class UpdateAvailability
    {
        public const int Unknown = 0, UpdateNotAvailable = 1, UpdateAvailable = 2;
    }

    public static partial class AppUpdateType
    {
        public const int Flexible = 0, Immediate = 1;
    }
}
