/*
 * Shows a post's comments in a bottom sheet and a filtered feed page for a category, author or
 * search, each in a Telerik RadListView that asks for the next page as the user scrolls. Comments
 * fetches ten replies per page through GetJson.GetCommentsAsync. The first page goes to
 * GetJson.UpdateUi, and later pages are appended through PostCommentsAdapter.AddItems.
 * PostCommentsAdapter binds each Reply row, decoding its HTML text and loading its avatar with
 * Glide. DetailProfile reads its Bundle arguments to pick which filter GetJson.DownloadFeedAsync
 * receives, and to fill a horizontal header list from cached data. Each page keeps its own
 * counter, raised in OnLoadStarted, and posts view changes to the main thread.
 */
using System.Collections;
using System.Globalization;
using System.Net;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Com.Telerik.Widget.List;
using DE.Hdodenhof.Circleimageview;
using Facebook.Shimmer;
using Google.Android.Material.AppBar;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Card;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextView;
using Java.Net;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Adapters;
using Wordpress.Helpers;
using Wordpress.Models;
using Exception = System.Exception;
using Fragment = AndroidX.Fragment.App.Fragment;
using IndexOutOfBoundsException = Java.Lang.IndexOutOfBoundsException;

namespace Wordpress.Fragments;

public class Comments : BottomSheetDialogFragment, LoadOnDemandBehavior.ILoadOnDemandListener
{
    /// <summary>
    /// Its token is passed to every Task.Run started here and checked at the start of GetComments.
    /// OnDestroy cancels it, so work queued after teardown returns without touching views.
    /// </summary>
    private readonly CancellationTokenSource _cancelManager = new();
    private LinearLayout _cardMessage;
    /// <summary>
    /// Holds only the most recently fetched page, and each fetch replaces it. The adapter keeps the
    /// full list of rows.
    /// </summary>
    private List<Reply> _commentsList;
    /// <summary>
    /// Page number sent to GetCommentsAsync. It starts at 1, so the first load asks for page 1, and
    /// OnLoadStarted raises it before every later fetch: page 2, then 3, and so on.
    /// </summary>
    private int _coIndex = 1;
    private FragmentActivity _context; 
    private LoadOnDemandBehavior _loadMore;
    private FadeItemAnimator _mfadeItemAnimator;
    private RadListView _mRecyclerView;
    private RelativeLayout _rootView;
    private ShimmerFrameLayout _shimmerText;
    private MaterialTextView _txtMessage;
    private MaterialTextView _txtButton;

    /// <summary>
    /// Left empty: the loading indicator is ended by NotifyLoadingFinished after an append, or by
    /// EndLoad when offline or on failure.
    /// </summary>
    public void OnLoadFinished()
    {
    }

