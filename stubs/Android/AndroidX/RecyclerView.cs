// Stands in for AndroidX RecyclerView and ViewPager2: every item is bound through the adapter (no recycling) on
// SetAdapter and each Notify, its view kept as a child; ItemTouchHelper swipes; pages from adapters or fragments.
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView")]
    public partial class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        readonly List<ViewHolder> _holders = new();
        readonly List<IOnItemTouchListener> _touchListeners = new();
        internal LayoutManager Layout;
        internal ItemAnimator Animator;
        internal ItemTouchHelper TouchHelper;

        public RecyclerView(Context context) : base(context) { }
        public bool HasFixedSize { get; set; }
        internal int ScrolledTo;
        internal IReadOnlyList<ViewHolder> Holders => _holders;

        public void SetLayoutManager(LayoutManager layout) => Layout = layout;
        public void SetItemAnimator(ItemAnimator animator) => Animator = animator;
        public void AddOnItemTouchListener(IOnItemTouchListener listener) => _touchListeners.Add(listener);
        /// <summary>
        /// Only the position is recorded, for the host to read. AndroidX scrolls the list so that
        /// item comes into view.
        /// </summary>
        public void ScrollToPosition(int position) => ScrolledTo = position;
        public Adapter GetAdapter() => _adapter;
        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Views.Remove(this);
            _adapter = adapter;
            adapter?.Views.Add(this);
            Rebind();
        }

        /// Binds every item again: GetItemViewType, OnCreateViewHolder, OnBindViewHolder, the view kept as a child.
        /// A failing item is recorded as the crash it would be on a phone and the next one is bound.
        protected internal virtual void Rebind()
        {
            RemoveAllViews();
            _holders.Clear();
            var count = _adapter?.ItemCount ?? 0;
            for (var i = 0; i < count; i++)
            {
                try
                {
                    var type = _adapter.GetItemViewType(i);
                    var holder = _adapter.OnCreateViewHolder(this, type);
                    holder.ItemViewType = type;
                    holder.AbsoluteAdapterPosition = i;
                    holder.BindingAdapter = _adapter;
                    _adapter.OnBindViewHolder(holder, i);
                    _holders.Add(holder);
                    if (holder.ItemView.Parent == null) AddRow(holder);
                }
                catch (Exception e) { Device.Uncaught(e); }
            }
        }

        protected internal virtual void AddRow(ViewHolder holder) => AddView(holder.ItemView);

        // A grid shows its columns (and whether a lookup sizes items), as the eye sees them.
        protected internal override string DescribeState() => Layout is GridLayoutManager { Span: > 1 } g
            ? ($"({g.Span} columns{(g.Lookup != null ? ", spans by item" : "")}) " + base.DescribeState()).TrimEnd() : base.DescribeState();

        /// Stand-in (host): the user swipes row position away. The touch goes to the item touch listeners first;
        /// then an attached ItemTouchHelper calls its callback's OnSwiped. False when nothing took the swipe.
        public bool SwipeRow(int position)
        {
            if (position < 0 || position >= _holders.Count) return false;
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Move, MotionEventActions.Up })
            {
                var e = new MotionEvent(action);
                foreach (var l in _touchListeners.ToList())
                    if (l.OnInterceptTouchEvent(this, e)) { l.OnTouchEvent(this, e); return false; }
            }
            return TouchHelper?.Swipe(this, _holders[position]) ?? false;
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new();
            internal StateRestorationPolicy Policy;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public void SetStateRestorationPolicy(StateRestorationPolicy strategy) => Policy = strategy;
            /// Every list showing this adapter binds its items again.
            public void NotifyDataSetChanged() { foreach (var v in Views.ToList()) v.Rebind(); }

            public sealed partial class StateRestorationPolicy : Java.Lang.Object
            {
                StateRestorationPolicy() { }
                public static StateRestorationPolicy PreventWhenEmpty { get; } = new();
            }
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null"); }
            public View ItemView { get; }
            public int AbsoluteAdapterPosition { get; internal set; } = -1;
            public Adapter BindingAdapter { get; internal set; }
            public int ItemViewType { get; internal set; }
        }

        public partial interface IOnItemTouchListener
        {
            bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e);
            void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept);
            void OnTouchEvent(RecyclerView rv, MotionEvent e);
        }

        public abstract partial class LayoutManager : Java.Lang.Object { }
        public abstract partial class ItemAnimator : Java.Lang.Object { }
    }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public LinearLayoutManager(Context context) { }
        /// <summary>
        /// Orientation and reverse layout are not read here. AndroidX lays items out horizontally,
        /// or from the end, when asked.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { Span = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { Span = spanCount; }
        internal readonly int Span;
        internal SpanSizeLookup Lookup;
        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => Lookup = spanSizeLookup;

        public abstract partial class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }

    public partial class ItemTouchHelper : Java.Lang.Object
    {
        public const int Up = 1, Down = 2, Start = 16;
        readonly Callback _callback;
        RecyclerView _attached;
        public ItemTouchHelper(Callback callback) { _callback = callback; }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (_attached != null) _attached.TouchHelper = null;
            _attached = recyclerView;
            if (recyclerView != null) recyclerView.TouchHelper = this;
        }

        // A swipe goes in the first direction the callback allows for the row.
        internal bool Swipe(RecyclerView rv, RecyclerView.ViewHolder holder)
        {
            var swipe = (_callback.GetMovementFlags(rv, holder) >> 8) & 0xff;
            if (swipe == 0) return false;
            _callback.OnSwiped(holder, swipe & -swipe);
            return true;
        }

        public abstract partial class Callback : Java.Lang.Object
        {
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            // Idle state gets both, then the swipe flags (state 1) and the drag flags (state 2), 8 bits each.
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (swipeFlags | dragFlags) | swipeFlags << 8 | dragFlags << 16;
        }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

    [Register("androidx/viewpager2/widget/ViewPager2")]
    public partial class ViewPager2 : ViewGroup
    {
        public const int OrientationHorizontal = 0;
        readonly RecyclerViewImpl _pages;
        readonly List<OnPageChangeCallback> _callbacks = new();
        RecyclerView.Adapter _adapter;
        IPageTransformer _transformer;
        int _current;
        bool _announced;

        public ViewPager2(Context context) : base(context) { _pages = new RecyclerViewImpl(context, this); AddView(_pages); }
        /// <summary>
        /// Stored only. AndroidX turns the pages vertically when this is set to vertical.
        /// </summary>
        public int Orientation { get; set; }
        /// <summary>
        /// Stored only, since every page is bound anyway. AndroidX keeps this many pages laid out
        /// on each side of the current one.
        /// </summary>
        public int OffscreenPageLimit { get; set; }
        public int CurrentItem => _current;

        /// The pages are bound at the next layout (posted), as on a phone.
        public RecyclerView.Adapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _current = 0;
                _announced = false;
                Device.Post(() =>
                {
                    if (_adapter != value) return;
                    _pages.SetAdapter(value);
                    if (!_announced && value?.ItemCount > 0) Selected();
                });
            }
        }

        public void SetPageTransformer(IPageTransformer transformer) => _transformer = transformer;
        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) => _callbacks.Add(callback);

        /// Shows page item (also the host's `page`), telling the page-change callbacks.
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // smoothScroll is not read, so the page switches at once. AndroidX animates the scroll
            // when it is true.
            var count = _adapter?.ItemCount ?? 0;
            if (count <= 0) return;
            item = Math.Clamp(item, 0, count - 1);
            if (item == _current && _announced) return;
            _current = item;
            _pages.Show();
            Selected();
        }

        void Selected()
        {
            _announced = true;
            foreach (var c in _callbacks.ToList()) c.OnPageSelected(_current);
        }

        public partial interface IPageTransformer { void TransformPage(View page, float position); }

        public abstract partial class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageSelected(int position) { }
        }

        // The pager's list: each item in a page of its own; only the current page is shown.
        sealed class RecyclerViewImpl(Context context, ViewPager2 pager) : RecyclerView(context)
        {
            protected internal override void AddRow(ViewHolder holder)
            {
                var page = new FrameLayout(Context);
                page.AddView(holder.ItemView);
                AddView(page);
            }

            protected internal override void Rebind() { base.Rebind(); Show(); }

            internal void Show()
            {
                (pager._adapter as AndroidX.ViewPager2.Adapter.FragmentStateAdapter)?.SetPrimary(pager._current);
                for (var i = 0; i < ChildCount; i++) GetChildAt(i).Visibility = i == pager._current ? ViewStates.Visible : ViewStates.Gone;
                // Transformers are called only when the page changes, with whole-number offsets.
                // AndroidX calls them on each scroll frame with fractional positions as the pages
                // move.
                if (pager._transformer is { } t)
                    for (var i = 0; i < Holders.Count; i++) t.TransformPage(Holders[i].ItemView, i - pager._current);
            }
        }
    }
}

