// Stands in for AndroidX Fragment: fragments run through their lifecycle by the activity's FragmentManager
// (transactions, back stack), views put in their container; DialogFragment shown as a window on top; the view's
// lifecycle (AndroidX Lifecycle) that a menu provider can follow.
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using StandIn;
using Dialog = Android.App.Dialog;

namespace AndroidX.Lifecycle
{
    public partial interface ILifecycleOwner { Lifecycle Lifecycle { get; } }

    /// A fragment view's lifecycle: its state, numbered as the fragment's, and a change event for its observers.
    public partial class Lifecycle : Java.Lang.Object
    {
        internal int Current;
        internal event Action Changed;
        internal bool Destroyed => Current < AndroidX.Fragment.App.Fragment.ViewCreated;
        internal void Move(int state) { Current = state; Changed?.Invoke(); }

        public sealed partial class State : Java.Lang.Object
        {
            internal readonly int Value;
            State(int value) { Value = value; }
            public static State Resumed { get; } = new(AndroidX.Fragment.App.Fragment.Resumed);
        }
    }

    /// One per view: made at least created, since the view exists.
    sealed class ViewLifecycleOwner(int state) : Java.Lang.Object, ILifecycleOwner
    {
        public Lifecycle Lifecycle { get; } = new() { Current = Math.Max(state, AndroidX.Fragment.App.Fragment.ViewCreated) };
    }
}

namespace AndroidX.Fragment.App
{
    public partial class Fragment : Java.Lang.Object
    {
        // Lifecycle states, as the manager moves a fragment: none, created, view created, started, resumed.
        internal const int None = 0, Created = 1, ViewCreated = 2, Started = 3, Resumed = 4;
        internal int State, MaxState = Resumed;
        internal int ContainerId;
        internal ViewGroup PageContainer;

        public Fragment() { }
        public Bundle Arguments { get; set; }
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public Resources Resources => RequireContext().Resources;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public bool HasOptionsMenu { get; set; }
        internal Lifecycle.ViewLifecycleOwner ViewLifecycle;
        /// Follows this fragment's state while its view exists (as AndroidX, it is an error to ask for it without a view).
        public Lifecycle.ILifecycleOwner ViewLifecycleOwner => View != null ? ViewLifecycle ??= new(State)
            : throw new Java.Lang.IllegalStateException("Can't access the Fragment View's LifecycleOwner when getView() is null");

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to an activity.");
        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to a context.");
        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }

        // Steps DialogFragment adds to (its dialog is made before the view, shown on start, dismissed with the view).
        internal virtual LayoutInflater LayoutInflaterFor() => LayoutInflater.From(Activity);
        internal virtual void ViewMade() { }
        internal virtual void StartStep() { }
        internal virtual void ViewDestroyed() { }

