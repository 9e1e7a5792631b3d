/*
 * Loads a level of a run and checks the player's hits, deaths, restarts, movement, dash and slow
 * motion through the Level test helper. LoadRun boots to the menu, sends the death capture into
 * the test's save folder, sets lives and optional state, loads the level and waits out the first
 * second. Tests then press input actions with Level.Press and Level.Release, touch tagged hazards
 * with Level.Touch, and read Player's static flags and the GameStateService instance.
 */
using System;
using System.IO;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J9_PlayerTests : GameTest
{
    private static GameStateService State => GameStateService.Instance;

    /// <summary>
    /// A level of a run under way with _lives left; the damage cooldown of the first second is over.
    /// </summary>
    private Level LoadRun(int _lives, Action<GameStateService> _state = null)
    {
        BootToMenu();
        // The death capture is written under dataPath: keep it in the test's folder.
        Application.SetDataPath(m_saveFolder);
        State.NewRun = false;
        State.Lives = _lives;
        // Runs after NewRun and Lives are set, so a test's own changes come last.
        _state?.Invoke(State);
        Level level = Level.Load();
        PlayerLoopHost.RunFrames(90);
        return level;
    }

    [Fact]
    public void HitOnTheLastLifeEndsTheRunWithItsStatsSaved()
    {
        Level level = LoadRun(1);

        level.Touch(TagsConstants.ENEMY_TAG);
        // One frame after the hit on the last life the player is dead, lives are at 0 and the
        // screen capture is on disk.
        PlayerLoopHost.RunFrame();

        Assert.True(Player.dead);
        Assert.Equal(0, State.Lives);
        Assert.True(File.Exists(Path.Combine(m_saveFolder, ScreenCaptureService.FILENAME)));
        // 150 frames let the stats screen come up with the capture as its screenshot.
        PlayerLoopHost.RunFrames(150);
        Assert.True(level.Stats.gameObject.activeSelf);
        Assert.True(level.Stats.m_Screenshot.enabled);
        // The saved state is already set up for the next run, new run and 3 lives, with the lost
        // life counted for the run and globally.
        GameState saved = GameSave.SaveService.LoadGameState();
        Assert.True(saved.newRun);
        Assert.Equal(3, saved.lives);
        Assert.Equal(1, saved.GetStatWithID(GameStateService.STAT_RUN_LIVESLOST).value);
        Assert.Equal(1, saved.GetStatWithID(GameStateService.STAT_GLOBAL_LIVESLOST).value);
    }

    [Fact]
    public void LostLifeRestartsTheLevelWithTheDroppedHeart()
    {
        Level level = LoadRun(2);
        // The spot where the hit happens is where the dropped ExtraLife is expected after the
        // restart.
        level.Player.transform.position = new Vector3(4, 1, 0);

        level.Touch(TagsConstants.LAVA_TAG);
        PlayerLoopHost.RunFrames(150);

        // After a restart Level.Current is a new Level, with the player alive and in control.
        Level restarted = Level.Current;
        Assert.NotSame(level, restarted);
        Assert.False(Player.dead);
        Assert.True(Player.canControlPlayer);
        Assert.Equal(1, State.Lives);
        // With 1 life left only the first of the three hearts shows its Full child.
        Assert.Equal(new[] { true, false, false }, restarted.Lives.heartArray.Select(_h => _h.transform.Find("Full").gameObject.activeSelf));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), _t => _t.name == "ExtraLife(Clone)" && _t.position == new Vector3(4, 1, 0));
        // No capture is written while lives remain.
        Assert.False(File.Exists(Path.Combine(m_saveFolder, ScreenCaptureService.FILENAME)));
    }

    [Fact]
    public void LastLifeLostInTheLabGoesBackToTheHub()
    {
        Level level = LoadRun(1);
        // Set in the lab, losing the last life returns to the hub without the stats screen.
        level.Player.isInLabWorld = true;

        level.Touch(TagsConstants.BOSS_TAG);
        PlayerLoopHost.RunFrames(150);

        Assert.False(level.Stats.gameObject.activeSelf);
        Assert.Equal(SceneConstants.SPECIAL_HUB, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ShieldTakesOneHitAndCheatGodModeTakesAll()
    {
        Level level = LoadRun(2);
        GameObject pickup = new GameObject("ShieldPickup", typeof(BoxCollider2D)) { tag = TagsConstants.SHIELD_PICKUP_TAG };
        // The pickup reaches the player the way a trigger would.
        level.Player.SendMessage("OnTriggerEnter2D", pickup.GetComponent<BoxCollider2D>());
        Assert.True(State.Shield);
        GameObject shield = level.Lives.heartContainerView.transform.Find("ShieldImage").gameObject;
        Assert.True(shield.activeSelf);

        level.Touch(TagsConstants.ENEMY_TAG);
        Assert.Equal(1, level.Player.health);
        Assert.False(level.Player.shieldIsActive);
        Assert.False(shield.activeSelf);
        // The shielded hit costs no health, slows time to 0.05 at once and removes the shield; 90
        // frames then let that pass.
        Assert.Equal(0.05f, Time.timeScale);
        PlayerLoopHost.RunFrames(90);

        // Cheats are on only for the frame J is held, which turns god mode on; the next hit leaves
        // health at 1 and shows the god-mode shield.
        TimeMachine.cheatsEnabled = true;
        UnityEngine.Input.SetKey(KeyCode.J, true);
        PlayerLoopHost.RunFrame();
        TimeMachine.cheatsEnabled = false;
        level.Touch(TagsConstants.ENEMY_TAG);
        Assert.Equal(1, level.Player.health);
        Assert.True(level.Player.godModeShield.activeSelf);
    }

    [Fact]
    public void MovesJumpsAndCrouchesWithTheInputActions()
    {
        Level level = LoadRun(3);
        // One stack of the gravity-flip upgrade, applied with RefreshUpgrades, so a jump in the
        // air flips gravity.
        State.SetUpgradeStack(Player.upgradeIdx_17_InvertGravity, 1);
        level.Player.RefreshUpgrades();
        Rigidbody2D body = level.Player.RigBody;

        Level.Press("DuckMove", new Vector2(-1, 0));
        PlayerLoopHost.RunFrames(3);
        Assert.True(body.velocity.x < 0);
        Assert.False(level.Player.playerIsFacingRight);
        Level.Release("DuckMove");

        level.StandOnGround();
        PlayerLoopHost.RunFrame();
        Level.Press("Jump");
        // A jump sets 13 upward at once; releasing early halves it to 6.5.
        Assert.Equal(13f, body.velocity.y);
        Level.Release("Jump");
        Assert.Equal(6.5f, body.velocity.y);

        // In the air a jump flips gravity with the upgrade, and the flip costs fuel.
        level.Player.pmDefault.groundedComp.SendMessage("OnTriggerExit2D", (Collider2D)null);
        PlayerLoopHost.RunFrame();
        Level.Press("Jump");
        Assert.True(level.Player.gravityInverted);
        // Flipped gravity points up at 9.81; the jump costs fuel, and a second air jump flips it
        // back to -9.81.
        Assert.Equal(9.81f, Physics2D.gravity.y);
        PlayerLoopHost.RunFrames(30);
        Assert.True(level.Player.fuelState.currentFuel < level.Player.fuelState.maxFuel);
        Level.Press("Jump");
        Level.Release("Jump");
        Assert.Equal(-9.81f, Physics2D.gravity.y);

        Level.Press("Crouch");
        PlayerLoopHost.RunFrame();
        Assert.True(OneWayPlatform.pressingDown);
        Level.Release("Crouch");
        PlayerLoopHost.RunFrame();
        Assert.False(OneWayPlatform.pressingDown);
    }

    [Fact]
    public void DashSpendsChargesThatComeBackOverTime()
    {
        Level level = LoadRun(3);
        // One stack of the dash-charge upgrade. The second dash spends the last charge, the third
        // fails, and a charge is back 60 frames later.
        State.SetUpgradeStack(Player.upgradeIdx_20_DashCharges, 1);
        level.Player.RefreshUpgrades();
        Rigidbody2D body = level.Player.RigBody;
        Level.Press("DuckMove", new Vector2(1, 0));
        PlayerLoopHost.RunFrame();

        Level.Press("Dash");
        Assert.True(PlayerModeDefault.isDashing);
        // The dash runs at 25 in the facing direction set by DuckMove, with gravity off until it
        // ends 12 frames later.
        Assert.Equal(new Vector2(25, 0), body.velocity);
        Assert.Equal(0, body.gravityScale);
        PlayerLoopHost.RunFrames(12);
        Assert.False(PlayerModeDefault.isDashing);
        Assert.Equal(1, body.gravityScale);

        Level.Press("Dash");
        PlayerLoopHost.RunFrames(12);
        Level.Press("Dash");
        Assert.False(PlayerModeDefault.isDashing);
        PlayerLoopHost.RunFrames(60);
        Level.Press("Dash");
        Assert.True(PlayerModeDefault.isDashing);
    }

    [Fact]
    public void SlowMotionBurnsFuelUntilEmpty()
    {
        Level level = LoadRun(3);
        PlayerFuelState fuel = level.Player.fuelState;

        Level.Press("SlowDownTime");
        // Starting slow motion halves the time scale and takes 5 fuel at once.
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(95, fuel.currentFuel);
        PlayerLoopHost.RunFrames(60);
        // 60 frames burn 10 more: 85 fuel fills 0.85 of the energy bar.
        Assert.Equal(85, fuel.currentFuel);
        Assert.Equal(0.85f, level.EnergyView.filler.fillAmount, 3);
        Level.Release("SlowDownTime");
        Assert.Equal(1f, Time.timeScale);

        Level.Press("SlowDownTime");
        // Held until fuel runs out, within ten seconds; an empty tank ends slow motion, puts the
        // time scale back to 1 and starts the no-energy sound.
        PlayerLoopHost.RunUntil(() => fuel.currentFuel == 0, 60 * 10);
        Assert.False(level.Player.IsUsingSlowMoPower);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("event:/Gameplay/SFX/Characters/Normal/NoEnergySlowMo", RuntimeManager.StartedEvents);
    }
}
