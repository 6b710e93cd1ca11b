// Stands in for Android.Runtime of Mono.Android: the binding attributes and JNI helpers the generated code names.
namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed partial class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed partial class GeneratedEnumAttribute : Attribute { }

    public static partial class JNINativeWrapper
    {
        // On a phone this wraps the delegate so managed exceptions cross JNI; here the call is direct.
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static partial class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