namespace AndroidX.ViewPager2.Adapter
{
    using Fragment = AndroidX.Fragment.App.Fragment;
    using FragmentActivity = AndroidX.Fragment.App.FragmentActivity;
    using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

    public abstract partial class FragmentStateAdapter : RecyclerView.Adapter
    {
        readonly AndroidX.Fragment.App.FragmentManager _fragmentManager;
        readonly Dictionary<int, Fragment> _fragments = new();
        int _primary;
        public FragmentStateAdapter(FragmentActivity fragmentActivity) { _fragmentManager = fragmentActivity.SupportFragmentManager; }
        public abstract Fragment CreateFragment(int position);

        public sealed override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new FragmentViewHolder(new FrameLayout(parent.Context));

        // The page's fragment (made once per position) is added to the activity's fragments with its view in the page.
        public sealed override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Fragments are kept for every position ever bound. AndroidX removes a page's
            // fragment, saving its state, once its holder is recycled.
            if (!_fragments.TryGetValue(position, out var f)) _fragments[position] = f = CreateFragment(position);
            f.MaxState = position == _primary ? Fragment.Resumed : Fragment.Started;
            _fragmentManager.AddToPage(f, (ViewGroup)holder.ItemView, "f" + position);
        }

        // The current page's fragment is resumed, the others are held at started: first the old one pauses.
        internal void SetPrimary(int position)
        {
            _primary = position;
            foreach (var (p, f) in _fragments.OrderBy(kv => kv.Key == position)) _fragmentManager.SetMaxState(f, p == position ? Fragment.Resumed : Fragment.Started);
        }

        sealed class FragmentViewHolder(FrameLayout container) : RecyclerView.ViewHolder(container);
    }
}
