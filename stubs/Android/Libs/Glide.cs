// Stands in for Glide (Bumptech.Glide): loads the URL's bytes over HttpClient off the main thread into the ImageView.
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Widget;
using Bumptech.Glide.Request;

namespace Bumptech.Glide
{
    public partial class Glide : Java.Lang.Object
    {
        public static RequestManager With(Context context) => new();
    }

    public partial class RequestManager : Java.Lang.Object
    {
        public RequestBuilder Load(string model) => new(model);
    }

    public partial class RequestBuilder : Java.Lang.Object
    {
        static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };
        // Memory cache of image bytes by URL (a failed load is dropped, so it is tried again next time).
        static readonly ConcurrentDictionary<string, Task<byte[]>> Cache = new();
        // The latest request of each view: a newer Into on the same view cancels what an older one would show.
        static readonly ConditionalWeakTable<ImageView, RequestBuilder> Current = new();

        readonly string _model;
        RequestOptions _options = new();
        internal RequestBuilder(string model) { _model = model; }

        public RequestBuilder Apply(RequestOptions options) { _options = options ?? new(); return this; }
        public RequestBuilder Override(int width, int height) => this;

        // The placeholder shows at once; the image (or the error resource) follows on the main thread.
        public void Into(ImageView view)
        {
            if (view == null) return;
            Current.AddOrUpdate(view, this);
            if (_options.PlaceholderId != 0) view.SetImageResource(_options.PlaceholderId);
            if (!Uri.TryCreate(_model, UriKind.Absolute, out var uri) || uri.Scheme is not ("http" or "https")) { Show(view, false); return; }
            var load = Cache.GetOrAdd(uri.AbsoluteUri, u => Task.Run(async () =>
            {
                using var res = await Http.GetAsync(u).ConfigureAwait(false);
                res.EnsureSuccessStatusCode();
                if (res.Content.Headers.ContentType?.MediaType?.StartsWith("image/") != true) throw new InvalidDataException("not an image: " + u);
                return await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }));
            load.ContinueWith(t =>
            {
                if (!t.IsCompletedSuccessfully) Cache.TryRemove(new(uri.AbsoluteUri, load));
                StandIn.Device.Post(() => Show(view, t.IsCompletedSuccessfully));
            }, TaskScheduler.Default);
        }

        void Show(ImageView view, bool loaded)
        {
            if (!Current.TryGetValue(view, out var latest) || latest != this) return;
            if (loaded) view.ImageSource = _model;
            else if (_options.ErrorId != 0) view.SetImageResource(_options.ErrorId);
        }
    }
}

namespace Bumptech.Glide.Request
{
    public partial class RequestOptions : Java.Lang.Object
    {
        internal int PlaceholderId, ErrorId;
        public RequestOptions CenterCrop() => this;
        public RequestOptions Placeholder(int resourceId) { PlaceholderId = resourceId; return this; }
        public RequestOptions Error(int resourceId) { ErrorId = resourceId; return this; }
    }
}
