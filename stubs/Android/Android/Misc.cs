// Stands in for Android.Net, Android.Util and Android.Icu.Text of Mono.Android: Uri, display metrics, the runtime
// exception, number formatting.
using StandIn;

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object
    {
        readonly string _text;
        readonly System.Uri _uri;
        Uri(string text) { _text = text; System.Uri.TryCreate(text, UriKind.Absolute, out _uri); }
        public static Uri Parse(string uriString) => new(uriString);
        public string Scheme => _uri?.Scheme ?? (_text.IndexOf(':') is var i and > 0 ? _text[..i] : null);
        public string Host => _uri?.Host is { Length: > 0 } h ? h : null;
        /// As Android's: "" when nothing follows the authority ("https://host"), where System.Uri says "/".
        public string Path => _uri != null ? (_uri.IsFile || _uri.AbsolutePath.Length > 0 ? (NoPath ? "" : System.Uri.UnescapeDataString(_uri.AbsolutePath)) : null) : _text;
        bool NoPath => !_uri.IsFile && _text.IndexOf("//", StringComparison.Ordinal) is var a and >= 0 && _text.IndexOf('/', a + 2) < 0;
        public override string ToString() => _text;
    }
}

namespace Android.Util
{
    public static partial class Log
    {
        public static int Debug(string tag, string msg) { System.Diagnostics.Debug.WriteLine($"{tag}: {msg}"); return 0; }
    }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
        public float Density { get; set; } = 2.625f;
    }

    public partial class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}

namespace Android.Icu.Text
{
    public abstract partial class NumberFormat : Java.Lang.Object
    {
        public abstract string Format(long number);
    }

    public partial class DecimalFormat : NumberFormat
    {
        readonly string _pattern;
        public DecimalFormat(string pattern) { _pattern = pattern; }
        public override string Format(long number) => number.ToString(_pattern, System.Globalization.CultureInfo.InvariantCulture);
    }
}
