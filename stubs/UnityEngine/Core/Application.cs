// Stand-in for UnityEngine.Application (Unity engine): version, language, a writable data folder and the log event.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hindi
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string version { get; set; } = "1.0";
        /// <summary>
        /// The language of the machine it runs on, read from the process's culture (LANG), as the
        /// engine reads the device's; Unknown when the culture names none.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = LanguageOf(CultureInfo.CurrentUICulture);

        // The neutral culture's English name without spaces or brackets names the language
        // ("Chinese (Simplified)" is ChineseSimplified).
        private static SystemLanguage LanguageOf(CultureInfo culture)
        {
            string name = (culture.IsNeutralCulture ? culture : culture.Parent).EnglishName;
            return Enum.TryParse(new string(name.Where(char.IsLetter).ToArray()), out SystemLanguage language) ? language : SystemLanguage.Unknown;
        }
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "chocolate-factory");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => quitRequested = true;
        public static bool quitRequested { get; private set; }
        public static void OpenURL(string url) { }

        internal static void Send(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }
}
