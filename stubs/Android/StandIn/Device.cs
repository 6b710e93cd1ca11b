// Stands in for the phone itself: the main thread and its looper, the device log, recorded errors, connectivity,
// the activity stack and the windows on top of it, and the start of the app (the part Android's zygote and
// ActivityManager play).
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Reflection;
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Views;

namespace StandIn
{
    public static partial class Device
    {
        sealed record Item(Action Run, long Due, long Seq);
        public sealed record Error(string Type, string Message, string Frame, bool Uncaught);

        static readonly object Gate = new();
        static readonly List<Item> Queue = new();
        static readonly List<string> LogLines = new();
        static readonly List<Error> Errors = new();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static long _seq, _http, _asyncVoid;
        static Thread _main;
        static string _dataDir;
        static bool _online = true;
        static MeterListener _meters;
        [ThreadStatic] static bool _inFirstChance;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Exception, object> Seen = new();

        public static Assembly App { get; private set; }
        public static Application Application { get; internal set; }
        public static bool IsMainThread => _main == null || Thread.CurrentThread == _main;
        internal static long Now => Clock.ElapsedMilliseconds;

        public static string DataDir
        {
            get => _dataDir ??= Directory.CreateDirectory(Environment.GetEnvironmentVariable("STANDIN_DATA_DIR")
                ?? Path.Combine(Path.GetTempPath(), "standin-device")).FullName;
            set => _dataDir = Directory.CreateDirectory(value).FullName;
        }

        public static bool Online
        {
            get => _online;
            set { if (_online == value) return; _online = value; Log(value ? "network: online" : "network: offline"); Post(() => ConnectivityChanged?.Invoke(value)); }
        }
        public static event Action<bool> ConnectivityChanged;

        // ---- looper ----
        public static void Post(Action action, long delayMs = 0)
        {
            lock (Gate) { Queue.Add(new Item(action, Now + Math.Max(0, delayMs), _seq++)); Monitor.PulseAll(Gate); }
        }

        static Item TakeDue(long until)
        {
            lock (Gate)
            {
                Item best = null;
                foreach (var i in Queue) if (i.Due <= until && (best == null || i.Due < best.Due || i.Due == best.Due && i.Seq < best.Seq)) best = i;
                if (best != null && best.Due <= Now) { Queue.Remove(best); return best; }
                return null;
            }
        }

        static bool RunOne()
        {
            var item = TakeDue(Now);
            if (item == null) return false;
            try { item.Run(); }
            catch (Exception e) { Uncaught(e); }
            return true;
        }

        /// Records an error the device met on the app's behalf (an unknown layout tag...), without a crash.
        internal static void Report(Exception e)
        {
            lock (Errors) Errors.Add(new Error(e.GetType().FullName, e.Message, AppFrame(new StackTrace(1, true)) ?? "", false));
        }

        internal static void Uncaught(Exception e)
        {
            if (e is TargetInvocationException { InnerException: { } inner }) e = inner;
            lock (Errors) Errors.Add(new Error(e.GetType().FullName, e.Message, AppFrame(new StackTrace(e, true)) ?? "", true));
            Log($"crash: {e.GetType().Name}: {e.Message}");
        }

        /// Runs the looper until the app is idle: nothing due (with includeDelayed, nothing due before the limit either),
        /// no HTTP request in flight, no async void method of the app running, no queued pool work, for a short quiet time.
        public static bool RunUntilIdle(TimeSpan limit, bool includeDelayed = true)
        {
            var end = Now + (long)limit.TotalMilliseconds;
            long quietSince = -1;
            while (Now < end)
            {
                if (RunOne()) { quietSince = -1; continue; }
                bool pending;
                lock (Gate) pending = Queue.Exists(i => i.Due <= (includeDelayed ? end : Now));
                var busy = pending || Busy != null;
                if (busy) quietSince = -1;
                else if (quietSince < 0) quietSince = Now;
                else if (Now - quietSince >= 200) return true;
                Wait(Math.Min(20, end - Now));
            }
            return false;
        }

        /// What keeps the device from idle now (HTTP requests, async void methods, pool work), or null.
        public static string Busy
        {
            get
            {
                var parts = new List<string>();
                if (Interlocked.Read(ref _http) > 0) parts.Add($"{_http} http request(s)");
                if (Interlocked.Read(ref _asyncVoid) > 0) parts.Add($"{_asyncVoid} async method(s)");
                if (ThreadPool.PendingWorkItemCount > 0) parts.Add($"{ThreadPool.PendingWorkItemCount} pool item(s)");
                return parts.Count == 0 ? null : string.Join(", ", parts);
            }
        }

        /// Runs the looper for the given time (the host's `wait`).
        public static void RunFor(TimeSpan time)
        {
            var end = Now + (long)time.TotalMilliseconds;
            while (Now < end) if (!RunOne()) Wait(Math.Min(20, end - Now));
        }

        static void Wait(long ms)
        {
            if (ms <= 0) return;
            lock (Gate)
            {
                var next = Queue.Count == 0 ? long.MaxValue : Queue.Min(i => i.Due);
                var wait = Math.Min(ms, next - Now);
                if (wait > 0) Monitor.Wait(Gate, (int)wait);
            }
        }

        sealed class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Exception error = null;
                Device.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
                if (error != null) throw error;
            }
            public override void OperationStarted() => Interlocked.Increment(ref _asyncVoid);
            public override void OperationCompleted() => Interlocked.Decrement(ref _asyncVoid);
            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- log and errors ----
        public static void Log(string line)
        {
            lock (LogLines) LogLines.Add(line?.Replace("\r", "").Replace("\n", "\\n"));
        }

