// Stands in for Android.App.PendingIntent of Mono.Android (what NotificationCompat's content intent takes): an intent
// kept to be sent later on the app's behalf.
using Android.Content;

namespace Android.App
{
    [Flags] public enum PendingIntentFlags { Immutable = 0x04000000 }

    public sealed partial class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        internal Intent Intent { get; }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(intent);
    }
}