    /// <summary>
    /// Called by the LoadOnDemandBehavior registered in OnCreateView when the list needs more rows.
    /// When offline, EndLoad stops the indicator without raising the page counter, so the same page
    /// is asked for on the next try.
    /// </summary>
    public void OnLoadStarted()
    {
        try
        {
            if (Function.IsNotConnected())
                _loadMore?.EndLoad();
            else
            {
                // Raised before the fetch so the new request asks for the next page and not the
                // one already shown.
                _coIndex++;
                // Flag 1 makes GetComments append to the adapter. The task is not awaited;
                // GetComments handles its own failures.
                Task.Run(() => GetComments(1), _cancelManager.Token).ConfigureAwait(false);
            }
        }
        catch (Exception exception)
        {
            // Only errors thrown while starting the load reach here. A Snackbar needs _rootView,
            // so the Toast is the fallback when that fails.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (_rootView != null)
                        Snackbar.Make(_rootView, exception.Message, BaseTransientBottomBar.LengthShort).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(_context, exception.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }

    public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        // Inflated without a parent; the bottom sheet dialog hosts the returned view.
        var view = inflater?.Inflate(Resource.Layout.BottomSheetComments, null);
        _rootView = view?.FindViewById<RelativeLayout>(Resource.Id.rootView);
        _mRecyclerView = view?.FindViewById<RadListView>(Resource.Id.CommentsRecyler);
        _shimmerText = view?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmer_view_container);
        _cardMessage = view?.FindViewById<LinearLayout>(Resource.Id.card_view_message);
        _txtMessage = view?.FindViewById<MaterialTextView>(Resource.Id.txt_message);
        _txtButton = view?.FindViewById<MaterialTextView>(Resource.Id.txt_button);

        try
        {
            // RequireActivity throws when the fragment is detached; the assignment runs as a
            // queued main-thread action.
            MainThread.BeginInvokeOnMainThread(() => _context = RequireActivity());

            _txtMessage?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), _context?.GetString(Resource.String.Lang_NoComments)), TypefaceStyle.Bold);
            _txtButton?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), _context?.GetString(Resource.String.Lang_NoComments)), TypefaceStyle.Bold);

            _mfadeItemAnimator = new FadeItemAnimator();
            _mRecyclerView?.SetItemAnimator(_mfadeItemAnimator);

            // Registering this class as listener makes the behavior call OnLoadStarted for each
            // further page.
            _loadMore = new LoadOnDemandBehavior
            {
                Mode = LoadOnDemandBehavior.LoadOnDemandMode.Automatic
            };
            _loadMore.AddListener(this);
            _mRecyclerView?.AddBehavior(_loadMore);
        }
        catch (Exception)
        {
            // ignored
        }

        if (_mRecyclerView != null)
        {
            _mRecyclerView.HasFixedSize = true;
            // Starts the first-page load (flag 0), handing GetJson the shimmer, list and message
            // card views along with it.
            GetJson.RunTask(() => GetComments(0), _shimmerText, _mRecyclerView, _cardMessage);
        }

        return view;
    }

    /// <summary>
    /// isFirstLoad 0 means the first page, which fills the list or shows the message card. Any
    /// other value means a later page appended to the existing adapter.
    /// </summary>
    private async Task GetComments(int isFirstLoad)
    {
        try
        {
            if (_cancelManager.Token.IsCancellationRequested)
                return;
            if (isFirstLoad == 0)
            {
                // Offline on first load: the shimmer and list are hidden and the card shows the
                // no-internet text with its button.
                if (Function.IsNotConnected())
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        GetJson.UIupdater(_shimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _cardMessage, ViewStates.Visible);
                        _txtMessage.Text = GetString(Resource.String.Lang_NoInternet);
                        _txtButton.Visibility = ViewStates.Visible;
                    });

                    return;
                }

                // Asks for 10 replies of page _coIndex for the post whose ID came in the "PostID"
                // argument.
                var exList = await Task.Run(() =>
                    GetJson.GetCommentsAsync(_context, Arguments?.GetString("PostID"), 10, _coIndex), _cancelManager.Token).ConfigureAwait(false);
                _commentsList = exList;
                // An empty first page puts the no-comments text in the card; UpdateUi is still
                // given the empty list and the views.
                if (_commentsList.Count == 0)
                    MainThread.BeginInvokeOnMainThread(() => _txtMessage.Text = GetString(Resource.String.Lang_NoComments));
                GetJson.UpdateUi(_context, "Pc", _commentsList, _shimmerText, _mRecyclerView, _cardMessage, (int)ViewStates.Gone);
            }
            else
            {
                var exList = await Task.Run(() =>
                    GetJson.GetCommentsAsync(_context, Arguments?.GetString("PostID"), 10, _coIndex), _cancelManager.Token).ConfigureAwait(false);
                _commentsList = exList;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Rows can only be appended once UpdateUi has set a PostCommentsAdapter on the
                    // list; otherwise the page is not added.
                    if (_mRecyclerView?.GetAdapter() is not PostCommentsAdapter adapter)
                        return;
                    // AddItems puts the new rows in here on the main thread, before
                    // NotifyLoadingFinished ends the load indicator.
                    adapter.AddItems(_commentsList);
                    adapter.NotifyLoadingFinished();
                });
            }
        }
        catch (IndexOutOfBoundsException ex)
        {
        }
        catch (UnknownHostException ex)
        {
            // A host lookup failure shows the no-internet card on both first and later loads,
            // hiding the list.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                GetJson.UIupdater(_shimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _cardMessage, ViewStates.Visible);
                _txtMessage.Text = GetString(Resource.String.Lang_NoInternet);
                _txtButton.Visibility = ViewStates.Visible;
            });
        }
        catch (Exception exception)
        {
            // A failed fetch ends the loading: the first page shows the message card, a later page
            // stops the load indicator and keeps the rows shown.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _loadMore?.EndLoad();
                if (isFirstLoad != 0)
                    return;
                GetJson.UIupdater(_shimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _cardMessage, ViewStates.Visible);
                _txtMessage.Text = _context?.GetString(Resource.String.Error_RetryConnection);
            });
        }
    }

    /// <summary>
    /// base.OnDestroy runs first. Cancel comes before Dispose so tasks still running see
    /// IsCancellationRequested. Errors from either call are swallowed.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        try
        {
            _cancelManager?.Cancel();
            _cancelManager?.Dispose();
        }
        catch (Exception)
        {
            // ignored
        }
    }
}