        public static List<string> TakeLog()
        {
            lock (LogLines) { var l = LogLines.ToList(); LogLines.Clear(); return l; }
        }

        public static List<Error> TakeErrors()
        {
            lock (Errors) { var l = Errors.ToList(); Errors.Clear(); return l; }
        }

        static void FirstChance(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            if (_inFirstChance || App == null) return;
            _inFirstChance = true;
            try
            {
                if (Seen.TryGetValue(e.Exception, out _)) return;
                Seen.Add(e.Exception, null);
                var trace = new StackTrace(1, true);
                var frame = AppFrame(trace);
                // What a library throws and catches inside itself (AngleSharp probing encodings) is not the app's.
                if (frame == null || trace.GetFrames().TakeWhile(f => f.GetMethod()?.DeclaringType?.Assembly != App)
                        .Any(f => f.GetMethod()?.DeclaringType?.Assembly.GetName().Name?.StartsWith("AngleSharp") == true)) return;
                var err = new Error(e.Exception.GetType().FullName, e.Exception.Message, frame, false);
                lock (Errors) if (!Errors.Contains(err)) Errors.Add(err);
            }
            catch { }
            finally { _inFirstChance = false; }
        }

        static string AppFrame(StackTrace trace)
        {
            foreach (var f in trace.GetFrames())
            {
                var m = f.GetMethod();
                if (m?.DeclaringType?.Assembly != App) continue;
                var t = m.DeclaringType;
                while (t.DeclaringType != null && t.Name.StartsWith('<')) t = t.DeclaringType;
                var name = m.Name == "MoveNext" && m.DeclaringType.Name.StartsWith('<') ? m.DeclaringType.Name : m.Name;
                if (name.StartsWith('<')) { var inner = name.TrimStart('<'); name = inner[..inner.IndexOf('>')] + (name.Contains("b__") ? " (lambda)" : ""); }
                var file = f.GetFileName();
                return $"{t.FullName}.{name}" + (file != null ? $" ({Path.GetFileName(file)}:{f.GetFileLineNumber()})" : "");
            }
            return null;
        }

        // ---- boot ----
        /// Starts the app as a phone does: the [Application] class, then the MainLauncher activity. The calling thread
        /// becomes the main thread; pump it with RunUntilIdle / RunFor.
        public static void Boot(Assembly app, string dataDir)
        {
            App = app;
            Res.App = app;
            if (dataDir != null) DataDir = dataDir;
            _main = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperContext());
            AppDomain.CurrentDomain.FirstChanceException += FirstChance;
            _meters = new MeterListener
            {
                InstrumentPublished = (i, l) => { if (i.Meter.Name == "System.Net.Http" && i.Name == "http.client.active_requests") l.EnableMeasurementEvents(i); }
            };
            _meters.SetMeasurementEventCallback<long>((_, v, _, _) => Interlocked.Add(ref _http, v));
            _meters.Start();
            Registry.Add(app);
            var appType = app.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(Application)) && t.IsDefined(typeof(ApplicationAttribute), false));
            var application = appType == null ? new Application()
                : (Application)(appType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, [typeof(nint), typeof(Android.Runtime.JniHandleOwnership)]) is { } c
                    ? c.Invoke([(nint)0, Android.Runtime.JniHandleOwnership.DoNotTransfer]) : Activator.CreateInstance(appType, true));
            Application = application;
            Try(application.OnCreate);
            var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>() is { MainLauncher: true });
            if (launcher == null) { Log("boot: no MainLauncher activity"); return; }
            var intent = new Intent(application, launcher);
            intent.SetAction(Intent.ActionMain).AddFlags(ActivityFlags.NewTask);
            application.StartActivity(intent);
        }

        static void Try(Action a) { try { a(); } catch (Exception e) { Uncaught(e); } }

        /// A VIEW intent for url, as a tapped link elsewhere would send (deep links through [IntentFilter]).
        public static void OpenUrl(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            intent.AddCategory(Intent.CategoryBrowsable).AddFlags(ActivityFlags.NewTask);
            (Application ?? Application.Context).StartActivity(intent);
        }

        // ---- activities ----
        internal static readonly List<Activity> Stack = new();
        public static IReadOnlyList<Activity> Activities => Stack;
        public static Activity TopActivity => Stack.LastOrDefault(a => !a.IsFinishing) ?? Stack.LastOrDefault();

        // ---- windows on top (dialogs, sheets) and the open popup menu ----
        internal static readonly List<Dialog> Shown = new();
        /// A dialog lies in its activity's window, so an activity started on top covers it until it is on top again.
        public static IReadOnlyList<Dialog> Windows => Shown.Where(d => d.Context is not Activity a || a == TopActivity).ToList();
        public static IMenu Popup { get; private set; }
        static Func<IMenuItem, bool> _popupSelect;
        public static void ShowPopup(IMenu menu, Func<IMenuItem, bool> onSelect) { Popup = menu; _popupSelect = onSelect; }
        public static void DismissPopup() { Popup = null; _popupSelect = null; }
        public static bool SelectPopupItem(IMenuItem item)
        {
            var select = _popupSelect;
            DismissPopup();
            return select?.Invoke(item) ?? false;
        }

        /// The options menu of the top activity (built by its OnCreateOptionsMenu / menu providers).
        public static IMenu OptionsMenu => TopActivity?.OptionsMenu;
        public static bool SelectOption(IMenuItem item) => TopActivity?.OnMenuItemSelected(0, item) ?? false;

        /// The back button: closes the popup menu, else the top window, else goes to the top activity.
        public static void Back()
        {
            if (Popup != null) { DismissPopup(); return; }
            if (Windows.Count > 0) { Windows[^1].OnBackPressed(); return; }
            TopActivity?.OnBackPressed();
        }
    }
}
