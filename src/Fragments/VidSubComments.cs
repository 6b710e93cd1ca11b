/*
 * Shows the replies to one comment, named by the ParentID argument, in a bottom-sheet list that
 * loads more pages as the user scrolls. OnCreateView wires the load-on-demand behaviour and starts
 * the first fetch through GetJson.RunTask with the shimmer, list and error views. OnLoadStarted
 * requests each later page with the shared GetJson.SNextPage token. _sPastPage remembers the last
 * token used so the same page is not fetched twice. Fetches run off the UI thread and post their
 * view changes to the main thread.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.List;
using Facebook.Shimmer;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextView;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Adapters;
using Wordpress.Helpers;

namespace Wordpress.Fragments;

public class VidSubComments : BottomSheetDialogFragment, Com.Telerik.Widget.List.LoadOnDemandBehavior.ILoadOnDemandListener
{
    private readonly CancellationTokenSource _cancelManager = new();
    /// <summary>
    /// Static, so it is shared by every instance of this sheet.
    /// </summary>
    private static VidSubCommentsAdapter _sAdapter;
    private Android.Widget.LinearLayout _errorMessage;
    private LoadOnDemandBehavior _loadMore;
    private FadeItemAnimator _mfadeItemAnimator;
    private RadListView _mRecyclerView;
    private ShimmerFrameLayout _mShimmerText;
    private RelativeLayout _rootView;
    /// <summary>
    /// Holds the last page token handed to a fetch, and stays null until the first follow-up page.
    /// </summary>
    private ReadOnlyMemory<char>? _sPastPage;
    private List<Models.TopLevelComment> SList { get; set; } = new();
    private MaterialTextView _txtMessage, _txtButton;

    public void OnLoadStarted()
    {
        try
        {
            // When offline, the loading indicator is ended at once and no request is made.
            if (Function.IsNotConnected())
            {
                _loadMore?.EndLoad();
            }
            else
            {
                // Interpolation turns a null token into an empty string, so a missing token, or
                // one equal to the last token used, ends the load instead of fetching.
                if (!string.IsNullOrEmpty($"{GetJson.SNextPage}") && $"{GetJson.SNextPage}" != $"{_sPastPage}")
                {
                    _sPastPage = GetJson.SNextPage;
                    var nextPage = $"{GetJson.SNextPage}";
                    // The fetch runs in the background with isFirstLoad set to 1, so its results
                    // are appended. The shared token is cleared only after it has been copied into
                    // nextPage.
                    _ = Task.Run(() => GetSubCommentsAsync(1, nextPage), _cancelManager.Token).ConfigureAwait(false);
                    GetJson.SNextPage = null;
                }
                else
                {
                    _loadMore?.EndLoad();
                }
            }
        }
        catch (Exception ex)
        {
            // Errors still end the load so the list leaves its loading state. The message then
            // goes to a Snackbar, or to a toast if the Snackbar throws.
            _loadMore?.EndLoad(); 
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Snackbar.Make(_rootView, ex.Message, Snackbar.LengthShort).Show();
                }
                catch (Exception)
                {
                    Toast.MakeText(Activity, ex.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }

    public void OnLoadFinished()
    {
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = inflater?.Inflate(Resource.Layout.SubComments, null);
        _rootView = view?.FindViewById<RelativeLayout>(Resource.Id.root);
        _mRecyclerView = view?.FindViewById<RadListView>(Resource.Id.recyclerViewSub);
        _errorMessage = view?.FindViewById<Android.Widget.LinearLayout>(Resource.Id.errorMessages);
        _mShimmerText = view?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmer_view_containerSub);
        _txtMessage = _rootView?.FindViewById<MaterialTextView>(Resource.Id.txtMessage);
        _txtButton = _rootView?.FindViewById<MaterialTextView>(Resource.Id.txtButton);
        try
        {
            _txtMessage?.SetTypeface(Function.GetFont(Activity, "Omar".AsMemory(), Context?.GetString(Resource.String.lang)), TypefaceStyle.Bold);
            _txtButton?.SetTypeface(Function.GetFont(Activity, "Omar".AsMemory(), Context?.GetString(Resource.String.lang)), TypefaceStyle.Bold);
            _rootView?.SetBackgroundResource(Resource.Color.window_background_dark);
            // Automatic mode calls OnLoadStarted by itself when the list scrolls to its end.
            _loadMore = new LoadOnDemandBehavior
            {
                Mode = LoadOnDemandBehavior.LoadOnDemandMode.Automatic
            };
            _loadMore.AddListener(this);
            _mRecyclerView?.AddBehavior(_loadMore);
            _mfadeItemAnimator = new FadeItemAnimator();
            _mRecyclerView?.SetItemAnimator(_mfadeItemAnimator);
        }
        catch (Exception)
        {
            //ignore
        }

        if (_mRecyclerView != null)
        {
            _mRecyclerView.HasFixedSize = true;
            // Runs only when the list view was found. RunTask is handed the shimmer, list and
            // error views along with the first-page load.
            GetJson.RunTask(() => GetSubCommentsAsync(0), _mShimmerText, _mRecyclerView, _errorMessage);
        }

        return view;
    }

    private async Task GetSubCommentsAsync(int isFirstLoad, string pageToken = default)
    {
        if (Function.IsNotConnected())
        {
            // The offline message and retry button appear only when a ParentID is present. Without
            // one, the request below still goes ahead.
            if (!string.IsNullOrEmpty(Arguments?.GetString("ParentID")))
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _errorMessage, ViewStates.Visible);
                    _txtMessage.Text = Context?.GetString(Resource.String.network_error);
                    _txtButton.Visibility = ViewStates.Visible;
                    // Retry reruns the first-page load.
                    _txtButton.Click += (_, _) =>
                    {
                        GetJson.RunTask(() => GetSubCommentsAsync(0), _mShimmerText, _mRecyclerView, _errorMessage);
                    };
                });
                return;
            }
        }

        // Continues off the UI thread, which is why view changes below go through the main thread.
        // A bad response gives null, which counts as no replies, so a follow-up page still ends
        // its loading below.
        SList = await GetJson.GetVideoSubCommentsAsync(Activity, Arguments?.GetString("ParentID"), pageToken).ConfigureAwait(false) ?? new();
        // The value 0 marks the first page. It builds a new adapter, or shows the empty-result
        // message with the retry button hidden when there are no replies.
        if (isFirstLoad == 0)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (SList.Count == 0)
                {
                    GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _errorMessage, ViewStates.Visible);
                    _txtMessage.Text = Context?.GetString(Resource.String.empty_result);
                    _txtButton.Visibility = ViewStates.Gone;
                    return;
                }
              
                _sAdapter = new VidSubCommentsAdapter(Activity, SList);
                _mRecyclerView?.SetAdapter(_sAdapter);
                GetJson.UIupdater(_mShimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Visible, _errorMessage, ViewStates.Gone);  
            });
            return;
        }

        MainThread.BeginInvokeOnMainThread(() =>
        {
        _sAdapter = _mRecyclerView?.GetAdapter() as VidSubCommentsAdapter;
        // Later pages are appended after dropping replies already in the adapter, judged by
        // Contains and so by the comment type's equality. NotifyLoadingFinished then ends the
        // load-on-demand indicator.
        var filtered = SList.Where(v => !_sAdapter.Items.Contains(v));
        foreach (var list in filtered)
        {
            _sAdapter?.Add(list);
        }

        _sAdapter?.NotifyLoadingFinished();
        });
    }
}
