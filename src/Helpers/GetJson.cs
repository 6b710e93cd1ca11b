/*
 * Fetches JSON from a WordPress or Blogspot site, the YouTube Data API and a translate endpoint,
 * then binds the results to a RadListView and switches it against a shimmer placeholder and an
 * error panel. Each fetcher builds a query with RequestUriUtil and sends it through
 * FetchJsonAsync, which always returns a list, and catches its own failures so callers get an
 * empty list or a default value. DownloadFeedAsync picks the cache, a load-more append or a fresh
 * download, then hands the list to UpdateUi, which chooses an adapter by a short type code.
 * Visibility changes all go through UIupdater on the main thread. Static fields hold the base URL,
 * the last list adapter and YouTube page tokens across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Com.Telerik.Widget.List;
using Cysharp.Text;
using Facebook.Shimmer;
using Google.Android.Material.TextView;
using Javax.Net.Ssl;
using Microsoft.Maui.ApplicationModel;
using Polly;
using Wordpress.Adapters;
using Wordpress.Fragments;
using Wordpress.Models;
using EOFException = Java.IO.EOFException;
using IndexOutOfBoundsException = Java.Lang.IndexOutOfBoundsException;
using UnknownHostException = Java.Net.UnknownHostException;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Wordpress.Helpers;

/// <summary>
/// Stateless apart from the static fields below, which every caller on any thread shares, so a
/// second feed download overwrites the first one's base URL and adapter.
/// </summary>
public static class GetJson
{
    /// <summary>
    /// Assigned on the main thread by the load-more path, which takes the list's current adapter,
    /// and by RelatedPostsAsync, which creates one. It is read again when the appended list is
    /// cached.
    /// </summary>
    private static RecycleAdapter _adapter;
    /// <summary>
    /// Set at the start of each DownloadFeedAsync call. Its string form is both the site root and
    /// the key under which the post list is cached and looked up.
    /// </summary>
    private static ReadOnlyMemory<char> _baseUrl;
    /// <summary>
    /// Page token for the next page of YouTube comment threads, written by GetVideoCommentsAsync
    /// and read by whoever requests that next page.
    /// </summary>
    public static ReadOnlyMemory<char>? CNextPage;
    public static ReadOnlyMemory<char>? NextPage;

    //Saving Video Comments next page token
    public static ReadOnlyMemory<char>? SNextPage;

    // Centralized retry logic
    public static void RunTask(Func<Task> action, ShimmerFrameLayout shimmerFrameLayout,
        RadListView recycleview, LinearLayout errorMessage)
    {
        // The token is passed to Task.Run but nothing in this method ever cancels it.
        var cancelManager = new CancellationTokenSource();
        // The shimmer is shown and both the list and the error panel are hidden before the
        // download starts, so the user sees the loading state right away.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            UIupdater(shimmerFrameLayout, ViewStates.Visible, recycleview, ViewStates.Gone,
                errorMessage, ViewStates.Gone);
        });
        // The retry loop runs on the thread pool so that the back-off delays never block the UI
        // thread.
        Task.Run(() =>
        {
            // Only the listed network and TLS exception types are retried. With up to five retries
            // after the first attempt, the waits are 2, 4, 8, 16 and 32 seconds (2 raised to the
            // attempt number), which adds up to 62 seconds before the error panel appears.
            Policy
                .Handle<HttpRequestException>()
                .Or<UnknownHostException>()
                .Or<SSLHandshakeException>()
                .Or<SSLException>()
                .Or<TimeoutException>()
                .Or<WebException>()
                .WaitAndRetryAsync(5, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt))) //exponential wait between retries
                .ExecuteAsync(action)
                // Once every retry failed, or the action threw what the policy does not retry, the
                // error panel takes the shimmer's place.
                .ContinueWith(_ => UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Gone,
                    errorMessage, ViewStates.Visible), TaskContinuationOptions.OnlyOnFaulted);
            if (cancelManager.Token.IsCancellationRequested) cancelManager.Cancel();
        }, cancelManager.Token).ConfigureAwait(false);
    }

    /// <summary>
    /// Used only by FetchJsonAsync. SerializeData and DeserializeData call the serializer with its
    /// defaults, so they match property names case-sensitively and ignore these options.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions JsonSerializerOptions =
        new()
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase
        };

    /// <summary>
    /// An array answer is read as List&lt;T&gt;, an object answer (the YouTube Data API, translate)
    /// as a one-element list. A new HttpClient with TLS 1.2 and gzip decompression is created and disposed
    /// on each call.
    /// </summary>
    private static async Task<List<T>> FetchJsonAsync<T>(string uri)
    {
        // The handler asks for TLS 1.2 only and unzips gzip bodies. Because the client is created
        // per call, connections are not reused between requests.
        using var client = new HttpClient(new HttpClientHandler
        {
            SslProtocols = SslProtocols.Tls12,
            AutomaticDecompression = DecompressionMethods.GZip
        });
        // Sends an explicit gzip Accept-Encoding header alongside the handler's automatic
        // decompression.
        client.DefaultRequestHeaders.AcceptEncoding.Add(
            new System.Net.Http.Headers.StringWithQualityHeaderValue("gzip"));
        using var request = new HttpRequestMessage(HttpMethod.Get, uri);
        // ResponseHeadersRead returns as soon as headers arrive, so the body is parsed straight
        // from the network stream.
        using var response = await client.SendAsync(
                request,
                HttpCompletionOption.ResponseHeadersRead,
                CancellationToken.None)
            .ConfigureAwait(false);
        // A non-success status throws HttpRequestException here. Inside RunTask's policy that
        // exception is retried, and each fetcher's own catch turns it into an empty result.
        response.EnsureSuccessStatusCode();
        // The default of List<T> is null, so an empty body or a media type other than
        // application/json gives callers a null list rather than an empty one.
        if (response.Content == null) return default;

        // MediaType holds only the type/subtype, so a charset parameter on the Content-Type header
        // does not affect this comparison.
        if (response?.Content?.Headers?.ContentType?.MediaType != "application/json") return default;

        var streamTask = await response.Content.ReadAsStreamAsync(CancellationToken.None)
            .ConfigureAwait(false);
        if (response.IsSuccessStatusCode)
        {
            using var json = await JsonDocument.ParseAsync(streamTask, default, CancellationToken.None)
                .ConfigureAwait(false);
            // For example, a YouTube commentThreads answer is a single object, so it comes back as
            // a list whose only element is the page. A WordPress posts answer is an array and maps
            // element by element.
            return json.RootElement.ValueKind == JsonValueKind.Object
                ? [json.RootElement.Deserialize<T>(JsonSerializerOptions)]
                : json.RootElement.Deserialize<List<T>>(JsonSerializerOptions);
        }
        var content = await StreamToStringAsync(streamTask).ConfigureAwait(false);
        throw new ApiException
        {
            StatusCode = (int)response.StatusCode,
            Content = content
        };
    }


    /// <summary>
    /// Null input gives a null string instead of the JSON literal "null".
    /// </summary>
    public static string SerializeData<T>(T data)
    {
        return data != null ? JsonSerializer.Serialize(data) : null;
    }

    /// <summary>
    /// Null input gives default(T), which is null for reference types and zero or false for value
    /// types.
    /// </summary>
    public static T DeserializeData<T>(string data)
    {
        return data != null ? JsonSerializer.Deserialize<T>(data) : default;
    }

    /// <summary>
    /// Reads the whole stream as text. The reader is disposed at the end, and that also closes the
    /// stream passed in.
    /// </summary>
    private static async Task<string> StreamToStringAsync(Stream stream)
    {
        // A null stream gives a null string rather than an empty one.
        string content = null;
        if (stream == null)
            return content;

        using var sr = new StreamReader(stream);
        content = await sr.ReadToEndAsync().ConfigureAwait(false);
        return content;
    }

    /// <summary>
    /// Carries the HTTP status code and the raw response body. Callers in this class catch
    /// System.Exception, so it never leaves this class.
    /// </summary>
    private class ApiException : System.Exception
    {
        public int StatusCode { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// A "UrlType" preference of "W", which is also the default when the preference is absent,
    /// selects the WordPress site URL. Any other value selects the Blogspot URL. A null context
    /// gives an empty memory.
    /// </summary>
    public static ReadOnlyMemory<char> GetAppUrl(FragmentActivity context)
    {
        return (Function.Pref?.GetString("UrlType", "W") == "W"
            ? context?.GetString(Resource.String.WordpressSiteUrl)
            : context?.GetString(Resource.String.BlogspotSiteUrl)).AsMemory();
    }

    /// <summary>
    /// isFirstLoad picks the mode. With 1 the next page is appended to the list's existing adapter.
    /// With 0 the cached list is used when getSaved is set and the cache entry exists and has not
    /// expired. Otherwise the feed is downloaded fresh and bound through UpdateUi. adapterType and
    /// spaceBetweenAds are passed on to UpdateUi to choose and configure the adapter.
    /// </summary>
    public static async Task DownloadFeedAsync(FragmentActivity context, int isFirstLoad, ShimmerFrameLayout shimmerFrameLayout,
        RadListView recycleview,
        LinearLayout cardMessage, int pageIndex, bool setLastId = false, bool saveData = false, string orderBy = "date",
        string categories = null, string author = null, string search = null, string exclude = null,
        bool getSaved = false, int spaceBetweenAds = 8, string adapterType = "P",
        CancellationToken? cancellationToken = null)
    {
        // The base URL has to be set before the offline check, because even the offline path uses
        // it as the cache key.
        _baseUrl = GetAppUrl(context);

        // When offline, the cache is the only source. With no valid entry, or with getSaved false,
        // the lost-connection message and its body line are shown, and the method returns without
        // trying the network.
        if (Function.IsNotConnected())
        {
            try
            {
                // The entry must exist and not be expired. Expired or missing data falls through
                // to the lost-connection panel.
                if (getSaved && await CacheAdapter.Exists(_baseUrl.ToString()).ConfigureAwait(false) &&
                    !await CacheAdapter.IsExpired(_baseUrl.ToString()).ConfigureAwait(false))
                {
                    var data = await CacheAdapter.Get<List<RootObject>>(_baseUrl.ToString()).ConfigureAwait(false);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The cached list is bound with a fixed spacing of 8 and isFirstLoad 1, so
                        // an empty cached list shows the no-data message and never the site-down
                        // check.
                        UpdateUi(context, adapterType, data, shimmerFrameLayout, recycleview,
                            cardMessage, 8, null, 1);
                    });
                    try
                    {
                        new CardFeed().PageIndex = Function.Pref.GetInt("PostsPageIndex", 2);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Gone,
                            cardMessage, ViewStates.Visible);
                        ((TextView)cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessage)).Text =
                            context?.GetString(Resource.String.Error_LostConnection);
                        cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessageBody).Visibility =
                            ViewStates.Visible;
                    });
                }
            }
            catch (System.Exception)
            {
            }

            return;
        }

        // Set only by an IOException. The retry then happens after the try block, so the error
        // handlers have finished before the download runs again.
        var retryDownload = false;
        try
        {
            List<RootObject> postList = null;
            if (isFirstLoad == 1)
            {
                //Load more: append the next page to the current list
                try
                {
                    // Without preferences no request is made and postList stays null, which leads
                    // to the else branch that just ends the footer loader.
                    if (Function.Pref != null)
                        postList = await GetPostsAsync(context, pageIndex, Function.Pref.GetInt("PostLimits", 10),
                            orderBy, categories, author, search, exclude).ConfigureAwait(false);

                    if (postList != null)
                    {
                        // Adapter changes must happen on the main thread, so the append and the
                        // end of the loading spinner are posted there. They run after this method
                        // carries on.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            _adapter = recycleview?.GetAdapter() as RecycleAdapter;
                            _adapter?.AddItemsAsync(postList);
                            _adapter?.NotifyLoadingFinished();
                        });
                        try
                        {
                            if (saveData)
                                await Function.AddToCacheAsync(_baseUrl.ToString(), _adapter?.Items, 5)
                                    .ConfigureAwait(false);

                            // A page shorter than PostLimits is taken as the last page, and the
                            // list's footer ends its loader. For example, 7 posts with a limit of 10
                            // ends loading.
                            if (postList.Count < Function.Pref.GetInt("PostLimits", 10))
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    (recycleview?.GetAdapter() as ListViewAdapter)?.NotifyLoadingFinished();
                                });
                        }
                        catch (System.Exception)
                        {
                        }

                        try
                        {
                            // Stores the page that should be requested next. For example, after
                            // page 2 is appended, 3 is saved. The offline path reads this value
                            // back, defaulting to 2.
                            Function.Pref?.Edit()?.PutInt("PostsPageIndex", pageIndex + 1)?.Apply();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            (recycleview?.GetAdapter() as ListViewAdapter)?.NotifyLoadingFinished();
                        });
                    }
                }
                catch (System.Exception)
                {
                }
            }
            else if (isFirstLoad == 0 &&
                     await CacheAdapter.Exists(_baseUrl.ToString()).ConfigureAwait(false) &&
                     !await CacheAdapter.IsExpired(_baseUrl.ToString()).ConfigureAwait(false) && getSaved)
            {
                // Local copies of the context and adapter type are taken before the cache read,
                // and these are what get passed to UpdateUi.
                var cContext = context;
                var cadapterType = adapterType;
                postList = await CacheAdapter.Get<List<RootObject>>(_baseUrl.ToString())
                    .ConfigureAwait(false);
                // isFirstLoad is passed as 1, so an empty cached list goes straight to the no-data
                // message without the website check.
                UpdateUi(cContext, cadapterType, postList, shimmerFrameLayout, recycleview,
                    cardMessage, spaceBetweenAds, null, 1);
            }
            else
            {
                // Fresh download. GetPostsAsync turns its own failures into an empty list, so a
                // failed request reaches UpdateUi as an empty list, and UpdateUi then decides
                // between the no-data and retry messages.
                if (Function.Pref != null)
                    postList = await GetPostsAsync(context, pageIndex, Function.Pref.GetInt("PostLimits", 10), orderBy,
                        categories, author, search, exclude).ConfigureAwait(false);
                // isFirstLoad 0 tells UpdateUi to check whether the site is reachable when the
                // list comes back empty.
                UpdateUi(context, adapterType, postList, shimmerFrameLayout, recycleview,
                    cardMessage, spaceBetweenAds, null, 0);
                try
                {
                    // The cache receives the freshly downloaded list under the site URL. The
                    // load-more path instead caches the adapter's full list.
                    if (saveData)
                        await Function.AddToCacheAsync(_baseUrl.ToString(), postList, 5).ConfigureAwait(false);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (postList != null && postList.Count < Function.Pref.GetInt("PostLimits", 10))
                            //On New Download the Progressbar in the Footer changes to  "Tap To Load More"
                            (recycleview?.GetAdapter() as ListViewAdapter)?.NotifyLoadingFinished();
                    });
                }
                catch (System.Exception)
                {
                }

                try
                {
                    // When asked, the id of the first (newest) post is stored through LastArticle.
                    // An empty or null list stores nothing.
                    if (setLastId && postList?.Count > 0)
                        LastArticle(postList[0]?.Id.ToString());
                }
                catch (System.Exception)
                {
                }
            }
        }
        catch (SSLHandshakeException)
        {
            // A TLS failure hides both the shimmer and the list and shows the SSL error text. The
            // body line keeps whatever visibility it had before.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Gone,
                    cardMessage, ViewStates.Visible);
                ((TextView)cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessage)).Text =
                    context?.GetString(Resource.String.Error_SslConnection);
            });
        }
        catch (SSLException)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Gone,
                    cardMessage, ViewStates.Visible);
                ((TextView)cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessage)).Text =
                    context?.GetString(Resource.String.Error_SslConnection);
            });
        }
        catch (EOFException)
        {
        }
        catch (TimeoutException)
        {
        }
        catch (MissingMethodException)
        {
        }
        catch (Android.OS.OperationCanceledException)
        {
        }
        catch (IndexOutOfBoundsException)
        {
        }
        catch (UnknownHostException)
        {
            // A host lookup failure is shown only for a first fresh load. During load-more it is
            // ignored, so the existing list stays on screen.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (isFirstLoad != 0) return;
                UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Gone,
                    cardMessage, ViewStates.Visible);
                ((TextView)cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessage)).Text =
                    context.GetString(Resource.String.Error_LostConnection);
                cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessageBody).Visibility =
                    ViewStates.Visible;
            });
        }
        catch (System.IO.IOException)
        {
            // Read or connection I/O errors start one more call after the handlers. That call
            // passes only the context, mode, views, page index and token, so setLastId, saveData,
            // orderBy, the filters, getSaved, spacing and adapter type fall back to their
            // defaults.
            retryDownload = true;
        }
        catch (System.Exception ex)
        {
            // Any other error shows the retry message and turns the body line into a
            // report-a-problem prompt.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Gone,
                    cardMessage, ViewStates.Visible);
                ((TextView)cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessage)).Text =
                    context?.GetString(Resource.String.Error_RetryConnection);
                cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessageBody).Visibility =
                    ViewStates.Visible;
                ((TextView)cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessageBody)).Text =
                    context?.GetString(Resource.String.Lbl_ReportProblem);
            });
            // Every pass through this handler adds another Click handler to the same view, and
            // each one that is attached builds and sends its own report.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ((TextView)cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessageBody)).Click +=
                    (_, _) =>
                    {
                        // Device and app details go into the report. If reading any of them
                        // throws, all five fall back to fixed placeholder text.
                        ReadOnlyMemory<char> appName, appVersion, phoneManufacturer, osVersion, phoneModel;
                        try
                        {
                            appName = Microsoft.Maui.ApplicationModel.AppInfo.PackageName.AsMemory();
                            appVersion = Microsoft.Maui.ApplicationModel.AppInfo.VersionString.AsMemory();
                            phoneManufacturer = Microsoft.Maui.Devices.DeviceInfo.Manufacturer.AsMemory();
                            osVersion = $"{Microsoft.Maui.Devices.DeviceInfo.Version}".AsMemory();
                            phoneModel = Microsoft.Maui.Devices.DeviceInfo.Model.AsMemory();
                        }
                        catch (System.Exception)
                        {
                            appName = "News Reader".AsMemory();
                            appVersion = "Unknown".AsMemory();
                            phoneManufacturer = "Unknown".AsMemory();
                            osVersion = "Unknown".AsMemory();
                            phoneModel = "Unknown".AsMemory();
                        }

                        try
                        {
                            // The report contains the exception message and stack trace, followed
                            // by the app and device details.
                            var messageBody =
                                $"{ex.Message + "\n\n" + ex.StackTrace} \n\n\n------------------------------\n\n***Please don't remove this***\nApp Name"
                                + $" :({appName})\n AppVersion :{appVersion}\n Phone : \n --Manufacturer :  {phoneManufacturer}"
                                + $" \n--Model : {phoneModel} \n--Os Version : {osVersion}";
                            // Sending the email is started on the thread pool and not awaited.
                            // Afterwards the prompt line is hidden so the same error cannot be
                            // reported again from that view.
                            Task.Run(() =>
                                Function.SendEmail(context, $"{appName} + App Error", messageBody));
                        }
                        catch (System.Exception)
                        {
                        }

                        cardMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessageBody).Visibility =
                            ViewStates.Gone;
                    };
            });
        }

        // One retry per IOException. If the retried call hits another IOException it retries
        // again, so there is no fixed limit.
        if (retryDownload)
            await DownloadFeedAsync(context, isFirstLoad, shimmerFrameLayout, recycleview, cardMessage, pageIndex,
                    cancellationToken: cancellationToken)
                .ConfigureAwait(false);
    }

    /// <summary>
    /// Null values in the optional filters are dropped from the query by RequestUriUtil, so only
    /// the filters that were given reach the REST route.
    /// </summary>
    private static async Task<List<RootObject>> GetPostsAsync(FragmentActivity context, int? pageIndex, int? perPage,
        string orderBy = "date",
        string categories = null, string author = null, string search = null, string exclude = null)
    {
        try
        {
            // For example, page 2 with 10 per page and no filters becomes
            // "&per_page=10&page=2&orderby=date" appended to the posts route.
            var postListAll = new Dictionary<string, string>
            {
                //Number of posts per page
                {"per_page", $"{perPage}"},
                {"page", $"{pageIndex}"},
                {"orderby", orderBy},
                {"categories", categories},
                {"author", author},
                {"search", search},
                {"exclude", exclude}
            };
            // A null list from FetchJsonAsync for a non-JSON answer is passed through as null. A
            // thrown error becomes an empty list instead.
            return await FetchJsonAsync<RootObject>(RequestUriUtil.GetUriWithQueryString(
                $"{GetAppUrl(context)}{ClientLinks.Posts}",
                postListAll)).ConfigureAwait(false);
        }
        catch (System.Exception)
        {
            return Enumerable.Empty<RootObject>().ToList();
        }
    }

    public static async Task OffLinePostsAsync(Android.Content.Context context, CancellationToken? cancellationToken)
    {
        // Nothing is fetched on the app's very first launch.
        if (VersionTracking.IsFirstLaunchEver)
            return;

        // Picks the site URL by the same "UrlType" rule as GetAppUrl, but this overload takes a
        // plain Context.
        var AppUrlx = (Function.Pref?.GetString("UrlType", "W") == "W"
            ? context?.GetString(Resource.String.WordpressSiteUrl)
            : context?.GetString(Resource.String.BlogspotSiteUrl)).AsMemory();
        // Only a fetched, non-empty list replaces the posts cached under the site URL.
        var postList = new List<RootObject>();
        try
        {
            // Only the first page is requested. Its size is the PostLimits preference, with a
            // default of 5 here where the feed path's default is 10.
            var postListAll = new Dictionary<string, string>
            {
                {"per_page", $"{Function.Pref?.GetInt("PostLimits", 5)}"},
                {"page", "1"},
            };
            postList = await FetchJsonAsync<RootObject>(RequestUriUtil.GetUriWithQueryString(
                $"{AppUrlx}{ClientLinks.Posts}",
                postListAll)).ConfigureAwait(false);
        }
        catch (System.Exception)
        {
            postList = Enumerable.Empty<RootObject>().ToList();
        }

        try
        {
            // The cache is written with 2 as AddToCacheAsync's third argument, where
            // DownloadFeedAsync passes 5.
            if (postList is { Count: > 0 })
                await Function.AddToCacheAsync($"{AppUrlx}", postList, 2).ConfigureAwait(false);
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Requests five posts in the given category and excludes the post currently open. The card is
    /// shown only when at least one post comes back.
    /// </summary>
    public static async Task RelatedPostsAsync(FragmentActivity context, RadListView recycleview,
        LinearLayout cardview, string categoryId, string excludePostId)
    {
        try
        {
            var items = await GetPostsAsync(context, 1, 5, "date", categoryId, null, null, excludePostId)
                .ConfigureAwait(false);
            if (items != null && items.Count > 0)
            {
                // Mode 3 with false is passed to RecycleAdapter. The adapter is also kept in the
                // shared static field, where it replaces the feed's adapter reference.
                _adapter = new RecycleAdapter(context, items, 3, false);
                (context as Activity)?.RunOnUiThread(() =>
                {
                    recycleview?.SetAdapter(_adapter);
                    cardview.Visibility = ViewStates.Visible;
                });
            }
        }
        catch (EOFException)
        {
        }
        catch (IndexOutOfBoundsException)
        {
        }
        catch (UnknownHostException)
        {
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// The WidgetPosts route carries its own per_page=5 and date order, so no query builder is
    /// needed here.
    /// </summary>
    public static async Task<List<RootObject>> WidgetPostAsync(Android.Content.Context context)
    {
        try
        {
            var appUri = (Function.Pref?.GetString("UrlType", "W") == "W"
                    ? context?.GetString(Resource.String.WordpressSiteUrl)
                    : context?.GetString(Resource.String.BlogspotSiteUrl))
                .AsMemory();

            return await FetchJsonAsync<RootObject>(
                    $"{appUri}{ClientLinks.WidgetPosts}")
                .ConfigureAwait(false);
        }
        catch (System.Exception)
        {
            return Enumerable.Empty<RootObject>().ToList();
        }
    }

    // ReSharper disable once UnusedMethodReturnValue.Global
    public static async Task<string> CheckNewPostAsync(Android.Content.Context context)
    {
        try
        {
            var appUri = (Function.Pref?.GetString("UrlType", "W") == "W"
                    ? context?.GetString(Resource.String.WordpressSiteUrl)
                    : context?.GetString(Resource.String.BlogspotSiteUrl))
                .AsMemory();

            // Returns the id of the first post as a string. An empty list throws inside the try
            // and gives "0", and a null list gives null.
            return (await FetchJsonAsync<RootObject>(
                $"{appUri}{ClientLinks.NewPost}"
            ).ConfigureAwait(false))?[0]?.Id.ToString();

        }
        catch (System.Exception)
        {
            return "0";
        }
    }

    // ReSharper disable once UnusedMember.Global
    public static async Task<List<EmbeddedWpTerm>> GetCategoriesAsync(FragmentActivity context,
        int? pageIndex, int? perPage,
        string search = null, string exclude = null)
    {
        // Query parameters whose value is null are left out of the request, as in the other
        // fetchers.
        try
        {
            // The Categories route itself adds hide_empty and descending order.
            var postListAll = new Dictionary<string, string>
            {
                //Number of categories per page
                {"per_page", $"{perPage}"},
                {"page", $"{pageIndex}"},
                {"search", search},
                {"exclude", exclude}
            };
            return await FetchJsonAsync<EmbeddedWpTerm>(
                RequestUriUtil.GetUriWithQueryString(
                    $"{GetAppUrl(context)}{ClientLinks.Categories}",
                    postListAll)).ConfigureAwait(false);
        }
        catch (System.Exception)
        {
            return Enumerable.Empty<EmbeddedWpTerm>().ToList();
        }
    }

    public static async Task<List<EmbeddedAuthor>> GetUsersAsync(FragmentActivity context, int? pageIndex,
        int? perPage, string orderBy,
        string search = null, string exclude = null)
    {
        try
        {
            // orderBy is sent even when it is null, in which case the builder drops it.
            var postListAll = new Dictionary<string, string>
            {
                //Number of users per page
                {"per_page", $"{perPage}"},
                {"page", $"{pageIndex}"},
                {"orderby", orderBy},
                {"search", search},
                {"exclude", exclude}
            };
            return await FetchJsonAsync<EmbeddedAuthor>(
                RequestUriUtil.GetUriWithQueryString(
                    $"{GetAppUrl(context)}{ClientLinks.Users}",
                    postListAll)).ConfigureAwait(false);
        }
        catch (System.Exception)
        {
            return Enumerable.Empty<EmbeddedAuthor>().ToList();
        }
    }

    public static async Task<string> GetCommentsCountAsync(FragmentActivity context, string postId)
    {
        try
        {
            // At most 100 comments are fetched, only to count them.
            var postList = new Dictionary<string, string>
            {
                //Number of comments per page
                {"per_page", $"{100}"},
                {"page", $"{1}"},
                {"orderby", "date"},
                {"post", postId}
            };
            var items = await FetchJsonAsync<Reply>(RequestUriUtil.GetUriWithQueryString(
                $"{GetAppUrl(context)}{ClientLinks.CommentsCount}",
                postList)).ConfigureAwait(false);
            // For example, 100 items give "100+", 37 give "37", and none or a null list give "00".
            // Any larger number is never seen because the page size is capped at 100.
            return items != null && items.Count > 0 ? items.Count == 100 ? "100+" : items.Count.ToString() : "00";
        }
        catch (System.Exception)
        {
            return "00";
        }
    }

    public static async Task<List<Reply>> GetCommentsAsync(FragmentActivity context, string postId,
        int perPage, int pageIndex)
    {
        try
        {
            // Any page size and page index can be passed, and only comments of the given post are
            // requested.
            var postList = new Dictionary<string, string>
            {
                //Number of comments per page
                {"per_page", $"{perPage}"},
                {"page", $"{pageIndex}"},
                {"post", postId}
            };
            return await FetchJsonAsync<Reply>(RequestUriUtil.GetUriWithQueryString(
                $"{GetAppUrl(context)}{ClientLinks.Comments}",
                postList)).ConfigureAwait(false);
        }
        catch (System.Exception)
        {
            return Enumerable.Empty<Reply>().ToList();
        }
    }

    public static async Task<YoutubeRoot> GetVideosAsync(FragmentActivity context)
    {
        try
        {
            // XmlDocument.Load downloads the feed synchronously on the calling thread. Only the
            // XML-to-JSON conversion is moved to the thread pool.
            var doc = new System.Xml.XmlDocument();
            doc.Load("https://www.youtube.com/feeds/videos.xml?channel_id=" +
                     context?.GetString(Resource.String.YouTubeChannelId));
            var jsonText = await Task.Run(() => JSon.XmlToJsonAsync(doc)).ConfigureAwait(false);
            // A failed conversion, a null result or any exception gives an empty YoutubeRoot
            // rather than null.
            return DeserializeData<YoutubeRoot>(jsonText) ?? new YoutubeRoot();
        }
        catch (EOFException)
        {
            return new YoutubeRoot();
        }
        catch (IndexOutOfBoundsException)
        {
            return new YoutubeRoot();
        }
        catch (UnknownHostException)
        {
            return new YoutubeRoot();
        }
        catch (System.Exception)
        {
            return new YoutubeRoot();
        }
    }

    // get List of Video Comments
    public static async Task<List<CommentItem>> GetVideoCommentsAsync(FragmentActivity context, string videoId,
        string pageToken = null)
    {
        try
        {
            // The API key comes from a string resource. A null pageToken is dropped, which
            // requests the first page.
            var parameterAll = new Dictionary<string, string>
            {
                {"key", context?.GetString(Resource.String.GooglePlus_Api_Key)},
                //Number of comments per page
                {"maxResults", $"{Function.Pref?.GetInt("PostLimits", 5)}"},
                {"pageToken", pageToken},
                {"videoId", videoId}
            };
            var responseItems = await FetchJsonAsync<CommentsRoot>(
                RequestUriUtil.GetUriWithQueryString(
                    "https://www.googleapis.com/youtube/v3/commentThreads?part=snippet&textFormat=plainText" +
                    "&fields=nextPageToken,pageInfo/totalResults," +
                    "items(id,snippet(totalReplyCount,topLevelComment/snippet(authorDisplayName,authorProfileImageUrl,authorChannelUrl,textOriginal,likeCount,publishedAt)))",
                    parameterAll)).ConfigureAwait(false);
            // The response is a one-element list holding the page object. A final page has no
            // next-page token, which clears the token and so ends the paging.
            if (responseItems is { Count: > 0 })
            {
                // The token is stored as a nullable memory, so a missing token ends up as an empty
                // memory, not null.
                CNextPage = responseItems[0]?.NextPageToken.AsMemory();
                return responseItems?[0]?.Items;
            }

            return Enumerable.Empty<CommentItem>().ToList();
        }
        catch (System.Exception)
        {
            return Enumerable.Empty<CommentItem>().ToList();
        }
    }

    // Sub Comment
    public static async Task<List<TopLevelComment>> GetVideoSubCommentsAsync(FragmentActivity context,
        string parentId, string pageToken = null)
    {
        try
        {
            // Same paging as the thread request, but the replies are taken from a single parent
            // comment.
            var parameterAll = new Dictionary<string, string>
            {
                {"key", context?.GetString(Resource.String.GooglePlus_Api_Key)},
                //Number of comments per page
                {"maxResults", $"{Function.Pref?.GetInt("PostLimits", 5)}"},
                {"pageToken", pageToken},
                {"parentId", parentId}
            };
            var items = await FetchJsonAsync<SubCommentsRoot>(
                    RequestUriUtil.GetUriWithQueryString(
                        "https://www.googleapis.com/youtube/v3/comments?part=snippet&textFormat=plainText" +
                        "&fields=nextPageToken,items/snippet(authorDisplayName,authorProfileImageUrl," +
                        "authorChannelUrl,textOriginal,likeCount,publishedAt)",
                        parameterAll))
                .ConfigureAwait(false);
            var items1 = items;
            // Updates the shared reply page token. If the answer is null, SNextPage is set to
            // null. A list without an element throws and ends in the catch, which returns an empty
            // list.
            SNextPage = items1?[0].NextPageToken.AsMemory();
            return items?[0]?.Items;
        }
        catch (System.Exception)
        {
            return Enumerable.Empty<TopLevelComment>().ToList();
        }
    }

    /// <summary>
    /// The source language is detected automatically (sl=auto), and the text is sent as
    /// HTML-formatted input.
    /// </summary>
    public static async Task<List<Sentence>> TranslateTextAsync(string textToTranslate, string toLanguage)
    {
        try
        {
            // q carries the whole text as one escaped query value, so long texts make long URLs.
            var postListAll = new Dictionary<string, string>
            {
                //translated Language
                {"tl", toLanguage},
                //Text To Translate
                {"q", textToTranslate}
            };
            // The answer is an object whose sentences hold the translation.
            return (await FetchJsonAsync<TranslateRoot>(RequestUriUtil.GetUriWithQueryString(
                "https://translate.googleapis.com/translate_a/single?client=gtx&sl=auto" +
                "&format=html&dt=t&ie=UTF-8&oe=UTF-8&dj=1&source=icon",
                postListAll)).ConfigureAwait(false))?[0]?.Sentences ?? Enumerable.Empty<Sentence>().ToList();
        }
        catch (EOFException)
        {
            return Enumerable.Empty<Sentence>().ToList();
        }
        catch (IndexOutOfBoundsException)
        {
            return Enumerable.Empty<Sentence>().ToList();
        }
        catch (UnknownHostException)
        {
            return Enumerable.Empty<Sentence>().ToList();
        }
        catch (System.Exception)
        {
            return Enumerable.Empty<Sentence>().ToList();
        }
    }

    /// <summary>
    /// Appends key=value pairs to a base URI and skips parameters whose value is null.
    /// </summary>
    private static class RequestUriUtil
    {
        public static string GetUriWithQueryString(string requestUri, Dictionary<string, string> queryStringParams)
        {
            var sb = ZString.CreateStringBuilder();
            sb.Append(requestUri);
            // Null values are skipped. Empty strings are kept and sent as "key=".
            foreach (var parameter in queryStringParams.Where(parameter => parameter.Value != null))
            {
                // The separator depends only on the base URI and never on the pairs appended so
                // far. Every caller's base already contains '?', so each pair is joined with '&'.
                sb.Append(requestUri.Contains('?') ? '&' : '?');
                sb.Append(parameter.Key);
                sb.Append('=');
                // Values are percent-escaped. Keys are written as they are.
                sb.Append(Uri.EscapeDataString(parameter.Value));
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Posts to the main thread. An empty list with an error panel shows a message. A null list
    /// changes nothing. Any other list gets a new adapter chosen by adapterType, after which the
    /// list replaces the shimmer.
    /// </summary>
    public static void UpdateUi<T>(FragmentActivity context, string adapterType, List<T> postList,
        ShimmerFrameLayout shimmerFrameLayout,
        RadListView recycleview, LinearLayout errorMessage, int spaceBetweenAds = 8, Fragment frag = null,
        int isFirstLoad = 1)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // This branch needs both an empty list and a non-null error panel. An empty list
            // without a panel goes on to build an empty adapter.
            if (postList is { } && postList.Count == 0 && errorMessage is { })
            {
                try
                {
                    // Only a first fresh load checks whether the site answers. If it does not, a
                    // report email is started and the retry message is shown without its body
                    // line.
                    if (isFirstLoad == 0 && !Function.IsWebsiteOn($"{GetAppUrl(context)}"))
                    {
                        try
                        {
                            var messageBody = "Report a server or app problem \n\n\n------------------------------" +
                                              "\n\n***Please don't remove this***\nApp Name" +
                                              $" :({Microsoft.Maui.ApplicationModel.AppInfo.PackageName})" +
                                              $"\n AppVersion :{Microsoft.Maui.ApplicationModel.AppInfo.VersionString}" +
                                              $"\n Phone : \n --Manufacturer :  {Microsoft.Maui.Devices.DeviceInfo.Manufacturer}"
                                              + $" \n--Model : {Microsoft.Maui.Devices.DeviceInfo.Model} \n--Os Version : {Microsoft.Maui.Devices.DeviceInfo.Version}";
                            Task.Run(() => Function.SendEmail(context,
                                $"{Microsoft.Maui.ApplicationModel.AppInfo.PackageName} + App Error", messageBody));
                        }
                        catch (System.Exception)
                        {
                        }

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Gone,
                                errorMessage, ViewStates.Visible);
                            ((TextView)errorMessage
                                .FindViewById<MaterialTextView>(Resource.Id.errorMessageBody)).Visibility =
                                ViewStates.Gone;
                            ((TextView)errorMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessage)).Text =
                                context?.GetString(Resource.String.Error_RetryConnection);
                        });
                        return;
                    }
                }
                catch (System.Exception)
                {
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Gone, errorMessage,
                        ViewStates.Visible);
                    // The body line is visible only for the posts type "P". Comments ("Pc") and
                    // "F" get their own empty-state texts, and every other type gets the generic
                    // no-data text.
                    errorMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessageBody).Visibility =
                        adapterType == "P" ? ViewStates.Visible : ViewStates.Gone;
                    ((TextView)errorMessage.FindViewById<MaterialTextView>(Resource.Id.errorMessage)).Text =
                        adapterType switch
                        {
                            "Pc" => context?.GetString(Resource.String.noComment),
                            "F" => context?.GetString(Resource.String.no_channels),
                            _ => context?.GetString(Resource.String.Error_NoData)
                        };
                });
                return;
            }

            // A null list, such as the one FetchJsonAsync gives for a non-JSON answer, leaves all
            // three views as they were, so a running shimmer keeps running.
            if (postList is null) return;
            // Every code except "F" ignores frag. "F" without a fragment and any unknown code both
            // fall back to the posts adapter.
            ListViewAdapter aAdapter = adapterType switch
            {
                "P" => new RecycleAdapter(context, postList, spaceBetweenAds),
                "X" => new RecycleAdapter(context, postList, spaceBetweenAds, false),
                "C" => new CategoryAdapter(context, postList),
                "V" => new VideosAdapter(context, postList),
                "U" => new UsersAdapter(context, postList),
                "Pc" => new PostCommentsAdapter(context, postList),
                "F" => frag is not null
                    ? new DbAdapter(frag, context, postList)
                    : new RecycleAdapter(context, postList, spaceBetweenAds),
                "S" => new LiveScoreAdapter(context, postList),
                _ => new RecycleAdapter(context, postList, spaceBetweenAds)
            };
            recycleview?.SetAdapter(aAdapter);
            try
            {
                // PreventWhenEmpty holds back restoring the saved scroll position until the
                // adapter has items. The try keeps a failure here from blocking the swap to the
                // list.
                if (AndroidX.RecyclerView.Widget.RecyclerView.Adapter.StateRestorationPolicy.PreventWhenEmpty is { })
                    aAdapter.SetStateRestorationPolicy(AndroidX.RecyclerView.Widget.RecyclerView.Adapter
                        .StateRestorationPolicy.PreventWhenEmpty);
            }
            catch (System.Exception)
            {
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The list is revealed only after its adapter is set, so it never appears empty
                // between the two steps.
                UIupdater(shimmerFrameLayout, ViewStates.Gone, recycleview, ViewStates.Visible, errorMessage,
                    ViewStates.Gone);
            });
        });
    }

    //Update users interface
    public static void UIupdater(ShimmerFrameLayout shimmerFrameLayout, ViewStates shimmerVisible,
       RadListView recycleView, ViewStates recycleVisible, LinearLayout errorMessage, ViewStates errorVisible)
    {
        // Can be called from any thread, since the whole update is posted to the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            shimmerFrameLayout.Visibility = shimmerVisible;
            // The animation starts when the shimmer is shown and stops when it is Gone. Invisible
            // only hides it and leaves the animation as it was.
            switch (shimmerVisible)
            {
                case ViewStates.Visible:
                    shimmerFrameLayout.StartShimmer();
                    break;
                case ViewStates.Invisible:
                    break;
                case ViewStates.Gone:
                    shimmerFrameLayout.StopShimmer();
                    break;
            }

            recycleView.Visibility = recycleVisible;
            errorMessage.Visibility = errorVisible;
        });
    }

    // To Save Latest Post Id in App (reference to Message Posts)
    public static void LastArticle(string id)
    {
        try
        {
            // Saves the id under "ArticleID" with Apply, which writes in the background. Without
            // preferences, or on any error, nothing is saved.
            var sharedPreferencesEditor = Function.Pref?.Edit();
            sharedPreferencesEditor?.PutString("ArticleID", id);
            sharedPreferencesEditor?.Apply();
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// WordPress REST routes given in the rest_route query form, so each already contains '?' and
    /// further parameters join with '&amp;'. The _fields lists limit each response to the
    /// properties the models read.
    /// </summary>
    private static class ClientLinks
    {
        public const string Posts =
            "/?rest_route=/wp/v2/posts&_embed&_fields=id,title,categories,content.rendered,date,_links.wp:term,_links.wp:featuredmedia,_links.author";

        public const string NewPost = "/?rest_route=/wp/v2/posts&_fields=id";

        public const string WidgetPosts = "/?rest_route=/wp/v2/posts&_fields=title,date&per_page=5&orderby=date";

        public const string Categories =
            "/?rest_route=/wp/v2/categories&_fields=id,count,name,slug&hide_empty=true&order=desc";

        public const string Users = "/?rest_route=/wp/v2/users&_fields=id,name,avatar_urls&has_published_posts";

        public const string Comments =
            "/?rest_route=/wp/v2/comments&_fields=id,author_name,date,content,author_avatar_urls";

        public const string CommentsCount = "/?rest_route=/wp/v2/comments&_fields=id";

        public const string VideoComments =
            "/youtube/v3/commentThreads?part=snippet&textFormat=plainText&fields=nextPageToken,pageInfo/totalResults,items(id,snippet(totalReplyCount,topLevelComment/snippet(authorDisplayName,authorProfileImageUrl,authorChannelUrl,textOriginal,likeCount,publishedAt)))";

        public const string VideoSubComments =
            "/youtube/v3/comments?part=snippet&textFormat=plainText&fields=nextPageToken,items/snippet(authorDisplayName,authorProfileImageUrl,authorChannelUrl,textOriginal,likeCount,publishedAt)";
    }
}
