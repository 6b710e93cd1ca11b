// Stands in for AndroidX Core (compat helpers, notifications written to the device log), DrawerLayout,
// CoordinatorLayout and WorkManager (enqueued work kept in the device's data folder, run on the thread pool).
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using StandIn;

namespace AndroidX.Core.App
{
    using View = Android.Views.View;

    public partial class ActivityCompat : Java.Lang.Object
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }

    public partial class ActivityOptionsCompat : Java.Lang.Object
    {
        ActivityOptionsCompat() { }
        /// <summary>
        /// The options are always empty here and the shared element and its name are never read.
        /// AndroidX builds options that run a shared-element transition for that view.
        /// </summary>
        public static ActivityOptionsCompat MakeSceneTransitionAnimation(Android.App.Activity activity, View sharedElement, string sharedElementName) => new();
        public Bundle ToBundle() => new();
    }

    public partial class NotificationCompat : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification _n = new();
            public Builder(Context context, string channelId) { _n.Extras.PutString(ChannelKey, channelId); }
            /// <summary>
            /// The icon is dropped here. AndroidX stores it as the notification's small icon, which
            /// the status bar shows.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { _n.Extras.PutString(Android.App.Notification.ExtraTitle, title); return this; }
            public Builder SetContentText(string text) { _n.Extras.PutString(Android.App.Notification.ExtraText, text); return this; }
            /// <summary>
            /// The intent is not kept in this stub, so tapping a notification opens nothing.
            /// AndroidX stores it and sends it when the notification is tapped.
            /// </summary>
            public Builder SetContentIntent(Android.App.PendingIntent intent) => this;
            /// <summary>
            /// Ignored here. AndroidX sets the flag that removes the notification once it is
            /// tapped.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Android.App.Notification Build() => _n;
        }
        internal const string ChannelKey = "android.channelId";
    }

    public partial class NotificationChannelCompat : Java.Lang.Object
    {
        NotificationChannelCompat() { }
        internal string Id, Name;
        internal int Importance;
        internal bool Vibration;

        public partial class Builder : Java.Lang.Object
        {
            readonly NotificationChannelCompat _c = new();
            public Builder(string id, int importance) { _c.Id = id; _c.Importance = importance; }
            public Builder SetName(string name) { _c.Name = name; return this; }
            public Builder SetVibrationEnabled(bool vibration) { _c.Vibration = vibration; return this; }
            public NotificationChannelCompat Build() => _c;
        }
    }

    // Channels belong to the app (kept for the run); a notification is written to the device log with what its
    // channel makes of it: sound from default importance up, vibration as the channel was made.
    public partial class NotificationManagerCompat : Java.Lang.Object
    {
        public const int ImportanceLow = 2;
        public const int ImportanceDefault = 3;
        static readonly Dictionary<string, NotificationChannelCompat> Channels = new();
        NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Context context) => new();
        /// <summary>
        /// A second channel with an id already in use is dropped whole here. Android keeps the
        /// existing channel but takes the new name.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannelCompat channel) { lock (Channels) Channels.TryAdd(channel.Id, channel); }

        public void Notify(int id, Android.App.Notification notification)
        {
            var e = notification.Extras;
            NotificationChannelCompat c;
            lock (Channels) c = Channels.GetValueOrDefault(e.GetString(NotificationCompat.ChannelKey) ?? "");
            if (c == null) { Device.Log($"notification #{id}: not posted, no channel {e.GetString(NotificationCompat.ChannelKey)}"); return; }
            Device.Log($"notification #{id}: {e.GetString(Android.App.Notification.ExtraTitle)}: {e.GetString(Android.App.Notification.ExtraText)}"
                + $" ({(c.Importance >= ImportanceDefault ? "sound" : "silent")}{(c.Vibration ? ", vibrate" : "")})");
        }
    }
}

namespace AndroidX.Core.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
        public static int GetColor(Context context, int id) => context.GetColor(id);
    }
}

namespace AndroidX.Core.Content.Resources
{
    public partial class ResourcesCompat : Java.Lang.Object
    {
        public static Typeface GetFont(Context context, int id) => Res.File(id) != null
            ? Typeface.Create(Res.Name(id), TypefaceStyle.Normal)
            : throw new Android.Content.Res.Resources.NotFoundException($"Font resource ID #0x{id:x} could not be retrieved.");
    }
}

namespace AndroidX.Core.Text
{
    public partial class HtmlCompat : Java.Lang.Object
    {
        public const int FromHtmlModeLegacy = 0;

        // As Html.fromHtml in legacy mode: <br> breaks the line, a paragraph or block ends with a blank line, tags go.
        public static ISpanned FromHtml(string source, int flags)
        {
            // flags is never read, so legacy spacing is always produced. AndroidX's compact mode
            // would separate blocks with a single line break.
            var s = Regex.Replace(source ?? "", @"\s+", " ");
            s = Regex.Replace(s, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"</?(p|div|h[1-6]|blockquote|ul|ol)\b[^>]*>", "\n\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<li\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            s = WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", ""));
            return new Spanned(Regex.Replace(s, @" *\n *", "\n").Replace("\n\n\n", "\n\n").Trim('\n', ' '));
        }

