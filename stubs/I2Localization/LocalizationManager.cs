// Stand-in for I2.Loc.LocalizationManager (I2 Localization): the current language; no translation tables are loaded, so a term reads as itself.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        private static readonly List<string> _languages = new List<string> { "English" };
        private static string _currentLanguage = "English";

        public static string CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                if (string.IsNullOrEmpty(value) || value == _currentLanguage) return;
                _currentLanguage = value;
                OnLocalizeEvent?.Invoke();
            }
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true) => new List<string>(_languages);

        // Stand-in only (not I2 API): the languages the game's localization source would hold.
        public static void SetLanguages(IEnumerable<string> languages)
        {
            _languages.Clear();
            _languages.AddRange(languages);
        }

        public static string GetTranslation(string Term) => Term;
    }
}
