/*
 * Exercises the player's gun in a loaded run level through simulated input, checking the bullets,
 * weapon indexes, fuel, stats and sounds that result. Each test starts from LoadRun and then fires
 * with Fire, which presses and releases the fire action. Shots<T> searches the scene by component
 * type, so its result includes every matching shot still alive in that test. Upgrade stacks and
 * world items go through the GameStateService singleton. Whether they are set before or after the
 * level loads changes what the tests expect.
 */
using System;
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;

public class J10_WeaponTests : GameTest
{
    /// <summary>
    /// FMOD event path that the slow-motion test expects to start exactly once when the gun
    /// switches to the giga laser.
    /// </summary>
    private const string WEAPON_SWITCH_SFX = "event:/Gameplay/SFX/Characters/Normal/WeaponSwitch";

    /// <summary>
    /// Shorthand for the singleton. Stats and upgrade stacks written through it persist across all
    /// the steps of one test.
    /// </summary>
    private static GameStateService State => GameStateService.Instance;

    /// <summary>
    /// A level of a run under way, the mouse to the right of the player and the first shot's
    /// cooldown over; _worldItems are complete.
    /// </summary>
    private Level LoadRun(params string[] _worldItems)
    {
        BootToMenu();
        State.NewRun = false;
        // Each id gets one boss token and three shards, so for example two ids give two tokens and
        // six shards.
        foreach (string id in _worldItems)
        {
            State.AddBossTokenForID(id);
            for (int i = 0; i < 3; i++)
            {
                State.AddShardForID(id);
            }
        }
        Level level = Level.Load();
        // Full screen width at half height puts the cursor right of the player, so shots travel
        // along +x, as the velocity asserts expect.
        Input.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));
        // Thirty frames let the first shot's cooldown run out before any test fires.
        PlayerLoopHost.RunFrames(30);
        return level;
    }

    private static void Fire()
    {
        // A press followed by a release counts as one trigger pull. Holding the button is not
        // simulated here.
        Level.Press("Fire");
        Level.Release("Fire");
    }

    private static T[] Shots<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>();

    [Fact]
    public void ShotMakesABulletOwnedByThePlayerAndCountsIt()
    {
        Level level = LoadRun();

        // Two pulls back to back give a single bullet because the second falls inside the
        // cooldown, so both bullet stats stay at 1.
        Fire();
        Fire();

        BulletScript bullet = Assert.Single(Shots<BulletScript>());
        Assert.Equal("Bullet(Clone)", bullet.name);
        // The owner id is the player's transform instance id, the same id the enemy tests stamp on
        // bullets to mark them as the player's.
        Assert.Equal(level.Player.transform.GetInstanceID(), bullet.OwnerID);
        Assert.Equal(new Vector2(20, 0), bullet.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(1, State.GetStatValueWithID(GameStateService.STAT_RUN_BULLETSSHOT));
        Assert.Equal(1, State.GetStatValueWithID(GameStateService.STAT_GLOBAL_BULLETSSHOT));
    }

    [Fact]
    public void SlowMotionSwitchesToTheGigaLaserOnceAndBack()
    {
        Level level = LoadRun();
        // One stack of the giga upgrade is set after loading, and the slow-motion press alone then
        // switches the gun.
        State.SetUpgradeStack(Player.upgradeIdx_07_GigaDuck, 1);
        RuntimeManager.ResetRecording();

        Level.Press("SlowDownTime");
        PlayerLoopHost.RunFrames(10);
        // Index 1 is the giga laser. The weapon view has three bullet icons and shows only the
        // middle one.
        Assert.Equal(1, level.Gun.bulletTypesIndex);
        Assert.Single(RuntimeManager.StartedEvents, WEAPON_SWITCH_SFX);
        Assert.Equal(new[] { false, true, false }, level.Gun.playerWeaponView.bullets.Select(_b => _b.bullet.activeSelf));

        PlayerLoopHost.RunFrames(10);
        float fuel = level.Player.fuelState.currentFuel;
        Fire();
        Assert.Equal("GigaLaser(Clone)", Assert.Single(Shots<BulletScript>()).name);
        // The laser shot spends exactly gigaLaserCost fuel, measured from the value read just
        // before the shot.
        Assert.Equal(fuel - level.Gun.gigaLaserCost, level.Player.fuelState.currentFuel);

        Level.Release("SlowDownTime");
        PlayerLoopHost.RunFrames(10);
        // Releasing slow motion returns the gun to index 0, the plain bullet.
        Assert.Equal(0, level.Gun.bulletTypesIndex);
    }

    [Fact]
    public void UpgradesLoadExplosiveChargesAndSpreadShots()
    {
        Level level = LoadRun();
        // Two stacks of the bomb upgrade load explosive charges once the shield comes up, which
        // shows as index 2.
        State.SetUpgradeStack(Player.upgradeIdx_11_QuackBombs, 2);
        level.Player.ActivateShield();
        PlayerLoopHost.RunFrames(10);
        Assert.Equal(2, level.Gun.bulletTypesIndex);

        Fire();
        PlayerLoopHost.RunFrames(20);
        Fire();
        PlayerLoopHost.RunFrames(20);
        // Each of the two shots spends one charge. After both, the gun falls back to index 0.
        Assert.Equal(2, Shots<BulletScript>().Count(_b => _b.name == "ExplosiveBullet(Clone)"));
        Assert.Equal(0, level.Gun.bulletTypesIndex);

        // Two stacks of the cannon upgrade make one pull fire three plain bullets, so the run stat
        // reaches 5: 2 explosive plus 3 spread.
        State.SetUpgradeStack(Player.upgradeIdx_18_Duckannon, 2);
        Fire();
        Assert.Equal(3, Shots<BulletScript>().Count(_b => _b.name == "Bullet(Clone)"));
        Assert.Equal(5, State.GetStatValueWithID(GameStateService.STAT_RUN_BULLETSSHOT));
    }

    [Fact]
    public void SwitchWeaponCyclesTheUnlockedWeaponsSkippingAnEmptyDiscoBall()
    {
        // With both world items complete, the disco ball is the starting weapon.
        Level level = LoadRun(PlayerConstants.ID_WORLDITEM_MINIDISCOBALL, PlayerConstants.ID_WORLDITEM_POCKETDUCKINATOR);
        Assert.Equal(WeaponType.Disco, level.Weapons.currentWeaponType);

        Fire();
        DiscoBall ball = Assert.Single(Shots<DiscoBall>());
        Assert.Equal(new Vector2(15, 0), ball.GetComponent<Rigidbody2D>().velocity);
        // Once the ball is thrown, the player no longer holds it and the current weapon drops to
        // Normal.
        Assert.Equal(WeaponType.Normal, level.Weapons.currentWeaponType);

        // A positive axis value steps forward to the duckinator. A negative one steps back to
        // Normal, and the disco slot is skipped while the ball is out.
        Level.Press("SwitchWeapon", 1f);
        Assert.Equal(WeaponType.Duckinator, level.Weapons.currentWeaponType);
        Assert.True(level.Gun.rootPocketDuckinatorBullet.activeSelf);
        Level.Press("SwitchWeapon", -1f);
        Assert.Equal(WeaponType.Normal, level.Weapons.currentWeaponType);

        // Picked up again once its safe time is over, the ball is the weapon again.
        PlayerLoopHost.RunFrames(40);
        // The trigger message is sent directly with the last collider among the ball's children,
        // in place of a physics contact.
        level.Player.SendMessage("OnTriggerEnter2D", ball.GetComponentsInChildren<Collider2D>().Last());
        Assert.Equal(WeaponType.Disco, level.Weapons.currentWeaponType);
    }

    [Fact]
    public void PocketDuckinatorTurnsThePlayerIntoADuckAndBack()
    {
        Level level = LoadRun(PlayerConstants.ID_WORLDITEM_POCKETDUCKINATOR);
        Assert.Equal(WeaponType.Duckinator, level.Weapons.currentWeaponType);

        Fire();
        // The duckinator projectile moves at (10, 0), half the plain bullet's speed.
        Assert.Equal(new Vector2(10, 0), Assert.Single(Shots<PocketDuckinatorBullet>()).GetComponent<Rigidbody2D>().velocity);
        // Within 150 frames the projectile has turned the player into a duck and is gone.
        PlayerLoopHost.RunFrames(150);
        Assert.Equal(Player.PlayerMode.Duck, level.Player.mode);
        Assert.Empty(Shots<PocketDuckinatorBullet>());

        PlayerLoopHost.RunFrames(40);
        // A second shot fired while a duck turns the player back to default mode.
        Fire();
        PlayerLoopHost.RunFrames(150);
        Assert.Equal(Player.PlayerMode.Default, level.Player.mode);
    }

    [Fact]
    public void RiftSlasherCompletedInTheLevelDashesOnFire()
    {
        Level level = LoadRun();
        // Completing the rift slasher after the level has loaded switches the weapon at once,
        // opens the upgrade pick and unlocks the achievement.
        State.AddBossTokenForID(PlayerConstants.ID_WORLDITEM_RIFTSLASHER);
        for (int i = 0; i < 3; i++)
        {
            State.AddShardForID(PlayerConstants.ID_WORLDITEM_RIFTSLASHER);
        }
        Assert.Equal(WeaponType.Rift, level.Weapons.currentWeaponType);
        Assert.True(level.Gun.riftWeapon.activeSelf);
        Assert.True(PauseMenu.pickingUpgrade);
        Assert.Contains(AchievementsConstants.RIFT_SLASHER, GalaxyManager.Instance.UnlockedAchievements);
        // The pick screen pauses the game. Clearing both flags lets the fire input reach the
        // player.
        PauseMenu.GameIsPaused = false;
        PauseMenu.pickingUpgrade = false;

        // Only a press, with no release. With the rift weapon, fire starts an immune dash with the
        // blade shown and spawns no bullet.
        Level.Press("Fire");
        Assert.True(PlayerModeDefault.isDashing);
        Assert.True(level.Player.pmDefault.IsImmune);
        Assert.True(level.Player.lightsaber.activeSelf);
        Assert.Empty(Shots<BulletScript>());
    }
}
