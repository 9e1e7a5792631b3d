/*
 * Shared font-key strings for bold, normal and thought text styles.
 */
namespace Localization
{
    public static class LocalizationGlobals
    {
        public static string FONT_BOLD = "bold";
        public static string FONT_NORMAL = "normal";
        public static string FONT_THOUGHT = "thought";
    }
}
