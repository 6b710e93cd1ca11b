// Stands in for Android.Views of Mono.Android: views that keep their state and raise their events, view groups,
// windows, the layout and menu inflaters, menus, and the main-thread rule for views on screen.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views.Animations;
using StandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum LayoutDirection { Ltr = 0, Rtl = 1, Inherit = 2, Locale = 3 }
    [Flags] public enum GravityFlags { Center = 17, Start = 8388611, End = 8388613, Top = 48, Bottom = 80 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public partial class MotionEvent : Java.Lang.Object
    {
        readonly float _x, _y;
        public MotionEvent(MotionEventActions action, float x = 0, float y = 0) { Action = action; _x = x; _y = y; }
        public MotionEventActions Action { get; }
        public float GetX() => _x;
        public float GetY() => _y;
    }

    public partial interface IViewParent
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    [Android.Runtime.Register("android/view/View")]
    public partial class View : Java.Lang.Object
    {
        ViewStates _visibility;
        bool _enabled = true;
        LayoutDirection _direction;
        float _alpha = 1, _scaleX = 1, _scaleY = 1;

        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }
        public IViewParent Parent { get; internal set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Animation Animation { get; set; }
        public ColorStateList BackgroundTintList { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public float PivotX { get; set; }
        public float PivotY { get; set; }
        /// The background the code or layout set: "#aarrggbb" or a resource name (stand-in state).
        public string Background { get; private set; }

        public ViewStates Visibility { get => _visibility; set { CheckThread(); _visibility = value; } }
        public bool Enabled { get => _enabled; set { CheckThread(); _enabled = value; } }
        public LayoutDirection LayoutDirection { get => _direction; set { CheckThread(); _direction = value; } }
        public float Alpha { get => _alpha; set { CheckThread(); _alpha = value; } }
        public float ScaleX { get => _scaleX; set { CheckThread(); _scaleX = value; } }
        public float ScaleY { get => _scaleY; set { CheckThread(); _scaleY = value; } }
        public int Width => LayoutParameters?.Width > 0 ? LayoutParameters.Width : Parent is View p ? p.Width : Context?.Resources.DisplayMetrics.WidthPixels ?? 1080;
        public int Height => LayoutParameters?.Height > 0 ? LayoutParameters.Height : 0;
        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.Parent as View) if (v.Visibility != ViewStates.Visible) return false;
                return IsAttachedToWindow;
            }
        }
        public bool IsAttachedToWindow => Root is DecorView d && d.Window.Shown;
        View Root { get { var v = this; while (v.Parent is View p) v = p; return v; } }

        /// As on Android: a view on screen may only be changed from the thread that created the view hierarchy.
        protected internal void CheckThread()
        {
            if (!Device.IsMainThread && IsAttachedToWindow)
                throw new AndroidRuntimeException("Only the original thread that created a view hierarchy can touch its views.");
        }

        public event EventHandler Click;
        public virtual bool PerformClick()
        {
            if (!Enabled) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            var v = FindViewTraversal(id);
            return v == null ? null : v as T ?? throw new InvalidCastException($"Unable to convert instance of type '{v.GetType().FullName}' to type '{typeof(T).FullName}' (id {Res.Name(id) ?? id.ToString()}).");
        }
        public View FindViewById(int id) => FindViewTraversal(id);
        protected internal virtual View FindViewTraversal(int id) => Id == id && id != 0 ? this : null;

        public void SetBackgroundColor(Color color) { CheckThread(); Background = "#" + color.ToArgb().ToString("x8"); }
        public void SetBackgroundResource(int resid) { CheckThread(); Background = Res.Name(resid); }
        public bool Post(Action action) { Device.Post(action); return true; }
        public bool RequestFocus() => true;
        public void ClearFocus() { }
        public virtual bool CanScrollHorizontally(int direction) => false;
        public void StartAnimation(Animation animation) { Animation = animation; animation?.Run(); }

        /// Stand-in: the view as the host prints it: type, #id, then its state (text, checked, image...).
        public string Describe()
        {
            var name = Res.Name(Id);
            var s = GetType().Name + (name != null ? " #" + name : "");
            var state = DescribeState();
            return string.IsNullOrEmpty(state) ? s : s + " " + state;
        }
        protected internal virtual string DescribeState() => !Enabled ? "(disabled)" : null;

        /// Stand-in: applies the layout XML attributes this class understands (subclasses add theirs).
        protected internal virtual void OnInflate(Attrs a)
        {
            if (a["id"] is { } id) Id = Res.Ref(id);
            _visibility = a["visibility"] switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => _visibility };
            if (a.Bool("enabled") is { } en) _enabled = en;
            if (a["background"] is { } bg) Background = bg.StartsWith('@') ? bg[(bg.IndexOf('/') + 1)..] : bg;
            if (a["layoutDirection"] == "rtl") _direction = LayoutDirection.Rtl;
        }
        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() => OnFinishInflate();

    }

    [Android.Runtime.Register("android/view/ViewGroup")]
    public partial class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new();
        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);
        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, -1); }
        public virtual void AddView(View child, int index)
        {
            CheckThread();
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.Parent = this;
            child.LayoutParameters ??= GenerateLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
        }
        public virtual void RemoveView(View view) { CheckThread(); if (_children.Remove(view)) view.Parent = null; }
        public virtual void RemoveAllViews() { CheckThread(); foreach (var c in _children) c.Parent = null; _children.Clear(); }
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) => (Parent as IViewParent)?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        /// Stand-in: the layout params this group gives a child (its own LayoutParams class).
        protected internal virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        protected internal override View FindViewTraversal(int id)
        {
            if (base.FindViewTraversal(id) is { } me) return me;
            foreach (var c in _children.ToList()) if (c.FindViewTraversal(id) is { } v) return v;
            return null;
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }

    // The root view of a window (activity or dialog).
    sealed partial class DecorView : Widget.FrameLayout
    {
        internal DecorView(Window window) : base(window.Context) { Window = window; }
        public Window Window { get; }
    }

    public partial class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            Context = context;
            var decor = new DecorView(this);
            Content = new Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(Content);
            DecorView = decor;
        }
        public Context Context { get; }
        public View DecorView { get; }
        /// The content parent (android:id/content) SetContentView fills.
        public ViewGroup Content { get; }
        /// Stand-in: whether the window is on screen (an activity from create to destroy, a dialog while showing).
        public bool Shown { get; internal set; }
        public void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }
        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);
    }


    public partial class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { }
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) => new(context ?? App.Application.Context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        readonly Context _context;
        public MenuInflater(Context context) { _context = context; }
        public void Inflate(int menuRes, IMenu menu) => Inflater.InflateMenu(_context, menuRes, menu);
    }

    [Flags] public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    public partial interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public partial interface ISubMenu : IMenu { IMenuItem Item { get; } }

    public partial interface IMenuItem
    {
        int ItemId { get; }
        int GroupId { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool IsEnabled { get; }
        bool IsActionViewExpanded { get; }
        View ActionView { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetTitle(int title);
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetActionView(View view);
        IMenuItem SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);
        bool ExpandActionView();
        bool CollapseActionView();
    }

    public partial interface IMenuItemOnActionExpandListener
    {
        bool OnMenuItemActionCollapse(IMenuItem item);
        bool OnMenuItemActionExpand(IMenuItem item);
    }
}

namespace Android.Views.Animations
{
    public partial class Animation : Java.Lang.Object
    {
        internal string Name;
        public event EventHandler AnimationStart, AnimationEnd;
        internal void Run() { AnimationStart?.Invoke(this, EventArgs.Empty); Device.Post(() => AnimationEnd?.Invoke(this, EventArgs.Empty)); }
    }

    public static partial class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) =>
            Res.File(id) != null ? new Animation { Name = Res.Name(id) } : throw new Resources.NotFoundException($"Animation resource ID #0x{id:x}");
    }
}
