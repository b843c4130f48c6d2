/*
 * Chooses a language code from the device language and looks up translated labels.
 */
using Torverel;
using UnityEngine;

public static class LanguageController
{
    static Languages _languages;

    public static string GetLangFolder()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English: return "en";
            case SystemLanguage.Portuguese: return "pt";
            case SystemLanguage.French: return "fr";
            case SystemLanguage.Italian: return "it";
            // Any language not listed above, Spanish included, uses es.
            default: return "es";
        }
    }

    public static string GetTranslatedLabel(string key)
    {
        _languages ??= new Languages();
        // Languages is created on the first lookup; a missing key returns the key itself.
        return _languages.Strings.TryGetValue(key, out var text) ? text : key;
    }
}
