/*
 * Binds top-level video comments to list rows showing the author's name, relative time, text, like
 * count, reply count and avatar. Tapping the reply count opens a VidSubComments dialog, passing
 * the comment's ParentId as "ParentID". CView holds a row's views and is reused by
 * VidSubCommentsAdapter.
 */
using System.Collections;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Wordpress.Fragments;
using Wordpress.Helpers;
using Wordpress.Models;
using Google.Android.Material.TextView;
using Com.Telerik.Widget.List;
using Exception = System.Exception;

namespace Wordpress.Adapters;

public class VidCommentsAdapter : ListViewAdapter
{
    /// <summary>
    /// Used for the color string, image loading and the fragment manager that shows the replies
    /// dialog.
    /// </summary>
    private readonly FragmentActivity _context;

    public VidCommentsAdapter(FragmentActivity context, IList posts) : base(posts)
    {
        _context = context;
    }

    /// <summary>
    /// A null item list counts as zero rows.
    /// </summary>
    public override int ItemCount => Items?.Count ?? 0;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var itemView = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.VidCommentCardview, parent, false);
        var vh = new CView(itemView);
        // One handler per row, reading the row's position at tap time, so a recycled row opens the
        // replies of the comment it shows now.
        vh.MCommentCount.Click += delegate
        {
            var comment = Items[vh.AbsoluteAdapterPosition] as CommentItem;
            var arguments = new Bundle();
            arguments.PutString("ParentID", comment.ParentId);

            var ls = new VidSubComments
            {
                Arguments = arguments
            };
            ls.Show(_context?.SupportFragmentManager, ls.Tag);
        };
        return vh;
    }

    public override void OnBindListViewHolder(ListViewHolder holder, int position)
    {
        var vh = holder as CView;
        var comment = Items[position] as CommentItem;
        // A comment with no original text is skipped and its row is not filled.
        if (string.IsNullOrWhiteSpace(comment?.Snippet.TopLevelComment.Snippet.TextOriginal)) return;

        try
        {
            var title = comment.Snippet.TopLevelComment.Snippet.AuthorDisplayName.AsMemory();
            // Names over 20 characters are cut to their first 20 followed by "..". A 25-character
            // name shows as 20 characters plus "..", while a name of 20 or fewer shows unchanged.
            vh.MName.Text = title.Length > 20 ? title[..20] + ".." : title.ToString();
            vh.MDate.Text = comment.Snippet.TopLevelComment.Snippet.PublishedAt.TimeAgo().ToString();
            vh.MContent.Text = comment.Snippet.TopLevelComment.Snippet.TextOriginal;
            vh.MLikeCount.Text = comment.Snippet.TopLevelComment.Snippet.LikeCount.ToString();

            // The reply-count icon is tinted only on API 24 and up; the color comes from the
            // green_800 resource, read as a string and parsed.
            if ((int)Build.VERSION.SdkInt >= 24)
                vh.MCommentCount.CompoundDrawableTintList = ColorStateList.ValueOf(
                    Color.ParseColor(_context?.GetString(Resource.Color.green_800)));
            vh.MCommentCount.Text = comment.Snippet.TotalReplyCount.ToString();
        }
        catch (Exception)
        {
            // ignored
        }

        // Text and avatar are filled in separate blocks, so a failure while setting the text does
        // not stop the image from loading.
        try
        {
            var image = comment.Snippet.TopLevelComment.Snippet.AuthorProfileImageUrl.AsMemory();

            var options = new RequestOptions()
                .CenterCrop()
                .Placeholder(Resource.Drawable.ImagePlaceholder)
                .Error(Resource.Drawable.ImagePlaceholder);

            // Glide loads the avatar with "=s48" in the URL replaced by "=s90", cropped to the
            // view's centre, with ImagePlaceholder shown while loading and on error. It falls back
            // to the app context when no activity was given.
            Glide.With(_context ?? Microsoft.Maui.ApplicationModel.Platform.AppContext)
                .Load(image.ToString().Replace("=s48", "=s90"))
                .Apply(options)
                .Into(vh.MImage);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    public class CView : ListViewHolder
    {
        public CView(View view) : base(view)
        {
            MImage = view?.FindViewById<DE.Hdodenhof.Circleimageview.CircleImageView>(Resource.Id.circleImageView);
            MName = view?.FindViewById<MaterialTextView>(Resource.Id.Ctv_name);
            MDate = view?.FindViewById<MaterialTextView>(Resource.Id.Ctv_date);
            MContent = view?.FindViewById<MaterialTextView>(Resource.Id.Ctv_content);
            MLikeCount = view?.FindViewById<MaterialTextView>(Resource.Id.Ctv_count_like);
            MCommentCount = view?.FindViewById<MaterialTextView>(Resource.Id.Ctv_comment);
        }

        public DE.Hdodenhof.Circleimageview.CircleImageView MImage { get; }
        public MaterialTextView MName { get; }
        public MaterialTextView MDate { get; }
        public MaterialTextView MContent { get; }
        public MaterialTextView MLikeCount { get; }
        public MaterialTextView MCommentCount { get; }
    }
}
