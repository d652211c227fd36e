// Stands in for I2 Localization (I2.Loc): a term's text is the term itself, but for the terms the code formats
// ("Play level" is "Level {0}"); the language is the device's, which the host sets (English by default).
using System.Collections.Generic;

namespace I2.Loc
{
    public struct LocalizedString
    {
        static readonly Dictionary<string, string> s_Formats = new Dictionary<string, string> { { "Play level", "Level {0}" } };

        public string mTerm;

        public LocalizedString(string term) { mTerm = term; }

        public static implicit operator string(LocalizedString s) { return s.ToString(); }
        public static implicit operator LocalizedString(string term) { return new LocalizedString(term); }

        public override string ToString() { return mTerm != null && s_Formats.TryGetValue(mTerm, out var text) ? text : mTerm; }
    }

    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";
    }
}
