/*
 * Shows one feed article whose title, date, author, images, description and ids arrive as Intent
 * extras, and lets the user save it as a favorite, translate it, share it, open it in a browser,
 * change its font size, hear it read aloud or read its comments. OnCreate finds the views, styles
 * the header texts and advances a stored counter that sometimes requests a full-screen ad.
 * OnPostCreate then loads the images, renders the description as HTML in a WebView, and chains
 * CheckAddedAsync, the related-posts request and the comment-count request. The static fields let
 * the nested listener and ad callback classes reach the button, toolbar and latest activity.
 */
using System.Net;
using Android;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.View.Menu;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Com.Telerik.Widget.List;
using Cysharp.Text;
using Google.Android.Material.AppBar;
using Google.Android.Material.Snackbar;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Android.Gms.Ads.Interstitial;
using Android.Gms.Ads.Rewarded;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using DE.Hdodenhof.Circleimageview;
using Google.Android.Material.Card;
using Google.Android.Material.FloatingActionButton;
using Hyperlinks;
using Java.Interop;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Fragments;
using Wordpress.Helpers;
using Console = System.Console;
using static Android.App.UiModeNight;
using LayoutDirection = Android.Views.LayoutDirection;
using Platform = Microsoft.Maui.ApplicationModel.Platform;
using String = System.String;

namespace Wordpress.Activities;

[Activity(Label = "RssDetails", Theme = "@style/Theme.MyTheme.NoActionBar")]
public class RssDetails : AppCompatActivity, RssDetails.IDialogDismiss, IOnInitializationCompleteListener
{
    /// <summary>
    /// Static so AppBarState, which has no reference to the activity, can reach it; each new
    /// RssDetails overwrites it in OnCreate.
    /// </summary>
    private static FloatingActionButton _addFavorite;
    private static MaterialToolbar _toolbar;
    /// <summary>
    /// Set in OnCreate before any ad is requested, so the ad callbacks show their ad on the most
    /// recently created activity.
    /// </summary>
    private static RssDetails _instance;

    /// <summary>
    /// Holds the last rewarded ad that loaded; the load callback clears it when loading fails.
    /// </summary>
    private static RewardedAd _rewardedAd;
    /// <summary>
    /// Appended after _header and the article body in every HTML string sent to the WebView.
    /// </summary>
    const string Footer = "</p></b></center></body></html>";

    /// <summary>
    /// True while this post is stored as a favorite; CheckAddedAsync sets it first, then
    /// AddFavorite_Click flips it after each successful add or delete and uses it to choose which
    /// of the two to do.
    /// </summary>
    private bool _added;
    private MaterialCardView _adsCardView;
    private AppBarLayout _appBar;
    private CircleImageView _authorImage;
    private ImageView _feedImage;
    private AdView _mAdView;
    /// <summary>
    /// Filled in OnPostCreate and later reused by the favorite record, the translation and the menu
    /// links; _mPostId becomes "0" when the PostId extra is blank.
    /// </summary>
    private ReadOnlyMemory<char> _mItemImage, _mPostId, _mDescription;
    /// <summary>
    /// _header carries the text direction and colour and is rebuilt by TranslateAsync; _color is
    /// set only in OnPostCreate, so TranslateAsync depends on it having run.
    /// </summary>
    private ReadOnlyMemory<char> _header, _color;
    private LinearLayout _mRelatedCard;
    private RadListView _mRelatedRecycler;
    private Animation _mRotate;
    private CoordinatorLayout _rootView;
    /// <summary>
    /// Kept after WvSettings runs so OnDismisClick can change the font size later; it stays null
    /// until then.
    /// </summary>
    private WebSettings _set;
    private WebView _wv;


    /// <summary>
    /// Called by the FontSize dialog through IDialogDismiss once the menu has registered this
    /// activity as its listener. It rereads "TextSize" (default "40"); a missing preferences object
    /// gives a null string, which Convert.ToInt32 turns into 0.
    /// </summary>
    public void OnDismisClick()
    {
        if (_set != null)
            _set.DefaultFontSize = Convert.ToInt32(Function.Pref?.GetString("TextSize", "40"));
    }

