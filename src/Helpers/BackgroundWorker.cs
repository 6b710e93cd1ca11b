using Android.Content;
using AndroidX.Core.App;
using AndroidX.Work;
using Wordpress.Activities;

namespace Wordpress.Helpers;

/// <summary>
/// The hourly work MainActivity schedules: caches page 1 of the posts for offline reading and,
/// when the newest post on the site is not the newest one the feed showed ("ArticleID"), posts a
/// new-article notification as the notification settings say.
/// </summary>
public class BackgroundWorker : Worker
{
    private const int NotificationId = 1;

    public BackgroundWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
    {
    }

    public override Result DoWork()
    {
        try
        {
            GetJson.OffLinePostsAsync(ApplicationContext, null).GetAwaiter().GetResult();
            if (!Function.Pref.GetBoolean("INotifications", true))
                return Result.InvokeSuccess();

            var newId = GetJson.CheckNewPostAsync(ApplicationContext).GetAwaiter().GetResult();
            var seenId = Function.Pref.GetString("ArticleID", "0");
            // ArticleID stays as the feed left it (its reload button compares it too); "NotifiedID"
            // keeps one article from being announced every hour.
            if (newId is null or "0" || seenId == "0" || newId == seenId ||
                newId == Function.Pref.GetString("NotifiedID", "0"))
                return Result.InvokeSuccess();

            Notify(ApplicationContext);
            Function.Pref.Edit()?.PutString("NotifiedID", newId)?.Apply();
            return Result.InvokeSuccess();
        }
        catch (Exception)
        {
            return Result.InvokeFailure();
        }
    }

    private static void Notify(Context context)
    {
        var sound = Function.Pref.GetBoolean("INotifSound", true);
        var vibrate = Function.Pref.GetBoolean("INotifVibrate", true);
        // A channel keeps the sound and vibration it was made with, so each choice of the two
        // settings has its own channel; one without sound has low importance, which makes none.
        var channelId = $"posts{(sound ? "_sound" : "")}{(vibrate ? "_vibrate" : "")}";
        var manager = NotificationManagerCompat.From(context);
        manager.CreateNotificationChannel(new NotificationChannelCompat.Builder(channelId,
                sound ? NotificationManagerCompat.ImportanceDefault : NotificationManagerCompat.ImportanceLow)
            .SetName(context.GetString(Resource.String.app_name))
            .SetVibrationEnabled(vibrate)
            .Build());
        manager.Notify(NotificationId, new NotificationCompat.Builder(context, channelId)
            .SetSmallIcon(Resource.Mipmap.logo)
            .SetContentTitle(context.GetString(Resource.String.app_name))
            .SetContentText(context.GetString(Resource.String.new_article))
            .SetContentIntent(PendingIntent.GetActivity(context, 0, new Intent(context, typeof(SplashScreen)),
                PendingIntentFlags.Immutable))
            .SetAutoCancel(true)
            .Build());
    }
}
