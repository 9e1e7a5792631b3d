/*
 * Debug viewer in which the arrow keys step through every localization dictionary entry and every
 * language, and F cycles through the font styles of the scene's LocalizationFontCollection. The
 * result is shown in m_Sample. Start caches the collection, the dictionary size, the first key and
 * the first font key, and every later step moves a wrapping counter over them. Each step applies
 * the font for the current font key to m_Sample and then calls SetText, which re-reads the text
 * and refreshes the three label fields with index and highest-index readouts. Language changes go
 * through LocalizationService.SetLanguage, so they are saved to PlayerPrefs and raise
 * OnLanguageChanged.
 */
using UnityEngine;
using TMPro;

namespace Localization
{
    public class Debug_TextTester : MonoBehaviour
    {
        public string m_StrInstructions = "Use Arrows to iterate both languages an texts";

        public TMP_Text m_Sample;
        public TMP_Text m_Language;
        public TMP_Text m_Key;
        public TMP_Text m_FontKey;

        private LocalizationFontCollection collection;

        private eSupportedLanguage currentLanguage;

        private string currentkey;
        private int currentKeyIdx;
        /// <summary>
        /// This is captured once in Start, so the wrap-around in NextText and PreviousText uses the
        /// dictionary size at that moment.
        /// </summary>
        private int maxKeys;

        private string currentFontkey;
        private int currentFontKeyIdx;

        void Start()
        {
            collection = FindObjectOfType<LocalizationFontCollection>();

            m_Sample.text = m_StrInstructions;
            m_Language.text = string.Empty;
            m_Key.text = string.Empty;
            m_FontKey.text = string.Empty;

            currentLanguage = LocalizationService.Instance.CurrentLang;

            currentKeyIdx = 0;
            // Start requires at least one dictionary entry and one font style, because index 0 is
            // read from both.
            maxKeys = LocalizationService.Instance.DictionaryAsset.m_Dictionary.Count;
            currentkey = LocalizationService.Instance.DictionaryAsset.m_Dictionary[currentKeyIdx].m_Key;

            currentFontKeyIdx = 0;
            currentFontkey = collection.FontStyles[currentFontKeyIdx].m_FontKey;

        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                PreviousText();
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                NextText();
            }
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                NextLanguage();
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                PreviousLanguage();
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                CarousselFont();
            }
        }

        private void NextText()
        {
            // Advances with wrap-around: with 5 keys, index 4 moves to 0.
            currentKeyIdx += 1;
            if (currentKeyIdx >= maxKeys)
            {
                currentKeyIdx = 0;
            }
            currentkey = LocalizationService.Instance.DictionaryAsset.m_Dictionary[currentKeyIdx].m_Key;
            SetText(currentkey);

        }
        private void PreviousText()
        {
            // With 5 keys, index 0 steps back to 4.
            currentKeyIdx -= 1;
            if (currentKeyIdx < 0)
            {
                currentKeyIdx = maxKeys - 1;
            }
            currentkey = LocalizationService.Instance.DictionaryAsset.m_Dictionary[currentKeyIdx].m_Key;
            SetText(currentkey);
        }

        private void NextLanguage()
        {
            // Enum arithmetic moves to the next value, and reaching MAX wraps to ENG, so MAX
            // counts the languages and is never shown.
            currentLanguage += 1;
            if (currentLanguage == eSupportedLanguage.MAX)
            {
                currentLanguage = eSupportedLanguage.ENG;
            }

            LocalizationService.Instance.SetLanguage(currentLanguage);

            // The font is fetched again after SetLanguage because the collection can hold a
            // different font for each language under the same font key.
            TMP_FontAsset font = LocalizationService.Instance.GetFontAsset(currentFontkey);
            m_Sample.font = font;
            SetText(currentkey);
        }

        private void PreviousLanguage()
        {
            // Wraps from ENG to CHS, which this code treats as the last language before MAX.
            if (currentLanguage == eSupportedLanguage.ENG)
            {
                currentLanguage = eSupportedLanguage.CHS;
            }
            else
            {
                currentLanguage -= 1;
            }

            LocalizationService.Instance.SetLanguage(currentLanguage);

            TMP_FontAsset font = LocalizationService.Instance.GetFontAsset(currentFontkey);
            m_Sample.font = font;

            SetText(currentkey);
        }

        private void SetText(string _key)
        {
            string txt = LocalizationService.Instance.GetTextWithKey(_key);
            
            m_Sample.text = txt;
            // Shows the index out of the highest index. For example, with MAX equal to 10 and
            // language 3, it reads [3 / 9] followed by the enum name.
            m_Language.text = string.Format("[{0} / {1}] {2}", (int)currentLanguage, ((int)eSupportedLanguage.MAX) - 1, currentLanguage);
            m_Key.text = string.Format("[{0} / {1}] {2}", currentKeyIdx, maxKeys - 1, _key);
            m_FontKey.text = "FONT:[" + currentFontkey + "]";

        }

        private void CarousselFont()
        {
            currentFontKeyIdx += 1;
            // Wraps at FontStyles.Length. The new font key applies to m_Sample at once and is kept
            // for later language changes.
            if (currentFontKeyIdx >= collection.FontStyles.Length)
            {
                currentFontKeyIdx = 0;
            }

            currentFontkey = collection.FontStyles[currentFontKeyIdx].m_FontKey;


            TMP_FontAsset font = LocalizationService.Instance.GetFontAsset(currentFontkey);
            m_Sample.font = font;
            SetText(currentkey);
        }
    }
}
