/*
 * Binds a list of LiveScoreModel items to rows of a Telerik list view on Android.
 * OnCreateViewHolder inflates a row into a ScoreView that looks up its text views, logo images and
 * details button once, and OnBindListViewHolder fills them for each position. Texts are
 * HTML-decoded and set at once, while the outcome colour, the Glide logo loading and the
 * details-button wiring are posted to the main thread. The click handler is kept on the holder, so
 * a recycled row can drop the previous row's handler before a new one is attached.
 */
using System.Net;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Helpers;

namespace Wordpress.Fragments;

public class LiveScoreAdapter : Com.Telerik.Widget.List.ListViewAdapter
{
    /// <summary>
    /// The activity supplies fonts and strings, has its title changed by a details click, and
    /// provides the fragment manager the dialog is shown through.
    /// </summary>
    readonly AndroidX.Fragment.App.FragmentActivity  _context;
    public LiveScoreAdapter(AndroidX.Fragment.App.FragmentActivity context,global::System.Collections.IList items) : base(items)
    {
        _context = context;
    }
    public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        // The row is inflated with attachToRoot false because the RecyclerView attaches it itself.
        return new ScoreView(LayoutInflater.From(parent?.Context)?.Inflate(2131558458, parent, false));
    }
    public override void OnBindListViewHolder(Com.Telerik.Widget.List.ListViewHolder holder, int position)
    {
       
        var myHolder = holder as ScoreView;
        // Items is the list given to the constructor; an item of any other type gives a null LS.
        var LS = Items[position] as LiveScoreModel;
        
        try
        
        {
            // A row with an empty or whitespace league name gets no binding at all, so a recycled
            // holder keeps whatever it showed before.
            if (!string.IsNullOrWhiteSpace(LS?.leagueName.ToString()))
            {
                myHolder?.leagueName?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), "ar")!, TypefaceStyle.Bold);
                myHolder?.teamOne?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), LS?.teamOne.ToString())!,TypefaceStyle.Bold);
                myHolder?.teamTwo?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), LS?.teamTwo.ToString())!, TypefaceStyle.Bold);
                myHolder?.matchTime?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), "ar")!, TypefaceStyle.Bold);
                myHolder?.matchStadium?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), LS?.matchStadium.ToString())!, TypefaceStyle.Bold);
                myHolder?.outCome?.SetTypeface(Function.GetFont(_context, "Omar".AsMemory(), "ar")!, TypefaceStyle.Bold);

                // Texts arrive HTML-encoded and are decoded before display, e.g. "&amp;" shows as
                // "&".
                myHolder.leagueName.Text = WebUtility.HtmlDecode(LS?.leagueName.ToString());
                myHolder.teamOne.Text = WebUtility.HtmlDecode(LS?.teamOne.ToString());
                myHolder.teamTwo.Text = WebUtility.HtmlDecode(LS?.teamTwo.ToString());
                myHolder.matchTime.Text = WebUtility.HtmlDecode(LS?.matchTime.ToString());
                myHolder.matchStadium.Text = WebUtility.HtmlDecode(LS?.matchStadium.ToString());
                // The colour is set later on the main thread and is chosen from the model's raw
                // outcome, not from the decoded text.
                ChangeBackgroud(myHolder, LS!);
                myHolder.outCome.Text = WebUtility.HtmlDecode(LS?.outCome.ToString());
                // The posted delegate captures LS and myHolder, so it binds whichever holder it
                // was given, even if that holder is recycled before the delegate runs.
                MainThread.BeginInvokeOnMainThread(delegate
                {
                    // Both logos are centre-cropped, with one drawable shown while loading and
                    // another if the load fails.
                    var options = new RequestOptions()
                    .CenterCrop().Placeholder(2131755010).Error(2131755008);

                    Glide.With(Platform.AppContext)?.Load(LS.teamOnePic.ToString())?.Apply(options)?.Into(myHolder.teamOnePic);
                    Glide.With(Platform.AppContext)?.Load(LS.teamTwoPic.ToString())?.Apply(options)?.Into(myHolder.teamTwoPic);
                    try
                    {
                        // The button appears only when the decoded outcome exactly equals the
                        // value ChangeBackgroud colours red, and any other outcome hides it.
                        if (myHolder.outCome.Text.Equals("انتهت") && myHolder.matchDetails is not null)
                        { 
                            myHolder.matchDetails.Visibility = ViewStates.Visible;
                            // Detaching the stored handler first means a recycled button runs only
                            // the current row's handler rather than stacking one per bind.
                            if (myHolder.detailsClick is not null)
                                myHolder.matchDetails.Click -= myHolder.detailsClick;
                            myHolder.detailsClick = (sender, args) =>
                            {
                                try
                                {
                                    _context.Title =  _context.GetString(2131951814);
                                    try
                                    {
                                        MainThread.BeginInvokeOnMainThread(delegate
                                        {
                                            Bundle bundle = new Bundle();
                                            bundle.PutString("DetailsLink", LS?.detailsLink.ToString());
                                            bundle.PutString("TeamOne", LS?.teamOne.ToString());
                                            bundle.PutString("TeamTwo", LS?.teamTwo.ToString());
                                            bundle.PutString("TeamOnePic", LS?.teamOnePic.ToString());
                                            bundle.PutString("TeamTwoPic", LS?.teamTwoPic.ToString());
                                            // The Outcome key carries the match time field, not
                                            // outCome.
                                            bundle.PutString("Outcome", LS?.matchTime.ToString());
                                            var notifyFragment = new LiveScoresDetails
                                            {
                                                Arguments = bundle,
                                            };
                                            notifyFragment.Show(_context?.SupportFragmentManager, notifyFragment.Tag);
                                        });
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // Only failures in setting the title reach this toast, because
                                    // the posted dialog code runs later, outside both try blocks.
                                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(delegate
                                    {
                                        Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)?.Show();
                                    });
                                }
                            };
                            myHolder.matchDetails.Click += myHolder.detailsClick;
                        }
                        else
                            if (myHolder.matchDetails is not null)
                            myHolder.matchDetails.Visibility = ViewStates.Gone;
                    }
                    catch (System.Exception)
                    {
                    }
                });
            }
        }
        catch (System.Exception )
        {
        }
    }

    /// <summary>
    /// Sets the outcome text colour: red for the first case, yellow for the second, and white
    /// otherwise, including a null model, whose null switch value falls to default.
    /// </summary>
    void ChangeBackgroud(ScoreView holder, LiveScoreModel text)
    {
        MainThread.BeginInvokeOnMainThread(delegate
        {
            switch (text?.outCome.ToString())
            {
                case "انتهت":
                    holder?.outCome?.SetTextColor(Android.Graphics.Color.Red);
                    break;
                case "تأجلت":
                    holder?.outCome?.SetTextColor(Android.Graphics.Color.Yellow);
                    break;
                default:
                    holder?.outCome?.SetTextColor(Android.Graphics.Color.White);
                    break;
            }
        });
    }

    /// <summary>
    /// Holds one row's views, looked up once when the holder is created so that binding does not
    /// search the layout again.
    /// </summary>
    class ScoreView : Com.Telerik.Widget.List.ListViewHolder
    {
        public ScoreView(View view)
            : base(view)
        {
            // The null-forgiving operators hide misses, so a layout without one of these ids
            // leaves that property null despite its non-null type.
            leagueName = view?.FindViewById<Google.Android.Material.TextView.MaterialTextView>(2131362128)!;
            teamOne = view?.FindViewById<Google.Android.Material.TextView.MaterialTextView>(2131361860)!;
            teamTwo = view?.FindViewById<Google.Android.Material.TextView.MaterialTextView>(2131361862)!;
            matchTime = view?.FindViewById<Google.Android.Material.TextView.MaterialTextView>(2131361829)!;
            matchStadium = view?.FindViewById<Google.Android.Material.TextView.MaterialTextView>(2131361828)!;
            outCome = view?.FindViewById<Google.Android.Material.TextView.MaterialTextView>(2131361836)!;
            teamOnePic = view?.FindViewById<ImageView>(2131361861)!;
            teamTwoPic = view?.FindViewById<ImageView>(2131361863)!;
            matchDetails = view?.FindViewById<Google.Android.Material.Button.MaterialButton>(2131361826)!;
        }
        public Google.Android.Material.TextView.MaterialTextView leagueName { get; }
        public Google.Android.Material.TextView.MaterialTextView teamOne { get; }
        public Google.Android.Material.TextView.MaterialTextView teamTwo { get; }
        public ImageView teamOnePic { get; }
        public ImageView teamTwoPic { get; }
        public Google.Android.Material.TextView.MaterialTextView matchTime { get; }
        public Google.Android.Material.TextView.MaterialTextView matchStadium { get; }

        public Google.Android.Material.TextView.MaterialTextView outCome { get; }
        public Google.Android.Material.Button.MaterialButton matchDetails { get; }
        /// <summary>
        /// Remembers the handler attached to matchDetails so the next bind can detach it; it stays
        /// null until the first bind that shows the button.
        /// </summary>
        public System.EventHandler? detailsClick { get; set; }
    }
}
