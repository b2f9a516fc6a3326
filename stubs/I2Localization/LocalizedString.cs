// Stand-in for I2.Loc.LocalizedString (I2 Localization): a term that reads as its translation in the current language.
using System;

namespace I2.Loc
{
    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s) => s.ToString();
        public static implicit operator LocalizedString(string term) => new LocalizedString { mTerm = term };
        public override string ToString() => LocalizationManager.GetTranslation(mTerm);
    }
}