    /// <summary>
    /// Required by IOnInitializationCompleteListener; nothing is done when the ads SDK reports its
    /// status.
    /// </summary>
    public void OnInitializationComplete(IInitializationStatus initStatut)
    {
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        // Failures in the base call, the direction change or Platform.Init are swallowed so the
        // layout below is still set.
        try
        {
            base.OnCreate(savedInstanceState);

            // Forces a right-to-left window layout whatever the device locale is.
            if (Window != null)
                Window.DecorView.LayoutDirection = LayoutDirection.Rtl;

            // Registers this activity with the MAUI application model, which the MainThread and
            // Browser calls in this class use.
            Platform.Init(this, savedInstanceState);
        }
        catch (Exception e)
        {
            // ignored
        }

        SetContentView(Resource.Layout.Rssdetails);

        _rootView = FindViewById<CoordinatorLayout>(Resource.Id.RootView);
        _toolbar = FindViewById<MaterialToolbar>(Resource.Id.toolbar);

        SetSupportActionBar(_toolbar);
        SupportActionBar?.SetDisplayHomeAsUpEnabled(true);

        // A blank title keeps the collapsing toolbar from drawing its own text; the appbar_title
        // TextView shows the title instead.
        FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsing_toolbar)?.SetTitle("  ");
        
        _appBar = FindViewById<AppBarLayout>(Resource.Id.appBar);
        // AppBarState turns the favorite button on and off as the bar collapses and expands.
        _appBar?.AddOnOffsetChangedListener(new AppBarState());

        _addFavorite = FindViewById<FloatingActionButton>(Resource.Id.fav);

