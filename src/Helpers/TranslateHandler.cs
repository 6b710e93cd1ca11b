using System.Text;
using System.Text.RegularExpressions;
using Wordpress.Helpers;

namespace Hyperlinks;

/// <summary>
/// Translates an article's HTML. Images and frames are kept as they are; the HTML between them
/// goes to the translator (format=html keeps its tags) in pieces short enough for a GET query.
/// A piece that fails to translate stays in its own language.
/// </summary>
public static class TranslateHandler
{
    private const int MaxPiece = 1000;

    private static readonly Regex MediaRegex = new("(<iframe\\b.*?</iframe>|<iframe\\b[^>]*/>|<img\\b[^>]*>)",
        RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled, TimeSpan.FromSeconds(1));

    // Pieces are cut after a tag or after the end of a sentence.
    private static readonly Regex CutRegex = new("(?<=>)|(?<=[.!?؟]\\s)",
        RegexOptions.Compiled, TimeSpan.FromSeconds(1));

    public static async Task<ReadOnlyMemory<char>> ParseMediaAsync(ReadOnlyMemory<char> html, ReadOnlyMemory<char> lang)
    {
        var parts = MediaRegex.Split(html.ToString())
            .SelectMany(part => MediaRegex.IsMatch(part) ? [part] : Pieces(part))
            .Select(part => MediaRegex.IsMatch(part) || string.IsNullOrWhiteSpace(part)
                ? Task.FromResult(part)
                : TranslatePieceAsync(part, lang.ToString()));
        return string.Concat(await Task.WhenAll(parts).ConfigureAwait(false)).AsMemory();
    }

    private static IEnumerable<string> Pieces(string text)
    {
        var piece = new StringBuilder();
        foreach (var cut in CutRegex.Split(text))
        {
            if (piece.Length > 0 && piece.Length + cut.Length > MaxPiece)
            {
                yield return piece.ToString();
                piece.Clear();
            }

            piece.Append(cut);
        }

        if (piece.Length > 0) yield return piece.ToString();
    }

    private static async Task<string> TranslatePieceAsync(string piece, string lang)
    {
        var sentences = await GetJson.TranslateTextAsync(piece, lang).ConfigureAwait(false);
        return sentences is { Count: > 0 } ? string.Concat(sentences.Select(s => s.Trans)) : piece;
    }
}
