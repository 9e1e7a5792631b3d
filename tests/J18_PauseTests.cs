/*
 * Drives the in-level pause menu through simulated input and direct calls, then checks the shared
 * state it exposes: the static GameIsPaused and pickingUpgrade flags, Time.timeScale, the FMOD
 * global PauseMenuActive parameter and which view objects are active. Each test first calls
 * StartRun to load a level and cache the PauseMenu and its view, then advances the player loop. A
 * Pause press inside the run's warm-up is ignored, so most tests run 60 frames before pausing.
 * Cancel closes the innermost open layer (settings, a video popup, the final demo popup) before it
 * resumes the game.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class J18_PauseTests : GameTest
{
    /// <summary>
    /// Cached by StartRun from the loaded level, so these stay null until a test calls it.
    /// </summary>
    private PauseMenu m_menu;
    private PauseMenuView m_view;

    /// <summary>
    /// Boots, starts a run in a level and runs its first frames (still within the warm-up).
    /// </summary>
    private void StartRun()
    {
        BootToMenu();
        Level.Load();
        m_menu = Object.FindObjectOfType<PauseMenu>();
        m_view = m_menu.pauseMenuView;
    }

    private static void Press(string _action)
    {
        // Fires the named action's Performed phase directly on the scene's PlayerInput, so the
        // menu reacts at once without a frame advancing; FindAction gives null for an unknown
        // name, and this line then throws.
        Object.FindObjectOfType<PlayerInput>().actions.FindAction(_action).Trigger(InputActionPhase.Performed);
    }

    /// <summary>
    /// The FMOD global parameter the menu drives: the tests expect 1 while time is frozen by a
    /// pause or an upgrade pick, and 0 once resumed.
    /// </summary>
    private static float PauseParameter => RuntimeManager.GlobalParameters["PauseMenuActive"];

    [Fact]
    public void PauseAndResumeRestoreTimeAndMusic()
    {
        StartRun();
        // Counters for the PauseSignal events, so each transition can be shown to raise its event
        // exactly once.
        int paused = 0, unpaused = 0;
        PauseSignal signal = Object.FindObjectOfType<PauseSignal>();
        signal.OnPause.AddListener(() => paused++);
        signal.OnUnpause.AddListener(() => unpaused++);
        // Searched with includeInactive true so the camera is found in any state; the asserts
        // expect it active only while the menu is open.
        GameObject vCam = Object.FindObjectOfType<Cinemachine.CinemachineVirtualCamera>(true).gameObject;
        // Lets the warm-up pass; the next test shows that a press made before this is ignored.
        PlayerLoopHost.RunFrames(60);

        Press(PlayerInputUpdater.PAUSE_ACTION);
        PlayerLoopHost.RunFrames(60);

        Assert.True(PauseMenu.GameIsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1f, PauseParameter);
        Assert.True(m_view.content.activeSelf && m_view.levelProgressView.activeSelf && m_view.pcControls.activeSelf && vCam.activeSelf);
        // (1, 0) means one OnPause and no OnUnpause after a single press.
        Assert.Equal((1, 0), (paused, unpaused));

        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(60);

        Assert.False(PauseMenu.GameIsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, PauseParameter);
        Assert.False(m_view.content.activeSelf || m_view.levelProgressView.activeSelf || vCam.activeSelf);
        Assert.Equal((1, 1), (paused, unpaused));
    }

    [Fact]
    public void PauseIsBlockedInTheWarmUpTheUpgradePickAndByItsOwnPress()
    {
        StartRun();
        // Straight after StartRun the run is still in its warm-up, so this press must not pause.
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(PauseMenu.GameIsPaused);

        PlayerLoopHost.RunFrames(60);
        // The upgrade pick freezes time and sets the pause parameter just like a pause, yet a
        // Pause press during it must not open the menu.
        m_menu.PauseTheGameForUpgrades();
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1f, PauseParameter);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(m_view.content.activeSelf);
        m_menu.ResumeTheGameAfterUpgrades();
        // Resuming after the pick clears both flags and brings back time scale 1 and parameter 0.
        Assert.False(PauseMenu.GameIsPaused || PauseMenu.pickingUpgrade);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, PauseParameter);

        // The press that pauses also sends Cancel on a gamepad: it must not resume at once.
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(2);
        Assert.True(PauseMenu.GameIsPaused);
        // A second Pause press while paused resumes the game, so the Pause action toggles.
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(PauseMenu.GameIsPaused);
    }

    [Fact]
    public void SettingsAndGamepadHintsFromPause()
    {
        StartRun();
        PlayerLoopHost.RunFrames(60);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        // Switching to the gamepad scheme while paused swaps the control hints and leaves the
        // Resume button selected for navigation.
        Object.FindObjectOfType<PlayerInput>().SwitchCurrentControlScheme(PlayerInputUpdater.GAMEPAD_SCHEME);
        Assert.True(m_view.gamePadControls.activeSelf);
        Assert.False(m_view.pcControls.activeSelf);
        Assert.Same(m_view.resumeButton.gameObject, EventSystem.current.currentSelectedGameObject);

        m_menu.GoToSettings();
        PlayerLoopHost.RunFrame();
        Assert.True(m_view.settings.isActiveAndEnabled);
        // The first Cancel only closes settings; the game stays paused until the second Cancel.
        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(2);
        Assert.False(m_view.settings.isActiveAndEnabled);
        Assert.True(PauseMenu.GameIsPaused);

        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(2);
        Assert.False(PauseMenu.GameIsPaused);
    }

    [Fact]
    public void CompletedWorldItemsOfferTheirVideoWhilePaused()
    {
        StartRun();
        // Three shards and a boss token mark each of these items completed; the asserts expect the
        // W1 and W3 buttons to show and W2 to stay hidden.
        foreach (string id in new[] { PlayerConstants.ID_WORLDITEM_RIFTSLASHER, PlayerConstants.ID_WORLDITEM_POCKETDUCKINATOR })
        {
            WorldItemState state = GameStateService.Instance.GetWorldItemStateWithID(id);
            state.shards = 3;
            state.bossToken = 1;
        }
        // The tooltip's video player is opened before pausing, so the test can check that opening
        // the menu hides its context.
        m_view.worldItemTooltipW1.ShowVideoPlayer();
        PlayerLoopHost.RunFrames(60);

        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(m_view.worldItemTooltipW1.context.activeSelf);
        Assert.Equal((true, false, true), (m_view.worldItemBtnW1.gameObject.activeSelf, m_view.worldItemBtnW2.gameObject.activeSelf, m_view.worldItemBtnW3.gameObject.activeSelf));
        // Navigation links Resume to W1 on the left and links W1 and W3 vertically, skipping the
        // hidden W2.
        Assert.Same(m_view.worldItemBtnW1, m_view.resumeButton.navigation.selectOnLeft);
        Assert.Same(m_view.worldItemBtnW3, m_view.worldItemBtnW1.navigation.selectOnDown);
        Assert.Same(m_view.worldItemBtnW1, m_view.worldItemBtnW3.navigation.selectOnUp);
        // Buttons are numbered from 1 while m_worldItems is zero-based, so selecting button 3
        // scales item index 2 to worldItemHighlightScale.
        m_view.OnWorldItemButtonSelected(3);
        Assert.Equal(m_view.worldItemHighlightScale, Object.FindObjectOfType<WorldItemsUI>().m_worldItems[2].m_ItemCompleted.transform.localScale);

        m_view.OnWorldItemClickW3();
        PlayerLoopHost.RunFrames(30);
        Assert.True(m_view.vPlayerPopupW3.vPlayer.isPlaying);
        // This Cancel only closes the W3 video popup; the game stays paused.
        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(30);
        Assert.False(m_view.vPlayerPopupW3.gameObject.activeSelf);
        Assert.True(PauseMenu.GameIsPaused);

        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(2);
        Assert.False(PauseMenu.GameIsPaused);
        // After resuming, the highlight is undone and the item is back at Vector3.one; the search
        // includes inactive objects.
        Assert.Equal(Vector3.one, Object.FindObjectOfType<WorldItemsUI>(true).m_worldItems[2].m_ItemCompleted.transform.localScale);
    }

    [Fact]
    public void QuittingTheRunEndsItThroughTheStatsPopup()
    {
        StartRun();
        PlayerLoopHost.RunFrames(60);
        Press(PlayerInputUpdater.PAUSE_ACTION);

        // Quitting from pause unpauses and closes the menu at once; the run then ends through the
        // stats popup, which must appear within 300 frames.
        m_menu.QuitGame();
        Assert.False(PauseMenu.GameIsPaused);
        Assert.Equal(0f, PauseParameter);
        Assert.False(m_view.content.activeSelf);
        Assert.True(PlayerLoopHost.RunUntil(() => Object.FindObjectOfType<StatsPopup>() != null, 60 * 5));
    }

    [Fact]
    public void QuittingTheTutorialGoesToTheMenuAndTheFinalDemoPopupEndsTheRun()
    {
        StartRun();
        PlayerLoopHost.RunFrames(60);
        // The demo run count is set to 2 before the final demo popup opens; the popup freezes time
        // and blocks the pause menu, and dismissing it must reset the count to 0.
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_DEMORUNS, 2);
        m_menu.ShowFinalDemoPopUp();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(m_menu.finalDemoPopUp.gameObject.activeSelf);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(m_view.content.activeSelf);

        // Cancel closes the popup, kills the player and ends the run the way a quit does.
        Press(PlayerInputUpdater.CANCEL_ACTION);
        Assert.False(m_menu.finalDemoPopUp.gameObject.activeSelf);
        Assert.False(PauseMenu.GameIsPaused);
        Assert.True(Player.dead);
        Assert.Equal(0, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_DEMORUNS));
        Assert.True(PlayerLoopHost.RunUntil(() => Object.FindObjectOfType<StatsPopup>() != null, 60 * 5));

        // A second level is loaded as a tutorial run, with the first-time demo stat cleared.
        Level.Load().Player.tutorial = true;
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_DEMOFIRSTTIME, 0);
        PlayerLoopHost.RunFrames(60);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Object.FindObjectOfType<PauseMenu>().QuitGame();
        PlayerLoopHost.RunFrames(2);
        // Quitting a tutorial goes straight to the menu scene, sets the first-time stat to 1 and
        // sets MusicType to 1, which is the value the mainMenu preset gives in J21_MusicTests.
        Assert.Equal(SceneConstants.SPECIAL_MENU, SceneManager.GetActiveScene().name);
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_DEMOFIRSTTIME));
        Assert.Equal(1f, RuntimeManager.GlobalParameters["MusicType"]);
    }
}
