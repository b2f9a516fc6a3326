/*
 * Maps a Unity SystemLanguage value to a fixed display-name string. Any language without its own
 * case falls back to "English". Test logs the mapping for every value of the enum.
 */
using UnityEngine;

public class LanguageConverter
{

    public string GetDeviceLanguage(SystemLanguage language)
    {
        switch (language)
        {
            // Chinese and ChineseSimplified both return the same simplified string, while
            // ChineseTraditional gets its own.
            case SystemLanguage.Chinese:
                return "Chinese (Simplified)";
            case SystemLanguage.English:
                return "English";
            case SystemLanguage.French:
                return "French (FR)";
            case SystemLanguage.German:
                return "German (DE)";
            case SystemLanguage.Italian:
                return "Italian (IT)";
            case SystemLanguage.Japanese:
                return "Japanese (JP)";
            case SystemLanguage.Korean:
                return "Korean (KO)";
            case SystemLanguage.Polish:
                return "Polish";
            case SystemLanguage.Portuguese:
                return "Portuguese Brazilia (BRPT)";
            case SystemLanguage.Russian:
                return "Russian (RU)";
            case SystemLanguage.Spanish:
                return "Spanish (ES)";
            case SystemLanguage.Turkish:
                return "Turkish (TR)";
            case SystemLanguage.ChineseSimplified:
                return "Chinese (Simplified)";
            case SystemLanguage.ChineseTraditional:
                return "Chinese Traditional (zh-TW)";
            // Hindi is listed explicitly but returns the same value as the default branch.
            case SystemLanguage.Hindi:
                return "English";
            default:
                return "English";
        }
    }
    public void Test()
    {
        // Enum.GetValues also yields entries like Unknown, so each enum value produces one log
        // line, and unmapped ones show "English".
        foreach (SystemLanguage _language in System.Enum.GetValues(typeof(SystemLanguage)))
        {
            Debug.Log(_language.ToString() + "        " + GetDeviceLanguage(_language));
        }
    }
}
