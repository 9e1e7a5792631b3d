using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What a level scene holds around the bosses, the duck mode and the camera rig (J15, J16, J22
/// tests): the camera, the frame-stop manager, the path graph, the HUD pieces and pause menu the
/// player looks up and the player itself with both modes, its gun and its weapon switch, wired as
/// the inspector wires them.
/// </summary>
public static class LevelScene
{
    private static GameObject s_prefabs;

    public static Player Build()
    {
        GameObject camera = new GameObject("Main Camera") { tag = TagsConstants.MAIN_CAMERA_TAG };
        camera.AddComponent<Camera>();
        camera.AddComponent<cameraShake>().camAnim = camera.AddComponent<Animator>();
        new GameObject("FrameStopManager").AddComponent<FrameStopManager>();
        new GameObject("AstarPath").AddComponent<AstarPath>();
        OffScreenTarget.Instance.duckTarget = new Targets { targetParticles = Child(camera, "DuckHint").AddComponent<ParticleSystem>() };
        OffScreenTarget.Instance.portalTarget = new Targets { targetParticles = Child(camera, "PortalHint").AddComponent<ParticleSystem>() };
        GameObject hudObject = new GameObject("CanvasUpgradeHUD");
        hudObject.SetActive(false);
        CanvasUpgradeHUD hud = hudObject.AddComponent<CanvasUpgradeHUD>();
        hud.upgradesPool = new List<UpgradeElementHUD>();
        hud.tooltipObject = new GameObject("Tooltip").AddComponent<Tooltip>();

        GameObject go = new GameObject("Player");
        go.SetActive(false);
        go.tag = TagsConstants.PLAYER_TAG;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        Player player = go.AddComponent<Player>();
        player.pmDefault = go.AddComponent<PlayerModeDefault>();
        player.pmDuck = go.AddComponent<PlayerModeDuck>();
        player.pocketDuckComponent = go.AddComponent<PocketDuckComponent>();
        go.AddComponent<restartSceneScript>();
        player.playerVisualsObject = Child(go, "Visuals");
        AddSprite(player.playerVisualsObject);
        AddSprite(Child(go, "GunTransform"));
        player.teleportTrailGO = Child(go, "TeleportTrail");
        player.introTeleportVFX = Child(go, "IntroTeleport");
        player.outroTeleportVFX = Child(go, "OutroTeleport");
        player.deathFilter = Child(go, "DeathFilter");
        player.godModeShield = Child(go, "GodModeShield");
        player.shieldSprite = Child(go, "ShieldSprite");
        player.energyNumbersVFX = Child(go, "EnergyNumbers").AddComponent<EnergyNumbersEffect>();
        Scenes.Set(player.energyNumbersVFX, "spawnPosition", go.transform);
        DamageNumbersPro.DamageNumber number = Child(go, "Number").AddComponent<DamageNumbersPro.DamageNumber>();
        player.energyNumbersVFX.numberPlusPrefab = player.energyNumbersVFX.numberMinusPrefab = number;
        player.energyNumbersVFX.numberPlusBigPrefab = player.energyNumbersVFX.numberMinusBigPrefab = number;

        PlayerModeDefault pmDefault = player.pmDefault;
        pmDefault.visuals = Child(go, "DefaultVisuals");
        pmDefault.animator = pmDefault.visuals.AddComponent<Animator>();
        pmDefault.m_spriteRenderer = AddSprite(pmDefault.visuals);
        pmDefault.groundedComp = pmDefault.visuals.AddComponent<groundedScript>();
        pmDefault.playerAimGunGameObject = Child(go, "Aim");

        PlayerModeDuck pmDuck = player.pmDuck;
        pmDuck.visuals = Child(go, "DuckVisuals");
        pmDuck.animator = pmDuck.visuals.AddComponent<Animator>();
        pmDuck.m_spriteRenderer = AddSprite(pmDuck.visuals);
        pmDuck.groundedComp = pmDuck.visuals.AddComponent<groundedScript>();
        pmDuck.kronoGlitchFilter = Child(go, "KronoGlitchFilter");
        pmDuck.timeMachineDragCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));

        PlayerAimGun gun = go.AddComponent<PlayerAimGun>();
        GameObject bullet = Prefab("Bullet");
        bullet.AddComponent<BulletScript>();
        gun.bulletTypes = new[] { bullet };
        gun.gunAnimator = pmDefault.visuals.GetComponent<Animator>();
        gun.aimGunEndPointTransform = pmDefault.playerAimGunGameObject.transform;
        gun.rootDefaultWeapon = Child(go, "RootDefaultWeapon");
        gun.rootMiniDiscoBall = Child(go, "RootMiniDiscoBall");
        gun.rootPocketDuckinatorBullet = Child(go, "RootPocketDuckinator");
        gun.riftWeapon = Child(go, "RiftWeapon");
        Scenes.Set(gun, "GamepadAimCursor", Child(go, "GamepadAimCursor"));

        GameObject weapons = new GameObject("WeaponSwitch");
        weapons.SetActive(false);
        WeaponView view = weapons.AddComponent<WeaponView>();
        view.glitchableImage = weapons.AddComponent<Image>();
        WeaponElementView normal = Child(weapons, "Normal").AddComponent<WeaponElementView>();
        normal.weaponObject = normal.gameObject;
        normal.bullets = new BulletView[0];
        normal.weaponStates = new WeaponState[0];
        view.weaponElements = new[] { normal };
        weapons.AddComponent<WeaponSwitchComponent>().weaponView = view;

        GameObject pause = new GameObject("PauseMenu");
        pause.SetActive(false);
        PauseMenu pauseMenu = pause.AddComponent<PauseMenu>();
        GameObject pauseView = Child(pause, "PauseMenuView");
        pauseView.SetActive(false);
        pauseMenu.pauseMenuView = pauseView.AddComponent<PauseMenuView>();

        go.SetActive(true);
        weapons.SetActive(true);
        pause.SetActive(true);
        return player;
    }

    public static SpriteRenderer AddSprite(GameObject _go)
    {
        SpriteRenderer renderer = _go.AddComponent<SpriteRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        return renderer;
    }

    /// <summary>
    /// A prefab: active itself, kept out of play under an inactive holder, as assets are.
    /// </summary>
    public static GameObject Prefab(string _name)
    {
        if (s_prefabs == null)
        {
            s_prefabs = new GameObject("Prefabs");
            s_prefabs.SetActive(false);
        }
        return Child(s_prefabs, _name);
    }

    public static GameObject Child(GameObject _parent, string _name)
    {
        GameObject child = new GameObject(_name);
        child.transform.SetParent(_parent.transform);
        return child;
    }
}

