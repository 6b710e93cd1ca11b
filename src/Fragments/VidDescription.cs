/*
 * Bottom sheet that renders a video description, passed in as the "VidDescription" argument, as
 * HTML in a WebView. The text colour follows the NightMode preference, and the page is
 * right-to-left with a fixed centred heading. Footer closes the tags the header leaves open.
 */
using System;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Wordpress.Helpers;

namespace Wordpress.Fragments
{
    public class VidDescription : BottomSheetDialogFragment
    {
        private const string Footer = "</b></center></body></html>";
        private ReadOnlyMemory<char>? _header;

        ReadOnlyMemory<char>? _color;

        WebView _wv;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater?.Inflate(Resource.Layout.bottom_sheet_viddesc, null);

            _wv = view?.FindViewById<WebView>(Resource.Id.wvDescription);

            // Text is white in night mode and black otherwise; a missing preference counts as day
            // mode.
            _color = (Function.Pref.GetBoolean("NightMode", false) ? "#FFFFFF".AsMemory() : "#000000".AsMemory());
            _header = ($"<html><head><style type =\"text/css\">body{{color:{_color};}}</style></head><body dir=\"rtl\"><center><h1>وصــف الفيديو</h1></br><b>"
                .AsMemory());

            if (_wv != null)
            {
                // card_color is read as text and parsed, so the WebView background matches the
                // cards.
                _wv?.SetBackgroundColor(Color.ParseColor(Resources.GetString(Resource.Color.card_color)));
                // The description is placed between the header and footer as HTML, with no base
                // URL.
                _wv?.LoadDataWithBaseURL(null,
                _header.ToString() + Arguments.GetString("VidDescription") + Footer
                , "text/html", "utf-8", null);
            }


            return view;
        }
    }
}
