/*
 * Checks the helpers behind articles, video cards and bookmarks, plus the favourites store.
 * Parser.ParseLinksAsync gets either a real post body fetched from the WordPress REST API or an
 * inline snippet. Its output must contain one piece of text and lack another. ConvertViews, IsRtl
 * and GetFont are checked against fixed cases. The database test keeps all favourites, wipes the
 * table, runs add, lookup and delete, and then adds the kept rows back.
 */
using System.Text.Json;
using Android.App;
using StandIn;
using Wordpress.Helpers;
using Xunit;

namespace Wordpress.Tests;

/// The rules an article, a video card and the bookmarks rest on: the body's rewriting, view counts, the script and
/// font choice, and the favourites database.
[Collection("device")]
public class RulesTests(DeviceFixture fixture)
{
    /// The rendered body of the site's post with this title, as WordPress serves it.
    static async Task<string> Body(string title)
    {
        using var http = new HttpClient();
        // rest_route reaches the API without relying on pretty permalinks, and _fields limits the
        // answer to title and content.
        var json = await http.GetStringAsync(Application.Context.GetString(Resource.String.WordpressSiteUrl) + "/?rest_route=/wp/v2/posts&_fields=title,content&search=" + Uri.EscapeDataString(title));
        // A search can match several posts, so the one whose rendered title equals the given title
        // is chosen.
        return JsonDocument.Parse(json).RootElement.EnumerateArray().First(p => p.GetProperty("title").GetProperty("rendered").GetString() == title)
            .GetProperty("content").GetProperty("rendered").GetString();
    }

    [Theory]
    // The site's own bodies: a YouTube oEmbed frame, an image with srcset, a plain image, a link, an Instagram quote.
    [InlineData("المنتخب يستعد لمباراة ودية الأسبوع المقبل", "<iframe src=\"https://www.youtube.com/embed/StandIn-v01\" width=\"960\" height=\"700\"", "feature=oembed")]
    [InlineData("نصائح للحفاظ على صحة القلب في الشتاء", "<center><img height=\"700\" width=\"960\" src=\"https://content-host.example/wp-content/uploads/", "srcset=")]
    [InlineData("النادي يعلن التعاقد مع مدرب جديد", "post-6.jpg\" /></center><br>", "width=\"1200\"")]
    [InlineData("مهرجان المسرح يكرم رواد الفن", "<a target='_blank' href='https://news.example/?p=9'>الموقع</a>", "<a href=")]
    [InlineData("هاتف ذكي جديد ببطارية تدوم يومين", "<iframe src=\" https://www.instagram.com/p/StandIn10/embed\"", "<blockquote")]
    // Bodies of other sites: a script over several lines, a bare address in the text, a lazy-loaded image.
    [InlineData("<p>نص</p><script>\nalert(1);\n</script>", "<p>نص</p>", "script")]
    [InlineData("<p>راجع https://news.example/a</p>", "<p>راجع <a target='_blank' href='https://news.example/a'>https://news.example/a</a></p>", "a</p'")]
    [InlineData("<img src=\"https://x.example/blank.gif\" data-src=\"https://x.example/real.jpg\" alt=\"\">", "src=\"https://x.example/real.jpg\" /></center>", "blank.gif")]
    public async Task ParseLinksRewritesArticleBodies(string titleOrBody, string shown, string gone)
    {
        _ = fixture.Shell;
        // A leading '<' marks an inline body; anything else is a title whose body is fetched.
        var body = titleOrBody.StartsWith('<') ? titleOrBody : await Body(titleOrBody);
        var html = (await Parser.ParseLinksAsync(body.AsMemory())).ToString();
        Assert.Contains(shown, html);
        Assert.DoesNotContain(gone, html);
    }

    /// <summary>
    /// 1000 is left as it is, larger values get one decimal and a K, M or B suffix, and a whole
    /// result drops the decimal, as in 3 B.
    /// </summary>
    [Theory]
    [InlineData(1000u, "1000")]
    [InlineData(1500u, "1.5 K")]
    [InlineData(2_345_678u, "2.3 M")]
    [InlineData(3_000_000_001u, "3 B")]
    public void ConvertViewsScalesOnlyAboveEachThreshold(uint views, string shown) => Assert.Equal(shown, Function.ConvertViews(views).ToString());

    [Theory]
    [InlineData("AlMohanad", "عنوان", true, "Arabic_Bold")]
    [InlineData("AlMohanad", "Title", false, "bold")]
    [InlineData("Omar", "عنوان", true, "Arabic_Regular")]
    [InlineData("Omar", null, false, "bold")]
    public void GetFontFollowsTheTextsScript(string font, string text, bool rtl, string face)
    {
        _ = fixture.Shell;
        // Null text counts as not right to left.
        Assert.Equal(rtl, Function.IsRtl(text?.AsMemory()));
        // Arabic text gets the font's Arabic face, Bold for AlMohanad and Regular for Omar, while
        // Latin or null text falls back to bold.
        Assert.Equal(face, Function.GetFont((Activity)Device.TopActivity, font.AsMemory(), text).Family);
    }

    [Fact]
    public async Task FavouritesAreFoundByPostOrTitleAndDeleted()
    {
        _ = fixture.Shell;
        // The existing favourites are kept so the table can be wiped and refilled afterwards.
        var saved = await Database.GetAll();
        await Database.DeleteAllAsync();
        try
        {
            Assert.True(await Database.AddFavoriteAsync(new Database.Favorites { PostId = "901", Title = "أول" }));
            Assert.True(await Database.AddFavoriteAsync(new Database.Favorites { PostId = "902", Title = "ثان" }));
            // CheckExistAsync returns a count: 1 for the saved post id, 0 for an unknown one.
            Assert.Equal(1, await Database.CheckExistAsync("901"));
            Assert.Equal(0, await Database.CheckExistAsync("903"));
            var key = await Database.GetKeyByPostIdAsync("901");
            // Looking up by title gives the same key as looking up by post id.
            Assert.Equal(key, await Database.GetKeyByTitleAsync("أول"));
            await Database.DeleteOneAsync(key);
            Assert.Equal(["902"], (await Database.GetAll()).Select(f => f.PostId));
            await Database.DeleteAllAsync();
            Assert.Empty(await Database.GetAll());
        }
        finally
        {
            await Database.DeleteAllAsync();
            foreach (var f in saved)
            {
                // The key is reset so each kept row is added as a new row rather than under its
                // former key.
                f.Id = 0;
                await Database.AddFavoriteAsync(f);
            }
        }
    }
}
