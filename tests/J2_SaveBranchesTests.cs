/*
 * Checks how GameStateService picks, writes, migrates and discards save files under the test's
 * save folder. The file path depends on DemoManager.DemoMode and on the id signed in through
 * GalaxyManager. One test writes an older-version state through GameSave.SaveService while
 * CUR_VERSION is temporarily swapped, then loads it through the service. The last test writes junk
 * to the demo file and later locks it, covering both kinds of failed read.
 */
using System.IO;
using Xunit;

public class J2_SaveBranchesTests : GameTest
{
    /// <summary>
    /// Where the save lands while demo mode is on and no id is signed in, as the first test expects
    /// after its first save.
    /// </summary>
    private string DemoFile => Path.Combine(m_saveFolder, "GalaxyNone", "playerdemo.lopsave");

    [Fact]
    public void TheFileIsNamedByDemoModeAndTheSignedInId()
    {
        Boot();
        GameStateService service = GameStateService.Instance;
        service.LoadGameState();
        service.SaveGameState();

        // With demo mode off and id 77 signed in, the save goes to a folder named by that id, in a
        // file without the demo suffix. Deleting then removes only that file and leaves the demo
        // save written earlier.
        DemoManager.DemoMode = false;
        GalaxyManager.Instance.SignIn(77, "tester");
        service.SaveGameState();
        Assert.True(File.Exists(Path.Combine(m_saveFolder, "77", "player.lopsave")));

        service.DeleteGameState();
        Assert.False(File.Exists(Path.Combine(m_saveFolder, "77", "player.lopsave")));
        Assert.True(File.Exists(DemoFile));
    }

    [Fact]
    public void AnOlderVersionIsReinitialisedAndKeepsItsStats()
    {
        Boot();
        GameState old = new GameState();
        old.InitUpgrades(2);
        old.upgrades[1].stack = 3;
        old.GetStatWithID(GameStateService.STAT_GLOBAL_ENEMIESKILLED).value = 9;
        // CUR_VERSION is static, so it is restored in finally; a failed save then cannot leave the
        // older version string set for later tests.
        string current = GameState.CUR_VERSION;
        GameState.CUR_VERSION = "1.0.0.1";
        try
        {
            GameSave.SaveService.SaveGameState(old);
        }
        finally
        {
            GameState.CUR_VERSION = current;
        }

        GameStateService service = GameStateService.Instance;
        service.LoadGameState();

        // The loaded state keeps the old version string. Its upgrade list is rebuilt to the
        // collection's full count with stacks cleared and DuckMotion unlocked, while the
        // enemies-killed stat keeps its 9.
        Assert.Equal("1.0.0.1", service.GameState.version);
        Assert.Equal(UpgradeCollection.Instance.UpgradeCount, service.GetUpgradesCount());
        Assert.Equal(0, service.GetUpgradeStack(1));
        Assert.True(service.IsUpgradeUnlocked(Player.upgradeIdx_01_DuckMotion));
        Assert.Equal(9, service.GetStatValueWithID(GameStateService.STAT_GLOBAL_ENEMIESKILLED));
    }

    [Fact]
    public void AnUnreadableFileIsDeletedForAFreshStateButALockedOneIsKept()
    {
        Boot();
        Directory.CreateDirectory(Path.GetDirectoryName(DemoFile));
        File.WriteAllText(DemoFile, "not a save");

        // A file whose content cannot be read is expected to give a fresh state, with DuckMotion
        // unlocked, and to be deleted from disk.
        GameStateService.Instance.LoadGameState();
        Assert.Equal(UpgradeCollection.Instance.UpgradeCount, GameStateService.Instance.GetUpgradesCount());
        Assert.True(GameStateService.Instance.IsUpgradeUnlocked(Player.upgradeIdx_01_DuckMotion));
        Assert.False(File.Exists(DemoFile));

        GameStateService.Instance.SaveGameState();
        // FileShare.None holds the file exclusively during the load, so the read fails on access
        // rather than on content; that file must stay on disk.
        using (new FileStream(DemoFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            GameStateService.Instance.LoadGameState();
        }
        Assert.True(File.Exists(DemoFile));
    }
}
