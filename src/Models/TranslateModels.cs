namespace Wordpress.Models;

/// <summary>Google translate's answer with dj=1: the translation in sentences.</summary>
public class TranslateRoot
{
    public List<Sentence> Sentences { get; set; } = new();
}

public class Sentence
{
    public string Trans { get; set; }
}
