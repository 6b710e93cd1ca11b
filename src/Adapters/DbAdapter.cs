/*
 * Binds saved favourite posts to a Telerik list as cards and turns taps into actions. Each holder
 * is built once with a layout chosen by the IBigCards preference. Its tap handlers look up the
 * item at tap time. The dismiss button asks for confirmation through a DialogListener that holds
 * the favourite's Id, and the card opens the post in RssDetails with the thumbnail as a shared
 * element. Binding fills fonts, icon tints, text, date and image, and most of these steps are
 * guarded on their own so one failure leaves the rest in place.
 */
using System.Collections;
using System.Globalization;
using System.Net;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Com.Telerik.Widget.List;
using Google.Android.Material.Card;
using Google.Android.Material.TextView;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Helpers;

namespace Wordpress.Adapters;

public class DbAdapter : ListViewAdapter
{
    private readonly Android.App.Activity _activity;
    /// <summary>
    /// The fragment is handed to each DialogListener. The activity supplies strings, fonts, Glide
    /// and navigation.
    /// </summary>
    private readonly AndroidX.Fragment.App.Fragment _f;

    public DbAdapter(AndroidX.Fragment.App.Fragment f, Android.App.Activity context, IList items) : base(items)
    {
        _f = f;
        _activity = context;
    }

    /// <summary>
    /// Reports zero when no list has been given.
    /// </summary>
    public override int ItemCount => Items?.Count ?? 0;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        // A true IBigCards preference picks FavoriteCard, and false or unset picks FavoriteCard2.
        var id = Function.Pref.GetBoolean("IBigCards", false) ? Resource.Layout.FavoriteCard : Resource.Layout.FavoriteCard2;
        var vh = new FavoritePost(LayoutInflater.From(parent?.Context)?.Inflate(id, parent, false));
        // Handlers are added once per holder and read its position at tap time, so a holder bound
        // again opens or deletes the favourite it shows now.
        vh.MOptions.Click += (_, _) =>
        {
            try
            {
                // If the holder has no adapter position (-1), the index throws and the catch drops
                // the tap. An item that is not a Favorites becomes null and fails the same way at
                // p.Id.
                var p = Items[vh.AbsoluteAdapterPosition] as Database.Favorites;
                // Wraps the activity in the alert dialog theme so the confirmation dialog is drawn
                // with it.
                Context ctx = new ContextThemeWrapper(_activity, Resource.Style.MyAlertDialogTheme);
                ctx ??= _activity;
                // Only the favourite's Id is passed on, and the listener deletes by it once the
                // positive button is chosen.
                Function.ShowDialog(ctx, _activity?.GetString(Resource.String.warning).AsMemory(), _activity?.GetString(Resource.String.yes_ques).AsMemory(), new DialogListener(_f, _activity, p.Id));
            }
            catch (Exception)
            {
                //ignore
            }
        };

