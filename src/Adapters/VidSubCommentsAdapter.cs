/*
 * Binds reply comments to the same row layout and CView holder as VidCommentsAdapter, reading each
 * item as a TopLevelComment with its fields taken directly from its Snippet. Rows get the same
 * name trimming, time, text, like count and avatar. The reply count shows a fixed "00", and no tap
 * handler is attached.
 */
using System.Collections;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Wordpress.Helpers;
using Wordpress.Models;
using Google.Android.Material.TextView;
using Com.Telerik.Widget.List;
using Exception = System.Exception;
using Activity = Android.App.Activity;

namespace Wordpress.Adapters;

public class VidSubCommentsAdapter : ListViewAdapter
{
    private readonly Activity _context;

    public VidSubCommentsAdapter(Activity context, IList posts) : base(posts)
    {
        _context = context;
    }

    public override int ItemCount => Items?.Count ?? 0;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var itemView = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.VidCommentCardview, parent, false);
        // Reuses the top-level comment holder, so both lists share row views and ids.
        return new VidCommentsAdapter.CView(itemView);
    }

    public override void OnBindListViewHolder(ListViewHolder holder, int position)
    {
        var vh = holder as VidCommentsAdapter.CView;
        var comment = Items[position] as TopLevelComment;
        // Items without original text are left unbound.
        if (string.IsNullOrWhiteSpace(comment?.Snippet.TextOriginal)) return;

        try
        {
            var title = comment.Snippet.AuthorDisplayName.AsMemory();
            vh.MName.Text = title.Length > 20 ? title[..20] + ".." : title.ToString();
            vh.MDate.Text = comment.Snippet.PublishedAt.TimeAgo().ToString();
            vh.MContent.Text = comment.Snippet.TextOriginal;
            vh.MLikeCount.Text = comment.Snippet.LikeCount.ToString();

            // In this list the tint is applied from API 23 up.
            if ((int)Build.VERSION.SdkInt >= 23)
                vh.MCommentCount.CompoundDrawableTintList = ColorStateList.ValueOf(
                    Color.ParseColor(_context?.GetString(Resource.Color.green_800)));
            // The count field always shows "00" in this list.
            vh.MCommentCount.Text = "00";
        }
        catch (Exception)
        {
            // ignored
        }

        try
        {
            var image = comment.Snippet.AuthorProfileImageUrl.AsMemory();

            var options = new RequestOptions()
                .CenterCrop()
                .Placeholder(Resource.Drawable.ImagePlaceholder)
                .Error(Resource.Drawable.ImagePlaceholder);

            // Same avatar load as the top-level list: "=s48" swapped for "=s90", centre-cropped,
            // with ImagePlaceholder shown while loading and on error.
            Glide.With(_context ?? Microsoft.Maui.ApplicationModel.Platform.AppContext)
                .Load(image.ToString().Replace("=s48", "=s90"))
                .Apply(options)
                .Into(vh?.MImage);
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
