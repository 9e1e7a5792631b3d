/*
 * Checks the localization service: switching the language of texts and fonts, dictionary coverage
 * of every key the game data names, error markers, and the choice of language at startup.
 * MakeService builds a service on an inactive object, so the dictionary and default are set before
 * activation runs its startup choice. Text reads the TMP text that a LocalizationComponent drives
 * on a named object. The last test drives Debug_TextTester through simulated key presses, holding
 * each key for one frame.
 */
using System.Collections.Generic;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J5_LocalizationTests : GameTest
{
    private static LocalizationService MakeService(LanguageDictionary _dictionary, eSupportedLanguage _default)
    {
        GameObject go = new GameObject("LocalizationService");
        // Inactive until both fields are set, so the language chosen at activation uses the given
        // dictionary and default.
        go.SetActive(false);
        LocalizationService service = go.AddComponent<LocalizationService>();
        Scenes.Set(service, "m_Dictionary", _dictionary);
        Scenes.Set(service, "m_Default", _default);
        go.SetActive(true);
        return service;
    }

    private static TMP_Text Text(string _name)
    {
        return GameObject.Find(_name).GetComponent<LocalizationComponent>().m_Text;
    }

    [Fact]
    public void SetLanguageSwitchesEveryTextAndFontAndIsSaved()
    {
        Application.SetSystemLanguage(SystemLanguage.English);
        BootToMenu();
        Assert.Equal("Play", Text("PlayButton").text);
        Assert.Equal("normal_ENG", Text("PlayButton").font.name);

        LocalizationService.Instance.SetLanguage(eSupportedLanguage.JAP);
        // Settings are opened after the switch so the language label exists for checking. The
        // menu's own texts and fonts are expected to have followed the switch already.
        GameObject.Find("SettingsButton").GetComponent<Button>().onClick.Invoke();
        PlayerLoopHost.RunFrame();

        Assert.Equal("プレイ", Text("PlayButton").text);
        Assert.Equal("normal_JAP", Text("PlayButton").font.name);
        Assert.Equal("設定", Text("SettingsButton").text);
        Assert.Equal("日本語", Text("Language").text);
        Assert.Equal((int)eSupportedLanguage.JAP, PlayerPrefs.GetInt("Lang"));

        // SetKeyWithLanguage overrides this one component with ENG text and font while the service
        // itself stays on JAP.
        GameObject.Find("PlayButton").GetComponent<LocalizationComponent>().SetKeyWithLanguage("MENU_Play", (int)eSupportedLanguage.ENG);
        Assert.Equal("Play", Text("PlayButton").text);
        Assert.Equal("normal_ENG", Text("PlayButton").font.name);
    }

    [Fact]
    public void DictionaryHoldsEveryKeyTheDataNamesInEveryLanguage()
    {
        Boot();
        LocalizationService service = LocalizationService.Instance;
        // Keys gathered: one hub key, the name, short and long description keys of every upgrade,
        // and every stat's key. Each must resolve in every language index below MAX without the
        // "IK" marker.
        List<string> keys = new List<string> { "HUB_RunsToUnlock_01" };
        UpgradeCollection.Instance.upgrades.ForEach(_upgrade => keys.AddRange(new[] { _upgrade.NameKey, _upgrade.ShorDescKey, _upgrade.LongDescKey }));
        foreach (StatConfig stat in ConfigService.Instance.statsConfig)
        {
            keys.Add(stat.localizationKey);
        }

        foreach (string key in keys)
        {
            for (int lang = 0; lang < (int)eSupportedLanguage.MAX; lang++)
            {
                Assert.DoesNotContain("IK", service.GetTextWithKey(key, lang));
            }
        }
    }

    [Fact]
    public void BadKeysAndAMissingDictionaryGiveErrorMarkers()
    {
        Boot();
        LocalizationService service = LocalizationService.Instance;

        // An empty key, an unknown key, a language index equal to MAX and a service with no
        // dictionary each give their own marker. TrimEnd drops trailing whitespace from the
        // empty-key result.
        Assert.Equal("EK", service.GetTextWithKey("").TrimEnd());
        Assert.Equal("IK NO_SUCH_KEY", service.GetTextWithKey("NO_SUCH_KEY"));
        Assert.Equal("IK MENU_Play", service.GetTextWithKey("MENU_Play", (int)eSupportedLanguage.MAX));
        Assert.Equal("ND", MakeService(null, eSupportedLanguage.ENG).GetTextWithKey("MENU_Play"));
    }

    [Fact]
    public void LanguageAtAwakeIsTheSavedOneElseTheSystemOneElseTheDefault()
    {
        Application.SetPersistentDataPath(m_saveFolder);
        SystemLanguage system = Application.systemLanguage;

        // A saved Lang of RUS wins over the Italian system language. A saved value of MAX is out
        // of range, so the system language ITA is used. With the system set to Dutch, the default
        // GER is taken.
        PlayerPrefs.SetInt("Lang", (int)eSupportedLanguage.RUS);
        Application.SetSystemLanguage(SystemLanguage.Italian);
        Assert.Equal(eSupportedLanguage.RUS, MakeService(null, eSupportedLanguage.GER).CurrentLang);

        PlayerPrefs.SetInt("Lang", (int)eSupportedLanguage.MAX);
        Assert.Equal(eSupportedLanguage.ITA, MakeService(null, eSupportedLanguage.GER).CurrentLang);

        Application.SetSystemLanguage(SystemLanguage.Dutch);
        Assert.Equal(eSupportedLanguage.GER, MakeService(null, eSupportedLanguage.GER).CurrentLang);
        // The real system language is put back so later tests see the original value.
        Application.SetSystemLanguage(system);
    }

    [Fact]
    public void TextTesterStepsKeysLanguagesAndFontsWithTheArrowKeys()
    {
        Application.SetSystemLanguage(SystemLanguage.English);
        Boot();
        // A frame runs so the booted service has finished startup before the tester is created.
        PlayerLoopHost.RunFrame();
        GameObject go = new GameObject("TextTester");
        go.SetActive(false);
        Debug_TextTester tester = go.AddComponent<Debug_TextTester>();
        tester.m_Sample = go.AddComponent<TextMeshProUGUI>();
        tester.m_Language = new GameObject("Language").AddComponent<TextMeshProUGUI>();
        tester.m_Key = new GameObject("Key").AddComponent<TextMeshProUGUI>();
        tester.m_FontKey = new GameObject("FontKey").AddComponent<TextMeshProUGUI>();
        go.SetActive(true);
        PlayerLoopHost.RunFrame();
        LanguageDictionary dictionary = LocalizationService.Instance.DictionaryAsset;

        // Holds the key down for exactly one frame, then releases it so the next press is a new
        // key-down.
        void Press(KeyCode _key)
        {
            Input.SetKey(_key, true);
            PlayerLoopHost.RunFrame();
            Input.SetKey(_key, false);
        }

        // LeftArrow lands on the last dictionary entry's first text, so stepping back wraps. Two
        // RightArrows then wrap forward to the entry shown as "On".
        Press(KeyCode.LeftArrow);
        Assert.Equal(dictionary.m_Dictionary[^1].m_Texts[0], tester.m_Sample.text);
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        Assert.Equal("On", tester.m_Sample.text);

        // DownArrow moves the service to CHS and updates the sample text and font. UpArrow moves
        // to ENG, and the label shows the index, the total and the language code.
        Press(KeyCode.DownArrow);
        Assert.Equal(eSupportedLanguage.CHS, LocalizationService.Instance.CurrentLang);
        Assert.Equal("开", tester.m_Sample.text);
        Assert.Equal("normal_CHS", tester.m_Sample.font.name);
        Press(KeyCode.UpArrow);
        Assert.Equal("[0 / 9] ENG", tester.m_Language.text);

        // F switches the sample's font key from normal to bold and shows that key in its label.
        Press(KeyCode.F);
        Assert.Equal("bold_ENG", tester.m_Sample.font.name);
        Assert.Equal("FONT:[bold]", tester.m_FontKey.text);
    }
}
