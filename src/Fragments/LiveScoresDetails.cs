/*
 * Shows a bottom sheet with details of one football match. The sheet reads team names, result,
 * logo URLs and a details page link from its arguments, then downloads that page with Jsoup on a
 * worker thread. From the page it fills a statistics table, a two-bar possession chart and a list
 * of timeline cards, which ScoreDetailsAdapter shows through ScoreDetailViewHolder. Views and the
 * parsed document are kept in static fields, so the static GetLiveScores and the connectivity
 * handler can reach them; any sheet that is opened later replaces them. Every view change is
 * posted to the main thread, and a counter kept in preferences decides when to load an
 * interstitial ad.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

using Bumptech.Glide;
using Bumptech.Glide.Request;

using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextView;

using Me.ITheBK;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;

using Org.JsoupLib;
using Org.JsoupLib.Nodes;

using Wordpress.Helpers;
using static Wordpress.Helpers.Function;

using Color = Android.Graphics.Color;
using Context = Android.Content.Context;
using Exception = System.Exception;
using Math = System.Math;
using String = Java.Lang.String;
using StringBuilder = System.Text.StringBuilder;
using String1 = System.String;

namespace Wordpress.Fragments;

/// <summary>
/// Several steps are wrapped in empty catch blocks, so a failure in a lifecycle step, ad step or
/// load step is dropped without a trace and the steps after it still run.
/// </summary>
public class LiveScoresDetails : BottomSheetDialogFragment
{
    private static LinearLayout acquisitionLayout, _cardMessage;

    private static TableLayout tableLayout;

    /// <summary>
    /// This list is static, so it outlives any single sheet. The adapter holds this same list, not
    /// a copy; each load puts a new list here rather than changing the one shown.
    /// </summary>
    private static List<MatchTimeCard> MoreScoreList = new();

    /// <summary>
    /// Set in OnCreate. The ad callback, image loading, toasts, resource lookups and OnDetach all
    /// use this field, so it must be set before they run.
    /// </summary>
    private static FragmentActivity _activity;

    private static ImageView TeamOnePic, TeamTwoPic;

    private static MaterialTextView TeamOne, TeamTwo, Outcome, txt_Serous_attacksOne, txt_Serous_attacksTwo, txt_AttacksOne, txt_AttacksTwo, txt_ErrorsOne, txt_ErrorsTwo, txt_Infiltration_casesOne, txt_Infiltration_casesTwo, txt_Corner_kicksOne, txt_Corner_kicksTwo, txt_Shots_on_goalOne, txt_Shots_on_goalTwo, _txtMessege;

    /// <summary>
    /// Holds the page address from the "DetailsLink" argument, and GetLiveScores turns it back into
    /// a string for Jsoup. A reload after reconnecting uses the same address.
    /// </summary>
    private static ReadOnlyMemory<char>? _detailsLink;

    private static BarChart barChart;

    private static ReadOnlyMemory<char>? pullLeft;

    private static ReadOnlyMemory<char>? pullRight;

    private static RecyclerView moreDataRecycler;

    /// <summary>
    /// The last downloaded page. The second stage of GetLiveScores reads the cards from this field,
    /// so it has to run after the first stage has assigned it.
    /// </summary>
    private static Document doc;

    /// <summary>
    /// The bundle starts empty. The keys that OnCreateView reads (DetailsLink, TeamOne, TeamTwo,
    /// Outcome, TeamOnePic, TeamTwoPic) have to be put into it before the sheet is shown.
    /// </summary>
    public static LiveScoresDetails NewInstance()
    {
        var argsArgs = new Bundle();
        var fragment = new LiveScoresDetails { Arguments = argsArgs };
        return fragment;
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            // The night mode is applied before base.OnCreate, so the sheet is built with the theme
            // saved in the "NightMode" preference.
            AppCompatDelegate.DefaultNightMode = Pref.GetBoolean("NightMode", false) ? AppCompatDelegate.ModeNightYes : AppCompatDelegate.ModeNightNo;
            base.OnCreate(savedInstanceState);
        }
        catch (Exception)
        {
        }

        try
        {
            // RequireActivity throws if the fragment is not attached. That exception is caught,
            // and _activity then keeps whatever a previous sheet stored.
            _activity = RequireActivity();
            MobileAds.Initialize(_activity);
            HasOptionsMenu = true;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Binds every view to the static fields, copies the arguments into the header, starts the load
    /// in the background, subscribes to connectivity changes and advances the ad counter. The view
    /// is returned before any data arrives.
    /// </summary>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = inflater?.Inflate(Resource.Layout.scores_details, null);

        TeamOne = view?.FindViewById<MaterialTextView>(Resource.Id.japan_name_txt);
        TeamTwo = view?.FindViewById<MaterialTextView>(Resource.Id.korea_name_txt);
        Outcome = view?.FindViewById<MaterialTextView>(Resource.Id.txt_resultsTwo);
        TeamOnePic = view?.FindViewById<ImageView>(Resource.Id.japan_symbol_img);
        TeamTwoPic = view?.FindViewById<ImageView>(Resource.Id.korea_symbol_img);
        barChart = view?.FindViewById<BarChart>(Resource.Id.barChartTwo);
        txt_AttacksOne = view?.FindViewById<MaterialTextView>(Resource.Id.txt_AttacksOne);
        txt_AttacksTwo = view?.FindViewById<MaterialTextView>(Resource.Id.txt_AttacksTwo);
        txt_Serous_attacksOne = view?.FindViewById<MaterialTextView>(Resource.Id.txt_Serous_attacksOne);
        txt_Serous_attacksTwo = view?.FindViewById<MaterialTextView>(Resource.Id.txt_Serous_attacksTwo);
        txt_ErrorsOne = view?.FindViewById<MaterialTextView>(Resource.Id.txt_ErrorsOne);
        txt_ErrorsTwo = view?.FindViewById<MaterialTextView>(Resource.Id.txt_ErrorsTwo);
        txt_Infiltration_casesOne = view?.FindViewById<MaterialTextView>(Resource.Id.txt_Infiltration_casesOne);
        txt_Infiltration_casesTwo = view?.FindViewById<MaterialTextView>(Resource.Id.txt_Infiltration_casesTwo);
        txt_Corner_kicksOne = view?.FindViewById<MaterialTextView>(Resource.Id.txt_Corner_kicksOne);
        txt_Corner_kicksTwo = view?.FindViewById<MaterialTextView>(Resource.Id.txt_Corner_kicksTwo);
        txt_Shots_on_goalOne = view?.FindViewById<MaterialTextView>(Resource.Id.txt_Shots_on_goalOne);
        txt_Shots_on_goalTwo = view?.FindViewById<MaterialTextView>(Resource.Id.txt_Shots_on_goalTwo);
        tableLayout = view?.FindViewById<TableLayout>(Resource.Id.tableLayout);
        acquisitionLayout = view?.FindViewById<LinearLayout>(Resource.Id.acquisition);
        _cardMessage = view?.FindViewById<LinearLayout>(Resource.Id.cardViewMessage);
        _txtMessege = view?.FindViewById<MaterialTextView>(Resource.Id.txtMessge);
        _txtMessege?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.typeFaceBold)), Android.Graphics.TypefaceStyle.Bold);

        // Both possession bars are given as percentages, so a bar of 45 fills 45 of 100 units.
        barChart.BarMaxValue = 100;

        moreDataRecycler = view?.FindViewById<RecyclerView>(Resource.Id.recyclerId);

        if (moreDataRecycler != null)
            moreDataRecycler.HasFixedSize = true;

        try
        {
            // The download below uses this address; if the argument is missing, the load fails and
            // its outer catch swallows the error.
            _detailsLink = Arguments?.GetString("DetailsLink").AsMemory();
            TeamOne!.Text = Arguments?.GetString("TeamOne");
            TeamTwo!.Text = Arguments?.GetString("TeamTwo");
            Outcome!.Text = Arguments?.GetString("Outcome");

            // Glide binds into ImageViews, so the logo loads are posted to the main thread. The
            // placeholder is shown until a load finishes, and the error image is shown when one
            // fails.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var requestOptions = new RequestOptions()
                    .CenterCrop()
                    .Placeholder(Resource.Drawable.placeHolder)
                    .Error(Resource.Drawable.placeHolder_error);

                Glide.With(_activity ?? Platform.AppContext)
                    .Load(Arguments?.GetString("TeamOnePic"))
                    .Apply(requestOptions)
                    .Into(TeamOnePic);
                Glide.With(_activity ?? Platform.AppContext)
                    .Load(Arguments?.GetString("TeamTwoPic"))
                    .Apply(requestOptions)
                    .Into(TeamTwoPic);
            });

            // The load is started and not awaited, so OnCreateView returns at once and the views
            // fill in later from the main thread.
            Task.Run(async () => { await GetLiveScores(); }).ConfigureAwait(false);
        }
        catch (Exception)
        {
        }

        // Stays subscribed until OnDestroy removes the handler, and each time the Internet comes
        // back the page is loaded again.
        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

        try
        {
            // Counter trace: with no stored value the first open reads 0 and stores 1, and later
            // opens store 2 to 5. The open that finds 5 loads an ad and stores 1, so from then on
            // every fifth open loads an ad.
            if (Pref.GetInt("AdsCount", 0) == 5)
            {
                Task.Run(() =>
                {
                    try
                    {
                        AddInstertitialAd();
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        var editor = Pref?.Edit();
                        editor?.PutInt("AdsCount", 1);
                        editor?.Apply();
                    }
                    catch (Exception)
                    {
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    var editor = Pref?.Edit();
                    editor?.PutInt("AdsCount", Pref.GetInt("AdsCount", 0) + 1);
                    editor?.Apply();
                }
                catch (Exception)
                {
                }
            }
        }
        catch (Exception)
        {
        }

        return view;
    }

    /// <summary>
    /// Shows the ad as soon as it has loaded, over the activity in the static field rather than any
    /// activity passed to the callback.
    /// </summary>
    private class InterstitialCallbackinherit : InterstitialCallback
    {
        public override void OnAdLoaded(InterstitialAd interstitialAd)
        {
            interstitialAd.Show(_activity);
            base.OnAdLoaded(interstitialAd);
        }
    }

    /// <summary>
    /// Runs in two awaited stages. The first downloads the page and posts the statistics and chart
    /// updates. The second builds the card list from the same document. If the download throws, the
    /// outer catch ends the method before the card list is built, and no message is shown.
    /// </summary>
    private static async Task GetLiveScores()
    {
        try
        {
            await Task.Run(() =>
            {
                // Connect(...).Get() downloads and parses the page synchronously, which is why it
                // runs inside Task.Run and never on the main thread.
                doc = Jsoup.Connect(_detailsLink.ToString()).Get();

                // Each statistics row is an li with class stats_item. The selections below index
                // across the b elements of all rows together, not row by row.
                var items = doc.Select("li[class=stats_item]");
                // Only the first progressbar block is read for both shares. Text() joins the text
                // of every matched element.
                var pullLeft = doc.Select("div[class=progressbar]").First().Select("b[class^=pull-left]").Text().AsMemory();
                var pullRight = doc.Select("div[class=progressbar]").First().Select("b[class^=pull-right]").Text().AsMemory();

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Index 0 is skipped, and the values start at index 1. If the second
                        // pull-right value is empty, the table is taken to have no data and is
                        // hidden.
                        if (String1.IsNullOrEmpty(items.Select("b[class^=pull-right]").Eq(1).Text()))
                        {
                            if (tableLayout != null) tableLayout.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            // Each pull-right value goes to the "One" text of its row and each
                            // pull-left value to the "Two" text, for indices 1 to 6.
                            txt_AttacksOne.Text = items.Select("b[class^=pull-right]").Eq(1).Text();
                            txt_AttacksTwo.Text = items.Select("b[class^=pull-left]").Eq(1).Text();

                            txt_Serous_attacksOne.Text = items.Select("b[class^=pull-right]").Eq(2).Text();
                            txt_Serous_attacksTwo.Text = items.Select("b[class^=pull-left]").Eq(2).Text();

                            txt_ErrorsOne.Text = items.Select("b[class^=pull-right]").Eq(3).Text();
                            txt_ErrorsTwo.Text = items.Select("b[class^=pull-left]").Eq(3).Text();

                            txt_Infiltration_casesOne.Text = items.Select("b[class^=pull-right]").Eq(4).Text();
                            txt_Infiltration_casesTwo.Text = items.Select("b[class^=pull-left]").Eq(4).Text();

                            txt_Corner_kicksOne.Text = items.Select("b[class^=pull-right]").Eq(5).Text();
                            txt_Corner_kicksTwo.Text = items.Select("b[class^=pull-left]").Eq(5).Text();

                            txt_Shots_on_goalOne.Text = items.Select("b[class^=pull-right]").Eq(6).Text();
                            txt_Shots_on_goalTwo.Text = items.Select("b[class^=pull-left]").Eq(6).Text();
                        }
                    }
                    catch (Exception)
                    {
                        if (tableLayout != null) tableLayout.Visibility = ViewStates.Gone;
                    }
                });

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Possession text such as "45%" becomes 45. The chart maximum is 100, so
                        // both bars are read as percentages. If parsing fails, for example on
                        // empty text, the whole possession block is hidden. A reload replaces the
                        // bars of the previous load.
                        barChart?.ClearAll();
                        // The pull-left share is labelled with the second team's name and the
                        // pull-right share with the first team's. A pull-left text of "45%" gives
                        // BarValue 45 and the label " <team two> : 45%".
                        var itemTwo = new BarChartModel
                        {
                            BarValue = int.Parse(pullLeft.ToString().Replace("%", String1.Empty)),
                            BarColor = (int)Color.ParseColor(_activity?.GetString(Resource.Color._c0069cb)),
                            BarTag = null,
                            BarText = new StringBuilder(" ").Append(TeamTwo?.Text).Append(" : ").Append(pullLeft).ToString()
                        };
                        //Add the Bar in the chart 
                        barChart?.AddBar(itemTwo);

                        var barModel = new BarChartModel
                        {
                            BarValue = int.Parse(pullRight.ToString().Replace("%", String1.Empty)),
                            BarColor = (int)Color.ParseColor(_activity?.GetString(Resource.Color._c009b63)),
                            BarTag = null,
                            BarText = new StringBuilder(" ").Append(TeamOne?.Text).Append(" : ").Append(pullRight).ToString()
                        };

                        //Add the Bar in the chart 
                        barChart?.AddBar(barModel);
                    }
                    catch (Exception)
                    {
                        if (acquisitionLayout != null) acquisitionLayout.Visibility = ViewStates.Gone;
                    }
                });
            });

            try
            {
                await Task.Run(() =>
                {
                    // Each load fills a list of its own and then puts it in the static field, so
                    // the list an adapter shows is never changed under it and a reload after
                    // reconnecting appends no duplicate rows.
                    var moreScoreList = new List<MatchTimeCard>();
                    // Card blocks are matched by the class prefix "cards". Symbols, names and
                    // minutes are then taken by index i across all matched blocks.
                    var moreData = doc?.Select("div[class^=cards]");
                    // At most 40 cards are read. With 55 blocks the bound is 40, and with 12 it is
                    // 12. If moreData is null the bound is null, the comparison is false and the
                    // loop does not run.
                    for (var i = 0; i < (moreData != null && moreData.Size() > 40 ? 40 : moreData?.Size()); i++)
                    {
                        // AbsUrl resolves the src attribute against the page address, so the
                        // adapter gets a full URL that it can check for "goal.png".
                        var symbol = moreData?.Select("div[class^=symbol] > img")
                            .Eq(i).First().AbsUrl("src").AsMemory();
                        var div = moreData?.Select("div[class^=player_name]").Eq(i);
                        var name = ReadOnlyMemory<char>.Empty;
                        // The minute number is put after a fixed prefix, so an empty number_circle
                        // still gives a card that shows only the prefix.
                        var timeCard = ("الدقيقة : " + moreData?.Select("div[class=number_circle]").Eq(i).Text()).AsMemory();
                        try
                        {
                            // With two links, for example two players in one event, their texts
                            // are shown on two lines. The catch falls back to the first link
                            // alone.
                            name = (div?.Select("a").Eq(0).Text() + "\n" + div?.Select("a").Eq(1).Text()).AsMemory();
                        }
                        catch (Exception)
                        {
                            name = (div?.Select("a").Eq(0).Text()).AsMemory();
                        }
                        finally
                        {
                            var matchTimeCard = new MatchTimeCard
                            {
                                mSymbol = symbol,
                                mPlayerName = name.ToString().AsMemory(),
                                mTimeCard = timeCard
                            };
                            if (!moreScoreList.Contains(matchTimeCard))
                                moreScoreList.Add(matchTimeCard);
                        }
                    }

                    // The new list is assigned before the adapter is posted, so the adapter is
                    // built over this load's list.
                    MoreScoreList = moreScoreList;

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // A new adapter is built on the main thread over the list filled on the
                        // worker thread.
                        var adapter = new ScoreDetailsAdapter(_activity, MoreScoreList);
                        moreDataRecycler?.SetAdapter(adapter);
                        // The layout manager is set after the adapter, on each load, so every
                        // reload also replaces the layout manager.
                        moreDataRecycler.SetLayoutManager(new LinearLayoutManager(_activity));
                    });
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // After ConfigureAwait(false) this can run off the main thread, so the views are
                // changed on it.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (moreDataRecycler != null) moreDataRecycler.Visibility = ViewStates.Gone;
                    if (_cardMessage != null) _cardMessage.Visibility = ViewStates.Visible;
                    _txtMessege.Text = _activity?.GetString(Resource.String.no_result);
                });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Raised by the static Connectivity event, so it can run on any thread, and for that reason
    /// the toast and the reload are posted to the main thread.
    /// </summary>
    private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        // Only a change to full Internet access triggers a reload. Losing the connection, or
        // having only local access, does nothing.
        if (Connectivity.NetworkAccess != NetworkAccess.Internet) return;
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Toast.MakeText(_activity, Resource.String.networkOff, ToastLength.Long)?.Show();
            // The reload is not awaited, and it writes into the views held in the static fields.
            Task.Run(async () => { await GetLiveScores(); });
        });
    }

    public override void OnDestroy()
    {
        try
        {
            base.OnDestroy();
            // The event is static, so without this line the handler would keep this fragment alive
            // and keep reloading after the sheet is gone.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }
        catch (Exception)
        {
        }
    }

    public override void OnResume()
    {
        try
        {
            base.OnResume();
        }
        catch (Exception)
        {
        }
    }

    public override void OnPause()
    {
        try
        {
            base.OnPause();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Restores the activity title, then removes any fragment still registered under
    /// "LiveScoreDetailsTag". Each of the two steps has its own catch, so a failure in the first
    /// does not stop the second.
    /// </summary>
    public override void OnDetach()
    {
        try
        {
            base.OnDetach();
            _activity.Title = _activity.GetString(Resource.String.foot_txt);
        }
        catch (Exception)
        {
        }

        try
        {
            // Nothing is removed when no fragment was added with that tag.
            var scoreDetailsFragment = _activity?.SupportFragmentManager!.FindFragmentByTag("LiveScoreDetailsTag");
            if (scoreDetailsFragment != null)
                _activity?.SupportFragmentManager!.BeginTransaction()
                    .Remove(scoreDetailsFragment)
                    .Commit();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Called from a worker thread in OnCreateView, so the load is posted to the main thread.
    /// GetString needs the fragment to still be attached when the post runs.
    /// </summary>
    private void AddInstertitialAd()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            InterstitialAd.Load(_activity, GetString(Resource.String.interstitial),
                new AdRequest.Builder().Build(), new InterstitialCallbackinherit());
        });
    }
}

/// <summary>
/// Shows the timeline cards in the list that GetLiveScores stores in MoreScoreList. It reads from
/// that list and does not change it.
/// </summary>
public class ScoreDetailsAdapter : RecyclerView.Adapter
{
    public List<MatchTimeCard> mScoreDetails;

    private readonly FragmentActivity _context;

    public ScoreDetailsAdapter(FragmentActivity context, List<MatchTimeCard> scoreDetails)
    {
        mScoreDetails = scoreDetails;
        _context = context;
    }

    /// <summary>
    /// The same layout is inflated for both view types, so the type is used only to keep goal
    /// holders and card holders in separate pools.
    /// </summary>
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var view = LayoutInflater.From(parent?.Context).Inflate(Resource.Layout.score_details_card_view, parent, false);
        return new ScoreDetailViewHolder(view);
    }

    /// <summary>
    /// Sets the two texts at once and posts the image load and the goal colouring. The posted code
    /// reads the list at the captured position when it runs.
    /// </summary>
    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        var vh = holder as ScoreDetailViewHolder;

        // A dash in a name is shown as a line break, just like the newline added between two
        // linked names.
        vh.PlayerName.Text = mScoreDetails[position].mPlayerName.ToString()
            .Replace("-", "\n");
        vh.TimeCard.Text = mScoreDetails[position].mTimeCard.ToString();
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var requestOptions = new RequestOptions()
                .CenterCrop()
                .Placeholder(Resource.Drawable.placeHolder)
                .Error(Resource.Drawable.placeHolder_error);

            Glide.With(_context ?? Platform.AppContext)
                .Load(mScoreDetails[position].mSymbol.ToString())
                .Apply(requestOptions)
                .Into(vh.Symbol);

            // Entries whose symbol URL contains "goal.png" get a forest green background and white
            // name text. Other entries keep the colours from the layout.
            if (mScoreDetails[position].mSymbol.ToString().Contains("goal.png"))
            {
                vh?.cardView?.SetBackgroundColor(Color.ForestGreen);
                vh?.PlayerName?.SetTextColor(_context.Resources.GetColor(Resource.Color.colorWhite));
            }
        });
    }

    public override int ItemCount => mScoreDetails.Count;

    /// <summary>
    /// Goal entries have a view type of their own, so a holder coloured for a goal is never
    /// recycled for a card entry.
    /// </summary>
    public override int GetItemViewType(int position) => mScoreDetails[position].mSymbol.ToString().Contains("goal.png") ? 1 : 0;
}

/// <summary>
/// Looks up the four card views once per inflated row, so binding does not search the layout again.
/// </summary>
public class ScoreDetailViewHolder : RecyclerView.ViewHolder
{
    public LinearLayout cardView { get; private set; }

    public ImageView Symbol { get; private set; }

    public MaterialTextView PlayerName { get; private set; }

    public MaterialTextView TimeCard { get; private set; }

    public ScoreDetailViewHolder(View itemView) : base(itemView)
    {
        Symbol = itemView?.FindViewById<ImageView>(Resource.Id.imgSymbol);
        PlayerName = itemView?.FindViewById<MaterialTextView>(Resource.Id.txtPlayerName);
        TimeCard = itemView?.FindViewById<MaterialTextView>(Resource.Id.txt_timeCard);
        cardView = itemView?.FindViewById<LinearLayout>(Resource.Id.cardView);
    }
}

/// <summary>
/// One timeline entry: symbol image URL, player name text and minute text, each kept as nullable
/// character memory that the adapter turns back into a string.
/// </summary>
public class MatchTimeCard
{
    public ReadOnlyMemory<char>? mSymbol { get; set; }

    public ReadOnlyMemory<char>? mPlayerName { get; set; }

    public ReadOnlyMemory<char>? mTimeCard { get; set; }
}