        vh.MCard.Click += (_, _) =>
        {
            // Passes the thumbnail view so the detail screen can animate from it.
            ShowDetails(vh.AbsoluteAdapterPosition, vh.MThumbnail);
        };
        return vh;
    }

    public override void OnBindListViewHolder(ListViewHolder holder, int position)
    {
        var p = Items[position] as Database.Favorites;
        if (holder is not FavoritePost myHolder)
        {
            return;
        }

        try
        {
            myHolder.MTitle?.SetTypeface(Function.GetFont(_activity, "AlMohanad".AsMemory(), "ar"), TypefaceStyle.Bold);
            myHolder.MPubDate?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), "ar"), TypefaceStyle.Bold);
            myHolder.MAuthor?.SetTypeface(Function.GetFont(_activity, "AlMohanad".AsMemory(), "ar"), TypefaceStyle.Bold);
            myHolder.MCategory?.SetTypeface(Function.GetFont(_activity, "Omar".AsMemory(), "ar"), TypefaceStyle.Bold);
        }
        catch (Exception)
        {
            //ignore
        }

        // CompoundDrawableTintList is available from API 23, so older devices skip this tinting.
        if ((int)Build.VERSION.SdkInt >= 23)
        {
            myHolder.MPubDate.CompoundDrawableTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(_activity?.GetString(Resource.Color.teal)));
            myHolder.MAuthor.CompoundDrawableTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(_activity?.GetString(Resource.Color.red)));
        }

        myHolder.MOptions.SetImageResource(Resource.Drawable.ic_action_dismiss);
        try
        {
            // HTML entities in these fields are decoded for display, so &amp; shows as &.
            myHolder.MTitle.Text = WebUtility.HtmlDecode(p?.Title);
            myHolder.MAuthor.Text = WebUtility.HtmlDecode(p?.Author);
            myHolder.MCategory.Text = WebUtility.HtmlDecode(p?.Category);
        }
        catch (Exception)
        {
            //ignore
        }

        try
        {
            // Shows relative time, and if converting or formatting throws, the plain short date is
            // shown instead.
            myHolder.MPubDate.Text = Function.TimeAgo(Convert.ToDateTime(p.Published)).ToString();
        }
        catch (Exception)
        {
            myHolder.MPubDate.Text = p.Published.ToShortDateString();
        }

        try
        {
            var options = new RequestOptions()
                .CenterCrop()
                .Placeholder(Resource.Mipmap.placeholder)
                .Error(Resource.Mipmap.error);
            // The Glide load is posted to the main thread. The placeholder shows while loading and
            // the error image shows if the load fails, and the image is center-cropped into the
            // thumbnail.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Glide.With(_activity).Load(p.Image).Apply(options).Into(myHolder.MThumbnail);
            });
        }
        catch (Exception)
        {
            //ignore
        }
    }

    private void ShowDetails(int position, View transImage)
    {
        try
        {
            var obj = Items[position] as Database.Favorites;
            Intent intent = new(_activity, typeof(Wordpress.Activities.RssDetails));
            intent.PutExtra("Title", obj?.Title);
            intent.PutExtra("Description", obj?.Content);

            try
            {
                // Tries a day, month-name, year format first, then the culture's short date, then
                // the invariant form, each one only if the one before it throws.
                intent.PutExtra("PubDate", obj?.Published.ToString("dd-MMMM-yyyy"));
            }
            catch (Exception)
            {
                try
                {
                    intent.PutExtra("PubDate", obj?.Published.ToShortDateString());
                }
                catch (Exception)
                {
                    intent.PutExtra("PubDate", obj?.Published.ToString(CultureInfo.InvariantCulture));
                }
            }

            intent.PutExtra("Author", obj?.Author);
            intent.PutExtra("Category", obj?.Category);
            intent.PutExtra("CategoryId", obj?.CategoryId);
            intent.PutExtra("AuthorImage", obj?.AuthorPic);
            intent.PutExtra("ImageFeed", obj?.Image);
            intent.PutExtra("PostId", obj?.PostId);
            try
            {
                // Pairs the tapped thumbnail with the transition name PicImage. If building or
                // starting with the animation throws, the activity starts without it.
                var activityOptions = ActivityOptionsCompat.MakeSceneTransitionAnimation(_activity, transImage, "PicImage");
                _activity?.StartActivity(intent, activityOptions.ToBundle() ?? null);
            }
            catch (Exception)
            {
                _activity?.StartActivity(intent);
            }
        }
        catch (Exception ex) {
            // Any other failure is shown to the user as a long toast, posted to the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Toast.MakeText(Platform.AppContext, ex.Message, ToastLength.Long)?.Show();
            });
        }
    }

    public class FavoritePost : ListViewHolder
    {
        /// <summary>
        /// Looks up the card's views by id once, and a view that is not found leaves its property
        /// null. Category text goes into the txtCounters view.
        /// </summary>
        public FavoritePost(View view) : base(view)
        {
            MThumbnail = view?.FindViewById<ImageView>(Resource.Id.videoImage);
            MTitle = view?.FindViewById<MaterialTextView>(Resource.Id.txtVdTitle);
            MAuthor = view?.FindViewById<MaterialTextView>(Resource.Id.txtAuthor);
            MCategory = view?.FindViewById<MaterialTextView>(Resource.Id.txtCounters);
            MPubDate = view?.FindViewById<MaterialTextView>(Resource.Id.txtTime);
            MOptions = view?.FindViewById<ImageButton>(Resource.Id.moreButton);
            MCard = view?.FindViewById<MaterialCardView>(Resource.Id.mainCard);
        }

        public ImageView MThumbnail { get; }
        public MaterialTextView MTitle { get; }
        public MaterialTextView MAuthor { get; }
        public MaterialTextView MCategory { get; }
        public MaterialTextView MPubDate { get; }
        public ImageButton MOptions { get; }
        public MaterialCardView MCard { get; }
    }
}
