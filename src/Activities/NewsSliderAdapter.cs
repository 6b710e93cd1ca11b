/*
 * Binds post objects from the list into full-page cards. Each bind queues its title, date and
 * author work onto the main thread and loads a thumbnail with Glide. It then wraps the post HTML
 * in a styled page for the WebView, sets the favourite button from the database, fetches a comment
 * count and places a banner ad. The static context and slider are set by the constructor and used
 * by every instance and by the interstitial callback. A preference counter shows an interstitial
 * on every ninth bind.
 */
using System;
using System.Collections;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Com.Telerik.Widget.List;
using DE.Hdodenhof.Circleimageview;
using Google.Android.Material.AppBar;
using Google.Android.Material.Card;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.TextView;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Helpers;
using Wordpress.Models;

namespace Wordpress.Activities;

/// <summary>
/// Several binds can run at once, because each one awaits. The instance fields _feedImg,
/// _mDescription and _added are shared by all of them and hold whatever the latest bind wrote.
/// </summary>
public class NewsSliderAdapter : ListViewAdapter
{
    /// <summary>
    /// Both fields are static, so the adapter constructed most recently sets the context and slider
    /// used by all adapters.
    /// </summary>
    public NewsSliderAdapter(FragmentActivity context, IList items, NewsSlider instance) : base(items)
    {
        _instance = instance;
        _context = context;
    }

    #region local variables

    /// <summary>
    /// Closes the tags that the header built in OnBindListViewHolder leaves open, in reverse order:
    /// center, p, b, body, html.
    /// </summary>
    private const string Footer = "</p></b></center></body></html>";
    /// <summary>
    /// The activity that a loaded interstitial is shown over.
    /// </summary>
    private static NewsSlider _instance;
    private static FragmentActivity _context;
    private bool _added;
    /// <summary>
    /// Holds the thumbnail URL. It is read inside a queued main-thread action, so the value used is
    /// the one present when that action runs.
    /// </summary>
    private ReadOnlyMemory<char>? _feedImg;
    private ReadOnlyMemory<char>? _mDescription;
    private Animation _mRotate;

    /// <summary>
    /// Caches one card's views so that binds do not search the layout again. It also keeps the
    /// current favourite handler.
    /// </summary>
    private class Article : ListViewHolder
    {
        public Article(View view) : base(view)
        {
            MThumbnail = view?.FindViewById<ImageView>(Resource.Id.thumbnail);

            view?.FindViewById<CircleImageView>(Resource.Id.Author);

            MTitle = view?.FindViewById<MaterialTextView>(Resource.Id.title);

            MAuthor = view?.FindViewById<MaterialTextView>(Resource.Id.author);

            MPubDate = view?.FindViewById<MaterialTextView>(Resource.Id.publish);

            MComments = view?.FindViewById<MaterialTextView>(Resource.Id.nbComments);

            MWebview = view?.FindViewById<WebView>(Resource.Id.webView);

            MToolbar = view?.FindViewById<MaterialToolbar>(Resource.Id.materialToolbar);

            MAddFavorite = view?.FindViewById<FloatingActionButton>(Resource.Id.addfavorite);

            AdsCardView = view?.FindViewById<MaterialCardView>(Resource.Id.adsCardView);
        }

        public ImageView MThumbnail { get; }
        public MaterialTextView MTitle { get; }
        public MaterialTextView MAuthor { get; }
        public MaterialTextView MComments { get; }
        public MaterialTextView MPubDate { get; }
        public WebView MWebview { get; }
        public readonly MaterialCardView AdsCardView;
        public readonly MaterialToolbar MToolbar;
        public readonly FloatingActionButton MAddFavorite;
        /// <summary>
        /// Kept so that the next bind of this holder can unsubscribe the handler before adding a
        /// new one.
        /// </summary>
        public EventHandler FavoriteClick;
    }

    #endregion

    #region Events

