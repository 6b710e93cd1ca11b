/*
 * Shows a list of match scores scraped from a web page for a day the user picks, with a shimmer
 * placeholder while loading and a banner ad. OnCreateView binds the views into static fields and
 * starts LiveScoresData through GetJson.RunTask. LiveScoresData either fetches through
 * GetLiveScores and hands the list to GetJson.UpdateUi, or shows the message card when offline.
 * The chosen day lives in shared preferences under AppInfo.Name + "MatchDay"; the options menu or
 * the date picker writes it, the scraper reads it, and a reload is a write followed by RunTask. A
 * connectivity handler, subscribed from OnCreateView until OnDestroyView, reloads when internet
 * access returns.
 */
using Android.Gms.Ads;
using Android.Graphics;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Com.Telerik.Widget.List;
using Facebook.Shimmer;
using Google.Android.Material.Snackbar;
using Google.Android.Material.TextView;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Wordpress.Helpers;
using Wordpress.Models;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using Fragment = AndroidX.Fragment.App.Fragment;
using IMenu = Android.Views.IMenu;
using IMenuItem = Android.Views.IMenuItem;
using IMenuProvider = AndroidX.Core.View.IMenuProvider;
using MenuInflater = Android.Views.MenuInflater;
using View = Android.Views.View;

namespace Wordpress.Fragments;

/// <summary>
/// Fragment hosting the scores list; its loading code is static so the nested menu provider and
/// date picker can start a reload without an instance.
/// </summary>
public class LiveScores : Fragment
{
    /// <summary>
    /// Holds the result of the latest successful fetch; each fetch replaces the whole list rather
    /// than editing it.
    /// </summary>
    public static List<LiveScoreModel> LiveScoreList = [];
    /// <summary>
    /// View references are static so the static loader and the nested classes can reach them; each
    /// OnCreateView overwrites them, so they point at the most recently created view.
    /// </summary>
    private static LinearLayout? _cardMessage;
    private static readonly CancellationTokenSource cancelManager = new();
    private AdView? _mAdView;
    private static RadListView? _mRecyclerView;
    private SlideItemAnimator? _mSlideItemAnimator;
    private RelativeLayout? _rootView;
    private static ShimmerFrameLayout? _shimmerText;
    private static MaterialTextView? _txtMessage;
    private static MaterialTextView? _txtButton;
    /// <summary>
    /// Set on the main thread in OnCreate and read by ShowMenu and DatePickerFragment for the
    /// fragment manager, string resources and toast context.
    /// </summary>
    private static FragmentActivity? _activity;

    public static LiveScores NewInstance()
    {
        return new LiveScores { Arguments = new Bundle() };
    }

