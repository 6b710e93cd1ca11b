// Stands in for Android's ActivityManager: starting activities from intents (explicit, deep links through
// [IntentFilter]), the back stack with its launch flags, finishing and recreating; other apps' intents are logged.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Life = Android.App.Activity.Life;

namespace StandIn
{
    public static partial class Device
    {
        internal static void StartActivity(Context from, Intent intent)
        {
            var type = intent.Component ?? Resolve(intent);
            // An intent that no app activity takes, including every chooser, is written to the
            // log. Android would show its chooser, start another app's activity, or throw
            // ActivityNotFoundException when nothing handles it.
            if (type == null) { Outside(intent); return; }
            if (!type.IsSubclassOf(typeof(Activity))) throw new ActivityNotFoundException($"Unable to find explicit activity class {type.FullName}");
            intent.Component = type;
            Post(() => Launch(intent, type));
        }

        /// An app activity whose [IntentFilter] takes the intent's action, categories and data, or null.
        static Type Resolve(Intent intent)
        {
            if (App == null || intent.Action == Intent.ActionChooser) return null;
            foreach (var t in App.GetTypes())
                foreach (var f in t.GetCustomAttributes<IntentFilterAttribute>())
                {
                    if (!f.Actions.Contains(intent.Action)) continue;
                    var cats = f.Categories ?? [];
                    if (intent.Categories.Any(c => !cats.Contains(c)) || !cats.Contains(Intent.CategoryDefault)) continue;
                    var uri = intent.Data;
                    if (f.DataScheme != null && !string.Equals(f.DataScheme, uri?.Scheme, StringComparison.OrdinalIgnoreCase)) continue;
                    if (f.DataHost != null && !string.Equals(f.DataHost, uri?.Host, StringComparison.OrdinalIgnoreCase)) continue;
                    if (f.DataPathPrefix != null && uri?.Path?.StartsWith(f.DataPathPrefix) != true) continue;
                    return t;
                }
            return null;
        }

        static void Outside(Intent intent)
        {
            if (intent.Action == Intent.ActionChooser && intent.Extras.Get(Intent.ExtraIntent) is Intent inner)
                Log($"intent (chooser \"{intent.Extras.GetString(Intent.ExtraTitle)}\"): {inner}");
            else Log("intent: " + intent);
        }

        static ActivityAttribute Attr(Type t) => t.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();

        static void Step(Activity a, Life to, Bundle saved = null)
        {
            try { a.Call(to, saved); }
            catch (Exception e) { Uncaught(e); }
            a.State = to;
        }

        static void Launch(Intent intent, Type type)
        {
            var flags = intent.Flags;
            // Of the manifest launch modes, only singleTop is honoured. singleTask and
            // singleInstance activities get a new instance on the one stack here, where Android
            // would reuse an existing instance in its task.
            var singleTop = flags.HasFlag(ActivityFlags.SingleTop) || Attr(type).LaunchMode == LaunchMode.SingleTop;
            var live = Stack.Where(a => !a.IsFinishing).ToList();
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
                foreach (var a in live) a.IsFinishing = true;
            else if (flags.HasFlag(ActivityFlags.ClearTop) && live.LastOrDefault(a => a.GetType() == type) is { } existing)
            {
                foreach (var a in live.Skip(live.IndexOf(existing) + 1)) a.IsFinishing = true;
                if (singleTop) { Bring(existing, intent); return; }
                existing.IsFinishing = true;
            }
            else if (singleTop && live.LastOrDefault() is { } top && top.GetType() == type) { Bring(top, intent); return; }

            var covered = Stack.LastOrDefault(a => a.State == Life.Resumed);
            if (covered != null) Step(covered, Life.Paused);
            var created = (Activity)Activator.CreateInstance(type, true);
            created.Intent = intent;
            Stack.Add(created);
            Create(created, null);
            Settle(covered);
        }

        static void Create(Activity a, Bundle saved)
        {
            a.Window.Shown = true;
            Step(a, Life.Created, saved);
            Step(a, Life.Started, saved);
            if (a == TopActivity) Step(a, Life.Resumed);
        }

        // Delivers a new intent to a kept activity and brings it up again.
        static void Bring(Activity a, Intent intent)
        {
            var covered = Stack.LastOrDefault(x => x.State == Life.Resumed && x != a);
            if (covered != null) Step(covered, Life.Paused);
            if (a.State == Life.Resumed) Step(a, Life.Paused);
            try { a.NewIntent(intent); } catch (Exception e) { Uncaught(e); }
            a.Intent = intent;
            Settle(covered);
        }

        // Brings the stack to its state: finishing and NoHistory activities that are covered go, the top resumes.
        static void Settle(Activity covered)
        {
            var top = TopActivity;
            if (top != null && !top.IsFinishing && top.State != Life.Resumed)
            {
                if (top.State is Life.Stopped) Step(top, Life.Started);
                Step(top, Life.Resumed);
            }
            foreach (var a in Stack.ToList())
            {
                if (a == top && !a.IsFinishing) continue;
                if (!a.IsFinishing && Attr(a.GetType()).NoHistory && a == covered) a.IsFinishing = true;
                if (a.State == Life.Resumed) Step(a, Life.Paused);
                if (a.State is Life.Paused or Life.Started) Step(a, Life.Stopped);
                if (a.IsFinishing) Destroy(a);
            }
        }

        static void Destroy(Activity a)
        {
            foreach (var d in Shown.Where(d => d.Context == a).ToList()) d.Dismiss();
            if (a.State is Life.Resumed) Step(a, Life.Paused);
            if (a.State is Life.Paused or Life.Started or Life.Created) Step(a, Life.Stopped);
            Step(a, Life.Destroyed);
            a.Window.Shown = false;
            Stack.Remove(a);
        }

        internal static void Finish(Activity a)
        {
            if (a.IsFinishing) return;
            a.IsFinishing = true;
            Post(() => { if (Stack.Contains(a)) { var top = a.State == Life.Resumed; if (top) Step(a, Life.Paused); Settle(null); } });
        }

        internal static void FinishAffinity(Activity a)
        {
            foreach (var x in Stack.Take(Stack.IndexOf(a) + 1)) x.IsFinishing = true;
            Post(() => Settle(null));
        }

        internal static void Recreate(Activity a)
        {
            Post(() =>
            {
                var i = Stack.IndexOf(a);
                if (i < 0 || a.IsFinishing) return;
                var saved = new Bundle();
                try { a.SaveState(saved); } catch (Exception e) { Uncaught(e); }
                var wasTop = a == TopActivity;
                a.IsFinishing = true;
                Destroy(a);
                var fresh = (Activity)Activator.CreateInstance(a.GetType(), true);
                fresh.Intent = a.Intent;
                Stack.Insert(i, fresh);
                fresh.Window.Shown = true;
                Step(fresh, Life.Created, saved);
                Step(fresh, Life.Started, saved);
                if (wasTop) Step(fresh, Life.Resumed);
            });
        }
    }
}
