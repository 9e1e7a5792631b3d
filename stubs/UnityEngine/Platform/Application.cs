// Stand-in for UnityEngine's Application and SystemLanguage (paths and language set by the host; Quit asks the loop to stop; OpenURL recorded).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
    }

    public static class Application
    {
        private static string s_persistentDataPath = DefaultPersistentDataPath();
        private static string s_dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Data");
        private static SystemLanguage s_systemLanguage = LanguageOf(CultureInfo.CurrentUICulture);

        /// <summary>Host record of every URL the game asked to open.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static string persistentDataPath => s_persistentDataPath;
        public static string dataPath => s_dataPath;
        public static SystemLanguage systemLanguage => s_systemLanguage;

        /// <summary>Host extra. A new folder also drops the PlayerPrefs held in memory, so they are read from the new folder.</summary>
        public static void SetPersistentDataPath(string _path)
        {
            s_persistentDataPath = Path.GetFullPath(_path);
            PlayerPrefs.ResetMemory();
        }

        public static void SetDataPath(string _path) { s_dataPath = Path.GetFullPath(_path); }

        public static void SetSystemLanguage(SystemLanguage _language) { s_systemLanguage = _language; }

        /// <summary>Saves PlayerPrefs (as the player does on quitting) and asks the host loop to stop.</summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            PlayerLoopHost.RequestQuit();
        }

        /// <summary>
        /// Only records the URL, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); }

        private static string DefaultPersistentDataPath()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // Unity's desktop player derives this path from the company and product names; this
            // stub always uses one fixed folder under the home directory.
            return Path.Combine(string.IsNullOrEmpty(home) ? Directory.GetCurrentDirectory() : home, ".local", "share", "game-data");
        }

        private static SystemLanguage LanguageOf(CultureInfo _culture)
        {
            // Only eight languages are mapped here, and any other culture gives Unknown, unlike
            // Unity, which reports the system language.
            switch (_culture.TwoLetterISOLanguageName)
            {
                case "en": return SystemLanguage.English;
                case "es": return SystemLanguage.Spanish;
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "ru": return SystemLanguage.Russian;
                case "pt": return SystemLanguage.Portuguese;
                case "ko": return SystemLanguage.Korean;
                case "ja": return SystemLanguage.Japanese;
                case "zh": return _culture.Name.Contains("Hant") || _culture.Name.EndsWith("TW") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                default: return SystemLanguage.Unknown;
            }
        }
    }
}
