using System;

/// <summary>
/// The font used for one language, e.g. "english".
/// </summary>
[Serializable]
public class LanguageFont
{
    public string Language;
    public BitmapFont BitmapFont;
}