public class J15_BossTests : GameTest
{
    private Player m_player;

    private void BuildLevel(int _world)
    {
        BootToMenu();
        JourneyProgressionService.Instance.WorldIdentifier = _world;
        m_player = LevelScene.Build();
    }

    private static T Boss<T>(out GameObject _go, int _baseHP) where T : Component
    {
        _go = new GameObject(typeof(T).Name) { tag = TagsConstants.BOSS_TAG };
        _go.SetActive(false);
        BossHealth hp = _go.AddComponent<BossHealth>();
        Scenes.Set(hp, "m_baseHP", _baseHP);
        T boss = _go.AddComponent<T>();
        typeof(T).GetField("hpComponent").SetValue(boss, hp);
        HPView view = LevelScene.Child(_go, "HPView").AddComponent<HPView>();
        Scenes.Set(view, "m_fill", view.gameObject.AddComponent<Image>());
        typeof(T).GetField("hpView").SetValue(boss, view);
        return boss;
    }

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
        boss.deathEffect = LevelScene.Prefab("DeathEffect");
        boss.damageEffect = LevelScene.Prefab("DamageEffect");
        boss.bossReward = LevelScene.Prefab("BossReward");
        boss.DeathEffectTransform = boss.transformEyeAux = boss.eggSpawnTransform = go.transform;
        boss.objectForSound = go;

        EnemyPortal spawner = LevelScene.Child(go, "EggPortal").AddComponent<EnemyPortal>();
        spawner.enabled = false;
        spawner.spawnee = LevelScene.Prefab("Egg");
        spawner.spawnParticles = LevelScene.Prefab("SpawnParticles");
        spawner.rayParticle = spawner.gameObject.AddComponent<ParticleSystem>();
        spawner.sprite = spawner.gameObject.AddComponent<SpriteRenderer>();
        spawner.detectionRadiusCenterPoint = spawner.transform;
        Scenes.Set(spawner, "objectForSound", spawner.gameObject);
        boss.spawner = spawner;