/// <summary>
/// Binds Reply objects to comment rows. The list is created with the first page, and AddItems grows
/// it as more pages arrive.
/// </summary>
public class PostCommentsAdapter : ListViewAdapter
{
    private readonly FragmentActivity _context;

    public PostCommentsAdapter(FragmentActivity context, IList items) : base(items)
    {
        _context = context;
    }

    /// <summary>
    /// Reports zero rows while Items is null instead of throwing.
    /// </summary>
    public override int ItemCount => Items?.Count ?? 0;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        // Inflated with the parent for layout params but not attached (false); the RecyclerView
        // attaches the row itself.
        return new CView(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.CommmentsSheetDesign,
            parent, false));
    }

    /// <summary>
    /// Each field is set in its own try block, so a failing name, date or avatar leaves the other
    /// fields bound.
    /// </summary>
    public override void OnBindListViewHolder(ListViewHolder holder, int position)
    {
        try
        {
            var viewHolder = holder as CView;
            var item = Items[position] as Reply;

            // Rows whose rendered content is empty or whitespace are skipped entirely.
            if (string.IsNullOrWhiteSpace(item?.Content?.Rendered))
                return;
            try
            {
                viewHolder.MName.Text = WebUtility.HtmlDecode(item.AuthorName);
                // FromHtml turns the markup into styled text; its plain string then passes through
                // HtmlDecode. Entities still left after the first pass are decoded too:
                // "&amp;amp;" becomes "&amp;" and then "&".
                var html = HtmlCompat.FromHtml(item.Content.Rendered, HtmlCompat.FromHtmlModeLegacy);
                viewHolder.MContent.Text = WebUtility.HtmlDecode(html.ToString());
            }
            catch (Exception exception)
            {
            }

            try
            {
                // Shows a relative time from Function.TimeAgo; if that throws, the raw date in
                // invariant culture format is used instead.
                viewHolder.MDate.Text = Function.TimeAgo(item.Date).ToString();
            }
            catch (Exception exception)
            {
                try
                {
                    viewHolder.MDate.Text = item.Date.ToString(CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                }
            }

            try
            {
                ReadOnlyMemory<char> imageUrl;
                if (!item.AvatarUrls.Small.StartsWith("//"))
                    imageUrl = item.AvatarUrls.Small.Replace(
                        item.AvatarUrls.Small.Substring(item.AvatarUrls.Small.IndexOf("?") + 1,
                            item.AvatarUrls.Small.Length - (item.AvatarUrls.Small.IndexOf("?") + 1)), "s=90").AsMemory();
                else
                    imageUrl = item.AvatarUrls.Small.Replace("//", "https://").Replace(
                        item.AvatarUrls.Small.Substring(item.AvatarUrls.Small.IndexOf("?") + 1,
                            item.AvatarUrls.Small.Length - (item.AvatarUrls.Small.IndexOf("?") + 1)), "s=90").AsMemory();

                // The placeholder shows while the image loads; no_profile_image shows if the load
                // fails.
                var myOptions = new RequestOptions()
                    .CenterCrop()
                    .Placeholder(Resource.Drawable.loading_image)
                    .Error(Resource.Drawable.no_profile_image);
                // Falls back to the application context when no activity was given.
                Glide.With(_context ?? Platform.AppContext)
                    .Load(imageUrl.ToString())
                    .Apply(myOptions)
                    .Into(viewHolder.MImage);
            }
            catch (Exception exception)
            {
            }
        }
        catch (Exception exception)
        {
        }
    }

    /// <summary>
    /// Looks up the four row views once per inflated row, so binding does not search the layout
    /// again.
    /// </summary>
    private class CView : ListViewHolder
    {
        public CView(View? view) : base(view)
        {
            MImage = view?.FindViewById<CircleImageView>(Resource.Id.imageView);
            MName = view?.FindViewById<MaterialTextView>(Resource.Id.txt_name);
            MDate = view?.FindViewById<MaterialTextView>(Resource.Id.txt_date);
            MContent = view?.FindViewById<MaterialTextView>(Resource.Id.txt_content);
        }

        public CircleImageView MImage { get; }
        public MaterialTextView MName { get; }
        public MaterialTextView MDate { get; }
        public MaterialTextView MContent { get; }
    }

    public Task AddItems(List<Reply> list)
    {
        // Items.Contains uses Reply equality, so a page that overlaps rows already shown adds
        // only the new ones; an empty or missing page adds nothing. Called on the main thread,
        // each row goes in through Add, which tells the list of it.
        foreach (var item in (list ?? []).Where(item => !Items.Contains(item)))
            Add(item);
        // The work above runs synchronously, so an already completed task is returned.
        return Task.CompletedTask;
    }
}

