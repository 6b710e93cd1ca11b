/*
 * Shows a list of posts as cards in a RecyclerView and turns taps on a card, its options button
 * and its "more" button into screens, a share, speech or a bookmark change. GetItemViewType picks
 * the large or regular layout for each position, and OnCreateViewHolder inflates it and wires the
 * click handlers. Binding starts a thread-pool task that posts its work back to the main thread.
 * FillCards fills text, fonts and Glide images. FillHorizontalCrads decides whether the card also
 * shows a banner ad, a horizontal carousel filled by HrCards from cached or fetched lists, or
 * neither. The image, author and category memory fields are shared scratch values that bindings
 * and menu actions write and later read. The _cancelManager token is checked at bind time and
 * passed to every background task.
 */
using System.Collections;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Gms.Ads;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Com.Telerik.Widget.List;
using Cysharp.Text;
using DE.Hdodenhof.Circleimageview;
using Facebook.Shimmer;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using Google.Android.Material.TextView;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using Plugin.StoreReview;
using Wordpress.Activities;
using Wordpress.Fragments;
using Wordpress.Helpers;
using Wordpress.Models;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;
using Uri = System.Uri;

namespace Wordpress.Adapters;

/// <summary>
/// Items comes from the Telerik base adapter. Entries are expected to be RootObject posts, and code
/// that reads them uses "as RootObject", so other entries become null posts.
/// </summary>
public class RecycleAdapter : ListViewAdapter
{
	private readonly FragmentActivity _context;
	private readonly bool _showHorizontal;
	/// <summary>
	/// Its token stops new binds once cancellation is requested and is handed to each Task.Run
	/// started here.
	/// </summary>
	private readonly CancellationTokenSource _cancelManager = new();
	/// <summary>
	/// A position that gets a banner ad in addition to every multiple of 8.
	/// </summary>
	private readonly int _spaceBetweenAds;
	/// <summary>
	/// Scratch values shared by all bindings and the options menu. Each one is assigned just before
	/// queued main-thread work reads it through ToString, so the value read is whatever the field
	/// holds when that callback runs.
	/// </summary>
	private ReadOnlyMemory<char>? _feedImg;
	private ReadOnlyMemory<char>? _bigImg;
	private ReadOnlyMemory<char>? _authorImg;
	private ReadOnlyMemory<char>? _authorName;
	private ReadOnlyMemory<char>? _category;

	/// <summary>
	/// items may be null, in which case ItemCount reports 0. showHorizontal turns the category,
	/// video and author carousels on.
	/// </summary>
	public RecycleAdapter(FragmentActivity context, IList? items, int spaceBetweenAds, bool showHorizontal = true) :
		base(items)
	{
		_context = context;
		_spaceBetweenAds = spaceBetweenAds;
		_showHorizontal = showHorizontal;
	}

	public override int ItemCount => Items?.Count ?? 0;

	/// <summary>
	/// View type 1 inflates the large card and makes the whole card open the post. Any other type
	/// inflates the tablet layout when the screen width is at least 800 or the IBigCards preference
	/// is set, and the phone layout otherwise. For example, width 600 with IBigCards false gives
	/// MainCardPhone. In both branches the holder is a MyPost, so the cast below always succeeds.
	/// </summary>
	public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
	{
		ListViewHolder vh;
		View? cards;
		bool f = Function.Pref.GetBoolean("IBigCards", false);

		switch (viewType)
		{
			case 1:
				cards = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.RecycleLargeCard, parent, false);
				vh = new MyPost(cards);
				if (cards != null)
					cards.Click += (_, _) => { ShowDetails(vh.AbsoluteAdapterPosition, cards.FindViewById(Resource.Id.thumbnail)); };
				break;

			default:
				// The non-short-circuit | evaluates both operands; for bools the result is the
				// same as ||.
				int h = Function.ScreenWidth(_context) >= 800 | f ? Resource.Layout.MainCardTablet : Resource.Layout.MainCardPhone;
				cards = LayoutInflater.From(parent?.Context)?.Inflate(h, parent, false);
				vh = new MyPost(cards);
				var vClick = cards?.FindViewById<MaterialCardView>(Resource.Id.vClickHolder);
				if (vClick != null)
				{
					vClick.Click += (_, _) =>
					{
						ShowDetails(vh.AbsoluteAdapterPosition, vClick.FindViewById(Resource.Id.thumbnail));
					};
				}

				// btnMore belongs to the carousel row. Its handler passes the carousel title's
				// current text to ShowMore, which compares it with a fixed set of section titles.
				var m = cards?.FindViewById(Resource.Id.btnMore);
				var vTitle = cards?.FindViewById<MaterialTextView>(Resource.Id.hTitle);
				if (m != null)
				{
					m.Click += (_, _) =>
					{
						if (vTitle != null) ShowMore(vTitle.Text);
					};
				}

				break;
		}

