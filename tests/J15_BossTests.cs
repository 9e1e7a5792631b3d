/*
 * Drives the disco, portal and hydra bosses through whole fights in a level, then checks their
 * health bars, phases and timers and what a kill records. Boss<T> builds a boss on an inactive
 * object with its health and bar already wired, so the boss's own startup runs only when the
 * caller activates it after setting its fields. BuildDiscoBoss adds the egg portal and the
 * breakable beak on top of that. Shoot fakes a bullet hit by sending a message, Bar reads the
 * bar's fill, and Count counts objects by name, inactive ones included. Each test calls BuildLevel
 * first, because the level and its player must exist before a boss is built.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J15_BossTests : GameTest
{
    private Player m_player;

    /// <summary>
    /// Sets the world before loading so the level and services see world _world; m_player is kept
    /// for the later asserts on the player's mode and god mode.
    /// </summary>
    private void BuildLevel(int _world)
    {
        BootToMenu();
        JourneyProgressionService.Instance.WorldIdentifier = _world;
        m_player = Level.Load().Player;
    }

    /// <summary>
    /// The object starts inactive so that Awake and OnEnable of the health and boss components wait
    /// until the caller has set their fields and calls SetActive(true). The two fields are set
    /// through reflection on public instance fields named hpComponent and hpView, so T must declare
    /// both; otherwise GetField returns null and SetValue throws.
    /// </summary>
    private static T Boss<T>(out GameObject _go, int _baseHP) where T : Component
    {
        _go = new GameObject(typeof(T).Name) { tag = TagsConstants.BOSS_TAG };
        _go.SetActive(false);
        BossHealth hp = _go.AddComponent<BossHealth>();
        Scenes.Set(hp, "m_baseHP", _baseHP);
        T boss = _go.AddComponent<T>();
        typeof(T).GetField("hpComponent").SetValue(boss, hp);
        // The bar's Image is both the HPView's m_fill and the component Bar reads, so Bar sees
        // exactly what the view draws.
        HPView view = Level.Child(_go, "HPView").AddComponent<HPView>();
        Scenes.Set(view, "m_fill", view.gameObject.AddComponent<Image>());
        typeof(T).GetField("hpView").SetValue(boss, view);
        return boss;
    }

    /// <summary>
    /// Base HP 20 with normal damage 1 and critical damage 3 gives clean bar fractions: one normal
    /// hit leaves 19/20 = 0.95, and a critical after it leaves 16/20 = 0.8.
    /// </summary>
    private BossDisco BuildDiscoBoss()
    {
        BossDisco boss = Boss<BossDisco>(out GameObject go, 20);
        boss.animator = go.AddComponent<Animator>();
        boss.normalDamageTaken = 1;
        boss.criticalDamageTaken = 3;
        boss.damageCooldown = 0.1f;
        boss.recoveryTime = 5f;
        boss.eggSpawnRate = 4f;
        boss.biteAttackCooldown = 2f;
        boss.deathEffect = Level.Prefab("DeathEffect");
        boss.damageEffect = Level.Prefab("DamageEffect");
        boss.bossReward = Level.Prefab("BossReward");
        // One transform serves as the death effect anchor, the eye and the egg spawn point.
        boss.DeathEffectTransform = boss.transformEyeAux = boss.eggSpawnTransform = go.transform;
        boss.objectForSound = go;

        EnemyPortal spawner = Level.Child(go, "EggPortal").AddComponent<EnemyPortal>();
        spawner.enabled = false;
        spawner.spawnee = Level.Prefab("Egg");
        spawner.spawnParticles = Level.Prefab("SpawnParticles");
        spawner.rayParticle = spawner.gameObject.AddComponent<ParticleSystem>();
        spawner.sprite = spawner.gameObject.AddComponent<SpriteRenderer>();
        spawner.detectionRadiusCenterPoint = spawner.transform;
        Scenes.Set(spawner, "objectForSound", spawner.gameObject);
        boss.spawner = spawner;

        // levelCompleted is static and outlives a test, so it is reset here; otherwise a value
        // left by an earlier test would carry into this one.
        EnemyPortal.levelCompleted = false;
        // The bite test counts this event path in RuntimeManager.StartedEvents, so each bite shows
        // up as one started event.
        Scenes.Set(boss, "bossAttackSound", EventReference.Find("event:/Boss/DiscoBite"));

        boss.bossDiscoBeak = Level.Child(go, "Beak").AddComponent<BossDiscoBeak>();
        // Three beak hits break the beak, which is why the tests shoot the beak three times to
        // make the boss vulnerable.
        Scenes.Set(boss.bossDiscoBeak, "m_hitsToBreak", 3);
        boss.breakableBeak = boss.bossDiscoBeak.gameObject;
        go.SetActive(true);
        // One frame lets the components enabled by SetActive run their Start and first update
        // before the test acts.
        PlayerLoopHost.RunFrame();
        return boss;
    }

    /// <summary>
    /// SendMessage calls OnCollisionEnter2D on every component of the target's object, so hitting
    /// the beak reaches BossDiscoBeak and hitting the boss reaches the boss script. The default
    /// damage of 1 matches the disco boss's normal hit.
    /// </summary>
    private static void Shoot(Component _target, int _damage = 1)
    {
        GameObject bullet = new GameObject("Bullet") { tag = TagsConstants.BULLET_TAG };
        bullet.AddComponent<BulletScript>().damage = _damage;
        _target.SendMessage("OnCollisionEnter2D", new Collision2D { collider = bullet.AddComponent<CircleCollider2D>() });
    }

    private static float Bar(HPView _view)
    {
        return _view.GetComponent<Image>().fillAmount;
    }

    private static int Count(string _name)
    {
        // Passing true includes inactive objects, and matching the exact name counts Unity clones
        // such as "BossReward(Clone)", so a reward dropped twice would read 2.
        return System.Array.FindAll(Object.FindObjectsOfType<Transform>(true), t => t.name == _name).Length;
    }

    [Fact]
    public void DiscoBossShotToDeathCountsTheWorldTwoKillAndDropsTheReward()
    {
        BuildLevel(2);
        BossDisco boss = BuildDiscoBoss();
        BossHealth hp = boss.hpComponent;

        Assert.Contains(PickupTrackerService.Instance.GetStatus(), s => s.tier == PickupTier.upgradeB2);
        for (int i = 0; i < 3; i++)
        {
            Shoot(boss.bossDiscoBeak);
        }
        Assert.True(boss.vulnerable);
        // Frame counts in these tests are written as seconds times 60, so ten frames is about 0.17
        // s, longer than the 0.1 s damage cooldown, and every shot lands. The extra frame after
        // the loop gives the dead boss time to be destroyed.
        while (!boss.dead)
        {
            PlayerLoopHost.RunFrames(10);
            Shoot(boss);
        }
        PlayerLoopHost.RunFrame();

        // Comparing with null uses Unity's equality, which is true for a destroyed object, so this
        // checks that the boss object is gone while hp still refers to the dead health component.
        Assert.True(boss == null);
        Assert.True(hp.IsDead);
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_KILLBOSSW2));
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_BOSSESKILLED));
        Assert.Equal(1, Count("BossReward(Clone)"));
        Assert.Contains(AchievementsConstants.EL_REY_PATOTECA, GalaxyManager.Instance.UnlockedAchievements);
        Assert.True(TimeMachine.bossDead);
        Assert.True(m_player.godMode);
        Assert.Equal((float)MusicTypes.DISCO_BOSS_KILL, RuntimeManager.GlobalParameters["MusicType"]);
        Assert.Equal(0f, RuntimeManager.GlobalParameters["DiscoBossHealth"]);
    }

    [Fact]
    public void DiscoBossBeakBreaksIntoAWindowOfCriticalHitsUntilItGrowsBackAndBitesAgain()
    {
        BuildLevel(2);
        BossDisco boss = BuildDiscoBoss();
        // Bites are counted as started instances of the bite event, so a count that stays flat
        // means no bite was played.
        int Bites() => RuntimeManager.StartedEvents.FindAll(e => e == "event:/Boss/DiscoBite").Count;

        // 130 frames is a little over the 2 s bite cooldown, enough for exactly one bite.
        PlayerLoopHost.RunFrames(130);
        Assert.Equal(1, Bites());
        // A normal hit before the beak breaks: 19/20 = 0.95.
        Shoot(boss);
        Assert.Equal(0.95f, Bar(boss.hpView), 3);
        Shoot(boss.bossDiscoBeak);
        Shoot(boss.bossDiscoBeak);
        Assert.False(boss.vulnerable);
        Shoot(boss.bossDiscoBeak);
        Assert.True(boss.vulnerable);
        Assert.False(boss.bossDiscoBeak.GetComponent<Collider2D>() != null && boss.bossDiscoBeak.GetComponent<Collider2D>().enabled);
        // Ten frames pass before the critical shot; 0.95 minus 3/20 gives 0.8.
        PlayerLoopHost.RunFrames(10);
        Shoot(boss);
        Assert.Equal(0.8f, Bar(boss.hpView), 3);

        // 300 frames is the 5 s recovery time, after which the boss is no longer vulnerable; the
        // bite count still at 1 shows that no bite happened during the window.
        PlayerLoopHost.RunFrames(60 * 5);
        Assert.False(boss.vulnerable);
        Assert.Equal(1, Bites());
        // Another 130 frames brings the second bite, and a normal hit then takes the bar from 0.8
        // to 15/20 = 0.75.
        PlayerLoopHost.RunFrames(130);
        Assert.Equal(2, Bites());
        Shoot(boss);
        Assert.Equal(0.75f, Bar(boss.hpView), 3);
    }

    [Fact]
    public void DiscoBossDropsHitsInsideItsCooldownScalesHpWithTheLoopAndKeepsOneEggStream()
    {
        BuildLevel(2);
        // The loop is set before the boss is built and activated; the 31/32 expected below means
        // one point of damage out of a maximum of 32 at loop 2.
        Scenes.Set(JourneyProgressionService.Instance, "loop", 2);
        BossDisco boss = BuildDiscoBoss();

        for (int i = 0; i < 3; i++)
        {
            Shoot(boss.bossDiscoBeak);
        }
        // 570 frames is 9.5 s, past the 5 s vulnerable window, so the shots below are normal hits;
        // six eggs are expected over that time.
        PlayerLoopHost.RunFrames(60 * 9 + 30);
        Assert.Equal(2 * 3, Count("Egg(Clone)"));

        // The second shot comes in the same frame, inside the 0.1 s cooldown, and is dropped: only
        // 1 of 32 is lost, giving 31/32.
        Shoot(boss);
        Shoot(boss);
        Assert.Equal(31 / 32f, Bar(boss.hpView), 3);
    }

    [Fact]
    public void PortalBossSpeedsUpPerHitSwitchesSpawnersByHealthAndDiesIntoTheWorldOneKill()
    {
        BuildLevel(1);
        Scenes.Set(JourneyProgressionService.Instance, "loop", 1);
        // bossDead is static, so it is reset here to make the later assert reflect this kill only.
        TimeMachine.bossDead = false;
        PortalBoss boss = Boss<PortalBoss>(out GameObject go, 10);
        boss.highSpeed = 4f;
        boss.lowSpeed = 1f;
        boss.range = 5f;
        boss.damageCooldown = 0.5f;
        boss.deathEffect = boss.damageEffect = Level.Prefab("Effect");
        boss.enemySpawnee = Level.Prefab("Spawnee");
        boss.bossReward = Level.Prefab("BossReward");
        boss.DeathEffectTransform = go.transform;
        boss.objectForSound = go;
        boss.spawner1 = Level.Child(go, "Spawner1");
        boss.spawner2 = Level.Child(go, "Spawner2");
        boss.spawner3 = Level.Child(go, "Spawner3");
        GameObject waypoint = new GameObject("Waypoint");
        waypoint.transform.position = new Vector3(10f, 10f, 0f);
        boss.waypoints = new[] { waypoint };
        // The boss starts at (10, 0), under the waypoint at (10, 10); after 60 frames the expected
        // y of about 1 matches one second at lowSpeed 1 toward it.
        go.transform.position = new Vector3(10f, 0f, 0f);
        go.SetActive(true);
        PlayerLoopHost.RunFrames(60);

        Assert.Equal(1f, boss.transform.position.y, 1);
        Assert.Equal(1f, boss.transform.localScale.x);
        // Each pass fires two 2-damage shots in one frame, and the 0.5 s cooldown drops the
        // second; 31 frames is just past that cooldown. So each pass takes 2 of the 20 implied by
        // the first reading of 0.9, which gives 10 passes reading 0.9, 0.8 and so on, with phase
        // and spawners checked at 0.6, 0.3 and 0.1.
        List<(float hp, int phase, bool s1, bool s2, bool s3)> seen = new List<(float, int, bool, bool, bool)>();
        while (!boss.dead)
        {
            Shoot(boss, 2);
            Shoot(boss, 2);
            seen.Add((Bar(boss.hpView), boss.phase, boss.spawner1.activeSelf, boss.spawner2.activeSelf, boss.spawner3.activeSelf));
            PlayerLoopHost.RunFrames(31);
        }

        Assert.Equal(10, seen.Count);
        Assert.Equal((0.9f, 1, true, false, false), seen[0]);
        Assert.Equal((0.6f, 2, false, true, false), seen[3]);
        Assert.Equal((0.3f, 3, false, false, true), seen[6]);
        Assert.Equal((0.1f, 4, true, false, true), seen[8]);
        // lowSpeed rises by 0.02 per counted hit: 10 hits give 1 + 0.2 = 1.2.
        Assert.Equal(1f + 10 * 0.02f, boss.lowSpeed, 3);
        Assert.Equal(20, Count("Spawnee(Clone)"));
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_KILLBOSSW1));
        Assert.Equal(1, Count("BossReward(Clone)"));
        Assert.Contains(PickupTrackerService.Instance.GetStatus(), s => s.tier == PickupTier.upgradeB1);
        Assert.Contains(AchievementsConstants.EL_ALICANTERONTE, GalaxyManager.Instance.UnlockedAchievements);
        Assert.True(TimeMachine.bossDead);
        Assert.Equal(6f, RuntimeManager.GlobalParameters["MusicType"]);
        Assert.Equal(0f, RuntimeManager.GlobalParameters["PortalBossPresentYesOrNo"]);
    }

    [Fact]
    public void HydraBossIntroFreezesTheGameThenEachHydraRemovedCostsAPointUntilDeath()
    {
        BuildLevel(3);
        // The controller exists before the boss activates, and the test later reaches it through
        // HydraInstanceController.Instance.
        new GameObject("HydraInstanceController").AddComponent<HydraInstanceController>();
        HydraBoss boss = Boss<HydraBoss>(out GameObject go, 3);
        // The bar starts hidden; the test treats its activation as the end of the intro.
        boss.hpView.gameObject.SetActive(false);
        boss.deathEffect = Level.Prefab("DeathEffect");
        boss.bossReward = Level.Prefab("BossReward");
        boss.DeathEffectTransform = boss.spawnPosition = go.transform;
        Scenes.Set(boss, "objectForSound", go);
        boss.vCamIntro = Level.Child(go, "VCamIntro");
        boss.flashCanvas = Level.Child(go, "Flash");
        boss.glitchedDuckAnim = Level.Child(go, "GlitchedDuck").AddComponent<RendererSpriteAnimation>();
        boss.glitchedRiftAnim = Level.Child(go, "GlitchedRift").AddComponent<RendererSpriteAnimation>();
        foreach (RendererSpriteAnimation anim in new[] { boss.glitchedDuckAnim, boss.glitchedRiftAnim })
        {
            anim.renderer = anim.gameObject.AddComponent<SpriteRenderer>();
            anim.sprites = new Sprite[1];
            anim.gameObject.SetActive(false);
        }
        boss.vCamIntro.SetActive(false);
        boss.flashCanvas.SetActive(false);
        boss.moveAnim = Level.Child(go, "GlitchMove").AddComponent<LocalMoveAnimation>();
        GameObject duck = new GameObject("Duck");
        duck.SetActive(false);
        boss.duck = duck.AddComponent<Duck>();
        GameObject hydraSpawn = Level.Prefab("HydraSpawn");
        RendererSpriteAnimationWithEvents spawnAnim = hydraSpawn.AddComponent<RendererSpriteAnimationWithEvents>();
        spawnAnim.spriteRenderer = hydraSpawn.AddComponent<SpriteRenderer>();
        spawnAnim.frames = new[] { new SpriteAnimFrame { frameDuration = 0.5f } };
        // The intro holds Time.timeScale at 0, so the spawned hydra's animation is flagged to
        // ignore pause.
        spawnAnim.ignorePause = true;
        boss.hydraEnemy = hydraSpawn;
        go.SetActive(true);
        PlayerLoopHost.RunFrame();

        // Collecting the duck starts the intro: the player goes to cinematic mode and time stays
        // frozen until the bar appears, with up to 600 frames allowed.
        boss.OnDuckIsCollected();
        Assert.Equal(Player.PlayerMode.Cinematic, m_player.mode);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PlayerLoopHost.RunUntil(() => boss.hpView.gameObject.activeSelf, 600));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(Player.PlayerMode.Default, m_player.mode);
        Assert.False(boss.vCamIntro.activeSelf);
        Assert.Equal(1, Count("HydraSpawn(Clone)"));

        HydraInstanceController hydras = HydraInstanceController.Instance;
        // Four hydras are counted in and one removed. With base HP 3 that leaves 2/3 on the bar
        // and 200/3, about 66.67, in the health parameter, which is on a 0 to 100 scale.
        for (int i = 0; i < 4; i++)
        {
            hydras.IncreaseHydraCount();
        }
        hydras.DecreaseHydraCount();
        Assert.Equal(2f / 3f, boss.hpView.GetComponent<Image>().fillAmount, 3);
        Assert.Equal(200f / 3f, RuntimeManager.GlobalParameters["DuckwashBossHealth"], 2);
        // Two more removals make three, the base HP, and the boss is dead; after that the spawn
        // queue answers false.
        hydras.DecreaseHydraCount();
        hydras.DecreaseHydraCount();
        Assert.True(boss.dead);
        bool? spawnAllowed = null;
        hydras.AddToSpawnQueue(_ok => spawnAllowed = _ok);
        Assert.False(spawnAllowed);
        // The fourth hydra is removed after the death, and then 100 frames give the death sequence
        // time to destroy the boss and restore the time scale.
        PlayerLoopHost.RunFrame();
        hydras.DecreaseHydraCount();
        PlayerLoopHost.RunFrames(100);

        Assert.True(boss == null);
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_KILLBOSSW3));
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_BOSSESKILLED));
        Assert.True(JourneyProgressionService.Instance.newlyUnlockedImpossibleMode);
        Assert.Equal(1, Count("BossReward(Clone)"));
        Assert.Contains(PickupTrackerService.Instance.GetStatus(), s => s.tier == PickupTier.upgradeB3);
        Assert.Contains(AchievementsConstants.EL_PATO_PARADOJA, GalaxyManager.Instance.UnlockedAchievements);
        Assert.Equal(1f, Time.timeScale);
    }
}
