/*
 * Shows a grid of site authors fetched ten per page, backed by a local cache, with a banner ad
 * below. OnCreateView connects the list's swipe-refresh and load-on-demand behaviours to this
 * fragment and starts GetUsers in mode 0. Refresh calls GetUsers in mode 2 and load-more calls it
 * in mode 1. GetUsers picks the cached list or the network, then either hands a whole list to
 * GetJson.UpdateUi or appends one page to the adapter. It writes the result back to the cache and
 * ends load-on-demand when a page comes back short. The page counter is static, so every instance
 * of this screen shares it.
 */
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Com.Telerik.Widget.List;
using Google.Android.Material.TextView;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Android.Graphics;
using Android.Net;
using Android.Views.Animations;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using DE.Hdodenhof.Circleimageview;
using Facebook.Shimmer;
using Google.Android.Material.Snackbar;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Java.IO;
using Java.Lang;
using Java.Net;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Adapters;
using Wordpress.Helpers;
using Wordpress.Models;
using EOFException = Java.IO.EOFException;
using Exception = System.Exception;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Wordpress.Fragments
{
    /// <summary>
    /// The fragment listens to its own list: the two Telerik behaviours added in OnCreateView call
    /// back into OnLoadStarted and OnRefreshRequested.
    /// </summary>
    public class Users : Fragment, LoadOnDemandBehavior.ILoadOnDemandListener, SwipeRefreshBehavior.ISwipeRefreshListener,
        IOnInitializationCompleteListener
    {
        /// <summary>
        /// OnDestroy cancels and disposes this source. The load-more, refresh and GetUsers paths
        /// check its token before doing anything, so no new load starts after the fragment is
        /// destroyed.
        /// </summary>
        private readonly CancellationTokenSource _cancelManager = new CancellationTokenSource();
        /// <summary>
        /// This is the page number sent to the endpoint. OnLoadStarted raises it before each page
        /// request, and refresh, retry and a network first load set it back to 1.
        /// </summary>
        private static int _userIndex = 1;
        LinearLayout _cardMessage;
        FragmentActivity _context;
        LoadOnDemandBehavior _loadMore;
        AdView _mAdView;
        GridLayoutManager _mLayoutManager;
        RadListView _mRecyclerView;
        SwipeRefreshBehavior _mRefresher;
        SlideItemAnimator _mSlideItemAnimator;
        RelativeLayout _rootView;
        ShimmerFrameLayout _shimmerText;
        MaterialTextView _txtMessage;
        MaterialTextView _txtButton;
        UsersAdapter _uAdapter;
        /// <summary>
        /// Holds the last list read from the cache or the network. In mode 1 it holds only the
        /// newest page, not the whole list.
        /// </summary>
        List<EmbeddedAuthor> _userResult;

        public void OnLoadFinished()
        {
        }

        /// <summary>
        /// The load-on-demand behaviour calls this as the user nears the end of the list. Offline,
        /// no request is made, the counter is left alone and the behaviour's load is ended at once.
        /// </summary>
        public void OnLoadStarted()
        {
            try
            {
                if (_cancelManager.Token.IsCancellationRequested) return;

                if (!Function.IsNotConnected())
                {
                    // The counter is raised before the fetch, so GetUsers(1) asks for the next
                    // page: after page 1 it requests page 2.
                    _userIndex++;

                    // The fetch runs off the UI thread, and GetUsers sends its own view changes
                    // back to the main thread.
                    Task.Run(
                        () => GetUsers(1), _cancelManager.Token);
                }
                else
                {
                    _loadMore?.EndLoad();
                }
            }
            catch (Exception ex)
            {
                // If the snackbar cannot be made on _rootView, the same message falls back to a
                // toast.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Snackbar.Make(_rootView, ex.Message, Snackbar.LengthShort).Show();
                    }
                    catch (Exception)
                    {
                        Toast.MakeText(_context, ex.Message, ToastLength.Short)?.Show();
                    }
                });
            }
        }

        public void OnInitializationComplete(IInitializationStatus p0)
        {
        }

        public void OnRefreshRequested()
        {
            try
            {
                if (_cancelManager.Token.IsCancellationRequested) return;
                // Swipe-to-refresh starts again from page 1 and reloads from the network. The
                // continuation stops the spinner whether or not the load found anything, because
                // GetUsers swallows its own exceptions.
                _userIndex = 1;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Mode 2 fetches the first page from the network and caches it, past the kept list.
                    Task.Run(
                        () => GetUsers(2), _cancelManager.Token).ContinueWith(_ => MainThread.BeginInvokeOnMainThread(() => { _mRefresher?.EndRefresh(true); }),
                        _cancelManager.Token);
                });
            }
            catch (Exception ex)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Snackbar.Make(_rootView, ex.Message, Snackbar.LengthShort).Show();
                    }
                    catch (Exception)
                    {
                        Toast.MakeText(_context, ex.Message, ToastLength.Short)?.Show();
                    }

                    // The spinner is stopped here as well, because the continuation that normally
                    // stops it was never set up.
                    _mRefresher?.EndRefresh(true);
                });
            }
        }


        public static Users NewInstance()
        {
            // The arguments bundle is empty; the fragment takes no input.
            return new Users {Arguments = new Bundle()};
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // _context is taken from the hosting activity on the main thread. Later setup
                // reads it: fonts, the column count and the fetches.
                MainThread.BeginInvokeOnMainThread(() => { _context = RequireActivity(); });
                MobileAds.Initialize(_context);
                HasOptionsMenu = true;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated with no parent, so the root element's own layout attributes
            // are not applied.
            var view = inflater?.Inflate(Resource.Layout.fragment_user, null);

            _rootView = view?.FindViewById<RelativeLayout>(Resource.Id.rootView);
            _mRecyclerView = view?.FindViewById<RadListView>(Resource.Id.recyler);
            _shimmerText = view?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmer_view_container);
            _cardMessage = view?.FindViewById<LinearLayout>(Resource.Id.cardMessage);
            _txtMessage = view?.FindViewById<MaterialTextView>(Resource.Id.txt_message);
            _txtButton = view?.FindViewById<MaterialTextView>(Resource.Id.txt_button);

            try
            {
                // If loading the font fails, both labels keep their default typeface.
                _txtMessage?.SetTypeface(
                    Function.GetFont(_context, "Omar".AsMemory(), _context?.GetString(Resource.String.customfonttype)),
                    TypefaceStyle.Bold);
                _txtButton?.SetTypeface(
                    Function.GetFont(_context, "Omar".AsMemory(), _context?.GetString(Resource.String.customfonttype)),
                    TypefaceStyle.Bold);
            }
            catch (Exception)
            {
                // ignored
            }

            _mAdView = view?.FindViewById<AdView>(Resource.Id.adView);

            // Wide screens get more columns: a ScreenWidth of 1080 gives 5 per row, 720 gives 3,
            // and exactly 800 still gives 3.
            _mLayoutManager = Function.ScreenWidth(_context) > 800 ? new GridLayoutManager(Context, 5) : new GridLayoutManager(Context, 3);
            _mRecyclerView?.SetLayoutManager(_mLayoutManager);

            _mSlideItemAnimator = new SlideItemAnimator();
            _mRecyclerView?.SetItemAnimator(_mSlideItemAnimator);

            if (_mRecyclerView != null)
            {
                _mRecyclerView.HasFixedSize = true;
                _mRefresher = new SwipeRefreshBehavior();
                _mRefresher.AddListener(this);
                _mRecyclerView.AddBehavior(_mRefresher);


                // In Automatic mode the behaviour asks for the next page by itself as the user
                // scrolls to the end, which calls OnLoadStarted.
                _loadMore = new LoadOnDemandBehavior() {Mode = LoadOnDemandBehavior.LoadOnDemandMode.Automatic};
                Com.Telerik.Widget.List.FadeItemAnimator fadeIn = new Com.Telerik.Widget.List.FadeItemAnimator();
                _loadMore.AddListener(this);
                _mRecyclerView.AddBehavior(_loadMore);
                _mRecyclerView.SetItemAnimator(fadeIn);
                // The retry button on the message card runs the first load again.
                if (_txtButton != null) _txtButton.Click += Retry;


                // The first load uses mode 0, which prefers a fresh cache. RunTask is also given
                // the shimmer, the list and the message card.
                GetJson.RunTask(() => GetUsers(0), _shimmerText, _mRecyclerView, _cardMessage);
            }

            // The ad is requested first and then made visible on the main thread.
            Function.AddBannerAd(_mAdView, null);
            MainThread.BeginInvokeOnMainThread(() => _mAdView.Visibility = ViewStates.Visible);
            return view;
        }

        /// <summary>
        /// isFirstLoad selects the source. 0 is a first load: a fresh non-empty cache, or else page
        /// 1 from the network. 1 appends the next page. Any other value replaces the list with a
        /// network page. Offline the mode is ignored, and only a fresh cache can fill the screen.
        /// </summary>
        private async Task GetUsers(int isFirstLoad)
        {
            // Any exception below, from the network or the cache, is caught at the end and
            // dropped. The returned task therefore completes normally and no message is shown.
            try
            {
                var ct = _cancelManager.Token;
                if (ct.IsCancellationRequested) return;

                // Every mode and the offline path read and write the cache under this one key,
                // built from the section link plus "/Users".
                var userData = $"{GetString(Resource.String.SectionLink)}/Users".AsMemory();

                bool exists;
                // Offline, a cached list is used only if it exists and has not expired. Otherwise
                // the message card asks the user to check the connection and shows the retry
                // button.
                if (Function.IsNotConnected())
                {
                    exists = await CacheAdapter.Exists($"{userData}").ConfigureAwait(false);
                    // From here on, exists means "present and not expired".
                    if (exists)
                        exists = !await CacheAdapter.IsExpired($"{userData}").ConfigureAwait(false);
                    if (exists)
                    {
                        try
                        {
                            _userResult = await CacheAdapter
                                .Get<List<EmbeddedAuthor>>($"{userData}")
                                .ConfigureAwait(false);

                            GetJson.UpdateUi(_context, "U", _userResult, _shimmerText, _mRecyclerView, _cardMessage,
                                (int) ViewStates.Gone);
                        }
                        catch (Exception)
                        {
                            // A cache read that throws is treated the same as having no cache.
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                GetJson.UIupdater(_shimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone,
                                    _cardMessage, ViewStates.Visible);
                                _txtMessage.Text = _context?.GetString(Resource.String.Lbl_check_wifi);
                                _txtButton.Visibility = ViewStates.Visible;
                            });
                        }
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            GetJson.UIupdater(_shimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone,
                                _cardMessage, ViewStates.Visible);
                            _txtMessage.Text = _context?.GetString(Resource.String.Lbl_check_wifi);
                            _txtButton.Visibility = ViewStates.Visible;
                        });
                    }
                }
                else
                {
                    switch (isFirstLoad)
                    {
                        case 0:
                        {
                            exists = await CacheAdapter.Exists($"{userData}").ConfigureAwait(false);
                            if (exists)
                                exists = !await CacheAdapter.IsExpired($"{userData}").ConfigureAwait(false);
                            if (exists)
                            {
                                try
                                {
                                    _userResult = await CacheAdapter.Get<List<EmbeddedAuthor>>($"{userData}")
                                        .ConfigureAwait(false);
                                    // A null or empty cached list falls through to the network
                                    // request below, and so does a read that throws.
                                    if (_userResult != null && _userResult.Count != 0)
                                    {
                                        GetJson.UpdateUi(_context, "U", _userResult, _shimmerText, _mRecyclerView,
                                            _cardMessage, (int) ViewStates.Gone);

                                        // Pages hold 10 authors, so a shorter list means there are
                                        // no more pages: with 7 cached authors, load-on-demand is
                                        // ended.
                                        if (_userResult.Count < 10)
                                            MainThread.BeginInvokeOnMainThread(() => { _loadMore?.EndLoad(); });
                                        return;
                                    }
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }

                            // The list starts again at page 1, whatever page an earlier screen reached.
                            _userIndex = 1;
                            // Requests page _userIndex, which is now 1, with 10 authors per page.
                            _userResult = await Task.Run(
                                () => GetJson.GetUsersAsync(_context, _userIndex, 10, "id", null, "238"),
                                _cancelManager.Token).ConfigureAwait(false);
                            GetJson.UpdateUi(_context, "U", _userResult, _shimmerText, _mRecyclerView, _cardMessage,
                                (int) ViewStates.Gone);

                            try
                            {
                                // The page is written under the key that later first loads and
                                // offline reads check.
                                await Function.AddToCacheAsync(
                                    $"{userData}",
                                    _userResult, 15).ConfigureAwait(false);

                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    // A first page shorter than 10 means there is nothing more to
                                    // load.
                                    if (_userResult != null && _userResult.Count < 10) _loadMore?.EndLoad();
                                });
                            }
                            catch (Exception)
                            {
                                // ignored
                            }


                            break;
                        }
                        case 1:
                            // Fetches the page number that OnLoadStarted has just moved _userIndex
                            // to.
                            _userResult = await Task.Run(
                                () => GetJson.GetUsersAsync(_context, _userIndex, 10, "id", null, "238"),
                                _cancelManager.Token).ConfigureAwait(false);
                            // An empty page means the end has been reached: load-on-demand is
                            // ended and nothing is cached.
                            if (_userResult == null || _userResult.Count == 0)
                            {
                                MainThread.BeginInvokeOnMainThread(() => { _loadMore?.EndLoad(); });
                                return;
                            }

                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                // On the main thread, the page is appended to the adapter already
                                // set on the list, and its loading indicator is cleared.
                                _uAdapter = _mRecyclerView?.GetAdapter() as UsersAdapter;
                                _uAdapter?.AddItems(_userResult);
                                _uAdapter?.NotifyLoadingFinished();
                            });

                            try
                            {
                                // The whole adapter list is cached, not just this page, so a later
                                // offline or first load shows every page fetched so far.
                                await Function.AddToCacheAsync(
                                    $"{userData}",
                                    _uAdapter?.Items, 15).ConfigureAwait(false);

                                // A page of fewer than 10 authors is the last one.
                                if (_userResult?.Count < 10)
                                    MainThread.BeginInvokeOnMainThread(() => { _loadMore?.EndLoad(); });
                            }
                            catch (Exception)
                            {
                                // ignored
                            }

                            break;
                        default:
                            // This is the same request as a first load, but it always goes to the
                            // network without trying the cache; refresh lands here with mode 2.
                            _userResult = await Task.Run(
                                () => GetJson.GetUsersAsync(_context, _userIndex, 10, "id", null, "238"),
                                _cancelManager.Token).ConfigureAwait(false);
                            GetJson.UpdateUi(_context, "U", _userResult, _shimmerText, _mRecyclerView, _cardMessage,
                                (int) ViewStates.Gone);

                            try
                            {
                                await Function.AddToCacheAsync(
                                    $"{userData}",
                                    _userResult, 15).ConfigureAwait(false);

                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    if (_userResult != null && _userResult.Count < 10) _loadMore?.EndLoad();
                                });
                            }
                            catch (Exception)
                            {
                                // ignored
                            }


                            break;
                    }
                }
            }
            catch (EOFException)
            {
            }
            catch (IndexOutOfBoundsException)
            {
            }
            catch (UnknownHostException)
            {
            }
            catch (Exception)
            {
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            try
            {
                // Cancelling comes first so pending loads stop starting; then the token source and
                // the ad are released.
                _cancelManager?.Cancel();
                _cancelManager?.Dispose();
                _mAdView?.Destroy();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #region Events

        public override void OnResume()
        {
            base.OnResume();
            try
            {
                // The ad view follows the fragment's resume.
                _mAdView?.Resume();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            try
            {
                // The ad view follows the fragment's pause.
                _mAdView?.Pause();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        void Retry(object sender, EventArgs e)
        {
            // Offline, Retry only shows the connection message. Online, it goes back to page 1 and
            // runs the mode-0 load, cache first.
            if (Function.IsNotConnected())
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Snackbar.Make(_rootView, Resource.String.Lbl_check_wifi, Snackbar.LengthShort).Show();
                    }
                    catch (Exception)
                    {
                        Toast.MakeText(_context, Resource.String.Lbl_check_wifi, ToastLength.Short)?.Show();
                    }
                });
            else
            {
                _userIndex = 1;
                GetJson.RunTask(() => GetUsers(0), _shimmerText, _mRecyclerView, _cardMessage);
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            try
            {
                // Registers the menu provider with the activity on the main thread.
                MainThread.BeginInvokeOnMainThread(() => RequireActivity().AddMenuProvider(new ShowMenu()));
            }
            catch (System.Exception)
            {
                // ignored
            }
        }

        #endregion
        #region Menu

        /// <summary>
        /// OnCreateMenu clears whatever menu it is given, so no options items are shown through
        /// this provider.
        /// </summary>
        class ShowMenu : Java.Lang.Object, IMenuProvider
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
                // Returning false leaves item selection to any other handler.
                return false;
            }
        }

        #endregion
    }
}
