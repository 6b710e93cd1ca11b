/*
 * Shows the launch screen: the view is laid out right to left, the app name and slogan get a bold
 * typeface and start a fade-in and a slide-in animation, and then a Counter timer opens
 * MainActivity and closes this screen. The timer restarts from its full 500 ms on every resume and
 * is cancelled on stop, so MainActivity opens only after 500 ms spent in the foreground. Each
 * setup step sits in its own try block, so one failing step does not skip the steps after it.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using AndroidX.AppCompat.App;
using Google.Android.Material.TextView;
using System;
using System.Threading.Tasks;

namespace Wordpress.Activities;

[Activity(Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale)]
public class SplashScreen : AppCompatActivity
{
    private Counter _countDownTimer;
    private Animation _fadeIn;
    private Animation _slideBottom;
    private SplashScreen _activity;
    protected override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);
            _activity = this;
        }
        catch (Exception) { }

        try
        {
            if (this.Window != null)
            {
                this.Window.DecorView.LayoutDirection = LayoutDirection.Rtl;
            }
        }
        catch (Exception) { }

        try
        {
            SetContentView(Resource.Layout.SplashScreen);

            FindViewById<MaterialTextView>(Resource.Id.Splash_name)?.SetTypeface(Helpers.Function.GetFont(_activity, "Omar".AsMemory(),GetString(Resource.String.app_name)), TypefaceStyle.Bold);
            FindViewById<MaterialTextView>(Resource.Id.Splash_mySlogan)?.SetTypeface(Helpers.Function.GetFont(_activity, "Omar".AsMemory(), GetString(Resource.String.create_new)), TypefaceStyle.Bold);
        }
        catch (Exception) { }

        try
        {
            // The total is 500 ms and the tick interval is 800 ms. OnTick does nothing, so only
            // OnFinish matters.
            _countDownTimer = new Counter(this, 500, 800);

            _fadeIn = AnimationUtils.LoadAnimation((_activity ?? this), Resource.Animation.fade_in);
            _slideBottom = AnimationUtils.LoadAnimation((_activity ?? this), Resource.Animation.slide_in_bottom);

            FindViewById<MaterialTextView>(Resource.Id.Splash_name)?.StartAnimation(_fadeIn);
            FindViewById<MaterialTextView>(Resource.Id.Splash_mySlogan)?.StartAnimation(_slideBottom);
        }
        catch (Exception) { }
    }

    protected override void OnResume()
    {
        base.OnResume();

        try
        {
            // Cancelling first means a resume while the timer still runs starts one fresh 500 ms
            // count instead of a second one.
            _countDownTimer?.Cancel();
            _countDownTimer?.Start();
        }
        catch (Exception) { }
    }

    protected override void OnStop()
    {
        base.OnStop();

        try
        {
            // Stops a pending OnFinish, so a screen left early does not start MainActivity from
            // the background.
            _countDownTimer?.Cancel();
        }
        catch (Exception) { }
    }

    public override void OnBackPressed()
    {
        try
        {
            Finish();
        }
        catch (Exception)
        {
            try
            {
                // Reached only when Finish throws.
                base.OnBackPressedDispatcher.OnBackPressed();
            }
            catch (Exception)
            { }
        }
    }
}

internal class Counter : CountDownTimer
{
    readonly Activity _context;

    public Counter(Activity ctx, long millisInFuture, long countDownInterval) : base(millisInFuture, countDownInterval)
    {
        _context = ctx;
    }

    public override void OnFinish()
    {
        try
        {
            _context?.StartActivity(new Android.Content.Intent(_context, typeof(MainActivity)));
            _context?.OverridePendingTransition(-1, Resource.Animation.slide_out_bottom);
            _context?.Finish();
        }
        catch (Exception e)
        {
            // A failure while switching screens is mailed on a background task, with the exception
            // message and stack trace as the body.
            Task.Run(() => Helpers.Function.SendEmail(_context, "App Error", e.Message + e.StackTrace)).ConfigureAwait(false);
        }
    }

    public override void OnTick(long millisUntilFinished)
    {

    }
}
