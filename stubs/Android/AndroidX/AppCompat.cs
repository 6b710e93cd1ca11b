// Stands in for AndroidX Activity, Core's MenuHost and AppCompat (activity, action bar, night mode, drawer toggle,
// AlertDialog, Toolbar, PopupMenu, SearchView, MenuBuilder): menus from providers, the back dispatcher, dialogs on top.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn;

namespace AndroidX.Core.View
{
    public partial interface IMenuProvider
    {
        void OnCreateMenu(IMenu menu, MenuInflater menuInflater);
        bool OnMenuItemSelected(IMenuItem menuItem);
    }

    public partial interface IMenuHost
    {
        void AddMenuProvider(IMenuProvider provider);
        void AddMenuProvider(IMenuProvider provider, AndroidX.Lifecycle.ILifecycleOwner owner, AndroidX.Lifecycle.Lifecycle.State state);
    }
}

namespace AndroidX.Activity
{
    using AndroidX.Core.View;

    public partial class ComponentActivity : Android.App.Activity, IMenuHost
    {
        readonly List<IMenuProvider> _providers = new();
        OnBackPressedDispatcher _dispatcher;
        public OnBackPressedDispatcher OnBackPressedDispatcher => _dispatcher ??= new OnBackPressedDispatcher(this);

        public void AddMenuProvider(IMenuProvider provider) { _providers.Add(provider); InvalidateOptionsMenu(); }

        /// The provider is in the menu while the owner is at state or above; the owner's destruction ends the follow.
        public void AddMenuProvider(IMenuProvider provider, AndroidX.Lifecycle.ILifecycleOwner owner, AndroidX.Lifecycle.Lifecycle.State state)
        {
            var lifecycle = owner.Lifecycle;
            void Follow()
            {
                if (lifecycle.Current >= state.Value) { if (!_providers.Contains(provider)) AddMenuProvider(provider); }
                else if (_providers.Remove(provider)) InvalidateOptionsMenu();
                if (lifecycle.Destroyed) lifecycle.Changed -= Follow;
            }
            lifecycle.Changed += Follow;
            Follow();
        }
        public override void OnBackPressed() => OnBackPressedDispatcher.OnBackPressed();

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            foreach (var p in _providers.ToList()) p.OnCreateMenu(menu, MenuInflater);
            return true;
        }

        public override bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (base.OnMenuItemSelected(featureId, item) || _providers.ToList().Any(p => p.OnMenuItemSelected(item))) return true;
            // Nobody consumed the click: the action bar expands a collapsible action view (e.g. a SearchView).
            if (item is StandIn.MenuItem { ShowAsAction: var s } && s.HasFlag(ShowAsAction.CollapseActionView)) item.ExpandActionView();
            return false;
        }

        /// What the back callbacks registered by the libraries do (fragment back stack, expanded action view).
        internal virtual bool HandleBack() => false;
    }

    public partial class OnBackPressedDispatcher : Java.Lang.Object
    {
        readonly ComponentActivity _activity;
        /// <summary>
        /// No callbacks can be added to this dispatcher. The AndroidX one runs the last enabled
        /// OnBackPressedCallback the app added before falling back to the activity.
        /// </summary>
        internal OnBackPressedDispatcher(ComponentActivity activity) { _activity = activity; }
        /// The enabled callbacks first; with none, the activity's own back (finish).
        public void OnBackPressed() { if (!_activity.HandleBack()) _activity.Finish(); }
    }
}

namespace AndroidX.AppCompat.View.Menu
{
    public partial class MenuBuilder : StandIn.Menu
    {
        public MenuBuilder(Context context) : base(context) { }
        public bool OptionalIconsVisible { get; private set; }
        public void SetOptionalIconsVisible(bool visible) => OptionalIconsVisible = visible;
    }

    // The popup behind AppCompat's PopupMenu (reached by the app through reflection on "mPopup").
    public partial class MenuPopupHelper : Java.Lang.Object
    {
        readonly MenuBuilder _menu;
        internal MenuPopupHelper(MenuBuilder menu) { _menu = menu; }
        public void SetForceShowIcon(bool forceShowIcon) => _menu.SetOptionalIconsVisible(forceShowIcon);
        internal void Show(Func<IMenuItem, bool> onSelect) => Device.ShowPopup(_menu, onSelect);
    }
}

namespace AndroidX.AppCompat.Widget
{
    using AndroidX.AppCompat.View.Menu;
    using View = Android.Views.View;

    [Register("androidx/appcompat/widget/Toolbar")]
    public partial class Toolbar : ViewGroup
    {
        string _title;
        public Toolbar(Context context) : base(context) { }
        /// The title the action bar shows (the activity's title once it is the support action bar).
        public string Title { get => _title; set { CheckThread(); _title = value; } }
        protected internal override void OnInflate(Attrs a) { base.OnInflate(a); if (a["title"] != null) _title = a.Text("title"); }
        protected internal override string DescribeState() => string.Join(" ", new[] { _title != null ? $"\"{_title}\"" : null, base.DescribeState() }.Where(s => s != null));
    }

    public partial class PopupMenu : Java.Lang.Object
    {
        readonly Context _context;
        readonly MenuPopupHelper mPopup;
        /// <summary>
        /// The anchor is not kept, since Device.ShowPopup gets only the menu. A real PopupMenu
        /// opens next to the anchor view.
        /// </summary>
        public PopupMenu(Context context, View anchor)
        {
            _context = context;
            var menu = new MenuBuilder(context);
            Menu = menu;
            mPopup = new MenuPopupHelper(menu);
        }
        public IMenu Menu { get; }
        public int Gravity { get; set; }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public void Inflate(int menuRes) => new MenuInflater(_context).Inflate(menuRes, Menu);
        public void Show() => mPopup.Show(item =>
        {
            var e = new MenuItemClickEventArgs(MenuItemClick != null, item);
            MenuItemClick?.Invoke(this, e);
            return e.Handled;
        });
        public void Dismiss() { if (Device.Popup == Menu) Device.DismissPopup(); }

