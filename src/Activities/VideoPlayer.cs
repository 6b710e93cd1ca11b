/*
 * Plays a video by loading its embed page in a WebView and lists the video's comments below it.
 * The title, views, likes, dislikes, comment count and description all come from the starting
 * Intent's extras. OnCreate fills in the counts, starts the first comment fetch through
 * GetJson.RunTask and attaches a LoadOnDemandBehavior, whose OnLoadStarted fetches further pages
 * with the next-page token that GetJson holds. GetCommentsAsync fetches off the main thread and
 * posts every view change back to it. OnPostCreate adds a banner and counts openings in the
 * preferences to show an interstitial now and then, and display orientation changes resize the
 * player.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using Android.Graphics;
using Android.Icu.Text;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Com.Telerik.Widget.List;
using Facebook.Shimmer;
using Google.Android.Material.Snackbar;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wordpress.Adapters;
using Wordpress.Fragments;
using Wordpress.Helpers;
using Wordpress.Models;

namespace Wordpress.Activities;

[Activity(Label = "VideoPlayer", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, Theme = "@style/Theme.MyTheme.NoActionBar")]
public class VideoPlayer : AppCompatActivity, LoadOnDemandBehavior.ILoadOnDemandListener
{
    private Com.Telerik.Widget.List.RadListView _mRecyclerView;
    private Facebook.Shimmer.ShimmerFrameLayout _mShimmerText;
    private LinearLayout _errorMessage;
    List<CommentItem> _commentList = new List<CommentItem>();
    /// <summary>
    /// Static, so the nested MyWebViewClient, which holds no reference to the activity, can show
    /// and hide it.
    /// </summary>
    private static Android.Widget.ProgressBar _progressBar;
    private static VidCommentsAdapter _cAdapter;
    private LoadOnDemandBehavior? _loadMore;
    /// <summary>
    /// The page token last requested. It is compared with GetJson.CNextPage so that the same page
    /// is not fetched twice.
    /// </summary>
    private ReadOnlyMemory<char>? _cPastPage;
    private RelativeLayout _rootView;
    private WebView _myWebView;
    private TextView _txtMessage;
    private TextView _txtButton;
    /// <summary>
    /// The retry tap handler for the offline message, kept so it can be removed before a new one is
    /// attached.
    /// </summary>
    private EventHandler _retry;
    /// <summary>
    /// The video id from the VideoID extra. It is empty when the extra is missing, and then
    /// ShowWebview returns without loading.
    /// </summary>
    private ReadOnlyMemory<char>? _id;
    /// <summary>
    /// Set in OnCreate. The interstitial callback shows its ad on this activity.
    /// </summary>
    private static VideoPlayer _instance;
    private AdView _mAdView;
    private NumberFormat _numberFormat;

    void LoadOnDemandBehavior.ILoadOnDemandListener.OnLoadFinished()
    {
    }

    /// <summary>
    /// Called when the list reaches its end. When offline, or when there is no new token, the load
    /// indicator ends at once. Otherwise the new token is remembered and the page is fetched on a
    /// background task as a paging load, with isFirstLoad 1.
    /// </summary>
    void LoadOnDemandBehavior.ILoadOnDemandListener.OnLoadStarted()
    {
        try
        {
            if (Helpers.Function.IsNotConnected())
                _loadMore?.EndLoad();
            else
            {
                // A null nullable memory turns into an empty string here, so a _cPastPage that was
                // never set differs from any non-empty token.
                if (!string.IsNullOrEmpty(GetJson.CNextPage.ToString()) && !GetJson.CNextPage.ToString().Equals(_cPastPage.ToString()))
                {
                    _cPastPage = GetJson.CNextPage;

                    var nextPage = _cPastPage.ToString();
                    Task.Run(() => GetCommentsAsync(1, nextPage)).ConfigureAwait(false);
                    // Clearing the shared token means a repeated call made before a new token is
                    // stored ends the load instead of asking again.
                    GetJson.CNextPage = null;
                }
                else
                    _loadMore?.EndLoad();
            }
        }
        catch (Exception e)
        {
            // Any failure ends the load indicator and shows the message as a snackbar on the root
            // view, or as a toast if the snackbar throws.
            _loadMore?.EndLoad();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, e.Message, Snackbar.LengthShort).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(this, e.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);

            if (Window != null)
            {
                this.Window.DecorView.LayoutDirection = LayoutDirection.Rtl;
            }
        }
        catch (Exception) { }

        SetContentView(Resource.Layout.VideoPlayer_Layout);

        _myWebView = FindViewById<WebView>(Resource.Id.webView1);
        _progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar1);

        try
        {
            // string.AsMemory on a null extra gives an empty memory.
            _id = (this.Intent?.GetStringExtra("VideoID")).AsMemory();
            ShowWebview();
        }
        catch (Exception) { }

        try
        {
            FindViewById<TextView>(Resource.Id.myVidTitle)?.SetTypeface(Function.GetFont(this, "Omar".AsMemory(), this.Intent?.GetStringExtra("VidTitle")), TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.myViews)?.SetTypeface(Function.GetFont(this, "Omar".AsMemory(), GetString(Resource.String.wpnews_views)), TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.myTxt2Share)?.SetTypeface(Function.GetFont(this, "Omar".AsMemory(), GetString(Resource.String.wp_share)), TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.myTxt2Info)?.SetTypeface(Function.GetFont(this, "Omar".AsMemory(), GetString(Resource.String.wp_share)), TypefaceStyle.Normal);
        }
        catch (Exception) { }
        try
        {

            FindViewById<TextView>(Resource.Id.myVidTitle).Text = this.Intent?.GetStringExtra("VidTitle");
        }
        catch (Exception)
        {
            FindViewById<TextView>(Resource.Id.myVidTitle).Text = ".. .. .. .. ..";
        }
        try
        {
            _numberFormat = new DecimalFormat("#,###,###");
            // Views are grouped by DecimalFormat, for example "1234567" becomes "1,234,567" with a
            // comma as the grouping separator. A value that int.Parse rejects, such as a missing,
            // non-numeric or too large one, is shown as received.
            FindViewById<TextView>(Resource.Id.myViews).Text = _numberFormat.Format(int.Parse(this.Intent?.GetStringExtra("VidViews"))) + " " + GetString(Resource.String.wpnews_views);
        }
        catch (Exception)
        {
            FindViewById<TextView>(Resource.Id.myViews).Text = this.Intent?.GetStringExtra("VidViews") + " " + GetString(Resource.String.wpnews_views);
        }
        try
        {
            // Comment, like and dislike counts go through Helpers.Function.ConvertViews. A
            // missing, negative or non-numeric extra makes uint.Parse throw, and that count shows
            // as "..".
            FindViewById<TextView>(Resource.Id.myComments).Text = Helpers.Function.ConvertViews(uint.Parse(this.Intent?.GetStringExtra("VidComments"))).ToString();
        }
        catch (Exception)
        {
            FindViewById<TextView>(Resource.Id.myComments).Text = "..";
        }
        try
        {

            FindViewById<TextView>(Resource.Id.myLikes).Text = Helpers.Function.ConvertViews(uint.Parse(this.Intent?.GetStringExtra("VidLikes"))).ToString();
        }
        catch (Exception)
        {
            FindViewById<TextView>(Resource.Id.myLikes).Text = "..";
        }
        try
        {
            FindViewById<TextView>(Resource.Id.myDislikes).Text = Helpers.Function.ConvertViews(uint.Parse(this.Intent?.GetStringExtra("VidDislikes"))).ToString();
        }
        catch (Exception)
        {
            FindViewById<TextView>(Resource.Id.myDislikes).Text = "..";
        }
        try
        {
            // The icons are tinted only on API 24 and above, with the lbl_normal colour read from
            // resources and parsed.
            if ((int)Build.VERSION.SdkInt >= 24)
            {
                FindViewById<TextView>(Resource.Id.myComments).CompoundDrawableTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(this.Resources?.GetString(Resource.Color.lbl_normal)));
                FindViewById<TextView>(Resource.Id.myTxt2Share).CompoundDrawableTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(this.Resources?.GetString(Resource.Color.lbl_normal)));
                FindViewById<TextView>(Resource.Id.myTxt2Info).CompoundDrawableTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(this.Resources?.GetString(Resource.Color.lbl_normal)));
            }
        }
        catch (Exception) { }

        _instance = this;

        FindViewById<TextView>(Resource.Id.myTxt2Share).Click += OnClick;
        FindViewById<TextView>(Resource.Id.myTxt2Info).Click += OnClick;

        _rootView = FindViewById<RelativeLayout>(Resource.Id.rootview); ;

        _mRecyclerView = _rootView?.FindViewById<RadListView>(Resource.Id.mAndroidList);
        _errorMessage = _rootView?.FindViewById<LinearLayout>(Resource.Id.msgView);
        _mShimmerText = _rootView?.FindViewById<ShimmerFrameLayout>(Resource.Id.mShimmerLayout);
        _txtMessage = _rootView?.FindViewById<TextView>(Resource.Id.myMessage);
        _txtButton = _rootView?.FindViewById<TextView>(Resource.Id.btnRetry);

        // Paging and the first fetch are set up only when the list view exists.
        if (_mRecyclerView != null)
        {
            _mRecyclerView.HasFixedSize = true;

            _loadMore = new LoadOnDemandBehavior();
            // Automatic mode starts loading on scrolling rather than waiting for a tap.
            _loadMore.Mode = LoadOnDemandBehavior.LoadOnDemandMode.Automatic;
            _loadMore.AddListener(this);
            _mRecyclerView.AddBehavior(_loadMore);

            try
            {
                // The first page uses isFirstLoad 0 and no page token. RunTask gets the shimmer,
                // list and error views it switches between.
                GetJson.RunTask(() => GetCommentsAsync(0),_mShimmerText,_mRecyclerView,_errorMessage);
            }
            catch (Exception) { }
        }

        // Removed again in OnDestroy. The static DeviceDisplay event would otherwise keep calling
        // into this activity.
        DeviceDisplay.MainDisplayInfoChanged += OrienationChanged;
    }

    protected override void OnPostCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnPostCreate(savedInstanceState);

        }
        catch (Exception) { }

        try
        {
            _mAdView = _rootView?.FindViewById<AdView>(Resource.Id.ad_view);

            try
            {
                Function.AddBannerAd(_mAdView);
                if (_mAdView != null)
                    _mAdView.Visibility = ViewStates.Visible;
            }
            catch (Exception) { }

            // AdsCount counts openings. Starting from 0, three openings raise it to 1, 2 and 3.
            // The fourth finds 3, loads an interstitial and resets the count to 0, so one opening
            // in four shows an ad.
            if (Function.Pref.GetInt("AdsCount", 0) == 3)
            {
                // Runs off the main thread. AddInstertitialAd posts the load back to it.
                Task.Run(() =>
                {
                    try
                    {
                        AddInstertitialAd();
                    }
                    catch (Exception) { }

                    try
                    {
                        var prefEditor = Function.Pref.Edit();
                        prefEditor?.PutInt("AdsCount", 0);
                        prefEditor?.Apply();
                    }
                    catch (Exception) { }
                }).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    var prefEditor = Function.Pref.Edit();
                    prefEditor?.PutInt("AdsCount", Function.Pref.GetInt("AdsCount", 0) + 1);
                    prefEditor?.Apply();
                }
                catch (Exception) { }
            }
        }
        catch (Exception) { }
    }

    void OrienationChanged(object sender, DisplayInfoChangedEventArgs e)
    {
        var orient = e.DisplayInfo.Orientation;
        var paramsList = _mRecyclerView?.LayoutParameters as RelativeLayout.LayoutParams;
        if (paramsList != null)
            paramsList.Width = ViewGroup.LayoutParams.MatchParent;

        if (_myWebView?.LayoutParameters is not RelativeLayout.LayoutParams paramsVideo)
            return;

        // Portrait sizes the player to Helpers.Function.ScreenHeight for this activity and
        // landscape fills the parent. Any other orientation keeps the current height.
        paramsVideo.Height = orient switch
        {
            DisplayOrientation.Portrait => Helpers.Function.ScreenHeight(this),
            DisplayOrientation.Landscape => ViewGroup.LayoutParams.MatchParent,
            _ => paramsVideo.Height
        };
        // Assigning the params back makes the WebView apply the new height.
        _myWebView.LayoutParameters = paramsVideo;
    }

    protected override void OnDestroy()
    {
        try
        {
            DeviceDisplay.MainDisplayInfoChanged -= OrienationChanged;

            _mAdView?.Destroy();
        }
        catch (Exception) { }

        base.OnDestroy();
    }

    protected override void OnResume()
    {
        base.OnResume();

        try
        {
            _mAdView?.Resume();
        }
        catch (Exception) { }
    }

    protected override void OnPause()
    {
        base.OnPause();

        try
        {
            _mAdView?.Pause();
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Shows the interstitial as soon as it loads, on the activity stored in _instance, since the
    /// nested class has no activity reference of its own.
    /// </summary>
    private class InterstitialCallbackinherit : InterstitialCallback
    {
        public override void OnAdLoaded(InterstitialAd interstitialAd)
        {
            interstitialAd.Show(_instance);
            base.OnAdLoaded(interstitialAd);
        }
    }

    private void AddInstertitialAd()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Runs on the main thread because the caller is the Task.Run in OnPostCreate.
            InterstitialAd.Load(this, GetString(Resource.String.interstitial_ad_unit_id), new AdRequest.Builder().Build(), new InterstitialCallbackinherit());
        });
    }

    /// <summary>
    /// Share sends a YouTube watch link built from _id and the title. Info opens the VidDescription
    /// dialog with the description extra, or with the lbl_no_descrip text when that extra is empty.
    /// </summary>
    private void OnClick(object sender, EventArgs e)
    {
        switch ((sender as TextView)?.Id)
        {
            case Resource.Id.myTxt2Share:
                Helpers.Function.ShareAppFunction(this, 0, $"https://www.youtube.com/watch?v={_id}", this.Intent?.GetStringExtra("VidTitle"));
                break;
            case Resource.Id.myTxt2Info:
                {
                    var args = new Bundle();
                    args.PutString("VidDescription", string.IsNullOrEmpty(this.Intent?.GetStringExtra("VidDescription")) ? GetString(Resource.String.lbl_no_descrip) : this.Intent.GetStringExtra("VidDescription"));
                    var fragment = new VidDescription { Arguments = args };
                    fragment.Show(SupportFragmentManager, fragment.Tag);
                    break;
                }
        }
    }

    private void ShowWebview()
    {
        if (string.IsNullOrEmpty(_id.ToString()))
            return;

        // autoplay=1 asks the embed to start playing. JavaScript is enabled for the embedded
        // player.
        var url = $"https://www.youtube.com/embed/{_id}?autoplay=1".AsMemory();
        _myWebView.Settings.JavaScriptEnabled = true;
        _myWebView?.SetWebViewClient(new MyWebViewClient());
        _myWebView?.LoadUrl(url.ToString());
    }

    private class MyWebViewClient : WebViewClient
    {
        /// <summary>
        /// The shared progress bar is visible from page start until the page finishes.
        /// </summary>
        public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
            _progressBar.Visibility = ViewStates.Visible;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            _progressBar.Visibility = ViewStates.Gone;
            base.OnPageFinished(view, url);
        }
    }

    /// <summary>
    /// isFirstLoad 0 replaces the list's adapter with the fetched comments, and any other value
    /// appends the fetched page to the current adapter. A null pageToken asks for the first page.
    /// </summary>
    private async Task GetCommentsAsync(int isFirstLoad, string pageToken = null)
    {
        // The offline message appears only when a video id is set. With an empty id, the fetch
        // below runs even when offline.
        if (Helpers.Function.IsNotConnected() && !string.IsNullOrEmpty(_id.ToString()))
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _errorMessage, ViewStates.Visible);
                _txtMessage.Text = GetString(Resource.String.error_connectgrapiv3_txt);
                try
                {
                    _txtMessage?.SetTypeface(Function.GetFont(this, "Omar".AsMemory(), GetString(Resource.String.lbl_retry)), TypefaceStyle.Normal);
                    _txtButton?.SetTypeface(Function.GetFont(this, "Omar".AsMemory(), GetString(Resource.String.lbl_retry)), TypefaceStyle.Normal);
                }
                catch (Exception) { }
                _txtButton.Visibility = ViewStates.Visible;
                // The handler of an earlier offline failure is dropped first, so a later tap starts
                // one reload.
                _txtButton.Click -= _retry;
                _retry = (_, _) =>
                {
                    GetJson.RunTask(() => GetCommentsAsync(0), _mShimmerText, _mRecyclerView, _errorMessage);
                };
                _txtButton.Click += _retry;
            });
        }
        else
        {
            _commentList = null;

            if (isFirstLoad == 0)
            {
                _commentList = await GetJson.GetVideoCommentsAsync(this, _id.ToString(), pageToken).ConfigureAwait(false);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Only an empty, non-null list shows the no-comments message, without the
                    // retry button. Any other result gets a new adapter, and the list replaces the
                    // shimmer.
                    if (_commentList != null && _commentList.Count == 0)
                    {
                        GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _errorMessage, ViewStates.Visible);
                        _txtMessage.Text = GetString(Resource.String.error_noComments);
                        _txtButton.Visibility = ViewStates.Gone;
                        try
                        {
                            _txtMessage?.SetTypeface(Function.GetFont(this, "Omar".AsMemory(), GetString(Resource.String.lbl_retry)), TypefaceStyle.Normal);
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        _cAdapter = new VidCommentsAdapter(this, _commentList);
                        _mRecyclerView?.SetAdapter(_cAdapter);
                        GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Visible, _errorMessage, ViewStates.Gone);
                    }
                });
            }
            else
            {
                // Paging path: the fetch runs on the background task started in OnLoadStarted, the
                // appending on the main thread.
                _commentList = await GetJson.GetVideoCommentsAsync(this, _id.ToString(), pageToken).ConfigureAwait(false);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                _cAdapter = _mRecyclerView?.GetAdapter() as VidCommentsAdapter;

                // Comments the adapter already holds are skipped by the Contains check, so a page
                // that overlaps the previous one adds only its new items. NotifyLoadingFinished
                // then ends the load indicator.
                foreach (var minList in _commentList.Where(v => !_cAdapter.Items.Contains(v)))
                    _cAdapter?.Add(minList);

                _cAdapter?.NotifyLoadingFinished();
                });
            }
        }
    }

    protected override void OnRestart()
    {
        base.OnRestart();

        try
        {
            // Back from the background the handlers OnStop removed are added again.
            FindViewById<TextView>(Resource.Id.myTxt2Share).Click += OnClick;
            FindViewById<TextView>(Resource.Id.myTxt2Info).Click += OnClick;
        }
        catch (Exception) { }
    }

    protected override void OnStop()
    {
        try
        {
            // Handlers are removed on stop; OnRestart adds them again when the activity comes
            // back from the background.
            FindViewById<TextView>(Resource.Id.myTxt2Share).Click -= OnClick;
            FindViewById<TextView>(Resource.Id.myTxt2Info).Click -= OnClick;
        }
        catch (Exception) { }

        base.OnStop();
    }
}
