/*
 * Shows a list of video feed entries in a Telerik RadListView, loads them from a local cache or
 * the network, lets the user pick a grid layout and opens a video on tap. OnCreateView wires up
 * the list, swipe-to-refresh, the retry button and the connectivity event, then starts
 * GetVideosAsync. Refresh, retry and regained connectivity all rerun that same loader. The loader
 * stores the result in the static VideoList and hands the entries to VideosAdapter, which binds
 * each Entry and starts VideoPlayer on click. The views and the activity live in static fields
 * shared with the nested menu provider, which changes layouts through GetLayoutManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Ads;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Facebook.Shimmer;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextView;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Wordpress.Activities;
using Wordpress.Adapters;
using Wordpress.Helpers;
using Wordpress.Models;
using Object = Java.Lang.Object;

namespace Wordpress.Fragments;

/// <summary>
/// Implements the Telerik swipe-refresh listener so the SwipeRefreshBehavior attached in
/// OnCreateView calls OnRefreshRequested when the user pulls the list.
/// </summary>
public class Videos : Fragment, Com.Telerik.Widget.List.SwipeRefreshBehavior.ISwipeRefreshListener
{
    /// <summary>
    /// Token source for pull-to-refresh loads only; OnDestroy cancels and disposes it, and
    /// OnRefreshRequested returns early once cancellation was requested.
    /// </summary>
    private readonly CancellationTokenSource _cancelManager = new();
    /// <summary>
    /// These fields are static, so every Videos instance shares them, and the nested ShowMenu and
    /// the static GetLayoutManager can reach them; each OnCreateView overwrites the view
    /// references.
    /// </summary>
    private static VideosAdapter _vAdapter;
    private static LinearLayout _cardMessage;
    private static AdView _mAdView;
    private static GridLayoutManager _mLayoutManager;
    private static Com.Telerik.Widget.List.RadListView _mRecyclerView;
    private static Com.Telerik.Widget.List.SwipeRefreshBehavior _mRefresher;
    private static ShimmerFrameLayout _mShimmerText;
    private static RelativeLayout _rootView;
    private static MaterialTextView _txtMessage, _txtButton;
    private static FragmentActivity _activity;
    /// <summary>
    /// Holds the feed from the most recent successful read, from cache or network; the adapters are
    /// built from its feed.entry list.
    /// </summary>
    private static YoutubeRoot VideoList { get; set; } = new();

    public static Videos NewInstance()
    {
        return new Videos { Arguments = new Bundle() };
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);
            // Opts the fragment into the options menu; the grid choices themselves come from
            // ShowMenu, registered in OnViewCreated.
            HasOptionsMenu = true;
            // The activity is captured through a main-thread dispatch, so _activity is set only
            // once that callback runs; exceptions here are swallowed.
            MainThread.BeginInvokeOnMainThread(() => { _activity = RequireActivity(); });
        }
        catch (Exception)
        {
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = inflater?.Inflate(Resource.Layout.R_videos, null);
        _rootView = view?.FindViewById<RelativeLayout>(Resource.Id.RootView);
        _mRecyclerView = view?.FindViewById<Com.Telerik.Widget.List.RadListView>(Resource.Id.recycler_view1);
        _cardMessage = view?.FindViewById<LinearLayout>(Resource.Id.card_view2);
        _mShimmerText = view?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmer_text);
        _txtMessage = view?.FindViewById<MaterialTextView>(Resource.Id.txtMessage);
        _txtButton = view?.FindViewById<MaterialTextView>(Resource.Id.txtButton);
        try
        {
            // Both labels use the font Function.GetFont picks for the no-videos message text; on
            // failure they keep the default typeface.
            _txtMessage?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.msg_no_Videos)), TypefaceStyle.Bold);
            _txtButton?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.msg_no_Videos)), TypefaceStyle.Bold);
        }
        catch (Exception)
        {
        }

        _mAdView = view?.FindViewById<AdView>(Resource.Id.adView);
        // Everything that drives loading is set up only when the list view exists; the banner ad
        // below is set up either way.
        if (_mRecyclerView != null)
        {
            _mRecyclerView.Visibility = ViewStates.Visible;
            _mRecyclerView.HasFixedSize = true;
            // The stored grid type defaults to 1 (one column); wide screens ignore it, see
            // GetLayoutManager.
            GetLayoutManager(Function.Pref.GetInt(AppInfo.Name + "GridType", 1));
            _mRefresher = new Com.Telerik.Widget.List.SwipeRefreshBehavior();
            _mRefresher.AddListener(this);
            _mRecyclerView.AddBehavior(_mRefresher);
            Com.Telerik.Widget.List.FadeItemAnimator animator1 = new();
            _mRecyclerView.SetItemAnimator(animator1);
            _txtButton.Click += Retry;
            MainThread.BeginInvokeOnMainThread(() => { _mShimmerText?.StartShimmer(); });
            // This is a static event, so the fragment stays referenced until OnDestroyView
            // unsubscribes it with the view.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // Starts the first load; GetJson.RunTask receives the loader together with the
            // shimmer, list and message card views.
            GetJson.RunTask(GetVideosAsync, _mShimmerText, _mRecyclerView, _cardMessage);
        }

        Function.AddBannerAd(_mAdView);
        MainThread.BeginInvokeOnMainThread(() => { _mAdView.Visibility = ViewStates.Visible; });
        return view;
    }

    /// <summary>
    /// Loads the feed and switches the screen to the list, the empty message or the error state.
    /// The cache key is the textFileName resource plus "/Videos". When offline, a fresh cache entry
    /// is shown; without one, a connection message and the retry button appear. When online, a
    /// fresh cache entry is shown and written back. Without one, the feed is fetched over the
    /// network, shown, stored for ten days, and expired entries are purged. Caught exceptions end
    /// the load without rethrowing.
    /// </summary>
    private async Task GetVideosAsync()
    {
        try
        {
            ReadOnlyMemory<char> vidData = (_activity?.GetString(Resource.String.textFileName) + "/Videos").AsMemory();
            // True when the cache entry exists and has not expired; only then does the load use
            // the cache instead of the network.
            var isFileExists = await CacheAdapter.Exists(vidData.ToString()).ConfigureAwait(false) && !await CacheAdapter.IsExpired(vidData.ToString()).ConfigureAwait(false);
            // Offline branch: the cache is the only source, and the retry button is the way back
            // once connected.
            if (Function.IsNotConnected())
            {
                if (isFileExists)
                {
                    VideoList = await CacheAdapter.Get<YoutubeRoot>(vidData.ToString()).ConfigureAwait(false);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Unlike the online branches, the cached entries go to GetJson.UpdateUi
                        // rather than to a VideosAdapter built here.
                        GetJson.UpdateUi(_activity ?? Activity, "V", VideoList?.feed.entry, _mShimmerText, _mRecyclerView, _cardMessage, 8, null, 1);
                    });
                    return;
                }
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // No usable cache while offline: hide the shimmer and the list, and show the
                    // card with the connection message and the retry button.
                    GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _cardMessage, ViewStates.Visible);
                    _txtMessage.Text = _activity?.GetString(Resource.String.msg_check_youre_connected_to_the_Internet);
                    _txtButton.Visibility = ViewStates.Visible;
                });
                return;
            }
            // From here on the device is online; the feed is reset before the cache or the network
            // fills it.
            VideoList = new YoutubeRoot();
            if (isFileExists)
            {
                try
                {
                    VideoList = await CacheAdapter.Get<YoutubeRoot>(vidData.ToString()).ConfigureAwait(false);
                    // A cached feed with zero entries shows the no-videos message instead of an
                    // empty list; the retry button is not made visible here.
                    if (VideoList != null && VideoList.feed.entry.Count == 0)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _cardMessage, ViewStates.Visible);
                            _txtMessage.Visibility = ViewStates.Visible;
                            _txtMessage.Text = _activity?.GetString(Resource.String.msg_no_Videos);
                        });
                        return;
                    }
                    // The adapter is built on the loader's thread; only SetAdapter and the
                    // visibility changes are posted to the main thread.
                    _vAdapter = new VideosAdapter(_activity, VideoList?.feed.entry);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        _mRecyclerView?.SetAdapter(_vAdapter);
                        GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Visible, _cardMessage, ViewStates.Gone);
                    });
                    try
                    {
                        // The cached list is written back through Function.AddToCacheAsync with
                        // the value 15; a failure here is ignored because the list is already
                        // shown.
                        await Function.AddToCacheAsync(vidData.ToString(), VideoList, 15).ConfigureAwait(false);
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    // A failed cache read ends the load here without trying the network.
                    return;
                }
            }
            // No fresh cache entry: fetch the feed over the network.
            VideoList = await GetJson.GetVideosAsync(_activity ?? Activity).ConfigureAwait(false);
            // An empty entry list from the network gets the same no-videos card as an empty cache.
            if (VideoList?.feed?.entry != null && VideoList.feed.entry.Count == 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _cardMessage, ViewStates.Visible);
                    _txtMessage.Visibility = ViewStates.Visible;
                    _txtMessage.Text = _activity?.GetString(Resource.String.msg_no_Videos);
                });
                return;
            }
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _vAdapter = new VideosAdapter(_activity ?? Activity, VideoList?.feed.entry);
                _mRecyclerView?.SetAdapter(_vAdapter);
                GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Visible, _cardMessage, ViewStates.Gone);
            });
            try
            {
                // Stores the fetched feed for ten days, then purges expired cache entries; the
                // list is already on screen, so a caching failure is ignored.
                CacheAdapter.Add(vidData.ToString(), VideoList, TimeSpan.FromDays(10));
                CacheAdapter.EmptyExpired();
                return;
            }
            catch (Exception)
            {
                return;
            }
        }
        catch (Java.IO.EOFException)
        {
        }
        catch (Java.Lang.IndexOutOfBoundsException)
        {
        }
        catch (Java.Net.UnknownHostException)
        {
            // A host lookup failure shows the no-videos message with the retry button, so the user
            // can start the load again.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _cardMessage, ViewStates.Visible);
                _txtMessage.Text = _activity?.GetString(Resource.String.msg_no_Videos);
                _txtButton.Visibility = ViewStates.Visible;
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Retry button handler. When offline it only shows a snackbar, falling back to a toast if
    /// Snackbar.Make throws. When online it reruns the loader through GetJson.RunTask.
    /// </summary>
    private void Retry(object sender, EventArgs e)
    {
        if (Function.IsNotConnected())
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, Resource.String.msg_check_youre_connected_to_the_Internet, Snackbar.LengthShort).Show();
                }
                catch
                {
                    Toast.MakeText(_activity, Resource.String.msg_check_youre_connected_to_the_Internet, ToastLength.Long)?.Show();
                }
            });
            return;
        }
        GetJson.RunTask(GetVideosAsync, _mShimmerText, _mRecyclerView, _cardMessage);
    }

    /// <summary>
    /// Unsubscribing stops reloads for a fragment whose view is gone (on the back stack).
    /// </summary>
    public override void OnDestroyView()
    {
        base.OnDestroyView();
        Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        try
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            // Cancelling stops any refresh loads and continuations scheduled with this token that
            // have not started yet; the ad view is destroyed last.
            _cancelManager?.Cancel();
            _cancelManager?.Dispose();
            _mAdView?.Destroy();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Picks the column layout. Screens wider than 1200, as Function.ScreenWidth reports, get three
    /// columns, and widths from 800 get two; both use TabletSpanSize and ignore gridType. Narrower
    /// screens use gridType: 1 gives one column, 2 gives two, and 3 gives two with ASpanSizeLookup.
    /// For example, width 900 with gridType 1 still yields two columns. Any other gridType leaves
    /// _mLayoutManager unchanged.
    /// </summary>
    private static void GetLayoutManager(int gridType)
    {
        if (Function.ScreenWidth(_activity) > 1200)
        {
            _mLayoutManager = new GridLayoutManager(_activity, 3);
            _mLayoutManager.SetSpanSizeLookup(new TabletSpanSize(_activity));
        }
        else if (Function.ScreenWidth(_activity) >= 800)
        {
            _mLayoutManager = new GridLayoutManager(_activity, 2);
            _mLayoutManager.SetSpanSizeLookup(new TabletSpanSize(_activity));
        }
        else
        {
            switch (gridType)
            {
                case 1:
                    _mLayoutManager = new GridLayoutManager(_activity, 1);
                    break;
                case 2:
                    _mLayoutManager = new GridLayoutManager(_activity, 2);
                    break;
                case 3:
                    _mLayoutManager = new GridLayoutManager(_activity, 2);
                    _mLayoutManager.SetSpanSizeLookup(new ASpanSizeLookup());
                    break;
            }
        }

        // The chosen manager is applied at once, so a menu selection relays out the list without
        // reloading data.
        _mRecyclerView?.SetLayoutManager(_mLayoutManager);
    }

    /// <summary>
    /// Checks the menu item that matches the stored grid type (default 1); a stored value outside 1
    /// to 3 checks nothing.
    /// </summary>
    private static void SetChecked(IMenu menu)
    {
        try
        {
            switch (Function.Pref.GetInt(AppInfo.Name + "GridType", 1))
            {
                case 1:
                    menu?.FindItem(Resource.Id.grid1)?.SetChecked(true);
                    break;
                case 2:
                    menu?.FindItem(Resource.Id.grid2)?.SetChecked(true);
                    break;
                case 3:
                    menu?.FindItem(Resource.Id.grid3)?.SetChecked(true);
                    break;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Handles the static connectivity event. Any state other than full internet access is ignored.
    /// When access returns, the loader reruns and the msg_youtube_available message is posted to
    /// the main thread, as a snackbar or as a toast if the snackbar throws.
    /// </summary>
    private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            return;
        GetJson.RunTask(GetVideosAsync, _mShimmerText, _mRecyclerView, _cardMessage);
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                if (_rootView != null)
                    Snackbar.Make(_rootView, Resource.String.msg_youtube_available, Snackbar.LengthShort).Show();
            }
            catch
            {
                Toast.MakeText(_activity, Resource.String.msg_youtube_available, ToastLength.Long)?.Show();
            }
        });
    }

    public override void OnResume()
    {
        base.OnResume();
        try
        {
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

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        try
        {
            // ShowMenu holds no reference to this fragment; it works through the static fields and
            // GetLayoutManager, and it is added to the host activity on the main thread.
            MainThread.BeginInvokeOnMainThread(() => { RequireActivity().AddMenuProvider(new ShowMenu()); });
        }
        catch (Exception)
        {
        }
    }

    #region Grid

    /// <summary>
    /// Menu provider for the grid choices; it offers them only on screens narrower than 800, where
    /// GetLayoutManager honours gridType.
    /// </summary>
    private class ShowMenu : Object, IMenuProvider
    {
        public void OnCreateMenu(IMenu menu, MenuInflater inflater)
        {
            try
            {
                // Clearing first means wide screens end up with an empty menu, which matches
                // GetLayoutManager ignoring the grid type there.
                menu?.Clear();
                if (Function.ScreenWidth(_activity) >= 800) return;
                inflater?.Inflate(Resource.Menu.home, menu);
                SetChecked(menu);
            }
            catch (Exception)
            {
            }
        }

        public bool OnMenuItemSelected(IMenuItem item)
        {
            // Each grid item relays out the list, checks the item and saves its number under
            // AppInfo.Name + "GridType"; Apply writes the preference asynchronously. Every path
            // returns false, including unknown items.
            switch (item?.ItemId)
            {
                case Resource.Id.grid1:
                    GetLayoutManager(1);
                    item.SetChecked(true);
                    try
                    {
                        var edit = Function.Pref?.Edit();
                        edit?.PutInt(AppInfo.Name + "GridType", 1);
                        edit?.Apply();
                    }
                    catch (Exception)
                    {
                    }

                    break;
                case Resource.Id.grid2:
                    GetLayoutManager(2);
                    item.SetChecked(true);
                    try
                    {
                        var edit = Function.Pref?.Edit();
                        edit?.PutInt(AppInfo.Name + "GridType", 2);
                        edit?.Apply();
                    }
                    catch (Exception)
                    {
                    }

                    break;
                case Resource.Id.grid3:
                    GetLayoutManager(3);
                    item.SetChecked(true);
                    try
                    {
                        var edit = Function.Pref?.Edit();
                        edit?.PutInt(AppInfo.Name + "GridType", 3);
                        edit?.Apply();
                    }
                    catch (Exception)
                    {
                    }

                    break;
            }

            return false;
        }
    }

    #endregion

    #region SwipeRefreshLayout

    /// <summary>
    /// Pull-to-refresh. When offline it just stops the spinner. When online it clears
    /// GetJson.NextPage and reruns the loader on the thread pool under the token that OnDestroy
    /// cancels.
    /// </summary>
    public void OnRefreshRequested()
    {
        if (Function.IsNotConnected())
        {
            MainThread.BeginInvokeOnMainThread(() => { _mRefresher?.EndRefresh(true); });
            return;
        }

        try
        {
            // Once OnDestroy has cancelled the token, no new load starts; the finally block still
            // stops the spinner.
            if (_cancelManager.Token.IsCancellationRequested) return;
            GetJson.NextPage = null;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The refresh token is the one OnDestroy cancels. The continuation stops the
                // spinner on the main thread once the load ends.
                Task.Run(GetVideosAsync, _cancelManager.Token)
                    .ContinueWith(_ => MainThread.BeginInvokeOnMainThread(() => { _mRefresher?.EndRefresh(true); }), _cancelManager.Token)
                    .ConfigureAwait(false);
            });
        }
        catch (Exception e)
        {
            // Errors thrown while scheduling are shown with the exception message, as a snackbar
            // or as a toast if the snackbar cannot be made.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, e.Message, Snackbar.LengthShort).Show();
                }
                catch
                {
                    Toast.MakeText(_activity, e.Message, ToastLength.Long)?.Show();
                }
            });
        }
        finally
        {
            // Posted on every path through the try, including the return for a cancelled token.
            MainThread.BeginInvokeOnMainThread(() => { _mRefresher?.EndRefresh(true); });
        }
    }

    #endregion
}

/// <summary>
/// RadListView adapter over feed Entry objects: binds the title, the age, the view count and the
/// thumbnail, and opens the video player on tap.
/// </summary>
public class VideosAdapter : Com.Telerik.Widget.List.ListViewAdapter
{
    private readonly Android.App.Activity _context;
    private readonly CancellationTokenSource _cancelManager = new();

    public VideosAdapter(Android.App.Activity context, IList posts) : base(posts)
    {
        _context = context;
    }

    public override int ItemCount
    {
        get
        {
            // A null or empty Items list reports zero rows.
            if (Items is not { Count: > 0 })
                return 0;
            return Items.Count;
        }
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var itemView = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.video_view, parent, false);
        RecyclerView.ViewHolder vh = new VidView(itemView);
        if (itemView != null)
            itemView.Click += (_, _) =>
            {
                ShowVideo(vh.AbsoluteAdapterPosition);
            };
        return vh;
    }

    public override void OnBindListViewHolder(Com.Telerik.Widget.List.ListViewHolder holder, int position)
    {
        var h = holder as VidView;
        // The item is looked up by the holder's current absolute position, not by the position
        // argument.
        var item = Items[holder.AbsoluteAdapterPosition] as Entry;
        try
        {
            h?.MTitle?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), item?.title), TypefaceStyle.Normal);
            h?.MPubDate?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), "ar"), TypefaceStyle.Normal);
            h?.MViews?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), "ar"), TypefaceStyle.Normal);
            // Tinting compound drawables needs API 23 (M); the colour comes from parsing the
            // accent_color resource as a string.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                h.MPubDate.CompoundDrawableTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.accent_color)));
        }
        catch (Exception)
        {
        }

        try
        {
            // The three texts are set in order. A failure, for example a views string such as "-1"
            // that uint.Parse rejects, leaves the view count unchanged while the title and the
            // date are already set.
            h.MTitle.Text = item?.title;
            h.MPubDate.Text = $"{Function.TimeAgo(item.published)}";
            h.MViews.Text = $"{Function.ConvertViews(uint.Parse(item.mediagroup.mediacommunity.mediastatistics.views))}";
        }
        catch (Exception)
        {
        }

        try
        {
            // The thumbnail is loaded only on Lollipop (API 21) and later, center-cropped, with a
            // placeholder while loading and ic_empty_list on error.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var options = new RequestOptions().CenterCrop()?.Placeholder(Resource.Mipmap.ic_placeholder_video).Error(Resource.Mipmap.ic_empty_list);
                // With the IWifiOnly preference off, the thumbnail URL is loaded. With it on, the
                // URL is loaded only on Wi-Fi; otherwise the string obtained for the ic_empty_list
                // id is loaded in its place.
                Glide.With(_context ?? Platform.AppContext).Load(Function.Pref.GetBoolean("IWifiOnly", false) ? Function.Pref.GetBoolean("IWifiOnly", false) && Function.IsWifi() ? item?.mediagroup.mediathumbnail.url : _context?.GetString(Resource.Mipmap.ic_empty_list) : item?.mediagroup.mediathumbnail.url).Apply(options).Into(h?.MThumbnail);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Opens VideoPlayer for the row at the given position. When offline it only shows a toast.
    /// Otherwise a background task reads the Entry and passes the ID, the title, the star-rating
    /// count as likes, the views and the description as extras; dislikes and comments are sent as
    /// the fixed string "**". Any exception becomes a toast on the main thread.
    /// </summary>
    private void ShowVideo(int position)
    {
        if (Function.IsNotConnected())
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Toast.MakeText(_context ?? Platform.AppContext, Resource.String.msg_check_youre_connected_to_the_Internet, ToastLength.Long)?.Show();
            });
            return;
        }
        Task.Run(() =>
        {
            try
            {
                var item = Items[position] as Entry;
                Intent intent = new(_context, typeof(VideoPlayer));
                intent.PutExtra("VideoID", item?.VideoId);
                intent.PutExtra("VidTitle", item?.title);
                intent.PutExtra("VidLikes", item?.mediagroup.mediacommunity.mediastarRating.count);
                intent.PutExtra("VidDislikes", "**");
                intent.PutExtra("VidViews", item?.mediagroup?.mediacommunity.mediastatistics.views);
                intent.PutExtra("VidComments", "**");
                intent.PutExtra("VidDescription", item?.mediagroup?.mediadescription);
                _context?.StartActivity(intent);
            }
            catch (Exception e)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Toast.MakeText(_context ?? Platform.AppContext, e.Message, ToastLength.Long)?.Show();
                });
            }
        }, _cancelManager.Token).ConfigureAwait(false);
    }

    /// <summary>
    /// Holds the thumbnail and the three text views, looked up once per inflated item so binding
    /// does not search the layout again.
    /// </summary>
    private class VidView : Com.Telerik.Widget.List.ListViewHolder
    {
        public VidView(View view) : base(view)
        {
            MThumbnail = view?.FindViewById<ImageView>(Resource.Id.bookImage);
            MTitle = view?.FindViewById<MaterialTextView>(Resource.Id.txtData);
            MPubDate = view?.FindViewById<MaterialTextView>(Resource.Id.txtDate);
            MViews = view?.FindViewById<MaterialTextView>(Resource.Id.txtView);
        }

        public ImageView MThumbnail { get; }
        public MaterialTextView MTitle { get; }
        public MaterialTextView MPubDate { get; }
        public MaterialTextView MViews { get; }
    }
}
