// Stands in for Google Material Components: the Material views (keeping what the code sets), the app bar, the bottom
// sheet dialog fragment, tabs with their mediator, the drawer's NavigationView, Snackbar (written to the device log).
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Google.Android.Material.TextView
{
    [Register("com/google/android/material/textview/MaterialTextView")]
    public partial class MaterialTextView : global::Android.Widget.TextView { public MaterialTextView(Context context) : base(context) { } }
}

namespace Google.Android.Material.Button
{
    [Register("com/google/android/material/button/MaterialButton")]
    public partial class MaterialButton : global::Android.Widget.Button { public MaterialButton(Context context) : base(context) { } }
}

namespace Google.Android.Material.Card
{
    [Register("com/google/android/material/card/MaterialCardView")]
    public partial class MaterialCardView : FrameLayout { public MaterialCardView(Context context) : base(context) { } }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton")]
    public partial class FloatingActionButton : ImageButton { public FloatingActionButton(Context context) : base(context) { } }
}

namespace Google.Android.Material.Color
{
    public partial class DynamicColors : Java.Lang.Object
    {
        // Dynamic (wallpaper) colours need Android 12's system palette; the stand-in keeps the app's own theme.
        public static void ApplyToActivitiesIfAvailable(global::Android.App.Application application) { }
    }
}

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout")]
    public partial class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
        // The bar is never scrolled here: fully expanded, its scroll range is its height and its offset 0.
        public int TotalScrollRange => Height;
        public void AddOnOffsetChangedListener(IOnOffsetChangedListener listener) => Post(() => listener?.OnOffsetChanged(this, 0));

        public partial interface IOnOffsetChangedListener { void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset); }
    }

    [Register("com/google/android/material/appbar/MaterialToolbar")]
    public partial class MaterialToolbar : AndroidX.AppCompat.Widget.Toolbar { public MaterialToolbar(Context context) : base(context) { } }

    [Register("com/google/android/material/appbar/CollapsingToolbarLayout")]
    public partial class CollapsingToolbarLayout : FrameLayout
    {
        string _title;
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public void SetTitle(string title) { CheckThread(); _title = title; }
        protected internal override string DescribeState() => string.Join(" ", new[] { _title != null ? $"\"{_title}\"" : null, base.DescribeState() }.Where(s => s != null));
    }
}

namespace Google.Android.Material.BottomSheet
{
    public partial class BottomSheetDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new BottomSheetDialog(RequireContext());
    }

    public partial class BottomSheetDialog : global::Android.App.Dialog { public BottomSheetDialog(Context context) : base(context) { } }
}

namespace Google.Android.Material.Navigation
{
    [Register("com/google/android/material/navigation/NavigationView")]
    public partial class NavigationView : FrameLayout
    {
        readonly LinearLayout _headers;
        IOnNavigationItemSelectedListener _listener;
        IMenuItem _checked;

        public NavigationView(Context context) : base(context)
        {
            Menu = new StandIn.Menu(context);
            _headers = new LinearLayout(context) { Orientation = Orientation.Vertical };
            AddView(_headers);
        }

        public IMenu Menu { get; }
        public View GetHeaderView(int index) => _headers.GetChildAt(index);
        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => _listener = listener;
        public void SetItemTextAppearance(int resId) { }

        public void SetCheckedItem(int id)
        {
            if (Menu.FindItem(id) is not { IsCheckable: true } item || item == _checked) return;
            _checked?.SetChecked(false);
            _checked = item;
            item.SetChecked(true);
        }

        /// Stand-in (the host's `nav`): the user taps item itemId in the drawer; a checkable item the listener
        /// took becomes the checked one. False when there is no such visible, enabled item or nobody took it.
        public bool SelectItem(int itemId)
        {
            if (Menu.FindItem(itemId) is not { IsVisible: true, IsEnabled: true } item) return false;
            var taken = _listener?.OnNavigationItemSelected(item) ?? false;
            if (taken) SetCheckedItem(itemId);
            return taken;
        }

        protected internal override void OnInflate(Attrs a)
        {
            base.OnInflate(a);
            if (a.Ref("menu") is var menu and not 0) new MenuInflater(Context).Inflate(menu, Menu);
            if (a.Ref("headerLayout") is var header and not 0) _headers.AddView(LayoutInflater.From(Context).Inflate(header, _headers, false));
        }

