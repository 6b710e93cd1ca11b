// Stands in for Android.Resource and Android.Manifest of Mono.Android: platform resource ids and permission names.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
            public const int Message = 16908299;
            public const int Title = 16908310;
        }

        public sealed partial class Attribute { }
    }

    public sealed partial class Manifest
    {
        public static partial class Permission
        {
            public const string Internet = "android.permission.INTERNET";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}