        try
        {
            // The animation is loaded in a posted callback, so _mRotate can still be null when the
            // button is first touched.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _mRotate = AnimationUtils.LoadAnimation(this, Resource.Animation.rotateanimate);
            });
        }
        catch (Exception e)
        {
            // ignored
        }

        _feedImage = FindViewById<ImageView>(Resource.Id.articleImageView);
        _authorImage = FindViewById<CircleImageView>(Resource.Id.circle_image);
        _wv = FindViewById<WebView>(Resource.Id.wc);

        if (_addFavorite != null) _addFavorite.Click += AddFavorite_Click;

        _mRelatedRecycler = FindViewById<RadListView>(Resource.Id.relatedrecycle);
        _mRelatedCard = FindViewById<LinearLayout>(Resource.Id.relatedcard);
        _mRelatedRecycler.HasFixedSize = true;


        // Must come before the ad request below, because the ad callbacks show their ad on
        // _instance.
        _instance = this;

        // Only the date lines have their own fallback ("-"); an error on the title or author lines
        // skips the rest of this block and is shown as a Snackbar, or as a Toast if the Snackbar
        // fails.
        try
        {
            FindViewById<TextView>(Resource.Id.appbar_title)?.SetTypeface(
                Function.GetFont(this, "AlMohanad".AsMemory(), Intent?.GetStringExtra("Title")),
                TypefaceStyle.Bold);
            FindViewById<TextView>(Resource.Id.appbar_title).Text = Intent?.GetStringExtra("Title");
            try
            {
                FindViewById<TextView>(Resource.Id.appbar_date)?.SetTypeface(
                    Function.GetFont(this, "AlMohanad".AsMemory(), "ar"),
                    TypefaceStyle.Bold);
                FindViewById<TextView>(Resource.Id.appbar_date).Text = Intent?.GetStringExtra("PubDate");
            }
            catch (Exception e)
            {
                FindViewById<TextView>(Resource.Id.appbar_date).Text = "-";
            }

            FindViewById<TextView>(Resource.Id.author)?.SetTypeface(
                Function.GetFont(this, "Omar".AsMemory(), Intent?.GetStringExtra("Author")), TypefaceStyle.Bold);
            FindViewById<TextView>(Resource.Id.author).Text = Intent?.GetStringExtra("Author");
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
                catch (Exception ex)
                {
                    Toast.MakeText(this, e.Message, ToastLength.Long)?.Show();
                }
            });
        }
        
        try
        {
            _adsCardView = FindViewById<MaterialCardView>(Resource.Id.adsCard);
            _mAdView = _adsCardView?.FindViewById<AdView>(Resource.Id.adView);
            try
            {
                Function.AddBannerAd(_mAdView, _adsCardView);
            }
            catch (Exception e)
            {
                // ignored
            }

            // "AdsCount" counts openings of this screen and a full-screen ad is requested only
            // when it equals 3. Starting from 0, openings one to three store 1, 2 and 3, the
            // fourth opening finds 3, requests an ad and stores 1, and from then on every third
            // opening does the same.
            if (Function.Pref.GetInt("AdsCount", 0) == 3)
                Task.Run(() =>
                {
                    try
                    {
                        // Next(0, 2) returns 0 or 1, so the rewarded and interstitial ads are
                        // picked with about equal chance.
                        if (new Random().Next(0, 2) == 0)
                            AddRewardedAd();
                        else
                            AddInstertitialAd();
                    }
                    catch (Exception e)
                    {
                        // ignored
                    }

                    // Runs even when the ad request above throws, so the counter is reset either
                    // way.
                    try
                    {
                        var edit = Function.Pref.Edit();
                        edit?.PutInt("AdsCount", 1);
                        edit?.Apply();
                    }
                    catch (Exception e)
                    {
                        // ignored
                    }
                }).ConfigureAwait(false);
            else
                try
                {
                    var edit = Function.Pref.Edit();
                    edit?.PutInt("AdsCount", Function.Pref.GetInt("AdsCount", 0) + 1);
                    edit?.Apply();
                }
                catch (Exception e)
                {
                    // ignored
                }
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    /// <summary>
    /// Runs after OnCreate and fills the screen in order: images, description, WebView HTML, and
    /// then a chain of favorite state, related posts and comment count. Work that touches views is
    /// posted to the main thread, because code after the first ConfigureAwait(false) can resume on
    /// a pool thread.
    /// </summary>
    protected override async void OnPostCreate(Bundle savedInstanceState)
    {
        base.OnPostCreate(savedInstanceState);
        try
        {
            // A missing or whitespace "ImageFeed" extra falls back to the DefaultImage string
            // resource.
            _mItemImage = string.IsNullOrWhiteSpace(Intent?.GetStringExtra("ImageFeed"))
                ? GetString(Resource.String.DefaultImage).AsMemory()
                : Intent.GetStringExtra("ImageFeed").AsMemory();

            // The main picture shows the error mipmap on failure and the author picture shows
            // ic_profile; both show loading_animation while loading.
            var options = new RequestOptions().CenterCrop().Placeholder(Resource.Drawable.loading_animation)
                .Error(Resource.Mipmap.error);
            var smallPic = new RequestOptions().CenterCrop().Placeholder(Resource.Drawable.loading_animation)
                .Error(Resource.Drawable.ic_profile);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Override(500, 500) asks Glide to decode the picture at 500 by 500 pixels, which
                // CenterCrop then fills.
                Glide.With(this).Load(_mItemImage.ToString()).Apply(options).Override(500, 500).Into(_feedImage);

                Glide.With(this).Load(Intent?.GetStringExtra("AuthorImage")).Apply(smallPic)
                    .Into(_authorImage);
            });


            // Trim never returns null, so this checks only that the extra exists; an empty
            // description still goes to the parser and then to the error heading when the HTML is
            // built.
            if (Intent?.GetStringExtra("Description")?.Trim() != null)
                try
                {
                    _mDescription = await Parser.ParseLinksAsync(Intent.GetStringExtra("Description").AsMemory())
                        .ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // When link parsing throws, the raw description is shown unchanged.
                    _mDescription = Intent.GetStringExtra("Description").AsMemory();
                }
            else
                _mDescription = GetString(Resource.String.erroe).AsMemory();


            MainThread.BeginInvokeOnMainThread(() =>
            {
                WvSettings();

                // The direction is judged from the raw Description extra, not the parsed text, and
                // is LTR when Intent is null.
                var dir = Intent != null && Function.IsRtl(Intent.GetStringExtra("Description").AsMemory())
                    ? "RTL".AsMemory()
                    : "LTR".AsMemory();
                // With the "NightMode" preference on, the body text is white; otherwise it is
                // black.
                _color = Function.Pref.GetBoolean("NightMode", false) ? "#FFFFFF".AsMemory() : "#000000".AsMemory();

                // Declares a font face from the hacen_algeria_bold resource path, sets the body
                // colour and dir, and opens the bold paragraph that Footer closes.
                _header = $"<html><head><style type =\"text/css\">@font-face {{font-family: 'Hacen Algeria Bd'; src: url('file:///{GetString(Resource.Font.hacen_algeria_bold)}');}}body{{color:{_color};font-family: 'Hacen Algeria Bd';}}</style></head><body dir=\"{dir}\"></br><b><p style='font-family:Hacen Algeria Bd;'>".AsMemory();

                // An empty description shows the erroe string as a centred heading between _header
                // and Footer.
                _wv?.LoadDataWithBaseURL(
                    "file:///android_res",
                    _header.ToString() +
                    (string.IsNullOrEmpty($"{_mDescription}")
                        ? "<center><H1>" + GetString(Resource.String.erroe) + "</H1></center>"
                        : _mDescription.ToString()) + Footer,
                    "text/html",
                    "utf-8", null);

                // _mPostId is set inside this callback, so the comment-count and menu code that
                // read it run after it has been queued.
                _mPostId = string.IsNullOrWhiteSpace(Intent?.GetStringExtra("PostId"))
                    ? "0".AsMemory()
                    : Intent.GetStringExtra("PostId").AsMemory();
            });

            // Each ContinueWith runs when the step before it ends, whether or not that step
            // failed. Related posts are requested only when CategoryId is present and not "-", and
            // that request is not awaited, so the comment count can start before it finishes.
            await Task.Run(CheckAddedAsync).ContinueWith(_ =>
            {
                if (Intent?.GetStringExtra("CategoryId") != null)
                    if (Intent?.GetStringExtra("CategoryId") != "-")
                        GetJson.RelatedPostsAsync(this, _mRelatedRecycler, _mRelatedCard,
                            Intent?.GetStringExtra("CategoryId"), Intent?.GetStringExtra("PostId")).ConfigureAwait(false);
            }).ContinueWith(_ =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Task.Run(async () =>
                        {
                            // The count comes back as text and is written to count_tv on the main
                            // thread; "00" is the fallback text below.
                            var count = await GetJson.GetCommentsCountAsync(this, $"{_mPostId}").ConfigureAwait(false);
                            MainThread.BeginInvokeOnMainThread(() => FindViewById<TextView>(Resource.Id.count_tv).Text = count);
                        }).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        FindViewById<TextView>(Resource.Id.count_tv).Text = "00";
                    }
                });
            }).ConfigureAwait(false);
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
                catch (Exception e)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }

    /// <summary>
    /// Called on the main thread before each HTML load in OnPostCreate, and it also saves the
    /// settings object that OnDismisClick uses. The font size comes from the "TextSize" preference
    /// (default "40").
    /// </summary>
    private void WvSettings()
    {
        _set = _wv?.Settings;
        if (_set != null)
        {
            _set.BuiltInZoomControls = true;
            _set.LoadWithOverviewMode = true;
            _set.JavaScriptEnabled = true;
            _set.DomStorageEnabled = true;
            _set.SetSupportZoom(true);
            _set.UseWideViewPort = true;
            _set.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.Normal);
            _wv?.SetInitialScale(1);
            _set.DefaultFontSize = Convert.ToInt32(Function.Pref?.GetString("TextSize", "40"));
            // Images load unless "IWifiOnly" is true and there is no Wi-Fi: preference off loads
            // them, on with Wi-Fi loads them, and on without Wi-Fi blocks them.
            _set.LoadsImagesAutomatically = !(Function.Pref?.GetBoolean("IWifiOnly", false) ?? false) ||
                                            Function.IsWifi();
        }

        // The colour resource is read as a string and parsed, so it must hold a colour value that
        // Color.ParseColor accepts.
        _wv?.SetBackgroundColor(Color.ParseColor(Resources?.GetString(Resource.Color.webview_back))!);
    }

    /// <summary>
    /// Rebuilds _header with the new direction, translates the title with
    /// GetJson.TranslateTextAsync and the parsed description with TranslateHandler.ParseMediaAsync,
    /// and then on the main thread sets the title and reloads the WebView. The description is sent
    /// in _mDescription, so this must run after OnPostCreate has set it.
    /// </summary>
    private Task TranslateAsync(ReadOnlyMemory<char> lang, ReadOnlyMemory<char> dir)
    {
        return Task.Run(async () =>
        {
            _header = $"<html><head><style type =\"text/css\">@font-face {{font-family: 'Hacen Algeria Bd'; src: url('file:///{GetString(Resource.Font.hacen_algeria_bold)}');}}body{{color:{_color};font-family: 'Hacen Algeria Bd';}}</style></head><body dir=\"{dir}\"></br><b><p style='font-family:Hacen Algeria Bd;'>".AsMemory();

            var transTitle = (await GetJson.TranslateTextAsync(Intent?.GetStringExtra("Title"), lang.ToString())
                .ConfigureAwait(false)).Select(txt => txt.Trans);

            var trans = await TranslateHandler.ParseMediaAsync(_mDescription, lang).ConfigureAwait(false);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The title comes back as pieces, each with a Trans value; they are joined with no
                // separator and HTML-decoded. For example, pieces "Hello " and "world" give "Hello
                // world".
                FindViewById<TextView>(Resource.Id.appbar_title).Text =
                    WebUtility.HtmlDecode(ZString.Join("", transTitle));
                _wv?.LoadDataWithBaseURL(null, _header.ToString() + WebUtility.HtmlDecode(trans.ToString()) + Footer,
                    "text/html",
                    "utf-8", null);
            });
        });
    }


    /// <summary>
    /// The banner is destroyed before the base call tears the activity down.
    /// </summary>
    protected override void OnDestroy()
    {
        try
        {
            _mAdView?.Destroy();
        }
        catch (Exception e)
        {
            // ignored
        }

        base.OnDestroy();
    }

    /// <summary>
    /// The banner resumes and pauses with the activity lifecycle.
    /// </summary>
    protected override void OnResume()
    {
        base.OnResume();

        try
        {
            _mAdView?.Resume();
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    protected override void OnPause()
    {
        base.OnPause();

        try
        {
            _mAdView?.Pause();
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    /// <summary>
    /// On API 21 and later SupportFinishAfterTransition plays any shared-element return transition
    /// before finishing; earlier versions just finish. The base method is not called.
    /// </summary>
    public override void OnBackPressed()
    {
        try
        {
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
                SupportFinishAfterTransition();
            else
                Finish();

            _mAdView?.Dispose();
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
                catch (Exception ex)
                {
                    Toast.MakeText(this, e.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }


    /// <summary>
    /// Adds the post to favorites or deletes it, depending on _added. The button's look and _added
    /// change only after the database call succeeds. Any other error is shown as a Snackbar, or as
    /// a Toast if that fails.
    /// </summary>
    private async void AddFavorite_Click(object sender, EventArgs e)
    {
        try
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (_addFavorite != null) _addFavorite.Animation = _mRotate;
            });

            // Convert.ToDateTime returns DateTime.MinValue for a null PubDate but throws on text
            // it cannot parse; the outer catch then shows the message and _added stays false.
            if (!_added)
            {
                await Database.AddFavoriteAsync(new Database.Favorites
                {
                    Title = Intent?.GetStringExtra("Title"),
                    Image = $"{_mItemImage}",
                    Content = $"{_mDescription}",
                    Author = Intent?.GetStringExtra("Author"),
                    Category = Intent?.GetStringExtra("Category"),
                    CategoryId = Intent?.GetStringExtra("CategoryId"),
                    AuthorPic = Intent?.GetStringExtra("AuthorImage"),
                    PostId = $"{_mPostId}",
                    Published = Convert.ToDateTime(Intent?.GetStringExtra("PubDate"))
                }).ConfigureAwait(false);
                // The full-heart icon and colours set here match those set by CheckAddedAsync for
                // a saved post, so the two must change together.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (_rootView != null)
                            Snackbar.Make(_rootView, Resource.String.SuccessfulAdd, Snackbar.LengthShort)
                                .Show();
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, Resource.String.SuccessfulAdd, ToastLength.Long)?.Show();
                    }

                    _addFavorite?.SetImageResource(Resource.Drawable.ic_favorite_full);
                    _addFavorite.ImageTintList =
                        Android.Content.Res.ColorStateList.ValueOf(
                            Color.ParseColor(Resources?.GetString(Resource.Color.fab_fav_icon)!));

                    _addFavorite.BackgroundTintList =
                        Android.Content.Res.ColorStateList.ValueOf(
                            Color.ParseColor(Resources?.GetString(Resource.Color.fab_Favorite_backColor)!));
                    _added = true;
                });
            }
            else
            {
                try
                {
                    // The record key is looked up from the PostId extra and that key is then
                    // deleted.
                    await Database.DeleteOneAsync(await Database.GetKeyByPostIdAsync(Intent?.GetStringExtra("PostId")!)
                        .ConfigureAwait(false)).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // The stack trace is sent through Function.SendEmail on a pool thread.
                    Task.Run(() =>
                        Function.SendEmail(this, "Newsreader + App Error", ex.StackTrace));
                    // The record is still saved, so neither success nor the unsaved look is shown.
                    return;
                }

                // The border icon and colours match those set by CheckAddedAsync for an unsaved
                // post.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (_rootView != null)
                            Snackbar.Make(_rootView, Resource.String.SuccessfulDelete, Snackbar.LengthShort)
                                .Show();
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, Resource.String.SuccessfulDelete, ToastLength.Long)?.Show();
                    }

                    _addFavorite?.SetImageResource(Resource.Drawable.ic_favorite_border);
                    _addFavorite.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(
                        Color.ParseColor(Resources?.GetString(Resource.Color.fab_fav_border_icon)!));

                    _addFavorite.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(
                        Color.ParseColor(Resources?.GetString(Resource.Color.fab_fav_border_backColor)!));
                    _added = false;
                });
            }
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
                catch (Exception excep)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Long)?.Show();
                }
            });
        }
    }


    /// <summary>
    /// Run from OnPostCreate on a pool thread before the related-posts and comment steps.
    /// CheckExistAsync returns a number for the PostId extra; any value above 0 marks the post as
    /// saved and shows the full heart, while 0 or less shows the border heart. Both views and
    /// _added are changed only inside main-thread callbacks.
    /// </summary>
    private async Task CheckAddedAsync()
    {
        MainThread.BeginInvokeOnMainThread(() => { _addFavorite.Animation = _mRotate; });
        var isValid = await Database.CheckExistAsync(Intent?.GetStringExtra("PostId")).ConfigureAwait(false);
        await Task.Run(() =>
        {
            if (isValid > 0)
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _added = true;


                    _addFavorite?.SetImageResource(Resource.Drawable.ic_favorite_full);


                    _addFavorite.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(
                        Color.ParseColor(Resources?.GetString(Resource.Color.fab_Favorite_backColor)!));
                    _addFavorite.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(
                        Color.ParseColor(Resources?.GetString(Resource.Color.fab_fav_icon)!));
                });
            else
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _added = false;
                    _addFavorite?.SetImageResource(Resource.Drawable.ic_favorite_border);


                    _addFavorite.BackgroundTintList =
                        Android.Content.Res.ColorStateList.ValueOf(
                            Color.ParseColor(Resources?.GetString(Resource.Color.fab_fav_border_backColor)!));
                    _addFavorite.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(
                        Color.ParseColor(Resources?.GetString(Resource.Color.fab_fav_border_icon)!));
                });
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// MenuBuilder is the menu's internal class; SetOptionalIconsVisible makes the overflow items
    /// show their icons. Returning true displays the menu.
    /// </summary>
    public override bool OnCreateOptionsMenu(IMenu menu)
    {
        MenuInflater.Inflate(Resource.Menu.RssMenu, menu);
        if (menu is MenuBuilder m)
            m.SetOptionalIconsVisible(true);

        return true;
    }

    /// <summary>
    /// The browser and share links are the app URL plus "/?p=" and the post id, so post id 123
    /// gives "…/?p=123", and a blank id gives "?p=0". The font dialog calls OnDismisClick on this
    /// activity after SetListener. The speech dialog gets the raw description, and each translation
    /// item passes its language code with the matching text direction.
    /// </summary>
    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        switch (item?.ItemId)
        {
            case global::Android.Resource.Id.Home:
                Finish();
                break;
            case Resource.Id.browser:
                Browser.OpenAsync($"{GetJson.GetAppUrl(this)}/?p={_mPostId}");
                break;
            case Resource.Id.shared:
                Function.ShareAppFunction(this, 0, $"{GetJson.GetAppUrl(this)}/?p={_mPostId}",
                    Intent?.GetStringExtra("Title"));
                break;
            case Resource.Id.txtset:
                var fontSize = new FontSize();
                fontSize.SetListener(this);
                fontSize.Show(SupportFragmentManager, "dialog");
                break;
            case Resource.Id.speak:
                var bundle = new Bundle();
                bundle.PutString("postTitle", Intent?.GetStringExtra("Title"));
                bundle.PutString("postContent", Intent?.GetStringExtra("Description"));
                Speech speech = new() { Arguments = bundle };
                speech.Show(SupportFragmentManager, speech.Tag);
                break;
            case Resource.Id.comment:
                var bundle2 = new Bundle();
                bundle2.PutString("PostID", $"{_mPostId}");
                Comments comments = new Comments { Arguments = bundle2 };
                comments.Show(SupportFragmentManager, comments.Tag);
                break;
            case Resource.Id.trans:
                Task.Run(() => TranslateAsync("ar".AsMemory(), "rtl".AsMemory())).ConfigureAwait(false);
                break;
            case Resource.Id.trans1:
                Task.Run(() => TranslateAsync("en".AsMemory(), "ltr".AsMemory())).ConfigureAwait(false);
                break;
            case Resource.Id.trans2:
                Task.Run(() => TranslateAsync("fr".AsMemory(), "ltr".AsMemory())).ConfigureAwait(false);
                break;
            case Resource.Id.trans3:
                Task.Run(() => TranslateAsync("hi".AsMemory(), "ltr".AsMemory())).ConfigureAwait(false);
                break;
            case Resource.Id.trans4:
                Task.Run(() => TranslateAsync("es".AsMemory(), "ltr".AsMemory())).ConfigureAwait(false);
                break;
        }

        // Returns false for a null item; otherwise it returns whatever the base method gives, even
        // for items handled above.
        return item != null && base.OnOptionsItemSelected(item);
    }


    /// <summary>
    /// Loads on the main thread with the interstitial unit id resource; the callback shows the ad
    /// as soon as it loads.
    /// </summary>
    private void AddInstertitialAd()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            InterstitialAd.Load(this, GetString(Resource.String.interstitial_ad_unit_id),
                new AdRequest.Builder().Build(),
                new InterstitialCallbackinherit());
        });
    }

    /// <summary>
    /// Loads on the main thread with the rewarded unit id resource; the callback stores the ad and
    /// shows it at once.
    /// </summary>
    private void AddRewardedAd()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            RewardedAd.Load(this, GetString(Resource.String.rewarded_ad_unit_id), new AdRequest.Builder().Build(),
                new RewaredAdCallbackinherit());
        });
    }

    /// <summary>
    /// verticalOffset runs from 0 when the bar is fully open down to -TotalScrollRange when it is
    /// collapsed, so the sum is the height still visible. With a range of 600, an offset of -500
    /// and a toolbar of 150, 100 &lt; 150 disables the button. If either side is null the
    /// comparison is false and the button is enabled.
    /// </summary>
    private class AppBarState : Java.Lang.Object, AppBarLayout.IOnOffsetChangedListener
    {
        void AppBarLayout.IOnOffsetChangedListener.OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset)
        {
            if (appBarLayout?.TotalScrollRange + verticalOffset <
                RssDetails._toolbar?.Height)
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (RssDetails._addFavorite != null) RssDetails._addFavorite.Enabled = false;
                });
            else
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (RssDetails._addFavorite != null) RssDetails._addFavorite.Enabled = true;
                });
        }
    }


    /// <summary>
    /// Shows the interstitial on the latest activity as soon as it loads.
    /// </summary>
    private class InterstitialCallbackinherit : InterstitialCallback
    {
        public override void OnAdLoaded(InterstitialAd interstitialAd)
        {
            interstitialAd.Show(_instance);
            base.OnAdLoaded(interstitialAd);
        }
    }

    /// <summary>
    /// A failed load clears _rewardedAd; a successful one stores it and shows it at once with
    /// OnUserEarned as the reward listener.
    /// </summary>
    private class RewaredAdCallbackinherit : RewardedAdLoadCallback
    {
        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            _rewardedAd = null;
        }

        public override void OnAdLoaded(RewardedAd ad)
        {
            _rewardedAd = ad;
            _rewardedAd?.Show(_instance, new OnUserEarned());
            base.OnAdLoaded(ad);
        }
    }

    /// <summary>
    /// Receives the reward event but grants nothing.
    /// </summary>
    private class OnUserEarned : Java.Lang.Object, IOnUserEarnedRewardListener
    {
        void IOnUserEarnedRewardListener.OnUserEarnedReward(IRewardItem rewardItem)
        {
            // ignored
        }
    }


    /// <summary>
    /// Lets the FontSize dialog tell the activity it was closed, so the WebView can apply the new
    /// text size.
    /// </summary>
    public interface IDialogDismiss
    {
        public void OnDismisClick();
    }
}
