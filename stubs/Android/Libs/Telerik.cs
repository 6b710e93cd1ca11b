// Stands in for Telerik UI for Android's list (Com.Telerik.Widget.List): RadListView is a RecyclerView with load-on-demand and swipe-refresh behaviours.
using System.Collections;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Com.Telerik.Widget.List
{
    [Register("com/telerik/widget/list/RadListView")]
    public partial class RadListView : RecyclerView
    {
        readonly List<ListViewBehavior> _behaviors = new();
        bool _framePosted;
        public RadListView(Context context) : base(context) { }

        public void AddBehavior(ListViewBehavior behavior) { _behaviors.Add(behavior); behavior.Owner = this; }

        /// Stand-in (host `end`): the user scrolls to the end of the list, so a load-on-demand behaviour asks for more
        /// (in manual mode this stands for scrolling there and tapping its load button). False when none asked.
        public bool ScrollToEnd()
        {
            ScrollToPosition(Math.Max(0, (GetAdapter()?.ItemCount ?? 0) - 1));
            return _behaviors.OfType<LoadOnDemandBehavior>().ToList().Count(b => b.Demand()) > 0;
        }

        /// Stand-in (host `pull`): the user pulls the list down to refresh. False when nothing refreshes.
        public bool PullToRefresh() => _behaviors.OfType<SwipeRefreshBehavior>().ToList().Count(b => b.Refresh()) > 0;

        // Rows change at the next frame on the main thread, as a posted layout pass does on a phone; the notify
        // asking for it is refused off that thread, as the list's layout request is there.
        internal void RequestRebind()
        {
            CheckThread();
            if (_framePosted) return;
            _framePosted = true;
            StandIn.Device.Post(() => { _framePosted = false; Rebind(); }, 16);
        }

        internal void LoadingFinished() { foreach (var b in _behaviors.OfType<LoadOnDemandBehavior>().ToList()) b.EndLoad(); }

        protected internal override string DescribeState()
        {
            var busy = string.Join(" ", _behaviors.Select(b => b.State).Where(s => s != null));
            return busy.Length == 0 ? base.DescribeState() : (busy + " " + base.DescribeState()).TrimEnd();
        }
    }

    public abstract partial class ListViewAdapter : RecyclerView.Adapter
    {
        public ListViewAdapter(IList items) { Items = items; }
        public virtual IList Items { get; set; }
        public override int ItemCount => Items?.Count ?? 0;
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) => OnBindListViewHolder((ListViewHolder)holder, position);
        public virtual void OnBindListViewHolder(ListViewHolder holder, int position) { }

        public void Add(object item)
        {
            Items.Add(item);
            foreach (var v in Views.OfType<RadListView>().ToList()) v.RequestRebind();
        }

        /// The items asked for are in: the lists end their load on demand and show the items.
        public void NotifyLoadingFinished()
        {
            foreach (var v in Views.OfType<RadListView>().ToList()) { v.LoadingFinished(); v.RequestRebind(); }
        }
    }

    public partial class ListViewHolder : RecyclerView.ViewHolder
    {
        public ListViewHolder(View itemView) : base(itemView) { }
    }

    public abstract partial class ListViewBehavior : Java.Lang.Object
    {
        internal RadListView Owner;
        internal virtual string State => null;
    }

    public partial class LoadOnDemandBehavior : ListViewBehavior
    {
        readonly List<ILoadOnDemandListener> _listeners = new();
        bool _loading;
        public LoadOnDemandMode Mode { get; set; } = LoadOnDemandMode.Manual;
        internal override string State => _loading ? "(loading more)" : null;

        public void AddListener(ILoadOnDemandListener listener) => _listeners.Add(listener);

        // A demand while a load runs is ignored, as the list shows its loading indicator until EndLoad.
        internal bool Demand()
        {
            if (_loading) return false;
            _loading = true;
            foreach (var l in _listeners.ToList()) l.OnLoadStarted();
            return true;
        }

        public void EndLoad()
        {
            if (!_loading) return;
            _loading = false;
            foreach (var l in _listeners.ToList()) l.OnLoadFinished();
        }

        public sealed partial class LoadOnDemandMode : Java.Lang.Object
        {
            LoadOnDemandMode() { }
            public static LoadOnDemandMode Manual { get; } = new();
            public static LoadOnDemandMode Automatic { get; } = new();
        }

        public partial interface ILoadOnDemandListener
        {
            void OnLoadStarted();
            void OnLoadFinished();
        }
    }

    public partial class SwipeRefreshBehavior : ListViewBehavior
    {
        readonly List<ISwipeRefreshListener> _listeners = new();
        bool _refreshing;
        internal override string State => _refreshing ? "(refreshing)" : null;

        public void AddListener(ISwipeRefreshListener listener) => _listeners.Add(listener);

        // A pull while the refresh indicator shows is ignored until EndRefresh.
        internal bool Refresh()
        {
            if (_refreshing) return false;
            _refreshing = true;
            foreach (var l in _listeners.ToList()) l.OnRefreshRequested();
            return true;
        }

        // Hides the list's refresh indicator, a view: on the main thread only, as on Android.
        public void EndRefresh(bool animate) { Owner?.CheckThread(); _refreshing = false; }

        public partial interface ISwipeRefreshListener
        {
            void OnRefreshRequested();
        }
    }

    public partial class FadeItemAnimator : RecyclerView.ItemAnimator { }

    public partial class SlideItemAnimator : RecyclerView.ItemAnimator { }
}

namespace Com.Telerik.Widget.List.Decorations
{
    // Com.Telerik.Widget.List.Decorations is imported by the app but nothing of it is used; this keeps the namespace.
    public static partial class DecorationsNamespace { }
}
