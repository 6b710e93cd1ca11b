// Stands in for the jsoup binding (Org.JsoupLib): fetches over HttpClient, parses and selects with AngleSharp.
using System.Text;
using System.Text.RegularExpressions;
using IDocument = AngleSharp.Dom.IDocument;
using IElement = AngleSharp.Dom.IElement;
using INode = AngleSharp.Dom.INode;
using IParentNode = AngleSharp.Dom.IParentNode;
using IText = AngleSharp.Dom.IText;
using AngleSharp.Html.Parser;
using Org.JsoupLib.Nodes;
using Org.JsoupLib.Select;

namespace Org.JsoupLib
{
    public partial class Jsoup : Java.Lang.Object
    {
        public static IConnection Connect(string url) => new Connection(url);
    }

    public partial interface IConnection
    {
        Document Get();
    }

    partial class Connection : Java.Lang.Object, IConnection
    {
        static readonly HttpClient Http = new(new HttpClientHandler { AutomaticDecompression = System.Net.DecompressionMethods.All })
        { Timeout = TimeSpan.FromSeconds(30) };
        readonly string _url;
        internal Connection(string url) { _url = url; }

        // Blocking, as jsoup's get(): HTTP failures and non-2xx answers are IOExceptions.
        public Document Get()
        {
            try
            {
                using var res = Http.GetAsync(_url).GetAwaiter().GetResult();
                if (!res.IsSuccessStatusCode)
                    throw new Java.IO.IOException($"HTTP error fetching URL. Status={(int)res.StatusCode}, URL={_url}");
                var html = res.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return new Document(new HtmlParser().ParseDocument(html), res.RequestMessage?.RequestUri ?? new Uri(_url));
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                // Timeouts and lookup failures all become a plain IOException here, whereas jsoup
                // throws SocketTimeoutException or UnknownHostException respectively.
                throw new Java.IO.IOException(e.Message);
            }
        }
    }
}

namespace Org.JsoupLib.Nodes
{
    public partial class Element : Java.Lang.Object
    {
        internal readonly IParentNode Node;
        internal readonly Uri BaseUri;
        internal Element(IParentNode node, Uri baseUri) { Node = node; BaseUri = baseUri; }

        // Like jsoup, the element itself is a candidate as well as its descendants.
        public Elements Select(string cssQuery)
        {
            var css = Css(cssQuery);
            var found = new List<IElement>();
            if (Node is IElement self && self.Matches(css)) found.Add(self);
            found.AddRange(Node.QuerySelectorAll(css));
            return new Elements(found.Select(e => new Element(e, BaseUri)));
        }

        public string AbsUrl(string attributeKey)
        {
            var v = (Node as IElement)?.GetAttribute(attributeKey);
            return v != null && Uri.TryCreate(BaseUri, v.Trim(), out var u) ? u.AbsoluteUri : "";
        }

        internal string Text()
        {
            var sb = new StringBuilder();
            Walk((INode)Node, sb);
            return Regex.Replace(sb.ToString(), @"\s+", " ").Trim();
        }

        static readonly HashSet<string> Blocks = new(StringComparer.OrdinalIgnoreCase)
        { "address", "article", "br", "dd", "div", "dl", "dt", "footer", "h1", "h2", "h3", "h4", "h5", "h6", "header", "hr",
          "li", "nav", "ol", "p", "section", "table", "tbody", "td", "th", "thead", "tr", "ul" };

        static void Walk(INode n, StringBuilder sb)
        {
            if (n is IText t) { sb.Append(t.Data); return; }
            var block = n is IElement e && Blocks.Contains(e.LocalName);
            if (block) sb.Append(' ');
            foreach (var c in n.ChildNodes) Walk(c, sb);
            if (block) sb.Append(' ');
        }

        // jsoup takes unquoted attribute values up to ']' (spaces included) and compares them
        // case-insensitively; CSS needs them quoted.
        static string Css(string q) => Regex.Replace(q, @"\[\s*([\w-]+)\s*([~|^$*]?=)\s*([^\]""']*?)\s*\]", "[$1$2\"$3\" i]");
    }

    public partial class Document : Element
    {
        internal Document(IDocument doc, Uri baseUri) : base(doc, baseUri) { }
    }
}

namespace Org.JsoupLib.Select
{
    public partial class Elements : Java.Lang.Object
    {
        readonly List<Element> _items;
        internal Elements(IEnumerable<Element> items) { _items = items.ToList(); }

        public int Size() => _items.Count;
        public Element First() => _items.Count > 0 ? _items[0] : null;
        public Elements Eq(int index) => new(index >= 0 && index < _items.Count ? [_items[index]] : []);
        public string Text() => string.Join(" ", _items.Select(e => e.Text()).Where(s => s.Length > 0));

        // Matches of every element, each once, in the order found.
        public Elements Select(string cssQuery)
        {
            var seen = new HashSet<INode>();
            return new(_items.SelectMany(e => e.Select(cssQuery)._items).Where(e => seen.Add((INode)e.Node)));
        }
    }
}
