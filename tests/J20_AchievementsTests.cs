/*
 * Checks when achievements unlock, by reading GalaxyManager's unlocked state after
 * GameStateService counters rise and after direct AchievementsService.Unlock calls. AssertTiers
 * walks one family's tiers in order and pins each unlock to its exact threshold, so all the
 * counted families share one check. The families run one after another in a single boot, so each
 * check looks only at its own ids.
 */
using System;
using System.Linq;
using Xunit;

/// <summary>
/// J20: achievements unlocked by their conditions.
/// </summary>
public class J20_AchievementsTests : GameTest
{
    private static bool Unlocked(string _id)
    {
        // Reads one achievement's unlocked flag from GalaxyManager.
        return GalaxyManager.Instance.IsAchievementUnlocked(_id);
    }

    /// <summary>
    /// Reports one below each threshold, then the threshold: each tier unlocks exactly there.
    /// </summary>
    private static void AssertTiers(Action<int> _report, int[] _thresholds, string[] _ids)
    {
        // Thresholds and ids are paired by index and must rise in order, and _thresholds needs at
        // least as many entries as _ids; the Skip check proves that reaching tier i never unlocks
        // a later tier.
        for (int i = 0; i < _ids.Length; i++)
        {
            // Reporting threshold minus one first pins the unlock to the threshold itself: a
            // threshold of 100 reports 99 (still locked), then 100 (unlocked).
            _report(_thresholds[i] - 1);
            Assert.False(Unlocked(_ids[i]), _ids[i]);
            _report(_thresholds[i]);
            Assert.True(Unlocked(_ids[i]), _ids[i]);
            Assert.All(_ids.Skip(i + 1), _id => Assert.False(Unlocked(_id), _id));
        }
    }

    [Fact]
    public void KillsCrossingAHundredUnlockQuackSlayerOnceAndOneReportMayCrossSeveralTiers()
    {
        BootToMenu();
        // 99 kills stay below the first global-kill tier, so nothing is unlocked yet.
        for (int i = 0; i < 99; i++)
        {
            GameStateService.Instance.EnemiesKilled();
        }
        Assert.Empty(GalaxyManager.Instance.UnlockedAchievements);

        // These are the 100th and 101st kills; the list holds QUACK_SLAYER exactly once, so
        // crossing the threshold again adds no duplicate.
        GameStateService.Instance.EnemiesKilled();
        GameStateService.Instance.EnemiesKilled();
        Assert.Equal(new[] { AchievementsConstants.QUACK_SLAYER }, GalaxyManager.Instance.UnlockedAchievements);

        // A single report of the second bullet threshold unlocks the first two tiers together and
        // leaves the third locked.
        GameStateService.Instance.BulletsShot(AchievementsConstants.CONDITION_BULLET_QUACKSTORM);
        Assert.True(Unlocked(AchievementsConstants.BULLET_QUACKER));
        Assert.True(Unlocked(AchievementsConstants.BULLET_QUACKSTORM));
        Assert.False(Unlocked(AchievementsConstants.BULLET_QUACKTORY));
    }

    [Fact]
    public void EachCountedFamilyUnlocksItsTiersAtTheirThresholds()
    {
        BootToMenu();
        AchievementsService achievements = AchievementsService.Instance;

        AssertTiers(achievements.UnlockRunKills,
            new[] { AchievementsConstants.CONDITION_QUACKSMASHER, AchievementsConstants.CONDITION_DUCKSTRUCTION, AchievementsConstants.CONDITION_QUACKTASTROPHE },
            new[] { AchievementsConstants.QUACKSMASHER, AchievementsConstants.DUCKSTRUCTION, AchievementsConstants.QUACKTASTROPHE });
        AssertTiers(achievements.UnlockGlobalKills,
            new[] { AchievementsConstants.CONDITION_QUACK_SLAYER, AchievementsConstants.CONDITION_QUACK_DESTROYER, AchievementsConstants.CONDITION_QUACK_ANNIHILATION },
            new[] { AchievementsConstants.QUACK_SLAYER, AchievementsConstants.QUACK_DESTROYER, AchievementsConstants.QUACK_ANNIHILATION });
        AssertTiers(achievements.UnlockGlobalBulletShoot,
            new[] { AchievementsConstants.CONDITION_BULLET_QUACKER, AchievementsConstants.CONDITION_BULLET_QUACKSTORM, AchievementsConstants.CONDITION_BULLET_QUACKTORY },
            new[] { AchievementsConstants.BULLET_QUACKER, AchievementsConstants.BULLET_QUACKSTORM, AchievementsConstants.BULLET_QUACKTORY });
        // UnlockDeaths takes a global and a run count; the global tiers are driven with a run
        // count of 0 here, and the run tier with a global count of 0 below.
        AssertTiers(_global => achievements.UnlockDeaths(_global, 0),
            new[] { AchievementsConstants.CONDITION_DIE_BTW, AchievementsConstants.CONDITION_DIE_WATCH },
            new[] { AchievementsConstants.BTW_YOUR_BULLETS_KILL_YOU_TOO, AchievementsConstants.WATCH_THE_BULLET });
        // Global deaths alone, even at the last global threshold, leave the run-death achievement
        // locked.
        Assert.False(Unlocked(AchievementsConstants.IN_DUCK_STRUCTIBLE));
        AssertTiers(_run => achievements.UnlockDeaths(0, _run),
            new[] { AchievementsConstants.CONDITION_IN_DUCK_STRUCTIBLE }, new[] { AchievementsConstants.IN_DUCK_STRUCTIBLE });
        AssertTiers(achievements.UnlockTargetShoot,
            new[] { AchievementsConstants.CONDITION_TARGET_QUACKTITIONER }, new[] { AchievementsConstants.TARGET_QUACKTITIONER });
        AssertTiers(achievements.UnlockSurvivalRound,
            new[] { AchievementsConstants.CONDITION_SURVIVE_QUACK, AchievementsConstants.CONDITION_SURVIVE_QUACKSPERT },
            new[] { AchievementsConstants.SURVIVE_THE_QUACK, AchievementsConstants.SURVIVAL_QUACKSPERT });
        AssertTiers(achievements.UnlockLoop,
            new[] { AchievementsConstants.CONDITION_QUACKPOCALYPSE }, new[] { AchievementsConstants.QUACKPOCALYPSE });
        // World tiers use the world enum values as thresholds, so the check also reports world2 -
        // 1 and world3 - 1 and expects those tiers to stay locked there.
        AssertTiers(achievements.UnlockWorld,
            new[] { (int)Worlds.world2, (int)Worlds.world3 }, new[] { AchievementsConstants.DISCO, AchievementsConstants.DUCKWASH });
    }
}
