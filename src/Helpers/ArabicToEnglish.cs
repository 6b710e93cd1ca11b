using System.Text;

namespace Wordpress.Helpers;

/// <summary>
/// Writes Arabic text in Latin letters, so the English text-to-speech voice can read it:
/// letters are transliterated, Arabic-Indic digits and punctuation become their Latin forms, and
/// short vowel marks and the tatweel are dropped. Other characters pass unchanged.
/// </summary>
public class ArabicToEnglish
{
    private static readonly Dictionary<char, string> Letters = new()
    {
        ['ا'] = "a", ['أ'] = "a", ['إ'] = "i", ['آ'] = "aa", ['ٱ'] = "a", ['ء'] = "'", ['ؤ'] = "u", ['ئ'] = "i",
        ['ب'] = "b", ['ت'] = "t", ['ة'] = "a", ['ث'] = "th", ['ج'] = "j", ['ح'] = "h", ['خ'] = "kh",
        ['د'] = "d", ['ذ'] = "dh", ['ر'] = "r", ['ز'] = "z", ['س'] = "s", ['ش'] = "sh", ['ص'] = "s",
        ['ض'] = "d", ['ط'] = "t", ['ظ'] = "z", ['ع'] = "a", ['غ'] = "gh", ['ف'] = "f", ['ق'] = "q",
        ['ك'] = "k", ['ل'] = "l", ['م'] = "m", ['ن'] = "n", ['ه'] = "h", ['و'] = "w", ['ي'] = "y",
        ['ى'] = "a", ['،'] = ",", ['؛'] = ";", ['؟'] = "?", ['٪'] = "%", ['ـ'] = ""
    };

    public string Filter(ReadOnlyMemory<char> text)
    {
        var latin = new StringBuilder(text.Length);
        foreach (var c in text.Span)
        {
            if (Letters.TryGetValue(c, out var letters)) latin.Append(letters);
            else if (c is >= '٠' and <= '٩') latin.Append((char)('0' + (c - '٠')));
            else if (c is < '\u064B' or > '\u0652') latin.Append(c);
        }

        return latin.ToString();
    }
}
