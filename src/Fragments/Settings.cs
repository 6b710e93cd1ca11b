/*
 * A settings screen that mirrors stored app preferences in its controls and writes each change
 * straight back. OnCreateView finds the controls. OnViewCreated then fills them from Function.Pref
 * before attaching any handler, so loading does not fire writes. Each toggle handler saves one
 * boolean key, and the plus and minus buttons step the post limit by 10 and save it as an int.
 * Turning night mode on or off also applies the mode and restarts the app at SplashScreen.
 * OnDestroy detaches every handler that OnViewCreated attached.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Activities;
using Wordpress.Helpers;

namespace Wordpress.Fragments;

public class Settings : Fragment
{
    /// <summary>
    /// Each control reference stays null if the view or its lookup is missing, and the handlers
    /// below dereference these fields with the null-forgiving operator, inside try blocks.
    /// </summary>
    private ToggleButton? _notificationsBtn;
    private ToggleButton? _bigCardsBtn;
    private ToggleButton? _notifSoundBtn;
    private ToggleButton? _notifVibrateBtn;
    private ToggleButton? _dayNightBtn;
    private ToggleButton? _swipeRight;
    private ToggleButton? _wifiOnly;
    private ImageButton? _plusBtn;
    private ImageButton? _minusBtn;
    private EditText? _postLimit;
    
    /// <summary>
    /// The fragment gets an empty argument bundle; nothing in this class reads it.
    /// </summary>
    public static Settings NewInstance()
    {
        return new Settings { Arguments = new Bundle() };
    }
    
    public override void OnCreate(Bundle? savedInstanceState)
    {
        try
        {
            base.OnCreate(savedInstanceState);
            // Lets the fragment take part in the options menu, whose contents ShowMenu clears once
            // the view exists.
            HasOptionsMenu = true;
        }
        catch (Exception ex)
        {
        }
    }
    
    public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        // Inflated without a parent; the fragment manager attaches the returned view, and a null
        // inflater gives a null view and null controls.
        var view = inflater?.Inflate(Resource.Layout.fragment_settings, null);
        try
        {
            
            _postLimit = view?.FindViewById<EditText>(Resource.Id.editText_postLimit);
            _notificationsBtn = view?.FindViewById<ToggleButton>(Resource.Id.toggleButton_notification);
            _notifSoundBtn = view?.FindViewById<ToggleButton>(Resource.Id.toggleButton_enable_notif_sound);
            _notifVibrateBtn = view?.FindViewById<ToggleButton>(Resource.Id.toggleButton_enable_notif_vibrate);
            _dayNightBtn = view?.FindViewById<ToggleButton>(Resource.Id.toggleButton_themeMode);
            _wifiOnly = view?.FindViewById<ToggleButton>(Resource.Id.toggleButton_wifiOnly);
            _bigCardsBtn = view?.FindViewById<ToggleButton>(Resource.Id.toggleButton_bigCards);
            _swipeRight = view?.FindViewById<ToggleButton>(Resource.Id.toggleButton_swipeRight);
            _plusBtn = view?.FindViewById<ImageButton>(Resource.Id.settings_plusBtn);
            _minusBtn = view?.FindViewById<ImageButton>(Resource.Id.settings_minusBtn);
            
        }
        catch (Exception e)
        {
        }
        
        return view;
    }
    
    
    
    /// <summary>
    /// Lowers the limit by 10 only while it is above 10, so with the default of 10 the steps run
    /// 100, 90 … 10 and stop there; the value is saved even when unchanged, and non-numeric text
    /// makes int.Parse throw so nothing is saved.
    /// </summary>
    private void MinusBtn_Click(object? sender, EventArgs e)
    {
        try
        {
            if (int.Parse(_postLimit!.Text!) > 10)
            {
                _postLimit!.Text = (int.Parse(_postLimit.Text) - 10).ToString();
            }

            PostLimits();
        }
        catch (Exception ex)
        {
        }
        
    }
    
    /// <summary>
    /// Raises the limit by 10 only while it is below 100, so 90 becomes 100 and 100 stays 100; like
    /// the minus button it always ends by saving the current text.
    /// </summary>
    private void PlusBtn_Click(object? sender, EventArgs e)
    {
        try
        {
            if (int.Parse(_postLimit!.Text!) < 100)
            {
                _postLimit!.Text = (int.Parse(_postLimit.Text) + 10).ToString();
            }
            
            PostLimits();
        }
        catch (Exception ex)
        {
        }
        
    }
    
    
    /// <summary>
    /// Only the plus and minus handlers call this, so a number typed into the field is stored at
    /// the next button press and not before.
    /// </summary>
    private void PostLimits()
    {
        try
        {
            var preferenceEdit = Function.Pref?.Edit();
            preferenceEdit?.PutInt("PostLimits", int.Parse(_postLimit?.Text!));
            preferenceEdit?.Apply();
        }
        catch (Exception ex)
        {
        }
    }
    
    /// <summary>
    /// Each toggle handler follows this pattern: it reads the field rather than the sender, writes
    /// one key, and commits it with Apply.
    /// </summary>
    private void BigCardsBtn_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            var preferenceEdit = Function.Pref?.Edit();
            preferenceEdit?.PutBoolean("IBigCards", _bigCardsBtn!.Checked);
            preferenceEdit?.Apply();
        }
        catch (Exception ex)
        {
        }
    }
    
    private void _SwipeRight_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            var preferenceEdit = Function.Pref?.Edit();
            preferenceEdit?.PutBoolean("ISwipeRight", _swipeRight!.Checked);
            preferenceEdit?.Apply();
        }
        catch (Exception ex)
        {
        }
    }
    
    private void WifiOnly_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            var preferenceEdit = Function.Pref?.Edit();
            preferenceEdit?.PutBoolean("IWifiOnly", _wifiOnly!.Checked);
            preferenceEdit?.Apply();
        }
        catch (Exception ex)
        {
        }
    }
    
    private void DayNightBtn_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            var preferenceEdit = Function.Pref?.Edit();
            preferenceEdit?.PutBoolean("NightMode", _dayNightBtn!.Checked);
            preferenceEdit?.Apply();
            // The new mode is applied process-wide right after it is stored, so GetPreferences
            // reads the same value when the restarted screen loads.
            AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = _dayNightBtn.Checked ? AndroidX.AppCompat.App.AppCompatDelegate.ModeNightYes : AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;
            
            // NewTask with ClearTask starts SplashScreen in a fresh task, so the app rebuilds its
            // screens in the new theme.
            var intent = new Intent(Android.App.Application.Context, typeof(SplashScreen));
            intent.AddFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.ClearTask);
            // Without an Activity context the preference and the night mode are still set, but the
            // app is not restarted.
            if (Context is not Android.App.Activity activity)
                return;
            // The activities in this task are finished first, and then SplashScreen is started.
            activity.FinishAffinity();
            activity.StartActivity(intent);


        }
        catch 
        {
            // ignored
        }
    }
    
    private void NotifVibrateBtn_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            var preferenceEdit = Function.Pref?.Edit();
            preferenceEdit?.PutBoolean("INotifVibrate", _notifVibrateBtn!.Checked);
            preferenceEdit?.Apply();
        }
        catch (Exception ex)
        {
        }
    }
    
    
    private void NotifSoundBtn_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            var preferenceEdit = Function.Pref?.Edit();
            preferenceEdit?.PutBoolean("INotifSound", _notifSoundBtn!.Checked);
            preferenceEdit?.Apply();
        }
        catch (Exception ex)
        {
        }
    }
    
    private void NotificationsBtn_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            var preferenceEdit = Function.Pref?.Edit();
            preferenceEdit?.PutBoolean("INotifications", _notificationsBtn!.Checked);
            preferenceEdit?.Apply();
            
            // The sound and vibration toggles follow the master switch, but their stored values
            // are left as they are.
            _notifSoundBtn!.Enabled = _notificationsBtn.Checked;
            _notifVibrateBtn!.Enabled = _notificationsBtn.Checked;
        }
        catch (Exception ex)
        {
        }
    }
    
    private void GetPreferences()
    {
        try
        {
            // Defaults: a post limit of 10, and notifications, sound and vibration all on.
            _postLimit!.Text = Function.Pref?.GetInt("PostLimits", 10).ToString();
            _notificationsBtn!.Checked = Function.Pref!.GetBoolean("INotifications", true);
            _notifSoundBtn!.Checked = Function.Pref!.GetBoolean("INotifSound", true);
            _notifVibrateBtn!.Checked = Function.Pref!.GetBoolean("INotifVibrate", true);
            
            // When loading, a sub-toggle is enabled only if notifications are on, whatever its own
            // stored value, so a sound or vibration turned off can be turned back on.
            _notifSoundBtn.Enabled = _notificationsBtn.Checked;
            _notifVibrateBtn.Enabled = _notificationsBtn.Checked;
            
            // Theme, Wi-Fi-only, big cards and swipe right all default to off.
            _dayNightBtn!.Checked = Function.Pref!.GetBoolean("NightMode", false);
            _wifiOnly!.Checked = Function.Pref!.GetBoolean("IWifiOnly", false);
            _bigCardsBtn!.Checked = Function.Pref!.GetBoolean("IBigCards", false);
            _swipeRight!.Checked = Function.Pref!.GetBoolean("ISwipeRight", false);
        }
        catch (Exception ex)
        {
        }
    }
    
    /// <summary>
    /// If any control is null, the first failing line throws and the remaining handlers stay
    /// attached; the exception is swallowed.
    /// </summary>
    public override void OnDestroy()
    {
        try
        {
            base.OnDestroy();
            _notificationsBtn!.CheckedChange -= NotificationsBtn_CheckedChange;
            _notifSoundBtn!.CheckedChange -= NotifSoundBtn_CheckedChange;
            _notifVibrateBtn!.CheckedChange -= NotifVibrateBtn_CheckedChange;
            _dayNightBtn!.CheckedChange -= DayNightBtn_CheckedChange;
            _wifiOnly!.CheckedChange -= WifiOnly_CheckedChange;
            _bigCardsBtn!.CheckedChange -= BigCardsBtn_CheckedChange;
            _swipeRight!.CheckedChange -= _SwipeRight_CheckedChange;
            _plusBtn!.Click -= PlusBtn_Click;
            _minusBtn!.Click -= MinusBtn_Click;
        }
        catch (Exception e)
        {
            // ignored
        }
    }
    
    public override void OnViewCreated(View? view, Bundle? savedInstanceState)
    {
        try
        {
            base.OnViewCreated(view!, savedInstanceState);
        }
        catch (Exception ex)
        {
        }
        
        try
        {
            // Values are loaded before the handlers are attached. Otherwise a stored night mode of
            // true would change the toggle, fire DayNightBtn_CheckedChange and restart the app
            // each time the screen opened.
            GetPreferences();
            _notificationsBtn!.CheckedChange += NotificationsBtn_CheckedChange;
            _notifSoundBtn!.CheckedChange += NotifSoundBtn_CheckedChange;
            _notifVibrateBtn!.CheckedChange += NotifVibrateBtn_CheckedChange;
            _dayNightBtn!.CheckedChange += DayNightBtn_CheckedChange;
            _wifiOnly!.CheckedChange += WifiOnly_CheckedChange;
            _bigCardsBtn!.CheckedChange += BigCardsBtn_CheckedChange;
            _swipeRight!.CheckedChange += _SwipeRight_CheckedChange;
            _plusBtn!.Click += PlusBtn_Click;
            _minusBtn!.Click += MinusBtn_Click;
            // Keeps the post-limit field from starting out focused.
            _postLimit!.ClearFocus();
        }
        catch (Exception e)
        {
            // ignored
        }
        
        try
        {
            // The provider is added as a posted call on the main thread rather than inline, and
            // clears the menu only while this view is resumed.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                RequireActivity().AddMenuProvider(new ShowMenu(), ViewLifecycleOwner, Lifecycle.State.Resumed);
            });
        }
        catch (Exception ex)
        {
        }
        
    }
    
    /// <summary>
    /// A menu provider that empties the options menu and handles no items.
    /// </summary>
    private class ShowMenu : Java.Lang.Object, IMenuProvider
    {
        
        public void OnCreateMenu(IMenu? menu, MenuInflater inflater)
        {
            try
            {
                // Drops any items already placed in the menu, so the toolbar shows none while this
                // screen is resumed.
                menu?.Clear();
            }
            catch (Exception ex)
            {
            }
        }

        public bool OnMenuItemSelected(IMenuItem item)
        {
            // False leaves every item selection unhandled, so other handlers can still process it.
            return false;
        }
        
    }
}
