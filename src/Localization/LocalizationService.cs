/*
 * Persistent singleton that holds the current language, resolves localized strings by key, and
 * forwards font lookups to the scene's LocalizationFontCollection. Awake restores the language
 * from PlayerPrefs or derives it from the system language, then copies the serialized
 * LanguageDictionary into a map from each key to its texts, indexed by language. SetLanguage saves
 * the choice and raises OnLanguageChanged, which components use to redraw. Missing data comes back
 * as short marker strings rather than exceptions.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Localization
{
    public class LocalizationService : SingletonAsComponent<LocalizationService>
    {
        public static new LocalizationService Instance { get { return _Instance; } }

        private readonly string KEY_LANGUAGE = "Lang";

        /// <summary>
        /// These markers are returned in place of text: IK for an unknown key or a missing language
        /// entry, ND when no dictionary was loaded, and EK for an empty key.
        /// </summary>
        private readonly string KEY_ERROR = "IK";
        private readonly string DIC_ERROR = "ND";
        private readonly string EMPTY_ERROR = "EK";

        private eSupportedLanguage m_Current;

        public eSupportedLanguage CurrentLang => m_Current;

        [SerializeField]
        private eSupportedLanguage m_Default;

        [SerializeField]
        private LanguageDictionary m_Dictionary;

        private LocalizationFontCollection m_Collection;
        /// <summary>
        /// Found on first use and then cached. If the scene has no collection, the search runs
        /// again on every access.
        /// </summary>
        private LocalizationFontCollection Collection
        {
            get
            {
                if (m_Collection == null)
                {
                    m_Collection = FindObjectOfType<LocalizationFontCollection>();
                }
                return m_Collection;
            }
        }

        public LanguageDictionary DictionaryAsset => m_Dictionary;

        private Dictionary<string, List<string>> m_RuntimeDictionary;

        public Action<eSupportedLanguage> OnLanguageChanged;

        private void Awake()
        {
            int savedLangIdx = PlayerPrefs.GetInt(KEY_LANGUAGE, -1);
            // A missing preference (the -1 default) or a stored index outside 0 to MAX-1 falls
            // back to the system language.
            if (savedLangIdx < 0 || savedLangIdx >= (int)eSupportedLanguage.MAX)
            {
                m_Current = GetDefaultLanguage();
            }
            else
            {
                m_Current = (eSupportedLanguage)savedLangIdx;
            }

            if (m_Dictionary != null)
            {
                m_RuntimeDictionary = new Dictionary<string, List<string>>();
                // Dictionary.Add throws on a duplicate key, so the keys in the asset must be
                // unique.
                for (int i = 0; i < m_Dictionary.m_Dictionary.Count; i++)
                {
                    m_RuntimeDictionary.Add(m_Dictionary.m_Dictionary[i].m_Key, m_Dictionary.m_Dictionary[i].m_Texts);
                }
            }

            

            // Kept across scene loads so that the language and the dictionary stay available.
            DontDestroyOnLoad(gameObject);
        }

        public void LoadLanguage()
        {
            // Re-broadcasts the current language without changing it, so listeners can redraw.
            OnLanguageChanged?.Invoke(m_Current);
        }

        public void SetLanguage(eSupportedLanguage _lang)
        {
            m_Current = _lang;
            // Stored as the enum's integer, the same form that Awake reads back and range-checks.
            PlayerPrefs.SetInt(KEY_LANGUAGE, (int)m_Current);

            LoadLanguage();
        }

        public eSupportedLanguage GetDefaultLanguage()
        {
            // Portuguese maps to BRZ, and any system language not listed falls through to the
            // serialized m_Default.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    return eSupportedLanguage.ENG;

                case SystemLanguage.Spanish:
                    return eSupportedLanguage.SPA;

                case SystemLanguage.French:
                    return eSupportedLanguage.FRE;

                case SystemLanguage.German:
                    return eSupportedLanguage.GER;

                case SystemLanguage.Russian:
                    return eSupportedLanguage.RUS;

                case SystemLanguage.Portuguese:
                    return eSupportedLanguage.BRZ;

                case SystemLanguage.Korean:
                    return eSupportedLanguage.KOR;

                case SystemLanguage.Japanese:
                    return eSupportedLanguage.JAP;

                case SystemLanguage.Italian:
                    return eSupportedLanguage.ITA;

                case SystemLanguage.ChineseSimplified:
                    return eSupportedLanguage.CHS;
            }

            return m_Default;
        }

        public TMPro.TMP_FontAsset GetFontAsset(string _fontKey)
        {
            return Collection.GetFontAsset(_fontKey, m_Current);
        }

        public TMPro.TMP_FontAsset GetFontAsset(string _fontKey, eSupportedLanguage _lang)
        {
            return Collection.GetFontAsset(_fontKey, _lang);
        }

        public string GetTextWithKey(string _key)
        {
            if (m_RuntimeDictionary == null)
                return DIC_ERROR;

            // The current language's enum value serves as the index into each key's text list.
            int idx = (int)m_Current;

            return GetTextWithKey(_key, idx);
        }

        public string GetTextWithKey(string _key, int _languageIndex)
        {
            if (m_RuntimeDictionary == null)
                return DIC_ERROR;

            // A null or empty key yields the EK marker followed by a space.
            if (string.IsNullOrEmpty(_key))
                return EMPTY_ERROR + " " + _key;

            // A key that exists but has too few texts also falls through to IK. For example, with
            // 3 texts, index 3 or higher misses.
            if (m_RuntimeDictionary.ContainsKey(_key) && (m_RuntimeDictionary[_key].Count > _languageIndex))
            {
                return m_RuntimeDictionary[_key][_languageIndex];
            }

            return KEY_ERROR + " " + _key;
        }
    }
}
