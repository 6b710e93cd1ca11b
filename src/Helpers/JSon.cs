using System.Xml;
using Newtonsoft.Json;

namespace Wordpress.Helpers;

/// <summary>
/// XML to JSON text, handed on to Json.NET: names keep their prefixes ("media:group"), attributes
/// become "@name" members, an element with only text becomes a string, and repeated siblings
/// become an array. The xml declaration is left out.
/// </summary>
public static class JSon
{
    public static Task<string> XmlToJsonAsync(XmlDocument doc) =>
        Task.FromResult(JsonConvert.SerializeXmlNode(doc?.DocumentElement));
}
