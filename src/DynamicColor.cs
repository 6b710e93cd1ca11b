/*
 * Application subclass that, at process start, sets app-wide night mode from a stored preference,
 * then registers the SQLite native provider and applies Material dynamic colors when available.
 */
using Android.App;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Google.Android.Material.Color;

namespace Wordpress;

[Application]
public class DynamicColor : Application
{
    /// <summary>
    /// Runtime-invoked constructor for wrapping the Java-side instance.
    /// </summary>
    protected DynamicColor (nint handle, JniHandleOwnership ownerShip) : base (handle, ownerShip)
    {
    }

    public override void OnCreate ()
    {
        base.OnCreate ();

        // Any failure reading the preference leaves the default night mode unchanged.
        try
        {
            AppCompatDelegate.DefaultNightMode = Wordpress.Helpers.Function.Pref.GetBoolean ("NightMode", false) ? AppCompatDelegate.ModeNightYes : AppCompatDelegate.ModeNightNo;
        }
        catch (Exception)
        {
        }

        try
        {
            // Shares a try with dynamic colors, so an exception here also skips applying dynamic
            // colors.
            SQLitePCL.raw.SetProvider (new SQLitePCL.SQLite3Provider_e_sqlite3 ());
            DynamicColors.ApplyToActivitiesIfAvailable (this);
        }
        catch (Exception)
        {
        }
    }
}
