#nullable enable

using System;
using System.Threading.Tasks;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.ApplicationModel;
using static Android.Resource;
using static AndroidX.RecyclerView.Widget.ItemTouchHelper;
using static Wordpress.Helpers.Database;
using Attribute = Android.Resource.Attribute;
using MSize = Microsoft.Maui.Graphics.Size;
using Rect = Android.Graphics.Rect;

namespace Wordpress.Adapters
{
    /// <summary>
    /// Swipe-and-drag callback for the favourites list: swiping a favourite deletes it from the
    /// local store by its title; a failure there leaves the favourites as they are.
    /// </summary>
    public class MyItemTouchHelper : Callback
    {
        readonly Android.App.Activity _context;
        readonly Fragment _f;

        public MyItemTouchHelper(Fragment f, Android.App.Activity context)
        {
            _f = f;
            _context = context;
        }

        // usado para movimentacao do drag-drop
        public override int GetMovementFlags(RecyclerView? recyclerView, RecyclerView.ViewHolder? viewHolder)
            => MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, ItemTouchHelper.Start);

        // necessario para drag-drop
        public override bool OnMove(RecyclerView? recyclerView, RecyclerView.ViewHolder? viewHolder,
            RecyclerView.ViewHolder? target)
            => true;

        public override async void OnSwiped(RecyclerView.ViewHolder? holder, int direction)
        {
            // Only favourite rows are deleted; any other holder type skips straight to the list
            // refresh.
            if (holder is DbAdapter.FavoritePost c)
                try
                {
                    // The row is matched by the title its favourite was stored with; the text shown
                    // is that title decoded, which the store does not key on.
                    var key = await GetKeyByTitleAsync(((c.BindingAdapter as DbAdapter)?.Items[c.AbsoluteAdapterPosition] as Favorites)?.Title).ConfigureAwait(false);
                    await DeleteOneAsync(key).ConfigureAwait(false);

                    // se deu pra deletar da pra atualizar a interface

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Toast.MakeText(_context ?? Platform.AppContext, 2131951631,
                                ToastLength.Long)
                            ?.Show();
                    });
                }
                catch (Exception)
                {
                    // ignore: the refresh below shows the row again
                }

            // Runs whether or not deletion succeeded, because after ConfigureAwait(false) the code
            // may be off the UI thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // atualiza a lista
                _f?.OnResume();
            });
        }
    }
}