        public partial interface IOnNavigationItemSelectedListener { bool OnNavigationItemSelected(IMenuItem item); }
    }
}

namespace Google.Android.Material.Snackbar
{
    public abstract partial class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthShort = -1;
        public const int LengthLong = 0;
        readonly string _text;
        private protected BaseTransientBottomBar(string text) { _text = text; }
        public void Show() => Device.Log("snackbar: " + _text);
    }

    public partial class Snackbar : BaseTransientBottomBar
    {
        Snackbar(string text) : base(text) { }
        public static Snackbar Make(View view, string text, int duration) =>
            view == null ? throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.") : new(text);
        public static Snackbar Make(View view, int resId, int duration) => Make(view, Res.String(resId), duration);
    }
}

namespace Google.Android.Material.Tabs
{
    using ViewPager2 = AndroidX.ViewPager2.Widget.ViewPager2;

    [Register("com/google/android/material/tabs/TabLayout")]
    public partial class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> _tabs = new();
        readonly LinearLayout _strip;
        internal Action<int> TabSelected;

        public TabLayout(Context context) : base(context) { _strip = new LinearLayout(context); AddView(_strip); }
        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        internal void SetTabs(int count, Action<Tab, int> configure)
        {
            _tabs.Clear();
            _strip.RemoveAllViews();
            for (var i = 0; i < count; i++)
            {
                var tab = new Tab(this);
                configure(tab, i);
                _tabs.Add(tab);
                _strip.AddView(tab.View);
            }
        }

        internal void Select(int index) { for (var i = 0; i < _tabs.Count; i++) _tabs[i].Selected = i == index; }

        public partial class Tab : Java.Lang.Object
        {
            internal readonly TabView View;
            internal bool Selected;
            internal Tab(TabLayout parent) { View = new TabView(parent, this); }
            public Drawable Icon { get; private set; }
            public Tab SetIcon(int resId) { Icon = Drawable.Of(resId); return this; }
        }

        // A tab on screen: its icon (with the tint the code gave it) and whether it is selected; a tap selects it.
        public partial class TabView : global::Android.Widget.TextView
        {
            readonly Tab _tab;
            internal TabView(TabLayout parent, Tab tab) : base(parent.Context)
            {
                _tab = tab;
                Click += (_, _) => { parent.Select(parent._tabs.IndexOf(tab)); parent.TabSelected?.Invoke(parent._tabs.IndexOf(tab)); };
            }
            protected internal override string DescribeState() =>
                string.Join(" ", new[]
                {
                    _tab.Icon != null ? $"[{_tab.Icon.Source}{(_tab.Icon.ColorFilter is global::Android.Graphics.BlendModeColorFilter f ? " " + f.Color : _tab.Icon.Tint is { } t ? " " + t : "")}]" : null,
                    _tab.Selected ? "(selected)" : null,
                }.Where(s => s != null));
        }
    }

    public partial class TabLayoutMediator : Java.Lang.Object
    {
        readonly TabLayout _tabs;
        readonly ViewPager2 _pager;
        readonly ITabConfigurationStrategy _strategy;
        bool _attached;

        public TabLayoutMediator(TabLayout tabLayout, ViewPager2 viewPager, ITabConfigurationStrategy strategy)
        {
            _tabs = tabLayout;
            _pager = viewPager;
            _strategy = strategy;
        }

        /// One tab per adapter item, configured by the strategy; a selected tab moves the pager, a page change selects its tab.
        public void Attach()
        {
            if (_attached) throw new Java.Lang.IllegalStateException("TabLayoutMediator is already attached");
            var adapter = _pager.Adapter ?? throw new Java.Lang.IllegalStateException("TabLayoutMediator attached before ViewPager2 has an adapter");
            _attached = true;
            _pager.RegisterOnPageChangeCallback(new PageSync(_tabs));
            _tabs.TabSelected = i => _pager.SetCurrentItem(i, true);
            _tabs.SetTabs(adapter.ItemCount, _strategy.OnConfigureTab);
            _tabs.Select(_pager.CurrentItem);
        }

        sealed class PageSync(TabLayout tabs) : ViewPager2.OnPageChangeCallback
        {
            public override void OnPageSelected(int position) => tabs.Select(position);
        }

        public partial interface ITabConfigurationStrategy { void OnConfigureTab(TabLayout.Tab tab, int position); }
    }
}
