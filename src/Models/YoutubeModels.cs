using System.Text.Json.Serialization;

namespace Wordpress.Models;

/// <summary>
/// A channel's Atom feed as JSon.XmlToJsonAsync renders it (read with the serializer defaults, so
/// names match exactly). Empty, it has an empty entry list.
/// </summary>
public class YoutubeRoot
{
    public Feed feed { get; set; } = new();
}

public class Feed
{
    public List<Entry> entry { get; set; } = new();
}

public class Entry
{
    [JsonPropertyName("yt:videoId")]
    public string VideoId { get; set; }

    public string title { get; set; }
    public DateTime published { get; set; }

    [JsonPropertyName("media:group")]
    public MediaGroup mediagroup { get; set; }
}

public class MediaGroup
{
    [JsonPropertyName("media:thumbnail")]
    public MediaThumbnail mediathumbnail { get; set; }

    [JsonPropertyName("media:description")]
    public string mediadescription { get; set; }

    [JsonPropertyName("media:community")]
    public MediaCommunity mediacommunity { get; set; }
}

public class MediaThumbnail
{
    [JsonPropertyName("@url")]
    public string url { get; set; }
}

public class MediaCommunity
{
    [JsonPropertyName("media:starRating")]
    public MediaStarRating mediastarRating { get; set; }

    [JsonPropertyName("media:statistics")]
    public MediaStatistics mediastatistics { get; set; }
}

public class MediaStarRating
{
    [JsonPropertyName("@count")]
    public string count { get; set; }
}

public class MediaStatistics
{
    [JsonPropertyName("@views")]
    public string views { get; set; }
}

/// <summary>A page of YouTube Data API v3 commentThreads.</summary>
public class CommentsRoot
{
    public string NextPageToken { get; set; }
    public List<CommentItem> Items { get; set; } = new();
}

public class CommentItem
{
    /// <summary>The thread's id, which is its top-level comment's id: the parent of its replies.</summary>
    [JsonPropertyName("id")]
    public string ParentId { get; set; }

    public ThreadSnippet Snippet { get; set; }

    public override bool Equals(object obj) => obj is CommentItem item && item.ParentId == ParentId;

    public override int GetHashCode() => ParentId?.GetHashCode() ?? 0;
}

public class ThreadSnippet
{
    public int TotalReplyCount { get; set; }
    public TopLevelComment TopLevelComment { get; set; }
}

/// <summary>A page of YouTube Data API v3 comments (the replies to a comment).</summary>
public class SubCommentsRoot
{
    public string NextPageToken { get; set; }
    public List<TopLevelComment> Items { get; set; } = new();
}

public class TopLevelComment
{
    public CommentSnippet Snippet { get; set; }
}

public class CommentSnippet
{
    public string AuthorDisplayName { get; set; }
    public string AuthorProfileImageUrl { get; set; }
    public string TextOriginal { get; set; }
    public long LikeCount { get; set; }
    public DateTime PublishedAt { get; set; }
}