        EnemyPortal.levelCompleted = false;
        Scenes.Set(boss, "bossAttackSound", EventReference.Find("event:/Boss/DiscoBite"));

        boss.bossDiscoBeak = LevelScene.Child(go, "Beak").AddComponent<BossDiscoBeak>();
        Scenes.Set(boss.bossDiscoBeak, "m_hitsToBreak", 3);
        boss.breakableBeak = boss.bossDiscoBeak.gameObject;
        go.SetActive(true);
        PlayerLoopHost.RunFrame();
        return boss;
    }

    private static void Shoot(Component _target, int _damage = 1)
    {
        GameObject bullet = new GameObject("Bullet") { tag = TagsConstants.BULLET_TAG };
        bullet.AddComponent<BulletScript>().damage = _damage;
        _target.SendMessage("OnCollisionEnter2D", new Collision2D { collider = bullet.AddComponent<CircleCollider2D>() });
    }

    private static int Count(string _name)
    {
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
        while (!boss.dead)
        {
            PlayerLoopHost.RunFrames(10);
            Shoot(boss);
        }
        PlayerLoopHost.RunFrame();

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
        int Bites() => RuntimeManager.StartedEvents.FindAll(e => e == "event:/Boss/DiscoBite").Count;

        PlayerLoopHost.RunFrames(130);
        Assert.Equal(1, Bites());
        Shoot(boss);
        Assert.Equal(19, boss.hpComponent.CurrentHP);
        Shoot(boss.bossDiscoBeak);
        Shoot(boss.bossDiscoBeak);
        Assert.False(boss.vulnerable);
        Shoot(boss.bossDiscoBeak);
        Assert.True(boss.vulnerable);
        Assert.False(boss.bossDiscoBeak.GetComponent<Collider2D>() != null && boss.bossDiscoBeak.GetComponent<Collider2D>().enabled);
        PlayerLoopHost.RunFrames(10);
        Shoot(boss);
        Assert.Equal(16, boss.hpComponent.CurrentHP);
        Assert.Equal(0.8f, boss.hpView.GetComponent<Image>().fillAmount, 3);

        PlayerLoopHost.RunFrames(60 * 5);
        Assert.False(boss.vulnerable);
        Assert.Equal(1, Bites());
        PlayerLoopHost.RunFrames(130);
        Assert.Equal(2, Bites());
        Shoot(boss);
        Assert.Equal(15, boss.hpComponent.CurrentHP);
    }

    [Fact]
    public void DiscoBossDropsHitsInsideItsCooldownScalesHpWithTheLoopAndKeepsOneEggStream()
    {
        BuildLevel(2);
        Scenes.Set(JourneyProgressionService.Instance, "loop", 2);
        BossDisco boss = BuildDiscoBoss();
        Assert.Equal(32, boss.hpComponent.CurrentHP);

        for (int i = 0; i < 3; i++)
        {
            Shoot(boss.bossDiscoBeak);
        }
        PlayerLoopHost.RunFrames(60 * 9 + 30);
        Assert.Equal(2 * 3, Count("Egg(Clone)"));

        Shoot(boss);
        Shoot(boss);
        Assert.Equal(31, boss.hpComponent.CurrentHP);
    }

    [Fact]
    public void PortalBossSpeedsUpPerHitSwitchesSpawnersByHealthAndDiesIntoTheWorldOneKill()
    {
        BuildLevel(1);
        Scenes.Set(JourneyProgressionService.Instance, "loop", 1);
        TimeMachine.bossDead = false;
        PortalBoss boss = Boss<PortalBoss>(out GameObject go, 10);
        boss.highSpeed = 4f;
        boss.lowSpeed = 1f;
        boss.range = 5f;
        boss.damageCooldown = 0.5f;
        boss.deathEffect = boss.damageEffect = LevelScene.Prefab("Effect");
        boss.enemySpawnee = LevelScene.Prefab("Spawnee");
        boss.bossReward = LevelScene.Prefab("BossReward");
        boss.DeathEffectTransform = go.transform;
        boss.objectForSound = go;
        boss.spawner1 = LevelScene.Child(go, "Spawner1");
        boss.spawner2 = LevelScene.Child(go, "Spawner2");
        boss.spawner3 = LevelScene.Child(go, "Spawner3");
        GameObject waypoint = new GameObject("Waypoint");
        waypoint.transform.position = new Vector3(10f, 10f, 0f);
        boss.waypoints = new[] { waypoint };
        go.transform.position = new Vector3(10f, 0f, 0f);
        go.SetActive(true);
        PlayerLoopHost.RunFrames(60);

        Assert.Equal(1f, boss.transform.position.y, 1);
        Assert.Equal(1f, boss.transform.localScale.x);
        List<(int hp, int phase, bool s1, bool s2, bool s3)> seen = new List<(int, int, bool, bool, bool)>();
        while (!boss.dead)
        {
            Shoot(boss, 2);
            Shoot(boss, 2);
            seen.Add((boss.hpComponent.CurrentHP, boss.phase, boss.spawner1.activeSelf, boss.spawner2.activeSelf, boss.spawner3.activeSelf));
            PlayerLoopHost.RunFrames(31);
        }

        Assert.Equal(10, seen.Count);
        Assert.Equal((18, 1, true, false, false), seen[0]);
        Assert.Equal((12, 2, false, true, false), seen[3]);
        Assert.Equal((6, 3, false, false, true), seen[6]);
        Assert.Equal((2, 4, true, false, true), seen[8]);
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
        new GameObject("HydraInstanceController").AddComponent<HydraInstanceController>();
        HydraBoss boss = Boss<HydraBoss>(out GameObject go, 3);
        boss.hpView.gameObject.SetActive(false);
        boss.deathEffect = LevelScene.Prefab("DeathEffect");
        boss.bossReward = LevelScene.Prefab("BossReward");
        boss.DeathEffectTransform = boss.spawnPosition = go.transform;
        Scenes.Set(boss, "objectForSound", go);
        boss.vCamIntro = LevelScene.Child(go, "VCamIntro");
        boss.flashCanvas = LevelScene.Child(go, "Flash");
        boss.glitchedDuckAnim = LevelScene.Child(go, "GlitchedDuck").AddComponent<RendererSpriteAnimation>();
        boss.glitchedRiftAnim = LevelScene.Child(go, "GlitchedRift").AddComponent<RendererSpriteAnimation>();
        foreach (RendererSpriteAnimation anim in new[] { boss.glitchedDuckAnim, boss.glitchedRiftAnim })
        {
            anim.renderer = anim.gameObject.AddComponent<SpriteRenderer>();
            anim.sprites = new Sprite[1];
            anim.gameObject.SetActive(false);
        }
        boss.vCamIntro.SetActive(false);
        boss.flashCanvas.SetActive(false);
        boss.moveAnim = LevelScene.Child(go, "GlitchMove").AddComponent<LocalMoveAnimation>();
        GameObject duck = new GameObject("Duck");
        duck.SetActive(false);
        boss.duck = duck.AddComponent<Duck>();
        GameObject hydraSpawn = LevelScene.Prefab("HydraSpawn");
        RendererSpriteAnimationWithEvents spawnAnim = hydraSpawn.AddComponent<RendererSpriteAnimationWithEvents>();
        spawnAnim.spriteRenderer = hydraSpawn.AddComponent<SpriteRenderer>();
        spawnAnim.frames = new[] { new SpriteAnimFrame { frameDuration = 0.5f } };
        spawnAnim.ignorePause = true;
        boss.hydraEnemy = hydraSpawn;
        go.SetActive(true);
        PlayerLoopHost.RunFrame();

        boss.OnDuckIsCollected();
        Assert.Equal(Player.PlayerMode.Cinematic, m_player.mode);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PlayerLoopHost.RunUntil(() => boss.hpView.gameObject.activeSelf, 600));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(Player.PlayerMode.Default, m_player.mode);
        Assert.False(boss.vCamIntro.activeSelf);
        Assert.Equal(1, Count("HydraSpawn(Clone)"));

        HydraInstanceController hydras = HydraInstanceController.Instance;
        for (int i = 0; i < 4; i++)
        {
            hydras.IncreaseHydraCount();
        }
        hydras.DecreaseHydraCount();
        Assert.Equal(2f / 3f, boss.hpView.GetComponent<Image>().fillAmount, 3);
        Assert.Equal(200f / 3f, RuntimeManager.GlobalParameters["DuckwashBossHealth"], 2);
        hydras.DecreaseHydraCount();
        hydras.DecreaseHydraCount();
        Assert.True(boss.dead);
        bool? spawnAllowed = null;
        hydras.AddToSpawnQueue(_ok => spawnAllowed = _ok);
        Assert.False(spawnAllowed);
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
