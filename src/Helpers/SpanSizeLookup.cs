/*
 * Span-size lookups for an AndroidX GridLayoutManager, each telling how many spans the item at a
 * position takes. One decides from the position alone, one from an item count given at
 * construction, and one from the width reported by Function.ScreenWidth.
 */
using AndroidX.RecyclerView.Widget;

namespace Wordpress.Helpers;

public class ASpanSizeLookup : GridLayoutManager.SpanSizeLookup
{
    public override int GetSpanSize(int position)
    {
        // Positions 0, 5, 10 and so on take 2 spans, and the rest take 1.
        if (position % 5 == 0)
        {
            return 2;
        }

        return 1;
    }
}

public class XSpanSizeLookup : GridLayoutManager.SpanSizeLookup
{
    private readonly int _count;

    public XSpanSizeLookup(int count)
    {
        _count = count;
    }

    public override int GetSpanSize(int position)
    {
        // With an odd count the first item takes 2 spans and the rest 1, while an even count gives
        // every item 1.
        switch (_count % 2)
        {
            case 0:
                return 1;
            default:
                return position == 0 ? 2 : 1;
        }
    }
}

public class TabletSpanSize : GridLayoutManager.SpanSizeLookup
{
    private readonly AndroidX.Fragment.App.FragmentActivity _context;

    public TabletSpanSize(AndroidX.Fragment.App.FragmentActivity context)
    {
        _context = context;
    }

    public override int GetSpanSize(int position)
    {
        // Width is checked in two passes. At width 1200, position 11 gets 3, position 20 gets 2
        // from the second switch because the >1200 cases need more, and position 3 gets 1.
        switch (Function.ScreenWidth(_context))
        {
            case > 800 when position == 11 && Function.ScreenWidth(_context) >= 1200:
                return 3;
            case > 800 when position == 11:
                return 2;
            case > 1200 when position == 3:
                return 3;
            case > 1200 when position > 0 && position % 10 == 0:
                return 3;
        }

        switch (Function.ScreenWidth(_context))
        {
            // From 800 to 1199 only position 2 takes 2. The multiple-of-10 case below is reached
            // only at exactly 1200, since wider screens return 3 for those positions in the first
            // switch.
            case >= 800 when Function.ScreenWidth(_context) < 1200:
                return position != 2 ? 1 : 2;
            case >= 800 when position > 0 && position % 10 == 0:
                return 2;
            default:
                return 1;
        }
    }
}
