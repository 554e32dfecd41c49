using System;
using UnityEngine.UI;

public class LocalizationManager
{
    public static LocalizationManager Singleton { get; } = new LocalizationManager();

    public static SupportedLanguage curLanguage;

    /// <summary>
    /// Keys are also the English display strings, so for now the key itself is shown.
    /// </summary>
    public void SetText(Text text, string key)
    {
        text.text = key;
    }

    public static string GetLanguageString(SupportedLanguage language)
    {
        throw new NotImplementedException("Pause menu and settings");
    }
}
