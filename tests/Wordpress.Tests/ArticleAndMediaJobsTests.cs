/*
 * Runs the article and media jobs through the device shell: feed articles and their menus,
 * categories, authors and videos. Each fact issues a command and then checks the screen or log
 * text that follows. OpenArticle finds a feed card by its title and taps it, and Sheet cuts the
 * screen dump down to the top bottom sheet so that checks can't match the views behind it. Some
 * facts seed or empty CacheAdapter entries first, which decides whether a screen loads from the
 * cache or from the network. Changed preferences, such as text size and grid type, are put back in
 * finally blocks.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Webkit;
using StandIn;
using Wordpress.Activities;
using Wordpress.Adapters;
using Wordpress.Helpers;
using Wordpress.Models;
using Xunit;

namespace Wordpress.Tests;

/// Jobs 10-20: an article's share, browser, font size, translation, speech and comments; categories, authors,
/// videos, the player, and a video's comments and replies, each run in the device as a user would.
[Collection("device")]
public class ArticleAndMediaJobsTests(DeviceFixture fixture)
{
    // Articles of the feed's first page: one with two paragraphs, one with 12 comments, one with none.
    const string Gold = "ارتفاع أسعار الذهب في الأسواق المحلية", Heart = "نصائح للحفاظ على صحة القلب في الشتاء",
        Team = "المنتخب يستعد لمباراة ودية الأسبوع المقبل", FirstVideo = "ملخص مباراة المنتخب الودية";

    string Run(string command) => fixture.Shell.Run(command);

    T OnMain<T>(Func<T> f) => fixture.Shell.Invoke(f);

    void Home() => fixture.Home();

    /// <summary>
    /// Returns the quoted texts of every field with this id in screen order; for example, two
    /// #txt_name fields give two entries.
    /// </summary>
    static string[] Texts(string screen, string id) => Regex.Matches(screen, $"#{id} \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

    /// The screen from the sheet on top.
    string Sheet()
    {
        var s = Run("screen");
        var i = s.IndexOf("[BottomSheetDialog]", StringComparison.Ordinal);
        // When no sheet is open, the whole screen becomes the failure message, showing what was
        // open instead.
        Assert.True(i >= 0, s);
        return s[i..];
    }

    /// Opens the feed card titled title and returns the article's screen.
    string OpenArticle(string title)
    {
        Home();
        // n counts cards by their vClickHolder lines, and a matching title belongs to the latest
        // holder seen; only the first match counts. For example, a title under the second holder
        // gives card 2, the index that tap takes.
        int n = 0, card = 0;
        foreach (var line in Run("screen").Split('\n'))
            if (line.Contains("#vClickHolder")) n++;
            else if (card == 0 && n > 0 && line.Contains($"#itemTitle \"{title}\"")) card = n;
        Assert.True(card > 0, "no feed card " + title);
        Run($"tap vClickHolder {card}");
        var s = Run("screen");
        // The article's title must equal the card's, proving the right card opened.
        Assert.Equal(title, Texts(s, "appbar_title").FirstOrDefault());
        // Drains the log, so later checks see only entries made after the article opened.
        Run("log");
        return s;
    }

    /// <summary>
    /// Reads the article WebView's default font size on the top activity.
    /// </summary>
    int ArticleFontSize() => OnMain(() => Device.TopActivity.FindViewById<WebView>(Resource.Id.wc).Settings.DefaultFontSize);

    [Fact]
    public void ShareAnArticle()
    {
        OpenArticle(Gold);
        Run("menu shared");
        // The shared text is the title, the post's ?p= link and an install line, joined by \n.
        Assert.Matches($@"intent \(chooser ""Share""\): action=android.intent.action.SEND type=text/plain android.intent.extra.TEXT={Gold}\\nhttps://content-host.example/\?p=\d+\\n.+ : https://play.google.com/store/apps/details\?id=", Run("log"));

        Home();
        var first = Texts(Run("screen"), "itemTitle")[0];
        // The first card's options menu shares that post the same way.
        Run("tap itemOptions 1");
        Run("menu copy_text");
        Assert.Contains($"android.intent.extra.TEXT={first}\\nhttps://content-host.example/?p=", Run("log"));
    }

    [Fact]
    public async Task OpenAnArticleInTheBrowser()
    {
        OpenArticle(Gold);
        Run("menu browser");
        // Takes the post link that the browser intent carried.
        var url = Regex.Match(Run("log"), @"intent: action=android.intent.action.VIEW data=(https://content-host.example/\?p=\d+) \(browser\)").Groups[1].Value;
        Assert.NotEmpty(url);
        using var http = new HttpClient();
        // Asks the site's WordPress REST route for the same post id and checks its rendered title,
        // proving the link points at this article.
        using var post = JsonDocument.Parse(await http.GetStringAsync(url.Replace("?p=", "?rest_route=/wp/v2/posts/")));
        Assert.Equal(Gold, post.RootElement.GetProperty("title").GetProperty("rendered").GetString());
    }

    [Fact]
    public void ChangeTheFontSize()
    {
        OpenArticle(Gold);
        try
        {
            Run("menu txtset");
            // The dialog opens at the stored size, 40.
            Assert.Contains("#sizeValue \"40\"", Run("screen"));
            Run("seek sizeBar 12");
            // The shown value follows the bar before anything is saved.
            Assert.Contains("#sizeValue \"30\"", Run("screen"));
            Run("seek sizeBar 55");
            // Saving closes the dialog, leaving no window, and applies 55 to the WebView.
            Run("tap saveSize");
            Assert.Equal(0, OnMain(() => Device.Windows.Count));
            Assert.Equal(55, ArticleFontSize());

            // Another article opens at the saved size, and the dialog reopens at it.
            OpenArticle(Heart);
            Assert.Equal(55, ArticleFontSize());
            Run("menu txtset");
            Assert.Contains("#sizeValue \"55\"", Run("screen"));
        }
        finally
        {
            // Puts the stored size back as the string "40", the form it is kept in here.
            OnMain(() => { Function.Pref.Edit().PutString("TextSize", "40").Apply(); return 0; });
            Home();
        }
    }

    [Fact]
    public void TranslateAnArticle()
    {
        var body = Texts(OpenArticle(Gold), "wc").Single();
        Assert.StartsWith("ويرى مراقبون", body);
        // trans1 and trans2 prefix both the title and the body with the target language tag.
        Run("menu trans1");
        var s = Run("screen");
        Assert.Equal("[en] " + Gold, Texts(s, "appbar_title").Single());
        Assert.StartsWith("[en] ويرى مراقبون", Texts(s, "wc").Single());
        Run("menu trans2");
        Assert.Equal("[fr] " + Gold, Texts(Run("screen"), "appbar_title").Single());
        // trans restores the original title and body exactly.
        Run("menu trans");
        s = Run("screen");
        Assert.Equal(Gold, Texts(s, "appbar_title").Single());
        Assert.Equal(body, Texts(s, "wc").Single());
    }

    [Fact]
    public void ReadAnArticleAloud()
    {
        OpenArticle(Gold);
        Run("menu speak");
        // The logged speech starts with lowercase latin words, then reads the article text through
        // a later sentence.
        Assert.Matches(@"speak \(en\): [a-z ]+ ويرى مراقبون.*وأكد المشاركون", Run("log"));
        Assert.Contains("#startBtn", Sheet());
        Run("tap startBtn");
        Assert.Contains("speak (en): ", Run("log"));
        Run("tap exitBtn");
        // Exit closes the speech sheet, leaving no window.
        Assert.Equal(0, OnMain(() => Device.Windows.Count));

        Home();
        // The feed card's options menu offers the same speech.
        Run("tap itemOptions 1");
        Run("menu action_speaker");
        Assert.Contains("speak (en): ", Run("log"));
        // A link opened on top pauses the sheet; back on it, start still reads aloud.
        Run("open https://news.example/2026/12/some-post/");
        Run("back");
        Run("log");
        Run("tap startBtn");
        Assert.Contains("speak (en): ", Run("log"));
        Home();
    }

    [Fact]
    public void ReadAnArticlesCommentsPageByPage()
    {
        OpenArticle(Heart);
        Run("menu comment");
        // The first page holds 10 comments; one scroll to the end loads the other 2 of the 12.
        Assert.Equal(10, Texts(Sheet(), "txt_name").Length);
        Run("end CommentsRecyler");
        var all = Sheet();
        Assert.Equal(12, Texts(all, "txt_name").Length);
        Assert.All(Texts(all, "txt_content"), c => Assert.NotEmpty(c));
        // A further scroll loads nothing more and leaves no loading row.
        Run("end CommentsRecyler");
        var end = Sheet();
        Assert.Equal(12, Texts(end, "txt_name").Length);
        Assert.DoesNotContain("(loading more)", end);

        OpenArticle(Team);
        Run("menu comment");
        // An article without comments shows the empty message instead of a list.
        Assert.Contains("#errorMessage \"لا توجد تعليقات\"", Sheet());
        Home();
    }

    [Fact]
    public void CommentsAndVideosOffline()
    {
        try
        {
            Home();
            Run("nav nav_video");
            Run("offline");
            Run("log");
            // Offline, tapping a video toasts the connection message, and the player does not
            // open.
            Run("tap txtData 1");
            Assert.Contains("toast: تأكد من اتصالك بالإنترنت", Run("log"));
            Assert.DoesNotContain("[VideoPlayer]", Run("screen"));

            Run("online");
            OpenArticle(Heart);
            Run("offline");
            Run("menu comment");
            // Comments opened offline show the no-connection message in the sheet.
            Assert.Equal("لا يوجد اتصال بالإنترنت", Texts(Sheet(), "txt_message").Single());
        }
        finally
        {
            Run("online");
            Home();
        }
    }

    [Fact]
    public void CategoriesAndThePostsOfOne()
    {
        Home();
        Run("nav nav_category");
        var grid = Run("screen");
        string[] names = ["صحة", "رياضة", "ثقافة", "تقنية", "اقتصاد"];
        // The grid shows the five categories in three columns.
        Assert.Contains("#mainRecyclerView (3 columns)", grid);
        Assert.Equal(names, Texts(grid, "txt_cat"));
        Run("tap txt_cat 2");
        var detail = Run("screen");
        // The detail screen repeats the category strip above its post list; cutting at
        // #detailRecyle keeps only the strip.
        detail = detail[detail.IndexOf("#fragment_container", StringComparison.Ordinal)..];
        var strip = detail[..detail.IndexOf("#detailRecyle", StringComparison.Ordinal)];
        Assert.Equal(names, Texts(strip, "txt_cat"));
        var cats = Texts(detail, "itemCategoryTitle");
        Assert.True(cats.Length >= 5, detail);
        // Each post's category text, split on '-', must include the chosen category, so posts in
        // several categories still pass.
        Assert.All(cats, c => Assert.Contains("رياضة", c.Split('-')));
        Run("back");
        Assert.DoesNotContain("#detailRecyle", Run("screen"));
        // Back on the news screen, the drawer's item opens the categories again.
        Run("back");
        Run("nav nav_category");
        Assert.Contains("#mainRecyclerView (3 columns)", Run("screen"));
    }

    /// Leaving the screen by back cancels its downloads; a later visit still loads and refreshes.
    [Fact]
    public void CategoriesRefreshAfterTheScreenWasClosed()
    {
        Home();
        Run("nav nav_category");
        // The first visit is left by back; the second visit's pull must finish with all five
        // categories and log nothing about disposal.
        Run("back");
        Run("nav nav_home");
        Run("nav nav_category");
        Run("pull mainRecyclerView");
        var s = Run("screen");
        Assert.Equal(5, Texts(s, "txt_cat").Length);
        Assert.DoesNotContain("(refreshing)", s);
        Assert.DoesNotContain("disposed", Run("log"));

        // Back to the grid from another screen, a returning connection reloads it no more often than before.
        int Restored()
        {
            Run("offline");
            // Empties the categories cache while offline, so the returning connection has
            // something to reload; the key is a string resource plus /Categories.
            CacheAdapter.Empty(OnMain(() => Device.TopActivity.GetString(Resource.String.categories)) + "/Categories").Wait();
            Run("log");
            Run("online");
            // Counts the reconnect snackbars in the log read after going online.
            return Regex.Matches(Run("log"), "snackbar: عاد الاتصال بالإنترنت").Count;
        }
        var once = Restored();
        Run("nav nav_setting");
        Run("back");
        // After a round trip through settings, the count must match the first one.
        Assert.Equal(once, Restored());
    }

    [Fact]
    public async Task AuthorsAndThePostsOfOne()
    {
        string[] names = ["أحمد سالم", "منى عبد الله", "كريم حسن"];
        // The authors' cache key is a string resource plus /Users.
        var key = OnMain(() => Device.TopActivity.GetString(Resource.String.SectionLink)) + "/Users";
        // Kept from a visit when the site had one author: a pull reloads the authors past the kept list.
        var one = (await GetJson.GetUsersAsync((AndroidX.Fragment.App.FragmentActivity)Device.TopActivity, 1, 10, "id")).Take(1).ToList();
        // Stores the one-author list under the key; Until waits until the cache returns it.
        await Function.AddToCacheAsync(key, one, 15);
        await CacheRulesTests.Until(async () => (await CacheAdapter.Get<List<EmbeddedAuthor>>(key))?.Count == 1);
        Home();
        Run("nav nav_post_by_author");
        // The screen first shows the kept single author.
        Assert.Equal(names[..1], Texts(Run("screen"), "tv_name"));
        Run("pull recyler");
        var s = Run("screen");
        Assert.Equal(names, Texts(s, "tv_name"));
        Assert.DoesNotContain("(refreshing)", s);
        // Scrolls the authors to the end, opens the second, then scrolls that author's posts to
        // the end.
        Run("end recyler");
        Run("tap tv_name 2");
        Run("end detailRecyle");
        var detail = Run("screen");
        detail = detail[detail.IndexOf("#navigation_host", StringComparison.Ordinal)..];
        Assert.Equal(names, Texts(detail, "tv_name"));
        var authors = Texts(detail, "itemAuthor");
        // All 8 posts load, and each one names the second author.
        Assert.Equal(8, authors.Length);
        Assert.All(authors, a => Assert.Equal(names[1], a));
        Assert.DoesNotContain("(loading more)", detail);

        // A later visit whose list is no longer kept starts at page 1.
        Home();
        await CacheAdapter.Empty(key);
        Run("nav nav_post_by_author");
        Assert.Equal(names, Texts(Run("screen"), "tv_name"));
    }

    [Fact]
    public async Task VideosWithTheGridChoice()
    {
        // An expired list is loaded again.
        var key = OnMain(() => Device.TopActivity.GetString(Resource.String.textFileName)) + "/Videos";
        // Empties the key, then stores an empty YoutubeRoot that expired a minute ago; Until waits
        // until it is stored, so the screen has to load the list again.
        await CacheAdapter.Empty(key);
        CacheAdapter.Add(key, new YoutubeRoot(), TimeSpan.FromMinutes(-1));
        await CacheRulesTests.Until(() => CacheAdapter.Exists(key));
        Home();
        Run("nav nav_video");
        try
        {
            var s = Run("screen");
            Assert.Equal(8, Texts(s, "txtData").Length);
            Assert.Equal(FirstVideo, Texts(s, "txtData")[0]);
            // Views show in thousands with one decimal; the first video's 15,230 views appear as
            // 15.2 K.
            Assert.Equal("15.2 K", Texts(s, "txtView")[0]);
            Assert.Contains("grid1 \"عمود واحد\" [x]", Run("menu"));
            Run("menu grid2");
            Assert.Contains("#recycler_view1 (2 columns)", Run("screen"));
            Run("menu grid3");
            Assert.Contains("#recycler_view1 (2 columns, spans by item)", Run("screen"));

            // Opened again, from the cache, with the choice kept.
            Run("nav nav_home");
            Run("nav nav_video");
            s = Run("screen");
            Assert.Contains("#recycler_view1 (2 columns, spans by item)", s);
            Assert.Equal(8, Texts(s, "txtData").Length);
            Assert.Contains("grid3 \"شبكة مختلطة\" [x]", Run("menu"));
            Run("menu grid1");
            // One column prints #recycler_view1 with nothing after it on the line.
            Assert.Contains("#recycler_view1\n", Run("screen"));
            // Drains earlier errors, so the check after the pull sees only its own; "original
            // thread" is the text of Android's error for touching views off their creating thread.
            Run("errors");
            Run("pull recycler_view1");
            Assert.DoesNotContain("original thread", Run("errors"));

            // Shown again from the back stack, the screen reloads once when the connection comes back.
            Assert.Single(Regex.Matches(fixture.BackAndReconnect(), "snackbar: "));
        }
        finally
        {
            Run("online");
            // Restores grid type 1, the one-column choice.
            OnMain(() => { Function.Pref.Edit().PutInt(Microsoft.Maui.ApplicationModel.AppInfo.Name + "GridType", 1).Apply(); return 0; });
        }
    }

    [Fact]
    public void WatchAVideo()
    {
        Home();
        Run("nav nav_video");
        Run("tap txtData 1");
        var s = Run("screen");
        // The player embeds the video's address with autoplay.
        Assert.Contains("#webView1 [https://www.youtube.com/embed/StandIn-v01?autoplay=1]", s);
        Assert.Equal(FirstVideo, Texts(s, "myVidTitle").Single());
        // The player shows the full view count with a thousands separator, and the likes count.
        Assert.Equal("15,230 مشاهدة", Texts(s, "myViews").Single());
        Assert.Equal("412", Texts(s, "myLikes").Single());
        Run("log");
        Run("tap myTxt2Share");
        Assert.Contains($"action=android.intent.action.SEND type=text/plain android.intent.extra.TEXT={FirstVideo}\\nhttps://www.youtube.com/watch?v=StandIn-v01\\n", Run("log"));
        Run("tap myTxt2Info");
        // The info button opens a sheet holding the video's description.
        Assert.Contains("أبرز لقطات المباراة الودية وتصريحات المدرب بعد اللقاء.", Texts(Sheet(), "wvDescription").Single());
        Home();
    }

    [Fact]
    public void AVideosCommentsAndACommentsReplies()
    {
        // Returns the screen text above any bottom sheet, which is the player itself, or the whole
        // screen when no sheet is open.
        string Player() { var s = Run("screen"); var i = s.IndexOf("[BottomSheetDialog]", StringComparison.Ordinal); return i < 0 ? s : s[..i]; }
        Home();
        Run("nav nav_video");
        Run("tap txtData 1");
        // A page holds the "posts per page" setting's number of comments (5 before it is set).
        var page = OnMain(() => Function.Pref.GetInt("PostLimits", 5));
        // The first page is the setting's size, capped at the video's 14 comments; for example,
        // with 5 it shows 5.
        Assert.Equal(Math.Min(page, 14), Texts(Player(), "Ctv_name").Length);
        // Three scrolls reach all 14 with a page of 5 (5, 10, 14); a fourth adds nothing.
        for (var i = 0; i < 3; i++) Run("end mAndroidList");
        var all = Player();
        Assert.Equal(14, Texts(all, "Ctv_name").Length);
        Assert.DoesNotContain("(loading more)", all);

        // The first comment has 7 replies; its sheet starts with one page of them, and a scroll
        // shows all 7.
        Assert.Equal("7", Texts(all, "Ctv_comment")[0]);
        Run("tap Ctv_comment 1");
        Assert.Equal(Math.Min(page, 7), Texts(Sheet(), "Ctv_name").Length);
        Run("end recyclerViewSub");
        Assert.Equal(7, Texts(Sheet(), "Ctv_name").Length);

        // A video whose three comments fit one page, and one with none.
        Home();
        Run("nav nav_video");
        Run("tap txtData 5");
        // The fifth video's three comments fit on one page.
        Assert.Equal(3, Texts(Player(), "Ctv_name").Length);
        Home();
        Run("nav nav_video");
        Run("tap txtData 8");
        // A video without comments shows the empty message.
        Assert.Equal("لا توجد تعليقات", Texts(Player(), "myMessage").Single());
        Home();
    }
}
