// Stands in for Android's SharedPreferences store: one XML file per name in DATA/shared_prefs, as on a phone.
using System.Globalization;
using System.Xml.Linq;
using Android.Content;

namespace StandIn
{
    /// <summary>
    /// Loads each preferences file once per path into a shared cache of typed values and serves
    /// typed gets from that map; an editor collects changes that Apply merges into the map before
    /// the whole file is rewritten.
    /// </summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> Open_ = new();
        readonly string _file;
        readonly Dictionary<string, object> _map = new();

        public static SharedPreferences Open(string name)
        {
            var file = Path.Combine(Device.DataDir, "shared_prefs", name + ".xml");
            lock (Open_)
            {
                if (!Open_.TryGetValue(file, out var p)) Open_[file] = p = new SharedPreferences(file);
                return p;
            }
        }

        SharedPreferences(string file)
        {
            _file = file;
            if (!File.Exists(file)) return;
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                var name = e.Attribute("name")?.Value;
                var v = e.Attribute("value")?.Value;
                if (name == null) continue;
                _map[name] = e.Name.LocalName switch
                {
                    "boolean" => bool.Parse(v), "int" => int.Parse(v, CultureInfo.InvariantCulture),
                    "long" => long.Parse(v, CultureInfo.InvariantCulture), "float" => float.Parse(v, CultureInfo.InvariantCulture),
                    _ => e.Value,
                };
            }
        }

        // As on a phone, a value stored under another type is not read as this one: the get throws.
        T Get<T>(string key, T def)
        {
            lock (_map)
                return !_map.TryGetValue(key, out var v) ? def
                    : v is T t ? t : throw new Java.Lang.ClassCastException($"{v.GetType().Name} cannot be cast to {typeof(T).Name}");
        }
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Save()
        {
            XElement root;
            lock (_map)
                root = new XElement("map", _map.Select(kv => kv.Value switch
                {
                    bool b => new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", b ? "true" : "false")),
                    int i => new XElement("int", new XAttribute("name", kv.Key), new XAttribute("value", i)),
                    long l => new XElement("long", new XAttribute("name", kv.Key), new XAttribute("value", l)),
                    float f => new XElement("float", new XAttribute("name", kv.Key), new XAttribute("value", f.ToString(CultureInfo.InvariantCulture))),
                    _ => new XElement("string", new XAttribute("name", kv.Key), kv.Value?.ToString()),
                }));
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            lock (Open_) new XDocument(root).Save(_file);
        }

        sealed class Editor(SharedPreferences prefs) : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly Dictionary<string, object> _changes = new();
            ISharedPreferencesEditor Put(string key, object value) { lock (_changes) _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public void Apply()
            {
                lock (prefs._map)
                    lock (_changes)
                        foreach (var kv in _changes)
                            if (kv.Value == null) prefs._map.Remove(kv.Key); else prefs._map[kv.Key] = kv.Value;
                // Apply here writes the file synchronously on the calling thread, unlike Android,
                // whose apply writes to disk in the background.
                prefs.Save();
            }
        }
    }
}
