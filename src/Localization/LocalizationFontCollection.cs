/*
 * Maps a font key and a language to a TextMeshPro font asset, where each FontStyle holds one font
 * per language, ordered by the language's enum value. Lookups fall back to m_Default when no
 * styles are set, when the key is absent, or when the style has no font at that index.
 */
using UnityEngine;
using TMPro;

namespace Localization
{
    public class LocalizationFontCollection : MonoBehaviour
    {
        [SerializeField]
        private TMP_FontAsset m_Default;

        [SerializeField]
        private FontStyle[] m_FontStyles;

        public FontStyle[] FontStyles => m_FontStyles;

        public TMP_FontAsset GetFontAsset(string _fontKey, eSupportedLanguage _lang)
        {
            if (m_FontStyles == null)
                return m_Default;

            foreach (FontStyle fs in m_FontStyles)
            {
                // The first style with a matching key wins, so later styles with the same key are
                // never reached.
                if (string.Equals(_fontKey, fs.m_FontKey))
                {
                    int langIdx = (int)_lang;
                    if (langIdx < fs.m_Fonts.Length)
                    {
                        return fs.m_Fonts[langIdx];
                    }

                    return m_Default;
                }
            }

            return m_Default;
        }

        [System.Serializable]
        public class FontStyle 
        { 
            public string m_FontKey;
            public TMP_FontAsset[] m_Fonts;
        }
    }
}