        public override string ToString() => $"{GetType().Name}{{{(uint)GetHashCode():x}}}" + (Tag != null ? $" tag={Tag}" : "");
    }

    public partial class DialogFragment : Fragment
    {
        Dialog _dialog;
        bool _dismissed;

        public void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(0, this, tag).Commit();
        }

        public void Dismiss()
        {
            if (_dismissed) return;
            _dismissed = true;
            _dialog?.Dismiss();
            Activity?.SupportFragmentManager.BeginTransaction().Remove(this).Commit();
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new(RequireContext());

        internal override LayoutInflater LayoutInflaterFor()
        {
            _dialog = OnCreateDialog(null);
            _dialog.DismissEvent += (_, _) => { if (State >= ViewCreated) Dismiss(); };
            return LayoutInflater.From(_dialog.Context);
        }
        internal override void ViewMade() { if (View != null) _dialog?.SetContentView(View); }
        internal override void StartStep() => _dialog?.Show();
        internal override void ViewDestroyed()
        {
            var d = _dialog;
            _dialog = null;
            _dismissed = true;
            d?.Dismiss();
        }
    }

    public partial class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager _fragments;
        internal int HostState;
        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);
        /// <summary>
        /// Finishes at once here. AndroidX first runs the return shared-element transition when one
        /// is set.
        /// </summary>
        public void SupportFinishAfterTransition() => Finish();

        protected override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); Move(Fragment.Created); }
        protected override void OnStart() { base.OnStart(); Move(Fragment.Started); }
        protected override void OnPostResume() { base.OnPostResume(); Move(Fragment.Resumed); }
        protected override void OnPause() { Move(Fragment.Started); base.OnPause(); }
        protected override void OnStop() { Move(Fragment.ViewCreated); base.OnStop(); }
        protected override void OnDestroy() { Move(Fragment.None); base.OnDestroy(); }
        void Move(int state) { HostState = state; _fragments?.Dispatch(); }

        internal override bool HandleBack() => _fragments?.PopNow() ?? false;
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _host;
        readonly List<Fragment> _added = new(), _active = new();
        readonly List<FragmentTransaction> _backStack = new();
        internal FragmentManager(FragmentActivity host) { _host = host; }

        public FragmentTransaction BeginTransaction() => new(this);
        public void PopBackStack() => Device.Post(() => PopNow());
        public Fragment FindFragmentByTag(string tag) =>
            _added.LastOrDefault(f => f.Tag == tag) ?? _active.LastOrDefault(f => f.Tag == tag);
        /// The fragment shown in the container id (the last added there), or null.
        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.ContainerId == id);

        internal bool PopNow()
        {
            if (_backStack.Count == 0) return false;
            var t = _backStack[^1];
            _backStack.RemoveAt(_backStack.Count - 1);
            foreach (var (op, container, f, removed) in Enumerable.Reverse(t.Ops))
            {
                if (op != 'd') Remove(f, false);
                if (op == 'd') Add(f, container);
                foreach (var r in removed) Add(r, r.ContainerId);
            }
            return true;
        }

        internal void Execute(FragmentTransaction t)
        {
            for (var i = 0; i < t.Ops.Count; i++)
            {
                var (op, container, f, removed) = t.Ops[i];
                if (op == 'r')
                    foreach (var old in _added.Where(x => x.ContainerId == container && x != f).ToList()) { removed.Add(old); Remove(old, t.Back); }
                if (op == 'd') Remove(f, t.Back); else Add(f, container);
            }
            if (t.Back) _backStack.Add(t);
        }

        void Add(Fragment f, int container)
        {
            f.ContainerId = container;
            if (!_added.Contains(f)) _added.Add(f);
            if (!_active.Contains(f)) _active.Add(f);
            MoveTo(f, _host.HostState);
        }

        // A fragment removed by a back-stack transaction stays created (its view goes) until popped or destroyed.
        void Remove(Fragment f, bool keep)
        {
            _added.Remove(f);
            MoveTo(f, keep ? Fragment.Created : Fragment.None);
            if (!keep) _active.Remove(f);
        }

        /// Puts a ViewPager2 page's fragment into its page container, adding it if it is new.
        internal void AddToPage(Fragment f, ViewGroup page, string tag)
        {
            f.PageContainer = page;
            if (f.View is { } v && _added.Contains(f))
            {
                (v.Parent as ViewGroup)?.RemoveView(v);
                page.AddView(v);
                return;
            }
            f.Tag ??= tag;
            Add(f, 0);
        }

        internal void Dispatch()
        {
            foreach (var f in _active.ToList()) MoveTo(f, _added.Contains(f) ? _host.HostState : Math.Min(_host.HostState, Fragment.Created));
            if (_host.HostState == Fragment.None) { _added.Clear(); _active.Clear(); _backStack.Clear(); }
        }

        /// A ViewPager2 page that is not the current one is held at Started (only the current page is resumed).
        internal void SetMaxState(Fragment f, int max)
        {
            f.MaxState = max;
            if (_added.Contains(f)) MoveTo(f, _host.HostState);
        }

        void MoveTo(Fragment f, int target)
        {
            target = Math.Min(target, f.MaxState);
            while (f.State < target)
            {
                switch (f.State)
                {
                    // Saved state is always null here, since nothing is saved. AndroidX passes the
                    // state saved before the activity was recreated.
                    case Fragment.None: f.Activity = _host; Call(() => f.OnCreate(null)); break;
                    case Fragment.Created: CreateView(f); break;
                    // Only the dialog step runs when starting. AndroidX would also call the
                    // fragment's OnStart at this point, and OnStop on the way back down.
                    case Fragment.ViewCreated: Call(f.StartStep); break;
                    case Fragment.Started: Call(f.OnResume); break;
                }
                f.State++;
                f.ViewLifecycle?.Lifecycle.Move(f.State);
            }
            while (f.State > target)
            {
                f.State--;
                f.ViewLifecycle?.Lifecycle.Move(f.State);
                switch (f.State)
                {
                    case Fragment.Started: Call(f.OnPause); break;
                    case Fragment.Created:
                        Call(f.OnDestroyView);
                        Call(f.ViewDestroyed);
                        if (f.View?.Parent is ViewGroup p) p.RemoveView(f.View);
                        f.View = null;
                        f.ViewLifecycle = null;
                        break;
                    case Fragment.None: Call(f.OnDestroy); Call(f.OnDetach); f.Activity = null; break;
                }
            }
        }

        void CreateView(Fragment f)
        {
            Call(() =>
            {
                var container = f.ContainerId == 0 ? f.PageContainer : _host.FindViewById<ViewGroup>(f.ContainerId)
                    ?? throw new Java.Lang.IllegalArgumentException($"No view found for id 0x{f.ContainerId:x} ({Res.Name(f.ContainerId)}) for fragment {f}");
                var view = f.OnCreateView(f.LayoutInflaterFor(), container, null);
                f.View = view;
                if (view == null) return;
                container?.AddView(view);
                f.ViewMade();
                f.OnViewCreated(view, null);
            });
        }

        static void Call(Action step)
        {
            try { step(); }
            catch (Exception e) { Device.Uncaught(e); }
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        bool _committed;
        // Each op: 'a' add, 'r' replace, 'd' remove, with the fragments a replace took out (put back on pop).
        internal readonly List<(char Op, int Container, Fragment Fragment, List<Fragment> Removed)> Ops = new();
        internal bool Back;
        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            if (tag != null) fragment.Tag = tag;
            return Op('a', containerViewId, fragment);
        }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op('r', containerViewId, fragment);
        public FragmentTransaction Remove(Fragment fragment) => Op('d', fragment?.ContainerId ?? 0, fragment);
        /// <summary>
        /// The name is not kept here. AndroidX records it on the back-stack entry so the entry can
        /// be found or popped by name.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { Back = true; return this; }
        /// <summary>
        /// Both animations are ignored here. AndroidX plays them as fragments enter and leave.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        /// Scheduled on the main thread, as on Android.
        public int Commit()
        {
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            Device.Post(() => _manager.Execute(this));
            // Always -1 here. AndroidX returns the new back-stack entry's identifier when
            // AddToBackStack was called, and a negative number only otherwise.
            return -1;
        }

        FragmentTransaction Op(char op, int container, Fragment f)
        {
            ArgumentNullException.ThrowIfNull(f);
            Ops.Add((op, container, f, new List<Fragment>()));
            return this;
        }
    }
}
