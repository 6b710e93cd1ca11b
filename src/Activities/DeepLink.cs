using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Content;
using AndroidX.AppCompat.App;
using Microsoft.Maui.ApplicationModel;
using System;

namespace Wordpress.Activities
{
    /// <summary>
    /// Exported with auto-verified filters so http and https links to the site open here instead of
    /// a browser.
    /// </summary>
    [Android.App.Activity(Label = "DeepLink", Theme = "@style/Theme.MyTheme.NoActionBar", Exported = true)]
    [Android.App.IntentFilter(new[] { Intent.ActionView },
        AutoVerify = true,
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https",
        DataHost = "news.example")]

    [Android.App.IntentFilter(new[] { Intent.ActionView },
        AutoVerify = true,
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "http",
        DataHost = "news.example")]

    public class DeepLink : AppCompatActivity
    {
        // Static so the nested WebViewClient can reach the loader; it holds the latest instance's
        // view.
        private static ProgressBar _progressBar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                if (Window != null)
                    Window.DecorView.LayoutDirection = LayoutDirection.Rtl;
            }
            catch (Exception)
            {
                // ignored
            }

            SetContentView(Resource.Layout.DeepLink);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.loader);

            var action = Intent?.Action;
            var path = Intent?.Data?.Path;

            // Links with no path, or launches that are not VIEW, go to the main screen; ClearTop
            // reuses an existing main screen.
            if (path == "" || path == null || !Intent.ActionView.Equals(action))
            {
                try
                {
                    var intent = new Intent(this, typeof(MainActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                    // This blank page finishes, so it is not left under the main screen. Returning
                    // skips the WebView load; if starting the main screen throws, the next check
                    // still runs.
                    Finish();
                    return;
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            if (Intent.ActionView.Equals(action) && path != null)
            {
                var webView = FindViewById<WebView>(Resource.Id.webView);

                var webViewSettings = webView?.Settings;
                if (webViewSettings != null) 
                    webViewSettings.JavaScriptEnabled = true;

                webView?.SetWebViewClient(new DeepLinkClient());
                // Joins the configured site URL with the link path, which begins with "/", and the
                // link's query and fragment (a post-id link "/?p=12" keeps its "?p=12").
                var link = new Uri($"{Intent.Data}");
                webView?.LoadUrl(GetString(Resource.String.website_url) + path + link.Query + link.Fragment);
            }
        }

        // Back always goes to the main screen rather than through the WebView's history, and this
        // page finishes, so it is not left under the main screen.
        public override void OnBackPressed()
        {
            try
            {
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private class DeepLinkClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                // False lets the WebView follow every link itself, so later navigation stays in
                // the app.
                return false;
            }

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                // Loader visibility is posted to the main thread, where view changes must happen.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (_progressBar != null) _progressBar.Visibility = ViewStates.Visible;
                });
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (_progressBar != null) _progressBar.Visibility = ViewStates.Gone;

                });
                base.OnPageFinished(view, url);
            }
        }
    }
}
