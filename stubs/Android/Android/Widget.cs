// Stands in for Android.Widget of Mono.Android: the plain widgets and layouts, keeping what the code and the layout
// set and raising their events; Toast is written to the device log.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public partial class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        /// <summary>
        /// The duration is dropped. A real toast uses it to decide how long it stays on screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new(Res.String(resId));
        public void Show() => Device.Log("toast: " + _text);
    }

    [Register("android/widget/TextView")]
    public partial class TextView : View
    {
        string _text = "", _error;
        Color? _color;
        public TextView(Context context) : base(context) { }
        // A change of text hides the error shown (TextView.hideErrorIfUnchanged).
        public string Text { get => _text; set { CheckThread(); if (_text != (value ?? "")) _error = null; _text = value ?? ""; } }
        public string Hint { get; set; }
        public Typeface Typeface { get; private set; }
        public ColorStateList CompoundDrawableTintList { get; set; }
        public string Error => _error;
        /// <summary>
        /// The style argument is ignored and only the typeface is kept. Android applies the style,
        /// faking bold or italic when the typeface lacks it.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) { CheckThread(); Typeface = tf; }
        public void SetTextColor(Color color) { CheckThread(); _color = color; }
        /// <summary>
        /// The icon is ignored. Android shows the given drawable beside the error message.
        /// </summary>
        public void SetError(string error, Drawable icon) { CheckThread(); _error = error; }
        protected internal override void OnInflate(Attrs a)
        {
            base.OnInflate(a);
            if (a["text"] != null) _text = a.Text("text");
            if (a["hint"] != null) Hint = a.Text("hint");
        }
        protected internal override string DescribeState() =>
            string.Join(" ", new[] { $"\"{(_text.Length > 0 || Hint == null ? _text : "")}\"", _text.Length == 0 && Hint != null ? $"hint=\"{Hint}\"" : null,
                _error != null ? $"error=\"{_error}\"" : null, base.DescribeState() }.Where(s => s != null));
    }

    [Register("android/widget/EditText")]
    public partial class EditText : TextView { public EditText(Context context) : base(context) { } }

    [Register("android/widget/Button")]
    public partial class Button : TextView { public Button(Context context) : base(context) { } }

    [Register("android/widget/CompoundButton")]
    public partial class CompoundButton : Button
    {
        bool _checked;
        public CompoundButton(Context context) : base(context) { }
        public bool Checked
        {
            get => _checked;
            set { CheckThread(); if (_checked == value) return; _checked = value; OnChecked(); CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
        }
        internal virtual void OnChecked() { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public virtual void Toggle() => Checked = !Checked;
        /// <summary>
        /// A disabled button does nothing here and gives false. Android's performClick toggles and
        /// clicks whatever the enabled state, which is checked only for touches.
        /// </summary>
        public override bool PerformClick() { if (!Enabled) return false; Toggle(); base.PerformClick(); return true; }
        protected internal override void OnInflate(Attrs a) { base.OnInflate(a); _checked = a.Bool("checked") ?? false; }
        protected internal override string DescribeState() => (_checked ? "[x] " : "[ ] ") + base.DescribeState();

        public partial class CheckedChangeEventArgs(bool isChecked) : EventArgs { public bool IsChecked { get; } = isChecked; }
    }

    [Register("android/widget/CheckBox")]
    public partial class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }

    [Register("android/widget/Switch")]
    public partial class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

    [Register("android/widget/RadioButton")]
    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public override void Toggle() { if (!Checked) Checked = true; }
        internal override void OnChecked()
        {
            if (!Checked || Parent is not RadioGroup g) return;
            for (var i = 0; i < g.ChildCount; i++) if (g.GetChildAt(i) is RadioButton r && r != this) r.Checked = false;
        }
    }

    [Register("android/widget/ToggleButton")]
    public partial class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { Text = TextOff; }
        public string TextOn { get; set; } = "ON";
        public string TextOff { get; set; } = "OFF";
        internal override void OnChecked() => Text = Checked ? TextOn : TextOff;
        protected internal override void OnInflate(Attrs a)
        {
            base.OnInflate(a);
            if (a["textOn"] != null) TextOn = a.Text("textOn");
            if (a["textOff"] != null) TextOff = a.Text("textOff");
            OnChecked();
        }
    }

    [Register("android/widget/ImageView")]
    public partial class ImageView : View
    {
        string _source;
        public ImageView(Context context) : base(context) { }
        /// Stand-in: what the view shows: "drawable/name" for a resource, the URL for a loaded image.
        public string ImageSource { get => _source; set { CheckThread(); _source = value; } }
        public ColorStateList ImageTintList { get; set; }
        public void SetImageResource(int resId) => ImageSource = Res.Kind(resId)?.ToLowerInvariant() + "/" + Res.Name(resId);
        protected internal override void OnInflate(Attrs a)
        {
            base.OnInflate(a);
            if ((a["src"] ?? a["srcCompat"]) is { } src) _source = src.TrimStart('@');
        }
        protected internal override string DescribeState() => string.Join(" ", new[] { _source != null ? $"[{_source}]" : null, base.DescribeState() }.Where(s => s != null));
    }

    [Register("android/widget/ImageButton")]
    public partial class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    [Register("android/widget/ProgressBar")]
    public partial class ProgressBar : View
    {
        int _progress;
        public ProgressBar(Context context) : base(context) { }
        public int Max { get; set; } = 100;
        public virtual int Progress { get => _progress; set { CheckThread(); var v = Math.Clamp(value, 0, Max); if (v == _progress) return; _progress = v; OnProgress(false); } }
        internal void SetProgressFromUser(int value) { var v = Math.Clamp(value, 0, Max); if (v == _progress) return; _progress = v; OnProgress(true); }
        internal virtual void OnProgress(bool fromUser) { }
        protected internal override void OnInflate(Attrs a) { base.OnInflate(a); Max = a.Int("max") ?? Max; _progress = a.Int("progress") ?? 0; }
    }

    [Register("android/widget/SeekBar")]
    public partial class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        /// <summary>
        /// The fromUser flag is lost here, because these event args carry no FromUser, unlike the
        /// Mono.Android ones.
        /// </summary>
        internal override void OnProgress(bool fromUser) => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress));
        /// Stand-in: the user drags the bar to value.
        public void Seek(int value)
        {
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            SetProgressFromUser(value);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }
        protected internal override string DescribeState() => $"{Progress}/{Max} " + base.DescribeState();

        public partial class ProgressChangedEventArgs(SeekBar seekBar, int progress) : EventArgs
        {
            public SeekBar SeekBar { get; } = seekBar;
            public int Progress { get; } = progress;
        }
        public partial class StartTrackingTouchEventArgs(SeekBar seekBar) : EventArgs { public SeekBar SeekBar { get; } = seekBar; }
        public partial class StopTrackingTouchEventArgs(SeekBar seekBar) : EventArgs { public SeekBar SeekBar { get; } = seekBar; }
    }

    [Register("android/widget/FrameLayout")]
    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
        public new partial class LayoutParams(int width, int height) : MarginLayoutParams(width, height) { }
    }

    [Register("android/widget/LinearLayout")]
    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }
        protected internal override void OnInflate(Attrs a) { base.OnInflate(a); if (a["orientation"] == "vertical") Orientation = Orientation.Vertical; }
        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
        public new partial class LayoutParams(int width, int height) : MarginLayoutParams(width, height) { }
    }

    [Register("android/widget/RelativeLayout")]
    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
        public new partial class LayoutParams(int width, int height) : MarginLayoutParams(width, height) { }
    }

    [Register("android/widget/TableLayout")]
    public partial class TableLayout : LinearLayout { public TableLayout(Context context) : base(context) { Orientation = Orientation.Vertical; } }

    [Register("android/widget/TableRow")]
    public partial class TableRow : LinearLayout { public TableRow(Context context) : base(context) { } }

    [Register("android/widget/RadioGroup")]
    public partial class RadioGroup : LinearLayout { public RadioGroup(Context context) : base(context) { } }

    [Register("android/widget/ScrollView")]
    public partial class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }

    [Register("android/widget/HorizontalScrollView")]
    public partial class HorizontalScrollView : FrameLayout { public HorizontalScrollView(Context context) : base(context) { } }

    [Register("android/widget/Space")]
    public partial class Space : View { public Space(Context context) : base(context) { } }

    [Register("android/widget/DatePicker")]
    public partial class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { var d = DateTime.Today; UpdateDate(d.Year, d.Month - 1, d.Day); }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public void UpdateDate(int year, int month, int dayOfMonth) { CheckThread(); Year = year; Month = month; DayOfMonth = dayOfMonth; }
        protected internal override string DescribeState() => $"{Year:0000}-{Month + 1:00}-{DayOfMonth:00}";
    }
}

namespace Android.Text
{
    public partial interface ISpanned { }
}
