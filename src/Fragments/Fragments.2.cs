/*
 * Builds two Android screens: a feedback form that emails the user's subject and body with app and
 * device details appended, and a tabbed pager holding a card feed page and a bookmarks page.
 * MailFragment checks its two text fields and hides the send button. It then sends the mail on a
 * background task tied to a cancellation source that OnDestroy cancels, and clears the form on the
 * main thread. NewsFragment links a ViewPager2 to a TabLayout through ViewpagerAdapter (pages from
 * a shared list), TabConfigurationStrategy (tab icons) and OnPageSelect (title, icon tint,
 * recreating the activity after a bookmark change). Many calls sit in try blocks whose exceptions
 * are ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Wordpress.Fragments
{
	//Mails fragment 
	public class MailFragment : Fragment
	{
        /// <summary>
        /// Shared by the click handler and OnDestroy: after OnDestroy cancels it, taps return early
        /// and a Task.Run given this token that has not started yet is not run.
        /// </summary>
        readonly CancellationTokenSource _cancelManager = new ();

		/// <summary>
		/// Assigned later through a main-thread post from OnCreate, so it may still be null when
		/// OnCreateView runs; uses guard it with ?. or fall back to Activity.
		/// </summary>
		FragmentActivity _activity;
		FloatingActionButton _sendFab;
		EditText _subject, _emailBody;

        #region General

        /// <summary>
        /// The bundle is empty; nothing here reads Arguments.
        /// </summary>
        public static MailFragment NewInstance()
		{
			var frag1 = new MailFragment { Arguments = new Bundle() };
			return frag1;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			// Applies the stored NightMode preference (false when unset) before base.OnCreate
			// runs.
			AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = Helpers.Function.Pref.GetBoolean("NightMode", false)
				? AndroidX.AppCompat.App.AppCompatDelegate.ModeNightYes
				: AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;
			
			base.OnCreate(savedInstanceState);
			try
			{
				// The menu shown for this screen is emptied by the ShowMenu provider registered in
				// OnViewCreated.
				HasOptionsMenu = true;

				MainThread.BeginInvokeOnMainThread(() =>
				{
					_activity = RequireActivity();
				});

			}
			catch (Exception e)
			{
				// ignored
			}
		}


		public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState)
		{
			// Inflated with a null root, so the layout is not attached to the container here.
			var view = inflater?.Inflate(Resource.Layout.fragment_mail, null);
			_subject = view?.FindViewById<EditText>(Resource.Id.subject);
			_emailBody = view?.FindViewById<EditText>(Resource.Id.body);
			try
			{
				// Subject uses the bold font name and body the light font name, both with
				// TypefaceStyle.Bold.
				_subject?.SetTypeface(Helpers.Function.GetFont(_activity,"Omar".AsMemory(), _activity?.GetString(Resource.String.fonts_nameBold)), TypefaceStyle.Bold);
				_emailBody?.SetTypeface(Helpers.Function.GetFont(_activity, "Omar".AsMemory(), _activity?.GetString(Resource.String.fonts_nameLight)), TypefaceStyle.Bold);
			}
			catch (Exception e)
			{
				// ignored
			}
			_sendFab = view?.FindViewById<FloatingActionButton>(Resource.Id.fab_buton_send);

			if (_sendFab != null)
			{
				// Subscribed on each new view; a recreated view brings a new button, so one
				// handler per button.
				_sendFab.Click += SendFab_Click;
			}

			return view;
		}

		private void SendFab_Click(object sender, EventArgs e)
		{
            LinearLayout mLinearLayout;
			try
			{
				if (_cancelManager.Token.IsCancellationRequested)
				{
					return;
				}
                // The message text is subject, newline, body: subject "Bug" and body "Crash" give
                // "Bug\nCrash"; the subject is also sent on its own as the mail subject.
                SendMessage(_subject?.Text+"\n"+_emailBody?.Text);
			}
			catch (Exception ex)
			{
				 // The error text goes into a Snackbar on the root layout; if building or showing
				 // it throws (for example with no root view), a Toast is shown instead.
				 mLinearLayout = View?.FindViewById<LinearLayout>(Resource.Id.root);
				MainThread.BeginInvokeOnMainThread(() =>
				{

					try
					{
						Android.Views.View mView = mLinearLayout;
						Snackbar snack = Google.Android.Material.Snackbar.Snackbar.Make(mView, ex.Message, Snackbar.LengthLong);
						snack.Show();

					}
					catch (Exception e)
					{
						var toast = Toast.MakeText(Activity, ex.Message, ToastLength.Long);
						toast?.Show();
					}
				});

			}
		}

        #endregion


        private async Task SendMessage(string message)
        {
            LinearLayout mLinearLayout;
            try
            {
                // Offline comes first: only the poor-connection notice is shown and no field is
                // checked or sent.
                if (Helpers.Function.IsNotConnected())
                {
                    mLinearLayout = View?.FindViewById<LinearLayout>(Resource.Id.root);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            Android.Views.View mView = mLinearLayout;
                            Snackbar snack = Google.Android.Material.Snackbar.Snackbar.Make(mView, Resource.String.message_poor_connecttion, Snackbar.LengthShort);
                            snack.Show();

                        }
                        catch (Exception ex)
                        {
                            var toast = Toast.MakeText(_activity, Resource.String.message_poor_connecttion, ToastLength.Long);
                            toast?.Show();
                        }
                    });

                    return;
                }

                // Subject is checked before body, so only the first empty field gets the error
                // icon and focus; text made only of whitespace counts as empty.
                if (string.IsNullOrWhiteSpace(_subject?.Text))
                {
                    _subject?.SetError(GetString(Resource.String.validation_not_empty), _activity?.GetDrawable(Resource.Drawable.ic_error));
                    _subject?.RequestFocus();

                    return;
                }

                if (string.IsNullOrWhiteSpace(_emailBody?.Text))
                {
                    _emailBody?.SetError(GetString(Resource.String.validation_not_empty), _activity?.GetDrawable(Resource.Drawable.ic_error));
                    _emailBody?.RequestFocus();

                    return;
                }
                /* appInformation user & Device */
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _sendFab.Visibility = ViewStates.Invisible;
                });
                ReadOnlyMemory<char>? name = null;
                ReadOnlyMemory<char>? verName = null;
                ReadOnlyMemory<char>? manufacturer = null;
                ReadOnlyMemory<char>? version = null;
                ReadOnlyMemory<char>? model = null;
                try
                {
                    name = AppInfo.PackageName.AsMemory();
                    verName = AppInfo.VersionString.AsMemory();
                    manufacturer = DeviceInfo.Manufacturer.AsMemory();
                    version = $"{DeviceInfo.Version}".AsMemory();
                    model = DeviceInfo.Model.AsMemory();
                }
                catch (Exception e)
                {
                    // If any of the five lookups throws, all five are replaced by fixed fallbacks,
                    // including values already read.
                    name = "هــاي كورة".AsMemory();
                    verName = "Unknown".AsMemory();
                    manufacturer = "Unknown".AsMemory();
                    version = "Unknown".AsMemory();
                    model = "Unknown".AsMemory();
                }

                try
                {
                    // Appends a separator, a do-not-remove marker, the app name in parentheses,
                    // app version, manufacturer, model and OS version below the user's message;
                    // messageBody.ToString() gives this full text.
                    var messageBody = $"{message} \n\n\n------------------------------\n\n***Please don't remove this***\nApp Name" +
                                     $" :({name})\n AppVersion :{verName}\n Phone : \n --Manufacturer :  {manufacturer}" +
                                     $" \n--Model : {model} \n--Os Version : {version}".AsMemory();
                    // SendEmail runs on a pool thread, off the UI thread. With
                    // ConfigureAwait(false) the code after it may also run off the UI thread,
                    // which is why the form is reset through MainThread.
                    await Task.Run(
						() => Helpers.Function.SendEmail(_activity, _subject.Text, messageBody.ToString()),
						_cancelManager.Token)
						.ConfigureAwait(false);
					
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Clears both fields and shows the button only after SendEmail returns
                        // without throwing.
                        ClearAll();
                        _sendFab.Visibility = ViewStates.Visible;
                    });

                }
                catch (Exception e)
                {
                    // ignored
                }
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        /// <summary>
        /// Unlike the posts in SendMessage, these toggle the button directly, so they must run on
        /// the UI thread.
        /// </summary>
        void HideSendFab()
        {
            _sendFab.Visibility = ViewStates.Invisible;
        }
        void ShowSendFab()
        {
            _sendFab.Visibility = ViewStates.Visible;
        }

		/* for kill thread */
		public override void OnDestroy()
		{
			base.OnDestroy();
			try
			{
				// Cancel comes before Dispose so a pending background send sees the cancelled
				// token.
				_cancelManager?.Cancel();
				_cancelManager?.Dispose();
			}
			catch (Exception e)
			{
				// ignored
			}
		}

		private void ClearAll()
		{
			_subject.Text = string.Empty;
			_emailBody.Text = string.Empty;
		}

		/* Create Menu for mailer(Hide menu) */
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			try
			{
				base.OnViewCreated(view, savedInstanceState);
			}
			catch (Exception e)
			{
				// ignored
			}
			try
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					// Registers a provider that clears the activity menu while this view is
					// resumed, so this screen shows no options items.
					RequireActivity().AddMenuProvider(new ShowMenu(), ViewLifecycleOwner, Lifecycle.State.Resumed);
				});
			}
			catch (Exception e)
			{
				// ignored
			}
		}

		/// <summary>
		/// Clears whatever menu the activity built while this view is resumed.
		/// </summary>
		private class ShowMenu : Java.Lang.Object, IMenuProvider
		{
			public void OnCreateMenu(IMenu menu, MenuInflater inflater)
			{
				try
				{
					menu?.Clear();
				}
				catch (Exception e)
				{
					// ignored
				}
			}

			public bool OnMenuItemSelected(IMenuItem item)
			{
				// Returning false marks the item as not handled, so other handlers still get it.
				return false;
			}
		}

	}

	//NewsFragment carry Card Feed news fragment & bookmarks fragment 
	public class NewsFragment : Fragment
	{
		TabLayout _tabs;
		ViewPager2 _viewPager;
		/// <summary>
		/// Reused across view recreation; OnCreateView clears it before adding, so pages are not
		/// duplicated.
		/// </summary>
		private List<Fragment> _fragmentList = new List<Fragment>();

		FragmentActivity _activity;

		#region General

		public static NewsFragment NewInstance()
		{
			var frag1 = new NewsFragment { Arguments = new Bundle() };
			return frag1;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			try
			{
				base.OnCreate(savedInstanceState);

				MainThread.BeginInvokeOnMainThread(() =>
				{
					_activity = RequireActivity();
				});
			}
			catch (Exception e)
			{
				// ignored
			}
		}


		public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState)
		{
			try
			{
				// The base result is discarded; this fragment inflates its own layout below.
				base.OnCreateView(inflater, container, savedInstanceState);
			}
			catch (Exception e)
			{
				// ignored
			}

		  // The container is passed for layout params but not attached to, as fragment views must
		  // be.
		  var  view = inflater?.Inflate(Resource.Layout.fragment_news, container, false);
			_tabs = view?.FindViewById<TabLayout>(Resource.Id.tabs);
			_viewPager = view?.FindViewById<ViewPager2>(Resource.Id.view_pager);

			if (_viewPager != null)
			{
				_viewPager.Orientation = ViewPager2.OrientationHorizontal;
				if (_tabs != null)
				{
					try
					{
						_fragmentList.Clear();
						// List order fixes page positions: 0 is CardFeed, 1 is Favorite, which
						// TabConfigurationStrategy and OnPageSelect rely on.
						_fragmentList.Add(new CardFeed());
						_fragmentList.Add(new Favorite());
						// Pager and tabs both use right-to-left so tab order matches page order.
						_viewPager.LayoutDirection = Android.Views.LayoutDirection.Rtl;
						_tabs.LayoutDirection = Android.Views.LayoutDirection.Rtl;
						// With two pages, a limit of 2 keeps both loaded while swiping.
						_viewPager.OffscreenPageLimit = 2;
						// Activity is used when attached; the field set in OnCreate is the
						// fallback.
						_viewPager.Adapter = new ViewpagerAdapter(Activity ?? _activity, _fragmentList);
						_viewPager?.RegisterOnPageChangeCallback(new OnPageSelect(this, _tabs, Activity ?? _activity));
						// Attached after the adapter is set, since TabLayoutMediator needs an
						// adapter when attaching; it then asks the strategy for each tab's icon.
						new TabLayoutMediator(_tabs, _viewPager,
									new TabConfigurationStrategy(Activity ?? _activity)).Attach();
					}
					catch (Exception e)
					{
						// ignored
					}
				}
			}
			return view;
		}

		#endregion

	}



	public class OnPageSelect : ViewPager2.OnPageChangeCallback
	{
		/// <summary>
		/// Not assigned in this class, so it stays 0: the card feed page.
		/// </summary>
		readonly int _othertab;

		readonly TabLayout _tabs;
		private readonly Fragment _that;
		private readonly string[] _titles;
		readonly Context _intent;
		/// <summary>
		/// Starts at 0, so the first selection clears tab 0's tint before tinting the new tab.
		/// </summary>
		int _oldPosition;

		public OnPageSelect(Fragment t, TabLayout tab, Context ctx)
		{
			try
			{
				_that = t;
				_intent = ctx;
				_tabs = tab;
				// Titles come from the tabsTitle array and are indexed by page position.
				_titles = t?.Resources.GetTextArray(Resource.Array.tabsTitle);
			}
			catch (Exception e)
			{
				// ignored
			}
		}


		[Obsolete]
		public override void OnPageSelected(int position)
		{
			try
			{
				base.OnPageSelected(position);
			}
			catch (Exception e)
			{
				// ignored
			}
			try
			{
				if (_that != null)
				{
					((Android.App.Activity)_that.Activity).Title = _titles?[position];
					// On reaching the feed page after a bookmark was added, the host activity is
					// recreated. The flag is reset straight after, so one change causes one
					// recreate.
					if (position == _othertab && Helpers.Function.BookmarkAdded)
					{
						// recreate the hosting activity
						Task.Run(() =>
						{
							// Recreate is posted to the main thread; the outer Task.Run only
							// starts that post from a pool thread.
							MainThread.BeginInvokeOnMainThread(() =>
							{
								((Android.App.Activity)_that.Activity).Recreate();
							});
						});

						// Set again to false
						Helpers.Function.BookmarkAdded = false;
                                  
					}
				}
			}
			catch (Exception e)
			{
				// ignored
			}

			/* tab icons color */
			try
			{
				// Removes the tint from the previously selected tab before tinting the new one.
				_tabs?.GetTabAt(_oldPosition)?.Icon?.SetColorFilter(null);
				// API 29 and later use BlendModeColorFilter; older versions use the Color with
				// PorterDuff overload.
				if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
				{
					_tabs?.GetTabAt(position)?.Icon?.SetColorFilter(new BlendModeColorFilter(new Color(ContextCompat.GetColor(_intent ?? Platform.AppContext, Resource.Color.app_color)), BlendMode.SrcAtop));
				}
				else
				{
					_tabs?.GetTabAt(position)?.Icon?.SetColorFilter(new Color(ContextCompat.GetColor(_intent ?? Platform.AppContext, Resource.Color.app_color)), PorterDuff.Mode.SrcIn);
				}
			}
			catch (Exception exception)
			{
				// ignored
			}

			// Recorded last so the next call knows which tab to untint.
			_oldPosition = position;
		}
	}

	public class TabConfigurationStrategy : Java.Lang.Object, TabLayoutMediator.ITabConfigurationStrategy
	{
		private readonly Context _intent;

		public TabConfigurationStrategy(Context context)
		{
			_intent = context;
		}

		/// <summary>
		/// Position 0 gets the feed icon, tinted because it is the initially selected page;
		/// position 1 gets the bookmark icon untinted; other positions get no icon.
		/// </summary>
		public void OnConfigureTab(TabLayout.Tab tab, int position)
		{
			try
			{
				switch (position)
				{
					case 0:
						tab?.SetIcon(Resource.Drawable.ic_cuprun);
						if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
						{
							tab?.Icon?.SetColorFilter(new BlendModeColorFilter(new Color(ContextCompat.GetColor(_intent ?? Platform.AppContext, Resource.Color.app_color)), BlendMode.SrcAtop));
						}
						else
						{
							tab?.Icon?.SetColorFilter(new Color(ContextCompat.GetColor(_intent ?? Platform.AppContext, Resource.Color.app_color)), PorterDuff.Mode.SrcIn);
						}

						break;
					case 1:
						tab?.SetIcon(Resource.Drawable.ic_bookmark);
						break;
				}
			}
			catch (Exception e)
			{
				// ignored
			}
		}
	}



	// It's adapter like listAdapter
	public class ViewpagerAdapter : FragmentStateAdapter
	{

		/// <summary>
		/// The initial empty list is replaced by the constructor argument, which is the same list
		/// object NewsFragment fills.
		/// </summary>
		private List<Fragment> _listFragment = new List<Fragment>();

		public ViewpagerAdapter(FragmentActivity fragmentActivity, List<Fragment> list) : base(fragmentActivity)
		{
			_listFragment = list;
		}

		public override Fragment CreateFragment(int position)
		{
			// Returns the prebuilt instance at that position; a position outside 0 to Count-1
			// throws.
			return _listFragment?[position];
		}

		/// <summary>
		/// Follows the shared list, so the page count is whatever NewsFragment added: two here.
		/// </summary>
		public override int ItemCount => _listFragment.Count;
	}

}
