/*
 * Sets up a world 3 level with a duckinator, a disabled time machine, the rival bot with its
 * controller, aim, gun and energy chain, and a ground collider, then plays duck mode through. The
 * player and the rival take turns in the duckinator: the player turns into a duck, the rival is
 * captured, and the player merges back. ConvertPlayer runs the first half for the later tests.
 * Collisions and triggers are faked by sending OnTriggerEnter2D or OnTriggerStay2D messages, and
 * input is faked by triggering actions on the player's PlayerInput. The last test checks the chain
 * simulation on its own, with no level.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class J16_DuckModeTests : GameTest
{
    /// <summary>
    /// The ground collider and the bot's ground check share this layer; the mask 1 &lt;&lt; 6 is
    /// 64, the bit for layer 6.
    /// </summary>
    private const int GROUND_LAYER = 6;

    private Player m_player;
    private TimeMachine m_timeMachine;
    private Duckinator m_duckinator;
    private PrilavelParaducksIAObject m_bot;
    private AIChain m_chain;
    private GameObject m_duckToSpawn;
    private Collider2D m_ground;

    /// <summary>
    /// A world 3 level: the player, the idle portal (its own job is not under test here), the
    /// duckinator, and the rival with its spawner, aim, gun and energy chain.
    /// </summary>
    private void BuildLevel()
    {
        BootToMenu();
        JourneyProgressionService.Instance.WorldIdentifier = 3;
        // The builder passed to Level.Load fills every field except m_player, which comes from the
        // loaded level.
        m_player = Level.Load(Level.NAME, false, l =>
        {
            GameObject portal = l.Root("TimeMachine");
            portal.tag = TagsConstants.TIME_MACHINE_TAG;
            // Placed at x = 30, forty units from the player's start at x = -10.
            portal.transform.position = new Vector3(30f, 0f, 0f);
            m_timeMachine = portal.AddComponent<TimeMachine>();
            // Disabling the component stops Unity from calling its Update.
            m_timeMachine.enabled = false;
            m_timeMachine.animator = portal.AddComponent<Animator>();
            m_timeMachine.dropsAI = new[] { Level.Prefab("AIEgg") };

            GameObject duckinator = l.Root("Duckinator");
            duckinator.tag = TagsConstants.DUCKINATOR_TAG;
            duckinator.AddComponent<CircleCollider2D>();
            m_duckinator = duckinator.AddComponent<Duckinator>();
            m_duckinator.animator = duckinator.AddComponent<Animator>();
            m_duckinator.animator_curtains = Level.Child(duckinator, "Curtains").AddComponent<Animator>();
            m_duckinator.visualsCurtains = Level.Child(duckinator, "CurtainsVisuals").AddComponent<SpriteRenderer>();
            m_duckinator.animator_vfx = Level.Child(duckinator, "VFX").AddComponent<Animator>();
            // Both keys have tangents of 1, so the curve is a straight line whose value equals the
            // time between 0 and 1.
            m_duckinator.dragAnimCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
            m_duckinator.conversionPivot = Level.Child(duckinator, "Pivot").transform;
            m_duckinator.chargedExplosion = Level.Prefab("ChargedExplosion");
            m_duckinator.silouetteDrParadox = Level.Child(duckinator, "Silhouette");
            m_duckinator.silouetteDrParadox.SetActive(false);
            // The object released after the merge starts inactive; the first test expects it
            // active at the end.
            m_duckToSpawn = m_duckinator.duckToSpawn = new GameObject("DuckToSpawn");
            m_duckToSpawn.SetActive(false);
            GameObject sound = Level.Child(duckinator, "Sound");
            sound.AddComponent<StudioEventEmitter>();
            Scenes.Set(m_duckinator, "objectForSound", sound);

            GameObject spawner = l.Root("DrParaducksSpawner");
            DrParaducksIAControllerManual controller = spawner.AddComponent<DrParaducksIAControllerManual>();
            GameObject bot = Level.Child(spawner, "DrParaducks");
            bot.AddComponent<Rigidbody2D>();
            m_bot = bot.AddComponent<PrilavelParaducksIAObject>();
            // The drag range of 8 and the stop distance of 2 bracket the 4-unit gap that the stun
            // test sets up.
            m_bot.dragPlayerRange = 8f;
            m_bot.stopDistance = 2f;
            Scenes.Set(m_bot, "animator", bot.AddComponent<Animator>());
            Scenes.Set(m_bot, "explosionParticles", bot.AddComponent<ParticleSystem>());
            groundedScript grounded = Level.Child(bot, "Grounded").AddComponent<groundedScript>();
            grounded.platformsLayerMask = 1 << GROUND_LAYER;
            Scenes.Set(m_bot, "groundedScript", grounded);
            Scenes.Set(m_bot, "container", Level.Child(bot, "Container"));
            Scenes.Set(m_bot, "visual", Level.Child(bot, "Visual"));
            GameObject aim = Level.Child(bot, "Aim");
            Scenes.Set(m_bot, "aim", aim);
            Scenes.Set(m_bot, "shield", Level.Child(bot, "Shield"));
            Scenes.Set(m_bot, "auxJump", bot.transform);
            Scenes.Set(m_bot, "objectForSound", bot);
            Scenes.Set(m_bot, "ducklings", new[] { Level.Child(bot, "Duckling") });
            FindClosestTarget finder = aim.AddComponent<FindClosestTarget>();
            Scenes.Set(finder, "ia", m_bot);
            ShootingSystem gun = aim.AddComponent<ShootingSystem>();
            Scenes.Set(gun, "origin", aim.transform);
            Scenes.Set(gun, "m_IAObject", m_bot);
            Scenes.Set(gun, "m_findClosestTarget", finder);
            // Bot bullets come from this prefab; the stun test finds the first "BotBullet(Clone)"
            // and delivers it to the player.
            GameObject bullet = Level.Prefab("BotBullet");
            bullet.AddComponent<Rigidbody2D>();
            bullet.AddComponent<CircleCollider2D>();
            bullet.AddComponent<BulletScript>().canKillPlayer = true;
            Scenes.Set(gun, "bullet", bullet);
            Scenes.Set(controller, "IAGameObject", bot);
            Scenes.Set(controller, "focusCamera", Level.Child(spawner, "FocusCamera"));
            Scenes.Set(controller, "prilavelParaducksIA", m_bot);
            controller.attractorPivot = bot.transform;

            m_chain = new GameObject("AIChain").AddComponent<AIChain>();
            m_chain.pivot = bot.transform;
            m_chain.links = new List<Transform>();
            // Six links: the stun test checks that link 0 is shown during the drag and that link 5
            // ends at the player's offset from the bot.
            for (int i = 0; i < 6; i++)
            {
                GameObject link = Level.Child(m_chain.gameObject, "Link" + i);
                link.AddComponent<SpriteRenderer>();
                m_chain.links.Add(link.transform);
            }
            m_chain.targetSpear = Level.Child(m_chain.gameObject, "Spear");
            m_chain.targetBubble = Level.Child(m_chain.gameObject, "Bubble");
            m_chain.collapseMaxDistance = 3f;
            Scenes.Set(m_chain, "simData", new ChainSimDataV1());
            Scenes.Set(m_chain, "objectForChainSound", m_chain.gameObject);

            // This collider is sent by hand to the bot's ground check, so the bot counts as
            // grounded.
            GameObject ground = new GameObject("Ground") { layer = GROUND_LAYER };
            m_ground = ground.AddComponent<BoxCollider2D>();
        }).Player;
        // The player starts 10 units left of the origin, and 60 frames let the level settle before
        // a test acts.
        m_player.transform.position = new Vector3(-10f, 0f, 0f);
        PlayerLoopHost.RunFrames(60);
    }

    private void Enter(Component _receiver, Component _trigger)
    {
        // The receiver gets the trigger's own Collider2D, either the duckinator's circle collider
        // or the bullet's.
        _receiver.SendMessage("OnTriggerEnter2D", _trigger.GetComponent<Collider2D>());
    }

    /// <summary>
    /// The human player walks into the duckinator and becomes a duck while the rival lands.
    /// </summary>
    private void ConvertPlayer()
    {
        Enter(m_player, m_duckinator);
        // The bot becomes active first; only then is the ground contact sent, and up to 600 frames
        // are allowed for the duckinator to start waiting for the AI.
        Assert.True(PlayerLoopHost.RunUntil(() => m_bot.IsActive, 300));
        m_bot.GetComponentInChildren<groundedScript>().SendMessage("OnTriggerStay2D", m_ground);
        Assert.True(PlayerLoopHost.RunUntil(() => m_duckinator.IsWaitingForAI, 600));
    }

    [Fact]
    public void DuckinatorTurnsThePlayerIntoADuckCapturesTheRivalAndMergesThemBack()
    {
        BuildLevel();
        Assert.False(m_bot.IsActive);

        Enter(m_player, m_duckinator);
        Assert.False(m_duckinator.IsWaitingForDefaultPlayer);
        Assert.True(PlayerLoopHost.RunUntil(() => m_bot.IsActive, 300));
        Assert.Equal(Player.PlayerMode.Cinematic, m_player.mode);
        m_bot.GetComponentInChildren<groundedScript>().SendMessage("OnTriggerStay2D", m_ground);
        Assert.True(PlayerLoopHost.RunUntil(() => m_duckinator.IsWaitingForAI, 600));
        Assert.Equal(Player.PlayerMode.Duck, m_player.mode);
        Assert.True(m_player.pmDuck.visuals.activeSelf);
        Assert.False(m_player.pmDefault.visuals.activeSelf);
        Assert.True(m_bot.init);
        Assert.Equal(8f, RuntimeManager.GlobalParameters["MusicType"]);

        // Switching to the gamepad scheme first makes DuckMove read as gamepad input; a push of
        // (1, 0) should move the duck right and turn it to face right within two frames.
        Object.FindObjectOfType<PlayerInput>().SwitchCurrentControlScheme(PlayerInputUpdater.GAMEPAD_SCHEME);
        Object.FindObjectOfType<PlayerInput>().actions.FindAction("DuckMove").Trigger(InputActionPhase.Performed, new Vector2(1f, 0f));
        PlayerLoopHost.RunFrames(2);
        Assert.True(m_player.RigBody.velocity.x > 0f);
        Assert.True(m_player.playerIsFacingRight);

        // When the rival enters, its init ends and it stays active while the duckinator waits for
        // the duck player. When the player enters again, it merges back to default mode, the bot
        // goes inactive and the spawn duck is released.
        Enter(m_bot, m_duckinator);
        Assert.False(m_bot.init);
        Assert.True(PlayerLoopHost.RunUntil(() => m_duckinator.IsWaitingForDuckPlayer, 300));
        Assert.True(m_bot.IsActive);

        Enter(m_player, m_duckinator);
        Assert.True(PlayerLoopHost.RunUntil(() => m_duckinator.IsCharged, 600));
        Assert.Equal(Player.PlayerMode.Default, m_player.mode);
        Assert.True(m_player.pmDefault.visuals.activeSelf);
        Assert.False(m_bot.IsActive);
        Assert.True(m_duckToSpawn.activeSelf);
        Assert.True(Player.canControlPlayer);
    }

    [Fact]
    public void RivalShotStunsTheDuckWhichIsDraggedOnTheChainUntilTheStunEnds()
    {
        BuildLevel();
        ConvertPlayer();
        PlayerModeDuck duck = m_player.pmDuck;
        // Four units right of the player lies inside the 8-unit drag range and beyond the 2-unit
        // stop distance.
        m_bot.transform.position = m_player.transform.position + new Vector3(4f, 0f, 0f);
        // Fuel is recorded to show later that the stun and the drag took none.
        float fuel = m_player.fuelState.currentFuel;

        // Waits up to 300 frames for the bot to fire, then delivers its bullet to the player as a
        // trigger.
        Assert.True(PlayerLoopHost.RunUntil(() => GameObject.Find("BotBullet(Clone)") != null, 300));
        Enter(m_player, GameObject.Find("BotBullet(Clone)").transform);
        Assert.True(duck.isStunned);
        // Pressing the glitch while stunned is refused.
        Object.FindObjectOfType<PlayerInput>().actions.FindAction("SlowDownTime").Trigger(InputActionPhase.Performed);
        Assert.False(duck.usingKronoGlitch);
        PlayerLoopHost.RunFrames(80);
        // After 80 frames the drag is under way: the player and default layers no longer collide,
        // and the player is pulled toward +x, where the bot is.
        Assert.True(Physics2D.GetIgnoreLayerCollision(Player.layerPlayer, Player.layerDefault));
        Assert.True(m_bot.isChasing);
        Assert.True(m_player.RigBody.velocity.x > 0f);
        Assert.True(m_chain.links[0].GetComponent<SpriteRenderer>().enabled);
        Assert.True(m_chain.targetBubble.activeSelf);
        Vector3 toPlayer = m_player.transform.position - m_bot.transform.position;
        // The last link's local x equals the player's x offset from the bot, so the chain reaches
        // all the way to the player.
        Assert.Equal(toPlayer.x, m_chain.links[5].localPosition.x, 3);

        Assert.True(PlayerLoopHost.RunUntil(() => !duck.isStunned, 200));
        // Two frames after the stun ends give the drag time to shut down before the checks.
        PlayerLoopHost.RunFrames(2);
        Assert.False(m_bot.isChasing);
        Assert.False(m_chain.links[0].GetComponent<SpriteRenderer>().enabled);
        Assert.False(Physics2D.GetIgnoreLayerCollision(Player.layerPlayer, Player.layerDefault));
        Assert.Equal(Player.PlayerMode.Duck, m_player.mode);
        Assert.True(m_player.fuelState.currentFuel >= fuel);
    }

    [Fact]
    public void KronoGlitchChargesAPenaltyThenDrainsFuelPerTickUntilItRunsOut()
    {
        BuildLevel();
        ConvertPlayer();
        PlayerModeDuck duck = m_player.pmDuck;
        InputAction glitch = Object.FindObjectOfType<PlayerInput>().actions.FindAction("SlowDownTime");
        Assert.Equal(100f, m_player.fuelState.currentFuel);

        // Starting the glitch costs 5 at once: 100 becomes 95.
        glitch.Trigger(InputActionPhase.Performed);
        Assert.True(duck.usingKronoGlitch);
        Assert.Equal(95f, m_player.fuelState.currentFuel);
        Assert.True(duck.kronoGlitchFilter.activeSelf);
        Assert.True(Physics2D.GetIgnoreLayerCollision(Player.layerPlayer, Player.layerEnemy));
        // 61 frames pass one tick, which drains another 5: 95 becomes 90.
        PlayerLoopHost.RunFrames(61);
        Assert.Equal(90f, m_player.fuelState.currentFuel);
        glitch.Trigger(InputActionPhase.Canceled);
        Assert.False(duck.usingKronoGlitch);
        Assert.False(Physics2D.GetIgnoreLayerCollision(Player.layerPlayer, Player.layerEnemy));

        // With 7 fuel the start cost leaves 2; the next tick would take 5, but the glitch ends
        // with fuel at 0, not below it.
        m_player.fuelState.currentFuel = 7f;
        glitch.Trigger(InputActionPhase.Performed);
        Assert.Equal(2f, m_player.fuelState.currentFuel);
        Assert.True(PlayerLoopHost.RunUntil(() => !duck.usingKronoGlitch, 60));
        Assert.Equal(0f, m_player.fuelState.currentFuel);
        Assert.False(duck.kronoGlitchFilter.activeSelf);
        Assert.False(Physics2D.GetIgnoreLayerCollision(Player.layerPlayer, Player.layerEnemy));
        // With no fuel left, the glitch does not start.
        glitch.Trigger(InputActionPhase.Performed);
        Assert.False(duck.usingKronoGlitch);
    }

    [Fact]
    public void ChainPointsStartAtRestSoTheFirstStepAddsNoSpeed()
    {
        // Three points with stiffness 0; since the points start at rest, point 1 is expected at
        // (0, -0.2) after one step, and any starting speed would put it elsewhere.
        ChainSimV1 chain = new ChainSimV1(3, new ChainSimDataV1 { stiffness = 0 });

        chain.UpdateSim(new Vector2(0f, -10f), Vector2.zero, true, 0f);

        Assert.Equal(new Vector2(0f, -0.2f), chain.GetPointPosition(1));
    }
}
