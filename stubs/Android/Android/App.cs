// Stands in for Android.App of Mono.Android: Activity and Application (run by StandIn.Device), the manifest
// attributes, Dialog/DatePickerDialog shown as windows on top, notifications written to the device log.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.App
{
    public partial class Activity : ContextThemeWrapper
    {
        internal enum Life { New, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal Life State;
        Window _window;
        IMenu _menu;
        string _title;

        public Activity() { }
        public Intent Intent { get; set; }
        public Window Window => _window ??= new Window(this);
        public Application Application => Device.Application;
        public bool IsFinishing { get; internal set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new(this);
        public string Title { get => _title; set { _title = value; OnTitleChanged(value); } }
        protected virtual void OnTitleChanged(string title) { }

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.Inflate(layoutResID, Window.Content, false));
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public virtual void Finish() => Device.Finish(this);
        public void FinishAffinity() => Device.FinishAffinity(this);
        public virtual void Recreate() => Device.Recreate(this);
        public void RunOnUiThread(Action action) { if (Device.IsMainThread) action(); else Device.Post(action); }
        /// <summary>
        /// Does nothing in this stub, while Android replaces the enter and exit animations of the
        /// activity change with the two given resources.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnBackPressed() => Finish();

        internal void Call(Life to, Bundle saved = null)
        {
            switch (to)
            {
                case Life.Created: OnCreate(saved); break;
                case Life.Started: if (State == Life.Stopped) OnRestart(); OnStart(); if (State == Life.Created) OnPostCreate(saved); break;
                case Life.Resumed: OnResume(); OnPostResume(); break;
                case Life.Paused: OnPause(); break;
                case Life.Stopped: OnStop(); break;
                case Life.Destroyed: OnDestroy(); break;
            }
        }
        internal void NewIntent(Intent intent) => OnNewIntent(intent);
        internal void SaveState(Bundle outState) => OnSaveInstanceState(outState);

        // options menu
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => OnOptionsItemSelected(item);
        // The rebuilt menu has new items, so an action view left expanded collapses (as the toolbar does on the rebuild).
        public virtual void InvalidateOptionsMenu()
        {
            for (var i = 0; i < (_menu?.Size() ?? 0); i++) (_menu.GetItem(i) as StandIn.MenuItem)?.Dropped();
            _menu = null;
        }
        /// The options menu as OnCreateOptionsMenu/OnPrepareOptionsMenu build it (stand-in: built when asked).
        public IMenu OptionsMenu
        {
            get
            {
                if (_menu != null) return _menu;
                var menu = CreateMenu();
                if (!OnCreateOptionsMenu(menu) || !OnPrepareOptionsMenu(menu)) menu.Clear();
                return _menu = menu;
            }
        }
        /// The menu object OptionsMenu is built in (AppCompat's MenuBuilder there).
        protected internal virtual IMenu CreateMenu() => new StandIn.Menu(this);

        // permissions: the device grants what is asked
        public void RequestPermissions(string[] permissions, int requestCode) =>
            Device.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
    }

    public partial class Application : ContextWrapper
    {
        public Application() { }
        protected Application(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public static Context Context => Device.Application ??= new Application();
        public virtual void OnCreate() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed partial class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public bool AutoVerify { get; set; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
    }

    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window _window;
        bool _created, _cancelable = true;

        public Dialog(Context context) { Context = context; }
        /// <summary>
        /// The theme resource is ignored here, so the dialog is built exactly as with the
        /// one-argument constructor, unlike Android, which styles the dialog window with that
        /// theme.
        /// </summary>
        public Dialog(Context context, int themeResId) { Context = context; }
        public Context Context { get; }
        public Window Window => _window ??= new Window(Context);
        public bool IsShowing { get; private set; }
        public event EventHandler DismissEvent;

        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, Window.Content, false));
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public void SetCancelable(bool flag) => _cancelable = flag;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public virtual void Show()
        {
            if (IsShowing) return;
            if (!_created) { _created = true; OnCreate(null); }
            OnStart();
            IsShowing = true;
            Window.Shown = true;
            Device.Shown.Add(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Window.Shown = false;
            Device.Shown.Remove(this);
            OnStop();
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only dismisses in this stub, while Android's Cancel also fires the dialog's cancel
        /// listener before dismissing it.
        /// </summary>
        public virtual void Cancel() => Dismiss();

        public virtual void OnBackPressed() { if (_cancelable) Cancel(); }
    }

    public partial class DatePickerDialog : Dialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            var root = new LinearLayout(context) { Orientation = Orientation.Vertical };
            root.AddView(DatePicker);
            var ok = new Button(context) { Id = Android.Resource.Id.Button1, Text = "OK" };
            var cancel = new Button(context) { Id = Android.Resource.Id.Button2, Text = "Cancel" };
            ok.Click += (_, _) => { listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth); Dismiss(); };
            cancel.Click += (_, _) => Cancel();
            root.AddView(ok);
            root.AddView(cancel);
            SetContentView(root);
        }

        public DatePicker DatePicker { get; }

        public partial interface IOnDateSetListener { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }
    }

    public enum UiModeNight { }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public partial class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The importance argument is dropped and never stored in this stub, whereas Android's
        /// channel keeps it and later notifications on that channel follow it.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public partial class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public Bundle Extras { get; } = new();
        public NotificationDefaults Defaults { get; set; }
    }

    [Flags] public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    public partial class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing here, unlike Android, which registers the channel with the system so
        /// notifications can be posted to it.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
        public void Notify(int id, Notification notification) =>
            Device.Log($"notification #{id}: {notification.Extras.GetString(Notification.ExtraTitle)}: {notification.Extras.GetString(Notification.ExtraText)}"
                + (notification.Defaults == 0 ? "" : $" ({notification.Defaults})"));
        /// <summary>
        /// Does nothing in this stub, while Android removes the notification posted under that id.
        /// </summary>
        public void Cancel(int id) { }
    }
}
