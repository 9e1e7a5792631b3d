/*
 * Keeps one TMP_Text in step with the localization service by showing the text for m_Key in the
 * font for m_FontKey and redrawing when the language changes. The component subscribes to
 * OnLanguageChanged while it is enabled and unsubscribes on disable when IsAlive reports the
 * service. A caller can instead supply literal text through SetText along with a callback, and
 * while that callback is set, language changes invoke it in place of the key lookup.
 */
using UnityEngine;

namespace Localization
{
    using TMPro;
    using EditorUtils;
    using System;

    public class LocalizationComponent : MonoBehaviour
    {
        public TMP_Text m_Text;
        public string m_Key;
        public string m_FontKey;
        public bool m_RefreshOnEnable;
        [Header("Alternative text to use if DISABLE_LOCALIZATION is present")]
        public string m_AltTextForDisableLocalization;

        private eSupportedLanguage m_Language;

        private Action OnRefreshRequired;

        private void Start()
        {
            if (!string.IsNullOrEmpty(m_Key))
            {
                RefreshLanguage();
            }
        }

        private void OnEnable()
        {
            LocalizationService.Instance.OnLanguageChanged += Handle_OnLanguageChanged;

            m_Language = LocalizationService.Instance.CurrentLang;

            if (m_RefreshOnEnable)
            {
                Handle_OnLanguageChanged(m_Language);
            }
        }

        private void OnDisable()
        {
            if (LocalizationService.IsAlive)
            {
                LocalizationService.Instance.OnLanguageChanged -= Handle_OnLanguageChanged;
            }
        }

        private void Handle_OnLanguageChanged(eSupportedLanguage _lang)
        {
            m_Language = _lang;
            // Once SetText has stored a callback, a key lookup here would overwrite the caller's
            // text, so the callback takes over until SetText is called again without one.
            if (OnRefreshRequired == null)
            {
                RefreshLanguage();
                return;
            }
            OnRefreshRequired?.Invoke();
        }

        public void SetText(string _text, Action _refreshCallback = null)
        {
            m_Text.text = string.Empty;
            m_Text.font = LocalizationService.Instance.GetFontAsset(m_FontKey);
            m_Text.text = _text;

            // Passing no callback clears any earlier one and hands language changes back to
            // RefreshLanguage.
            OnRefreshRequired = _refreshCallback;
        }

        public void SetKey(string _key)
        {
            m_Key = _key;
            RefreshLanguage();
        }

        /// <summary>
        /// Shows the key in the language given by its enum index without changing the service's
        /// current language. The next language change or refresh switches back to the current
        /// language.
        /// </summary>
        public void SetKeyWithLanguage(string _key, int _langIdx)
        {
            m_Key = _key;
            m_Text.text = string.Empty;
            m_Text.font = LocalizationService.Instance.GetFontAsset(m_FontKey, (eSupportedLanguage)_langIdx);
            m_Text.text = LocalizationService.Instance.GetTextWithKey(m_Key, _langIdx);
        }

        private void RefreshLanguage()
        {
            m_Text.text = string.Empty;
            m_Text.font = LocalizationService.Instance.GetFontAsset(m_FontKey);
            m_Text.text = LocalizationService.Instance.GetTextWithKey(m_Key);
        }

        [Button]
        public void FetchTextComponent()
        {
            m_Text = GetComponent<TMP_Text>();
        }
    }
}
