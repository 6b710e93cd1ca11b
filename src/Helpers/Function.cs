/*
 * Collects small app-wide helpers for an Android app: caching, Arabic text detection and font
 * choice, screen-size-based list layout, email and share intents, Play Store links, banner ads,
 * connectivity checks, confirmation dialogs and compact view counts. Most helpers are independent
 * static methods. GetFont builds on IsRtl, and SetLayoutManager builds on ScreenWidth. AddBannerAd
 * wires in the nested listener that reveals the ad card once an ad loads. Static flags and the
 * shared preferences handle are process-wide state that other code can read.
 */
#region

using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content.Resources;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Cysharp.Text;
using Wordpress.Adapters;
using Google.Android.Material.Card;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using ISharedPreferences = Android.Content.ISharedPreferences;
using Microsoft.Maui.ApplicationModel.Communication;
using Wordpress.Activities;

#endregion

namespace Wordpress.Helpers;

public static class Function
{
    public const bool ShowAds = true;
    /// <summary>
    /// Mutable process-wide flag; any caller can set it and every other reader sees the change.
    /// </summary>
    public static bool BookmarkAdded = false;

    public static async Task AddToCacheAsync<T>(string key, T data, int ts = 10)
    {
        try
        {
            // True when the key is absent; when it exists, it is replaced by whether the entry has
            // expired. So data is added only for a missing or expired key.
            var isCacheData = !await CacheAdapter.Exists(key).ConfigureAwait(false);
            if (isCacheData != true) isCacheData = await CacheAdapter.IsExpired(key).ConfigureAwait(false);

            if (isCacheData)
            {
                CacheAdapter.Add(key, data, TimeSpan.FromDays(ts));
                CacheAdapter.EmptyExpired();
            }

            // Second pass: true whenever the key now exists; otherwise it takes the negated expiry
            // result for the missing key. When true, the entry is emptied and re-added with the
            // same lifetime of ts days.
            var isCacheData2 = await CacheAdapter.Exists(key).ConfigureAwait(false);
            if (isCacheData2 != true) isCacheData2 = !await CacheAdapter.IsExpired(key).ConfigureAwait(false);
            if (isCacheData2)
            {
                await CacheAdapter.Empty(key).ConfigureAwait(false);
                CacheAdapter.Add(key, data, TimeSpan.FromDays(ts));
            }
        }
        catch (Exception)
        {
        }
    }

    public static bool IsRtl(ReadOnlyMemory<char>? input)
    {
        // A null input turns into an empty string, which gives false. Any character in the Unicode
        // Arabic block makes this true. A match that runs past 20 ms throws
        // RegexMatchTimeoutException to the caller.
        return Regex.IsMatch(input.ToString(), @"\p{IsArabic}", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.NonBacktracking, TimeSpan.FromMilliseconds(20));
    }

