using System.Net;
using System.Text.RegularExpressions;
using AndroidX.Fragment.App;
using StandIn;
using Wordpress.Helpers;
using Xunit;

namespace Wordpress.Tests;

/// Jobs 1-9: the start, the feed and its paging, the new-posts button, an article, the swipe slider, bookmarks and
/// the searches, each run in the device as a user would.
[Collection("device")]
public class FeedJobsTests(DeviceFixture fixture)
{
    // The site's five newest posts; Book has 4 comments and is the only culture post of them.
    const string Newest = "إطلاق تطبيق جديد لتعلم البرمجة باللغة العربية", Team = "المنتخب يستعد لمباراة ودية الأسبوع المقبل",
        Gold = "ارتفاع أسعار الذهب في الأسواق المحلية", Book = "معرض الكتاب يفتح أبوابه للزوار", Heart = "نصائح للحفاظ على صحة القلب في الشتاء";

    static FragmentActivity Act => (FragmentActivity)Device.TopActivity;

    string Run(string command) => fixture.Shell.Run(command);

    T OnMain<T>(Func<T> f) => fixture.Shell.Invoke(f);

    string Str(int id) => OnMain(() => Act.GetString(id));

    static string[] Texts(string screen, string id) => Regex.Matches(screen, $"#{id} \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

    string Home() => fixture.Home(anew: true);

    /// The number (from 1) of the feed row titled title.
    static int Row(string screen, string title) => Array.IndexOf(Texts(screen, "itemTitle"), title) + 1;

    static async Task<List<Database.Favorites>> Saved(params string[] titles) =>
        (await Database.GetAll()).Where(f => titles.Contains(f.Title)).ToList();

    static async Task Unsave(params string[] titles)
    {
        foreach (var f in await Saved(titles)) await Database.DeleteOneAsync(f.Id);
    }

    static void SwipeMode(bool on) => Function.Pref.Edit().PutBoolean("ISwipeRight", on).Apply();

    [Fact]
    public void StartShowsTheSplashThenTheNewsScreenWithItsTwoTabs()
    {
        Assert.Contains("#Splash_name", fixture.Shell.FirstScreen);
        var s = Home();
        Assert.StartsWith("[MainActivity]", s);
        Assert.Equal(OnMain(() => Act.Resources.GetTextArray(Resource.Array.tabsTitle)[0].ToString()), Texts(s, "toolbar").Single());
        Assert.Equal(["drawable/ic_cuprun", "drawable/ic_bookmark"], Regex.Matches(s, @"TabView \[([\w/]+)").Select(m => m.Groups[1].Value));
        Assert.Equal(Newest, Texts(s, "itemTitle")[0]);
        // Back from another drawer screen the news screen has its two tabs again.
        Run("nav nav_setting");
        Run("back");
        Assert.Equal(2, Regex.Matches(Run("screen"), "TabView").Count);
    }

    [Fact]
    public void BrowseTheLatestPosts()
    {
        var kept = Texts(Home(), "itemTitle");
        Assert.NotEmpty(kept);
        Run("pull cardListView");
        var page1 = Texts(Run("screen"), "itemTitle");
        Assert.Equal(10, page1.Length);
        Assert.Equal(Newest, page1[0]);
        Run("end cardListView");
        var two = Texts(Run("screen"), "itemTitle");
        Assert.Equal(page1, two.Take(10));
        Assert.Equal(20, two.Distinct().Count());
        Run("pull cardListView");
        Assert.Equal(page1, Texts(Run("screen"), "itemTitle"));

        // Requests fail while the phone says it is on line: the panel says so, and since the site's host answers,
        // no problem report is composed. Retry loads the feed again.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
        try
        {
            Run("pull cardListView");
            var s = Run("screen");
            Assert.Empty(Texts(s, "itemTitle"));
            Assert.Equal(Str(Resource.String.Error_NoData), Texts(s, "errorMessage").Single());
            Assert.DoesNotContain("App Error", Run("log"));
        }
        finally
        {
            Run("online");
        }
        Run("tap txt_Button");
        Assert.Equal(page1, Texts(Run("screen"), "itemTitle"));

        // Off line, a new news screen shows the page kept in the cache.
        Run("offline");
        try
        {
            Assert.Equal(kept, Texts(Home(), "itemTitle"));
        }
        finally
        {
            Run("online");
        }
    }

    [Fact]
    public void NewPostsButtonShowsWhenANewerPostExists()
    {
        Home();
        Run("pull cardListView");
        var newest = OnMain(() => Function.Pref.GetString("ArticleID", "0"));
        Assert.NotEqual("0", newest);
        // The last post the feed showed is an older one.
        Function.Pref.Edit().PutString("ArticleID", "1").Apply();
        var s = Home();
        Assert.Contains("#reload", s);
        Run("errors");
        Run("tap reload");
        Assert.DoesNotContain("original thread", Run("errors"));
        s = Run("screen");
        Assert.DoesNotContain("#reload", s);
        Assert.Equal(Newest, Texts(s, "itemTitle")[0]);
        Assert.Equal(newest, OnMain(() => Function.Pref.GetString("ArticleID", "0")));
        Assert.DoesNotContain("#reload", Home());
    }

    [Fact]
    public void OpenAnArticle()
    {
        Run($"tap vClickHolder {Row(Home(), Book) - 1}");
        var s = Run("screen");
        Assert.StartsWith("[RssDetails]", s);
        Assert.Equal(Book, Texts(s, "appbar_title").Single());
        Assert.Matches(@"#articleImageView \[https://content-host\.example/\S+/post-3-\d+x\d+\.jpg\]", s);
        Assert.Contains("دعا عدد من المختصين", Texts(s, "wc").Single());
        Assert.Equal("4", Texts(s, "count_tv").Single());
        // Related posts: five others of the same category.
        var related = Texts(s, "itemTitle");
        Assert.Equal(5, related.Length);
        Assert.DoesNotContain(Book, related);
        Assert.All(Texts(s, "itemCategoryTitle"), c => Assert.Contains("ثقافة", c));
    }

    [Fact]
    public void SwipeBetweenArticles()
    {
        SwipeMode(true);
        try
        {
            var feed = Texts(Home(), "itemTitle");
            Run($"tap vClickHolder {Row(Run("screen"), Book) - 1}");
            var s = Run("screen");
            Assert.StartsWith("[NewsSlider]", s);
            Assert.Equal(Book, Texts(s, "title").Single());
            Assert.Equal("4", Texts(s, "nbComments").Single());
            Assert.Contains("دعا عدد من المختصين", Texts(s, "webView").Single());
            Run("page res 5");
            s = Run("screen");
            Assert.Equal(feed[5], Texts(s, "title").Single());
            // Each page shows its own article, not the last one bound.
            Assert.Contains("وأكد المشاركون", Texts(s, "webView").Single());
        }
        finally
        {
            SwipeMode(false);
        }
    }

    [Fact]
    public async Task BookmarkAnArticleAndRemoveIt()
    {
        try
        {
            // From the article.
            Run($"tap vClickHolder {Row(Home(), Gold) - 1}");
            Run("tap fav");
            Assert.Contains("#fav [drawable/ic_favorite_full]", Run("screen"));
            Assert.Contains(Str(Resource.String.SuccessfulAdd), Run("log"));
            Assert.Equal(Gold, (await Saved(Gold)).Single().Title);
            Run("tap fav");
            Assert.Contains("#fav [drawable/ic_favorite_border]", Run("screen"));
            Assert.Empty(await Saved(Gold));

            // From the card's popup menu, which then offers to remove it.
            Run($"tap itemOptions {Row(Home(), Team)}");
            Run("menu save_post");
            Assert.Contains(Str(Resource.String.AddBookmark), Run("log"));
            Assert.Single(await Saved(Team));
            Run($"tap itemOptions {Row(Run("screen"), Team)}");
            Assert.Contains($"save_post \"{Str(Resource.String.RemoveBookmark)}\"", Run("menu"));
            Run("menu save_post");
            Assert.Empty(await Saved(Team));

            // From the slider: each page saves its own post, with its own image.
            SwipeMode(true);
            var feed = Texts(Home(), "itemTitle");
            Run($"tap vClickHolder {Row(Run("screen"), Book) - 1}");
            Run($"page res {Array.IndexOf(feed, Heart)}");
            Run("tap addfavorite");
            Run($"page res {Array.IndexOf(feed, Book)}");
            Run("tap addfavorite");
            Assert.Contains(Str(Resource.String.saveFavorites), Run("log"));
            Assert.Matches("post-4-.*jpg$", (await Saved(Heart)).Single().Image);
            Assert.Matches("post-3-.*jpg$", (await Saved(Book)).Single().Image);
            Run("tap addfavorite");
            Assert.Contains(Str(Resource.String.removedFavorites), Run("log"));
            Assert.Empty(await Saved(Book));
        }
        finally
        {
            SwipeMode(false);
            await Unsave(Gold, Team, Heart, Book);
        }
    }

    [Fact]
    public async Task BookmarksListOpenDeleteAndRefresh()
    {
        const string Rendered = "الذهب &#8211; الفضة";
        try
        {
            foreach (var t in new[] { Team, Gold, Book })
            {
                Run($"tap itemOptions {Row(Home(), t)}");
                Run("menu save_post");
            }
            Home();
            Run("page view_pager 1");
            string[] Rows() => Texts(Run("screen"), "txtVdTitle");
            var rows = Rows();
            Assert.All(new[] { Team, Gold, Book }, t => Assert.Contains(t, rows));

            Run($"tap mainCard {Array.IndexOf(Rows(), Gold) + 1}");
            Assert.Equal(Gold, Texts(Run("screen"), "appbar_title").Single());
            Run("back");

            Run($"tap moreButton {Array.IndexOf(Rows(), Team) + 1}");
            Run("dialog positive");
            Assert.Contains(Str(Resource.String.deleted), Run("log"));
            Assert.DoesNotContain(Team, Rows());
            Assert.Empty(await Saved(Team));

            Run($"swipe recyclerView {Array.IndexOf(Rows(), Gold) + 1}");
            Assert.DoesNotContain(Gold, Rows());
            Assert.Empty(await Saved(Gold));
            Assert.Single(await Saved(Book));

            // A title kept as WordPress renders it shows decoded; swiping it away deletes it alone.
            await Database.AddFavoriteAsync(new Database.Favorites { Title = Rendered, PostId = "-1", Published = DateTime.Now });
            Run("pull recyclerView");
            Run($"swipe recyclerView {Array.IndexOf(Rows(), WebUtility.HtmlDecode(Rendered)) + 1}");
            Assert.Empty(await Saved(Rendered));
            Assert.Single(await Saved(Book));

            // A bookmark saved elsewhere shows after a pull.
            await Database.AddFavoriteAsync(new Database.Favorites { Title = Heart, PostId = "-1", Published = DateTime.Now });
            Run("pull recyclerView");
            Assert.Contains(Heart, Rows());
        }
        finally
        {
            await Unsave(Team, Gold, Book, Heart, Rendered);
        }
    }

    [Fact]
    public async Task SearchTheBookmarks()
    {
        try
        {
            foreach (var t in new[] { Team, Gold })
                await Database.AddFavoriteAsync(new Database.Favorites { Title = t, PostId = "-1", Published = DateTime.Now });
            Home();
            Run("page view_pager 1");
            Run("search الذهب");
            Assert.Equal([Gold], Texts(Run("screen"), "txtVdTitle"));
            Run("search المنتخب");
            Assert.Equal([Team], Texts(Run("screen"), "txtVdTitle"));
            // Back on the feed tab, the posts search is offered again.
            Run("page view_pager 0");
            Assert.StartsWith("action_search", Run("menu"));
        }
        finally
        {
            await Unsave(Team, Gold);
        }
    }

    /// Searches the posts from the feed tab's search item, as a user does, and returns the results page: one, however
    /// many news screens were made before.
    string SearchPosts(string query)
    {
        Home();
        Run("search " + query);
        var s = Run("screen");
        Assert.Single(Regex.Matches(s, "#txtProfileName"));
        return s[s.LastIndexOf("#txtProfileName", StringComparison.Ordinal)..];
    }

    [Fact]
    public void SearchThePosts()
    {
        var s = SearchPosts("أسعار الذهب");
        Assert.Equal("أسعار الذهب", Texts(s, "txtProfileName").Single());
        Assert.Equal([Gold], Texts(s[s.IndexOf("#detailRecyle", StringComparison.Ordinal)..], "itemTitle"));
        // Back on the feed, its search is offered again.
        Run("back");
        Assert.StartsWith("action_search", Run("menu"));

        // No result: the page says so, and no problem report is composed.
        s = SearchPosts("ققققزززز");
        Assert.Equal(Str(Resource.String.Error_NoData), Texts(s, "errorMessage").Single());
        Assert.DoesNotContain("App Error", Run("log"));
    }
}
