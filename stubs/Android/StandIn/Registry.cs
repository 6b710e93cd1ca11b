// Stands in for the JNI type map and handle table: Java names from [Register] to .NET types, and object handles.
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace StandIn
{
    public static partial class Registry
    {
        static readonly ConcurrentDictionary<string, Type> ByName = new();
        static readonly HashSet<Assembly> Scanned = new();

        static Registry() => Add(typeof(Registry).Assembly);

        public static void Add(Assembly asm)
        {
            lock (Scanned) if (!Scanned.Add(asm)) return;
            Type[] types;
            try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types)
            {
                if (t.GetCustomAttribute<RegisterAttribute>(false) is { } r) ByName.TryAdd(r.Name, t);
                if (!t.IsAbstract && t.IsClass && t.Namespace != null && asm != typeof(Registry).Assembly)
                    ByName.TryAdd((t.Namespace.ToLowerInvariant() + "." + t.Name).Replace('.', '/'), t);
            }
        }

        /// The class a layout/menu tag names: "TextView", "androidx.appcompat.widget.SearchView", ...
        public static Type Find(string tag)
        {
            if (Device.App != null) Add(Device.App);
            if (tag.Contains('.')) return ByName.GetValueOrDefault(tag.Replace('.', '/'));
            foreach (var p in new[] { "android/widget/", "android/view/", "android/webkit/" })
                if (ByName.TryGetValue(p + tag, out var t)) return t;
            return null;
        }

        public static string JavaName(Type t) => t.GetCustomAttribute<RegisterAttribute>(false)?.Name;
    }

    /// Handles standing in for JNI references, so generated connector code can pass objects as nint.
    public static partial class Handles
    {
        static readonly ConcurrentDictionary<nint, object> Objects = new();
        static readonly ConditionalWeakTable<object, object> Ids = new();
        static long _next = 0x1000;

        public static nint Of(object o)
        {
            if (o == null) return 0;
            var id = (nint)(long)Ids.GetValue(o, x => { var h = (nint)Interlocked.Increment(ref _next); Objects[h] = x; return (long)h; });
            return id;
        }

        public static object Get(nint handle) => Objects.GetValueOrDefault(handle);
    }
}
