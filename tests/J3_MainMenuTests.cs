/*
 * Drives the main menu's buttons and the level and world selectors, and checks where each one
 * leads. Press invokes a button's onClick by object name and then runs one frame, so scene loads
 * and per-frame updates settle before the asserts. Audio is checked through RuntimeManager's
 * recorded global parameters and started events, reset just before the press being measured. The
 * level and world selectors are built from bare GameObjects, with progress given by the "levelAt"
 * PlayerPrefs value.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class J3_MainMenuTests : GameTest
{
    private readonly List<string> m_loads = new List<string>();

    public J3_MainMenuTests()
    {
        PlayerLoopHost.SceneLoaded += m_loads.Add;
    }

    private static void Press(string _button)
    {
        // GameObject.Find only returns active objects, so the named button must be active in the
        // current scene when pressed.
        GameObject.Find(_button).GetComponent<Button>().onClick.Invoke();
        PlayerLoopHost.RunFrame();
    }

    [Fact]
    public void PlayFromTheStartMenuOpensTheSlidesTheFirstTime()
    {
        BootToMenu();
        // Recording is reset after boot, so only the events started by the press itself are
        // compared.
        RuntimeManager.ResetRecording();

        Press("PlayButton");

        Assert.Equal(SceneConstants.SLIDES_OPENING, SceneManager.GetActiveScene().name);
        Assert.Equal(9f, RuntimeManager.GlobalParameters["MusicType"]);
        Assert.Equal(new[] { "event:/Menu/ClickButton" }, RuntimeManager.StartedEvents);
    }

    [Fact]
    public void PlayAfterTheFirstTimeOpensTheHub()
    {
        BootToMenu();
        // With the first-time stat at 0, Play is expected to open the hub rather than the opening
        // slides, and to set a different MusicType value.
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_DEMOFIRSTTIME, 0);

        Press("PlayButton");

        Assert.Equal(SceneConstants.SPECIAL_HUB, SceneManager.GetActiveScene().name);
        Assert.Equal(6f, RuntimeManager.GlobalParameters["MusicType"]);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        BootToMenu();
        RuntimeManager.ResetRecording();

        Press("QuitButton");

        Assert.True(PlayerLoopHost.QuitRequested);
        Assert.Equal(new[] { "event:/Menu/ClickButtonGoBack" }, RuntimeManager.StartedEvents);
    }

    [Fact]
    public void SettingsOpenAndGiveTheGamepadFocusBackOnClose()
    {
        BootToMenu();
        PlayerInput input = Object.FindObjectOfType<PlayerInput>();
        GameObject settings = Object.FindObjectOfType<SettingsController>(true).gameObject;
        // Nothing is selected before the gamepad scheme is used. After the switch, opening
        // settings selects the fullscreen-on button, and closing gives focus back to PlayButton.
        Assert.Null(EventSystem.current.currentSelectedGameObject);

        input.SwitchCurrentControlScheme(PlayerInputUpdater.GAMEPAD_SCHEME);
        Press("SettingsButton");
        Assert.True(settings.activeSelf);
        Assert.Equal("FullscreenOnButton", EventSystem.current.currentSelectedGameObject.name);

        Press("CloseButton");
        Assert.False(settings.activeSelf);
        Assert.Equal("PlayButton", EventSystem.current.currentSelectedGameObject.name);
    }

    [Fact]
    public void LevelButtonsOpenUpToLevelAtAndLoadTheirLevel()
    {
        Boot();
        // With levelAt at 2, buttons up to index 1 are interactable and the third is not. Only the
        // second button is wired, to Level2, which must load "Level_1_02".
        PlayerPrefs.SetInt("levelAt", 2);
        GameObject go = new GameObject("LevelSelect");
        LevelSelector selector = go.AddComponent<LevelSelector>();
        selector.lvlButtons = new[] { new GameObject("L1").AddComponent<Button>(), new GameObject("L2").AddComponent<Button>(), new GameObject("L3").AddComponent<Button>() };
        selector.lvlButtons[1].onClick.AddListener(selector.Level2);
        // A frame runs so the selector's startup code has run with the assigned buttons before
        // interactable is read.
        PlayerLoopHost.RunFrame();

        Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(selector.lvlButtons, _b => _b.interactable));
        selector.lvlButtons[1].onClick.Invoke();
        PlayerLoopHost.RunFrame();
        Assert.Equal("Level_1_02", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheNextWorldOpensOnceTheFirstWorldsTenLevelsAreDone()
    {
        Boot();
        // levelAt 10 keeps world 1 closed. At 11 it opens, and the selector is expected to store 1
        // as worldAtIndex in PlayerPrefs.
        PlayerPrefs.SetInt("levelAt", 10);
        Assert.Equal(new[] { true, false }, WorldButtonsInteractable());

        PlayerPrefs.SetInt("levelAt", 11);
        Assert.Equal(new[] { true, true }, WorldButtonsInteractable());
        Assert.Equal(1, PlayerPrefs.GetInt("worldAtIndex"));
    }

    private static bool[] WorldButtonsInteractable()
    {
        // Each call builds two new world objects, with WorldButton indices 0 and 1 and a child
        // Button each, then runs a frame. The flags it returns therefore reflect the levelAt value
        // set just before the call.
        Button[] buttons = new Button[2];
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject world = new GameObject("World" + i);
            world.AddComponent<WorldButton>().worldAtIndex = i;
            buttons[i] = new GameObject("Button").AddComponent<Button>();
            buttons[i].transform.SetParent(world.transform);
        }
        PlayerLoopHost.RunFrame();
        return System.Array.ConvertAll(buttons, _b => _b.interactable);
    }
}
