// Stands in for the resource table a built app carries: names and ids from the app's Resource class, values
// from Resources/values/*.xml, and the paths of layouts, menus and other resource files.
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace StandIn
{
    public static partial class Res
    {
        static Assembly _app;
        static Dictionary<int, (string Kind, string Name)> _byId;
        static Dictionary<(string, string), int> _byName;
        static Dictionary<(string, string), XElement> _values;
        static int _nextDynamic = 0x7f3f0000;
        static readonly object Gate = new();

        static readonly Dictionary<string, string> KindOf = new()
        {
            ["id"] = "Id", ["layout"] = "Layout", ["string"] = "String", ["color"] = "Color", ["drawable"] = "Drawable",
            ["mipmap"] = "Mipmap", ["font"] = "Font", ["menu"] = "Menu", ["style"] = "Style", ["anim"] = "Animation",
            ["array"] = "Array", ["string-array"] = "Array", ["bool"] = "Boolean", ["dimen"] = "Dimension",
            ["integer"] = "Integer", ["attr"] = "Attribute", ["xml"] = "Xml", ["raw"] = "Raw",
        };

        /// The app's assembly: set by Device.Boot, else the loaded assembly that has a Resource class.
        public static Assembly App
        {
            get => _app ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a != typeof(Res).Assembly && !a.IsDynamic
                && a.GetName().Name is { } n && !n.StartsWith("System") && !n.StartsWith("Microsoft")
                && a.GetType(n + ".Resource") != null);
            set { _app = value; _byId = null; }
        }

        public static string Folder => Path.Combine(App != null ? Path.GetDirectoryName(App.Location) : AppContext.BaseDirectory, "Resources");

        static void Load()
        {
            if (_byId != null) return;
            lock (Gate)
            {
                if (_byId != null) return;
                var byId = new Dictionary<int, (string, string)>();
                var byName = new Dictionary<(string, string), int>();
                void Scan(Type res, string prefix)
                {
                    if (res == null) return;
                    foreach (var nested in res.GetNestedTypes())
                        foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                            if (f.FieldType == typeof(int) && f.GetValue(null) is int v)
                            {
                                byId.TryAdd(v, (nested.Name, prefix + f.Name));
                                byName.TryAdd((nested.Name, prefix + f.Name), v);
                            }
                }
                Scan(App?.GetType(App.GetName().Name + ".Resource"), "");
                Scan(typeof(Android.Resource), "android:");
                _byName = byName;
                _byId = byId;
            }
        }

        /// The name of a resource id ("title"; "android:home" for platform ids), or null.
        public static string Name(int id) { Load(); return _byId.TryGetValue(id, out var r) ? r.Name : null; }
        /// The kind of a resource id: "Id", "String", "Layout"... (the nested class of Resource), or null.
        public static string Kind(int id) { Load(); return _byId.TryGetValue(id, out var r) ? r.Kind : null; }

        /// The id of a resource by kind ("Id" or "id") and name; unknown ids (@+id/x) get a new id.
        public static int Id(string kind, string name)
        {
            Load();
            kind = KindOf.GetValueOrDefault(kind, kind);
            lock (Gate)
            {
                if (_byName.TryGetValue((kind, name), out var id)) return id;
                if (kind != "Id") return 0;
                id = _nextDynamic++;
                _byName[(kind, name)] = id;
                _byId[id] = (kind, name);
                return id;
            }
        }

        /// The id a reference names: "@string/x", "@+id/x", "@android:id/home", "?attr/x" (0 if none).
        public static int Ref(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] is not ('@' or '?')) return 0;
            var s = reference[1..].TrimStart('+');
            var android = s.StartsWith("android:");
            if (android) s = s[8..];
            var slash = s.IndexOf('/');
            return slash < 0 ? 0 : Id(s[..slash], (android ? "android:" : "") + s[(slash + 1)..]);
        }

        static XElement Value(string kind, string name)
        {
            if (_values == null)
                lock (Gate)
                    if (_values == null)
                    {
                        var values = new Dictionary<(string, string), XElement>();
                        var dir = Path.Combine(Folder, "values");
                        if (Directory.Exists(dir))
                            foreach (var file in Directory.GetFiles(dir, "*.xml").Order())
                                foreach (var e in XDocument.Load(file).Root?.Elements() ?? [])
                                    if (e.Attribute("name")?.Value is { } n)
                                    {
                                        var k = e.Name.LocalName == "item" ? e.Attribute("type")?.Value ?? "item" : e.Name.LocalName;
                                        values[(KindOf.GetValueOrDefault(k, k), n)] = e;
                                    }
                        _values = values;
                    }
            return _values.GetValueOrDefault((kind, name));
        }

        static XElement Value(int id)
        {
            Load();
            return _byId.TryGetValue(id, out var r) ? Value(r.Kind, r.Name) : null;
        }

        static Android.Content.Res.Resources.NotFoundException Missing(int id, string what) => new($"{what} resource ID #0x{id:x}" + (Name(id) is { } n ? $" ({Kind(id)}.{n})" : ""));

        /// A string resource's text; for a colour, dimension, bool or integer, its value as text (as Android coerces it).
        public static string String(int id)
        {
            // A file resource (font, drawable...) reads as its path, as on Android: res/FOLDER/NAME.EXT.
            var e = Value(id);
            if (e == null) return File(id) is { } f ? "res/" + Path.GetRelativePath(Folder, f) : throw Missing(id, "String");
            return Kind(id) == "Color" ? "#" + Color(id).ToArgb().ToString("x8") : Text(e.Value);
        }

        /// Resolves "@string/x" references; other text is returned unescaped.
        public static string Text(string value)
        {
            if (value == null) return null;
            if (value.StartsWith('@') && Ref(value) is var id && id != 0) return String(id);
            return Unescape(value);
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (c == '"') { quoted = !quoted; continue; }
                if (c == '\\' && i + 1 < s.Length)
                {
                    var n = s[++i];
                    sb.Append(n switch { 'n' => '\n', 't' => '\t', _ => n });
                    continue;
                }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (sb.Length == 0 || sb[^1] != ' ') sb.Append(' ');
                    continue;
                }
                sb.Append(c);
            }
            return quoted ? sb.ToString() : sb.ToString().Trim();
        }

        public static string[] Array(int id)
        {
            var e = Value(id) ?? throw Missing(id, "Array");
            return e.Elements("item").Select(i => Text(i.Value)).ToArray();
        }

        public static Android.Graphics.Color Color(int id)
        {
            var e = Value(id) ?? throw Missing(id, "Color");
            var v = e.Value.Trim();
            return v.StartsWith('@') ? Color(Ref(v)) : Android.Graphics.Color.ParseColor(v);
        }

        /// The file of a file resource (layout, menu, anim, drawable, font...): Resources/FOLDER/NAME.*, or null.
        public static string File(int id)
        {
            Load();
            if (!_byId.TryGetValue(id, out var r)) return null;
            var folder = KindOf.FirstOrDefault(k => k.Value == r.Kind && k.Key != "string-array").Key;
            var dir = Path.Combine(Folder, folder ?? r.Kind.ToLowerInvariant());
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, r.Name + ".*").FirstOrDefault();
        }

        public static XDocument Xml(int id, string what) =>
            File(id) is { } f ? XDocument.Load(f) : throw Missing(id, what);
    }
}
