// Stands in for YouTube (channel feed), the YouTube Data API v3 (comment threads and replies), Google translate, the
// live-score site and the image hosts the app shows pictures from; every answer is built from the request and WebData/*.json.
using System.Buffers.Binary;
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace Web;

/// <summary>
/// Answers requests for a fixed set of hosts by dispatching on host and path. It serves YouTube's
/// feed and embed pages, and comment threads and replies built once in the constructor from
/// youtube.json and paged with a base64 offset token. It also serves a marked-up echo in place of a
/// translation, and score-site list and match pages rebuilt for the requested day from scores.json
/// and the current date. Image requests get checkerboard PNGs coloured from a hash of the path, and
/// unmatched routes get a 404 page.
/// </summary>
internal sealed class Sites
{
    private const string Score = "timekora.com";
    private static readonly JsonSerializerOptions JsonOptions = new()
        { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
    private static readonly string[] Hosts =
        ["www.youtube.com", "www.googleapis.com", "translate.googleapis.com", Score, "www." + Score, "i.ytimg.com", "yt3.ggpht.com", "secure.gravatar.com"];

    private readonly JsonNode _yt, _scores;
    private readonly Dictionary<string, List<Thread>> _threads = new();
    private readonly Dictionary<string, Thread> _threadById = new();

    private sealed record Comment(string Id, string VideoId, string Author, string Text, int Likes, DateTime At, string ParentId);

    private sealed record Thread(Comment Top, List<Comment> Replies);

    public Sites(string folder)
    {
        _yt = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "youtube.json")));
        _scores = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "scores.json")));
        // Each video gets its "threads" count of comment threads; authors, texts and reply counts (every 7th thread: two pages of 5) follow from the indices.
        var names = _yt["commenters"]!.AsArray().Select(n => (string)n).ToArray();
        var texts = _yt["texts"]!.AsArray().Select(n => (string)n).ToArray();
        var v = 0;
        foreach (var video in _yt["videos"]!.AsArray())
        {
            var id = (string)video!["id"];
            var at = DateTime.Parse((string)video["published"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            var list = new List<Thread>();
            for (var k = 0; k < (int)video["threads"]; k++)
            {
                var top = new Comment($"Ugz{v:D2}{k:D3}StandIn4AaABAg", id, names[(k + v) % names.Length], texts[(2 * k + v) % texts.Length],
                    (7 * k + 3 * v) % 40, at.AddMinutes(97 * (k + 1)), null);
                var replies = Enumerable.Range(0, k % 7 == 6 ? 7 : k % 3).Select(r => new Comment($"{top.Id}.StandIn{r:D2}", id,
                    names[(k + r + 1 + v) % names.Length], texts[(k + r + v + 3) % texts.Length], r, top.At.AddMinutes(30 * (r + 1)), top.Id)).ToList();
                var thread = new Thread(top, replies);
                list.Add(thread);
                _threadById[top.Id] = thread;
            }

            list.Reverse(); // newest first, as order=time
            _threads[id] = list;
            v++;
        }
    }

    public bool Serves(string host) => Hosts.Contains(host);

    public Task AnswerAsync(HttpContext ctx, string host)
    {
        var path = ctx.Request.Path.Value ?? "/";
        var q = ctx.Request.Query;
        // Gravatar sizes are clamped to 16..512 pixels here, while the real service accepts sizes
        // up to 2048.
        return host switch
        {
            "www.youtube.com" when path == "/feeds/videos.xml" => Feed(ctx, q["channel_id"]),
            "www.youtube.com" when path.StartsWith("/embed/") => Embed(ctx, path[7..]),
            "www.googleapis.com" when path == "/youtube/v3/commentThreads" => CommentThreads(ctx, q),
            "www.googleapis.com" when path == "/youtube/v3/comments" => Replies(ctx, q),
            "translate.googleapis.com" when path == "/translate_a/single" => Translate(ctx, q),
            Score or "www." + Score when path.StartsWith("/matches/") => MatchList(ctx, path.Trim('/')[8..]),
            Score or "www." + Score when path.StartsWith("/match/") => MatchPage(ctx, path.Trim('/').Split('/')),
            Score or "www." + Score when path.StartsWith("/images/") && path.EndsWith(".png") => Image(ctx, path, 64),
            "i.ytimg.com" or "yt3.ggpht.com" => Image(ctx, path, 120),
            "secure.gravatar.com" when path.StartsWith("/avatar/") => Image(ctx, path, int.TryParse(q["s"], out var s) ? Math.Clamp(s, 16, 512) : 80),
            _ => Text(ctx, 404, "text/html; charset=UTF-8", "<!DOCTYPE html><title>404 Not Found</title><h1>Not Found</h1>")
        };
    }

    public static Task Text(HttpContext ctx, int status, string type, string body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        return ctx.Response.WriteAsync(body);
    }

    private static Task Json(HttpContext ctx, object body, int status = 200) =>
        Text(ctx, status, "application/json; charset=UTF-8", JsonSerializer.Serialize(body, JsonOptions));

    private static Task GoogleError(HttpContext ctx, int code, string reason, string message) =>
        Json(ctx, new { error = new { code, message, errors = new[] { new { message, domain = "youtube.parameter", reason } } } }, code);

    private JsonObject Video(string id) => _yt["videos"]!.AsArray().FirstOrDefault(v => (string)v!["id"] == id)?.AsObject();

    // www.youtube.com/feeds/videos.xml?channel_id=: the channel's newest 15 videos as Atom.
    private Task Feed(HttpContext ctx, string channelId)
    {
        var channel = _yt["channel"]!;
        if (channelId != (string)channel["id"]) return Text(ctx, 404, "text/html; charset=UTF-8", "<!DOCTYPE html><title>404 Not Found</title>");
        XNamespace atom = "http://www.w3.org/2005/Atom", yt = "http://www.youtube.com/xml/schemas/2015", media = "http://search.yahoo.com/mrss/";
        var title = (string)channel["title"];
        var channelUrl = $"https://www.youtube.com/channel/{channelId}";
        XElement Link(string rel, string href) => new(atom + "link", new XAttribute("rel", rel), new XAttribute("href", href));
        XElement Author() => new(atom + "author", new XElement(atom + "name", title), new XElement(atom + "uri", channelUrl));
        var videos = _yt["videos"]!.AsArray().OrderByDescending(v => (string)v!["published"], StringComparer.Ordinal).Take(15).ToList();
        var feed = new XElement(atom + "feed",
            new XAttribute(XNamespace.Xmlns + "yt", yt), new XAttribute(XNamespace.Xmlns + "media", media),
            Link("self", $"http://www.youtube.com/feeds/videos.xml?channel_id={channelId}"),
            new XElement(atom + "id", $"yt:channel:{channelId}"), new XElement(yt + "channelId", channelId),
            new XElement(atom + "title", title), Link("alternate", channelUrl), Author(),
            new XElement(atom + "published", (string)videos.LastOrDefault()?["published"]),
            videos.Select(v =>
            {
                var id = (string)v!["id"];
                return new XElement(atom + "entry",
                    new XElement(atom + "id", $"yt:video:{id}"), new XElement(yt + "videoId", id), new XElement(yt + "channelId", channelId),
                    new XElement(atom + "title", (string)v["title"]), Link("alternate", $"https://www.youtube.com/watch?v={id}"), Author(),
                    new XElement(atom + "published", (string)v["published"]), new XElement(atom + "updated", (string)v["published"]),
                    new XElement(media + "group",
                        new XElement(media + "title", (string)v["title"]),
                        new XElement(media + "content", new XAttribute("url", $"https://www.youtube.com/v/{id}?version=3"),
                            new XAttribute("type", "application/x-shockwave-flash"), new XAttribute("width", 640), new XAttribute("height", 390)),
                        new XElement(media + "thumbnail", new XAttribute("url", $"https://i.ytimg.com/vi/{id}/hqdefault.jpg"),
                            new XAttribute("width", 480), new XAttribute("height", 360)),
                        new XElement(media + "description", (string)v["description"]),
                        new XElement(media + "community",
                            new XElement(media + "starRating", new XAttribute("count", (int)v["likes"]), new XAttribute("average", "5.00"),
                                new XAttribute("min", 1), new XAttribute("max", 5)),
                            new XElement(media + "statistics", new XAttribute("views", (int)v["views"])))));
            }));
        return Text(ctx, 200, "text/xml; charset=UTF-8", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + feed);
    }

    private Task Embed(HttpContext ctx, string id) => Video(id) is { } v
        ? Text(ctx, 200, "text/html; charset=UTF-8",
            $"<!DOCTYPE html><html><head><title>{WebUtility.HtmlEncode((string)v["title"])} - YouTube</title></head><body><div id=\"player\" data-video-id=\"{id}\"></div></body></html>")
        : Text(ctx, 404, "text/html; charset=UTF-8", "<!DOCTYPE html><title>404 Not Found</title>");

    // Paging shared by both lists: maxResults 1..100 (default 20), pageToken is an opaque offset.
    private static bool Page(HttpContext ctx, IQueryCollection q, int total, out int offset, out int count, out Task error)
    {
        offset = 0;
        count = 20;
        error = null;
        if (string.IsNullOrEmpty(q["key"]))
            error = GoogleError(ctx, 403, "forbidden", "The request is missing a valid API key.");
        else if (!string.IsNullOrEmpty(q["maxResults"]) && (!int.TryParse(q["maxResults"], out count) || count is < 1 or > 100))
            error = GoogleError(ctx, 400, "invalidParameter", "Invalid value for parameter maxResults.");
        else if (!string.IsNullOrEmpty(q["pageToken"]) && !TryOffset(q["pageToken"], out offset) || offset > total)
            error = GoogleError(ctx, 400, "invalidPageToken", "The request specifies an invalid page token.");
        return error == null;
    }

    private static bool TryOffset(string token, out int offset)
    {
        offset = 0;
        try
        {
            var text = Encoding.ASCII.GetString(Convert.FromBase64String(token));
            return text.StartsWith("CAo") && int.TryParse(text[3..], out offset) && offset >= 0;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private static string Token(int offset) => Convert.ToBase64String(Encoding.ASCII.GetBytes($"CAo{offset}"));

    private static object Snippet(Comment c)
    {
        var author = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(c.Author)))[..14];
        var at = c.At.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        return new
        {
            channelId = "UCstandInViewers", videoId = c.VideoId, textDisplay = WebUtility.HtmlEncode(c.Text), textOriginal = c.Text,
            parentId = c.ParentId, authorDisplayName = c.Author, authorProfileImageUrl = $"https://yt3.ggpht.com/ytc/StandIn{author}=s48-c-k-c0x00ffffff-no-rj",
            authorChannelUrl = $"http://www.youtube.com/channel/UCstandIn{author}", canRate = true, viewerRating = "none", likeCount = c.Likes,
            publishedAt = at, updatedAt = at
        };
    }

    private static object CommentResource(Comment c) => new { kind = "youtube#comment", etag = c.Id[^8..], id = c.Id, snippet = Snippet(c) };

    // /youtube/v3/commentThreads?videoId=&maxResults=&pageToken=
    private Task CommentThreads(HttpContext ctx, IQueryCollection q)
    {
        string videoId = q["videoId"];
        if (string.IsNullOrEmpty(videoId))
            return GoogleError(ctx, 400, "missingRequiredParameter", "No filter selected. Expected one of: videoId, id, allThreadsRelatedToChannelId.");
        if (!_threads.TryGetValue(videoId, out var threads))
            return GoogleError(ctx, 404, "videoNotFound", "The video identified by the videoId parameter could not be found.");
        if (!Page(ctx, q, threads.Count, out var offset, out var count, out var error)) return error;
        var page = threads.Skip(offset).Take(count).ToList();
        return Json(ctx, new
        {
            kind = "youtube#commentThreadListResponse",
            nextPageToken = offset + count < threads.Count ? Token(offset + count) : null,
            pageInfo = new { totalResults = page.Count, resultsPerPage = count },
            items = page.Select(t => new
            {
                kind = "youtube#commentThread", id = t.Top.Id,
                snippet = new
                {
                    channelId = "UCstandInViewers", videoId, topLevelComment = CommentResource(t.Top), canReply = true,
                    totalReplyCount = t.Replies.Count, isPublic = true
                }
            })
        });
    }

    // /youtube/v3/comments?parentId=&maxResults=&pageToken=: the replies of one thread, oldest first.
    private Task Replies(HttpContext ctx, IQueryCollection q)
    {
        string parentId = q["parentId"];
        if (string.IsNullOrEmpty(parentId))
            return GoogleError(ctx, 400, "missingRequiredParameter", "No filter selected. Expected one of: id, parentId.");
        var replies = _threadById.TryGetValue(parentId, out var thread) ? thread.Replies : [];
        if (!Page(ctx, q, replies.Count, out var offset, out var count, out var error)) return error;
        return Json(ctx, new
        {
            kind = "youtube#commentListResponse",
            nextPageToken = offset + count < replies.Count ? Token(offset + count) : null,
            items = replies.Skip(offset).Take(count).Select(CommentResource)
        });
    }

    // translate_a/single: no translation can be had here, so the "translation" is the text marked with the target language.
    private static Task Translate(HttpContext ctx, IQueryCollection q)
    {
        string text = q["q"], tl = q["tl"], sl = q["sl"];
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(tl)) return Text(ctx, 400, "text/html; charset=UTF-8", "<title>Error 400 (Bad Request)</title>");
        // Unlike Google's language detection, a missing or "auto" source language is taken as
        // Arabic if any character lies in the Arabic block, and as English otherwise.
        var src = !string.IsNullOrEmpty(sl) && sl != "auto" ? sl : text.Any(c => c is >= '\u0600' and <= '\u06FF') ? "ar" : "en";
        var trans = src == tl ? text : $"[{tl}] {text}";
        return q["dj"] == "1"
            ? Json(ctx, new { sentences = new[] { new { trans, orig = text, backend = 10 } }, src, confidence = 1.0, ld_result = new { srclangs = new[] { src } } })
            : Json(ctx, new object[] { new[] { new object[] { trans, text, null, null, 10 } }, null, src });
    }

    // The live-score site. A day's matches: each fixture of the data, its two teams turned with the date; the outcome
    // follows from the day (past: finished, future: not started) and, for today, from the fixture's "today" state.
    private sealed record Match(DateOnly Day, int Index, string[] One, string[] Two, string League, string Stadium, string Time, string State,
        List<(int Minute, string Kind, int Side)> Events, int[][] Stats);

    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Now);

    private Match MatchOf(DateOnly day, int i)
    {
        var f = _scores["fixtures"]![i]!;
        var teams = _scores["teams"]!.AsArray();
        var k = day.DayNumber % teams.Count;
        string[] Team(int n) => teams[n % teams.Count]!.AsArray().Select(x => (string)x).ToArray();
        var postponed = (string)f["today"] == "postponed";
        var state = postponed ? "postponed" : day < Today ? "finished" : day > Today ? "upcoming" : (string)f["today"];
        var minute = state switch { "finished" => 90, "live" => (int)f["minute"], _ => 0 };
        var events = f["events"]!.AsArray().Select(e => ((int)e![0], (string)e[1], (int)e[2])).Where(e => e.Item1 <= minute).ToList();
        var stats = minute == 0 ? [] : f["stats"]!.AsArray().Select((s, row) => new[] { (int)s![0], (int)s[1] }
            .Select(x => row == 0 ? x : x * minute / 90).ToArray()).ToArray();
        return new Match(day, i, Team(2 * i + k), Team(2 * i + 1 + k), (string)_scores["leagues"]![(int)f["league"]],
            (string)_scores["stadiums"]![(int)f["stadium"]], (string)f["time"], state, events, stats);
    }

    private static string Link(Match m) => $"https://{Score}/match/{m.Day:yyyy-MM-dd}/{m.Index}/";
    private static string Logo(string[] team) => $"https://{Score}/images/teams/{team[1]}.png";
    private static string H(string s) => WebUtility.HtmlEncode(s);

    private static string Result(Match m) => m.State is "finished" or "live"
        ? $"{m.Events.Count(e => e.Kind == "goal" && e.Side == 0)} - {m.Events.Count(e => e.Kind == "goal" && e.Side == 1)}"
        : m.Time;

    private static string Html(string title, string body) =>
        $"<!DOCTYPE html>\n<html lang=\"ar\" dir=\"rtl\"><head><meta charset=\"utf-8\"><title>{H(title)}</title></head><body>\n{body}</body></html>\n";

    private static bool TryDay(string text, out DateOnly day)
    {
        day = text switch { "today" or "now" => Today, "yesterday" => Today.AddDays(-1), "tomorrow" => Today.AddDays(1), _ => default };
        return day != default || DateOnly.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
    }

    // /matches/{today|yesterday|tomorrow|now|yyyy-MM-dd}/ ("now": today's matches being played).
    private Task MatchList(HttpContext ctx, string dayText)
    {
        if (!TryDay(dayText, out var day)) return Text(ctx, 404, "text/html; charset=UTF-8", Html("404", "<h1>الصفحة غير موجودة</h1>"));
        var outcomes = _scores["outcomes"]!;
        var matches = Enumerable.Range(0, _scores["fixtures"]!.AsArray().Count).Select(i => MatchOf(day, i))
            .Where(m => dayText != "now" || m.State == "live").ToList();
        var body = new StringBuilder($"<div class=\"matches_list\" data-day=\"{day:yyyy-MM-dd}\">\n");
        foreach (var m in matches)
            body.Append($"""
                <div class="match_item {m.State}">
                 <div class="match_head"><span class="groupName">{H(m.League)}</span></div>
                 <table><tr>
                  <td class="awayTeam"><a href="{Link(m)}"><img class="visible-xs" src="{Logo(m.One)}" alt="">{H(m.One[0])}</a></td>
                  <td class="match_center"><div class="small_display_box">{Result(m)}</div></td>
                  <td class="homeTeam"><a href="{Link(m)}"><img src="{Logo(m.Two)}" alt="">{H(m.Two[0])}</a></td>
                 </tr></table>
                 <div class="match_foot"><span class="startDate">{m.Day:yyyy-MM-dd} {m.Time}</span> <span class="Location">{H(m.Stadium)}</span> <span class="eventStatus match_time {m.State}">{H((string)outcomes[m.State])}</span></div>
                </div>

                """);
        if (matches.Count == 0) body.Append("<div class=\"no_matches\">لا توجد مباريات</div>\n");
        return Text(ctx, 200, "text/html; charset=UTF-8", Html($"مباريات {day:yyyy-MM-dd}", body.Append("</div>\n").ToString()));
    }

    // /match/{yyyy-MM-dd}/{index}/: statistics (first row possession as a progress bar; right is the first team) and the
    // goals and cards, in the order they came.
    private Task MatchPage(HttpContext ctx, string[] parts)
    {
        if (parts.Length != 3 || !DateOnly.TryParseExact(parts[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ||
            !int.TryParse(parts[2], out var i) || i < 0 || i >= _scores["fixtures"]!.AsArray().Count)
            return Text(ctx, 404, "text/html; charset=UTF-8", Html("404", "<h1>الصفحة غير موجودة</h1>"));
        var m = MatchOf(day, i);
        var labels = _scores["stats"]!.AsArray();
        var players = _scores["players"]!.AsArray();
        var body = new StringBuilder($"""
            <div class="match_header"><span class="team_one">{H(m.One[0])}</span> <span class="result">{Result(m)}</span> <span class="team_two">{H(m.Two[0])}</span>
             <span class="eventStatus match_time {m.State}">{H((string)_scores["outcomes"]![m.State])}</span> <span class="groupName">{H(m.League)}</span></div>
            <ul class="stats_list">

            """);
        for (var row = 0; row < m.Stats.Length; row++)
            body.Append(row == 0
                ? $"<li class=\"stats_item\"><span class=\"stat_name\">{H((string)labels[0])}</span><div class=\"progressbar\"><b class=\"pull-right\">{m.Stats[0][0]}%</b><b class=\"pull-left\">{m.Stats[0][1]}%</b></div></li>\n"
                : $"<li class=\"stats_item\"><b class=\"pull-right\">{m.Stats[row][0]}</b><span class=\"stat_name\">{H((string)labels[row])}</span><b class=\"pull-left\">{m.Stats[row][1]}</b></li>\n");
        body.Append("</ul>\n<div class=\"match_events\">\n");
        for (var e = 0; e < m.Events.Count; e++)
        {
            var (minute, kind, side) = m.Events[e];
            var team = side == 0 ? m.One : m.Two;
            var p = (7 * i + 3 * e + m.Day.DayNumber) % players.Count;
            body.Append($"<div class=\"cards_item {kind}\"><div class=\"number_circle\">{minute}</div><div class=\"symbol\"><img src=\"https://{Score}/images/{(kind == "goal" ? "goal" : kind + "-card")}.png\" alt=\"\"></div>" +
                        $"<div class=\"player_name\"><a href=\"https://{Score}/player/{p}/\">{H((string)players[p])}</a><a href=\"https://{Score}/team/{team[1]}/\">{H(team[0])}</a></div></div>\n");
        }

        return Text(ctx, 200, "text/html; charset=UTF-8", Html($"{m.One[0]} - {m.Two[0]}", body.Append("</div>\n").ToString()));
    }

    // A PNG of size x size drawn from the path: a checkerboard in two colours taken from the path's hash.
    private static async Task Image(HttpContext ctx, string path, int size)
    {
        // Every image host gets this PNG, including .jpg thumbnail paths on i.ytimg.com, which the
        // real host sends as JPEG. Those thumbnails come out 120 pixels square, not the 480 by 360
        // the feed announces for hqdefault.
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(path));
        var raw = new byte[(size * 3 + 1) * size];
        for (var y = 0; y < size; y++)
        for (var x = 0; x < size; x++)
        {
            var c = (x * 4 / size + y * 4 / size) % 2 * 3;
            Array.Copy(hash, c, raw, y * (size * 3 + 1) + 1 + x * 3, 3);
        }

        using var data = new MemoryStream();
        using (var z = new ZLibStream(data, CompressionLevel.Fastest, true)) z.Write(raw);
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, size);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), size);
        header[8] = 8; // 8 bits, colour type 2 (RGB)
        header[9] = 2;
        using var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", data.ToArray());
        Chunk(png, "IEND", []);
        ctx.Response.ContentType = "image/png";
        ctx.Response.ContentLength = png.Length;
        await ctx.Response.Body.WriteAsync(png.ToArray());
    }

    private static void Chunk(Stream png, string type, byte[] body)
    {
        var bytes = new byte[body.Length + 12];
        BinaryPrimitives.WriteInt32BigEndian(bytes, body.Length);
        Encoding.ASCII.GetBytes(type, bytes.AsSpan(4));
        body.CopyTo(bytes, 8);
        var crc = ~0u;
        foreach (var b in bytes.AsSpan(4, body.Length + 4))
        {
            crc ^= b;
            for (var k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
        }

        BinaryPrimitives.WriteUInt32BigEndian(bytes.AsSpan(body.Length + 8), ~crc);
        png.Write(bytes);
    }
}
