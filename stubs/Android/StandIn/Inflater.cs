// Stands in for Android's compiled layout and menu inflation: reads Resources/layout and Resources/menu XML and
// builds the registered view classes (tag = Android class name), applying the attributes each class understands.
using System.Xml.Linq;
using Android.Content;
using Android.Views;

namespace StandIn
{
    /// The attributes of one layout/menu element, by local name ("id", "text", "layout_width", ...).
    public sealed partial class Attrs
    {
        readonly XElement _e;
        internal Attrs(XElement e) { _e = e; }
        public string this[string name] =>
            (_e.Attributes().FirstOrDefault(x => x.Name.LocalName == name && x.Name.NamespaceName.EndsWith("/android"))
             ?? _e.Attributes().FirstOrDefault(x => x.Name.LocalName == name))?.Value;
        /// The attribute as text, with @string/ references resolved.
        public string Text(string name) => Res.Text(this[name]);
        /// The resource id an @-reference attribute names (0 if none).
        public int Ref(string name) => Res.Ref(this[name]);
        public bool? Bool(string name) => bool.TryParse(this[name], out var b) ? b : null;
        public int? Int(string name) => int.TryParse(this[name], out var i) ? i : null;
        /// A size attribute in pixels: match_parent/wrap_content as the LayoutParams constants, dp at 2.625 px.
        public int Size(string name) => this[name] switch
        {
            null or "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            var s when float.TryParse(new string(s.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), System.Globalization.CultureInfo.InvariantCulture, out var f)
                => (int)(s.EndsWith("dp") || s.EndsWith("dip") ? f * 2.625f : f),
            _ => ViewGroup.LayoutParams.WrapContent,
        };
    }

    public static partial class Inflater
    {
        public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
        {
            var doc = Res.Xml(resource, "Layout");
            var layout = Res.Name(resource);
            var e = doc.Root;
            if (e.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                Children(context, e, root, layout);
                return root;
            }
            var view = Build(context, e, root, layout);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        static View Build(Context context, XElement e, ViewGroup parent, string layout)
        {
            var a = new Attrs(e);
            var tag = e.Name.LocalName;
            if (tag == "include")
            {
                var included = Inflate(context, a.Ref("layout"), parent, false);
                // Android's include can also override the included root's layout_* attributes;
                // this stub carries over only id and visibility.
                if (a["id"] is { } id) included.Id = Res.Ref(id);
                if (a["visibility"] is { } vis) included.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                return included;
            }
            if (tag == "view") tag = a["class"];
            var type = Registry.Find(tag);
            if (type == null || !type.IsSubclassOf(typeof(View)) && type != typeof(View))
            {
                // Android throws InflateException for a tag it cannot resolve; this stub only
                // records the error and inflates a FrameLayout (if the element has children) or a
                // plain View in its place.
                Device.Report(new InflateException($"Binary XML file layout/{layout}: Error inflating class {tag}"));
                type = e.HasElements ? typeof(Android.Widget.FrameLayout) : typeof(View);
            }
            var view = (View)Activator.CreateInstance(type, context);
            // On Android, a layout inflated with a null root gets no LayoutParams from its root
            // element; here it still gets MarginLayoutParams built from layout_width and
            // layout_height.
            view.LayoutParameters = parent?.GenerateLayoutParams(a.Size("layout_width"), a.Size("layout_height"))
                ?? new ViewGroup.MarginLayoutParams(a.Size("layout_width"), a.Size("layout_height"));
            view.OnInflate(a);
            if (view is ViewGroup group) Children(context, e, group, layout);
            view.FinishInflate();
            return view;
        }

        static void Children(Context context, XElement e, ViewGroup group, string layout)
        {
            foreach (var c in e.Elements())
            {
                // Android applies requestFocus and tag elements to the enclosing view; this stub
                // skips them.
                if (c.Name.LocalName is "requestFocus" or "tag") continue;
                // Android throws InflateException for a merge element that is not the root; this
                // stub inlines its children into the group instead.
                if (c.Name.LocalName == "merge") { Children(context, c, group, layout); continue; }
                var lp = new Attrs(c);
                var child = Build(context, c, group, layout);
                group.AddView(child, child.LayoutParameters ?? group.GenerateLayoutParams(lp.Size("layout_width"), lp.Size("layout_height")));
            }
        }

        public static void InflateMenu(Context context, int menuRes, IMenu menu)
        {
            foreach (var e in Res.Xml(menuRes, "Menu").Root.Elements()) MenuElement(context, e, menu, 0, null);
        }

        static void MenuElement(Context context, XElement e, IMenu menu, int group, string checkable)
        {
            var a = new Attrs(e);
            if (e.Name.LocalName == "group")
            {
                foreach (var c in e.Elements()) MenuElement(context, c, menu, a.Ref("id"), a["checkableBehavior"]);
                return;
            }
            if (e.Name.LocalName != "item") return;
            var id = a.Ref("id");
            var order = a.Int("orderInCategory") ?? 0;
            var title = a.Text("title");
            IMenuItem item;
            if (e.Element("menu") is { } sub)
            {
                var submenu = menu.AddSubMenu(group, id, order, title);
                foreach (var c in sub.Elements()) MenuElement(context, c, submenu, 0, null);
                item = submenu.Item;
            }
            else item = menu.Add(group, id, order, title);
            if (a.Ref("icon") is var icon and not 0) item.SetIcon(icon);
            if (a.Bool("visible") is { } v) item.SetVisible(v);
            if (a.Bool("enabled") is { } en) item.SetEnabled(en);
            if (a.Bool("checkable") ?? checkable is "single" or "all") item.SetCheckable(true);
            if (checkable == "single" && item is MenuItem mi) mi.Exclusive = true;
            if (a.Bool("checked") is { } ch) item.SetChecked(ch);
            if (a["showAsAction"] is { } show)
                item.SetShowAsAction(show.Split('|').Aggregate(ShowAsAction.Never, (s, p) => s | p switch
                {
                    "ifRoom" => ShowAsAction.IfRoom, "always" => ShowAsAction.Always, "withText" => ShowAsAction.WithText,
                    "collapseActionView" => ShowAsAction.CollapseActionView, _ => ShowAsAction.Never,
                }));
            if (a["actionViewClass"] is { } cls)
            {
                if (Registry.Find(cls) is { } t) item.SetActionView((View)Activator.CreateInstance(t, context));
                else Device.Report(new InflateException($"menu: no action view class {cls}"));
            }
            if (a["actionLayout"] is { } al) item.SetActionView(Inflate(context, Res.Ref(al), null, false));
        }
    }

