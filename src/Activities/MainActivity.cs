/*
 * Hosts the app's main screen: a right-to-left drawer layout whose menu items swap screens into
 * the home_frame container, plus header radio buttons that choose the "UrlType" preference.
 * OnCreate builds the toolbar, drawer and header and shows position 0. OnPostCreate runs after it:
 * it wires the drawer toggle from the fields OnCreate filled, schedules hourly background work
 * once, and checks for updates. OnNavigationItemSelected maps menu ids to positions for
 * ListItemClicked, which skips a position equal to _oldPosition; OnBackPressed resets that field.
 * Changing the radio choice saves it and restarts the app from SplashScreen.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Work;
using Wordpress.Fragments;
using Wordpress.Helpers;
using Google.Android.Material.Navigation;
using Google.Android.Material.TextView;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using Plugin.StoreReview;
using Exception = System.Exception;
using Application = Android.App.Application;

namespace Wordpress.Activities
{
    /// <summary>
    /// SingleTop makes an intent for this activity reuse the instance already on top instead of
    /// stacking another. ConfigurationChanges.Locale keeps the activity alive through a locale
    /// change rather than recreating it.
    /// </summary>
    [Android.App.Activity(Label = "@string/app_name",
        LaunchMode = LaunchMode.SingleTop,
        Icon = "@mipmap/ic_launcher",
        Theme = "@style/Theme.MyTheme.NoActionBar.TransparentStatus",
        ConfigurationChanges = ConfigChanges.Locale)]
    public class MainActivity : AppCompatActivity, NavigationView.IOnNavigationItemSelectedListener
    {
        /// <summary>
        /// Position of the screen last shown by ListItemClicked. It starts at -1, which matches no
        /// position, so the first call always builds a screen.
        /// </summary>
        private int _oldPosition = -1;
        /// <summary>
        /// Set to this in OnCreate and used as the context for fonts, WorkManager and the
        /// notification permission check.
        /// </summary>
        private Activity _activity;
        private DrawerLayout _drawerLayout;
        private AndroidX.AppCompat.Widget.Toolbar _toolbar;
        /// <summary>
        /// Header radio buttons for the "UrlType" choice; both feed RadioGroup_CheckedChange.
        /// </summary>
        private RadioButton _radSaudi, _radWorld;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Base creation and the right-to-left layout are in their own block, so a failure here
            // still lets the content view be set below.
            try
            {
                base.OnCreate(savedInstanceState);
                if (Window != null) Window.DecorView.LayoutDirection = LayoutDirection.Rtl;
            }
            catch (Exception)
            {
                // ignored
            }

            // The rest of the setup shares one block: an exception at any step skips every later
            // step in it, including showing the first screen.
            try
            {
                SetContentView(Resource.Layout.dashboardscreen);
                _activity = this;

                _toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
                _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_dcmscreen);
                if (_toolbar != null)
                {
                    SetSupportActionBar(_toolbar);
                    SupportActionBar?.SetHomeButtonEnabled(true);
                    // The up arrow is shown only when a drawer exists; tapping it reaches
                    // OnOptionsItemSelected, which opens the drawer.
                    if (_drawerLayout != null)
                    {
                        SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
                    }
                }
                var navView = FindViewById<NavigationView>(Resource.Id.mNavigationView);
                navView?.SetNavigationItemSelectedListener(this);
                // Header fonts are set in a nested block, so a font that fails to load leaves the
                // default typeface and setup carries on.
                try
                {
                    navView?.SetItemTextAppearance(Resource.Style.NavigationViewStyle);
                    navView?.GetHeaderView(0)?.FindViewById<TextView>(Resource.Id.tv_header_line_1)
                        ?.SetTypeface(
                            Function.GetFont(_activity ?? this, "SecondFont".AsMemory(), GetString(Resource.String.font_bold)),
                            TypefaceStyle.Bold);
                    navView?.GetHeaderView(0)?.FindViewById<TextView>(Resource.Id.tv_header_line_2)
                        ?.SetTypeface(
                            Function.GetFont(_activity ?? this, "AlMohanad".AsMemory(),
                                GetString(Resource.String.font_medium)),
                            TypefaceStyle.Bold);
                }
                catch (Exception e)
                {
                }

                navView?.SetCheckedItem(Resource.Id.nav_home);
                // Shows the news screen at start; with _oldPosition still at -1 this call is never
                // skipped.
                ListItemClicked(0);
                try
                {
                    // The fourth menu item is visible only once today's date is after
                    // Function.ShowVidsDate. The nav_video case below applies the same date test
                    // before opening position 6.
                    navView?.Menu.GetItem(3)?.SetVisible(DateTime.Now.Date > Function.ShowVidsDate);

                    var headerView = navView?.GetHeaderView(0);

                    {
                        _radWorld = headerView?.FindViewById<RadioButton>(Resource.Id.rad_world);
                        _radSaudi = headerView?.FindViewById<RadioButton>(Resource.Id.rad_sa);
                        _radSaudi?.SetTypeface(
                            Function.GetFont(_activity ?? this, "Omar".AsMemory(), "عربي"),
                            TypefaceStyle.Bold); 
                        _radWorld?.SetTypeface(
                            Function.GetFont(_activity ?? this, "Omar".AsMemory(), "عربي"),
                            TypefaceStyle.Bold);

                        // Both buttons read "UrlType" with "W" as the default, so with nothing
                        // saved the world button is checked. Setting Checked before the handlers
                        // are attached keeps this start-up state from firing a save and restart.
                        _radWorld.Checked = Function.Pref?.GetString("UrlType", "W") == "W";
                        _radSaudi.Checked = Function.Pref?.GetString("UrlType", "W") == "S";
                        _radWorld.CheckedChange += RadioGroup_CheckedChange;
                        _radSaudi.CheckedChange += RadioGroup_CheckedChange;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Runs after OnCreate, so _drawerLayout and _toolbar are already found. Each await resumes
        /// with ConfigureAwait(false), so code after it may run off the main thread.
        /// </summary>
        protected override async void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            try
            {
                if (_drawerLayout != null)
                {
                    // The toggle drives the toolbar's drawer icon; SyncState sets the icon to
                    // match whether the drawer is open now.
                    var toggle = new ActionBarDrawerToggle(this, _drawerLayout, _toolbar,
                        Resource.String.openDrawer, Resource.String.closeDrawer);
                    _drawerLayout?.AddDrawerListener(toggle);
                    toggle.SyncState();
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                // Schedules the background work only once. INotifications defaults to true and
                // OfflinePosts to false, so on a first launch the work is enqueued and
                // OfflinePosts is then set to true, and every later launch fails this test.
                // Turning INotifications off before that first run skips scheduling.
                if (Function.Pref.GetBoolean("INotifications", true) && !Function.Pref.GetBoolean("OfflinePosts", false))
                {
                    await Task.Run(() =>
                        {
                            try
                            {
                                // WorkManager runs BackgroundWorker every 60 minutes and keeps the
                                // request across app restarts.
                                var backgroundWork = PeriodicWorkRequest.Builder.From<BackgroundWorker>(
                                        TimeSpan.FromMinutes(60))
                                    .Build();
                                var workInstance = WorkManager.GetInstance(_activity ?? Microsoft.Maui.ApplicationModel.Platform.AppContext);
                                workInstance.Enqueue(backgroundWork);
                            }
                            catch (Exception)
                            {
                                // ignored
                            }

                            try
                            {
                                // The flag is written in its own block, so it is set even when
                                // building or enqueueing the work threw.
                                var prefEditor = Function.Pref?.Edit();
                                prefEditor?.PutBoolean("OfflinePosts", true)?.Apply();
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        })
                        .ConfigureAwait(false);
                }

                // The startup update check runs on a pool thread and is awaited, so an exception
                // from it reaches the catch below.
                await Task.Run(() =>
                {
                    var updateManager = new UpdateManager(this, 101, 0);
                    updateManager.CheckForUpdates();
                }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
            }
        }

        public override void OnBackPressed()
        {
            try
            {
                // An open drawer is closed first; only with the drawer shut does back go to the
                // previous screen or leave the app.
                if (_drawerLayout != null && _drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
                {
                    _drawerLayout.CloseDrawer((int)GravityFlags.Start);
                }
                else
                {
                    // The screen back returns to is not the one last chosen, so its drawer item
                    // opens a screen again.
                    _oldPosition = -1;
                    base.OnBackPressedDispatcher.OnBackPressed();
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Menu ids map to ListItemClicked positions 0 to 7, while rate, share, other apps and
        /// update act in place without changing the screen. Every path then closes the drawer and
        /// returns true, which marks the tapped item as selected.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem item)
        {
            switch (item?.ItemId)
            {
                case Resource.Id.nav_home:
                    ListItemClicked(0);
                    break;
                case Resource.Id.nav_email:
                    ListItemClicked(1);
                    break;
                case Resource.Id.nav_setting:
                    ListItemClicked(2);
                    break;
                case Resource.Id.nav_about:
                    ListItemClicked(3);
                    break;
                case Resource.Id.nav_post_by_author:
                    // Position 4 opens only while Function.ShowUsers is true; otherwise the tap
                    // just closes the drawer.
                    if (Function.ShowUsers)
                        ListItemClicked(4);
                    break;
                case Resource.Id.nav_category:
                    ListItemClicked(5);
                    break;
                case Resource.Id.nav_video:
                    if (DateTime.Now.Date > Function.ShowVidsDate)
                        ListItemClicked(6);
                    break;
                case Resource.Id.nav_scory:
                    ListItemClicked(7);
                    break;
                case Resource.Id.nav_rate_us:
                    try
                    {
                        // The store review request is started on a pool thread and not awaited, so
                        // this case returns at once.
                        Task.Run(() => CrossStoreReview.Current.RequestReview(false));
                    }
                    catch (Exception ex)
                    {
                        MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(this, ex.Message, ToastLength.Long)?.Show(); });
                    }

                    break;
                case Resource.Id.nav_share:
                    Function.ShareAppFunction(this, 1, "", "");
                    break;
                case Resource.Id.nav_link_other_app:
                    Function.MoreAppFunction(this);
                    break;
                case Resource.Id.nav_update:
                    try
                    {
                        // A user-started update check; if constructing or running it throws, a
                        // toast says no update was found.
                        var updateManager = new UpdateManager(this, 101, manaual: 1);
                        updateManager.CheckForUpdates();
                    }
                    catch (Exception)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            Toast.MakeText(this, "Sorry " + "\n\n" + " No Upadate Found", ToastLength.Long)?.Show();
                        });
                    }

                    break;
            }

            try
            {
                _drawerLayout?.CloseDrawer((int)GravityFlags.Start);
            }
            catch (Exception)
            {
            }

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item?.ItemId)
            {
                // The toolbar's home button opens the drawer and the event is consumed. Any other
                // item goes to the base class, and a null item returns false.
                case Android.Resource.Id.Home:
                {
                    try
                    {
                        _drawerLayout?.OpenDrawer((int)GravityFlags.Start);
                    }
                    catch (Exception)
                    {
                    }

                    return true;
                }
            }

            return item != null && base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Shows the screen for a drawer position. Repeating the current position does nothing;
        /// otherwise the title and a new fragment instance are set and placed in home_frame.
        /// </summary>
        private void ListItemClicked(int position)
        {
            if (position == _oldPosition)
                return;
            _oldPosition = position;
            AndroidX.Fragment.App.Fragment fragment = null;
            switch (position)
            {
                case 0:
                    Title = GetString(Resource.String.dashboard);
                    fragment = NewsFragment.NewInstance();
                    break;
                case 1:
                    Title = GetString(Resource.String.email);
                    fragment = MailFragment.NewInstance();
                    break;
                case 2:
                    Title = GetString(Resource.String.setting);
                    fragment = Fragments.Settings.NewInstance();
                    break;
                case 3:
                    Title = GetString(Resource.String.about);
                    fragment = AboutUs.NewInstance();
                    break;
                case 4:
                    Title = GetString(Resource.String.post_by_auther);
                    fragment = Users.NewInstance();
                    break;
                case 5:
                    Title = GetString(Resource.String.category);
                    fragment = Categories.NewInstance();
                    break;
                case 6:
                    Title = GetString(Resource.String.Videos);
                    fragment = Videos.NewInstance();
                    break;
                case 7:
                    Title = GetString(Resource.String.LiveScores);
                    fragment = LiveScores.NewInstance();
                    break;
            }

            try
            {
                // The transaction is posted to the main thread; the replaced screen is named by
                // its class on the back stack. The first screen has none to return to, so back
                // from it leaves the app.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Each switch slides in from the bottom and replaces whatever fragment
                    // home_frame holds.
                    var transaction = SupportFragmentManager.BeginTransaction().SetCustomAnimations(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom)
                        .Replace(Resource.Id.home_frame, fragment);
                    if (SupportFragmentManager.FindFragmentById(Resource.Id.home_frame) != null)
                        transaction.AddToBackStack(fragment?.Class.Name);
                    transaction.Commit();
                });
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            // Permissions requested through Microsoft.Maui.ApplicationModel complete only once
            // their result is forwarded here, so this runs first.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);


            // If Internet permission is reported as not granted, it is requested again under the
            // same request code.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Internet) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new[]
                {
                    Manifest.Permission.Internet
                }, requestCode);
            }

            try
            {
                // Notification permission exists only from API 33 (Android 13); earlier versions
                // grant notifications without asking. Its own result (1002) does not ask again, so
                // a denial is not asked over and over.
                if ((int)Build.VERSION.SdkInt >= 33 && requestCode != 1002)
                    if (ContextCompat.CheckSelfPermission(_activity,
                            Manifest.Permission.PostNotifications) != Permission.Granted)
                        ActivityCompat.RequestPermissions(this, new[]
                        {
                            Manifest.Permission.PostNotifications
                        }, 1002);
            }
            catch (Exception e)
            {
                //ignored
            }

            try
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Saves the chosen "UrlType" and restarts the app from SplashScreen.
        /// </summary>
        private void RadioGroup_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                var rd = sender as RadioButton;
                var prefEditor = Function.Pref?.Edit();

                switch (rd?.Id)
                {
                    // CheckedChange fires for the button being cleared as well as the one being
                    // set. The when guards let only a checked button write its value: "S" for
                    // rad_sa and "W" for rad_world.
                    case Resource.Id.rad_sa when _radSaudi.Checked:
                        prefEditor?.PutString("UrlType", "S");
                        break;
                    case Resource.Id.rad_world when _radWorld.Checked:
                        prefEditor?.PutString("UrlType", "W");
                        break;
                }

                prefEditor?.Apply();
                _drawerLayout?.Close();
                var mainIntent = new Intent(Application.Context, typeof(SplashScreen));
                // ClearTask with NewTask empties the current task, so SplashScreen becomes its
                // only activity and there is nothing to go back to; this activity is finished as
                // well.
                mainIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                Finish();
                StartActivity(mainIntent);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
