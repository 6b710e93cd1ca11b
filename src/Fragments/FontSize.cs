/*
 * Shows a dialog in which the user picks a text size with a SeekBar, keeping the value at 30 or
 * above. OnCreateView wires the handlers, and OnViewCreated then loads the saved "TextSize"
 * (default "40") into the bar. Save stores the value, calls the listener's OnDismisClick and
 * closes the dialog. SetListener has to be called before Save for the listener to be notified;
 * without it the call fails and the dialog still closes.
 */
using Com.Telerik.Widget.List;
using Google.Android.Material.Button;
using Google.Android.Material.TextView;
using static Wordpress.Activities.RssDetails;
using Android.Views;
using AndroidX.AppCompat.App;
using Wordpress.Helpers;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace Wordpress.Fragments;

    public class FontSize : DialogFragment
    {
        private IDialogDismiss _mIReminderAdded;
        private MaterialButton _saveSize;
        private SeekBar _sizeBar;
        private MaterialTextView _sizeValue;

        public void SetListener(IDialogDismiss listener)
        {
            _mIReminderAdded = listener;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Applies the stored night-mode choice before base.OnCreate runs.
            AppCompatDelegate.DefaultNightMode =
                Function.Pref.GetBoolean("NightMode", false) ? AppCompatDelegate.ModeNightYes : AppCompatDelegate.ModeNightNo;
            base.OnCreate(savedInstanceState);
        }

        // Use this method to return your custom view for this Fragment
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater?.Inflate(Resource.Layout.FontSize, null);

            _sizeBar = view?.FindViewById<SeekBar>(Resource.Id.sizeBar);
            _sizeValue = view?.FindViewById<MaterialTextView>(Resource.Id.sizeValue);
            _saveSize = view?.FindViewById<MaterialButton>(Resource.Id.saveSize);

            // Handlers are attached only to the views that were found in the layout.
            if (_sizeBar != null) _sizeBar.ProgressChanged += SizeBar_ProgressChanged;

            if (_saveSize != null) _saveSize.Click += SaveSize_Click;
            return view;
        }

        /// <summary>
        /// Clamps values below 30. Dragging to 12 sets the bar to 30, which raises this event again
        /// with 30, and that value passes the check.
        /// </summary>
        private void SizeBar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            try
            {
                _sizeValue.Text = e.Progress.ToString();
                if (e.Progress < 30)
                {
                    _sizeBar.Progress = 30;
                    _sizeValue.Text = "30";
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void SaveSize_Click(object sender, EventArgs e)
        {
            try
            {
                var pref = Function.Pref.Edit();
                // Stored as a string because GetPreferences reads it back with GetString and
                // converts it.
                pref?.PutString("TextSize", _sizeBar.Progress.ToString());
                pref?.Apply();

                _mIReminderAdded.OnDismisClick();
                Dismiss();
            }
            catch (Exception ex)
            {
                // The dialog closes even when saving or notifying fails.
                Dismiss();
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Runs after OnCreateView has attached ProgressChanged, so setting the bar also
            // updates the label. A stored "40" shows 40, and a stored "20" is clamped to 30.
            GetPreferences();

            try
            {
                base.OnViewCreated(view, savedInstanceState);
            }
            catch (Exception e)
            {
            }
        }

        private void GetPreferences()
        {
            try
            {
                // A value that is not a number makes Convert throw, and the bar keeps its layout
                // value.
                _sizeBar.Progress = Convert.ToInt32(Function.Pref.GetString("TextSize", "40"));
            }
            catch (Exception ex)
            {
            }
        }
    }
