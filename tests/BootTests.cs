/*
 * Checks the start-up path by booting the game through GameTest and recording the name of every
 * scene the host loads. The first test lets the intro run out and expects the special menu to be
 * the only load, with a new GameState and the MusicType global set to 1. The second writes a save
 * with 5 runs played, presses cancel during the intro, and expects the menu to be reached early
 * and that save to be loaded.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    private readonly List<string> m_loads = new List<string>();

    public BootTests()
    {
        // The base constructor has already reset the world when this runs, so m_loads collects, in
        // order, the names of scenes loaded during this test.
        PlayerLoopHost.SceneLoaded += m_loads.Add;
    }

    [Fact]
    public void IntroVideoEndsIntoMenuWithNewGameState()
    {
        BootToMenu();

        Assert.Equal(new[] { SceneConstants.SPECIAL_MENU }, m_loads);
        // Time past the clip length plus 10 seconds shows that the menu came only after the whole
        // intro and a further wait had run.
        Assert.True(Time.time >= Scenes.INTRO_CLIP_LENGTH + 10f);
        Assert.NotNull(GameStateService.Instance.GameState);
        Assert.Equal(UpgradeCollection.Instance.UpgradeCount, GameStateService.Instance.GetUpgradesCount());
        Assert.True(GameStateService.Instance.IsUpgradeUnlocked(Player.upgradeIdx_01_DuckMotion));
        Assert.Equal(1f, RuntimeManager.GlobalParameters["MusicType"]);
    }

    [Fact]
    public void CancelSkipsIntroAndLoadsTheSavedState()
    {
        Application.SetPersistentDataPath(m_saveFolder);
        GameState saved = new GameState();
        saved.GetStatWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED).value = 5;
        GameSave.SaveService.SaveGameState(saved);

        Boot();
        // The frames run first so that a PlayerInput exists to be found before the cancel action
        // is looked up.
        PlayerLoopHost.RunFrames(30);
        InputAction cancel = Object.FindObjectOfType<PlayerInput>().actions.FindAction(PlayerInputUpdater.CANCEL_ACTION);
        cancel.Trigger(InputActionPhase.Performed);
        cancel.Trigger(InputActionPhase.Performed);
        // RunUntil stops after 60 * 60 = 3600 frames. Its result is not asserted here, so a missed
        // menu shows up in the asserts below instead.
        PlayerLoopHost.RunUntil(() => SceneManager.GetActiveScene().name == SceneConstants.SPECIAL_MENU, 60 * 60);
        float menuTime = Time.time;
        // The host keeps running past the point where the intro would have ended, so any scene
        // load after the skip would show up in m_loads.
        PlayerLoopHost.RunUntil(() => Time.time > Scenes.INTRO_CLIP_LENGTH + 12f, 60 * 60);

        Assert.Equal(new[] { SceneConstants.SPECIAL_MENU }, m_loads);
        Assert.True(menuTime < Scenes.INTRO_CLIP_LENGTH + 10f);
        // This reads 5 only if boot loaded the file that SaveGameState wrote into m_saveFolder
        // instead of starting a new state.
        Assert.Equal(5, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED));
    }
}
