/*
 * Shows post categories as a grid with a shimmer placeholder, an error card with a retry button
 * and a banner ad. Every load goes through the static DownloadCategories. Mode 0 builds the list
 * from the first page, using the unexpired cache when one exists. Mode 1 appends the page in
 * _catIndex when the list asks for more. The static CancelManager token is checked before each
 * load, and OnDestroy cancels it, so work started after the fragment is gone returns early.
 * Pull-to-refresh, Retry and a restored connection all start mode-0 loads; load-on-demand advances
 * _catIndex and runs mode 1.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Facebook.Shimmer;
using Wordpress.Adapters;
using Wordpress.Helpers;
using Wordpress.Models;
using Com.Telerik.Widget.List;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextView;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Java.Net;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Application = Android.App.Application;
using Debug = Android.Util.Log;
using StringBuilder = System.Text.StringBuilder;
using Task = System.Threading.Tasks.Task;

namespace Wordpress.Fragments;

/// <summary>
/// Acts as its own listener for load-on-demand, swipe-to-refresh and ad initialization callbacks.
/// </summary>
public class Categories : AndroidX.Fragment.App.Fragment, LoadOnDemandBehavior.ILoadOnDemandListener,
    SwipeRefreshBehavior.ISwipeRefreshListener, Android.Gms.Ads.Initialization.IOnInitializationCompleteListener
{
    /// <summary>
    /// Static and shared by every instance; OnDestroy cancels and disposes it, so a new view takes a fresh one.
    /// </summary>
    private static CancellationTokenSource CancelManager = new ();
    /// <summary>
    /// These four fields are static because DownloadCategories is static and reads them. Every
    /// instance of the fragment shares them.
    /// </summary>
    private static List<EmbeddedWpTerm> _categoryList;
    private static CategoryAdapter _cAdapter;
    private static LoadOnDemandBehavior _loadMore;
    private static FragmentActivity _context;
    private LinearLayout _cardMessage;
    private AdView _mAdView;
    /// <summary>
    /// Page number passed to GetCategoriesAsync; OnLoadStarted raises it before each append, and
    /// refresh and retry set it back to 1.
    /// </summary>
    private int _catIndex = 1;
    private GridLayoutManager _mLayoutManager;
    private RadListView _mRecyclerView;
    private SwipeRefreshBehavior _mRefresher;
    private SlideItemAnimator _mSlideItemAnimator;
    private RelativeLayout _rootView;
    private ShimmerFrameLayout _shimmerText;
    private MaterialTextView _txtMessage, _txtButton;

    public void OnLoadFinished()
    {
    }

    //loadMore recyclerView Listener
    public void OnLoadStarted()
    {
        try
        {
            // After OnDestroy has cancelled the source, further load requests are ignored.
            if (CancelManager.Token.IsCancellationRequested)
                return;

            // Offline, the load indicator is ended and _catIndex is left alone, so the same page
            // is asked for next time.
            if (Function.IsNotConnected())
            {
                _loadMore?.EndLoad();
                return;
            }
            _catIndex++;
            // _catIndex is raised first, so with pages 1..3 shown the request is for page 4. The
            // task is not awaited; DownloadCategories handles its own failures.
            Task.Run(() => DownloadCategories(1, _shimmerText, _mRecyclerView,_cardMessage,_catIndex), CancelManager.Token).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, ex.Message, Snackbar.LengthShort).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }

    public void OnInitializationComplete(Android.Gms.Ads.Initialization.IInitializationStatus p0)
    {
    }

    //swipe to refresh Listener 
    public void OnRefreshRequested()
    {
        // Offline, the refresh spinner is dismissed at once and no download starts.
        if (Function.IsNotConnected())
        {
            MainThread.BeginInvokeOnMainThread(() => _mRefresher?.EndRefresh(true));
            return;
        }

        try
        {
            if (CancelManager.Token.IsCancellationRequested)
                return;

            // Resetting to 1 makes the next load-more after a refresh ask for page 2.
            _catIndex = 1;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The continuation dismisses the spinner once the download ends. Because it shares
                // the token, a cancelled source stops it too. With an unexpired cache, mode 0
                // shows cached data rather than fetching.
                Task.Run(() => DownloadCategories(0, _shimmerText, _mRecyclerView,_cardMessage,_catIndex), CancelManager.Token)
                    .ContinueWith(_ => MainThread.BeginInvokeOnMainThread(() => _mRefresher?.EndRefresh(true)), CancelManager.Token).ConfigureAwait(false);
            });
        }
        catch (Exception ex)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Toast.MakeText(Activity, ex.Message, ToastLength.Long)?.Show();
            });
        }
    }

    public static Categories NewInstance()
    {
        // Made with an empty argument bundle.
        return new Categories { Arguments = new Bundle() };
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _context = RequireActivity();
            });
            MobileAds.Initialize(_context);

            HasOptionsMenu = true;
        }
        catch (Exception)
        {
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // OnDestroy leaves a cancelled source behind. Replacing it here keeps loads for the new
        // view from returning at once.
        if (CancelManager.IsCancellationRequested) CancelManager = new();
        var v = inflater?.Inflate(Resource.Layout.fragment_categories, null);
        _rootView = v?.FindViewById<RelativeLayout>(Resource.Id.rootView);
        _mRecyclerView = v?.FindViewById<RadListView>(Resource.Id.mainRecyclerView);
        _shimmerText = v?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmer_view_container);
        _cardMessage = v?.FindViewById<LinearLayout>(Resource.Id.cardMessage);
        _txtMessage = v?.FindViewById<MaterialTextView>(Resource.Id.tvmessageTitle);
        _txtButton = v?.FindViewById<MaterialTextView>(Resource.Id.tvRetry);
        try
        {
            //custom Font
            _txtMessage?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), _context?.GetString(Resource.String.lato_bold)),
                TypefaceStyle.Bold);
            _txtButton?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), _context?.GetString(Resource.String.lato_bold)),
                TypefaceStyle.Bold);
        }
        catch (Exception)
        {
        }
        _mAdView = v?.FindViewById<AdView>(Resource.Id.bannerAdView);
        // Wider screens get more columns: a ScreenWidth of 1080 gives 5, and 720 gives 3.
        _mLayoutManager = Function.ScreenWidth(_context) > 800 ? new GridLayoutManager(Context, 5) : new GridLayoutManager(Context, 3); //set the layout maager
        _mRecyclerView?.SetLayoutManager(_mLayoutManager);

        _mSlideItemAnimator = new SlideItemAnimator();
        _mRecyclerView?.SetItemAnimator(_mSlideItemAnimator); //Set custom animator

        // In Automatic mode the behavior calls OnLoadStarted by itself as the list needs more
        // items, without a load button.
        _loadMore = new LoadOnDemandBehavior
        {
            Mode = LoadOnDemandBehavior.LoadOnDemandMode.Automatic
        };

        FadeItemAnimator animator = new FadeItemAnimator();

        _loadMore.AddListener(this);
        _mRecyclerView?.AddBehavior(_loadMore);
        _mRecyclerView?.SetItemAnimator(animator);

        if (_mRecyclerView is not null)
        {
            _mRecyclerView.HasFixedSize = true;

            // Swipe-to-refresh reports to OnRefreshRequested on this fragment.
            _mRefresher = new SwipeRefreshBehavior(); //the behaviour class
            _mRefresher.AddListener(this);
            _mRecyclerView.AddBehavior(_mRefresher);

            if (_txtButton != null)
                _txtButton.Click += Retry;
            //first Run the Category
            GetJson.RunTask(() => DownloadCategories(0, _shimmerText, _mRecyclerView,_cardMessage,_catIndex), _shimmerText, _mRecyclerView,_cardMessage);

        }
        Function.AddBannerAd(_mAdView);
        // The banner is made visible on the UI thread after AddBannerAd has been given the view.
        _context?.RunOnUiThread(() =>
        {
            _mAdView.Visibility = ViewStates.Visible;
        });
        // Unsubscribed in OnDestroy; without that the static event would keep this fragment alive
        // and reload after it is gone. Detached first, so a view made again keeps one subscription.
        Microsoft.Maui.Networking.Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        Microsoft.Maui.Networking.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        return v;
    }

    /// <summary>
    /// Loads categories and puts them on screen. isFirstLoad 0 fills the list, preferring cache; 1
    /// appends page catIndex. Views are passed in because the method is static and cannot reach
    /// instance fields.
    /// </summary>
    private static async Task DownloadCategories(int isFirstLoad, ShimmerFrameLayout shimmerFrameLayout,
        RadListView recycleview, LinearLayout errorMessage,int catIndex)
    {
        try
        {
            // The token is checked only here, so a cancel during an await does not stop the rest
            // of the run.
            var cancelAds = CancelManager.Token;
            if (cancelAds.IsCancellationRequested)
                return;

            // Cache key built from the categories string resource plus "/Categories".
            // Connectivity_ConnectivityChanged and the final catch build the same key.
            ReadOnlyMemory<char> catData = (_context?.GetString(Resource.String.categories) + "/Categories").AsMemory();

            if (!Function.IsNotConnected())
            {
                switch (isFirstLoad)
                {
                    case 0:
                        // An existing, unexpired cache entry is shown and ends the call. If
                        // reading it throws, break falls through to the network fetch below.
                        if (await CacheAdapter.Exists($"{catData}").ConfigureAwait(false) &&
                            !await CacheAdapter.IsExpired($"{catData}").ConfigureAwait(false))
                            try
                            {
                                _categoryList = await CacheAdapter.Get<List<EmbeddedWpTerm>>($"{catData}").ConfigureAwait(false);
                                GetJson.UpdateUi(_context, "C", _categoryList, shimmerFrameLayout,
                                    recycleview, errorMessage);
                                return;
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        break;

                    case 1:
                        try
                        {
                            // Each request passes catIndex with 10, and a result shorter than 10
                            // is treated as the last page.
                            _categoryList = await GetJson.GetCategoriesAsync(_context,catIndex, 10).ConfigureAwait(false );
                            // An empty or null page means nothing more to load, so load-on-demand
                            // is ended.
                            if (_categoryList == null || _categoryList.Count == 0)
                            {
                                MainThread.BeginInvokeOnMainThread(() => _loadMore?.EndLoad());
                                return;
                            }
                            // Completed on the main thread once the page is in the adapter, so the
                            // cache write below sees the new items.
                            var added = new TaskCompletionSource();
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                //Run on UI
                                 _cAdapter = recycleview?.GetAdapter() as CategoryAdapter;
                                // Only terms with a Count above zero are added, the same rule the
                                // adapter applies before opening a term.
                                _cAdapter?.AddItems(_categoryList.FindAll(m => m?.Count > 0));
                                added.SetResult();
                                _cAdapter?.NotifyLoadingFinished();
                            });
                            // For example, 7 items returned ends load-on-demand so no further page
                            // is requested; exactly 10 keeps it active.
                            if (_categoryList.Count < 10)
                            {
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    _loadMore?.EndLoad();
                                });
                            }

                            try
                            {
                                // Saves all items in the adapter once this page is added, so the
                                // cache holds every page loaded so far rather than only this page.
                                await added.Task.ConfigureAwait(false);
                                await Function.AddToCacheAsync($"{catData}", _cAdapter?.Items).ConfigureAwait(false);
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                        catch (Exception)
                        {
                            // A failed page fetch still ends the load indicator, so it does not
                            // stay spinning.
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                _loadMore?.EndLoad();
                            });
                        }
                        // Mode 1 always returns here and never reaches the full reload below.
                        return;
                }

                // Reached by mode 0 without a usable cache. Page catIndex is fetched and shows
                // only terms with Count above zero.
                _categoryList = await GetJson.GetCategoriesAsync(_context,catIndex, 10).ConfigureAwait(false );
                GetJson.UpdateUi(_context, "C", _categoryList?.FindAll(m => m?.Count > 0 == true),
                    shimmerFrameLayout, recycleview, errorMessage);

                // The cache then holds only this filtered first page, which later appends extend.
                await Function.AddToCacheAsync($"{catData}",
                    _categoryList?.FindAll(m => m?.Count > 0 == true)).ConfigureAwait(false);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Uses the unfiltered count, so a full page of 10 keeps load-on-demand active
                    // even if some terms were hidden.
                    if (_categoryList is not null and { Count: < 10 })
                        _loadMore?.EndLoad();
                });
            }
            else
            {
                // Offline: unexpired cached data is shown if present, otherwise the error card
                // with its retry button.
                MainThread.BeginInvokeOnMainThread(shimmerFrameLayout.StartShimmer);
                //Run on UI
                if (await CacheAdapter.Exists($"{catData}").ConfigureAwait(false) &&
                    !await CacheAdapter.IsExpired($"{catData}").ConfigureAwait(false))
                {
                    _categoryList = await CacheAdapter.Get<List<EmbeddedWpTerm>>($"{catData}").ConfigureAwait(false);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        GetJson.UpdateUi(_context, "C", _categoryList, shimmerFrameLayout,
                            recycleview, errorMessage);
                    });
                }
                else
                {
                    //Run on UI
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Hides the shimmer and the list and shows the error card with the
                        // connection message.
                        GetJson.UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview,
                            ViewStates.Gone, errorMessage, ViewStates.Visible);
                        ((TextView)errorMessage.FindViewById<MaterialTextView>(Resource.Id.tvmessageTitle)).Text =
                            _context?.GetString(Resource.String.network_connect_faile);
                        errorMessage.FindViewById<MaterialTextView>(Resource.Id.tvRetry).Visibility =
                            ViewStates.Visible;
                    });
                }
            }


        }
        catch (Java.IO.EOFException) { }
        catch (Java.Lang.IndexOutOfBoundsException) { }
        catch (UnknownHostException)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                GetJson.UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview,
                    ViewStates.Gone, errorMessage, ViewStates.Visible);
                ((TextView)errorMessage.FindViewById<MaterialTextView>(Resource.Id.tvmessageTitle)).Text =
                    _context?.GetString(Resource.String.network_connect_faile);
                errorMessage.FindViewById<MaterialTextView>(Resource.Id.tvRetry).Visibility =
                    ViewStates.Visible;
            });
        }
        catch (Exception)
        {
            // Any other failure fetches the page once more, blocking on the result. It shows the
            // terms with Count above zero and caches them. An exception here leaves the method.
            _categoryList = GetJson.GetCategoriesAsync(_context,catIndex, 10).GetAwaiter()
                .GetResult()?.FindAll(m => m.Count > 0);
            GetJson.UpdateUi(_context, "C", _categoryList, shimmerFrameLayout, recycleview, errorMessage);
            await Function.AddToCacheAsync($"{_context?.GetString(Resource.String.categories)}" + "/Categories",
                _categoryList).ConfigureAwait(false);
        }
    }


    /// <summary>
    /// Runs as the static connectivity event; it reloads only when Internet access is back and the
    /// cached categories have expired.
    /// </summary>
    private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        ReadOnlyMemory<char> categoriesCacheName = (GetString(Resource.String.categories) + "/Categories").AsMemory();
        if (!(Microsoft.Maui.Networking.Connectivity.NetworkAccess == NetworkAccess.Internet &&
              await CacheAdapter.IsExpired($"{categoriesCacheName}").ConfigureAwait(false))) return;
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                if (_rootView != null)
                    Snackbar.Make(_rootView, Resource.String.application_restored, Snackbar.LengthShort).Show();
            }
            catch (Exception)
            {
                Toast.MakeText(_context, Resource.String.application_restored, ToastLength.Long)?.Show();
            }
        });
        
        // Reloads in mode 0 with the current _catIndex after showing the restored notice.
        GetJson.RunTask(() => DownloadCategories(0, _shimmerText, _mRecyclerView,_cardMessage,_catIndex), _shimmerText, _mRecyclerView,_cardMessage);
    }


    public override void OnDestroy()
    {
        base.OnDestroy();
        try
        {
            // Detaching first keeps the static event from calling into this destroyed fragment.
            Microsoft.Maui.Networking.Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            // Cancelling stops pending downloads; the next view made takes a fresh source.
            CancelManager?.Cancel();
            CancelManager?.Dispose();
            // The banner ad is destroyed together with the fragment.
            _mAdView?.Destroy();
        }
        catch (Exception)
        {
        }
    }

    public override void OnResume()
    {
        base.OnResume();
        try
        {
            // Resume and pause of the ad follow the fragment lifecycle.
            _mAdView?.Resume();
        }
        catch (Exception)
        {
        }
    }

    public override void OnPause()
    {
        base.OnPause();
        try
        {
            _mAdView?.Pause();
        }
        catch (Exception)
        {
        }
    }

    //retry button for internet connection
    private void Retry(object sender, EventArgs e)
    {
        // Offline, the connection message is shown and nothing is loaded.
        if (Function.IsNotConnected())
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, Resource.String.network_connect_faile, Snackbar.LengthShort).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(_context, Resource.String.network_connect_faile, ToastLength.Long)?.Show();
                }
            });
            return;
        }
        // Starts over from page 1 in mode 0, which may show cached data.
        _catIndex = 1;
        GetJson.RunTask(() => DownloadCategories(0, _shimmerText, _mRecyclerView,_cardMessage,_catIndex), _shimmerText, _mRecyclerView,_cardMessage);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        if (view != null) base.OnViewCreated(view, savedInstanceState);
        try
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Tied to ViewLifecycleOwner at Resumed, so the provider applies only while the
                // view is resumed and is removed with it.
                RequireActivity().AddMenuProvider(new ShowMenu(), ViewLifecycleOwner, Lifecycle.State.Resumed);
            });
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Clears the activity menu while this screen is shown; returning false leaves every item
    /// selection unhandled.
    /// </summary>
    private class ShowMenu : Java.Lang.Object, IMenuProvider
    {
        public void OnCreateMenu(IMenu menu, MenuInflater inflater)
        {
            try
            {
                menu?.Clear();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public bool OnMenuItemSelected(IMenuItem item)
        {
            return false;
        }
    }
}
