namespace Localization
{
    /// <summary>
    /// Languages in the order of the dictionary's text columns and the font arrays. MAX is the
    /// count, not a language.
    /// </summary>
    public enum eSupportedLanguage
    {
        ENG = 0,
        SPA = 1,
        FRE = 2,
        GER = 3,
        RUS = 4,
        BRZ = 5,
        KOR = 6,
        JAP = 7,
        ITA = 8,
        CHS = 9,
        MAX = 10
    }
}
