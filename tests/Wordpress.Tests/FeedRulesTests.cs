/*
 * Loads the feed through GetJson.DownloadFeedAsync into freshly inflated feed layouts and reads
 * back what the list adapter and the message panel show. The tests cover the WordPress query
 * parameters, empty and refused answers, the end of paging and the offline cache. Load passes page
 * 1 with optional filters. Rows and Message read results on the UI thread once the posted work has
 * run. PostLimits swaps the stored page size and returns the old one, so each test can restore it
 * in finally. The paging and offline tests drive the real news screen through the fixture's shell
 * commands.
 */
using System.Text.RegularExpressions;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Com.Telerik.Widget.List;
using Facebook.Shimmer;
using StandIn;
using Wordpress.Adapters;
using Wordpress.Helpers;
using Wordpress.Models;
using Xunit;

namespace Wordpress.Tests;

/// The WordPress queries the lists rest on (page size, filters), their empty and refused answers, the end of paging
/// and the offline feed, against the real WordPress.
[Collection("device")]
public class FeedRulesTests(DeviceFixture fixture)
{
    static FragmentActivity Act => (FragmentActivity)Device.TopActivity;

    T OnMain<T>(Func<T> f) => fixture.Shell.Invoke(f);

    /// A fresh feed layout (shimmer, list, message panel) as the news tab inflates it.
    View Feed() => OnMain(() => LayoutInflater.From(Act).Inflate(Resource.Layout.item_cardfeedview, null));

    /// <summary>
    /// Always asks for page 1, and mode is passed through as given. The tests use 2 for a network
    /// load and 0 together with saved to read the cache. save writes the result to the cache.
    /// </summary>
    static Task Load(View feed, int mode, string categories = null, string author = null, string search = null, string exclude = null,
        bool save = false, bool saved = false) =>
        GetJson.DownloadFeedAsync(Act, mode, feed.FindViewById<ShimmerFrameLayout>(Resource.Id.shimmer_text), feed.FindViewById<RadListView>(Resource.Id.cardListView),
            feed.FindViewById<LinearLayout>(Resource.Id.card_message), 1, saveData: save, getSaved: saved, categories: categories, author: author,
            search: search, exclude: exclude);

    /// The posts the list shows (null: no list), once the posted UI work ran.
    List<RootObject> Rows(View feed)
    {
        // An empty round trip to the UI thread: work the download posted earlier runs before it,
        // so the adapter read that follows sees the result.
        OnMain(() => 0);
        // Null when no RecycleAdapter was set, which is how an empty or failed load shows here.
        return OnMain(() => (feed.FindViewById<RadListView>(Resource.Id.cardListView).GetAdapter() as RecycleAdapter)?.Items.Cast<RootObject>().ToList());
    }

    /// <summary>
    /// Null while the message panel is hidden, otherwise the text it shows.
    /// </summary>
    string Message(View feed) => OnMain(() => feed.FindViewById<LinearLayout>(Resource.Id.card_message).Visibility == ViewStates.Visible
        ? feed.FindViewById<TextView>(Resource.Id.errorMessage).Text : null);

    int PostLimits(int n)
    {
        // The default of 10 is what gets written back on restore when no value was stored.
        var was = Function.Pref.GetInt("PostLimits", 10);
        Function.Pref.Edit().PutInt("PostLimits", n).Apply();
        return was;
    }

    [Theory]
    [InlineData("per_page", null)]
    [InlineData("categories", "رياضة")]
    [InlineData("author", "منى عبد الله")]
    [InlineData("search", "أسعار الذهب")]
    [InlineData("exclude", null)]
    public async Task PostsQueryCarriesThePageSizeAndEachFilter(string filter, string value)
    {
        _ = fixture.Shell;
        var was = PostLimits(4);
        try
        {
            // Each filter needs the value its query parameter takes. Category and author names are
            // looked up to their numeric ids, exclude uses the newest post's id from
            // CheckNewPostAsync, and search passes its text as it is.
            var id = filter switch
            {
                "categories" => Assert.Single(await GetJson.GetCategoriesAsync(Act, 1, 10, value)).Id.ToString(),
                "author" => (await GetJson.GetUsersAsync(Act, 1, 10, "id")).Single(u => u.Name == value).Id.ToString(),
                "exclude" => await GetJson.CheckNewPostAsync(Act),
                _ => value
            };
            var feed = Feed();
            // Only the filter under test is set and the others stay null, so each case checks one
            // parameter alone.
            await Load(feed, 2, filter == "categories" ? id : null, filter == "author" ? id : null, filter == "search" ? id : null, filter == "exclude" ? id : null);
            var rows = Rows(feed);
            // Only one post matches this search, so the page size cannot be checked and the case
            // ends here.
            if (filter == "search")
            {
                Assert.Equal("ارتفاع أسعار الذهب في الأسواق المحلية", Assert.Single(rows).Title.Rendered);
                return;
            }
            // With the page size at 4, every other case fills exactly one page of 4 posts, newest
            // first.
            Assert.Equal(4, rows.Count);
            Assert.Equal(rows.OrderByDescending(p => p.Date), rows);
            if (filter == "categories") Assert.All(rows, p => Assert.Contains(int.Parse(id), p.Categories));
            if (filter == "author") Assert.All(rows, p => Assert.Equal(value, p.Embedded.Author[0].Name));
            // Excluding the newest post must drop the one that would otherwise come first.
            if (filter == "exclude") Assert.DoesNotContain(rows, p => p.Id.ToString() == id);
        }
        finally
        {
            PostLimits(was);
        }
    }

