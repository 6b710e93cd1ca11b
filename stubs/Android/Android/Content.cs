// Stands in for Android.Content (+ .PM, .Res) of Mono.Android: Context and its wrappers, Intent, shared preferences,
// dialog interfaces, resources read through StandIn.Res.
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using StandIn;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        protected Context() { }
        protected Context(nint javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual Context ApplicationContext => Device.Application ?? App.Application.Context;
        public virtual string PackageName => Microsoft.Maui.ApplicationModel.AppInfo.PackageName;
        public Res.Resources Resources => Res.Resources.Instance;
        public string GetString(int resId) => StandIn.Res.String(resId);
        public string GetText(int resId) => StandIn.Res.String(resId);
        public Color GetColor(int id) => StandIn.Res.Color(id);
        public Drawable GetDrawable(int id) => Drawable.Of(id);
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);
        public virtual void StartActivity(Intent intent) => StartActivity(intent, null);
        public virtual void StartActivity(Intent intent, Bundle options) => Device.StartActivity(this, intent);
        public virtual PM.Permission CheckSelfPermission(string permission) => PM.Permission.Granted;
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }
        protected ContextWrapper() { }
        protected ContextWrapper(nint javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context BaseContext { get; private set; }
        public override void StartActivity(Intent intent, Bundle options)
        {
            if (BaseContext != null) BaseContext.StartActivity(intent, options); else base.StartActivity(intent, options);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x00008000, ClearTop = 0x04000000,
        NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000,
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        readonly Bundle _extras = new();
        readonly List<string> _categories = new();
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        /// The app class the intent names (explicit intent), or null.
        public Type Component { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ICollection<string> Categories => _categories;
        public Bundle Extras => _extras;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public Intent PutExtra(string name, string value) { _extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { _extras.PutInt(name, value); return this; }
        public Intent PutExtra(string name, Intent value) { _extras.Put(name, value); return this; }
        public string GetStringExtra(string name) => _extras.GetString(name);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("action=" + Action);
            if (Data != null) parts.Add("data=" + Data);
            if (Type != null) parts.Add("type=" + Type);
            if (Component != null) parts.Add("component=" + Component.Name);
            foreach (var k in _extras.KeySet()) parts.Add($"{k}={_extras.Get(k)}");
            return string.Join(" ", parts);
        }
    }

    public partial interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public partial interface IDialogInterfaceOnClickListener { void OnClick(IDialogInterface dialog, int which); }

    public enum DialogButtonType { Neutral = -3, Negative = -2, Positive = -1 }
    public enum FileCreationMode { Private = 0, Append = 0x8000 }

    public partial interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public partial interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }

    public partial class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Locale = 0x4, KeyboardHidden = 0x20, Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(Color color) { DefaultColor = color.ToArgb(); }
        public static ColorStateList ValueOf(Color color) => new(color);
        public int DefaultColor { get; }
        public override string ToString() => "#" + DefaultColor.ToString("x8");
    }

    public partial class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new();
        public string GetString(int id) => StandIn.Res.String(id);
        public string GetText(int id) => StandIn.Res.String(id);
        public string[] GetTextArray(int id) => StandIn.Res.Array(id);
        public Color GetColor(int id) => StandIn.Res.Color(id);
        public Color GetColor(int id, Theme theme) => StandIn.Res.Color(id);
        public Util.DisplayMetrics DisplayMetrics { get; } = new();

        public partial class Theme : Java.Lang.Object { }

        public partial class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }
}
