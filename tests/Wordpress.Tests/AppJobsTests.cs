/*
 * Drives the app through the device fixture's text shell, with one xUnit fact per user job. Each
 * fact sends commands such as nav, tap, menu, type, pull, offline and work, then checks the text
 * that screen, menu or log returns. Run, OnMain and Home all go through the injected fixture, so
 * the facts share its shell and the app's preferences. The "device" collection keeps xUnit from
 * running them in parallel. Facts that change preferences, connectivity, theme or site undo the
 * change in finally blocks so the next fact starts from the same state. Launch instead starts a
 * separate host process on its own data folder to test a fresh start.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Android.App;
using Android.Webkit;
using AndroidX.AppCompat.App;
using Microsoft.Maui.ApplicationModel;
using StandIn;
using Wordpress.Activities;
using Wordpress.Helpers;
using Xunit;

namespace Wordpress.Tests;

/// Jobs 21-34: live scores, mail and problem reports, settings, night mode, site switch, the drawer's outside
/// actions, about, deep links and the background work, each run in the device as a user would.
[Collection("device")]
public class AppJobsTests(DeviceFixture fixture)
{
    /// <summary>
    /// These are the outcome labels exactly as the scores screen prints them in its #OutCome
    /// fields; the checks compare screen text with them directly.
    /// </summary>
    const string Live = "جارية", Finished = "انتهت", Upcoming = "لم تبدأ", Postponed = "تأجلت";

    /// <summary>
    /// Sends one command line to the shell and returns its text reply; every check below reads
    /// these replies.
    /// </summary>
    string Run(string command) => fixture.Shell.Run(command);

    /// <summary>
    /// Runs f through the shell's Invoke and returns its value; the facts use it where they read or
    /// change dialogs, views or preferences directly rather than through a command.
    /// </summary>
    T OnMain<T>(Func<T> f) => fixture.Shell.Invoke(f);

    /// <summary>
    /// Each fact calls this first, so it starts from the fixture's home state rather than wherever
    /// the previous fact stopped.
    /// </summary>
    void Home() => fixture.Home();

    /// <summary>
    /// Collects the quoted text of every #OutCome field in screen order; for example, fields "a"
    /// and "b" give ["a", "b"], and an empty pair of quotes gives an empty entry.
    /// </summary>
    static string[] Outcomes(string screen) => Regex.Matches(screen, "#OutCome \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// Counts checked menu items, which the menu dump marks [x]; the facts expect exactly 1,
    /// showing that the day filters act as a single choice.
    /// </summary>
    static int Checks(string menu) => Regex.Matches(menu, @"\[x\]").Count;

    /// The phone in the host's own process, launched on the data folder, given the commands; its output.
    static string Launch(string data, string commands)
    {
        // The host assembly runs under dotnet with its own --data folder, so this run never
        // touches the fixture app's storage; both standard streams are redirected.
        using var host = Process.Start(new ProcessStartInfo("dotnet", [typeof(Host.Shell).Assembly.Location, "--data", data])
            { RedirectStandardInput = true, RedirectStandardOutput = true });
        // The whole script is written at once and input is closed, which marks its end; output is
        // read to the end before WaitForExit.
        host.StandardInput.Write(commands);
        host.StandardInput.Close();
        var output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        return output;
    }

    [Fact]
    public void LiveScoresForEachDay()
    {
        Home();
        // First use: no day chosen yet, so today's matches show.
        Function.Pref.Edit().PutString(AppInfo.Name + "MatchDay", null).Apply();
        // Opens the scores screen.
        Run("nav nav_scory");
        try
        {
            // With no day chosen, the list mixes all four outcomes; Distinct and Order compare the
            // set of outcomes, not their counts or order.
            Assert.Equal(new[] { Finished, Live, Upcoming, Postponed }.Order(), Outcomes(Run("screen")).Distinct().Order());
            // The now filter must leave at least one match, and only live ones.
            Run("menu action_now");
            var now = Outcomes(Run("screen"));
            Assert.NotEmpty(now);
            Assert.All(now, o => Assert.Equal(Live, o));
            // The menu dump marks the chosen filter [x]; Checks confirms that no other filter
            // stays checked.
            var menu = Run("menu");
            Assert.Contains("action_now \"مباشر\" [x]", menu);
            Assert.Equal(1, Checks(menu));
            // Yesterday's matches can only be finished or postponed, and at least one must be
            // finished; tomorrow below mirrors this with upcoming.
            Run("menu action_yesterday");
            Assert.Contains(Finished, Outcomes(Run("screen")));
            Assert.All(Outcomes(Run("screen")), o => Assert.Contains(o, new[] { Finished, Postponed }));
            Run("menu action_tomorrow");
            Assert.Contains(Upcoming, Outcomes(Run("screen")));
            Assert.All(Outcomes(Run("screen")), o => Assert.Contains(o, new[] { Upcoming, Postponed }));
            menu = Run("menu");
            Assert.Contains("action_tomorrow \"غدا\" [x]", menu);
            Assert.Equal(1, Checks(menu));

            Run("menu action_picker");
            // Three days back is not one of the fixed day buttons, so it has to go through the
            // date picker.
            var day = DateTime.Today.AddDays(-3);
            // The picker is the topmost window; Android's DatePicker.UpdateDate takes a zero-based
            // month, so a fifth-month day is passed as 4.
            OnMain(() => { ((DatePickerDialog)Device.Windows[^1]).DatePicker.UpdateDate(day.Year, day.Month - 1, day.Day); return 0; });
            Run("dialog positive");
            // Confirming the picker toasts the chosen day in yyyy-MM-dd form.
            Assert.Contains($"toast: {day:yyyy-MM-dd}", Run("log"));
            var picked = Outcomes(Run("screen"));
            Assert.Contains(Finished, picked);
            Assert.All(picked, o => Assert.Contains(o, new[] { Finished, Postponed }));

            // Shown again from the back stack, the screen reloads once when the connection comes back.
            var rows = Outcomes(Run("screen")).Length;
            // Exactly one snackbar must appear, and the row count must stay the same, so the
            // reload does not add a second copy of the rows.
            Assert.Single(Regex.Matches(fixture.BackAndReconnect(), "snackbar: "));
            Assert.Equal(rows, Outcomes(Run("screen")).Length);
        }
        finally
        {
            // Puts the connection and the today filter back even when a check failed, so the next
            // fact starts online and on today.
            Run("online");
            Run("menu action_today");
        }
    }

    [Fact]
    public void MatchDetails()
    {
        Home();
        Run("nav nav_scory");
        try
        {
            Run("menu action_yesterday");
            var card = Run("screen");
            // Returns the quoted text of the first field with the given id, or an empty string
            // when there is none.
            string First(string screen, string id) => Regex.Match(screen, $"#{id} \"([^\"]*)\"").Groups[1].Value;
            // The shell answers ok to a tap that found its view; anything else fails here, before
            // the sheet is read.
            Assert.Equal("ok", Run("tap MatchDetails 1"));
            var sheet = Run("screen");
            // Cutting the dump at the bottom sheet keeps the card fields behind it from satisfying
            // the sheet's checks.
            sheet = sheet[sheet.IndexOf("[BottomSheetDialog]", StringComparison.Ordinal)..];
            // The sheet must repeat the card's teams and time under its own ids.
            Assert.Equal(First(card, "TeamOne"), First(sheet, "japan_name_txt"));
            Assert.Equal(First(card, "TeamTwo"), First(sheet, "korea_name_txt"));
            Assert.Equal(First(card, "MatchTime"), First(sheet, "txt_resultsTwo"));
            // The chart prints two bars, each as a name followed by a percent and a value out of
            // 100.
            Assert.Matches(@"BarChart #barChartTwo \[.+ : \d+% \d+/100\] \[.+ : \d+% \d+/100\]", sheet);
            Assert.Matches(@"#txt_AttacksOne ""\d+""", sheet);
            Assert.Matches(@"#txt_Shots_on_goalTwo ""\d+""", sheet);
            Assert.Contains("#txtPlayerName", sheet);
            Assert.Contains("#txt_timeCard \"الدقيقة :", sheet);
            // The connection comes back: the sheet loads again, its chart still two bars.
            Run("offline");
            Run("online");
            // The count covers the whole screen, so after the reload these two bars must be the
            // only ones shown.
            Assert.Equal(2, Regex.Matches(Run("screen"), @"\d+/100\]").Count);
        }
        finally
        {
            // Closes the sheet before the filter goes back to today.
            Run("back");
            Run("menu action_today");
        }
    }

    [Fact]
    public void FeedbackMail()
    {
        Home();
        Run("nav nav_email");
        // With only a subject typed, sending must flag the empty body as required and start no
        // mail intent.
        Run("type subject سؤال");
        Run("tap fab_buton_send");
        Assert.Contains("EditText #body \"\" hint=\"نص الرسالة\" error=\"هذا الحقل مطلوب\"", Run("screen"));
        Assert.DoesNotContain("SENDTO", Run("log"));

        Run("type body نص الرسالة التجريبية");
        Run("tap fab_buton_send");
        var log = Run("log");
        // The mail body starts with the subject on its own line; the log writes the line break as
        // \n.
        Assert.Contains("action=android.intent.action.SENDTO data=mailto: to=contact@mail.example subject=سؤال body=سؤال\\nنص الرسالة التجريبية", log);
        Assert.Contains("App Name :(com.braritor.hikoora)", log);
        var screen = Run("screen");
        // After a send, both fields are cleared and show their hints again.
        Assert.Contains("EditText #subject \"\" hint=\"الموضوع\"", screen);
        Assert.Contains("EditText #body \"\" hint=\"نص الرسالة\"", screen);
        Assert.Contains("FloatingActionButton #fab_buton_send", screen);
    }

    [Fact]
    public void FeedbackMailOffline()
    {
        Home();
        Run("nav nav_email");
        Run("type subject سؤال");
        Run("type body نص");
        // Offline, sending shows a snackbar, starts no intent and keeps the typed subject.
        Run("offline");
        try
        {
            Run("tap fab_buton_send");
            var log = Run("log");
            Assert.Contains("snackbar: ", log);
            Assert.DoesNotContain("SENDTO", log);
            Assert.Contains("EditText #subject \"سؤال\"", Run("screen"));
        }
        finally
        {
            // Restores the connection even if a check failed.
            Run("online");
        }
    }

    [Fact]
    public void ReportAProblemFromTheErrorPanel()
    {
        Home();
        // Saves the current number, 10 when unset, so it can be put back as an int.
        var limit = OnMain(() => Function.Pref.GetInt("PostLimits", 10));
        // A posts-per-page value kept as text (not as a number) fails the feed's reload with an unexpected error.
        Function.Pref.Edit().PutString("PostLimits", "10").Apply();
        try
        {
            // Pulling to refresh makes the feed reload and run into the wrongly typed value.
            Run("pull cardListView");
            var s = Run("screen");
            // The expected texts come from the app's string resources, read on the top activity,
            // so the check follows the resources.
            Assert.Contains($"#errorMessage \"{OnMain(() => Device.TopActivity.GetString(Resource.String.Error_RetryConnection))}\"", s);
            var report = OnMain(() => Device.TopActivity.GetString(Resource.String.Lbl_ReportProblem));
            Assert.Contains($"#errorMessageBody \"{report}\"", s);
            // Reads and drops the log so far; as the notification fact also shows, each log read
            // returns only newer entries.
            Run("log");
            Run("tap errorMessageBody");
            var log = Run("log");
            // The report's body is the exception message, here the failed cast.
            Assert.Contains("action=android.intent.action.SENDTO data=mailto: to=contact@mail.example subject=com.braritor.hikoora + App Error body=String cannot be cast to Int32", log);
            Assert.Contains("--Model :", log);
            // The error panel is gone once the report starts.
            Assert.DoesNotContain("#errorMessageBody", Run("screen"));
        }
        finally
        {
            // Puts the number back as an int even when a check fails, so later feed loads work.
            Function.Pref.Edit().PutInt("PostLimits", limit).Apply();
        }
        // With the value restored, the retry button loads the feed and titles appear again.
        Run("tap txt_Button");
        Assert.Contains("#itemTitle", Run("screen"));
    }

    [Fact]
    public void Settings()
    {
        Home();
        Run("nav nav_setting");
        // The sound switch is left out of this group because turning notifications off disables
        // it, as checked below.
        var toggles = new[] { "toggleButton_notification", "toggleButton_bigCards", "toggleButton_wifiOnly", "toggleButton_swipeRight" };
        // This snapshot of the settings screen is what the finally block restores toward and what
        // the last assertion compares against.
        var before = Run("screen");
        try
        {
            // Sound turned off stays a choice: back on the screen it can be turned on again.
            Run("tap toggleButton_enable_notif_sound");
            Run("nav nav_home");
            Run("nav nav_setting");
            Run("tap toggleButton_enable_notif_sound");
            Assert.Contains("#toggleButton_enable_notif_sound [x]", Run("screen"));
            foreach (var t in toggles) Run("tap " + t);
            // Two plus taps and one minus leave the limit one step above where it began; the check
            // below expects 20.
            Run("tap settings_plusBtn");
            Run("tap settings_plusBtn");
            Run("tap settings_minusBtn");
            var screen = Run("screen");
            Assert.Contains("#editText_postLimit \"20\"", screen);
            Assert.Contains("#toggleButton_notification [ ]", screen);
            // With notifications off, the sound switch keeps its on state but is disabled.
            Assert.Contains("#toggleButton_enable_notif_sound [x] \"ON\" (disabled)", screen);

            Run("nav nav_home");
            Run("pull cardListView");
            // With the new limit, a refreshed feed shows 20 posts, each with a 768x512 thumbnail.
            Assert.Equal(20, Regex.Matches(Run("screen"), @"#thumbnail \[https://content-host\.example/\S*post-\d+-768x512\.jpg\]").Count);

            Run("nav nav_setting");
            screen = Run("screen");
            Assert.Contains("#editText_postLimit \"20\"", screen);
            // toggles[1..] skips notifications, which the loop above turned off.
            foreach (var t in toggles[1..]) Assert.Contains($"#{t} [x]", screen);
        }
        finally
        {
            Run("nav nav_setting");
            var screen = Run("screen");
            // Taps only the switches whose state differs from the snapshot, leaving any that are
            // already back in place.
            foreach (var t in toggles.Where(t => screen.Contains($"#{t} [x]") != before.Contains($"#{t} [x]"))) Run("tap " + t);
            int Limit(string s) => int.Parse(Regex.Match(s, "#editText_postLimit \"(\\d+)\"").Groups[1].Value);
            // Lowers the limit one step at a time toward the snapshot value; the cap of 9 taps
            // stops the loop if the value never drops.
            for (var i = 0; i < 9 && Limit(Run("screen")) > Limit(before); i++) Run("tap settings_minusBtn");
        }
        // The whole screen must equal the snapshot, so the restore covered every change.
        Assert.Equal(before, Run("screen"));
    }

    [Fact]
    public void NightMode()
    {
        Home();
        Run("nav nav_setting");
        Run("tap toggleButton_themeMode");
        try
        {
            // After the switch, the app shows the news screen, checked by its toolbar title.
            Assert.Contains("Toolbar #toolbar \"الأخبار\"", Run("screen"));
            Assert.Equal(AppCompatDelegate.ModeNightYes, AppCompatDelegate.DefaultNightMode);
            Run("tap vClickHolder 1");
            // In night mode, the article WebView's content must set white body text.
            Assert.Contains("body{color:#FFFFFF;", OnMain(() => Device.TopActivity.FindViewById<WebView>(Resource.Id.wc).Data));
        }
        finally
        {
            // Switches back from a fresh home state; the global mode must then be day again.
            Home();
            Run("nav nav_setting");
            Run("tap toggleButton_themeMode");
        }
        Assert.Equal(AppCompatDelegate.ModeNightNo, AppCompatDelegate.DefaultNightMode);
    }

    [Fact]
    public void SwitchSite()
    {
        Home();
        Assert.Contains("https://content-host.example/", Run("screen"));
        // The toolbar tap opens the drawer, where rad_sa picks the other site.
        Run("tap toolbar");
        Run("tap rad_sa");
        try
        {
            var screen = Run("screen");
            Assert.Contains("#thumbnail [https://sa-content-host.example/", screen);
            Assert.DoesNotContain("#thumbnail [https://content-host.example/", screen);
            Run("tap toolbar");
            Assert.Contains("RadioButton #rad_sa [x]", Run("screen"));
        }
        finally
        {
            // The drawer may still be open if a check failed right after the toolbar tap.
            if (!Run("screen").Contains("NavigationView")) Run("tap toolbar");
            Run("tap rad_world");
        }
        Assert.Contains("#thumbnail [https://content-host.example/", Run("screen"));
    }

    [Fact]
    public void ShareTheApp()
    {
        Home();
        Run("nav nav_share");
        // The share text begins with two line breaks, written \n in the log.
        Assert.Contains("intent (chooser \"Share\"): action=android.intent.action.SEND type=text/plain android.intent.extra.TEXT=\\n\\nحمل تطبيق هاي كورة من : https://play.google.com/store/apps/details?id=com.braritor.hikoora", Run("log"));
    }

    [Fact]
    public void MoreApps()
    {
        Home();
        Run("nav nav_link_other_app");
        Assert.Contains("intent: action=android.intent.action.VIEW data=market://search?q=pub:braritor", Run("log"));
    }

    [Fact]
    public void RateTheApp()
    {
        Home();
        Run("nav nav_rate_us");
        Assert.Contains("review: in-app review requested", Run("log"));
    }

    [Fact]
    public void CheckForAnUpdate()
    {
        Home();
        Run("nav nav_update");
        // With no newer version available, the app says so in a toast.
        Assert.Contains("toast: لا يوجد تحديث متاح", Run("log"));
    }

    [Fact]
    public void About()
    {
        Home();
        Run("nav nav_about");
        var screen = Run("screen");
        Assert.Contains("Toolbar #toolbar \"من نحن\"", screen);
        Assert.Contains("#txt_appName \"هــاي كورة\"", screen);
        Assert.Contains("#txt_version \"1.0\"", screen);
    }

    [Fact]
    public void DeepLink()
    {
        Home();
        // A link with a path opens in the DeepLink screen's WebView; back returns to the main
        // screen.
        Run("open https://news.example/sport/match-report/");
        var screen = Run("screen");
        Assert.StartsWith("[DeepLink]", screen);
        Assert.Contains("WebView #webView [https://news.example/sport/match-report/]", screen);
        Run("back");
        Assert.StartsWith("[MainActivity]", Run("screen"));

        // A link to the site itself, without a path, opens the news screen.
        Run("open https://news.example");
        Assert.StartsWith("[MainActivity]", Run("screen"));

        // A post-id link keeps its query.
        Run("open https://news.example/?p=9");
        Assert.Contains("WebView #webView [https://news.example/?p=9]", Run("screen"));
        Run("back");

        // On a fresh phone back leaves the first news screen; then a link, and a link to the site itself, open over
        // no other screen of the app, and back from the news screen they lead to leaves the app.
        var output = Launch(Path.Combine(Path.GetTempPath(), "wp-tests-" + Guid.NewGuid().ToString("N")),
            "back\nscreen\nopen https://news.example/sport/match-report/\nback\nback\nscreen\nopen https://news.example\nback\nscreen\nquit\n");
        // The three screen commands come after the first back, after the two backs from the path
        // link, and after back from the site link; each must find nothing on screen, with either
        // line ending allowed.
        Assert.Equal(3, Regex.Matches(output, @"> screen\r?\n\(nothing on screen\)").Count);
    }

    [Fact]
    public void NewPostNotification()
    {
        Home();
        // The newest article id must already be stored by the home load that just ran.
        var newest = Function.Pref.GetString("ArticleID", "0");
        Assert.NotEqual("0", newest);
        // Makes the stored ids say that article 1 was the last seen and none was notified, so the
        // work finds a newer post.
        void SeenOlder() => Function.Pref.Edit().PutString("ArticleID", "1").PutString("NotifiedID", "0").Apply();
        try
        {
            SeenOlder();
            Run("work");
            var log = Run("log");
            Assert.Contains("notification #1: هــاي كورة: مقال جديد", log);
            Assert.Contains("work: BackgroundWorker SUCCESS", log);
            // Run again with the ids the first run left, the work must not notify.
            Run("work");
            Assert.DoesNotContain("notification", Run("log"));

            Run("nav nav_setting");
            // With notifications turned off, the same older ids produce no notification.
            Run("tap toggleButton_notification");
            SeenOlder();
            Run("work");
            Assert.DoesNotContain("notification", Run("log"));
            // Turns notifications back on.
            Run("tap toggleButton_notification");
        }
        finally
        {
            // Restores the newest id even if a check failed.
            Function.Pref.Edit().PutString("ArticleID", newest).Apply();
        }
    }

    [Fact]
    public void BackgroundWorkKeepsPostsForAnOfflineStart()
    {
        // The phone in the host's own process, launched three times on one data folder: a first launch ever keeps nothing.
        var data = Path.Combine(Path.GetTempPath(), "wp-tests-" + Guid.NewGuid().ToString("N"));
        // Launches the host on the shared folder with the given opening commands, then goes
        // through settings to home so the news screen loads anew, and returns the text from the
        // last screen command onward.
        string NewsScreen(string work = "work\noffline")
        {
            var output = Launch(data, work + "\nnav nav_setting\nnav nav_home\nscreen\nquit\n");
            return output[output.LastIndexOf("> screen", StringComparison.Ordinal)..];
        }
        // The first two times the work runs, then the phone goes off line and opens the news screen anew. The news screen's first
        // load keeps a page of 10 posts; on the second launch the work keeps its own page of 5 in its place.
        Assert.Equal(10, Regex.Matches(NewsScreen(), "#itemTitle").Count);
        Assert.Equal(5, Regex.Matches(NewsScreen(), "#itemTitle").Count);
        // Work that runs off line fetches nothing and keeps the page it kept before.
        Assert.Equal(5, Regex.Matches(NewsScreen("offline\nwork"), "#itemTitle").Count);
    }
}