    [Fact]
    public async Task EmptyAndRefusedAnswersShowNoDataOrZero()
    {
        _ = fixture.Shell;
        var feed = Feed();
        await Load(feed, 2);
        var posts = Rows(feed);
        // The 4th newest post has 4 comments, the 2nd none; an id WordPress refuses (400) counts none as well.
        Assert.Equal("4", await GetJson.GetCommentsCountAsync(Act, posts[3].Id.ToString()));
        // A post with no comments shows "00", and so does an id that WordPress refuses.
        Assert.Equal("00", await GetJson.GetCommentsCountAsync(Act, posts[1].Id.ToString()));
        Assert.Equal("00", await GetJson.GetCommentsCountAsync(Act, "abc"));
        Assert.Empty(await GetJson.GetCategoriesAsync(Act, 1, 10, "لا-يوجد"));
        // The '&' stays inside the search value, so nothing matches and the panel says so.
        feed = Feed();
        await Load(feed, 2, search: "الذهب&x");
        Assert.Null(Rows(feed));
        Assert.Equal(Act.GetString(Resource.String.Error_NoData), Message(feed));
    }

    void Home() => fixture.Home();

    /// <summary>
    /// The list's line in the screen dump, where its loading or refreshing state shows.
    /// </summary>
    string FeedState() => Regex.Match(fixture.Shell.Run("screen"), "RadListView #cardListView.*").Value;

    /// <summary>
    /// -1 tells a missing list or adapter apart from an empty one.
    /// </summary>
    int FeedCount() => OnMain(() => FindFeed()?.GetAdapter()?.ItemCount ?? -1);

    static RadListView FindFeed()
    {
        // Searches depth first from the top activity's decor view, so it finds the feed list of
        // whatever screen is on top.
        var views = new Stack<View>([Device.TopActivity.Window.DecorView]);
        while (views.TryPop(out var v))
        {
            if (v is RadListView l && l.Id == Resource.Id.cardListView) return l;
            if (v is ViewGroup g) for (var i = 0; i < g.ChildCount; i++) views.Push(g.GetChildAt(i));
        }
        return null;
    }

    [Fact]
    public void PagingEndsAtTheLastShortPage()
    {
        var was = PostLimits(10);
        try
        {
            Home();
            fixture.Shell.Run("pull cardListView");
            Assert.Equal(10, FeedCount());
            fixture.Shell.Run("end cardListView");
            fixture.Shell.Run("end cardListView");
            // Two load-mores after the first page give 10 + 10 + 5 = 25, so the third page is the
            // short last one.
            Assert.Equal(25, FeedCount());
            // Past the end WordPress refuses the page: nothing is added and the list does not stay loading.
            fixture.Shell.Run("end cardListView");
            Assert.Equal(25, FeedCount());
            Assert.DoesNotContain("loading", FeedState());
        }
        finally
        {
            PostLimits(was);
        }
    }

    [Fact]
    public async Task OfflineTheFeedComesFromAnUnexpiredCacheOrSaysTheConnectionIsLost()
    {
        Home();
        var site = GetJson.GetAppUrl(Act).ToString();
        // The kept entry is read first and put back in finally, so later tests still find the
        // cached feed they expect.
        var kept = await CacheAdapter.Get<List<RootObject>>(site);
        try
        {
            var feed = Feed();
            await Load(feed, 2, save: true);
            var online = Rows(feed).Select(p => p.Id).ToList();
            // Cache writes land asynchronously, so this waits until the cached ids match the
            // loaded ones exactly, in order.
            await CacheRulesTests.Until(async () => (await CacheAdapter.Get<List<RootObject>>(site))?.Select(p => p.Id).SequenceEqual(online) == true);
            fixture.Shell.Run("offline");
            // The shown feed ends a load-more and a pull at once instead of spinning.
            var rows = FeedCount();
            Assert.True(rows > 0);
            fixture.Shell.Run("end cardListView");
            fixture.Shell.Run("pull cardListView");
            Assert.Equal(rows, FeedCount());
            Assert.DoesNotMatch("loading|refreshing", FeedState());
            feed = Feed();
            // Mode 0 with saved reads the entry kept under the site URL instead of the network.
            await Load(feed, 0, saved: true);
            Assert.Equal(online, Rows(feed).Select(p => p.Id));
            // An expired entry is not shown.
            await CacheAdapter.Empty(site);
            // The same rows are added back with a negative lifetime, so only expiry differs from
            // the previous load.
            CacheAdapter.Add(site, Rows(feed), TimeSpan.FromMinutes(-1));
            await CacheRulesTests.Until(() => CacheAdapter.Exists(site));
            feed = Feed();
            await Load(feed, 0, saved: true);
            Assert.Null(Rows(feed));
            Assert.Equal(Act.GetString(Resource.String.Error_LostConnection), Message(feed));
        }
        finally
        {
            fixture.Shell.Run("online");
            await CacheAdapter.Empty(site);
            // A lifetime of 5 is given when the kept entry is restored.
            if (kept != null) await Function.AddToCacheAsync(site, kept, 5);
        }
    }
}
