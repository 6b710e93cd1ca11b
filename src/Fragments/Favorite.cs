/*
 * Shows the saved favorites as a list loaded from Helpers.Database, with pull-to-refresh, a search
 * box in the activity toolbar, swipe gestures on the rows and a banner ad. The list is loaded off
 * the UI thread by GetFavorite when the view is created and again on every resume. A pull on the
 * list reloads it through OnRefreshRequested. Each load hands the results to GetJson.UpdateUi on
 * the UI thread. The list, adapter, list view, search view, activity and fragment are kept in
 * static fields so that the static search handler and the nested ShowMenu can reach them.
 */
using Com.Telerik.Widget.List;
using Facebook.Shimmer;
using Google.Android.Material.TextView;
using Wordpress.Adapters;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Helpers;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace Wordpress.Fragments;

    /// <summary>
    /// The class is its own swipe-refresh listener, so a pull on the list calls OnRefreshRequested.
    /// The ads initialization callback does nothing.
    /// </summary>
    public class Favorite : Fragment, SwipeRefreshBehavior.ISwipeRefreshListener,
        IOnInitializationCompleteListener
    {
        /// <summary>
        /// OnDestroy cancels this source, and GetFavorite checks it before querying the database,
        /// so a load that has not yet reached that check stops there.
        /// </summary>
        private readonly CancellationTokenSource _cancelManager = new();
        private static DbAdapter _mAdapter;
        /// <summary>
        /// Holds the last full result of Database.GetAll. Search filters this list rather than the
        /// rows on screen, so shortening or clearing the query brings back rows that an earlier
        /// query hid.
        /// </summary>
        private static List<Helpers.Database.Favorites> _favList = new();
        private static RadListView _mRecyclerView;

        private LinearLayout _cardMessage;
        private AdView _mAdView;
        private SwipeRefreshBehavior _mFavRefres;
        private SlideItemAnimator _mSlideItemAnimator;
        private ShimmerFrameLayout _shimmerText;
        private static SearchView _mSearchView;
        private MaterialTextView _txtMessage;
        private static FragmentActivity _activity;
        private static Fragment _fragment;

        public void OnInitializationComplete(IInitializationStatus p0)
        {
        }

        /// <summary>
        /// Awaits the database with ConfigureAwait(false), so the code after the await may run on a
        /// pool thread; the UI update is therefore posted back with RunOnUiThread.
        /// </summary>
        public async void OnRefreshRequested()
        {
            try
            {
                // update data source
                _favList = await Helpers.Database.GetAll().ConfigureAwait(false);

                _activity?.RunOnUiThread(() =>
                {
                    // Makes the same call as GetFavorite, so a refresh and a normal load render
                    // the list the same way.
                    Helpers.GetJson.UpdateUi(_activity, "F", _favList, _shimmerText, _mRecyclerView, _cardMessage, 8,
                        this, 1);
                });
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Ending the refresh in finally stops the spinner even when loading throws.
                _activity?.RunOnUiThread(() => { _mFavRefres?.EndRefresh(true); });
            }
        }

        public static Favorite NewInstance()
        {
            var frag1 = new Favorite { Arguments = new Bundle() };
            return frag1;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                MainThread.BeginInvokeOnMainThread(() => { _activity = RequireActivity(); });

                // This instance is what the static search handler passes to each DbAdapter it
                // builds.
                _fragment = this;
                MobileAds.Initialize(_activity);
                HasOptionsMenu = true;
            }
            catch (Exception e)
            {
            }
        }

        // Use this method to return your custom view for this Fragment
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater?.Inflate(Resource.Layout.favorite, null);

            try
            {
                _mRecyclerView = view?.FindViewById<RadListView>(Resource.Id.recyclerView);
                _shimmerText = view?.FindViewById<ShimmerFrameLayout>(Resource.Id.viewShimmerText);
                _cardMessage = view?.FindViewById<LinearLayout>(Resource.Id.cardMessage);
                _txtMessage = view?.FindViewById<MaterialTextView>(Resource.Id.txtMessage);

                try
                {
                    _txtMessage?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(),
                            _activity?.GetString(Resource.String.ads_id_reward_video)),
                        TypefaceStyle.Bold);
                }
                catch (Exception e)
                {
                }

                _mAdView = view?.FindViewById<AdView>(Resource.Id.mAdView);

                if (_mRecyclerView != null)
                {
                    Function.SetLayoutManager(_activity, _activity, _mRecyclerView);
                    _mRecyclerView.HasFixedSize = true;

                    // The behavior reports pulls to this fragment, and AddBehavior attaches it to
                    // the list, which is what triggers OnRefreshRequested.
                    _mFavRefres = new SwipeRefreshBehavior();
                    _mFavRefres.AddListener(this);

                    _mRecyclerView.AddBehavior(_mFavRefres);

                    _mSlideItemAnimator = new SlideItemAnimator();
                    _mRecyclerView?.SetItemAnimator(_mSlideItemAnimator);
                    _mRecyclerView?.SetItemAnimator(new FadeItemAnimator());

                    _mRecyclerView.HasFixedSize = true;

                    // Attaches the row touch gestures that MyItemTouchHelper handles to the list.
                    new ItemTouchHelper(new Adapters.MyItemTouchHelper(this, _activity)).AttachToRecyclerView(
                        _mRecyclerView);
                }

                // Runs the first load on the thread pool. The token only prevents the start if it
                // is already cancelled.
                Task.Run(GetFavorite, _cancelManager.Token).ConfigureAwait(false);

                Function.AddBannerAd(_mAdView, null);

                _activity?.RunOnUiThread(() => { _mAdView.Visibility = ViewStates.Visible; });
            }
            catch (Exception e)
            {
            }

            return view;
        }

        /// <summary>
        /// Rebuilds the list on every change to the query by matching titles with a
        /// case-insensitive substring test. For example, "NET" becomes "net" and matches "Dotnet
        /// tips". An empty query matches every title, and each keystroke creates a new DbAdapter.
        /// </summary>
        private static void MSearchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            try
            {
                var myFilteredArray = _favList.Where(nl => nl.Title.ToLower().Contains(e?.NewText?.ToLower()))
                    .ToList();

                _mAdapter = new DbAdapter(_fragment, _activity, myFilteredArray);
                _mRecyclerView?.SetAdapter(_mAdapter);
                _mAdapter.NotifyLoadingFinished();
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                base.OnViewCreated(view, savedInstanceState);
            }
            catch (Exception e)
            {
            }

            try
            {
                // The menu provider is registered on the activity, so the search item belongs to
                // the activity's toolbar, while this view is resumed (only on the bookmarks tab).
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    var obj = RequireActivity();
                    var mProvider = new ShowMenu();

                    // Each created view adds a new ShowMenu. Passing ViewLifecycleOwner ties that
                    // provider to this view's lifecycle rather than the activity's.
                    obj.AddMenuProvider(mProvider, ViewLifecycleOwner, Lifecycle.State.Resumed);
                });
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Shows the shimmer and hides both the list and the message card before the query, then
        /// lets UpdateUi decide what is shown once data arrives.
        /// </summary>
        private async void GetFavorite()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Helpers.GetJson.UIupdater(_shimmerText, ViewStates.Visible, _mRecyclerView, ViewStates.Gone,
                        _cardMessage, ViewStates.Gone);
                    _shimmerText?.StartShimmer();
                });

                // Checked after the shimmer is posted but before the database is touched.
                if (_cancelManager.Token.IsCancellationRequested) return;

                _favList = await Helpers.Database.GetAll().ConfigureAwait(false);

                // The continuation may be on a pool thread because of ConfigureAwait(false), so
                // the views are updated through RunOnUiThread.
                _activity?.RunOnUiThread(() =>
                {
                    Helpers.GetJson.UpdateUi(_activity, "F", _favList, _shimmerText, _mRecyclerView, _cardMessage, 8,
                        this, 1);
                });
            }
            catch (Exception e)
            {
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            try
            {
                // Reloads on every resume so the list matches the database when the user returns
                // to this screen.
                GetFavorite();
                _mAdView?.Resume();
            }
            catch (Exception e)
            {
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            _mAdView?.Pause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            try
            {
                // Cancel comes before Dispose so that a load still in progress can observe the
                // request.
                _cancelManager?.Cancel();
                _cancelManager?.Dispose();

                _mAdView?.Destroy();
                _mSearchView.QueryTextChange -= MSearchView_QueryTextChange;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so that the managed class can implement the Android
        /// IMenuProvider interface.
        /// </summary>
        private class ShowMenu : Java.Lang.Object, IMenuProvider
        {
            public void OnCreateMenu(IMenu menu, MenuInflater inflater)
            {
                try
                {
                    // Clears existing items so the menu holds only the search item.
                    menu?.Clear();
                    inflater?.Inflate(Resource.Menu.search_item, menu);
                    // The search view is stored statically so that OnDestroy can detach the
                    // handler that is attached on the next line.
                    _mSearchView = menu?.FindItem(Resource.Id.menu_search)?.ActionView as SearchView;

                    if (_mSearchView != null) _mSearchView.QueryTextChange += MSearchView_QueryTextChange;
                }
                catch (Exception e)
                {
                }
            }

            public bool OnMenuItemSelected(IMenuItem item)
            {
                // Returns false, so menu selections are not consumed here.
                return false;
            }
        }
    }
