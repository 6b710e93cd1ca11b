/*
 * Shows a paged article feed in a RadListView and keeps it filled through
 * GetJson.DownloadFeedAsync. OnCreateView finds the views, attaches the load-on-demand and
 * swipe-refresh behaviors, starts the first cached load, subscribes to connectivity changes and
 * starts a background check for newer posts. Loading more raises PageIndex and passes 1 as the
 * second download argument. Refresh, the reload button, retry and regained connectivity reset
 * PageIndex to 1 and pass 0. Static fields carry the activity, list and search view to the nested
 * menu provider and the static search handler, and one CancellationTokenSource is cancelled with
 * the fragment in OnDestroy.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Google.Android.Material.Button;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextView;
using Wordpress.Adapters;
using Wordpress.Helpers;
using Com.Telerik.Widget.List;
using Com.Telerik.Widget.List.Decorations;
using AndroidX.RecyclerView.Widget;
using Facebook.Shimmer;
using Function = Wordpress.Helpers.Function;
using SearchView = AndroidX.AppCompat.Widget.SearchView;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;

namespace Wordpress.Fragments;

/// <summary>
/// Acts as its own listener for both list behaviors, so the list calls back into this instance to
/// load more items or to refresh.
/// </summary>
public class CardFeed : Fragment, LoadOnDemandBehavior.ILoadOnDemandListener, SwipeRefreshBehavior.ISwipeRefreshListener
{
    /// <summary>
    /// Static so the static submit handler and the nested ShowMenu class can reach it; it holds
    /// whichever search view was taken from the menu most recently.
    /// </summary>
    private static SearchView _mSearchView;
    /// <summary>
    /// Set only from the callback that OnCreate posts to the main thread, so it stays unassigned or
    /// keeps an older value until that callback runs.
    /// </summary>
    private static FragmentActivity _activity;
    public LoadOnDemandBehavior LoadMore;
    private static RadListView _mRecyclerView;
    private SwipeRefreshBehavior _mRefresher;
    /// <summary>
    /// Its token is passed to every background download this fragment queues, and OnDestroy cancels
    /// and disposes it.
    /// </summary>
    private readonly CancellationTokenSource _cancelManager = new();
    private MaterialButton _reload;
    private RelativeLayout _rootView;
    private ShimmerFrameLayout _shimmerText;
    private LinearLayout _cardMessage;
    private MaterialTextView _txtMassege, _txtButton;
    /// <summary>
    /// 1-based page counter. A load-more request raises it before fetching, so the first extra
    /// request asks for page 2, and each reload path sets it back to 1.
    /// </summary>
    public int PageIndex = 1;

    /// <summary>
    ///     Load More Items
    /// </summary>
    void LoadOnDemandBehavior.ILoadOnDemandListener.OnLoadFinished()
    {
        
    }


    /// <summary>
    /// When offline, EndLoad is called right away so the list stops waiting for items and nothing
    /// is fetched.
    /// </summary>
    void LoadOnDemandBehavior.ILoadOnDemandListener.OnLoadStarted()
    {
        try
        {
            if (Function.IsNotConnected())
            {
                LoadMore?.EndLoad();
                return;
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Skips the page increment and the download once the fragment has cancelled its
                // work.
                if (_cancelManager.Token.IsCancellationRequested)
                    return;

                // Incremented on the main thread just before the request, so consecutive loads ask
                // for pages 2, 3, 4 and so on.
                PageIndex++;
                Task.Run(() => GetJson.DownloadFeedAsync(_activity, 1, _shimmerText, _mRecyclerView, _cardMessage,
                    PageIndex), _cancelManager.Token).ConfigureAwait(false);
            });
        }
        catch (Exception e)
        {
            // Errors are shown on the main thread, with a Snackbar on the root view first and a
            // toast if building or showing the Snackbar throws.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, e.Message, Snackbar.LengthShort).Show();
                }
                catch (Exception exception)
                {
                    Toast.MakeText(_activity, e.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }

    /// <summary>
    /// refresh items
    /// </summary>
    void SwipeRefreshBehavior.ISwipeRefreshListener.OnRefreshRequested()
    {
        // When offline, only the refresh indicator is ended and the current list is kept.
        if (Function.IsNotConnected())
        {
            MainThread.BeginInvokeOnMainThread(() => { _mRefresher?.EndRefresh(true); });
            return;
        }

        try
        {
            // Resets before the fetch so page 1 is requested, and a later load-more continues from
            // page 2.
            PageIndex = 1;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Task.Run unwraps the async download, so ContinueWith runs after the download
                // finishes, faults or is cancelled, and ends the refresh indicator in each of
                // these cases.
                Task.Run(() => GetJson.DownloadFeedAsync(Activity, 0, _shimmerText, _mRecyclerView, _cardMessage,
                        PageIndex, true), _cancelManager.Token)
                    .ContinueWith(_ => MainThread.BeginInvokeOnMainThread(() => { _mRefresher?.EndRefresh(true); })).ConfigureAwait(false);
            });
        }
        catch (Exception e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, e.Message, Snackbar.LengthShort).Show();
                }
                catch (Exception exception)
                {
                    Toast.MakeText(Activity, e.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }

    /// <summary>
    /// Returns a fragment with an empty arguments bundle; nothing in this class reads from it.
    /// </summary>
    public static CardFeed NewInstance()
    {
        return new CardFeed
        {
            Arguments = new Bundle()
        };
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);

            // The menu itself comes from the ShowMenu provider that OnViewCreated registers.
            HasOptionsMenu = true;

            MainThread.BeginInvokeOnMainThread(() => { _activity = RequireActivity(); });
        }
        catch (Exception e)
        {
        }
    }


    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var mainView = inflater?.Inflate(Resource.Layout.item_cardfeedview, null);
        try
        {
            _rootView = mainView?.FindViewById<RelativeLayout>(Resource.Id.Linear);
            _mRecyclerView = mainView?.FindViewById<RadListView>(Resource.Id.cardListView);
            _cardMessage = mainView?.FindViewById<LinearLayout>(Resource.Id.card_message);
            _txtMassege = mainView?.FindViewById<MaterialTextView>(Resource.Id.txt_Massege);
            _txtButton = mainView?.FindViewById<MaterialTextView>(Resource.Id.txt_Button);
            _shimmerText = mainView?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmer_text);

            
            try
            {
                // Any failure while loading the font is ignored, and the texts keep their default
                // typeface.
                _txtMassege?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.Lbl_Font)), TypefaceStyle.Bold);
                _txtButton?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.Lbl_Font)), TypefaceStyle.Bold);
            }
            catch (Exception e)
            {
            }
            
            

            // In automatic mode the behavior asks for the next page by itself as the list is
            // scrolled, which calls OnLoadStarted.
            LoadMore = new LoadOnDemandBehavior
            {
                Mode = LoadOnDemandBehavior.LoadOnDemandMode.Automatic
            };

            Function.SetLayoutManager(_activity, _activity, _mRecyclerView);


            var fadeItemAnimator = new FadeItemAnimator();

            LoadMore.AddListener(this);
            _mRecyclerView?.AddBehavior(LoadMore);

            _mRecyclerView?.SetItemAnimator(fadeItemAnimator);

            _mRefresher = new SwipeRefreshBehavior();
            _mRefresher.AddListener(this);
            // Lets sideways drags stay with the list while it can scroll horizontally, instead of
            // going to its parent.
            _mRecyclerView?.AddOnItemTouchListener(new MovementListener());
            _mRecyclerView?.AddBehavior(_mRefresher);

            if (_mRecyclerView != null)
            {
                _mRecyclerView.HasFixedSize = true;
                // The first load shows the cached page 1 while it is valid (also off line) and saves
                // page 1 to the cache (what NewsSlider reads), which none of the later reloads do.
                GetJson.RunTask(() => GetJson.DownloadFeedAsync(_activity, 0, _shimmerText, _mRecyclerView, _cardMessage,
                    PageIndex, true, saveData: true, getSaved: true), _shimmerText, _mRecyclerView, _cardMessage);
            }
            
            // Paired with the removal in OnDestroy.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            

            // The reload button is shown only after CheckForNewPosts finds a newer article, and
            // the retry text is wired only when that button exists.
            _reload = mainView?.FindViewById<MaterialButton>(Resource.Id.reload);
            if (_reload != null)
            {
                _reload.Click += Reload_Click;

                try
                {
                    if (_txtButton != null)
                        _txtButton.Click += Retry;

                    // Runs in the background so the network check does not delay returning the
                    // view.
                    Task.Run(CheckForNewPosts, _cancelManager.Token).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                }
            }
        }
        catch (Exception e)
        {
        }

        return mainView;
    }

    /// <summary>
    ///     check new post
    /// </summary>
    private async void CheckForNewPosts()
    {
        // Compares the stored "ArticleID" preference with the id from the server. When the stored
        // id is "0" (the default if none is stored), the button stays hidden. For example, stored
        // "120" and server "125" shows the reload button, while two equal ids leave it hidden.
        // Errors are ignored because nothing awaits this async void method.
        if (Function.IsNotConnected())
            return;
        
        try
        {
            var postid = await GetJson.CheckNewPostAsync(_activity).ConfigureAwait(false);
            var postIdTemp = Function.Pref?.GetString("ArticleID", "0");
            if (!postIdTemp.AsMemory().ToString().Equals("0") && !postIdTemp.AsMemory().ToString().Equals(postid))
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _reload.Visibility = ViewStates.Visible;
                });
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    ///     Event Reload Posts
    /// </summary>
    private void Reload_Click(object sender, EventArgs e)
    {
        // Hides the reload button and loads page 1 again. After the load it also ends the
        // swipe-refresh indicator.
        if (Function.IsNotConnected())
            return;
        
        PageIndex = 1;

        MainThread.BeginInvokeOnMainThread(() =>
        {
            _reload.Visibility = ViewStates.Gone;

            Task.Run(() => GetJson.DownloadFeedAsync(Activity, 0, _shimmerText, _mRecyclerView, _cardMessage, PageIndex, true),_cancelManager.Token)
                .ContinueWith(_ => MainThread.BeginInvokeOnMainThread(() =>
                {
                    _mRefresher?.EndRefresh(true);
                })).ConfigureAwait(false);
        });
    }

    private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        // Acts only when internet access is reported and the cached article page has expired. In
        // every other case the method returns without showing anything or reloading.
        if (Connectivity.NetworkAccess != NetworkAccess.Internet || !await CacheAdapter.IsExpired(GetString(Resource.String.ARTICLE_PAGE).AsMemory().ToString()).ConfigureAwait(false))
            return;

        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                if (_rootView != null)
                    Snackbar.Make(_rootView, Resource.String.Lbl_CheckYourInternetConnection, Snackbar.LengthShort).Show();
            }
            catch (Exception exception)
            {
                Toast.MakeText(Activity, Resource.String.Lbl_CheckYourInternetConnection, ToastLength.Long)?.Show();
            }
        });
            
        // The counter resets before the reload, as for a refresh, so page 1 is loaded again.
        PageIndex = 1;
        GetJson.RunTask(() => GetJson.DownloadFeedAsync(Activity, 0, _shimmerText, _mRecyclerView, _cardMessage,
            PageIndex, true), _shimmerText, _mRecyclerView, _cardMessage);
    }


    /// <summary>
    /// Detaches the connectivity handler, cancels the queued downloads, and removes the static
    /// search handler so it no longer runs after this fragment is gone.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        try
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _cancelManager?.Cancel();
            _cancelManager?.Dispose();
            
            // The submit handler is static and attached once to the search view, so it is removed
            // here with the fragment.
            if (_mSearchView != null)
                _mSearchView.QueryTextSubmit -= MSearchView_QueryTextSubmit;

        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    ///     try again to load the articles
    /// </summary>
    private void Retry(object sender, EventArgs args)
    {
        // When offline, only a message is shown and the list is not touched.
        if (Function.IsNotConnected())
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, Resource.String.Lbl_Someting_went_wrong_try_again_later, Snackbar.LengthShort).Show();
                }
                catch (Exception exception)
                {
                    Toast.MakeText(Activity, Resource.String.Lbl_Someting_went_wrong_try_again_later, ToastLength.Long)?.Show();
                }
            });

            return;
        }

        PageIndex = 1;
        GetJson.RunTask(() => GetJson.DownloadFeedAsync(Activity, 0, _shimmerText, _mRecyclerView, _cardMessage,
            PageIndex, true), _shimmerText, _mRecyclerView, _cardMessage);
    }

    /// <summary>
    /// The base call is made only when a view was actually created.
    /// </summary>
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        if (view != null)
            base.OnViewCreated(view, savedInstanceState);

        try
        {
            // The provider follows this view's lifecycle, so the feed's search is offered only while
            // the view is resumed.
            MainThread.BeginInvokeOnMainThread(() => { RequireActivity().AddMenuProvider(new ShowMenu(), ViewLifecycleOwner, Lifecycle.State.Resumed); });
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Menu provider that replaces the activity's menu with the main menu and connects its search
    /// item.
    /// </summary>
    private class ShowMenu : Java.Lang.Object, IMenuProvider
    {
        public void OnCreateMenu(IMenu menu, MenuInflater inflater)
        {
            try
            {
                // Clearing first means only the main menu's items are shown, however often the
                // menu is rebuilt.
                menu?.Clear();
                inflater?.Inflate(Resource.Menu.MainMenu, menu);
            }
            catch (Exception e)
            {
            }
        }

        public bool OnMenuItemSelected(IMenuItem item)
        {
            try
            {
                if (item?.ItemId == Resource.Id.action_search)
                {
                    // Kept in the static field so OnDestroy and the submit handler can reach this
                    // search view later.
                    _mSearchView = item.ActionView as SearchView;


                    // The submit handler is detached before it is attached, so repeated selections
                    // of the search item keep a single subscription.
                    if (_mSearchView != null)
                    {
                        _mSearchView.QueryTextSubmit -= MSearchView_QueryTextSubmit;
                        _mSearchView.QueryTextSubmit += MSearchView_QueryTextSubmit;
                    }

                    // Collapsing the search item pops the activity's back stack, which closes the
                    // result screen added on submit.
                    item.SetOnActionExpandListener(new SearchViewListener(_activity));
                }
            }
            catch (Exception e)
            {
            }

            // Returns false so the selection is not marked as handled and normal menu processing
            // continues.
            return false;
        }
    }

    /// <summary>
    /// Takes focus away from the search field, then opens DetailProfile with the query as both
    /// profile id and name and "Search" as the adapter value.
    /// </summary>
    private static void MSearchView_QueryTextSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
    {
        _mSearchView?.ClearFocus();
        try
        {
            DetailProfile fr = new DetailProfile();
            Bundle bundle = new Bundle();

            var manager = _activity?.SupportFragmentManager;
            var trans = manager?.BeginTransaction();

            bundle.PutString("ProfileID", e.Query);
            bundle.PutString("ProfileName", e.Query);
            bundle.PutString("ProfileAdapter", "Search");
            try
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    fr.Arguments = bundle;
                    // The result is added over the Linear container and put on the back stack, so
                    // Back or collapsing search removes it and shows the feed again.
                    trans?.Add(Resource.Id.Linear, fr, "DetailProfileTag");
                    trans?.AddToBackStack(null);
                    trans?.Commit();
                });
            }
            catch (Exception exception)
            {
            }
        }
        catch (Exception ex)
        {
            // Failures in building the transaction are shown as a toast on the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Toast.MakeText(_activity, ex.Message, ToastLength.Long)?.Show();
            });
        }
    }
}