    /// <summary>
    /// Inflates with attachToRoot false, because the RecyclerView attaches the row itself.
    /// </summary>
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
        new Article(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.activity_newsslider, parent,
            false));

    /// <summary>
    /// Because this method is async void, the outer catch is the only thing stopping an exception
    /// from reaching the caller. After the first await, ConfigureAwait(false) lets the rest run off
    /// the main thread, which is why every view change is posted through MainThread.
    /// </summary>
    public override async void OnBindListViewHolder(ListViewHolder h, int position)
    {
        var holder = h as Article;

        try
        {
            // The item is read by the holder's current absolute position rather than the position
            // argument. An item that is not a RootObject gives null, which the null-propagating
            // reads below tolerate.
            var p = Items[h.AbsoluteAdapterPosition] as RootObject;

            if (holder == null) return;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    holder.MToolbar.Visibility = ViewStates.Gone;
                    holder.MTitle?.SetTypeface(Function.GetFont(_context, "AlMohanad".AsMemory(), p?.Title?.Rendered), TypefaceStyle.Bold);
                    holder.MPubDate?.SetTypeface(Function.GetFont(_context, "AlMohanad".AsMemory(), "ar"), TypefaceStyle.Bold);
                    holder.MAuthor?.SetTypeface(Function.GetFont(_context, "AlMohanad".AsMemory(), p?.Embedded?.Author?[0].Name), TypefaceStyle.Bold);
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    // HtmlDecode turns entity text into characters, so "News &amp; Views" is shown
                    // as "News & Views". A missing or empty title shows "-".
                    holder.MTitle.Text = string.IsNullOrEmpty(p?.Title?.Rendered) ? "-" : WebUtility.HtmlDecode(p.Title?.Rendered);
                }
                catch (Exception)
                {
                    holder.MTitle.Text = "--------------------";
                }

                try
                {
                    // If TimeAgo throws, the raw date is shown in invariant-culture form. If that
                    // also throws, for example because p is null, "-" is shown.
                    holder.MPubDate.Text = Function.TimeAgo(p.Date).ToString();
                }
                catch (Exception)
                {
                    try
                    {
                        holder.MPubDate.Text = p.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        holder.MPubDate.Text = "-";
                    }
                }

                try
                {
                    // An empty author list makes [0] throw, and the catch then shows the same
                    // sportAndArts fallback as a missing name.
                    holder.MAuthor.Text = p?.Embedded?.Author?[0].Name?.Length > 0
                        ? WebUtility.HtmlDecode(p.Embedded.Author[0].Name)
                        : _context?.GetString(Resource.String.sportAndArts);
                }
                catch (Exception)
                {
                    holder.MAuthor.Text = _context?.GetString(Resource.String.sportAndArts);
                }

                try
                {
                    // A reused holder drops the handler of its earlier bind, so a tap runs
                    // AddFavorite once, for this bind's article.
                    holder.MAddFavorite.Click -= holder.FavoriteClick;
                    holder.FavoriteClick = (c, e) => { AddFavorite(holder, p); };
                    holder.MAddFavorite.Click += holder.FavoriteClick;
                }
                catch (Exception ex)
                {
                    MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)?.Show(); });
                }
            });

            ReadOnlyMemory<char> header;
            ReadOnlyMemory<char> text;

            try
            {
                // Prefers the medium image URL and uses the full-size URL when medium is missing
                // or empty. An empty featured media list throws on [0], which sends control to the
                // catch and its fallback.
                _feedImg = p?.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Medium?.SourceUrl?.Length > 0
                    ? p.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Medium?.SourceUrl.AsMemory()
                    : p?.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Full?.SourceUrl.AsMemory();
            }
            catch (Exception)
            {
                _feedImg = p?.Embedded?.WpFeaturedmedia?[0].SourceUrl?.Length > 0
                    ? p.Embedded.WpFeaturedmedia[0].SourceUrl.AsMemory()
                    : _context?.GetString(Resource.Mipmap.error).AsMemory();
            }

            finally
            {
                // The finally block runs the Glide load whether or not resolving the URL threw.
                // The placeholder shows while loading and the error drawable on failure.
                try
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        var options = new RequestOptions().CenterCrop().Placeholder(Resource.Mipmap.placeholder).Error(Resource.Mipmap.error);
                        // A null nullable value turns into an empty string through ToString.
                        // Otherwise ToString on ReadOnlyMemory<char> gives the URL text.
                        Glide.With(_context ?? Platform.AppContext).Load(_feedImg.ToString()).Apply(options).Into(holder.MThumbnail);
                    });
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // At first header holds only the direction word. The interpolation below reads it as
            // the body's dir attribute before header is replaced with the full page head.
            header = (Function.IsRtl(p?.Content?.Rendered.AsMemory()) ? "RTL" : "LTR").AsMemory();

            // With the NightMode preference on, body text is white; otherwise it is black.
            text = Function.Pref.GetBoolean("NightMode", false) ? "#FFFFFF".AsMemory() : "#000000".AsMemory();

            // Doubled braces emit literal CSS braces. The @font-face rule points the named font at
            // a file path taken from a resource string, and the page opens bold, paragraph and
            // center tags that Footer closes.
            header = $"<html><head><style type =\"text/css\">@font-face {{font-family: 'Hacen Algeria Bd'; src: url('file:///{Platform.AppContext.GetString(Resource.Font.ghanim)}');}}body{{color:{text};font-family: 'Hacen Algeria Bd';}}</style></head><body dir=\"{header}\"></br><b><p style='font-family:Hacen Algeria Bd;'><center>"
                .AsMemory();

            if (p?.Content?.Rendered != null)
            {

                try
                {
                    // If link parsing fails, the raw rendered HTML is used instead. A post with no
                    // content gets the noContent string.
                    _mDescription = await Parser.ParseLinksAsync(p.Content.Rendered.AsMemory()).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    _mDescription = p.Content.Rendered.AsMemory();
                }
            }
            else
            {
                _mDescription = _context?.GetString(Resource.String.noContent).AsMemory();
            }

            // _mDescription is shared by every page, so this page's text is taken before the
            // queued action runs.
            var description = _mDescription;
            MainThread.BeginInvokeOnMainThread(() =>
            { 
                // this setting should be called before any element access
                WvSettings(holder.MWebview);
                // The page is assembled as header, post body, then Footer. Relative URLs inside
                // the page resolve against the android_res base.
                holder.MWebview?.LoadDataWithBaseURL("file:///android_res",
                    $"{header}{description}{Footer}",
                    "text/html", "utf-8", null);
            });

            // The favourite state is set first. ContinueWith then runs whether CheckAddedAsync
            // succeeded or faulted, so the comment count is still requested. The catch only covers
            // a synchronous failure to post.
            await Task.Run(() => CheckAddedAsync(holder, $"{p?.Id}")).ContinueWith(_ =>
            {
                try
                {
                    MainThread.BeginInvokeOnMainThread(RunThread);
                }
                catch (Exception)
                {
                    holder.MComments.Text = "00";
                }
            }).ConfigureAwait(false);

            void RunThread()
            {
                // Fire and forget: the count is fetched on a worker thread, and only the text
                // assignment goes back to the main thread.
                Task.Run(async () => { var count = await GetJson.GetCommentsCountAsync(_context, p?.Id.ToString()).ConfigureAwait(false); MainThread.BeginInvokeOnMainThread(() => holder.MComments.Text = count); }).ConfigureAwait(false);
            }

            // set banner admob
            var mAdView = holder.AdsCardView?.FindViewById<AdView>(Resource.Id.adView);
            Function.AddBannerAd(mAdView, null);
            await Task.Run(() => { Function.AddBannerAd(mAdView, holder.AdsCardView); }).ConfigureAwait(false);

            // The counter runs 0 to 8. Starting from 0, eight binds raise it to 8, and the ninth
            // bind shows an interstitial and resets it to 0.
            if (Function.Pref.GetInt("SwipeAdsCount", 0) == 8)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // AddInstertitialAd posts its own work to the main thread, so calling it
                        // from Task.Run is allowed. The counter is reset even if loading throws.
                        AddInstertitialAd();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    var edit = Function.Pref.Edit();
                    edit?.PutInt("SwipeAdsCount", 0);
                    edit?.Apply();
                }).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    var edit = Function.Pref.Edit();
                    // A read-modify-write of the preference. Two binds that interleave here can
                    // both write the same next value.
                    edit?.PutInt("SwipeAdsCount", Function.Pref.GetInt("SwipeAdsCount", 0) + 1);
                    edit?.Apply();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// The interstitial callback.
    /// </summary>
    private class InterstitialCallbackinherit : InterstitialCallback
    {
        /// <summary>
        /// Shows the ad as soon as loading completes, over the stored slider activity.
        /// </summary>
        public override void OnAdLoaded(InterstitialAd interstitialAd)
        {
            interstitialAd.Show(_instance);
            base.OnAdLoaded(interstitialAd);
        }
    }
    #endregion

    #region Custom Methods

    /// <summary>
    /// The ad unit id comes from a string resource. Loading is posted to the main thread so that
    /// callers on any thread can use this method.
    /// </summary>
    private static void AddInstertitialAd()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            InterstitialAd.Load(_context ?? Platform.AppContext, _context?.GetString(Resource.String.InstertitialAd),
                new AdRequest.Builder().Build(), new InterstitialCallbackinherit());
        });
    }

    /// <summary>
    /// Toggles the favourite for p by whether its post id is saved: adds a row built from p, or
    /// deletes the row found by post id.
    /// </summary>
    private async void AddFavorite(IDisposable holder, RootObject p)
    {
        try
        {
            Action c = null;
            Action e = null;
            try
            {
                MainThread.BeginInvokeOnMainThread(() => { _mRotate = AnimationUtils.LoadAnimation(_context ?? Platform.AppContext, Resource.Animation.rotate); });
            }
            catch (Exception)
            {
                // ignored
            }
            // Both actions are posted to the main thread in order, so the rotate animation is
            // loaded before it is assigned to the button.
            if (holder is Article h)
            {
                //spin the animation
                MainThread.BeginInvokeOnMainThread(() => { if (h.MAddFavorite != null) h.MAddFavorite.Animation = _mRotate; });
                // The shared fields (_added, _feedImg, _mDescription) hold the most recently bound
                // page, so the state, image and body are taken from p itself.
                if (await Database.CheckExistAsync($"{p?.Id}").ConfigureAwait(false) == 0)
                {
                    // A row counts as existing when CheckExistAsync returns a non-zero count. An
                    // empty author, term or category list throws here, and the outer catch shows
                    // the message as a toast.
                    await Database.AddFavoriteAsync(new Database.Favorites
                    {
                        Title = p?.Title?.Rendered,
                        Image = p?.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Medium?.SourceUrl,
                        Content = p?.Content?.Rendered,
                        Author = p?.Embedded?.Author?[0].Name,
                        AuthorPic = p?.Embedded?.Author?[0].AvatarUrls?.Small,
                        Category = p?.Embedded?.WpTerm?[0][0].Name,
                        CategoryId = $"{p?.Categories?[0]}",
                        PostId = $"{p?.Id}",
                        Published = Convert.ToDateTime(p?.Date)
                    }).ConfigureAwait(false);

                    // The saved toast and the button restyle are posted separately. The restyle
                    // uses the saved look, with a light icon on the primary colour.
                    MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(_context ?? Platform.AppContext, Resource.String.saveFavorites, ToastLength.Long)?.Show(); });

                    // favored the post
                    MainThread.BeginInvokeOnMainThread(e ??= () =>
                    {
                        h.MAddFavorite?.SetImageResource(Resource.Drawable.support_media_twotone);
                        h.MAddFavorite.ImageTintList = ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.backgroundLight)));
                        h.MAddFavorite.BackgroundTintList = ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.colorPrimary)));
                        _added = true;
                    });
                }
                else
                {
                    // The row key is looked up by post id and then deleted. If this fails, the
                    // button keeps its saved look and the stack trace is emailed from a background
                    // task.
                    try
                    {
                        // remove the post
                        await Database.DeleteOneAsync(await Database.GetKeyByPostIdAsync(p?.Id.ToString()).ConfigureAwait(false)).ConfigureAwait(false);

                        MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(_context ?? Platform.AppContext, Resource.String.removedFavorites, ToastLength.Long)?.Show(); });

                        // remove from favorite
                        MainThread.BeginInvokeOnMainThread(c ??= () =>
                        {
                            h.MAddFavorite?.SetImageResource(Resource.Drawable.addnewfav);
                            h.MAddFavorite.ImageTintList = ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.backgroundDark)));
                            h.MAddFavorite.BackgroundTintList = ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.background)));
                            _added = false;
                        });
                    }
                    catch (Exception x)
                    {
                        _ = Task.Run(() => Function.SendEmail(_context, "Sample News + App Error", x.StackTrace));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any other failure, including one from the existence check or the insert, is reported
            // only as a toast.
            MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)?.Show(); });
        }
    }

    /// <summary>
    /// Sets the button to the saved look when at least one row exists for postId, and to the
    /// unsaved look otherwise. It uses the same drawables and colours as AddFavorite, so a rebind
    /// matches the state left by a tap.
    /// </summary>
    private async Task CheckAddedAsync(IDisposable holder, string postId)
    {
        Action c = null, e = null;

        try
        {
            MainThread.BeginInvokeOnMainThread(() => { _mRotate = AnimationUtils.LoadAnimation(_context ?? Platform.AppContext, Resource.Animation.rotate); });
        }
        catch (Exception)
        {
            // ignored
        }

        if (holder is Article h)
        {
            //spin the animation
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (h.MAddFavorite != null) h.MAddFavorite.Animation = _mRotate;
            });

            // The database query runs on a worker thread. Only the view changes are posted back to
            // the main thread.
            await Task.Run(async () =>
            {
                if (await Database.CheckExistAsync(postId).ConfigureAwait(false) > 0)
                    MainThread.BeginInvokeOnMainThread(c ??= () =>
                    {
                        _added = true;
                        h.MAddFavorite?.SetImageResource(Resource.Drawable.support_media_twotone);
                        h.MAddFavorite.BackgroundTintList =
                            ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.colorPrimary)));
                        h.MAddFavorite.ImageTintList =
                            ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.backgroundLight)));
                    });
                else
                    MainThread.BeginInvokeOnMainThread(e ??= () =>
                    {
                        _added = false;
                        h.MAddFavorite?.SetImageResource(Resource.Drawable.addnewfav);
                        h.MAddFavorite.BackgroundTintList = ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.background)));
                        h.MAddFavorite.ImageTintList =
                            ColorStateList.ValueOf(Color.ParseColor(_context?.GetString(Resource.Color.backgroundDark)));
                    });
            }).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Must run before the page loads so that zoom, DOM storage, font size and image loading apply
    /// to it. File URLs are kept from reading other file or universal origins.
    /// </summary>
    private static void WvSettings(WebView wv)
    {
        var settings = wv?.Settings;
        if (settings != null)
        {
            settings.BuiltInZoomControls = true;
            settings.LoadWithOverviewMode = true;
            settings.JavaScriptEnabled = true;
            settings.AllowFileAccessFromFileURLs = false;
            settings.AllowUniversalAccessFromFileURLs = false;
            // Setting Database
            settings.DomStorageEnabled = true;
            // Setting Zoom Control
            settings.SetSupportZoom(true);
            settings.UseWideViewPort = true;
            settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.Normal);
            wv?.SetInitialScale(1);
            // TextSize is stored as a string, so the default "40" becomes a font size of 40.
            settings.DefaultFontSize = Convert.ToInt32(Function.Pref?.GetString("TextSize", "40"));
            // With the Wi-Fi-only preference on, images load automatically only while on Wi-Fi.
            // Otherwise they always load.
            settings.LoadsImagesAutomatically = Function.Pref.GetBoolean("IWifiOnly", false) ? Function.IsWifi() : true;
        }
        // The background is set even when Settings is null, so a blank WebView still gets the card
        // colour.
        wv?.SetBackgroundColor(Color.ParseColor(_context?.GetString(Resource.Color.backgroundCard)));
    }
    #endregion
}