    public override void OnCreate(Bundle? savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);
            MainThread.BeginInvokeOnMainThread(() => { _activity = RequireActivity(); });
            MobileAds.Initialize(_activity);
            HasOptionsMenu = true;
        }
        catch (Exception e)
        {
        }
    }

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        var view = inflater?.Inflate(Resource.Layout.fragment_live_scores, null);

        //Get Control IDs
        _rootView = view?.FindViewById<RelativeLayout>(Resource.Id.rootView);
        _mRecyclerView = view?.FindViewById<RadListView>(Resource.Id.customers_list);
        _mAdView = view?.FindViewById<AdView>(Resource.Id.adView);
        _shimmerText = view?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmerEffect);
        _cardMessage = view?.FindViewById<LinearLayout>(Resource.Id.cardMessage);
        _txtMessage = view?.FindViewById<MaterialTextView>(Resource.Id.txtMessage);
        _txtButton = view?.FindViewById<MaterialTextView>(Resource.Id.txtButton);
        _mAdView = view?.FindViewById<AdView>(Resource.Id.adView);
        // Both the message and the button label get the same bold font from Function.GetFont.
        _txtMessage?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.JF_Arabic)),
            TypefaceStyle.Bold);
        _txtButton?.SetTypeface(
            Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.JF_Arabic)),
            TypefaceStyle.Bold);
        _mSlideItemAnimator = new SlideItemAnimator();
        _mRecyclerView?.SetLayoutManager(new LinearLayoutManager(_activity));
        _mRecyclerView?.SetItemAnimator(_mSlideItemAnimator);
        FadeItemAnimator mFadeItemAnimator = new();
        _mRecyclerView?.SetItemAnimator(mFadeItemAnimator);
        if (_mRecyclerView != null) _mRecyclerView.HasFixedSize = true;
        // Subscribed on each view creation and removed with the view in OnDestroyView, so a
        // fragment kept without its view (on the back stack) does not reload.
        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        //Create the background task
        try
        {
            // RunTask receives the loader together with the three views it switches between, which
            // are the shimmer, the list and the message card.
            GetJson.RunTask(() => LiveScoresData(), _shimmerText, _mRecyclerView, _cardMessage);
        }
        catch (Exception e)
        {
        }

        //Load Banner Ad
        Function.AddBannerAd(_mAdView);

        //Display
        _activity?.RunOnUiThread(() => { _mAdView.Visibility = ViewStates.Visible; });

        return view;
    }

    private static async Task LiveScoresData()
    {
        try
        {
            // With a connection the scraped list goes to UpdateUi under the "S" key; otherwise the
            // offline branch below shows the error card.
            if (!Function.IsNotConnected())
            {
                var liveScores = await GetLiveScores().ConfigureAwait(false);
                GetJson.UpdateUi(_activity, "S", liveScores, _shimmerText, _mRecyclerView, _cardMessage);
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Hides the shimmer and the list and shows the card, then fills the card's own
                    // text and button views with the connection error text.
                    GetJson.UIupdater(_shimmerText, ViewStates.Gone, _mRecyclerView, ViewStates.Gone, _cardMessage,
                        ViewStates.Visible);
                    _cardMessage!.FindViewById<MaterialTextView>(Resource.Id.txtMessage)!.Text = _activity?.GetString(Resource.String.text_error_connection);
                    _cardMessage!.FindViewById<MaterialTextView>(Resource.Id.txtButton)!.Visibility = ViewStates.Visible;
                });
            }
        }
        catch (Exception e)
        {
        }
    }

    private static async Task<List<LiveScoreModel>> GetLiveScores()
    {
        try
        {
            await Task.Run(() =>
            {
                // Each fetch fills a list of its own and hands it to the shared static list at the
                // end, so a list already shown or filled by another fetch is never changed.
                var liveScoreList = new List<LiveScoreModel>();

                // The day value is "today" by default, one of the four menu words, or a yyyy-MM-dd
                // string from the picker. It becomes the last path segment of the matches URL, so
                // "tomorrow" requests the page ending in matches/tomorrow/.
                var matchDay = Function.Pref?.GetString(AppInfo.Name + "MatchDay", "today").AsMemory();

                //Create Connection
                var connection = (Org.JsoupLib.Nodes.Element)Org.JsoupLib.Jsoup
                    .Connect("https://timekora.com/matches/" + matchDay + "/").Get();
                // The ^= selector keeps every div whose class attribute starts with match_item,
                // one element per match block.
                var jsoupList = connection.Select("div[class^=match_item]");
                // At most 30 blocks are read: 45 blocks on the page give 30 entries, and 12 give
                // 12.
                for (var i = 0; i < (jsoupList.Size() > 30 ? 30 : jsoupList.Size()); i++)
                {
                    // Each field is picked inside match block i, so a match missing one element
                    // leaves that field empty instead of taking the next match's value.
                    var teamOne = jsoupList.Eq(i).Select("td[class=awayTeam]").Text().AsMemory();
                    // teamOne comes from the awayTeam cell and teamTwo from the homeTeam cell.
                    var teamTwo = jsoupList.Eq(i).Select("td[class=homeTeam]").Text().AsMemory();
                    var matchTime = jsoupList.Eq(i).Select("div[class=small_display_box]").Text().AsMemory();
                    var matchDate = jsoupList.Eq(i).Select("span[class=startDate]").Text().AsMemory();
                    var matchStadium = jsoupList.Eq(i).Select("span[class=Location]").Text().AsMemory();
                    // Prefix match, so any class attribute beginning with "eventStatus match_time"
                    // supplies the status or score text.
                    var matchOutCome = jsoupList.Eq(i).Select("span[class^=eventStatus match_time]").Text().AsMemory();
                    var matchLeague = jsoupList.Eq(i).Select("span[class=groupName]").Text().AsMemory();
                    // First() gives null when the match has no such image or link; the ?? "" then
                    // leaves an empty value, as AbsUrl does for an element without the attribute.
                    var matchTeamOneHome = (jsoupList.Eq(i).Select("img[class=visible-xs]").First()?.AbsUrl("src") ?? "").AsMemory();
                    // The second team's image is found by path inside the homeTeam cell, while the
                    // first team's image is picked by its visible-xs class.
                    var matchTeamTwoHome = (jsoupList.Eq(i).Select("td.homeTeam > a > img").First()?.AbsUrl("src") ?? "").AsMemory();
                    var matchLink = (jsoupList.Eq(i).Select("td[class=awayTeam] > a").First()?.AbsUrl("href") ?? "").AsMemory();

                    var mScoresResults = new LiveScoreModel
                    {
                        leagueName = matchLeague,
                        teamOne = teamOne,
                        teamTwo = teamTwo,
                        matchTime = matchTime,
                        matchStadium = matchStadium,
                        outCome = matchOutCome,
                        teamOnePic = matchTeamOneHome,
                        teamTwoPic = matchTeamTwoHome,
                        detailsLink = matchLink
                    };

                    // A block is skipped when Contains finds an entry that LiveScoreModel's Equals
                    // treats as equal.
                    if (!liveScoreList.Contains(mScoresResults))
                        liveScoreList.Add(mScoresResults);
                }

                LiveScoreList = liveScoreList;

            }).ConfigureAwait(false);
            return LiveScoreList ?? Enumerable.Empty<LiveScoreModel>().ToList();
        }
        catch (Exception e)
        {
        }

        // Any failure in the connection or the parsing ends here with an empty list. Because that
        // failure comes before the assignment, LiveScoreList keeps the previous fetch's list.
        return Enumerable.Empty<LiveScoreModel>().ToList();
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        try
        {
            base.OnViewCreated(view, savedInstanceState);
        }
        catch (Exception e)
        {
        }

        // The options menu for this screen comes from ShowMenu, registered on the host activity's
        // menu host.
        try
        {
            ((AndroidX.Core.View.IMenuHost)RequireActivity()).AddMenuProvider(new ShowMenu());
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Checks the menu item that matches the stored day. A yyyy-MM-dd date stored by the picker
    /// matches no case, so no item is checked.
    /// </summary>
    private static void SetChecked(IMenu? menu)
    {
        try
        {
            var menuValue = Function.Pref?.GetString(AppInfo.Name + "MatchDay", "today");

            switch (menuValue)
            {
                case "now":
                    menu?.FindItem(Resource.Id.action_now)?.SetChecked(true);
                    break;
                case "today":
                    menu?.FindItem(Resource.Id.action_today)?.SetChecked(true);
                    break;
                case "tomorrow":
                    menu?.FindItem(Resource.Id.action_tomorrow)?.SetChecked(true);
                    break;
                case "yesterday":
                    menu?.FindItem(Resource.Id.action_yesterday)?.SetChecked(true);
                    break;
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Any change that does not leave full internet access is ignored. Otherwise the handler shows
    /// a snackbar on the root view, falling back to a toast if the snackbar throws, and starts a
    /// reload.
    /// </summary>
    private void Connectivity_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            return;
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                if (_rootView != null)
                    Snackbar.Make(_rootView, Resource.String.text_connection_error, BaseTransientBottomBar.LengthShort)
                        .Show();
            }
            catch (Exception)
            {
                Toast.MakeText(_activity ?? Platform.AppContext, Resource.String.text_connection_error,
                    ToastLength.Long)?.Show();
            }
        });
        // The reload starts here on the event's thread, outside the posted lambda, so it does not
        // wait for the snackbar.
        GetJson.RunTask(() => LiveScoresData(), _shimmerText, _mRecyclerView, _cardMessage);
    }

    /// <summary>
    /// Unsubscribing together with the view keeps a fragment that has no view from reacting to
    /// network changes.
    /// </summary>
    public override void OnDestroyView()
    {
        base.OnDestroyView();
        //Stop Network Listener
        Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
    }

    /// <summary>
    /// Removes the handler again and releases the banner ad when the fragment itself is destroyed.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        try
        {
            //Stop Network Listener
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

            //Destroy Banner Ad
            _mAdView?.Destroy();
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Resumes and pauses the banner ad in step with the fragment's lifecycle.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        try
        {
            _mAdView?.Resume();
        }
        catch (Exception e)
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
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Menu provider for the day choices; it writes the chosen day into preferences and reloads
    /// only when the value changed.
    /// </summary>
    private class ShowMenu : Java.Lang.Object, IMenuProvider
    {
        public void OnCreateMenu(IMenu? menu, MenuInflater? inflater)
        {
            try
            {
                // Clearing first means the scores menu replaces whatever the menu held before
                // inflating.
                menu?.Clear();
                inflater?.Inflate(Resource.Menu.scores, menu);
                SetChecked(menu);
            }
            catch (Exception e)
            {
            }
        }

        public bool OnMenuItemSelected(IMenuItem? item)
        {
            // The value before the change, compared after the switch to decide whether to reload.
            var menuValue = Function.Pref?.GetString(AppInfo.Name + "MatchDay", "today").AsMemory();

            switch (item?.ItemId)
            {
                case Resource.Id.action_now:
                    try
                    {
                        var edit = Function.Pref?.Edit();
                        edit?.PutString(AppInfo.Name + "MatchDay", "now");
                        edit?.Apply();
                    }
                    catch (Exception e)
                    {
                    }

                    break;
                case Resource.Id.action_today:
                    try
                    {
                        var edit = Function.Pref?.Edit();
                        edit?.PutString(AppInfo.Name + "MatchDay", "today");
                        edit?.Apply();
                    }
                    catch (Exception e)
                    {
                    }

                    break;
                case Resource.Id.action_tomorrow:
                    try
                    {
                        var edit = Function.Pref?.Edit();
                        edit?.PutString(AppInfo.Name + "MatchDay", "tomorrow");
                        edit?.Apply();
                    }
                    catch (Exception e)
                    {
                    }

                    break;
                case Resource.Id.action_yesterday:
                    try
                    {
                        var edit = Function.Pref?.Edit();
                        edit?.PutString(AppInfo.Name + "MatchDay", "yesterday");
                        edit?.Apply();
                    }
                    catch (Exception e)
                    {
                    }

                    break;
                // The picker branch does not write the preference. The dialog's OnDateSet stores
                // the date and reloads on its own, so the comparison below finds no change for
                // this item.
                case Resource.Id.action_picker:
                    try
                    {
                        var newFragment = new DatePickerFragment();
                        newFragment.Show(_activity?.SupportFragmentManager, "datePicker");
                    }
                    catch (Exception e)
                    {
                    }

                    break;
            }

            // The tapped item is checked whichever case ran, including the picker item and any
            // unhandled item.
            item?.SetChecked(true);

            try
            {
                var menuValueNew = Function.Pref?.GetString(AppInfo.Name + "MatchDay", "today").AsMemory();
                // Picking the day already stored gives equal strings and no reload. Going from
                // "today" to "tomorrow" differs and starts RunTask.
                if (!menuValueNew.ToString().Equals(menuValue.ToString()))
                    GetJson.RunTask(LiveScoresData, _shimmerText, _mRecyclerView, _cardMessage);
            }
            catch (Exception e)
            {
            }

            // Returns false for every item, so the selection is not reported as consumed.
            return false;
        }
    }

    /// <summary>
    /// Dialog that lets the user pick an exact date and stores it as the match day.
    /// </summary>
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// DatePickerDialog counts months from 0 for January, so DateTime's month 3 (March) is
        /// passed as 2.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            // Use the current date as the default date in the picker.
            var c = DateTime.Now;
            // Create a new instance of DatePickerDialog and return it.
            return new DatePickerDialog(RequireContext(), this, c.Year, c.Month - 1, c.Day);
        }

        public void OnDateSet(DatePicker? view, int year, int month, int dayOfMonth)
        {
            try
            {
                // Adds 1 to turn the picker's zero-based month back into DateTime's 1-based month;
                // an impossible date throws and is swallowed below.
                var dateString = new DateTime(year, month + 1, dayOfMonth);
                Toast.MakeText(_activity ?? Platform.AppContext, dateString.ToString("yyyy-MM-dd"), ToastLength.Long)
                    ?.Show();
                var edit = Function.Pref?.Edit();
                // The date is stored as yyyy-MM-dd, which the scraper then uses as the path
                // segment. The reload that follows runs even when the same date is picked again.
                edit?.PutString(AppInfo.Name + "MatchDay", dateString.ToString("yyyy-MM-dd"));
                edit?.Apply();
                GetJson.RunTask(LiveScoresData, _shimmerText, _mRecyclerView, _cardMessage);
            }
            catch (Exception e)
            {
            }
        }
    }
}