/// <summary>
/// A feed page filtered by category, author or search term. It is chosen by the "ProfileAdapter"
/// argument, with "ProfileID" as the filter value and a header list above the feed.
/// </summary>
public class DetailProfile : Fragment, LoadOnDemandBehavior.ILoadOnDemandListener
{
    private FragmentActivity _activity;
    private LinearLayout _cardMessage;
    private RecyclerView _horizontalLst;
    private AppBarLayout _appBar;
    private LoadOnDemandBehavior _loadMore;
    /// <summary>
    /// Page number passed to DownloadFeedAsync. It starts at 1, OnLoadStarted raises it before each
    /// further page, and Retry resets it to 1.
    /// </summary>
    private int _profileIndex = 1;
    private RadListView _mRecyclerView;
    /// <summary>
    /// The "ProfileAdapter" argument as characters. ToString on a null value gives an empty string,
    /// so no mode matches and all three filter arguments are null.
    /// </summary>
    private ReadOnlyMemory<char>? _profileAdapter;
    private RelativeLayout _rootView;
    private ShimmerFrameLayout _shimmerText;
    private MaterialCardView _topHeader;
    private MaterialTextView _txtMassege;
    private MaterialTextView _txtButton;

    public void OnLoadFinished()
    {
    }

   

    /// <summary>
    /// Same flow as the comments sheet: EndLoad when offline, otherwise raise the page and request
    /// it with flag 1.
    /// </summary>
    public void OnLoadStarted()
    {
        try
        {
            if (Function.IsNotConnected())
                _loadMore?.EndLoad();
            else
            {
                _profileIndex++;
                // Only the argument matching the mode gets ProfileID, and the match is
                // case-sensitive. For "users", the second filter gets the ID and the category and
                // search filters get null.
                Task.Run(() =>
                    GetJson.DownloadFeedAsync(_activity, 1, _shimmerText, _mRecyclerView, _cardMessage, _profileIndex,
                        false, false, "date",
                        _profileAdapter.ToString() == "Categories"
                            ? Arguments?.GetString("ProfileID")
                            : null,
                        _profileAdapter.ToString() == "users" ? Arguments?.GetString("ProfileID") : null,
                        _profileAdapter.ToString() == "Search" ? Arguments?.GetString("ProfileID") : null));
            }
        }
        catch (Exception exception)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Snackbar.Make(_rootView, exception.Message, BaseTransientBottomBar.LengthShort).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(_activity, exception.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }

    /// <summary>
    /// Gives the fragment an empty Bundle so Arguments is not null. Callers fill ProfileAdapter,
    /// ProfileID, ProfileName and ProfilePosition, which this class reads.
    /// </summary>
    public static DetailProfile NewInstance()
    {
        return new DetailProfile {Arguments = new Bundle()};
    }

    public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        var view = inflater?.Inflate(Resource.Layout.DetailProfileLayout, null);
        _rootView = view?.FindViewById<RelativeLayout>(Resource.Id.rootView);
        _appBar = view?.FindViewById<AppBarLayout>(Resource.Id.appBar);
        _mRecyclerView = view?.FindViewById<RadListView>(Resource.Id.detailRecyle);
        _cardMessage = view?.FindViewById<LinearLayout>(Resource.Id.card_view_message);
        _txtMassege = view?.FindViewById<MaterialTextView>(Resource.Id.txt_message);
        _txtButton = view?.FindViewById<MaterialTextView>(Resource.Id.txt_button);
        _shimmerText = view?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmer_view_container);
        _horizontalLst = view?.FindViewById<RecyclerView>(Resource.Id.HorizontalList);
        _topHeader = view?.FindViewById<MaterialCardView>(Resource.Id.topHeader);
        try
        {
            MainThread.BeginInvokeOnMainThread(() => _activity = RequireActivity());
            _txtMassege?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.Lang)), TypefaceStyle.Bold);
            _txtButton?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.Lang)), TypefaceStyle.Bold);
        }
        catch (Exception e)
        {
        }

        try
        {
            _loadMore = new LoadOnDemandBehavior
            {
                Mode = LoadOnDemandBehavior.LoadOnDemandMode.Automatic
            };
            var fadeItemAnimator = new FadeItemAnimator();
            _loadMore.AddListener(this);
            _mRecyclerView?.AddBehavior(_loadMore);
            // The shimmer is shown and started on the main thread until the first page arrives.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _shimmerText.Visibility = ViewStates.Visible;
                _shimmerText.StartShimmer();
                _mRecyclerView?.SetItemAnimator(fadeItemAnimator);
            });
        }
        catch (Exception)
        {
            // ignored
        }

        if (_mRecyclerView != null)
        {
            Function.SetLayoutManager(_activity, _activity, _mRecyclerView);
            _mRecyclerView.NestedScrollingEnabled = false;
            _mRecyclerView.HasFixedSize = true;
            // The header list is built in parallel with the feed download below.
            Task.Run(GetlistAsync).ConfigureAwait(false);
            // Read before the feed task starts, so the mode comparisons inside it see the
            // argument's value.
            _profileAdapter =
                Arguments?.GetString("ProfileAdapter")?.AsMemory();
            // Without a ProfileID no feed request is made on creation.
            if (Arguments?.GetString("ProfileID") != null)
                Task.Run(() =>
                    GetJson.DownloadFeedAsync(_activity, 0, _shimmerText, _mRecyclerView, _cardMessage, _profileIndex,
                        false, false, "date",
                        _profileAdapter.ToString().Equals("Categories")
                            ? Arguments?.GetString("ProfileID")
                            : null,
                        _profileAdapter.ToString().Equals("users") ? Arguments?.GetString("ProfileID") : null,
                        _profileAdapter.ToString().Equals("Search") ? Arguments?.GetString("ProfileID") : null));
        }

        if (_txtButton != null)
            _txtButton.Click += Retry;

        return view;
    }

    /// <summary>
    /// Fills the page header by mode. Search hides the horizontal list and shows the header card
    /// with ProfileName. Categories and users show a horizontal list from cached data, scrolled to
    /// ProfilePosition. Any other mode hides the app bar, the list and the header.
    /// </summary>
    private Task GetlistAsync()
    {
        return Task.Run(async () =>
        {
            if (Arguments.GetString("ProfileAdapter").Equals("Search"))
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _horizontalLst.Visibility = ViewStates.Gone;
                    _topHeader.Visibility = ViewStates.Visible;

                    try
                    {
                        _topHeader.FindViewById<MaterialTextView>(Resource.Id.txtProfileName)
                            ?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), "ar"), TypefaceStyle.Bold);
                    }
                    catch (Exception e)
                    {
                    }

                    _topHeader.FindViewById<MaterialTextView>(Resource.Id.txtProfileName).Text =
                        Arguments.GetString("ProfileName");
                });
            }
            else
            {
                ListViewAdapter adapter = null;
                switch (Arguments.GetString("ProfileAdapter"))
                {
                    case "Categories":
                        // The cache key is the Website string resource plus "/Categories"; the
                        // users case uses "/Users".
                        var categoriesList =
                            await CacheAdapter.Get<List<EmbeddedWpTerm>>(GetString(Resource.String.Website) +
                                                                         "/Categories").ConfigureAwait(false);
                        MainThread.BeginInvokeOnMainThread(() =>
                            adapter = new CategoryAdapter(_activity, categoriesList,
                                Arguments.GetInt("ProfilePosition")));
                        break;
                    case "users":
                        var usersList =
                            await CacheAdapter.Get<List<EmbeddedAuthor>>(GetString(Resource.String.Website) +
                                                                         "/Users").ConfigureAwait(false);
                        MainThread.BeginInvokeOnMainThread(() =>
                            adapter = new UsersAdapter(_activity, usersList, Arguments.GetInt("ProfilePosition")));
                        break;
                    default:
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            _appBar.Visibility = ViewStates.Gone;
                            _horizontalLst.Visibility = ViewStates.Gone;
                            _topHeader.Visibility = ViewStates.Gone;
                        });
                        break;
                }

                // This action is queued after the one that builds the adapter. Main-thread actions
                // run in order, so adapter is already assigned here. In the default case it stays
                // null, and the list gets no adapter.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    var layoutManager = new LinearLayoutManager(_activity, LinearLayoutManager.Horizontal, false);
                    _horizontalLst?.SetLayoutManager(layoutManager);
                    _horizontalLst?.SetAdapter(adapter);
                    _horizontalLst?.ScrollToPosition(Arguments.GetInt("ProfilePosition"));
                    _horizontalLst.HasFixedSize = true;
                });
            }
        });
    }

    /// <summary>
    /// Handles the message card button. When offline it only reports no internet; otherwise it
    /// reloads from page 1.
    /// </summary>
    private void Retry(object sender, EventArgs e)
    {
        if (Function.IsNotConnected())
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Snackbar.Make(_rootView, Resource.String.Lang_NoInternet, BaseTransientBottomBar.LengthShort).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(_activity, Resource.String.Lang_NoInternet, ToastLength.Long)?.Show();
                }
            });

            return;
        }

        _profileIndex = 1;
        // The mode is read again from the arguments before the first page is requested with flag
        // 0.
        _profileAdapter = Arguments?.GetString("ProfileAdapter")?.AsMemory();
        Task.Run(() =>
            GetJson.DownloadFeedAsync(_activity, 0, _shimmerText, _mRecyclerView, _cardMessage, _profileIndex, false,
                false, "date",
                _profileAdapter.ToString().Equals("Categories")
                    ? Arguments?.GetString("ProfileID")
                    : null,
                _profileAdapter.ToString().Equals("users") ? Arguments?.GetString("ProfileID") : null,
                _profileAdapter.ToString().Equals("Search") ? Arguments?.GetString("ProfileID") : null));
    }

    /// <summary>
    /// Failures in base setup or in registering the menu are swallowed so the page still shows.
    /// </summary>
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        try
        {
            base.OnViewCreated(view, savedInstanceState);
        }
        catch (Exception)
        {
        }

        try
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Registered with the view's lifecycle, so the menu is cleared only while this
                // page is resumed.
                RequireActivity().AddMenuProvider(new ShowMenu(), ViewLifecycleOwner, Lifecycle.State.Resumed);
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Removes any fragment tagged "DetailProfileTag" from the activity's manager after base
    /// detach. Commit only schedules the removal.
    /// </summary>
    public override void OnDetach()
    {
        try
        {
            base.OnDetach();
            var fragment = _activity?.SupportFragmentManager?.FindFragmentByTag("DetailProfileTag");
            if (fragment != null)
                _activity?.SupportFragmentManager.BeginTransaction().Remove(fragment).Commit();
        }
        catch (Exception exception)
        {
        }
    }

    /// <summary>
    /// Clears every item the host menu would show; OnMenuItemSelected returns false, so no item is
    /// handled here.
    /// </summary>
    private class ShowMenu : Java.Lang.Object, IMenuProvider
    {
        public void OnCreateMenu(IMenu menu, MenuInflater inflater)
        {
            try
            {
                menu?.Clear();
            }
            catch (Exception exception)
            {
            }
        }

        public bool OnMenuItemSelected(IMenuItem item)
        {
            return false;
        }
    }
}
