/*
 * Ends runs by killing the player with a chosen life count and checks the StatsPopup that follows:
 * its screenshot, stat texts and name keys, and its Continue button. StartRun points
 * Application.dataPath at the test's save folder before the level loads, so the capture file
 * written on death lands there and File.Exists can find it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J19_StatsPopupTests : GameTest
{
    /// <summary>
    /// Player of the loaded level; DieOnLastLife deals it the fatal damage.
    /// </summary>
    private Player m_player;

    /// <summary>
    /// Boots, points the game's data folder at this test's folder (the capture is written there)
    /// and starts a run in a level.
    /// </summary>
    private void StartRun()
    {
        BootToMenu();
        Application.SetDataPath(m_saveFolder);
        m_player = Level.Load().Player;
    }

    private StatsPopup DieOnLastLife(int _lives = 1)
    {
        // Sets the life count before dealing one point of damage; the popup must appear within 300
        // frames, and one more frame runs before it is returned.
        GameStateService.Instance.Lives = _lives;
        m_player.TakeDamage(1);
        Assert.True(PlayerLoopHost.RunUntil(() => Object.FindObjectOfType<StatsPopup>() != null, 60 * 5));
        PlayerLoopHost.RunFrame();
        return Object.FindObjectOfType<StatsPopup>();
    }

    [Fact]
    public void DeathOnTheLastLifeShowsItsCaptureAndTheRunStats()
    {
        StartRun();
        GameStateService.Instance.BulletsShot(12);
        GameStateService.Instance.KronitsCollected(4);

        StatsPopup popup = DieOnLastLife();

        string capture = Path.Combine(Application.dataPath, ScreenCaptureService.FILENAME);
        Assert.True(File.Exists(capture));
        Assert.True(popup.m_Screenshot.enabled);
        Assert.Equal(Screen.width, popup.m_Screenshot.sprite.texture.width);
        Assert.Equal("12", popup.m_Stat_BulletsShot.m_Stat_Value.text);
        // The kronits value carries a TextMeshPro sprite tag after the number.
        Assert.Equal("4 <sprite=3>", popup.m_Stat_KronitsCollected.m_Stat_Value.text);
        Assert.Equal("Bullets shot", popup.m_Stat_BulletsShot.m_StatName.m_Text.text);

        // Continue leaves the run, and after two frames the hub scene is active.
        popup.Handle_OnContinueClick();
        PlayerLoopHost.RunFrames(2);
        Assert.Equal(SceneConstants.SPECIAL_HUB, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CaptureOfAnotherRunOrNoCaptureIsNotShown()
    {
        StartRun();
        // Loading a file that does not exist gives null.
        Assert.Null(FileToAssetConverter.LoadNewSprite(Path.Combine(m_saveFolder, "none.png"), 100f, SpriteMeshType.FullRect));
        // The capture is taken for the previous run's number (runs played minus 1), so it belongs
        // to another run and must not be shown.
        ScreenCaptureService.Instance.CaptureScreenshot(GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED) - 1);

        // Lives already at 0 (the run quit from pause) takes no capture of its own.
        StatsPopup popup = DieOnLastLife(0);

        Assert.False(popup.m_Screenshot.enabled);
    }

    [Fact]
    public void StatViewsFollowTheImpossibleKeyAndLiveChanges()
    {
        StartRun();
        // In impossible mode, the highest-level view reads the impossible progress (9), and its
        // name key switches to the impossible one.
        GameStateService.Instance.ImpossibleModeActive = true;
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_IMPOSSIBLELEVELPROGRESS, 9);
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_RUN_ENEMIESKILLED, 2);

        StatsPopup popup = DieOnLastLife();
        Assert.Equal("9", popup.m_Stat_HighestLevel.m_Stat_Value.text);
        Assert.Equal("STAT_globalImpossibleLevel", popup.m_Stat_HighestLevel.m_StatName.m_Key);

        // With the popup already open, changing enemies killed updates its text to 5, while the
        // bullets-shot view keeps showing 0.
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_RUN_ENEMIESKILLED, 5);
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_RUN_BULLETSSHOT, 5);
        Assert.Equal("5", popup.m_Stat_EnemiesDefeated.m_Stat_Value.text);
        Assert.Equal("0", popup.m_Stat_BulletsShot.m_Stat_Value.text);
    }
}
