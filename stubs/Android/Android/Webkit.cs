// Stands in for Android.Webkit of Mono.Android: a WebView that keeps what it was given to load and tells its
// WebViewClient of the page load, as the browser engine would.
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using StandIn;

namespace Android.Webkit
{
    [Register("android/webkit/WebView")]
    public partial class WebView : ViewGroup
    {
        WebViewClient _client = new();
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new();
        /// What is loaded: the URL, or the base URL and the HTML of LoadDataWithBaseURL.
        public string Url { get; private set; }
        public string Data { get; private set; }
        public int Scale { get; private set; }
        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();
        public void SetInitialScale(int scaleInPercent) => Scale = scaleInPercent;

        public void LoadUrl(string url)
        {
            CheckThread();
            Url = url; Data = null;
            Load(url);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            CheckThread();
            Url = baseUrl ?? "about:blank"; Data = data;
            Load(Url);
        }

        void Load(string url)
        {
            var client = _client;
            // No page is fetched or rendered: the client hears of the start and the finish
            // straight away, while a real WebView calls these as the page actually loads.
            Device.Post(() => client.OnPageStarted(this, url, null));
            Device.Post(() => client.OnPageFinished(this, url));
        }

        protected internal override string DescribeState()
        {
            if (Data == null) return Url != null ? $"[{Url}]" : null;
            var text = new AngleSharp.Html.Parser.HtmlParser().ParseDocument(Data).Body?.TextContent ?? "";
            text = System.Text.RegularExpressions.Regex.Replace(text, @"\s+", " ").Trim();
            return $"\"{(text.Length > 300 ? text[..300] + "…" : text)}\"";
        }
    }

    public partial class WebSettings : Java.Lang.Object
    {
        public bool BuiltInZoomControls { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool LoadsImagesAutomatically { get; set; }
        public int DefaultFontSize { get; set; } = 16;
        public bool SupportZoom { get; private set; }
        public LayoutAlgorithm Layout { get; private set; }
        public void SetSupportZoom(bool support) => SupportZoom = support;
        public void SetLayoutAlgorithm(LayoutAlgorithm l) => Layout = l;

        public sealed partial class LayoutAlgorithm : Java.Lang.Object
        {
            public static LayoutAlgorithm Normal { get; } = new();
        }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public partial interface IWebResourceRequest { }
}
