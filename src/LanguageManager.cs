/*
 * Defines a ScriptableObject asset that holds language entries, each pairing a key string with a
 * list of texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;



[CreateAssetMenu(fileName = "Language Dictionary")]
public class LanguageDictionary : ScriptableObject
{
    public List<LanguageEntry> m_Dictionary;

    /// <summary>
    /// Replaces the list, dropping all entries.
    /// </summary>
    public void ResetDictionary() {
        m_Dictionary = new List<LanguageEntry>();
    }

}

[System.Serializable]
public class LanguageEntry
{
    public string m_Key;
    public List<string> m_Texts;
}
