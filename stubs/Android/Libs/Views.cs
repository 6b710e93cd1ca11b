// Stands in for the small view libraries (Facebook Shimmer, hdodenhof CircleImageView, ithebk BarChart): they keep what the code sets.
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Facebook.Shimmer
{
    [Register("com/facebook/shimmer/ShimmerFrameLayout")]
    public partial class ShimmerFrameLayout : FrameLayout
    {
        public ShimmerFrameLayout(Context context) : base(context) { }
        public bool IsShimmerStarted { get; private set; }
        public void StartShimmer() { CheckThread(); IsShimmerStarted = true; }
        public void StopShimmer() { CheckThread(); IsShimmerStarted = false; }
        protected internal override string DescribeState() => IsShimmerStarted ? ("(shimmering) " + base.DescribeState()).TrimEnd() : base.DescribeState();
    }
}

namespace DE.Hdodenhof.Circleimageview
{
    [Register("de/hdodenhof/circleimageview/CircleImageView")]
    public partial class CircleImageView : ImageView
    {
        /// <summary>
        /// Unlike the library's view, which crops its image to a circle and can draw a border
        /// around it, this class adds nothing to ImageView.
        /// </summary>
        public CircleImageView(Context context) : base(context) { }
    }
}

namespace Me.ITheBK
{
    [Register("me/ithebk/barchart/BarChart")]
    public partial class BarChart : View
    {
        readonly List<BarChartModel> _bars = new();
        public BarChart(Context context) : base(context) { }
        public int BarMaxValue { get; set; }
        public void AddBar(BarChartModel model) { CheckThread(); _bars.Add(model); }
        public void ClearAll() { CheckThread(); _bars.Clear(); }
        protected internal override string DescribeState() =>
            string.Join(" ", _bars.Select(b => $"[{b.BarText?.Trim()} {b.BarValue}/{BarMaxValue}]").Append(base.DescribeState()).Where(s => s != null));
    }

    public partial class BarChartModel : Java.Lang.Object
    {
        public int BarValue { get; set; }
        public int BarColor { get; set; }
        public Java.Lang.Object BarTag { get; set; }
        public string BarText { get; set; }
    }
}