    public static bool IsWebsiteOn(string website)
    {
        try
        {
            // Sends a synchronous ICMP ping to the URL's host and blocks the caller until it
            // answers. A malformed URL or a failed ping lands in the catch and gives false.
            return new System.Net.NetworkInformation.Ping().Send(new System.Uri(website).Host).Status == System.Net.NetworkInformation.IPStatus.Success;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static string ExtractText(this ReadOnlyMemory<char> html)
    {
        var withoutHtml = new Regex(@"<[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.NonBacktracking, TimeSpan.FromMilliseconds(20));
        // Each tag becomes a space before entities are decoded, so "<p>a&amp;b</p>" gives " a&b ",
        // with the surrounding spaces kept.
        return System.Net.WebUtility.HtmlDecode(withoutHtml.Replace(html.ToString(), " "));
    }

    public static ReadOnlySpan<char> TimeAgo(this DateTime dt)
    {
        return global::TimeAgo.DateTimeExtensions.TimeAgo(dt, "ar");
    }

    public static Typeface GetFont(Activity context, ReadOnlyMemory<char>? font, string txt = "ar")
    {
        try
        {
            // "AlMohanad" picks Arabic_Bold for Arabic text and bold otherwise. Any other font
            // picks Arabic_Regular for Arabic text and bold otherwise. The default txt "ar" holds
            // only Latin letters, so it takes the non-Arabic branch.
            return font.ToString() == "AlMohanad"
                ? IsRtl(txt.AsMemory())
                    ? ResourcesCompat.GetFont(Platform.AppContext ?? context, Resource.Font.Arabic_Bold)
                    : ResourcesCompat.GetFont(Platform.AppContext ?? context, Resource.Font.bold)

                : IsRtl(txt.AsMemory()) ? ResourcesCompat.GetFont(Platform.AppContext ?? context, Resource.Font.Arabic_Regular) : ResourcesCompat.GetFont(Platform.AppContext ?? context, Resource.Font.bold);
        }
        catch (Exception)
        {
            // A failed resource lookup falls back to the system default typeface instead of
            // throwing.
            return Typeface.Default;
        }
    }

    public static int ScreenWidth(Activity context)
    {
        var displayMetrics = context?.Resources?.DisplayMetrics;
        // Gives the width in density-independent pixels, for example 1080 px at density 2.625
        // gives 411. Returns 0 when there is no context or no metrics.
        return displayMetrics != null ? (int)(displayMetrics.WidthPixels / displayMetrics.Density) : 0;
    }

    public static int ScreenHeight(Activity context)
    {
        var displayMetrics = context?.Resources?.DisplayMetrics;
        // Unlike ScreenWidth, this returns half of the raw pixel height, with no density scaling.
        return displayMetrics != null ? displayMetrics.HeightPixels / 2 : 0;
    }

    public static void SetLayoutManager(Activity context, FragmentActivity frag, RecyclerView mRecyclerView)
    {
        // Breakpoints use the dp width: above 1200 gives three grid columns, 800 to 1200 gives
        // two, and anything narrower, including 0 when metrics are missing, gives a single-column
        // linear list.
        if (ScreenWidth(context) > 1200)
        {
            var mLayoutManager = new GridLayoutManager(context, 3);
            mLayoutManager.SetSpanSizeLookup(new TabletSpanSize(frag));
            mRecyclerView?.SetLayoutManager(mLayoutManager);
        }
        else if (ScreenWidth(context) >= 800)
        {
            var mLayoutManager = new GridLayoutManager(context, 2);
            mLayoutManager.SetSpanSizeLookup(new TabletSpanSize(frag));
            mRecyclerView?.SetLayoutManager(mLayoutManager);
        }
        else
        {
            var mLayoutManager = new LinearLayoutManager(context);
            mRecyclerView?.SetLayoutManager(mLayoutManager);
        }
    }

    public static async Task SendEmail(Activity context, string subject, string body)
    {
        try
        {
            var message = new EmailMessage { Subject = subject, Body = body, To = { "contact@mail.example" } };
            // Because of ConfigureAwait(false), the catch blocks may run off the UI thread, so
            // their toasts are posted to the main thread.
            await Email.ComposeAsync(message).ConfigureAwait(false);
        }
        catch (FeatureNotSupportedException)
        {
            MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(context ?? Platform.AppContext, "Error: Email is not supported on this device", ToastLength.Long)?.Show(); });
        }
        catch (Exception ex)
        {
            MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(context ?? Platform.AppContext, "Error: " + ex.Message, ToastLength.Long)?.Show(); });
        }
    }

    public static void AddBannerAd(Android.Gms.Ads.AdView mAdView, MaterialCardView adsCardView = null)
    {
        var adRequest = new Android.Gms.Ads.AdRequest.Builder().Build();
        mAdView?.LoadAd(adRequest);
        // The listener is attached only when a card is supplied, so that the card can be shown
        // once an ad arrives.
        if (adsCardView != null) mAdView.AdListener = new AdListener(adsCardView);
    }
    
    public static bool IsNotConnected()
    {
        // Anything other than full internet access counts as not connected, including constrained
        // or local-only access.
        return !(Connectivity.NetworkAccess == NetworkAccess.Internet);
    }
    
    public static bool IsWifi()
    {
        return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
    }

    /// <summary>
    /// The same listener handles both buttons. It tells them apart by the which argument Android
    /// passes: positive or negative.
    /// </summary>
    public static void ShowDialog(Context c, ReadOnlyMemory<char>? title, ReadOnlyMemory<char>? message, IDialogInterfaceOnClickListener clickBtn)
    {
        try
        {
            if (c == null) return;
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(c);
            builder.SetTitle(title.ToString());
            builder.SetMessage(message.ToString());
            builder.SetIcon(Resource.Mipmap.logo);
            // Back and outside taps cannot dismiss the dialog, so the user must pick one of the
            // two buttons.
            builder.SetCancelable(false);
            builder.SetPositiveButton(c.GetString(Resource.String.logout_approve), clickBtn);
            builder.SetNegativeButton(c.GetString(Resource.String.button_cancel), clickBtn);
            builder.Show();
        }
        catch (Exception)
        {
        }
    }

    public static void ShareAppFunction(Context con, int type = 1, string articleLink = "", string title = "")
    {
        var cts = new CancellationTokenSource();
        // Runs on a thread pool thread and is not awaited, so callers return at once and never see
        // its exceptions. Errors surface only as a toast.
        Task.Run(() =>
        {
            try
            {
                // Type 0 uses the download_right_now wording, and any other value uses
                // download_the_game_from. A fixed package name is used when AppInfo has none.
                var link =
                    $"{(type == 0 ? con?.GetString(Resource.String.download_right_now) : con?.GetString(Resource.String.download_the_game_from))}" +
                    " : https://play.google.com/store/apps/details?id=" +
                    $"{Microsoft.Maui.ApplicationModel.AppInfo.PackageName ?? "com.braritor.hikoora"}";

                var sharingIntent = new Intent(Intent.ActionSend);
                sharingIntent.SetType("text/plain");
                // Shared text has three lines: title, article link, then the store link. Empty
                // defaults leave blank lines.
                sharingIntent.PutExtra(Intent.ExtraText, title + "\n" + articleLink + "\n" + link);

                con?.StartActivity(Intent.CreateChooser(sharingIntent, "Share"));
            }
            catch (Exception ex)
            {
                MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(con, ex.Message, ToastLength.Long)?.Show(); });
            }
        }, cts.Token).ConfigureAwait(false);
    }


    public static void MoreAppFunction(Context con)
    {
        var cts = new CancellationTokenSource();
        Task.Run(() =>
        {
            try
            {
                // Tries the market: scheme first. If no installed app can handle it, the catch
                // opens the same publisher search over https.
                var uri = Android.Net.Uri.Parse("market://search?q=pub:braritor");
                var goToMarket = new Intent(Intent.ActionView, uri);
                con?.StartActivity(goToMarket);
            }
            catch (ActivityNotFoundException)
            {
                var uri = Android.Net.Uri.Parse("https://play.google.com/store/search?q=pub:" + "braritor");
                var goToMarket = new Intent(Intent.ActionView, uri);
                con?.StartActivity(goToMarket);
            }
        }, cts.Token).ConfigureAwait(false);
    }

    public static ReadOnlySpan<char> ConvertViews(uint viewCount)
    {
        // Thresholds are strict, so exactly 1000 prints "1000". For example, 1,500 gives "1.5 K"
        // and 1,234,567 gives "1.2 M". InvariantCulture keeps the dot as the decimal separator.
        if (viewCount > 1000000000)
            return ZString.Format(Math.Round((viewCount / 1000000000.0), 1).ToString(CultureInfo.InvariantCulture) + " B", viewCount).Trim();
        if (viewCount > 1000000)
            return ZString.Format(Math.Round(viewCount / 1000000.0, 1).ToString(CultureInfo.InvariantCulture) + " M", viewCount).Trim();

        if (viewCount > 1000)
            return ZString.Format(Math.Round(viewCount / 1000.0, 1).ToString(CultureInfo.InvariantCulture) + " K", viewCount).Trim();

        return ZString.Format(viewCount.ToString(), viewCount).Trim();
    }
    
    public static DateTime ShowVidsDate = new(2023, 9, 16);
    public static readonly bool ShowUsers = true;
    /// <summary>
    /// Created during the class's static initialization, so Application.Context must be usable
    /// before any Function member is first touched. A literal name is used when the app_name string
    /// is missing.
    /// </summary>
    public static readonly ISharedPreferences Pref = Application.Context.GetSharedPreferences(Application.Context.GetString(Resource.String.app_name) ?? "هــاي كورة", FileCreationMode.Private);




    /// <summary>
    /// Reveals the card that holds the banner only after an ad has actually loaded.
    /// </summary>
    private class AdListener : Android.Gms.Ads.AdListener
    {
        private readonly MaterialCardView _adsCardView;

        public AdListener(MaterialCardView adsCardView)
        {
            _adsCardView = adsCardView;
        }

        public override void OnAdLoaded()
        {
            // The visibility change is posted to the main thread because it touches a view.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (_adsCardView != null) _adsCardView.Visibility = Android.Views.ViewStates.Visible;
            });


            base.OnAdLoaded();
        }
    }
}
