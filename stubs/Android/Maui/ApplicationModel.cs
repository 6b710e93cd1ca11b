// Stands in for the Android side of .NET MAUI Essentials (Microsoft.Maui.ApplicationModel, .Communication, Networking,
// Storage, Devices): answered by the stand-in device (its main thread, manifest, data folder, connectivity, log).
using System.Xml.Linq;
using Android.Content.PM;
using StandIn;

namespace Microsoft.Maui.ApplicationModel
{
    public static partial class MainThread
    {
        public static bool IsMainThread => Device.IsMainThread;
        public static void BeginInvokeOnMainThread(Action action) { if (Device.IsMainThread) action(); else Device.Post(action); }
    }

    public static partial class Platform
    {
        public static Android.Content.Context AppContext => Android.App.Application.Context;
        public static Android.App.Activity CurrentActivity => Device.TopActivity;
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public static partial class AppInfo
    {
        static XElement _manifest;
        static XElement Manifest => _manifest ??= LoadManifest();
        static XElement LoadManifest()
        {
            var file = Path.Combine(Path.GetDirectoryName(Res.Folder), "Properties", "AndroidManifest.xml");
            return File.Exists(file) ? XDocument.Load(file).Root : new XElement("manifest");
        }
        static string Android(XElement e, string name) => e?.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

        public static string PackageName => Manifest.Attribute("package")?.Value ?? Res.App?.GetName().Name;
        /// <summary>
        /// The version name is read from the project's manifest file and falls back to "1.0". MAUI
        /// asks the package manager for the installed package's version name.
        /// </summary>
        public static string VersionString => Android(Manifest, "versionName") ?? "1.0";
        public static string Name => Res.Text(Android(Manifest.Element("application"), "label") ?? "@string/app_name");
    }

    public static partial class VersionTracking
    {
        static readonly Lazy<bool> First = new(() =>
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences(AppInfo.PackageName + ".microsoft.maui.essentials.versiontracking", default);
            var versions = prefs.GetString("VersionTracking.Versions", null);
            if (versions?.Split('|').Contains(AppInfo.VersionString) != true)
                prefs.Edit().PutString("VersionTracking.Versions", versions == null ? AppInfo.VersionString : versions + "|" + AppInfo.VersionString).Apply();
            return versions == null;
        });
        public static bool IsFirstLaunchEver => First.Value;
    }

    public static partial class Browser
    {
        /// <summary>
        /// Nothing is launched: the view intent is written to the device log and true comes back.
        /// MAUI starts a browser activity for the address.
        /// </summary>
        public static Task<bool> OpenAsync(string uri)
        {
            Device.Log($"intent: action=android.intent.action.VIEW data={uri} (browser)");
            return Task.FromResult(true);
        }
    }

    public partial class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public static partial class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Device.Log($"intent: action=android.intent.action.SENDTO data=mailto: to={string.Join(",", message.To)} subject={message.Subject} body={message.Body}");
            return Task.CompletedTask;
        }
    }

    public partial class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new();
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }
    public enum ConnectionProfile { Unknown = 0, Bluetooth = 1, Cellular = 2, Ethernet = 3, WiFi = 4 }

    public partial class ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles) : EventArgs
    {
        public NetworkAccess NetworkAccess { get; } = access;
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; } = profiles;
    }

    public static partial class Connectivity
    {
        static EventHandler<ConnectivityChangedEventArgs> _changed;
        static bool _hooked;
        public static NetworkAccess NetworkAccess => Device.Online ? NetworkAccess.Internet : NetworkAccess.None;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => Device.Online ? [ConnectionProfile.WiFi] : [];
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                _changed += value;
                if (_hooked) return;
                _hooked = true;
                Device.ConnectivityChanged += _ => _changed?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
            }
            remove => _changed -= value;
        }
    }
}

namespace Microsoft.Maui.Storage
{
    public static partial class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Device.DataDir, "files")).FullName;
    }
}

namespace Microsoft.Maui.Devices
{
    public static partial class DeviceInfo
    {
        public static string Manufacturer => Android.OS.Build.Manufacturer;
        public static string Model => Android.OS.Build.Model;
        public static Version Version => new(Android.OS.Build.VERSION.Release + ".0");
    }

    public enum DisplayOrientation { Unknown = 0, Portrait = 1, Landscape = 2 }

    public readonly partial struct DisplayInfo(DisplayOrientation orientation)
    {
        public DisplayOrientation Orientation { get; } = orientation;
    }

    public partial class DisplayInfoChangedEventArgs(DisplayInfo info) : EventArgs
    {
        public DisplayInfo DisplayInfo { get; } = info;
    }

    public static partial class DeviceDisplay
    {
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
    }
}
