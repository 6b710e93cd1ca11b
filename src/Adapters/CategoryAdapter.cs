/*
 * Shows a list of EmbeddedWpTerm items as category cards in a RadListView and opens a detail
 * screen when one is tapped. OnCreateViewHolder inflates each card and hooks its click to
 * ShowCategory. OnBindListViewHolder fills the card with the decoded name and highlights one
 * chosen position. ShowCategory only navigates for terms whose Count is above zero. Otherwise it
 * shows a short notice. AddItems appends later pages without duplicating terms already present.
 */
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Wordpress.Fragments;
using Wordpress.Helpers;
using Wordpress.Models;
using Com.Telerik.Widget.List;
using Google.Android.Material.TextView;
using Microsoft.Maui.ApplicationModel;
using Java.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Wordpress.Adapters;

public class CategoryAdapter : ListViewAdapter
{
    /// <summary>
    /// Position of the card to highlight; the default -1 matches no position, so no card is
    /// highlighted.
    /// </summary>
    private readonly int _background;

    private readonly FragmentActivity
        _context;

    public CategoryAdapter(FragmentActivity context, IList items, int background = -1) : base(items)
    {
        _context = context;
        _background = background;
    }

    /// <summary>
    /// Reports 0 rather than throwing when Items is null.
    /// </summary>
    public override int ItemCount => Items?.Count ?? 0;

    //Creating your ViewHolder
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        View itemView = LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.card_categorie, parent, false);

        MyView vh = new MyView(itemView);
        if (itemView != null)
            itemView.Click += (_, _) =>
            {
                // The position is read when the click happens, not when the holder is made, so it
                // stays correct after rows are inserted or moved.
                ShowCategory(vh.AbsoluteAdapterPosition);
            };
        return vh;
    }

    public Task AddItems(List<EmbeddedWpTerm> list)
    {
        // Items is changed on the caller's (main) thread, so the caller's NotifyLoadingFinished
        // that follows shows the new rows.
        // Items already in the list are skipped, so a page loaded twice adds no duplicates;
        // Contains uses EmbeddedWpTerm's equality.
        foreach (var t in list.Where(t => !Items.Contains(t)))
            Items.Add(t);
        return Task.CompletedTask;
    }

    private void ShowCategory(int position)
    {
        // Navigation needs an EmbeddedWpTerm with a Count above zero. A null item, another type or
        // a count of 0 shows the notice and returns.
        if (Items[position] is not EmbeddedWpTerm { Count: > 0 } webTag)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Toast.MakeText(_context ?? Platform.AppContext, Resource.String.there_is_no_tag, ToastLength.Short)
                    ?.Show();
            });
            return;
        }


        try
        {
            Fragment fr = new DetailProfile();
            Bundle bundle = new Bundle();
            // Stays null when _context is null; the null-conditional calls below then skip adding
            // the fragment without throwing.
            FragmentTransaction fragmentTransaction = _context?.SupportFragmentManager?.BeginTransaction();
            // DetailProfile receives the term id, a "Categories" source label and this list
            // position.
            bundle.PutString("ProfileID", webTag.Id.ToString());
            bundle.PutString("ProfileAdapter", "Categories");
            bundle.PutInt("ProfilePosition", position);
            try
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    fr.Arguments = bundle;
                    // Add keeps the current fragment under the new one, and the back-stack entry
                    // lets Back remove the detail screen again.
                    fragmentTransaction?.Add(Resource.Id.fragment_container, fr, "DetailProfileTag");
                    fragmentTransaction?.AddToBackStack(null);
                    fragmentTransaction?.Commit();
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
                Toast.MakeText(_context ?? Platform.AppContext, ex.Message, ToastLength.Long)?.Show();
            });
        }
    }


    //Fill in cell view
    public override void OnBindListViewHolder(ListViewHolder holder, int position)
    {
        MyView myHolder = holder as MyView;
        // A non-term item yields null here, which the name check below treats as nothing to show.
        EmbeddedWpTerm getItemText = Items[position] as EmbeddedWpTerm;
        try
        {
            if (!string.IsNullOrWhiteSpace(getItemText?.Name))
            {
                // GetFont is given the name text itself along with the context, and its result is
                // applied in bold.
                myHolder?.MName?.SetTypeface(
                    Function.GetFont(_context, "Omar".AsMemory(), getItemText.Name), TypefaceStyle.Bold);
                // Names can hold HTML entities, for example "&amp;" becomes "&".
                myHolder.MName.Text = WebUtility.HtmlDecode(getItemText.Name);
            }
            //highlight the selected cell
            if (_background != -1)
                if (_background == position)
                {
                    myHolder?.MName?.SetTextColor(_context.Resources.GetColor(Resource.Color.colorWhite));
                    myHolder?.MName?.SetBackgroundColor(_context.Resources.GetColor(Resource.Color.colorPrimaryDark));
                }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    //that set the view for the information that is being displayed if you need it.
    private class MyView : ListViewHolder
    {
        public MyView(View view) : base(view)
        {
            // MName is null when the holder is built with a null view, so callers use
            // null-conditional access.
            MName = view?.FindViewById<MaterialTextView>(Resource.Id.txt_cat);
        }

        public MaterialTextView MName { get; }
    }
}
