using System.Text.Json.Serialization;

namespace Wordpress.Models;

/// <summary>
/// WordPress REST v2 items. Two copies of the same item are equal, so a list can skip rows it
/// already shows (Items.Contains).
/// </summary>
public abstract class WpItem
{
    public int Id { get; set; }

    public override bool Equals(object obj) => obj is WpItem item && item.GetType() == GetType() && item.Id == Id;

    public override int GetHashCode() => Id;
}

/// <summary>A post (/wp/v2/posts with _embed).</summary>
public class RootObject : WpItem
{
    public DateTime Date { get; set; }
    public RenderedText Title { get; set; }
    public RenderedText Content { get; set; }
    public List<int> Categories { get; set; }

    [JsonPropertyName("_embedded")]
    public Embedded Embedded { get; set; }
}

public class RenderedText
{
    public string Rendered { get; set; }
}

public class Embedded
{
    public List<EmbeddedAuthor> Author { get; set; }

    [JsonPropertyName("wp:term")]
    public List<List<EmbeddedWpTerm>> WpTerm { get; set; }

    [JsonPropertyName("wp:featuredmedia")]
    public List<FeaturedMedia> WpFeaturedmedia { get; set; }
}

public class FeaturedMedia
{
    [JsonPropertyName("source_url")]
    public string SourceUrl { get; set; }

    [JsonPropertyName("media_details")]
    public MediaDetails MediaDetails { get; set; }
}

public class MediaDetails
{
    public MediaSizes Sizes { get; set; }
}

/// <summary>The sizes WordPress generated for an image; any of them may be missing.</summary>
public class MediaSizes
{
    public MediaSize Thumbnail { get; set; }
    public MediaSize Medium { get; set; }

    [JsonPropertyName("medium_large")]
    public MediaSize MediumLarge { get; set; }

    [JsonPropertyName("photo-thumb")]
    public MediaSize PhotoThumb { get; set; }

    public MediaSize Full { get; set; }
}

public class MediaSize
{
    [JsonPropertyName("source_url")]
    public string SourceUrl { get; set; }
}

/// <summary>A category: an embedded wp:term, or /wp/v2/categories (Count is 0 when embedded).</summary>
public class EmbeddedWpTerm : WpItem
{
    public string Name { get; set; }
    public int Count { get; set; }
}

/// <summary>An author: embedded, or /wp/v2/users.</summary>
public class EmbeddedAuthor : WpItem
{
    public string Name { get; set; }

    [JsonPropertyName("avatar_urls")]
    public AvatarUrls AvatarUrls { get; set; }
}

public class AvatarUrls
{
    [JsonPropertyName("48")]
    public string Small { get; set; }

    [JsonPropertyName("96")]
    public string Big { get; set; }
}

/// <summary>A post comment (/wp/v2/comments).</summary>
public class Reply : WpItem
{
    [JsonPropertyName("author_name")]
    public string AuthorName { get; set; }

    public DateTime Date { get; set; }
    public RenderedText Content { get; set; }

    [JsonPropertyName("author_avatar_urls")]
    public AvatarUrls AvatarUrls { get; set; }
}
