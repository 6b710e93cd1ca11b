/*
 * Rewrites a post's HTML for display in one pass over a single captured text value. It removes
 * script blocks, turns Instagram blockquotes and YouTube, Vimeo and Giphy iframes into fixed 960
 * by 700 embeds, makes bare URLs and existing anchors into target='_blank' links or video embeds,
 * and reduces image tags to one centered image. The static regexes below are built once and shared
 * by ParseLinksAsync, which also builds several inline patterns. Steps run in a fixed order, each
 * replacing matched substrings of the current text, and any iframe ends the pass before the link
 * and image steps. An exception that escapes the inner handlers returns the input unchanged.
 */
using System.Text.RegularExpressions;

namespace Wordpress.Helpers;

public static class Parser
{
    /// <summary>
    /// Matches vimeo.com/ followed optionally by any text up to a '#' or up to '/videos/', then a
    /// run of digits, as in vimeo.com/123456 or vimeo.com/user/videos/123456. Like every pattern
    /// here it uses the non-backtracking engine with a 30 ms limit, so a slow match throws
    /// RegexMatchTimeoutException instead of running on.
    /// </summary>
    private static readonly Regex VimeoVideoRegex = new("vimeo\\.com/(?:.*#|.*/videos/)?([0-9]+)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    /// <summary>
    /// Matches youtu.be/ or youtube.com/, then either any text ending in 'v/' or 'v=' (as in
    /// watch?v=) or an optional path ending in '/', followed by a run of id characters: letters,
    /// digits, '-' and '_'.
    /// </summary>
    private static readonly Regex YoutubeVideoRegex = new(
        "youtu(?:\\.be|be\\.com)/(?:(.*)v(/|=)|(.*/)?)([a-zA-Z0-9-_]+)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));


    private static readonly Regex HyperlinkRegex = new("\\b(?:https?://|www\\.)[^\\s\"'<>]+\\b",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));


    /// <summary>
    /// Matches an img tag with a double-quoted src. The [^\&gt;]+ part needs at least one character
    /// between the closing quote of src and '&gt;', so &lt;img src="a.png"&gt; is not matched while
    /// &lt;img src="a.png" /&gt; is. Without Singleline the tag must sit on one line.
    /// </summary>
    private static readonly Regex ImageTag = new("<img.*?src=\"(.*?)\"[^\\>]+>",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    private static readonly Regex ImageLink = new("(http(s?):)([/|.|\\w|\\s|-]).*?\\.(?:jpg|gif|png)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));


    /// <summary>
    /// Captures from data-src= through the first image extension. The result still holds the
    /// attribute name and quote, so callers pass it through ImageLink to get the bare URL.
    /// </summary>
    private static readonly Regex Datasrc = new("data-src=.*?\\.(?:jpg|gif|png)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    /// <summary>
    /// Same shape as Datasrc, for the data-orig-file attribute.
    /// </summary>
    private static readonly Regex OrigFilesrc = new("data-orig-file=.*?\\.(?:jpg|gif|png)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    /// <summary>
    /// Same shape for srcset. Because the match stops at the first extension, only the first URL of
    /// the srcset list is kept.
    /// </summary>
    private static readonly Regex SrcSet = new("srcset=.*?\\.(?:jpg|gif|png)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    /// <summary>
    /// Matches from 'giphy' through a path up to a double quote. The trailing quote lets the caller
    /// cut the value at its first quote.
    /// </summary>
    private static readonly Regex GiphyRegex = new("giphy(?:.com)(.*\\/)(.*?)\\\"",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    /// <summary>
    /// Matches an iframe that is either self-closing or runs to the first &lt;/iframe&gt;. Without
    /// Singleline both tags must be on the same line.
    /// </summary>
    private static readonly Regex FrameRegex = new("(?:<iframe[^>]*)(?:(?:\\/>)|(?:>.*?<\\/iframe>))",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    /// <summary>
    /// Matches a script element from its opening tag to the first &lt;/script&gt;. Singleline lets
    /// '.' cross newlines, so a multi-line script is matched whole.
    /// </summary>
    private static readonly Regex ScriptRegex = new("(?:<script(.*?)>)(?:.*?<\\/script>)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    /// <summary>
    /// Matches an anchor element from &lt;a to the first &lt;/a&gt; on the same line.
    /// </summary>
    private static readonly Regex HrefRegex = new("(<a.*?>.*?</a>)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));


    private static readonly Regex InstagramRegex = new("(https?:\\/\\/www\\.)?instagram\\.com(\\/p\\/\\w+\\/?)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));


    /// <summary>
    /// Matches a blockquote from its opening tag to the next tag whose name ends in blockquote, on
    /// one line. It is used to locate Instagram embeds.
    /// </summary>
    private static readonly Regex BlockquoteRegex = new("(<blockquote(.*?)>(.*?)<(.*?)blockquote>)",
        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
        RegexOptions.Compiled | RegexOptions.NonBacktracking,
        TimeSpan.FromMilliseconds(30));

    /// <summary>
    /// Runs the whole rewrite on a thread-pool task. The lambda assigns the captured str, so after
    /// the await str holds the rewritten text, and that is what the method returns. A return inside
    /// the lambda only skips the remaining steps.
    /// </summary>
    public static async Task<ReadOnlyMemory<char>> ParseLinksAsync(ReadOnlyMemory<char> str)
    {
        // Kept so the outer catch can hand back the untouched input if a step throws, for example
        // on a regex timeout or an out-of-range Substring.
        var oldstr = str;
        try
        {
            var tcs = new CancellationTokenSource();

            await Task.Run(() =>
            {
                // Empty input returns at once. The script step that follows deletes each whole
                // script element by replacing every occurrence of its text with nothing. Its
                // matches come from a string taken before any removal, so reassigning str does not
                // disturb the loop.
                if (string.IsNullOrEmpty(str.ToString()))
                    return str;
                // Strip out Javascript
                if (Regex.IsMatch(str.ToString(), "(?:<script(.*?)>)(?:.*?<\\/script>)",
                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(20)))
                    foreach (Match scriptMatch in ScriptRegex.Matches(str.ToString()).Cast<Match>())
                        str = str.ToString().Replace(scriptMatch.Value, string.Empty).AsMemory();
                // Instagram
                if (Regex.IsMatch(str.ToString(), "<blockquote(.*?)>(.*?)<\\/blockquote>",
                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(20)))
                    foreach (Match block in BlockquoteRegex.Matches(str.ToString()).Cast<Match>())
                    {
                        // Only blockquotes that hold an instagram.com/p/ address become an iframe.
                        // Other blockquotes stay as they are.
                        var instaLink = InstagramRegex.Match(block.Value);
                        if (instaLink.Success)
                        {
                            // The embed source is the matched post address with 'embed' appended,
                            // so instagram.com/p/Ab12/ gives instagram.com/p/Ab12/embed. The
                            // width, height and frameborder attributes are what the iframe step
                            // checks to skip frames already rewritten.
                            var newblock = "<center><iframe src=\" " + instaLink.Value +
                                           "embed\" scrolling=\"no\" allowtransparency=\"true\" width=\"960\" height=\"700\" frameborder=\"0\"></iframe></center>";
                            // string.Replace swaps every occurrence, so identical blockquotes are
                            // all replaced on the first hit. Later iterations for the same text
                            // find nothing to change.
                            str = str.ToString().Replace(block.Value, newblock).AsMemory();
                        }
                    }

                // Any iframe sends the text down this branch, which ends the pass at the return
                // below. The hyperlink and image steps therefore never run on text that contains
                // an iframe.
                if (Regex.IsMatch(str.ToString(), "(?:<iframe[^>]*)(?:(?:\\/>)|(?:>.*?<\\/iframe>))",
                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(20)))
                {
                    // Matches come from the text as it stood before the loop, and each rewrite
                    // replaces the frame's text in the current str.
                    foreach (Match frameMatch in FrameRegex.Matches(str.ToString()).Cast<Match>())
                    {
                        // Frames that carry these three attributes in this order were produced by
                        // this method, either by the Instagram step above or by the replacements
                        // below, so they are left alone.
                        if (frameMatch.Value.Contains("width=\"960\" height=\"700\" frameborder=\"0\""))
                            continue;

                        // All three services are matched up front but tried in the order YouTube,
                        // Vimeo, Giphy, so a frame matching several is treated as YouTube.
                        var giphy = GiphyRegex.Match(frameMatch.Value);
                        var youtube = YoutubeVideoRegex.Match(frameMatch.Value);
                        var youtube1 = VimeoVideoRegex.Match(frameMatch.Value);

                        if (youtube.Success)
                        {
                            try
                            {
                                ReadOnlyMemory<char> id = null;
                                if (youtube.Value.Contains("watch?v="))

                                {
                                    var str4 = youtube.ToString();
                                    // A watch URL carries the 11-character id right after
                                    // 'watch?v=', which is 8 characters long, so
                                    // watch?v=abcdefghijk gives abcdefghijk. A shorter remainder
                                    // makes Substring throw; the empty catch swallows it and the
                                    // frame stays unchanged.
                                    id = str4.Substring(str4.IndexOf("watch?v=", StringComparison.Ordinal) + 8, 11)
                                        .AsMemory();
                                }
                                else if (Regex.IsMatch(youtube.ToString(), "youtu(?:\\.be|be\\.com\\/embed)(.*?)(feature=oembed)",
                                             RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                                             RegexOptions.Compiled | RegexOptions.NonBacktracking,
                                             TimeSpan.FromMilliseconds(20)))
                                {
                                    var str3 = youtube.ToString();
                                    // For embed addresses with feature=oembed, the 11 characters
                                    // after '/embed/' (7 characters) are taken the same way.
                                    id = str3.Substring(str3.IndexOf("/embed/", StringComparison.Ordinal) + 7, 11)
                                        .AsMemory();
                                }
                                else
                                {
                                    Regex.Replace(str.ToString(), "width=\"([^\"]+)\"", "width=\"960\"",
                                            RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                                            RegexOptions.Compiled | RegexOptions.NonBacktracking,
                                            TimeSpan.FromMilliseconds(20))
                                        .AsMemory();
                                    Regex.Replace(str.ToString(), "height=\"([^\"]+)\"", "height=\"700\"",
                                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                                        TimeSpan.FromMilliseconds(20));
                                }

                                // After Function.ShowVidsDate the frame becomes a YouTube embed
                                // iframe, and before it the branch below replaces it with a link.
                                // On that date itself neither branch runs and the frame is kept.
                                if (DateTime.Now.Date > Function.ShowVidsDate)
                                {
                                    var vid = "<center><iframe src=\"https://www.youtube.com/embed/" + id +
                                              "\" width=\"960\" height=\"700\" frameborder=\"0\" allow=\"accelerometer; autoplay; encrypted-media; gyroscope; picture-in-picture\" allowfullscreen></iframe></center>";
                                    // Replacing by the frame's full text changes every copy of
                                    // that frame in str.
                                    str = str.ToString().Replace(frameMatch.Value, vid).AsMemory();
                                }

                                if (DateTime.Now.Date < Function.ShowVidsDate)
                                {
                                    var vid = "<center><a href=\"https://www.youtube.com/ " + id +
                                              "\" target=\"_blank\"></a></center>";
                                    str = str.ToString().Replace(frameMatch.Value, vid).AsMemory();
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else if (youtube1.Success)
                        {
                            var id = youtube1.Groups[1].Value.AsMemory();
                            var vid = "<center><iframe src=\"//player.vimeo.com/video/" + id +
                                      "\" width=\"960\" height=\"700\" frameborder=\"0\" webkitallowfullscreen mozallowfullscreen allowfullscreen></iframe></center>";
                            str = str.ToString().Replace(frameMatch.Value, vid).AsMemory();
                        }
                        else if (giphy.Success)
                        {
                            var vid = "<center><iframe src=\"https://" + giphy.Value.Remove(giphy.Value.IndexOf('"')) +
                                      "\" width=\"960\" height=\"700\" frameborder=\"0\" allowfullscreen=\"allowfullscreen\"></iframe></center>";
                            str = str.ToString().Replace(frameMatch.Value, vid).AsMemory();
                        }
                        else
                        {
                            Regex.Replace(str.ToString(), "width=\"([^\"]+)\"", "width=\"960\"",
                                    RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                                    RegexOptions.Compiled | RegexOptions.NonBacktracking,
                                    TimeSpan.FromMilliseconds(20))
                                .AsMemory();
                            Regex.Replace(str.ToString(), "height=\"([^\"]+)\"", "height=\"700\"",
                                RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                                RegexOptions.Compiled | RegexOptions.NonBacktracking,
                                TimeSpan.FromMilliseconds(20));
                        }
                    }

                    // Returns from the lambda only. str already holds the frame rewrites, so the
                    // hyperlink and image steps are skipped for this text.
                    return str;
                }
                // HYLINKS HAPPEN HERE

                // no "a's" and no cards need hyperlinks
                // this happens first, add <a></a> markup to any link that has no markup and should have it.
                if (!Regex.IsMatch(str.ToString(), "(<a.*?>.*?</a>)",
                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(20)) &&
                    !Regex.IsMatch(str.ToString(), "<img.*?src=\"(.*?)\"[^\\>]+>",
                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(20)))
                    foreach (Match httpMatch in HyperlinkRegex.Matches(str.ToString()).Cast<Match>())
                    {
                        // Reached only when the text has no anchor element and no img tag. Each
                        // bare URL is checked for YouTube first, then Vimeo, and is otherwise
                        // wrapped in an anchor.
                        var youtube = YoutubeVideoRegex.Match(httpMatch.Value);
                        var youtube1 = VimeoVideoRegex.Match(httpMatch.Value);

                        if (youtube.Success)
                        {
                            string id;
                            try
                            {
                                // Group 4 is read inside try, and the catch falls back to the 11
                                // characters after 'watch?v='.
                                id = youtube.Groups[4].Value;
                            }
                            catch (Exception)
                            {
                                var str2 = youtube.ToString();
                                id = str2.Substring(str2.IndexOf("watch?v=", StringComparison.Ordinal) + 8, 11);
                            }

                            // Bare YouTube URLs always become an embed iframe here, with no
                            // Function.ShowVidsDate check as in the other two YouTube paths.
                            var vid =
                                "<center><iframe width=\"960\" height=\"700\" src=\"https://www.youtube.com/embed/" + id +
                                "\" frameborder=\"0\" allow=\"accelerometer; autoplay; encrypted-media; gyroscope; picture-in-picture\" allowfullscreen></iframe></center>";
                            // string.Replace changes every occurrence of the URL text in str, not
                            // only the matched position.
                            str = str.ToString().Replace(httpMatch.Value, vid).AsMemory();
                        }
                        else if (youtube1.Success)
                        {
                            var id = youtube1.Groups[1].Value.AsMemory();
                            var vid = "<center><iframe src=\"//player.vimeo.com/video/" + id +
                                      "\" width=\"960\" height=\"700\" frameborder=\"0\" webkitallowfullscreen mozallowfullscreen allowfullscreen></iframe></center>";
                            str = str.ToString().Replace(httpMatch.Value, vid).AsMemory();
                        }
                        else
                        {
                            try
                            {
                                if (!httpMatch.Value.Contains(".jpg") &&
                                    !httpMatch.Value.Contains("<a target='_blank' href=") &&
                                    !Regex.IsMatch(str.ToString(), "(<a.*?>.*?</a>)",
                                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                                        TimeSpan.FromMilliseconds(20)) ||
                                    !Regex.IsMatch(str.ToString(), "<img.*?src=\"(.*?)\"[^\\>]+>",
                                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                                        TimeSpan.FromMilliseconds(20)))
                                {
                                    // The link opens in a new tab. The exact prefix "<a
                                    // target='_blank' href=" is what the anchor step below looks
                                    // for to skip links made here.
                                    var linky = httpMatch.Value;
                                    str = str.ToString().Replace(httpMatch.Value,
                                        "<a target='_blank' href='" + linky + "'>" + linky + "</a>").AsMemory();
                                }
                            }
                            catch (Exception)
                            {
                                // A failure here, such as a regex timeout, stops the pass but
                                // keeps the rewrites made so far, since str is already updated.
                                return str;
                            }
                        }
                    }
                // <a's> without cards
                // this goes here sometimes we hit bare hyperlinks gets added by "This" method.
                if (Regex.IsMatch(str.ToString(), "(<a.*?>.*?</a>)",
                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(20)))
                    foreach (Match hyperlinkMatch in HrefRegex.Matches(str.ToString()).Cast<Match>())
                        if (!hyperlinkMatch.Value.Contains("<a target='_blank' href="))
                            foreach (Match hyperMatch in HyperlinkRegex.Matches(hyperlinkMatch.Value)
                                         .Cast<Match>())
                            {
                                // Reached for each one-line anchor that lacks the target='_blank'
                                // prefix made above. Each URL inside it is checked for YouTube,
                                // then Vimeo, and otherwise the anchor is rebuilt.
                                var youtube1 = YoutubeVideoRegex.Match(hyperMatch.Value);
                                var youtube2 = VimeoVideoRegex.Match(hyperMatch.Value);

                                if (youtube1.Success)
                                {
                                    ReadOnlyMemory<char> id;
                                    try
                                    {
                                        id = youtube1.Groups[4].Value.AsMemory();
                                    }
                                    catch (Exception)
                                    {
                                        var sr = youtube1.ToString();
                                        id = sr.Substring(sr.IndexOf("watch?v=", StringComparison.Ordinal) + 8, 11)
                                            .AsMemory();
                                    }

                                    // As in the iframe step, the date decides between an embed
                                    // iframe and a plain link. The whole anchor is replaced, not
                                    // just the URL.
                                    if (DateTime.Now.Date > Function.ShowVidsDate)
                                    {
                                        var vid = "<center><iframe width=\"960\" height=\"700\" src=\"" +
                                                  "https://www.youtube.com/embed/" + id +
                                                  "\" frameborder=\"0\" allow=\"accelerometer; autoplay; encrypted-media; gyroscope; picture-in-picture\" allowfullscreen></iframe></center>";
                                        str = str.ToString().Replace(hyperlinkMatch.Value, vid).AsMemory();
                                    }

                                    if (DateTime.Now.Date < Function.ShowVidsDate)
                                    {
                                        var vid = "<center><a href=\"https://www.youtube.com/ " + id +
                                                  "\" target=\"_blank\"></a></center>";
                                        str = str.ToString().Replace(hyperlinkMatch.Value, vid).AsMemory();
                                    }
                                }
                                else if (youtube2.Success)
                                {
                                    var id = youtube2.Groups[1].Value.AsMemory();
                                    var vid = "<center><iframe src=\"//player.vimeo.com/video/" + id +
                                              "\" width=\"960\" height=\"700\" frameborder=\"0\" webkitallowfullscreen mozallowfullscreen allowfullscreen></iframe></center>";
                                    str = str.ToString().Replace(hyperlinkMatch.Value, vid)
                                        .AsMemory();
                                }
                                else
                                {
                                    try
                                    {
                                        // The anchor's inner text is kept as the link text, while
                                        // the href becomes the URL found inside the anchor.
                                        var hy = Regex.Match(hyperlinkMatch.Value, "<a [^>]*>(.*?)</a>",
                                            RegexOptions.IgnoreCase |
                                            RegexOptions.Compiled | RegexOptions.NonBacktracking,
                                            TimeSpan.FromMilliseconds(20)).Groups[1].Value.AsMemory();
                                        var linky = hyperMatch.Value;
                                        // Once the anchor has been replaced, further URLs from the
                                        // same anchor find no copy of hyperlinkMatch.Value. The
                                        // first URL in the anchor text therefore decides the
                                        // result, which for <a href='...'>text</a> is the href
                                        // value.
                                        str = str.ToString().Replace(hyperlinkMatch.Value,
                                                "<center><a target='_blank' href='" + linky + "'>" + hy +
                                                "</a></center>")
                                            .AsMemory();
                                    }
                                    catch (Exception)
                                    {
                                        // As above, a failure ends the pass with the rewrites made
                                        // so far.
                                        return str;
                                    }
                                }
                            }
                // This method is for images 
                if (Regex.IsMatch(str.ToString(), "<img.*?src=\"(.*?)\"[^\\>]+>",
                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(30)))
                    foreach (Match tagMatch in ImageTag.Matches(str.ToString()).Cast<Match>())
                        if (!tagMatch.Value.Contains("<img height=\"700\" width=\"960\" src=\""))
                        {
                            // Tags already in the 960 by 700 form made here are skipped. link is
                            // the first http(s) image URL anywhere in the tag, and a tag with none
                            // is left unchanged.
                            var link = ImageLink.Match(tagMatch.Value);
                            if (!string.IsNullOrEmpty(link.Value))
                            {
                                // Each branch below replaces the whole tag. Once one has, later
                                // Replace calls find no copy of tagMatch.Value, so srcset wins
                                // over data-src and data-src over data-orig-file. The final else,
                                // taken only without data-orig-file, uses link.
                                if (tagMatch.Value.Contains("srcset="))
                                {
                                    // Only the first srcset URL is used. If srcset= is never
                                    // followed by an image extension, indexing [0] throws and the
                                    // outer catch returns the original input.
                                    var src1 = ImageLink.Match(SrcSet.Matches(tagMatch.Value)[0].Value);
                                    if (!string.IsNullOrEmpty(src1.Value))
                                    {
                                        str = str.ToString().Replace(tagMatch.Value,
                                                "<center><img height=\"700\" width=\"960\" src=\"" + src1 + "\" /></center><br>")
                                            .AsMemory();
                                    }
                                }

                                // data-src is used only when the first image URL in the tag
                                // contains 'blank.'.
                                if (tagMatch.Value.Contains("data-src") && link.Value.Contains("blank."))
                                {
                                    // tagMatch.Value is the img tag with all the image links  
                                    var src2 = ImageLink.Match(Datasrc.Matches(tagMatch.Value)[0].Value);
                                    if (!string.IsNullOrEmpty(src2.Value))
                                    {
                                        str = str.ToString().Replace(tagMatch.Value,
                                                "<center><img height=\"700\" width=\"960\" src=\"" + src2 +
                                                "\" /></center><br>")
                                            .AsMemory();
                                    }
                                }

                                if (tagMatch.Value.Contains("data-orig-file"))
                                {
                                    // Takes the URL that follows the data-orig-file attribute.
                                    var src3 = ImageLink.Match(OrigFilesrc.Matches(tagMatch.Value)[0].Value);
                                    if (!string.IsNullOrEmpty(src3.Value))
                                    {
                                        str = str.ToString().Replace(tagMatch.Value,
                                                "<center><img height=\"700\" width=\"960\" src=\"" + src3 +
                                                "\" /></center><br>")
                                            .AsMemory();
                                    }
                                }
                                else
                                {
                                    // Without data-orig-file, the first image URL of the tag
                                    // becomes the src. The output starts with the same img prefix
                                    // that the skip check above recognises.
                                    str = str.ToString().Replace(tagMatch.Value,
                                            "<center><img height=\"700\" width=\"960\" src=\"" + link + "\" /></center><br>")
                                        .AsMemory();
                                }
                            }
                        }

                //break
                if (Regex.IsMatch(str.ToString(), "\\<\\s*br\\s*\\/?\\s*\\>", RegexOptions.IgnoreCase |
                        RegexOptions.ExplicitCapture |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(30)))
                    Regex.Replace(str.ToString(), "\\<\\s*br\\s*\\/?\\s*\\>", "<br>",
                        RegexOptions.IgnoreCase |
                        RegexOptions.ExplicitCapture |
                        RegexOptions.Compiled | RegexOptions.NonBacktracking,
                        TimeSpan.FromMilliseconds(30));

                return str;
            }, tcs.Token).ConfigureAwait(false);
            if (Regex.IsMatch(str.ToString(), "\\<\\s*br\\s*\\/?\\s*\\>", RegexOptions.IgnoreCase |
                    RegexOptions.ExplicitCapture |
                    RegexOptions.Compiled | RegexOptions.NonBacktracking,
                    TimeSpan.FromMilliseconds(30)))
                Regex.Replace(str.ToString(), "\\<\\s*br\\s*\\/?\\s*\\>", "<br>", RegexOptions.IgnoreCase |
                    RegexOptions.ExplicitCapture |
                    RegexOptions.Compiled | RegexOptions.NonBacktracking,
                    TimeSpan.FromMilliseconds(30));

            return str;
        }

        catch (Exception)
        {
            // Any exception not caught inside, including timeouts in the unguarded regex steps and
            // out-of-range Substring or indexing, gives back the input as it was passed in.
            return oldstr;
        }
    }
}
