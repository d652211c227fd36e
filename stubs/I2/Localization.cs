// Stands in for I2 Localization (I2.Loc): a LocalizedString is its term, and the language is English.
namespace I2.Loc
{
    public struct LocalizedString
    {
        public string mTerm;

        public LocalizedString(string term) { mTerm = term; }

        public static implicit operator string(LocalizedString s) { return s.mTerm; }
        public static implicit operator LocalizedString(string term) { return new LocalizedString(term); }

        public override string ToString() { return mTerm; }
    }

    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";
    }
}
