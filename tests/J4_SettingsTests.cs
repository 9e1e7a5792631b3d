/*
 * Exercises the settings panel opened from the main menu: data reset with confirm and decline,
 * language arrows, the fullscreen toggle, the credits and legal buttons, and the volume sliders
 * kept across runs. Helpers press buttons by object name and run a frame, open the panel through
 * SettingsButton, and read TMP text by object name. Scene loads are collected in m_loads through
 * PlayerLoopHost.SceneLoaded, so tests can count menu reloads. Members that are set by name, such
 * as the popup texts and the toggle's events, go through Scenes.Set.
 */
using System.Collections.Generic;
using System.IO;
using FMODUnity;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class J4_SettingsTests : GameTest
{
    /// <summary>
    /// Filled by the constructor's subscription, in load order; the asserts expect the boot's own
    /// menu load as the first entry.
    /// </summary>
    private readonly List<string> m_loads = new List<string>();

    public J4_SettingsTests()
    {
        PlayerLoopHost.SceneLoaded += m_loads.Add;
    }

    private static void Press(string _button)
    {
        GameObject.Find(_button).GetComponent<Button>().onClick.Invoke();
        PlayerLoopHost.RunFrame();
    }

    private static SettingsController OpenSettings()
    {
        Press("SettingsButton");
        // Called after the press's frame. FindObjectOfType without the include-inactive flag finds
        // the controller only if the panel is now active.
        return Object.FindObjectOfType<SettingsController>();
    }

    private static string Text(string _name)
    {
        return GameObject.Find(_name).GetComponent<TMP_Text>().text;
    }

    [Fact]
    public void ResetDataConfirmedEndsWithAFreshStateAndTheMenu()
    {
        BootToMenu();
        GameStateService service = GameStateService.Instance;
        // State changed before the reset: 5 runs played, two GigaDuck stacks, a written save,
        // journey loop 2 and a running timer advanced three frames. Each must be back to its fresh
        // value after confirming.
        service.SetStatWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED, 5);
        service.IncreaseStacks(Player.upgradeIdx_07_GigaDuck, 2);
        service.SaveGameState();
        string saveFile = GameSave.SaveServiceGlobals.GetSaveFilePath(true);
        Scenes.Set(JourneyProgressionService.Instance, "loop", 2);
        TimerSystem.Instance.StartTimer();
        PlayerLoopHost.RunFrames(3);

        OpenSettings();
        Press("ResetButton");
        Press("ConfirmButton");

        // Confirming is expected to reload the menu once, giving two menu loads in total counting
        // the boot.
        Assert.Equal(new[] { SceneConstants.SPECIAL_MENU, SceneConstants.SPECIAL_MENU }, m_loads);
        Assert.False(File.Exists(saveFile));
        Assert.Equal(0, service.GetStatValueWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED));
        Assert.Equal(0, service.GetUpgradeStack(Player.upgradeIdx_07_GigaDuck));
        Assert.False(service.IsUpgradeUnlocked(Player.upgradeIdx_07_GigaDuck));
        Assert.True(service.IsUpgradeUnlocked(Player.upgradeIdx_01_DuckMotion));
        Assert.Equal(0, JourneyProgressionService.Instance.Loop);
        // The timer must accept a new loop after the reset without throwing.
        TimerSystem.Instance.StartingNewLoop();
        Assert.Empty(GalaxyManager.Instance.UnlockedAchievements);
    }

    [Fact]
    public void DecliningTheResetKeepsTheSaveAndGivesCancelBackToTheSettings()
    {
        BootToMenu();
        GameStateService.Instance.SaveGameState();
        SettingsController settings = OpenSettings();
        Press("ResetButton");
        InputAction cancel = Object.FindObjectOfType<PlayerInput>().actions.FindAction(PlayerInputUpdater.CANCEL_ACTION);

        // The first Cancel closes only the confirmation popup. The second closes the settings
        // panel, with no scene load and the save file left in place.
        cancel.Trigger(InputActionPhase.Performed);
        Assert.False(Object.FindObjectOfType<SettingsConfirmPopUp>(true).gameObject.activeSelf);
        Assert.True(settings.gameObject.activeSelf);
        cancel.Trigger(InputActionPhase.Performed);

        Assert.False(settings.gameObject.activeSelf);
        Assert.True(File.Exists(GameSave.SaveServiceGlobals.GetSaveFilePath(true)));
        Assert.Equal(new[] { SceneConstants.SPECIAL_MENU }, m_loads);
    }

    [Fact]
    public void WithoutAnInputUpdaterTheMenuSettingsAndResetPopupStillOpenAndClose()
    {
        BootToMenu();
        // The input updater is destroyed and the menu re-enabled after a frame, so its enable path
        // runs with no updater. Buttons must still open and close the panel and the popup, and the
        // loop host must record no exceptions.
        Object.Destroy(Object.FindObjectOfType<PlayerInputUpdater>());
        GameObject menu = Object.FindObjectOfType<MainMenu>().gameObject;
        PlayerLoopHost.RunFrame();
        menu.SetActive(false);
        menu.SetActive(true);

        SettingsController settings = OpenSettings();
        Press("ResetButton");
        Assert.True(Object.FindObjectOfType<SettingsConfirmPopUp>().gameObject.activeSelf);
        Press("DeclineButton");
        Press("CloseButton");

        Assert.False(settings.gameObject.activeSelf);
        Assert.Empty(PlayerLoopHost.Exceptions);
    }

    [Fact]
    public void LanguageArrowsWrapOverEveryLanguageAndAreKept()
    {
        BootToMenu();
        LocalizationService.Instance.SetLanguage(eSupportedLanguage.CHS);
        SettingsController settings = OpenSettings();
        // A text of the closed popup: it hears no language change, the settings re-key it.
        GameObject popUpText = new GameObject("PopUpText");
        popUpText.transform.SetParent(Object.FindObjectOfType<SettingsConfirmPopUp>(true).transform);
        LocalizationComponent confirmText = popUpText.AddComponent<LocalizationComponent>();
        confirmText.m_Text = popUpText.AddComponent<TextMeshProUGUI>();
        confirmText.m_Key = "STG_LanguageOptions";
        // The settings' confirmationTexts list holds only this text, so its content after each
        // arrow press shows what the settings set on it.
        Scenes.Set(settings, "confirmationTexts", new[] { confirmText });

        // Starting from CHS, Next wraps round to ENG, stored in PlayerPrefs as 0. Prev then goes
        // from ENG back to CHS, so the arrows wrap at both ends of the language list.
        Press("NextLanguageButton");
        Assert.Equal(eSupportedLanguage.ENG, LocalizationService.Instance.CurrentLang);
        Assert.Equal(0, PlayerPrefs.GetInt("Lang"));
        Assert.Equal("English", Text("Language"));
        Assert.Equal("English", confirmText.m_Text.text);

        Press("PrevLanguageButton");
        Assert.Equal(eSupportedLanguage.CHS, LocalizationService.Instance.CurrentLang);
        Assert.Equal("简体中文", confirmText.m_Text.text);
    }

    [Fact]
    public void TheToggleGoesWindowedWithinThreeQuartersAndBackToTheLargest()
    {
        // Four resolutions are offered. Windowed mode is expected to pick 1366x768, the largest
        // that fits within three quarters of 1920x1080 (1440x810), since 1600x900 is too big.
        // Fullscreen returns to 1920x1080.
        Screen.SetResolutions(new Resolution { width = 1280, height = 720 }, new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 });
        BootToMenu();
        SettingsController settings = OpenSettings();
        ToggleSwitch toggle = AddToggle(settings);
        Assert.True(toggle.m_currentState);

        toggle.OnClick();
        Assert.False(Screen.fullScreen);
        Assert.Equal((1366, 768), (Screen.width, Screen.height));
        Assert.Equal("Off", Text("FullscreenStatus"));

        toggle.OnClick();
        Assert.True(Screen.fullScreen);
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        Assert.Equal("On", Text("FullscreenStatus"));

        // With only 1920x1080 offered, no listed size fits within three quarters, so windowed mode
        // uses exactly 1440x810. A toggle built afterwards starts in its off state.
        Screen.SetResolutions(new Resolution { width = 1920, height = 1080 });
        Press("FullscreenOffButton");
        Assert.Equal((1440, 810), (Screen.width, Screen.height));
        Assert.False(AddToggle(settings).m_currentState);
        Screen.SetResolutions(new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 });
    }

    [Fact]
    public void CreditsOpenFromTheSettingsAndLegalPlaysItsSound()
    {
        BootToMenu();
        OpenSettings();
        // Recording is reset after the panel opens, so each of the two presses adds one click
        // sound.
        RuntimeManager.ResetRecording();

        Press("LegalButton");
        Press("CreditsButton");

        Assert.Equal(new[] { "event:/Menu/ClickButton", "event:/Menu/ClickButton" }, RuntimeManager.StartedEvents);
        Assert.Equal(SceneConstants.SPECIAL_CREDITS, SceneManager.GetActiveScene().name);
        // Credits opened through the settings leave creditsOpenedFromUI set on the journey
        // service.
        Assert.True(JourneyProgressionService.Instance.creditsOpenedFromUI);
    }

    [Fact]
    public void TheVolumeSlidersAreKeptForTheNextStart()
    {
        BootToMenu();
        OpenSettings();
        GameObject.Find("MusicSlider").GetComponent<Slider>().value = 0.25f;
        GameObject.Find("SfxSlider").GetComponent<Slider>().value = 0.75f;
        // Shutdown followed by NewProgram starts a second program run within the test, so the
        // slider values can only return through storage kept between runs.
        PlayerLoopHost.Shutdown();

        NewProgram();
        BootToMenu();
        OpenSettings();

        Assert.Equal(0.25f, GameObject.Find("MusicSlider").GetComponent<Slider>().value);
        Assert.Equal(0.75f, GameObject.Find("SfxSlider").GetComponent<Slider>().value);
    }

    /// <summary>
    /// The fullscreen switch of the settings: its on/off events wired to the controller.
    /// </summary>
    private static ToggleSwitch AddToggle(SettingsController _settings)
    {
        GameObject go = new GameObject("FullscreenToggle");
        // The object stays inactive while the fields are set, so the toggle's startup code, run by
        // SetActive(true), sees the handle, the points and both events already assigned.
        go.SetActive(false);
        ToggleSwitch toggle = go.AddComponent<ToggleSwitch>();
        toggle.m_handle = new GameObject("Handle").AddComponent<Image>();
        Scenes.Set(toggle, "pointA", new GameObject("A").AddComponent<RectTransform>());
        Scenes.Set(toggle, "pointB", new GameObject("B").AddComponent<RectTransform>());
        UnityEvent on = new UnityEvent();
        on.AddListener(_settings.EnableFullScreen);
        UnityEvent off = new UnityEvent();
        off.AddListener(_settings.DisableFullScreen);
        // The on and off events are set by field name, each firing one controller method.
        Scenes.Set(toggle, "OnToggleOn", on);
        Scenes.Set(toggle, "OnToggleOff", off);
        go.SetActive(true);
        return toggle;
    }
}
