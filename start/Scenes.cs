/*
 * Builds the Intro and Menu scenes in code. Each component goes on an inactive object and gets its
 * serialized fields from Data/<Type>.json or through Set; then all root objects are switched on
 * together, so no Awake runs before every object and its data exist. Boot must run first: it sets
 * the engine paths and the build scene list, registers BuildMenu for the Menu scene and builds the
 * intro at once. The JSON loaders all read DataFolder when called, so changing that field before
 * Boot moves every read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using FMODUnity;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The host's part of the scenes: creates the objects a scene would hold and hands them their
/// serialized values from the data folder (Data/&lt;Component&gt;.json, applied before Awake as
/// the engine does), and wires what the inspector would wire.
/// </summary>
public static class Scenes
{
    public const string INTRO = "Intro";
    public const float INTRO_CLIP_LENGTH = 6f;

    public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "Data");

    /// <summary>
    /// Points the engine at the save folder and the data, registers the scene hooks and creates
    /// the intro scene, as the player does with the first scene of the build.
    /// </summary>
    public static void Boot(string _persistentDataPath)
    {
        Application.SetPersistentDataPath(_persistentDataPath);
        Application.SetDataPath(DataFolder);
        // Intro is the first build scene; the Menu's objects exist in no scene file, so BuildMenu
        // makes them each time that scene loads.
        SceneManager.SetBuildScenes(INTRO, SceneConstants.SPECIAL_MENU);
        PlayerLoopHost.RegisterSceneHook(SceneConstants.SPECIAL_MENU, BuildMenu);
        // Built after the paths are set, so the Awake of each object, run when Activate switches
        // it on, already sees them.
        BuildIntro();
    }

    #region Intro
    public static void BuildIntro()
    {
        // Activate switches these on in list order, so the services come before the input, video
        // and Conductor objects.
        List<GameObject> roots = new List<GameObject>();

        Add<GalaxyManager>(roots, "GalaxyManager");
        Add<GameStateService>(roots, "GameStateService").startedFromIntroScene = true;
        Add<UpgradeCollection>(roots, "UpgradeCollection").upgrades = LoadUpgrades();
        ConfigService config = Add<ConfigService>(roots, "ConfigService");
        // Depends on the line above: the config's upgrade ids are looked up among the upgrades
        // just loaded.
        config.initializationConfig = LoadInitializationConfig(UpgradeCollection.Instance.upgrades);
        Add<WorldContainerService>(roots, "WorldContainerService");
        Add<JourneyProgressionService>(roots, "JourneyProgressionService");
        LocalizationService localization = Add<LocalizationService>(roots, "LocalizationService");
        Set(localization, "m_Dictionary", LoadAsset<LanguageDictionary>());
        // The font collection sits on the localization object rather than a root of its own, so it
        // is switched on with that object.
        Set(localization.gameObject.AddComponent<LocalizationFontCollection>(), "m_FontStyles", PlaceholderFonts());
        Add<MusicManagerNEW>(roots, "MusicManagerNEW");
        Add<UIAudioManager>(roots, "UIAudioManager");
        AddInput(roots);

        VideoPlayer video = Add<VideoPlayer>(roots, "IntroVideo");
        // No video file: a clip with only a name and a length.
        video.clip = new VideoClip { name = "Intro", length = INTRO_CLIP_LENGTH };
        Add<Conductor>(roots, "Conductor");

        Activate(roots);
    }

    /// <summary>
    /// The input object: the PlayerInput with the project's actions, its relay to the menus and
    /// InputDeviceManager with the events the inspector routes to it.
    /// </summary>
    private static void AddInput(List<GameObject> _roots)
    {
        PlayerInput playerInput = Add<PlayerInput>(_roots, "PlayerInput");
        playerInput.actions = new PlayerControls().asset;
        playerInput.defaultControlScheme = PlayerInputUpdater.KEYBOARD_MOUSE_SCHEME;
        PlayerInputUpdater updater = playerInput.gameObject.AddComponent<PlayerInputUpdater>();
        // Both components share the PlayerInput's object, so they activate with it.
        InputDeviceManager devices = playerInput.gameObject.AddComponent<InputDeviceManager>();

        GameObject alert = new GameObject("GamepadDisconnectionAlert");
        alert.transform.SetParent(playerInput.transform);
        // The alert starts hidden under the input object and reaches InputDeviceManager through
        // Set, as the inspector would give it.
        alert.SetActive(false);
        Set(devices, "gamepadDisconnectionAlert", alert);

        playerInput.onActionTriggered += _context =>
        {
            // Routes each action by name: for an action named "Submit", this calls
            // InputDeviceManager.OnSubmitAction. An action with no such public method is skipped
            // by the null-conditional Invoke.
            typeof(InputDeviceManager).GetMethod("On" + _context.action.name + "Action")?.Invoke(devices, new object[] { _context });
        };
        playerInput.onControlsChanged += devices.OnControlsChangedEvent;
        playerInput.onDeviceLost += devices.OnDeviceLostEvent;
        playerInput.onDeviceRegained += devices.OnDeviceRegainedEvent;
        updater.onSchemeChange.AddListener(devices.OnDeviceChange);
    }
    #endregion

    #region Menu
    public static void BuildMenu()
    {
        List<GameObject> roots = new List<GameObject>();

        // First root, so it is switched on before MainMenu.
        Add<EventSystem>(roots, "EventSystem");
        MainMenu menu = Add<MainMenu>(roots, "MainMenu");
        // Buttons are children of the menu object, not roots, and become active with it.
        menu.firstSelectedButton = AddButton(menu.transform, "PlayButton", "MENU_Play", menu.PlayGame);
        AddButton(menu.transform, "SettingsButton", "MENU_Settings", menu.OpenSettings);
        AddButton(menu.transform, "QuitButton", "MENU_Quit", menu.QuitGame);

        GameObject settingsObject = new GameObject("Settings");
        // Set inactive before its components are added, so the settings controller, its buttons
        // and sliders stay off until something switches this object on.
        settingsObject.SetActive(false);
        settingsObject.transform.SetParent(menu.transform);
        SettingsController settings = settingsObject.AddComponent<SettingsController>();
        settings.m_firstButton = AddButton(settingsObject.transform, "FullscreenOnButton", "STG_On", settings.EnableFullScreen);
        AddButton(settingsObject.transform, "FullscreenOffButton", "STG_Off", settings.DisableFullScreen);
        AddButton(settingsObject.transform, "PrevLanguageButton", null, settings.PrevLanguage);
        AddButton(settingsObject.transform, "NextLanguageButton", null, settings.NextLanguage);
        AddButton(settingsObject.transform, "CreditsButton", "STG_Credits", settings.Handle_OnCreditsButtonPressed);
        AddButton(settingsObject.transform, "LegalButton", "STG_Legal", settings.Handle_OnLegalButtonPressed);
        settings.m_CloseButton = AddButton(settingsObject.transform, "CloseButton", "STG_Back", settings.CloseSettings);
        AddVolumeSlider<MusicSliderSaved>(settingsObject.transform, "MusicSlider", _saved => _saved.musicSliderChanged);
        AddVolumeSlider<sfxSliderSaved>(settingsObject.transform, "SfxSlider", _saved => _saved.sfxSliderChanged);
        // Set needs the Button component, not the GameObject AddButton returns.
        Set(settings, "m_resetBtn", AddButton(settingsObject.transform, "ResetButton", "STG_ResetData", settings.Handle_OnResetDataPressed).GetComponent<Button>());
        // AddText returns the LocalizationComponent, which is what these fields receive.
        Set(settings, "fullscreenStatus", AddText(settingsObject.transform, "FullscreenStatus", "STG_On"));
        Set(settings, "languageComp", AddText(settingsObject.transform, "Language", "STG_LanguageOptions"));
        GameObject popUpObject = new GameObject("ConfirmPopUp");
        popUpObject.transform.SetParent(settingsObject.transform);
        popUpObject.SetActive(false);
        SettingsConfirmPopUp popUp = popUpObject.AddComponent<SettingsConfirmPopUp>();
        AddButton(popUpObject.transform, "ConfirmButton", "STG_Yes", popUp.OnConfirmClick);
        popUp.m_firstButton = AddButton(popUpObject.transform, "DeclineButton", "STG_No", popUp.ClosePopUp);
        popUp.ButtonSFX = ButtonChoiceForSFXOption._SettingsMenuResetUserDataClick;
        Set(settings, "confirmationTexts", new[] { AddText(popUpObject.transform, "ConfirmText", "STG_ResetConfirm") });
        Set(settings, "m_confirmationPopUp", popUp);
        // The menu gets its settings last, once the settings object is complete.
        Set(menu, "settings", settings);

        Activate(roots);
    }

    /// <summary>
    /// A volume slider at full volume with its saving component, which hears every change.
    /// </summary>
    private static void AddVolumeSlider<T>(Transform _parent, string _name, Func<T, UnityEngine.Events.UnityAction> _onChanged) where T : MonoBehaviour
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent);
        Slider slider = go.AddComponent<Slider>();
        // Set before the listener below exists, so this first value triggers no save.
        slider.value = 1f;
        T saved = go.AddComponent<T>();
        Set(saved, "slider", slider);
        // On each change the action is read from the saving component. For example, _saved =>
        // _saved.musicSliderChanged gives MusicSliderSaved's method, which is called without the
        // new value.
        slider.onValueChanged.AddListener(_ => _onChanged(saved)());
    }

    private static GameObject AddButton(Transform _parent, string _name, string _key, UnityEngine.Events.UnityAction _onClick)
    {
        // A button is a localized text with a Button on the same object; a null key, as for the
        // language arrows, is passed on unchanged.
        LocalizationComponent label = AddText(_parent, _name, _key);
        label.gameObject.AddComponent<Button>().onClick.AddListener(_onClick);
        return label.gameObject;
    }

    private static LocalizationComponent AddText(Transform _parent, string _name, string _key)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent);
        LocalizationComponent text = go.AddComponent<LocalizationComponent>();
        text.m_Text = go.AddComponent<TextMeshProUGUI>();
        text.m_Key = _key;
        text.m_FontKey = LocalizationGlobals.FONT_NORMAL;
        return text;
    }
    #endregion

    #region Data
    /// <summary>
    /// Adds the component on a new, still inactive object and applies Data/&lt;Type&gt;.json to
    /// it when that file exists.
    /// </summary>
    private static T Add<T>(List<GameObject> _roots, string _name) where T : Component
    {
        GameObject go = new GameObject(_name);
        // Deactivated before AddComponent, so the component's Awake waits for Activate, and the
        // JSON values below are in place when it runs.
        go.SetActive(false);
        _roots.Add(go);
        T component = go.AddComponent<T>();
        // Named after the type's simple name: Add<ConfigService> reads Data/ConfigService.json.
        // Without that file the component keeps its defaults, and fields missing from the JSON
        // keep theirs too.
        string path = Path.Combine(DataFolder, typeof(T).Name + ".json");
        if (File.Exists(path))
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(path), component);
        }
        return component;
    }

    private static void Activate(List<GameObject> _roots)
    {
        foreach (GameObject go in _roots)
        {
            go.SetActive(true);
        }
    }

    /// <summary>
    /// What the inspector sets on a private serialized field.
    /// </summary>
    public static void Set(object _target, string _field, object _value)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        System.Reflection.FieldInfo field = null;
        // Walks up from the runtime type, because GetField on a subclass does not return a base
        // class's private fields. A name that no class in the chain declares ends with type null
        // and a NullReferenceException.
        for (Type type = _target.GetType(); field == null; type = type.BaseType)
        {
            field = type.GetField(_field, flags);
        }
        field.SetValue(_target, _value);
    }

    public static T LoadAsset<T>() where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        // Unlike Add, the file must exist: a missing Data/<Type>.json makes File.ReadAllText
        // throw.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(DataFolder, typeof(T).Name + ".json")), asset);
        return asset;
    }

    /// <summary>
    /// The upgrade assets: one Upgrade per entry of Data/upgrades.json.
    /// </summary>
    public static List<Upgrade> LoadUpgrades()
    {
        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataFolder, "upgrades.json")));
        List<Upgrade> upgrades = new List<Upgrade>();
        // Each entry of the "upgrades" array fills a fresh Upgrade, and the asset is named after
        // its uniqueID.
        foreach (JsonElement entry in doc.RootElement.GetProperty("upgrades").EnumerateArray())
        {
            Upgrade upgrade = ScriptableObject.CreateInstance<Upgrade>();
            JsonUtility.FromJsonOverwrite(entry.GetRawText(), upgrade);
            upgrade.name = upgrade.uniqueID;
            upgrades.Add(upgrade);
        }
        return upgrades;
    }

    /// <summary>
    /// The initialization config, its upgrade references resolved by unique id.
    /// </summary>
    public static InitializationConfig LoadInitializationConfig(List<Upgrade> _upgrades)
    {
        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataFolder, "initialization.json")));
        // Maps the ids in the named array, in order, to the first upgrade with that uniqueID. A
        // repeated id gives the same Upgrade twice, and an id that matches no upgrade makes First
        // throw InvalidOperationException. ToArray runs inside the return expression, so both
        // lookups finish before doc is disposed.
        Upgrade[] Resolve(string _list) => doc.RootElement.GetProperty(_list).EnumerateArray()
            .Select(id => _upgrades.First(u => u.uniqueID == id.GetString())).ToArray();
        return new InitializationConfig { initUpgrades = Resolve("initUpgrades"), tutoUpgrades = Resolve("tutoUpgrades") };
    }

    /// <summary>
    /// No font art here: one blank placeholder font per key and language.
    /// </summary>
    private static LocalizationFontCollection.FontStyle[] PlaceholderFonts()
    {
        // Each of these three keys gets one font for every language below MAX, so 3 × MAX fonts
        // are made in all.
        string[] keys = { LocalizationGlobals.FONT_NORMAL, LocalizationGlobals.FONT_BOLD, LocalizationGlobals.FONT_THOUGHT };
        return keys.Select(key => new LocalizationFontCollection.FontStyle
        {
            m_FontKey = key,
            m_Fonts = Enumerable.Range(0, (int)eSupportedLanguage.MAX).Select(lang =>
            {
                TMP_FontAsset font = ScriptableObject.CreateInstance<TMP_FontAsset>();
                // Named key, underscore, then the language's enum name.
                font.name = key + "_" + (eSupportedLanguage)lang;
                return font;
            }).ToArray()
        }).ToArray();
    }
    #endregion
}
