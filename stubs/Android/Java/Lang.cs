// Stands in for Java.Lang / Java.Lang.Reflect of Mono.Android: the base object of every bound class, Class and reflection.
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public Object() { }
        public Object(nint handle, JniHandleOwnership transfer) { Handle = handle; }
        public nint Handle { get; }
        public bool IsDisposed { get; private set; }
        public Class Class => new(GetType(), this);
        public static T GetObject<T>(nint jnienv, nint handle, JniHandleOwnership transfer) where T : class => GetObject<T>(handle, transfer);
        public static T GetObject<T>(nint handle, JniHandleOwnership transfer) where T : class => StandIn.Handles.Get(handle) as T;
        public static implicit operator Object(bool value) => new Boolean(value);
        public void Dispose() { if (IsDisposed) return; IsDisposed = true; Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        /// <summary>
        /// Unlike Mono.Android, which calls Java's toString() (class name and hash code for a plain
        /// object), this gives the .NET type name.
        /// </summary>
        public override string ToString() => base.ToString();
    }

    public partial class Boolean : Object
    {
        public Boolean(bool value) { Value = value; }
        public bool Value { get; }
        public static Class Type => new(typeof(bool), null);
        public override string ToString() => Value ? "true" : "false";
    }

    public partial class String : Object
    {
        readonly string _s;
        public String(string s) { _s = s; }
        public override string ToString() => _s;
    }

    // A Java class: here the .NET type of the bound object; members are found by reflection.
    public partial class Class : Object
    {
        internal readonly System.Type Type;
        internal Class(System.Type type, Object owner) { Type = type; }
        public string Name => StandIn.Registry.JavaName(Type)?.Replace('/', '.') ?? Type.FullName;
        /// <summary>
        /// Unlike Java's getDeclaredField and getDeclaredMethod, which only search the class
        /// itself, these lookups also walk the base types, so inherited members are found too.
        /// </summary>
        public Reflect.Field GetDeclaredField(string name) => new(FindField(name) ?? throw new NoSuchFieldException(name));
        /// <summary>
        /// The parameterTypes argument is ignored: the first method matching the name wins, whereas
        /// Java matches the parameter types exactly.
        /// </summary>
        public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes) =>
            new(FindMethod(name) ?? throw new NoSuchMethodException(name));
        FieldInfo FindField(string name)
        {
            for (var t = Type; t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is { } f) return f;
            return null;
        }
        MethodInfo FindMethod(string name)
        {
            var net = char.ToUpperInvariant(name[0]) + name[1..];
            for (var t = Type; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name || m.Name == net || m.GetCustomAttribute<RegisterAttribute>()?.Name == name) return m;
            return null;
        }
    }

    public partial class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }
    public partial class Exception : Throwable { public Exception() { } public Exception(string message) : base(message) { } }
    public partial class RuntimeException : Exception { public RuntimeException() { } public RuntimeException(string message) : base(message) { } }
    public partial class IndexOutOfBoundsException : RuntimeException { public IndexOutOfBoundsException() { } public IndexOutOfBoundsException(string message) : base(message) { } }
    public partial class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
    public partial class IllegalStateException : RuntimeException { public IllegalStateException(string message) : base(message) { } }
    public partial class ClassCastException : RuntimeException { public ClassCastException(string message) : base(message) { } }
    public partial class ReflectiveOperationException : Exception { public ReflectiveOperationException(string message) : base(message) { } }
    public partial class NoSuchFieldException : ReflectiveOperationException { public NoSuchFieldException(string message) : base(message) { } }
    public partial class NoSuchMethodException : ReflectiveOperationException { public NoSuchMethodException(string message) : base(message) { } }
}

namespace Java.Lang.Reflect
{
    public partial class Field : Object
    {
        readonly FieldInfo _f;
        internal Field(FieldInfo f) { _f = f; }
        public bool Accessible { get; set; }
        /// <summary>
        /// Accessible is never checked, so private fields are read without it, unlike Java, which
        /// throws IllegalAccessException. A primitive field such as an int gives null here, whereas
        /// Java boxes it (an Integer, for example).
        /// </summary>
        public Object Get(Object obj) => _f.GetValue(obj) as Object;
    }

    public partial class Method : Object
    {
        readonly MethodInfo _m;
        internal Method(MethodInfo m) { _m = m; }
        public bool Accessible { get; set; }
        public Object Invoke(Object obj, params Object[] args)
        {
            var ps = _m.GetParameters();
            var a = new object[ps.Length];
            // Missing arguments are passed as null and extra ones are dropped, whereas Java throws
            // IllegalArgumentException when the argument count is wrong.
            for (var i = 0; i < ps.Length && i < args.Length; i++)
                a[i] = args[i] is Boolean b && ps[i].ParameterType == typeof(bool) ? (object)b.Value : args[i];
            return _m.Invoke(obj, a) as Object;
        }
    }
}

namespace Java.IO
{
    public partial class IOException : Java.Lang.Throwable { public IOException() { } public IOException(string message) : base(message) { } }
    public partial class EOFException : IOException { public EOFException() { } public EOFException(string message) : base(message) { } }
}

namespace Java.Net
{
    public partial class UnknownHostException : Java.IO.IOException { public UnknownHostException() { } public UnknownHostException(string message) : base(message) { } }
}

namespace Java.Util
{
    public partial class Locale : Java.Lang.Object
    {
        public Locale(string language) { Language = language; }
        public string Language { get; }
        public static Locale English { get; } = new("en");
        public override string ToString() => Language;
    }
}

namespace Java.Interop
{
    // Java.Interop is imported by the app but nothing of it is used; this keeps the namespace.
    public static partial class JavaInteropNamespace { }
}

namespace Javax.Net.Ssl
{
    public partial class SSLException : Java.IO.IOException { public SSLException() { } public SSLException(string message) : base(message) { } }
    public partial class SSLHandshakeException : SSLException { public SSLHandshakeException() { } public SSLHandshakeException(string message) : base(message) { } }
}
