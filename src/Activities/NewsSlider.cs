/*
 * Shows posts as horizontal right-to-left pages with tab dots, opening at the position the caller
 * passes. OnCreate finds the pager and tab layout. OnPostCreate loads the post list through
 * CacheAdapter, then on the main thread sets the adapter, jumps to the start page and links the
 * dots.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager2.Widget;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Adapters;
using Wordpress.Fragments;
using Google.Android.Material.Tabs;
using static AndroidX.ViewPager2.Widget.ViewPager2;
using Exception = System.Exception;

namespace Wordpress.Activities;

[Activity(Label = "NewsSlider", Theme = "@style/Theme.MyTheme.NoActionBar")]
public class NewsSlider : AppCompatActivity
{
    /// <summary>
    /// Set to the running screen in OnCreate and handed to NewsSliderAdapter along with the posts.
    /// </summary>
    private static NewsSlider _instance;
    private TabLayout _dotsTab;
    private ViewPager2 _newsPager;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);
        }
        catch (Exception)
        {
            // ignored
        }

        try
        {
            if (Window != null) Window.DecorView.LayoutDirection = LayoutDirection.Rtl;
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
            _instance = this;
            SetContentView(Resource.Layout.NewsSliderScreen);
            _newsPager = FindViewById<ViewPager2>(Resource.Id.res);
            _dotsTab = FindViewById<TabLayout>(Resource.Id.tab_layout);
        }
        catch (Exception e)
        {
            //ignored
        }
    }

    protected override async void OnPostCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnPostCreate(savedInstanceState);
        }
        catch (Exception)
        {
            // ignored
        }

        // Without the pager there is nothing to show, so the post list is not loaded.
        if (_newsPager == null) return;

        _newsPager.Orientation = ViewPager2.OrientationHorizontal;

        _newsPager.LayoutDirection = LayoutDirection.Rtl;
        _newsPager.SetPageTransformer(new ZoomInTransformer());

        // ConfigureAwait(false) lets the rest resume off the main thread, so the view updates
        // below are posted back to it.
        var listSlider = await CacheAdapter.Get<System.Collections.Generic.List<Models.RootObject>>($"{Helpers.GetJson.GetAppUrl(this)}").ConfigureAwait(false);
        var posts = listSlider;
        MainThread.BeginInvokeOnMainThread(() =>
        {
            _newsPager.Adapter = new NewsSliderAdapter(this, posts, _instance);
            // The start page comes from the "ActiclePosition" string extra parsed as a number;
            // false jumps there without a scroll animation.
            _newsPager.SetCurrentItem(int.Parse(Intent?.GetStringExtra("ActiclePosition") ?? string.Empty), false);
            new TabLayoutMediator(_dotsTab, _newsPager, new TabConfigurationStrategy(this)).Attach();
        });
    }
}

public class ZoomInTransformer : Java.Lang.Object, IPageTransformer
{
    public void TransformPage(View page, float pos)
    {
        // Scale is 1 for the centred page and falls linearly to 0 one page away on either side:
        // pos -0.5 gives 0.5, and pos 0.5 gives |1 - 0.5| = 0.5. Pages more than one page away get
        // alpha 0; nearer ones get 2 minus the scale.
        var scale = pos < 0 ? pos + 1 : System.Math.Abs(1 - pos);
        page.ScaleX = scale;
        page.ScaleY = scale;
        page.PivotX = page.Width * .5f;
        page.PivotY = page.Height * .5f;
        page.Alpha = pos is < -1 or > 1 ? 0F : 1 - (scale - 1);
    }
}
