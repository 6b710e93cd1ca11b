using System.Text;
using System.Text.Json;
using System.Xml;

namespace Wordpress.Helpers;

/// <summary>
/// XML to JSON text: names keep their prefixes ("media:group"), attributes become "@name" members,
/// an element with only text becomes a string, and repeated siblings become an array. An Atom
/// "entry" is always an array, so a feed with one entry still reads as a list. The xml
/// declaration is left out.
/// </summary>
public static class JSon
{
    public static Task<string> XmlToJsonAsync(XmlDocument doc)
    {
        using var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream))
        {
            writer.WriteStartObject();
            if (doc?.DocumentElement != null) WriteMembers(writer, [doc.DocumentElement]);
            writer.WriteEndObject();
        }

        return Task.FromResult(Encoding.UTF8.GetString(stream.ToArray()));
    }

    private static void WriteMembers(Utf8JsonWriter writer, IEnumerable<XmlElement> elements)
    {
        foreach (var group in elements.GroupBy(e => e.Name))
        {
            writer.WritePropertyName(group.Key);
            if (group.Count() == 1 && group.Key != "entry")
            {
                WriteValue(writer, group.First());
                continue;
            }

            writer.WriteStartArray();
            foreach (var element in group) WriteValue(writer, element);
            writer.WriteEndArray();
        }
    }

    private static void WriteValue(Utf8JsonWriter writer, XmlElement element)
    {
        var children = element.ChildNodes.OfType<XmlElement>().ToList();
        if (!element.HasAttributes && children.Count == 0)
        {
            writer.WriteStringValue(element.InnerText);
            return;
        }

        writer.WriteStartObject();
        foreach (XmlAttribute attribute in element.Attributes)
            writer.WriteString("@" + attribute.Name, attribute.Value);
        var text = string.Concat(element.ChildNodes.OfType<XmlNode>()
            .Where(n => n is XmlText or XmlCDataSection).Select(n => n.Value));
        if (text.Length > 0) writer.WriteString("#text", text);
        WriteMembers(writer, children);
        writer.WriteEndObject();
    }
}