		// The options button reads the holder's position at tap time, as the card clicks do.
		var o = ((MyPost)vh).MOptions;
		// A non-post entry gives a null RootObject, which ShowOptions receives as it is.
		if (o != null) o.Click += (_, _) => { ShowOptions(o, Items[vh.AbsoluteAdapterPosition] as RootObject); };
		return vh;
	}

	/// <summary>
	/// Returns at once without waiting. The work runs on a pool task that posts to the main thread,
	/// so the card is filled after this method returns. Once the token is cancelled, no further
	/// binds are queued.
	/// </summary>
	public override void OnBindListViewHolder(ListViewHolder holder, int position)
	{
		if (_cancelManager.Token.IsCancellationRequested) return;
		Task.Run(Action, _cancelManager.Token).ConfigureAwait(false);
		return;

		// Type 1 holders get the large-image card and their author avatar. All others get the
		// regular card plus the ad or carousel decision for their position.
		void Action()
		{
			void Method1()
			{
				FillCards(holder, 1);
				try
				{
					try
					{
						// The avatar query is cut after the first "?" and that tail is replaced
						// with "s=90". For example, "a/b?s=24&d=mm" gives tail "s=24&d=mm" and the
						// result "a/b?s=90". Without a "?", IndexOf gives -1, the tail becomes the
						// whole URL, and the result is just "s=90". A missing author or URL throws
						// and falls to the catch.
						RootObject? post = Items[holder.AbsoluteAdapterPosition] as RootObject;
						if (post != null)
							_authorImg = post.Embedded?.Author?[0].AvatarUrls?.Small?
								.Replace(post.Embedded.Author[0].AvatarUrls.Small.Substring(
									        post.Embedded.Author[0].AvatarUrls.Small.IndexOf("?",
										        StringComparison.Ordinal) + "?".Length), "s=90").AsMemory();
					}
					catch (Exception)
					{
						// Any failure while building the URL leaves the avatar resource value in
						// the shared field.
						_authorImg = _context?.GetString(Resource.Drawable.avatar).AsMemory();
					}
				}
				finally
				{
					try
					{
						// In a finally block, so a load is queued for every MyPost holder whether
						// or not a URL was built. The placeholder and error drawables cover a URL
						// that cannot be loaded.
						if (holder is MyPost ho)
						{
							RequestOptions? opt = new RequestOptions()
								.CenterCrop()
								.Placeholder(Resource.Drawable.avatar)
								.Error(Resource.Drawable.avatar);

							// _authorImg is read when this callback runs, not when it is queued.
							MainThread.BeginInvokeOnMainThread(() =>
							{
								Glide.With(_context ?? Platform.AppContext)
									.Load(_authorImg.ToString())
									.Apply(opt)
									.Into(ho.MAvatar);
							});
						}
					}
					catch (Exception)
					{
						// ignored
					}
				}
			}

			void Method()
			{
				FillCards(holder, 0);
				FillHorizontalCrads(holder, position);
			}

			// A null holder gives a null type and takes the regular-card branch.
			int? t = holder?.ItemViewType;
			if (t is 1) MainThread.BeginInvokeOnMainThread(Method1);
			else MainThread.BeginInvokeOnMainThread(Method);
		}
	}

	/// <summary>
	/// isFirst 1 selects the larger image sizes used by the large card. Text and fonts are applied
	/// in one main-thread callback. The image URL is chosen on the calling thread, and the Glide
	/// load is then queued after it.
	/// </summary>
	private void FillCards(RecyclerView.ViewHolder h, int isFirst = 0)
	{
		MyPost? holder = h as MyPost;
		try
		{
			// The position is read now. An index outside Items throws, the outer catch swallows
			// it, and the card keeps its old content.
			RootObject? p = Items[h.AbsoluteAdapterPosition] as RootObject;

			void Method()
			{
				// Font errors are swallowed so that the texts below are still set. Null post
				// fields are replaced by fixed fallback arguments.
				try
				{
					((TextView)holder.MTitle)?.SetTypeface(
						Function.GetFont(_context, "AlMohanad".AsMemory(),
							p?.Title?.Rendered), TypefaceStyle.Bold);
					((TextView)holder.MPubDate)?.SetTypeface(
						Function.GetFont(_context, "AlMohanad".AsMemory(), _context?.GetString(Resource.String.ArialCE)),
						TypefaceStyle.Bold);
					((TextView)holder.MAuthor)?.SetTypeface(
						Function.GetFont(_context, "AlMohanad".AsMemory(), p?.Embedded?.Author?[0].Name ?? "fr"),
						TypefaceStyle.Bold);
					((TextView)holder.MCategory)?.SetTypeface(
						Function.GetFont(_context, "Omar".AsMemory(),
							p?.Embedded?.WpTerm?[0][0].Name ?? "الحمد لله"), TypefaceStyle.Normal);
				}
				catch (Exception)
				{
					// ignored
				}


				// CompoundDrawableTintList exists from API 23, so older devices keep the default
				// icon tint. The author icon is only tinted in big-card mode.
				if ((int)Build.VERSION.SdkInt >= 23)
				{
					((TextView)holder.MPubDate).CompoundDrawableTintList =
						Android.Content.Res.ColorStateList.ValueOf(
							Android.Graphics.Color.ParseColor(_context?.GetString(Resource.Color.secondaryDarkColor)));

					if (Function.Pref.GetBoolean("IBigCards", false))
						((TextView)holder.MAuthor).CompoundDrawableTintList =
							Android.Content.Res.ColorStateList.ValueOf(
								Android.Graphics.Color.ParseColor(_context?.GetString(Resource.Color.secondaryDarkColor)));
				}

				// Entities are decoded before tags are stripped, so encoded tags are removed too.
				// "Tom &amp; <b>Jerry</b>" becomes "Tom & <b>Jerry</b>" and then "Tom & Jerry".
				// The lazy pattern with a 30 ms timeout limits the work; a timeout or any other
				// error shows "-".
				try
				{
					((TextView)holder.MTitle).Text = string.IsNullOrEmpty(p?.Title?.Rendered)
						? "-"
						: Regex.Replace(WebUtility.HtmlDecode(p.Title?.Rendered),
							"<.*?>", string.Empty,
							RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled |
							RegexOptions.NonBacktracking, TimeSpan.FromMilliseconds(30));
				}
				catch (Exception)
				{
					((TextView)holder.MTitle).Text = "-";
				}

				try
				{
					// TimeAgo gives a relative age. If it throws, the short date string is shown
					// instead.
					if (holder.MPubDate != null) ((TextView)holder.MPubDate).Text = Function.TimeAgo(p!.Date).ToString();
				}
				catch (Exception)
				{
					if (holder.MPubDate != null) ((TextView)holder.MPubDate).Text = p?.Date.ToShortDateString();
				}

				try
				{
					// A non-empty name is HTML-decoded after a fixed substring replacement. A
					// missing or empty name, or any error, uses the LocalAuthor string. The
					// finally then writes the label with one more fixed replacement.
					try
					{
						_authorName = !string.IsNullOrEmpty(p?.Embedded?.Author?[0].Name)
							? WebUtility.HtmlDecode(p.Embedded?.Author?[0].Name?.Replace("Test", "المحرر ")).AsMemory()
							: _context?.GetString(Resource.String.LocalAuthor).AsMemory();
					}
					catch (Exception)
					{
						_authorName =
							_context?.GetString(Resource.String.LocalAuthor).AsMemory();
					}
				}
				finally
				{
					((TextView)holder.MAuthor).Text =
						_authorName.ToString()?.Replace("Rami", "رامي");
				}

				// Names from the first term group are joined with "-". For example, "Sports" and
				// "World" give "Sports-World" at 12 characters, shown whole. When the raw join is
				// over 30 characters, the first 30 characters of the decoded join are shown with
				// "...". If decoding shortens the text below 30, Substring throws and "-" is
				// shown.
				try
				{
					// When the post has no terms, _category is not assigned here, and the label
					// shows whatever the field already holds.
					if (p?.Embedded?.WpTerm != null)
					{
						IEnumerable<string> data = p.Embedded.WpTerm[0].Select(cat => cat.Name);
						string[] dt = data as string[] ?? data.ToArray();
						var categories = ZString.Join("-",
							dt).Length > 30
							? WebUtility
								.HtmlDecode(ZString
									.Join("-", dt)).Substring(
									0, 30) + "..."
							: WebUtility.HtmlDecode(ZString.Join("-", dt));
						_category = categories.AsMemory();
					}
				}
				catch (Exception)
				{
					_category = "-".AsMemory();
				}
				finally
				{
					((TextView)holder.MCategory).Text = _category.ToString();
				}
			}

			// Only MyPost holders get their texts set. The image URL below is still chosen for any
			// holder.
			if (holder != null) MainThread.BeginInvokeOnMainThread(Method);

			string? f;
			try
			{
				try
				{
					// Regular cards without big-card mode take the thumbnail size, and if that is
					// null or empty they take the photo-thumb size. Large cards and big-card mode
					// take medium-large, falling back to full. An empty string counts as missing.
					if (isFirst != 1 && Function.Pref.GetBoolean("IBigCards", false) == false)
					{
						f = p?.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Thumbnail?.SourceUrl;
						_feedImg = f is { Length: > 0 }
							? p.Embedded.WpFeaturedmedia[0].MediaDetails?.Sizes?.Thumbnail?.SourceUrl.AsMemory()
							: p?.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.PhotoThumb?.SourceUrl.AsMemory();
					}
					else
					{
						f = p?.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.MediumLarge?.SourceUrl;
						_feedImg = f is { Length: > 0 }
							? p.Embedded.WpFeaturedmedia[0].MediaDetails?.Sizes?.MediumLarge?.SourceUrl.AsMemory()
							: p?.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Full?.SourceUrl.AsMemory();
					}
				}
				catch (Exception)
				{
					// If the size lookup throws, the full size is tried, then the media's own
					// source URL, and finally the placeholder resource value.
					try
					{
						_feedImg = p!.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Full?.SourceUrl.AsMemory();
					}
					catch (Exception)
					{
						f = p?.Embedded?.WpFeaturedmedia?[0].SourceUrl;
						_feedImg = f is { Length: > 0 }
							? p.Embedded.WpFeaturedmedia[0].SourceUrl.AsMemory()
							: _context?.GetString(Resource.Drawable.portrait_placeholder).AsMemory();
					}
				}
			}
			finally
			{
				// The image is loaded after every lookup path, successful or not. The same
				// drawable is set as placeholder and error image, so a missing or failed URL shows
				// it.
				try
				{
					if (holder != null)
						MainThread.BeginInvokeOnMainThread(() =>
						{
							RequestOptions? opt = new RequestOptions()
								.CenterCrop()
								.Placeholder(Resource.Drawable.portrait_placeholder)
								.Error(Resource.Drawable.portrait_placeholder);

							Glide.With(_context ?? Platform.AppContext)
								.Load(_feedImg.ToString())
								.Apply(opt)
								.Into(holder.MThumbnail);
						});
				}
				catch (Exception)
				{
					// ignored
				}
			}
		}
		catch (Exception)
		{
			// ignored
		}
	}

	/// <summary>
	/// async void, so callers do not wait for it. A shimmer shows while the list loads unless the
	/// carousel is already visible. A non-empty list builds the adapter matching adapterType. No
	/// connection, an empty or null list, or an exception hides the whole carousel row.
	/// </summary>
	private async void HrCards<T>(IDisposable holder, Task<List<T>> hrList, string adapterType, string title,
		ViewStates button)
	{
		ListViewAdapter adapter;
		try
		{
			if (holder is not MyPost hrHolder) return;

			if (hrHolder.HRecycle.Visibility != ViewStates.Visible)
				MainThread.BeginInvokeOnMainThread(() =>
				{
					hrHolder.ShimmerTwo.Visibility = ViewStates.Visible;
					hrHolder.ShimmerTwo.StartShimmer();
				});

			if (Function.IsNotConnected() == false)
			{
				// hrList has already been started by the caller. Task.Run unwraps it, and the
				// await waits for the fetch to finish.
				List<T> mylist = await Task.Run(() => hrList).ConfigureAwait(false);
				if (mylist != null && mylist.Count != 0)
					MainThread.BeginInvokeOnMainThread(() =>
					{
						hrHolder.ShimmerTwo?.StopShimmer();
						hrHolder.ShimmerTwo.Visibility = ViewStates.Gone;


						// "C" builds categories, "U" users and "V" videos. Any other letter falls
						// back to categories.
						adapter = adapterType switch
						{
							"C" => new CategoryAdapter(_context, mylist, -1),
							"U" => new UsersAdapter(_context, mylist, -1),
							"V" => new VideosAdapter(_context, mylist),
							_ => new CategoryAdapter(_context, mylist, -1),
						};

						LinearLayoutManager mLayoutManager;
						// Categories and users use a one-row horizontal grid, and InterceptTouch
						// keeps horizontal swipes inside the carousel. Videos use a two-column
						// vertical grid whose span sizes come from XSpanSizeLookup built with the
						// item count.
						if (adapterType != "V")
						{
							mLayoutManager = new GridLayoutManager(_context ?? Platform.AppContext, 1, GridLayoutManager.Horizontal,
								false);
							hrHolder.HRecycle.AddOnItemTouchListener(new InterceptTouch());
						}
						else
						{
							mLayoutManager = new GridLayoutManager(_context ?? Platform.AppContext, 2);
							((GridLayoutManager)mLayoutManager).SetSpanSizeLookup(new XSpanSizeLookup(mylist.Count));
						}

						// The adapter is set here, but the layout manager is attached in the later
						// callback together with the visibility changes.
						hrHolder.HRecycle.SetAdapter(adapter);
						try
						{
							hrHolder.HTitle?.SetTypeface(
								Function.GetFont(
									_context, "Omar".AsMemory(),
									_context?.GetString(Resource.String.Categories)),
								TypefaceStyle.Bold);
							hrHolder.HButton?.SetTypeface(
								Function.GetFont(
									_context, "Omar".AsMemory(),
									_context?.GetString(Resource.String.FontBold)),
								TypefaceStyle.Bold);
						}
						catch (Exception)
						{
							// ignored
						}

						// Posted again, so it runs after the current main-thread callback has
						// finished.
						MainThread.BeginInvokeOnMainThread(() =>
						{
							hrHolder.HTitle.Text = title;
							hrHolder.HButton.Visibility = button;

							hrHolder.HTitle.Visibility = ViewStates.Visible;
							hrHolder.HRecycle.Visibility = ViewStates.Visible;

							hrHolder.HRecycle.SetLayoutManager(mLayoutManager);
							hrHolder.HRecycle.HasFixedSize = true;
						});
					});
				else
					MainThread.BeginInvokeOnMainThread(() =>
					{
						hrHolder.ShimmerTwo?.StopShimmer();
						hrHolder.HLinear.Visibility = ViewStates.Gone;
					});
			}
			else
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					hrHolder.ShimmerTwo?.StopShimmer();
					hrHolder.HLinear.Visibility = ViewStates.Gone;
				});
			}
		}
		catch (Exception)
		{
			// The holder is checked again because this catch may run before the pattern match at
			// the top.
			MainThread.BeginInvokeOnMainThread(() =>
			{
				if (holder is not MyPost hrHolder) return;
				hrHolder.ShimmerTwo?.StopShimmer();
				hrHolder.HLinear.Visibility = ViewStates.Gone;
			});
		}
	}

	/// <summary>
	/// The checks run in order, and the first match wins. Multiples of 8 show a banner ad, then
	/// _spaceBetweenAds also shows one. Otherwise position 1 on phone widths (under 800) and
	/// positions 2 (at least 800) and 3 (over 1200) start the category carousel. Position 11 starts
	/// videos and position 21 starts authors. For example, position 16 always shows an ad, even
	/// when it also matches _spaceBetweenAds.
	/// </summary>
	private void FillHorizontalCrads(IDisposable holder, int position)
	{
		var hholder = holder as MyPost;

		if (position % 8 == 0)
		{
			// This method runs inside a main-thread callback, so the ad is requested on the main
			// thread. A null holder passes a null ad view to AddBannerAd before the return.
			Function.AddBannerAd(hholder?.MAdView);
			if (hholder == null) return;
			MainThread.BeginInvokeOnMainThread(() =>
			{
				hholder.MAdCard.Visibility = ViewStates.Visible;
				hholder.HLinear.Visibility = ViewStates.Gone;
			});
			return;
		}

		if (position == _spaceBetweenAds)
		{
			if (hholder == null) return;
			MainThread.BeginInvokeOnMainThread(() =>
			{
				Function.AddBannerAd(hholder.MAdView);
				hholder.MAdCard.Visibility = ViewStates.Visible;
				hholder.HLinear.Visibility = ViewStates.Gone;
			});
			return;
		}

		switch (position)
		{
			case 1 when Function.ScreenWidth(_context) < 800 && _showHorizontal:
				if (hholder != null)
					MainThread.BeginInvokeOnMainThread(() =>
					{
						hholder.HLinear.Visibility = ViewStates.Visible;
						hholder.MAdCard.Visibility = ViewStates.Gone;
					});

				try
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						// The main-thread callback starts a pool task, which starts the fetch and
						// hands it to HrCards. HrCards is async void, so it returns at its first
						// await.
						Task.Run(() =>
						{
							HrCards(holder,
								Task.Run(FetchCategoriesAsync, _cancelManager.Token),
								"C", _context?.GetString(Resource.String.Categories), ViewStates.Visible);
						}, _cancelManager.Token).ConfigureAwait(false);
					});
				}
				catch (Exception)
				{
					// ignored
				}

				return;

			// Needs today to be strictly after ShowVidsDate, and a wide enough screen is not
			// required. The title and button are hidden while loading; HrCards shows them again
			// once the list arrives.
			case 11 when _showHorizontal && DateTime.Now.Date > Function.ShowVidsDate:
				if (hholder == null) return;
				if (hholder.HRecycle.Visibility != ViewStates.Visible)
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						hholder.HButton.Visibility = ViewStates.Gone;
						hholder.HTitle.Visibility = ViewStates.Gone;
						hholder.HLinear.Visibility = ViewStates.Visible;
						hholder.MAdCard.Visibility = ViewStates.Gone;
						hholder.ShimmerTwo.Visibility = ViewStates.Visible;
						hholder.ShimmerTwo.StartShimmer();
					});
				}

				MainThread.BeginInvokeOnMainThread(() =>
				{
					Task.Run(() =>
					{
						HrCards(hholder,
							Task.Run(FetchVideosAsync, _cancelManager.Token),
							"V", _context?.GetString(Resource.String.Videos), ViewStates.Visible);
					}, _cancelManager.Token).ConfigureAwait(false);
				});

				return;

			// Also requires the Function.ShowUsers switch.
			case 21 when Function.ScreenWidth(_context) < 800 && _showHorizontal && Function.ShowUsers:
				if (hholder == null) return;
				MainThread.BeginInvokeOnMainThread(() =>
				{
					hholder.HLinear.Visibility = ViewStates.Visible;
					hholder.MAdCard.Visibility = ViewStates.Gone;
				});

				MainThread.BeginInvokeOnMainThread(() =>
				{
					Task.Run(() =>
					{
						HrCards(hholder,
							Task.Run(FetchUsersAsync, _cancelManager.Token),
							"U", _context?.GetString(Resource.String.Authors), ViewStates.Visible);
					}, _cancelManager.Token).ConfigureAwait(false);
				});

				return;

			case 2 when Function.ScreenWidth(_context) >= 800 && _showHorizontal:
				if (hholder != null)
					MainThread.BeginInvokeOnMainThread(() =>
					{
						hholder.HLinear.Visibility = ViewStates.Visible;
						hholder.MAdCard.Visibility = ViewStates.Gone;
					});

				MainThread.BeginInvokeOnMainThread(() =>
				{
					Task.Run(() =>
					{
						HrCards(holder,
							Task.Run(FetchCategoriesAsync, _cancelManager.Token),
							"C", _context?.GetString(Resource.String.Categories), ViewStates.Visible);
					}, _cancelManager.Token).ConfigureAwait(false);
				});

				return;

			case 3 when Function.ScreenWidth(_context) > 1200 && _showHorizontal:
				if (hholder != null)
					MainThread.BeginInvokeOnMainThread(() =>
					{
						hholder.HLinear.Visibility = ViewStates.Visible;
						hholder.MAdCard.Visibility = ViewStates.Gone;
					});

				MainThread.BeginInvokeOnMainThread(() =>
				{
					Task.Run(() =>
					{
						HrCards(holder,
							Task.Run(FetchCategoriesAsync, _cancelManager.Token),
							"C", _context?.GetString(Resource.String.Categories), ViewStates.Visible);
					}, _cancelManager.Token).ConfigureAwait(false);
				});

				return;
		}

		// Any position without an ad or a carousel hides both rows, so a recycled holder does not
		// keep an ad or carousel from its earlier position.
		if (hholder != null)
			MainThread.BeginInvokeOnMainThread(() =>
			{
				hholder.HLinear.Visibility = ViewStates.Gone;
				hholder.MAdCard.Visibility = ViewStates.Gone;
			});
	}

	/// <summary>
	/// Type 1 is the large card and type 2 the regular card. At width 500 only position 0 is large.
	/// At width 900 positions 0 and 1 are large, and at width 1300 positions 0, 1 and 2 are large.
	/// The first case 1 guard is covered by the second, since any width over 1200 is also at least
	/// 800.
	/// </summary>
	public override int GetItemViewType(int position)
	{
		switch (position)
		{
			//  For first item will be full or half
			case 0:
				return 1;

			case 1 when Function.ScreenWidth(_context) > 1200:
			case 1 when Function.ScreenWidth(_context) >= 800:
			//  For second item will be largest (full)
			case 2 when Function.ScreenWidth(_context) > 1200:
				return 1;

			//   For Other items will be single (Half)
			default:
				return 2;
		}
	}

	/// <summary>
	/// With ISwipeRight set, NewsSlider opens with the position as a string, and any failure falls
	/// through to the detail screen. Otherwise each RssDetails extra is filled with its own
	/// fallback chain. The screen then starts with a shared-element transition from transImage, or
	/// without one if that fails.
	/// </summary>
	private void ShowDetails(int position, View transImage)
	{
		if (Function.Pref != null && Function.Pref.GetBoolean("ISwipeRight", false))
		{
			try
			{
				Intent intent = new Intent(_context ?? Platform.AppContext, typeof(NewsSlider));
				intent.PutExtra("ActiclePosition", position.ToString());
				_context?.StartActivity(intent);
				return;
			}
			catch (Exception)
			{
			}
		}

		try
		{
			// An index outside Items, such as -1 from a detached holder, throws and ends in a
			// toast showing the exception message.
			RootObject? p = Items[position] as RootObject;

			Intent intent = new Intent(_context, typeof(RssDetails));

			try
			{
				// Uses the same decode-then-strip rule as the card title. If it fails, the raw
				// title is sent, and if that fails too, the NewsTitle string.
				intent.PutExtra("Title", Regex.Replace(WebUtility.HtmlDecode(p?.Title?.Rendered), "<.*?>", string.Empty,
					RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled |
					RegexOptions.NonBacktracking, TimeSpan.FromMilliseconds(30)));
			}
			catch (Exception)
			{
				try
				{
					intent.PutExtra("Title", p?.Title?.Rendered);
				}
				catch (Exception)
				{
					intent.PutExtra("Title", _context?.GetString(Resource.String.NewsTitle));
				}
			}

			//------------------------------

			try
			{
				intent.PutExtra("Description", p?.Content?.Rendered);
			}
			catch (Exception)
			{
				intent.PutExtra("Description", _context?.GetString(Resource.String.NewsTitle));
			}

			//-------------------------------

			try
			{
				// Gives a two-digit day, abbreviated month and four-digit year in the current
				// culture. Each fallback tries a simpler format, ending in "-".
				intent.PutExtra("PubDate", p?.Date.ToString("dd MMM yyyy"));
			}
			catch (Exception)
			{
				try
				{
					intent.PutExtra("PubDate", p?.Date.ToShortDateString());
				}
				catch (Exception)
				{
					try
					{
						intent.PutExtra("PubDate", p?.Date.ToString(CultureInfo.InvariantCulture));
					}
					catch (Exception)
					{
						intent.PutExtra("PubDate", "-");
					}
				}
			}

			//--------------------------

			try
			{
				intent.PutExtra("PostId", Convert.ToString(p?.Id.ToString()!));
			}
			catch (Exception)
			{
				intent.PutExtra("PostId", "0");
			}

			//-------------------------------	

			try
			{
				// Category takes the first term name, or "-" when it is blank. CategoryId takes
				// the first category id, or "0". If either lookup throws, both are set to "-".
				intent.PutExtra("Category",
					string.IsNullOrWhiteSpace(p?.Embedded?.WpTerm?[0][0].Name) ? "-" : p.Embedded?.WpTerm?[0][0].Name);
				intent.PutExtra("CategoryId",
					string.IsNullOrEmpty(p?.Categories?[0].ToString()) ? "0" : p.Categories?[0].ToString());
			}
			catch (Exception)
			{
				intent.PutExtra("Category", "-");
				intent.PutExtra("CategoryId", "-");
			}

			{
				//-------------------------

				try
				{
					// Unlike the card label, the name sent here is neither HTML-decoded nor
					// altered by the fixed replacements.
					_authorName =
						string.IsNullOrEmpty(p?.Embedded?.Author?[0].Name)
							? _context?.GetString(Resource.String.LocalAuthor).AsMemory()!
							: p.Embedded.Author[0].Name.AsMemory();
				}
				catch (Exception)
				{
					_authorName = _context?.GetString(Resource.String.LocalAuthor).AsMemory()!;
				}
				finally
				{
					intent.PutExtra("Author", _authorName.ToString());
				}

				//-------------------------------

				try
				{
					// The avatar URL is passed unchanged, without the "s=90" rewrite the cards
					// apply.
					if (p != null)
						_authorImg = p.Embedded?.Author?[0].AvatarUrls?.Small.AsMemory();
				}
				catch (Exception)
				{
					_authorImg = _context?.GetString(Resource.Drawable.avatar).AsMemory()!;
				}
				finally
				{
					intent.PutExtra("AuthorImage", _authorImg.ToString());
				}

				//-------------------------------

				try
				{
					// Medium-large is preferred, then full. If that lookup throws, medium is
					// tried, then the media source URL, and finally the placeholder resource
					// value.
					if (p != null)
					{
						string? f = p.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.MediumLarge?.SourceUrl;
						_bigImg = f is { Length: > 0 }
							? p.Embedded.WpFeaturedmedia[0].MediaDetails?.Sizes?.MediumLarge?.SourceUrl.AsMemory()!
							: p.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Full?.SourceUrl.AsMemory();
					}
				}
				catch (Exception)
				{
					try
					{
						if (p != null)
						{
							string? k = p.Embedded?.WpFeaturedmedia?[0].MediaDetails?.Sizes?.Medium?.SourceUrl;
							_bigImg = k is { Length: > 0 }
								? p.Embedded.WpFeaturedmedia[0].MediaDetails?.Sizes?.Medium?.SourceUrl.AsMemory()!
								: p.Embedded?.WpFeaturedmedia?[0].SourceUrl.AsMemory();
						}
					}
					catch (Exception)
					{
						_bigImg = Platform.AppContext.GetString(Resource.Drawable.portrait_placeholder).AsMemory();
					}
				}
				finally
				{
					intent.PutExtra("ImageFeed", _bigImg.ToString());
				}

				//-------------------------------   

				try
				{
					// Pairs transImage with the name "PicImage" for the scene transition. If
					// building the options or starting with them throws, the same intent is
					// started again without animation.
					ActivityOptionsCompat? options = ActivityOptionsCompat.MakeSceneTransitionAnimation(_context, transImage, "PicImage");
					_context?.StartActivity(intent, options!.ToBundle());
				}
				catch (Exception)
				{
					_context?.StartActivity(intent);
				}
			}
		}
		catch (Exception ex)
		{
			MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)?.Show(); });
		}
	}

	/// <summary>
	/// txt is compared with a fixed set of section titles in several languages. A match picks the
	/// Videos, Categories or Users fragment and sets the activity title. The fragment is then added
	/// to the container and the back stack, so Back returns to the list.
	/// </summary>
	private void ShowMore(string txt)
	{
		AndroidX.Fragment.App.Fragment? fr = null;
		switch (txt)
		{
			case "صوت وصورة":
			case "Videos":
			case "Vidéos":
			case "الفيديوهات":
				fr = new Videos();
				_context.Title = _context?.GetString(Resource.String.Videos);
				break;

			case "التصنيفات":
			case "Categories":
			case "Catégories":
				fr = new Categories();
				_context.Title = _context?.GetString(Resource.String.Categories);
				break;

			case "الكتاب":
			case "Authors":
			case "Auteurs":
				fr = new Users();
				_context.Title = _context?.GetString(Resource.String.Authors);
				break;
		}

		try
		{
			MainThread.BeginInvokeOnMainThread(() => { _context?.SupportFragmentManager.BeginTransaction().Add(Resource.Id.container, fr!)?.AddToBackStack(null)?.Commit(); });
		}
		catch (Exception ex)
		{
			MainThread.BeginInvokeOnMainThread(() => { Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)?.Show(); });
		}
	}

	/// <summary>
	/// Both card layouts share this holder. FindViewById returns null for any id that is not in the
	/// inflated layout, so each property can be null.
	/// </summary>
	private class MyPost : ListViewHolder
	{
		public MyPost(View? view) : base(view)
		{
			MThumbnail = view?.FindViewById<ImageView>(Resource.Id.thumbnail);
			MAvatar = view?.FindViewById<CircleImageView>(Resource.Id.itemAvatar);
			MTitle = view?.FindViewById<MaterialTextView>(Resource.Id.itemTitle);
			MAuthor = view?.FindViewById<MaterialTextView>(Resource.Id.itemAuthor);
			MCategory = view?.FindViewById<MaterialTextView>(Resource.Id.itemCategoryTitle);
			MPubDate = view?.FindViewById<MaterialTextView>(Resource.Id.itemPubDate);
			MOptions = view?.FindViewById<ImageButton>(Resource.Id.itemOptions);
			MAdCard = view?.FindViewById<MaterialCardView>(Resource.Id.ad_view_card);
			// The ad view is looked up only inside the ad card.
			if (MAdCard != null) MAdView = ((View)MAdCard)?.FindViewById<AdView>(Resource.Id.ad_view);

			HLinear = view?.FindViewById<LinearLayout>(Resource.Id.hLinear);
			HTitle = view?.FindViewById<MaterialTextView>(Resource.Id.hTitle);
			HRecycle = view?.FindViewById<RecyclerView>(Resource.Id.hRecycle);
			HButton = view?.FindViewById<MaterialButton>(Resource.Id.btnMore);
			ShimmerTwo = view?.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmerEffectTwo);
		}

		public ImageView? MThumbnail { get; }
		public CircleImageView? MAvatar { get; }
		public MaterialTextView? MTitle { get; }
		public MaterialTextView? MAuthor { get; }
		public MaterialTextView? MCategory { get; }
		public MaterialTextView? MPubDate { get; }
		public ImageButton? MOptions { get; }
		public MaterialCardView? MAdCard { get; }
		public AdView? MAdView { get; }
		public MaterialTextView? HTitle { get; }
		public MaterialButton? HButton { get; }
		public RecyclerView? HRecycle { get; }
		public LinearLayout? HLinear { get; }
		public ShimmerFrameLayout? ShimmerTwo { get; }
	}

	private class InterceptTouch : Object, RecyclerView.IOnItemTouchListener
	{
		/// <summary>
		/// Where the current gesture began. Later move events compare against it. For example, down
		/// at (100,200) and a move to (140,210) gives dx 40 against dy 10, which counts as a
		/// horizontal drag.
		/// </summary>
		private float _downX, _downY;

		public bool OnInterceptTouchEvent(RecyclerView? rv, MotionEvent e)
		{
			try
			{
				// A horizontal drag (farther across than down from where it began) asks the parent
				// not to intercept, so the outer list does not scroll while the carousel is swiped;
				// a vertical drag is left to the outer list. The event itself is never consumed.
				if (e.Action == MotionEventActions.Down) (_downX, _downY) = (e.GetX(), e.GetY());
				else if (e.Action == MotionEventActions.Move && System.Math.Abs(e.GetX() - _downX) > System.Math.Abs(e.GetY() - _downY))
					rv?.Parent?.RequestDisallowInterceptTouchEvent(true);
				else return false;
			}
			catch (Exception)
			{
				return false;
			}

			return false;
		}

		/// <summary>
		/// Nothing to react to, because this listener never takes over events.
		/// </summary>
		public void OnRequestDisallowInterceptTouchEvent(bool disallow)
		{
		}

		/// <summary>
		/// RecyclerView only calls this after OnInterceptTouchEvent returns true, and it always
		/// returns false here.
		/// </summary>
		public void OnTouchEvent(RecyclerView recyclerView, MotionEvent @event)
		{
		}
	}

	/// <summary>
	/// async void. It first awaits the count of saved entries for this post id; a count above 0
	/// means the post is bookmarked. Menu setup, item handlers, the bookmark relabel and showing
	/// the popup all run in one main-thread callback. Each step's errors appear as a toast without
	/// stopping the steps after it.
	/// </summary>
	private async void ShowOptions(View v, RootObject? p)
	{
		if (v == null) return;

		int count = await Database.CheckExistAsync(p?.Id.ToString()).ConfigureAwait(false);
		PopupMenu popup = new PopupMenu(_context ?? Platform.AppContext, v);

		await Task.Run(() =>
		{
			MainThread.BeginInvokeOnMainThread(() =>
			{
				popup.Inflate(Resource.Menu.popupMenu);
				try
				{
					// Uses reflection on the private mPopup helper to call setForceShowIcon(true)
					// so the menu items show their icons. If this fails, a toast appears and the
					// menu still opens without icons.
					var field = popup.Class.GetDeclaredField("mPopup");
					field.Accessible = true;
					var popupHelper = field.Get(popup);
					popupHelper?.Class.GetDeclaredMethod("setForceShowIcon", Java.Lang.Boolean.Type)?.Invoke(
						popupHelper, true);
				}
				catch (Exception ex)
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)
							?.Show();
					});
				}

				try
				{
					// count is captured when the menu opens, so the save item toggles based on the
					// state at that moment.
					popup.MenuItemClick += async (_, args) =>
					{
						switch (args?.Item?.ItemId)
						{
							case Resource.Id.copy_text:
								try
								{
									// Shares the site's query-string post link built from the Site
									// string and the post id, with the raw rendered title.
									Function.ShareAppFunction(
										_context ?? Platform.AppContext, type: 0,
										articleLink: $"{_context?.GetString(Resource.String.Site)}/?p={p.Id}",
										title: p?.Title?.Rendered);
								}
								catch (Exception)
								{
									// ignored
								}
								finally
								{
									popup.Dismiss();
								}

								break;
							case Resource.Id.action_speaker:
								try
								{
									Bundle bundle = new Bundle();
									bundle.PutString("postTitle", p?.Title?.Rendered);
									bundle.PutString("postContent", p?.Content?.Rendered);
									Speech speechFragment = new Speech
									{
										Arguments = bundle
									};
									speechFragment.Show(_context?.SupportFragmentManager!, speechFragment.Tag);
								}
								catch (Exception)
								{
									// ignored
								}
								finally
								{
									popup.Dismiss();
								}

								break;
							case Resource.Id.save_post:
								try
								{
									// An already saved post is removed by the key found for its
									// id. A failed delete sends the stack trace by email. Either
									// way the "not added" toast appears and BookmarkAdded becomes
									// false. The return still runs the finally, which dismisses
									// the popup.
									if (count > 0)
									{
										try
										{
											await Database.DeleteOneAsync((await Database.GetKeyByPostIdAsync(p!.Id.ToString()!)
												.ConfigureAwait(false))).ConfigureAwait(false);
										}
										catch (Exception ex)
										{
											await Task.Run(() => Function.SendEmail(_context,
												"تطبيق الأخبار + App Error", ex.StackTrace)).ConfigureAwait(false);
										}

										MainThread.BeginInvokeOnMainThread(() =>
										{
											Toast.MakeText(_context ?? Platform.AppContext,
													Resource.String.BookMarkNotAdded, ToastLength.Long)
												?.Show();
										});
										Function.BookmarkAdded = false;
										return;
									}

									// A new bookmark uses the media's own source URL, not a size
									// variant, and "-" when there is no category name.
									_feedImg = p?.Embedded?.WpFeaturedmedia?[0].SourceUrl.AsMemory();
									var
										category = (ReadOnlyMemory<char>?)(p?.Embedded?.WpTerm?[0][0].Name ?? "-").AsMemory();

									// With no terms, the id string is null, and AsMemory on null
									// gives empty memory, so CategoryId is saved as an empty
									// string.
									var catId =
										(ReadOnlyMemory<char>?)(p?.Embedded?.WpTerm?[0][0].Id.ToString())
										.AsMemory();

									// HtmlDecode returns null for a null name, which selects the
									// LocalAuthor string.
									_authorName = (WebUtility.HtmlDecode(p?.Embedded?.Author?[0].Name) ??
									              _context?.GetString(Resource.String.LocalAuthor)).AsMemory();
									try
									{
										// Uses the same rewrite as the cards: everything after the
										// first "?" is replaced with "s=90".
										_authorImg = p?.Embedded?.Author?[0]?.AvatarUrls?.Small.Replace(
											p.Embedded.Author[0].AvatarUrls.Small[
												(p.Embedded.Author[0].AvatarUrls.Small.IndexOf("?",
													StringComparison.Ordinal) + "?".Length)..], "s=90").AsMemory();
									}
									catch (Exception)
									{
										_authorImg = _context.GetString(Resource.Drawable.avatar).AsMemory();
									}

									await Database.AddFavoriteAsync(new Database.Favorites
										{
											Title = p?.Title?.Rendered,
											Image = _feedImg.ToString(),
											Content = p?.Content?.Rendered,
											Author = _authorName.ToString(),
											AuthorPic = _authorImg.ToString(),
											PostId = p.Id.ToString(),
											Category = category.ToString(),
											CategoryId = catId.ToString(),
											Published = p.Date
										})
										.ConfigureAwait(false);

									MainThread.BeginInvokeOnMainThread(() =>
									{
										Toast.MakeText(_context ?? Platform.AppContext,
												Resource.String.AddBookmark, ToastLength.Long)
											?.Show();
									});
									Function.BookmarkAdded = true;
								}
								catch (Exception)
								{
									// ignored
								}
								finally
								{
									popup.Dismiss();
								}

								break;
						}
					};
				}
				catch (Exception ex)
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)
							?.Show();
					});
				}

				try
				{
					if (count > 0)
					{
						// Only the second menu item is relabeled to "remove" with the filled
						// bookmark icon, which matches the count check in the handler.
						popup.Menu.GetItem(1)?.SetIcon(Resource.Drawable.ic_bookmark);
						popup.Menu.GetItem(1)?.SetTitle(Resource.String.RemoveBookmark);
					}
				}
				catch (Exception ex)
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)
							?.Show();
					});
				}

				try
				{
					// Aligns the popup to the end edge of its anchor view.
					popup.Gravity = (int)GravityFlags.End;
					popup.Show();
				}
				catch (Exception ex)
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)
							?.Show();
					});
				}
			});
		}).ConfigureAwait(false);
	}

	/// <summary>
	/// Where is lazy, so Contains is checked as each element is reached, after earlier elements
	/// were added. For example, Items [B] and list [A, B, A] add A once. The work is synchronous,
	/// and a completed task is returned.
	/// </summary>
	public Task AddItemsAsync(List<RootObject> list)
	{
		// Contains uses the list's equality for RootObject, and items are added on the caller's
		// (main) thread, before its NotifyLoadingFinished shows them.
		foreach (RootObject t in list.Where(t => !Items.Contains(t)))
			Items.Add(t);
		return Task.CompletedTask;
	}


	/// <summary>
	/// A non-empty cached list under the Site + "/Categories" key is returned at once. An empty or
	/// missing entry fetches page 1 with the PostLimits preference (10 by default), caches the
	/// result with a lifetime argument of 15, and returns it.
	/// </summary>
	private async Task<List<EmbeddedWpTerm>> FetchCategoriesAsync()
	{
		List<EmbeddedWpTerm>? catList = await CacheAdapter.Get<List<EmbeddedWpTerm>>(
			_context?.GetString(Resource.String.Site) + "/Categories").ConfigureAwait(false);

		if (catList != null && catList.Count > 0) return catList;

		var categoryList = await GetJson.GetCategoriesAsync(context: _context, pageIndex: 1,
			Function.Pref?.GetInt("PostLimits", 10)).ConfigureAwait(false);

		await Function.AddToCacheAsync(_context?.GetString(Resource.String.Site) + "/Categories", categoryList,
			15).ConfigureAwait(false);

		return categoryList;
	}

	/// <summary>
	/// Same cache-then-fetch flow as categories, under the Site + "/Users" key. The fetch passes
	/// fixed ordering and filter arguments.
	/// </summary>
	private async Task<List<EmbeddedAuthor>> FetchUsersAsync()
	{
		List<EmbeddedAuthor>? userList = await CacheAdapter.Get<List<EmbeddedAuthor>>(
			$"{_context?.GetString(Resource.String.Site)}/Users").ConfigureAwait(false);

		if (userList != null && userList.Count > 0) return userList;

		var userResult = await GetJson.GetUsersAsync(_context, 1, Function.Pref?.GetInt("PostLimits", 10), "id", null,
				"238")
			.ConfigureAwait(false);

		await Function.AddToCacheAsync(_context?.GetString(Resource.String.Site) + "/Users", userResult, 15)
			.ConfigureAwait(false);

		return userResult;
	}

	/// <summary>
	/// Returns at most 5 video entries. The cache key is built from the LocalAuthor string plus
	/// "/Videos".
	/// </summary>
	private async Task<List<Entry>> FetchVideosAsync()
	{

		ReadOnlyMemory<char> site = (_context?.GetString(Resource.String.LocalAuthor) + "/Videos").AsMemory();
		YoutubeRoot? yt = await CacheAdapter.Get<YoutubeRoot?>($"{site}").ConfigureAwait(false);

		// The pattern needs yt, feed and entry to be non-null and at least one entry present.
		if (yt is { feed.entry.Count: > 0 })
			return yt.feed.entry.Take(5).ToList();

		YoutubeRoot? videosList = await Task.Run(() => GetJson.GetVideosAsync(_context)).ConfigureAwait(false);

		try
		{
			// The fetched feed is stored for 10 days only when no entry exists or the old one has
			// expired, and expired entries are then purged. Any cache error is swallowed and the
			// fetched list is still returned.
			if (!await CacheAdapter.Exists($"{site}").ConfigureAwait(false) ||
			    await CacheAdapter.IsExpired($"{site}").ConfigureAwait(false))
			{
				CacheAdapter.Add($"{site}", videosList, TimeSpan.FromDays(10));
				CacheAdapter.EmptyExpired();
			}
		}
		catch (Exception)
		{
		}

		// A null feed at any level gives a null result.
		return videosList?.feed?.entry?.Take(5).ToList();
	}

}