    /// A menu as Android's MenuBuilder keeps it: items in order, sub-menus, checks and action views.
    public partial class Menu : Java.Lang.Object, ISubMenu
    {
        readonly List<MenuItem> _items = new();
        public Menu(Context context) { Context = context; }
        public Context Context { get; }
        public IMenuItem Item { get; internal set; }
        /// Stand-in: called when an item is checked, so single-choice groups uncheck the others.
        internal void Checked(MenuItem item)
        {
            if (!item.Exclusive) return;
            foreach (var i in _items) if (i != item && i.Exclusive && i.GroupId == item.GroupId && i.IsChecked) i.SetCheckedQuiet(false);
        }
        public virtual IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, groupId, itemId, order, title);
            var at = _items.FindLastIndex(i => i.Order <= order);
            _items.Insert(at + 1, item);
            return item;
        }
        public virtual ISubMenu AddSubMenu(int groupId, int itemId, int order, string title)
        {
            var item = (MenuItem)Add(groupId, itemId, order, title);
            item.SubMenu = new Menu(Context) { Item = item };
            return item.SubMenu;
        }
        public IMenuItem FindItem(int id)
        {
            foreach (var i in _items)
            {
                if (i.ItemId == id) return i;
                if (i.SubMenu?.FindItem(id) is { } s) return s;
            }
            return null;
        }
        public IMenuItem GetItem(int index) => _items[index];
        public int Size() => _items.Count;
        public void Clear() => _items.Clear();
    }

    public partial class MenuItem : Java.Lang.Object, IMenuItem
    {
        readonly Menu _menu;
        bool _checked;
        IMenuItemOnActionExpandListener _expand;
        internal MenuItem(Menu menu, int groupId, int itemId, int order, string title)
        {
            _menu = menu; GroupId = groupId; ItemId = itemId; Order = order; TitleFormatted = title;
        }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string TitleFormatted { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsChecked => _checked;
        public bool IsCheckable { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public bool IsActionViewExpanded { get; private set; }
        public ShowAsAction ShowAsAction { get; private set; }
        public View ActionView { get; private set; }
        public bool HasSubMenu => SubMenu != null;
        public ISubMenu SubMenu { get; internal set; }
        /// <summary>
        /// The icon resource is ignored here, while Android's MenuItem stores and shows it.
        /// </summary>
        public IMenuItem SetIcon(int iconRes) => this;
        public IMenuItem SetTitle(int title) => SetTitle(Res.String(title));
        public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetChecked(bool @checked) { _checked = @checked; if (@checked) _menu.Checked(this); return this; }
        internal void SetCheckedQuiet(bool @checked) => _checked = @checked;
        /// Stand-in: one of a single-choice group (checkableBehavior="single"), whatever the group's id.
        internal bool Exclusive { get; set; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public IMenuItem SetShowAsAction(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }
        public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener) { _expand = listener; return this; }
        public bool ExpandActionView()
        {
            // Android's MenuItem returns false here unless ShowAsAction includes
            // CollapseActionView; this stub only needs an action view to be set.
            if (IsActionViewExpanded || ActionView == null) return false;
            if (_expand != null && !_expand.OnMenuItemActionExpand(this)) return false;
            IsActionViewExpanded = true;
            return true;
        }
        /// Stand-in: the toolbar drops the expanded view of an item its rebuilt menu no longer has (no listener called).
        internal void Dropped() => IsActionViewExpanded = false;
        public bool CollapseActionView()
        {
            if (!IsActionViewExpanded) return false;
            if (_expand != null && !_expand.OnMenuItemActionCollapse(this)) return false;
            IsActionViewExpanded = false;
            return true;
        }
        public override string ToString() => TitleFormatted;
        /// Stand-in: the item as the host lists it.
        public string Describe() => $"{Res.Name(ItemId) ?? ItemId.ToString()} \"{TitleFormatted}\"" + (IsCheckable && IsChecked ? " [x]" : "") + (HasSubMenu ? " >" : "") + (IsEnabled ? "" : " (disabled)");
    }
}

namespace Android.Views
{
    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }
}
