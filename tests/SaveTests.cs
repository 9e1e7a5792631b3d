/*
 * Runs a save round trip: it boots the game, changes a stat, upgrade stacks, a world shard and a
 * best score, and saves. It then checks the save file exists, reloads, and expects each value
 * back.
 */
using System.IO;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void GameStateSavedIsLoadedBack()
    {
        Boot();
        GameStateService service = GameStateService.Instance;
        service.LoadGameState();
        service.SetStatWithID(GameStateService.STAT_GLOBAL_ENEMIESKILLED, 42);
        service.IncreaseStacks(Player.upgradeIdx_07_GigaDuck, 2);
        service.AddShardForID("world1");
        service.SetBestScoreWithID(SceneConstants.SPECIAL_SURVIVAL, 12);
        service.SaveGameState();
        Assert.True(File.Exists(Path.Combine(m_saveFolder, "GalaxyNone", "playerdemo.lopsave")));

        GameState saved = service.GameState;
        service.LoadGameState();

        // A new state object shows the values below come from the reload, not from the object
        // already held.
        Assert.NotSame(saved, service.GameState);
        Assert.Equal(42, service.GetStatValueWithID(GameStateService.STAT_GLOBAL_ENEMIESKILLED));
        Assert.Equal(2, service.GetUpgradeStack(Player.upgradeIdx_07_GigaDuck));
        // Only stacks were raised, yet the upgrade must read as unlocked.
        Assert.True(service.IsUpgradeUnlocked(Player.upgradeIdx_07_GigaDuck));
        Assert.Equal(1, service.GetWorldItemStateWithID("world1").shards);
        // The score was set as the integer 12 but is read back as a float.
        Assert.Equal(12f, service.GetBestScoreValueWhitId(SceneConstants.SPECIAL_SURVIVAL));
    }
}
