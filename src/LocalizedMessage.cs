/*
 * Holds texts per language; GetText returns the first matching translation, else the first entry,
 * else "..." for an empty array.
 */
using System;
using UnityEngine;

[Serializable]
public struct LocalizedMessage
{
    public LocalizedTranslation[] translations;

    public string GetText(SupportedLanguage lang)
    {
        foreach (var t in translations)
            if (t.language == lang) return t.text;

        return translations.Length > 0 ? translations[0].text : "...";
    }
}

[Serializable]
public struct LocalizedTranslation
{
    public SupportedLanguage language;
    [TextArea] public string text;
}
