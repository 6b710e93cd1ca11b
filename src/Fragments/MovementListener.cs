using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Wordpress.Fragments;

/// <summary>
/// Lets rows that scroll sideways keep horizontal drags instead of the parent view taking them.
/// </summary>
public class MovementListener : Java.Lang.Object, RecyclerView.IOnItemTouchListener
{
    /// <summary>
    /// Wait On Scroll Event
    /// </summary>
    public bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent @event)
    {
        // Applies only while the list can still scroll horizontally in at least one direction.
        if (recyclerView.CanScrollHorizontally(-1) || recyclerView.CanScrollHorizontally(1))
        {
            if (@event.Action == MotionEventActions.Move)
            {
                recyclerView.Parent?.RequestDisallowInterceptTouchEvent(true);
                // Returning false leaves the move event to the list itself, so it scrolls sideways.
                return false;
            }
        }

        // On other moves the parent may intercept again, so vertical scrolling of the parent still
        // works.
        if (@event.Action == MotionEventActions.Move)
            recyclerView.Parent?.RequestDisallowInterceptTouchEvent(false);

        return false;
    }

    public void OnRequestDisallowInterceptTouchEvent(bool disallow)
    {
    }

    public void OnTouchEvent(RecyclerView recyclerView, MotionEvent @event)
    {
    }
}
