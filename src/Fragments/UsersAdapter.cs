/*
 * Binds authors to grid cells, each with a circular avatar and a name, and opens a profile screen
 * when a cell is tapped. Items comes from the base ListViewAdapter. AddItems appends pages while
 * dropping entries already present. An optional highlighted position gets its own view type and
 * colours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using DE.Hdodenhof.Circleimageview;
using Com.Telerik.Widget.List;
using Google.Android.Material.TextView;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using Wordpress.Helpers;
using Wordpress.Models;
using Exception = System.Exception;
using Math = System.Math;
using String = System.String;

namespace Wordpress.Fragments
{
    public class UsersAdapter : ListViewAdapter
    {
        /// <summary>
        /// The position to highlight; -1 means no row is highlighted.
        /// </summary>
        readonly int _background;
        readonly FragmentActivity _context;

        public UsersAdapter(FragmentActivity context, IList items, int background = -1) : base(items)
        {
            _context = context;
            _background = background;
        }

        /// <summary>
        /// A null Items counts as an empty list.
        /// </summary>
        public override int ItemCount => Items?.Count ?? 0;

        // The highlighted row has a view type of its own, so its colours never reach a holder
        // recycled for another row.
        public override int GetItemViewType(int position) => _background != -1 && _background == position ? 1 : 0;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent?.Context)?
                .Inflate(Resource.Layout.item_user_view, parent, false);

            MyUser vh = new MyUser(view);
            // The position is read when the cell is clicked, not when the holder is created, so a
            // recycled holder opens the author it currently shows.
            if (view != null) view.Click += (sender, args) => { ShowUser(vh.AbsoluteAdapterPosition); };
            return vh;
        }
    
        /// <summary>
        /// Opens DetailProfile over navigation_host with the author id, the position and the
        /// "users" source tag. Using Add keeps this list underneath, and the back-stack entry lets
        /// Back return to it.
        /// </summary>
        private void ShowUser(int position)
        {
            try
            {
                DetailProfile fr = new DetailProfile();
                var bundle = new Bundle();
                // A position that does not resolve in Items throws and ends in the toast below.
                var item = Items[position] as EmbeddedAuthor;
                FragmentTransaction transaction = _context?.SupportFragmentManager?.BeginTransaction();
                bundle.PutString("ProfileID", item?.Id.ToString());
                bundle.PutInt("ProfilePosition", position);
                bundle.PutString("ProfileAdapter", "users");
                try
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        fr.Arguments = bundle;
                        transaction?.Add(Resource.Id.navigation_host, fr, "DetailProfileTag");
                        transaction?.AddToBackStack(null);
                        transaction?.Commit();
                    });
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            catch (Exception ex)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Short)?.Show();
                });
            }
        }

        public override void OnBindListViewHolder(ListViewHolder holder, int position)
        {
            var item = Items[position] as EmbeddedAuthor;
            // Rows without a name are left as the recycled holder had them.
            if (string.IsNullOrWhiteSpace(item?.Name)) return;

            if (holder is not MyUser myHolder) return;

            try
            {
                myHolder.MName?.SetTypeface(
                    Function.GetFont(_context, "Omar".AsMemory(), _context?.GetString(Resource.String.customfonttype)),
                    TypefaceStyle.Bold);
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                // Underscores become spaces before HTML entities are decoded, so "a_&amp;_b" shows
                // as "a & b".
                myHolder.MName.Text = string.IsNullOrEmpty(item.Name) ? "-" : WebUtility.HtmlDecode(item.Name.Replace("_", " "));

                // Only the highlighted position is recoloured; other rows keep the layout's
                // colours.
                if (_background != -1)
                {
                    if (_background == position)
                    {
                        myHolder.MAuthorHolder.SetBackgroundColor(_context.Resources.GetColor(Resource.Color.primaryLight));
                        myHolder.MName.SetTextColor(_context.Resources.GetColor(Resource.Color.card_color));
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
         
            try
            {
                // A leading "//" is given https, and everything after the first "?" is replaced
                // with "s=90", so a query of "s=96&d=mm" becomes "s=90".
                var image = item.AvatarUrls.Big.StartsWith("//") 
                        ? item.AvatarUrls.Big.Replace("//", "https://").Replace(item.AvatarUrls.Big.Substring(item.AvatarUrls.Big.IndexOf("?", StringComparison.Ordinal) + "?".Length, item.AvatarUrls.Big.Length - (item.AvatarUrls.Big.IndexOf("?", StringComparison.Ordinal) + "?".Length)), "s=90")
                        : item.AvatarUrls.Big.Replace(item.AvatarUrls.Big.Substring(item.AvatarUrls.Big.IndexOf("?", StringComparison.Ordinal) + "?".Length, item.AvatarUrls.Big.Length - (item.AvatarUrls.Big.IndexOf("?", StringComparison.Ordinal) + "?".Length)), "s=90");

                // The image is centre-cropped, shows placeholder_circle while loading and
                // ImagePlacholder if the load fails.
                RequestOptions options = new RequestOptions().CenterCrop().Placeholder(Resource.Drawable.placeholder_circle).Error(Resource.Drawable.ImagePlacholder);
                if (image != null) Glide.With(_context ?? Platform.AppContext).Load(image.ToString()).Apply(options).Into(myHolder.MImage);
            }
            catch (Exception)
            {
                // Any failure while building the address, such as missing avatar data, shows the
                // static placeholder instead.
                myHolder.MImage.SetImageResource(Resource.Drawable.ImagePlacholder);
            }
        }
        /// <summary>
        /// This hides the base AddItems. Entries already in Items, as judged by Contains, are
        /// removed from the caller's own list, so the caller is left holding only the new items.
        /// </summary>
        public new Task AddItems(List<EmbeddedAuthor> list)
        {
            void Action()
            {
                if (list == null)
                    return;
                try
                {
                    // If the comparison throws, the list is added as given, duplicates included.
                    list.RemoveAll(t => Items.Contains(t));
                }
                catch (Exception)
                {
                    // ignored
                }


                foreach (var t in list) Items.Add(t);
            }

            // Run on the caller's (main) thread, where the list's rows are read; the caller
            // notifies the list after it.
            Action();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Holder for one grid cell. Each property is null when the inflated layout lacks that id.
        /// </summary>
        private class MyUser : ListViewHolder
        {
            public MyUser(View view) : base(view)
            {
                MAuthorHolder = view?.FindViewById<LinearLayout>(Resource.Id.AuthorLayout);
                MImage = view?.FindViewById<CircleImageView>(Resource.Id.iv_profile_pic);
                MName = view?.FindViewById<MaterialTextView>(Resource.Id.tv_name);
            }

            public LinearLayout MAuthorHolder { get; }
            public CircleImageView MImage { get; }
            public MaterialTextView MName { get; }
        }
    }
}