        public partial class MenuItemClickEventArgs(bool handled, IMenuItem item) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public IMenuItem Item { get; } = item;
        }
    }

    [Register("androidx/appcompat/widget/SearchView")]
    public partial class SearchView : LinearLayout
    {
        string _query = "";
        public SearchView(Context context) : base(context) { }
        public string Query => _query;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        /// Types query into the box (raising QueryTextChange) and, with submit, submits it as the keyboard's search key does.
        public void SetQuery(string query, bool submit)
        {
            CheckThread();
            query ??= "";
            if (query != _query) { _query = query; QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, query)); }
            if (submit && query.Trim().Length > 0) QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(false, query));
        }
        protected internal override string DescribeState() => $"query=\"{_query}\"";

        public partial class QueryTextSubmitEventArgs(bool handled, string query) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public string Query { get; } = query;
        }

        public partial class QueryTextChangeEventArgs(bool handled, string newText) : EventArgs
        {
            public bool Handled { get; set; } = handled;
            public string NewText { get; } = newText;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    using AndroidX.AppCompat.View.Menu;
    using AndroidX.Fragment.App;
    using DrawerLayout = AndroidX.DrawerLayout.Widget.DrawerLayout;
    using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
    using View = Android.Views.View;

    public partial class AppCompatActivity : FragmentActivity
    {
        Toolbar _toolbar;
        IMenu _menu;
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar)
        {
            _toolbar = toolbar;
            SupportActionBar = toolbar == null ? null : new ActionBar();
            if (toolbar != null && Title != null) toolbar.Title = Title;
            InvalidateOptionsMenu();
        }

        protected override void OnTitleChanged(string title)
        {
            base.OnTitleChanged(title);
            if (_toolbar != null) _toolbar.Title = title;
        }

        protected internal override IMenu CreateMenu() => _menu = new MenuBuilder(this);

        // AppCompat's back handling: an expanded action view collapses first, then the fragment back stack.
        internal override bool HandleBack()
        {
            for (var i = 0; i < (_menu?.Size() ?? 0); i++)
                if (_menu.GetItem(i) is { IsActionViewExpanded: true } item) { item.CollapseActionView(); return true; }
            return base.HandleBack();
        }
    }

    public partial class ActionBar : Java.Lang.Object
    {
        internal ActionBar() { }
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public bool HomeButtonEnabled { get; private set; }
        /// <summary>
        /// This setter and SetHomeButtonEnabled only store the flag and draw nothing. In AppCompat
        /// they show or enable the home/up button on the bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;
    }

    public abstract partial class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;
        /// <summary>
        /// Setting this only stores the value. AppCompat also applies the new mode to the
        /// activities already running.
        /// </summary>
        public static int DefaultNightMode { get; set; } = -100;
    }

    // The toggle draws the drawer indicator (nothing the stand-in shows) and makes the toolbar's navigation button (here a
    // tap on the toolbar) open or close the drawer.
    public partial class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            if (toolbar != null)
                toolbar.Click += (_, _) =>
                {
                    if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start)) drawerLayout.CloseDrawer((int)GravityFlags.Start);
                    else drawerLayout.OpenDrawer((int)GravityFlags.Start);
                };
        }
        public void SyncState() { }
        public void OnDrawerOpened(View drawerView) { }
        public void OnDrawerClosed(View drawerView) { }
    }

    public partial class AlertDialog : Android.App.Dialog
    {
        AlertDialog(Context context) : base(context) { }

        public partial class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _title, _message, _positive, _negative;
            IDialogInterfaceOnClickListener _onPositive, _onNegative;
            int _icon;
            bool _cancelable = true;

            public Builder(Context context) { _context = context; }
            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetIcon(int iconId) { _icon = iconId; return this; }
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) { _positive = text; _onPositive = listener; return this; }
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) { _negative = text; _onNegative = listener; return this; }

            public AlertDialog Show()
            {
                var d = new AlertDialog(_context);
                var root = new LinearLayout(_context) { Orientation = Orientation.Vertical };
                if (_icon != 0) { var icon = new ImageView(_context); icon.SetImageResource(_icon); root.AddView(icon); }
                if (_title != null) root.AddView(new TextView(_context) { Id = Android.Resource.Id.Title, Text = _title });
                if (_message != null) root.AddView(new TextView(_context) { Id = Android.Resource.Id.Message, Text = _message });
                AddButton(d, root, Android.Resource.Id.Button1, _positive, _onPositive, DialogButtonType.Positive);
                AddButton(d, root, Android.Resource.Id.Button2, _negative, _onNegative, DialogButtonType.Negative);
                d.SetContentView(root);
                d.SetCancelable(_cancelable);
                d.Show();
                return d;
            }

            void AddButton(AlertDialog d, LinearLayout root, int id, string text, IDialogInterfaceOnClickListener listener, DialogButtonType which)
            {
                if (text == null) return;
                var b = new Button(_context) { Id = id, Text = text };
                b.Click += (_, _) => { listener?.OnClick(d, (int)which); d.Dismiss(); };
                root.AddView(b);
            }
        }
    }
}
