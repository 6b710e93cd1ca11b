// The stand-in device's command interpreter (a phone's hands and eyes): starts the web stand-ins, boots the app on
// its own main thread and runs the host's commands of shared/DESIGN.md, each followed by the looper until idle.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Com.Telerik.Widget.List;
using Google.Android.Material.Navigation;
using StandIn;
using EditText = Android.Widget.EditText;
using SeekBar = Android.Widget.SeekBar;

namespace Host;

public sealed class Shell
{
    static readonly TimeSpan IdleLimit = TimeSpan.FromSeconds(20);
    static Shell _started;
    readonly BlockingCollection<Action> _jobs = new();
    Thread _main;

    public Web.WebServer Web { get; private set; }
    /// The screen as the launcher activity first showed it (the splash), before its timers moved on.
    public string FirstScreen { get; private set; }
    /// True once `quit` ran.
    public bool Ended { get; private set; }

    /// Starts the web stand-ins (CA trusted, proxy set for HttpClient) and boots the app on a main thread of its own.
    /// One device per process: a second call returns the shell already started.
    public static async Task<Shell> StartAsync(string dataDir)
    {
        if (_started != null) return _started;
        // Callers that wait here (a test runner's threads) must not starve the app's pool work on a machine of few cores.
        ThreadPool.GetMinThreads(out var workers, out var io);
        ThreadPool.SetMinThreads(Math.Max(workers, 16), io);
        var web = await global::Web.WebServer.StartAsync();
        using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Add(web.CaCertificate);
        }
        HttpClient.DefaultProxy = new WebProxy(web.ProxyAddress);
        var shell = new Shell { Web = web };
        shell._main = new Thread(() => { foreach (var job in shell._jobs.GetConsumingEnumerable()) job(); }) { IsBackground = true, Name = "main" };
        shell._main.Start();
        shell.FirstScreen = shell.Invoke(() =>
        {
            Device.Boot(typeof(Wordpress.DynamicColor).Assembly, dataDir);
            Device.RunUntilIdle(IdleLimit, false);
            return Screen();
        });
        return _started = shell;
    }

    /// Runs f on the main thread, then the looper until the app is idle (within idle, 20 s by default; with delayed,
    /// also running what is posted to run within that time).
    public T Invoke<T>(Func<T> f, TimeSpan? idle = null, bool delayed = true)
    {
        T Job()
        {
            var r = f();
            Idle(idle ?? IdleLimit, delayed);
            return r;
        }
        if (Thread.CurrentThread == _main) return Job();
        _outside = PoolThreadsInUse;
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        _jobs.Add(() => { try { done.SetResult(Job()); } catch (Exception e) { done.SetException(e); } });
        return done.Task.GetAwaiter().GetResult();
    }

    /// Executes one command line and returns what it prints.
    public string Run(string commandLine)
    {
        var parts = (commandLine ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length == 0) return "";
        var cmd = parts[0].ToLowerInvariant();
        var rest = parts.Length > 1 ? parts[1] : "";
        if (cmd == "quit") { Ended = true; return "bye"; }
        if (cmd == "wait")
            return double.TryParse(rest, System.Globalization.CultureInfo.InvariantCulture, out var s) && s >= 0
                ? Invoke(() => { Device.RunFor(TimeSpan.FromSeconds(s)); return "ok"; }, TimeSpan.Zero) : "error: wait S (seconds)";
        if (cmd == "work")
        {
            var work = Invoke(AndroidX.Work.WorkManager.RunAllNow, TimeSpan.Zero);
            for (var end = DateTime.UtcNow + IdleLimit; !work.IsCompleted && DateTime.UtcNow < end;) Invoke(() => 0, TimeSpan.FromMilliseconds(100));
            return Invoke(() => "ok") + Busy();
        }
        try
        {
            return Invoke(() =>
            {
                // An exception out of the app's handler (a click, say) is the crash it would be on a phone.
                try { return Execute(cmd, rest); }
                catch (Exception e) when (e is not CommandError) { Device.Log($"crash: {e.GetType().Name}: {e.Message}"); return $"crash: {e.GetType().FullName}: {e.Message}"; }
            }) + Busy();
        }
        catch (CommandError e) { return "error: " + e.Message; }
    }

    /// The device's idle, and no pool thread still running app work (a Task.Run body parsing a page, say).
    static void Idle(TimeSpan limit, bool delayed)
    {
        var end = DateTime.UtcNow + limit;
        bool wasBusy;
        do wasBusy = PoolThreadsBusy > 0;
        while (Device.RunUntilIdle(end - DateTime.UtcNow, delayed) && (wasBusy || PoolThreadsBusy > 0) && DateTime.UtcNow < end);
    }

    /// Pool threads in use but not by the app (a test runner's own, the caller waiting here), as the command came.
    static int _outside = int.MaxValue;

    static int PoolThreadsInUse
    {
        get { ThreadPool.GetMaxThreads(out var max, out _); ThreadPool.GetAvailableThreads(out var free, out _); return max - free; }
    }

    static int PoolThreadsBusy => PoolThreadsInUse - (_outside == int.MaxValue ? 0 : _outside);

    static string Busy() => (Device.Busy ?? (PoolThreadsBusy > 0 ? $"{PoolThreadsBusy} pool thread(s) running" : null)) is { } b
        ? $"\n(not idle after {IdleLimit.TotalSeconds:0} s: {b})" : "";

    sealed class CommandError(string message) : Exception(message);

    static string Execute(string cmd, string rest)
    {
        var args = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        string Arg(int i, string usage) => args.Length > i ? args[i] : throw new CommandError("usage: " + usage);
        int Num(string s, string usage) => int.TryParse(s, out var n) ? n : throw new CommandError("usage: " + usage);
        switch (cmd)
        {
            case "screen": return Screen();
            case "tap":
            {
                var v = Find<View>(Arg(0, "tap ID [N]"), args.Length > 1 ? Num(args[1], "tap ID [N]") : 1);
                for (var p = v; p != null; p = p.Parent as View) if (p.PerformClick()) return "ok";
                return $"tapped {v.Describe()}: nothing took the click";
            }
            case "type": Find<EditText>(Arg(0, "type ID TEXT")).Text = args.Length > 1 ? args[1] : ""; return "ok";
            case "search":
            {
                if (rest.Length == 0) throw new CommandError("usage: search TEXT");
                var item = Items(Device.OptionsMenu).FirstOrDefault(i => i.ActionView is SearchView) ?? throw new CommandError("no search item in the options menu");
                if (!item.IsActionViewExpanded) Device.SelectOption(item);
                ((SearchView)item.ActionView).SetQuery(rest, true);
                return "ok";
            }
            case "menu":
                if (rest.Length == 0)
                {
                    var menu = Device.Popup ?? Device.OptionsMenu;
                    var lines = Items(menu, true).Select(i => (i is MenuItem m ? m.Describe() : i.TitleFormatted)).ToList();
                    return lines.Count == 0 ? "(no menu)" : (Device.Popup != null ? "popup menu:\n" : "") + string.Join("\n", lines);
                }
                if (Device.Popup is { } popup) Device.SelectPopupItem(Item(popup, rest));
                else Device.SelectOption(Item(Device.OptionsMenu, rest));
                return "ok";
            case "nav":
            {
                var navView = All(Device.TopActivity?.Window.DecorView).OfType<NavigationView>().FirstOrDefault() ?? throw new CommandError("no drawer (NavigationView) on this screen");
                navView.SelectItem(Item(navView.Menu, rest.Length > 0 ? rest : throw new CommandError("usage: nav ITEM")).ItemId);
                return "ok";
            }
            case "back": Device.Back(); return "ok";
            case "end": return Find<RadListView>(Arg(0, "end ID")).ScrollToEnd() ? "ok" : "ok (nothing more to load)";
            case "pull": return Find<RadListView>(Arg(0, "pull ID")).PullToRefresh() ? "ok" : "ok (nothing refreshed)";
            case "page": Find<ViewPager2>(Arg(0, "page ID N")).SetCurrentItem(Num(Arg(1, "page ID N"), "page ID N"), true); return "ok";
            case "swipe":
            {
                var list = Find<RecyclerView>(Arg(0, "swipe ID N"));
                var n = Num(Arg(1, "swipe ID N"), "swipe ID N");
                var rows = list.GetAdapter()?.ItemCount ?? 0;
                if (n < 1 || n > rows) throw new CommandError($"row {n} out of 1..{rows}");
                return list.SwipeRow(n - 1) ? "ok" : "ok (nothing took the swipe)";
            }
            case "seek": Find<SeekBar>(Arg(0, "seek ID N")).Seek(Num(Arg(1, "seek ID N"), "seek ID N")); return "ok";
            case "dialog":
            {
                if (Device.Windows.Count == 0) throw new CommandError("no dialog shown");
                var id = rest switch { "positive" => Android.Resource.Id.Button1, "negative" => Android.Resource.Id.Button2, _ => throw new CommandError("usage: dialog positive|negative") };
                var button = Device.Windows[^1].Window.FindViewById<View>(id);
                if (button is not { IsShown: true }) throw new CommandError($"the dialog has no {rest} button");
                return button.PerformClick() ? "ok" : "ok (not handled)";
            }
            case "log": return Lines(Device.TakeLog());
            case "errors":
                return Lines(Device.TakeErrors().Select(e => $"{e.Type}: {e.Message}" + (e.Frame.Length > 0 ? $"\n    at {e.Frame}" : "") + (e.Uncaught ? " (uncaught)" : "")));
            case "open": Device.OpenUrl(Arg(0, "open URL")); return "ok";
            // Off line, requests fail as on a phone: the proxy every new HttpClient takes points at a closed local port.
            case "offline": HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9"); Device.Online = false; return "ok";
            case "online": HttpClient.DefaultProxy = new WebProxy(_started.Web.ProxyAddress); Device.Online = true; return "ok";
            default: throw new CommandError($"unknown command '{cmd}' (screen, tap, type, search, menu, nav, back, end, pull, page, swipe, seek, dialog, log, errors, open, offline, online, work, wait, quit)");
        }
    }

    static string Lines(IEnumerable<string> lines) => string.Join("\n", lines) is { Length: > 0 } s ? s : "(none)";

    // ---- what the screen shows ----
    static Window TopWindow => Device.Windows.Count > 0 ? Device.Windows[^1].Window : Device.TopActivity?.Window;

    static string Screen()
    {
        var sb = new StringBuilder();
        if (Device.TopActivity is { } a)
        {
            sb.AppendLine($"[{a.GetType().Name}]");
            Print(a.Window.Content, -1, sb);
        }
        foreach (var d in Device.Windows)
        {
            sb.AppendLine($"[{d.GetType().Name}]");
            Print(d.Window.Content, -1, sb);
        }
        if (Device.Popup is { } p)
        {
            sb.AppendLine("[popup menu]");
            foreach (var i in Items(p, true)) sb.AppendLine("  " + (i is MenuItem m ? m.Describe() : i.TitleFormatted));
        }
        return sb.Length == 0 ? "(nothing on screen)" : sb.ToString().TrimEnd();
    }

    static void Print(View v, int depth, StringBuilder sb)
    {
        if (v.Visibility != ViewStates.Visible) return;
        if (depth >= 0)
        {
            var row = v.Parent is RecyclerView rv ? (rv.Parent is ViewPager2 ? $"page {rv.IndexOfChild(v)}: " : $"row {rv.IndexOfChild(v) + 1}: ") : "";
            sb.Append(' ', depth * 2).Append(row).AppendLine(v.Describe());
        }
        if (v is ViewGroup g)
            for (var i = 0; i < g.ChildCount; i++) Print(g.GetChildAt(i), depth + 1, sb);
    }

    static IEnumerable<View> All(View v)
    {
        if (v == null) yield break;
        yield return v;
        if (v is ViewGroup g)
            for (var i = 0; i < g.ChildCount; i++)
                foreach (var c in All(g.GetChildAt(i))) yield return c;
    }

    /// The nth (from 1) shown view with id name in the top window.
    static T Find<T>(string id, int n = 1) where T : View
    {
        id = id.TrimStart('#');
        var found = All(TopWindow?.DecorView).Where(v => v.Id != 0 && Res.Name(v.Id) == id && v.IsShown).ToList();
        if (found.Count == 0)
            throw new CommandError($"no visible view #{id}" + (Device.Windows.Count > 0 ? $" in the {Device.Windows[^1].GetType().Name} on top" : ""));
        if (n < 1 || n > found.Count) throw new CommandError($"#{id}: {found.Count} visible, asked for {n}");
        return found[n - 1] as T ?? throw new CommandError($"#{id} is a {found[n - 1].GetType().Name}, not a {typeof(T).Name}");
    }

    // ---- menus ----
    static IEnumerable<IMenuItem> Items(IMenu menu, bool visibleOnly = false)
    {
        if (menu == null) yield break;
        for (var i = 0; i < menu.Size(); i++)
        {
            var item = menu.GetItem(i);
            if (visibleOnly && !item.IsVisible) continue;
            yield return item;
            if (item.HasSubMenu) foreach (var s in Items(item.SubMenu, visibleOnly)) yield return s;
        }
    }

    /// The visible item of menu whose id name or title is name.
    static IMenuItem Item(IMenu menu, string name) =>
        Items(menu, true).FirstOrDefault(i => Res.Name(i.ItemId) == name) ?? Items(menu, true).FirstOrDefault(i => i.TitleFormatted?.Trim() == name.Trim())
        ?? throw new CommandError($"no menu item '{name}'" + (menu == null ? " (no menu)" : ""));
}