        /// <summary>
        /// Only the plain text survives here. AndroidX's result keeps bold, italics, links and the
        /// like as spans over that text.
        /// </summary>
        sealed class Spanned(string text) : Java.Lang.Object, ISpanned
        {
            public override string ToString() => text;
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    using View = Android.Views.View;

    // The first child is the content; the children after it are drawers (INVISIBLE while closed, as on a phone).
    [Register("androidx/drawerlayout/widget/DrawerLayout")]
    public partial class DrawerLayout : ViewGroup
    {
        readonly List<IDrawerListener> _listeners = new();
        bool _open;
        public DrawerLayout(Context context) : base(context) { }
        /// <summary>
        /// The drawer is taken to be the last child here. AndroidX finds drawers by their layout
        /// gravity.
        /// </summary>
        View Drawer => ChildCount > 1 ? GetChildAt(ChildCount - 1) : null;

        protected override void OnFinishInflate() { base.OnFinishInflate(); if (Drawer is { } d) d.Visibility = ViewStates.Invisible; }
        /// <summary>
        /// The gravity is not read here. AndroidX asks about the drawer at that edge.
        /// </summary>
        public bool IsDrawerOpen(int drawerGravity) => _open;
        public void OpenDrawer(int gravity) => SetOpen(true);
        public void CloseDrawer(int gravity) => SetOpen(false);
        public void Close() => SetOpen(false);
        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);

        void SetOpen(bool open)
        {
            if (_open == open || Drawer is not { } d) return;
            _open = open;
            d.Visibility = open ? ViewStates.Visible : ViewStates.Invisible;
            foreach (var l in _listeners.ToList()) if (open) l.OnDrawerOpened(d); else l.OnDrawerClosed(d);
        }

        public partial interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    [Register("androidx/coordinatorlayout/widget/CoordinatorLayout")]
    public partial class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
    }
}

namespace AndroidX.Work
{
    public abstract partial class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams) { ApplicationContext = appContext; }
        public Context ApplicationContext { get; }

        public partial class Result : Java.Lang.Object
        {
            readonly string _name;
            Result(string name) { _name = name; }
            public static Result InvokeSuccess() => new("SUCCESS");
            public static Result InvokeFailure() => new("FAILURE");
            public static Result InvokeRetry() => new("RETRY");
            public override string ToString() => _name;
        }
    }

    public abstract partial class Worker : ListenableWorker
    {
        public Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }
        public abstract Result DoWork();
    }

    public sealed partial class WorkerParameters : Java.Lang.Object { internal WorkerParameters() { } }

    public abstract partial class WorkRequest : Java.Lang.Object
    {
        internal WorkRequest(Type worker, TimeSpan interval) { Worker = worker; Interval = interval; }
        internal readonly Type Worker;
        internal readonly TimeSpan Interval;
    }

    public sealed partial class PeriodicWorkRequest : WorkRequest
    {
        PeriodicWorkRequest(Type worker, TimeSpan interval) : base(worker, interval) { }

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly Type _worker;
            readonly TimeSpan _interval;
            Builder(Type worker, TimeSpan interval) { _worker = worker; _interval = interval; }
            public static Builder From<TWorker>(TimeSpan repeatInterval) where TWorker : ListenableWorker => new(typeof(TWorker), repeatInterval);
            // WorkManager's minimum period is 15 minutes.
            public WorkRequest Build() => new PeriodicWorkRequest(_worker, _interval < TimeSpan.FromMinutes(15) ? TimeSpan.FromMinutes(15) : _interval);
        }
    }

    // The queue is a file of the device (one "worker type<TAB>period minutes" a line); each work runs on the pool
    // once when enqueued and again each time the host asks (RunAllNow), standing in for its period.
    public partial class WorkManager : Java.Lang.Object
    {
        static readonly WorkManager Instance = new();
        static readonly object Gate = new();
        WorkManager() { }
        static string QueueFile => Path.Combine(Device.DataDir, "workmanager.tsv");

        public static WorkManager GetInstance(Context context) => Instance;

        public void Enqueue(WorkRequest request)
        {
            lock (Gate) File.AppendAllText(QueueFile, $"{request.Worker.FullName}\t{request.Interval.TotalMinutes}\n");
            Run(request.Worker.FullName);
        }

        /// Stand-in (host): runs every enqueued work now; the task ends when all have run.
        public static Task RunAllNow()
        {
            string[] lines;
            lock (Gate) lines = File.Exists(QueueFile) ? File.ReadAllLines(QueueFile) : [];
            return Task.WhenAll(lines.Where(l => l.Length > 0).Select(l => Run(l.Split('\t')[0])));
        }

        static Task Run(string workerName) => Task.Run(() =>
        {
            try
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(workerName)).FirstOrDefault(t => t != null)
                    ?? throw new TypeLoadException("no worker class " + workerName);
                var worker = (Worker)Activator.CreateInstance(type, Android.App.Application.Context, new WorkerParameters());
                Device.Log($"work: {type.Name} {worker.DoWork()}");
            }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException { InnerException: { } inner }) e = inner;
                Device.Log($"work: {workerName} FAILURE ({e.GetType().Name}: {e.Message})");
            }
        });
    }
}
