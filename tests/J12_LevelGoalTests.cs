using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Localization;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// A level scene as the host would load it: camera, level loader, player, time machine, duck,
/// flowers and the prefabs its components spawn (kept under an inactive holder, as assets are
/// out of the scene).
/// </summary>
public class GoalLevel
{
    public GameObject Prefabs;
    public Player Player;
    public TimeMachine TimeMachine;
    public Duck Duck;
    public EnemyCounter Counter;
    public GameObject Kronit;
    public GameObject EggDrop;
    public PickAnUpgradeUI PickUI;

    private readonly List<GameObject> m_roots = new List<GameObject>();

    /// <summary>
    /// Starts a run in _world as the hub does and loads its _level-th level, or the tutorial for
    /// level 0 (services booted). _extra sets inspector values before the objects wake.
    /// </summary>
    public static GoalLevel Load(int _world = 1, int _level = 1, Action<GoalLevel> _extra = null)
    {
        JourneyProgressionService.Instance.ClearJourney();
        string scene = SceneConstants.SPECIAL_TUTORIAL;
        for (int i = 0; i < _level; i++)
        {
            scene = JourneyProgressionService.Instance.GetNextLevel(_world);
        }
        GoalLevel loaded = null;
        PlayerLoopHost.RegisterSceneHook(scene, () =>
        {
            GoalLevel level = new GoalLevel();
            level.Build();
            _extra?.Invoke(level);
            foreach (GameObject root in level.m_roots)
            {
                root.SetActive(true);
            }
            loaded ??= level;
        });
        SceneManager.LoadScene(scene);
        PlayerLoopHost.RunFrame();
        return loaded;
    }

    /// <summary>
    /// A scene root, kept asleep until the whole scene is built.
    /// </summary>
    public T Make<T>(string _name) where T : Component
    {
        GameObject go = new GameObject(_name);
        go.SetActive(false);
        m_roots.Add(go);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static GameObject Child(Transform _parent, string _name, params Type[] _components)
    {
        // Parented first, so a prefab under the asleep holder does not wake.
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent);
        foreach (Type type in _components)
        {
            Component component = go.AddComponent(type);
            if (component is SpriteRenderer sprite)
            {
                sprite.sharedMaterial = new Material((Shader)null);
            }
        }
        return go;
    }

    private void Build()
    {
        Prefabs = new GameObject("Prefabs");
        Prefabs.SetActive(false);

        // The player wakes first: the time machine and the weapon switch look it up in Awake.
        BuildPlayer();
        Camera camera = Make<Camera>("Main Camera");
        camera.tag = TagsConstants.MAIN_CAMERA_TAG;
        camera.gameObject.AddComponent<cameraShake>().camAnim = camera.gameObject.AddComponent<Animator>();

        Counter = Make<EnemyCounter>("LevelLoader");
        GameObject levelLoader = Counter.gameObject;
        levelLoader.tag = "LevelLoader";
        levelLoader.AddComponent<RandomUpgradesManager>();
        Child(levelLoader.transform, "Crossfade", typeof(Animator));

        Make<FrameStopManager>("FrameStopManager");
        Make<ExplosionsQueue>("ExplosionsQueue");
        Make<AstarPath>("A*");
        OffScreenTarget offScreen = Make<OffScreenTarget>("OffScreenTarget");
        offScreen.duckTarget = new Targets { targetParticles = Child(offScreen.transform, "DuckHint", typeof(ParticleSystem)).GetComponent<ParticleSystem>(), waitTime = 5 };
        offScreen.portalTarget = new Targets { targetParticles = Child(offScreen.transform, "PortalHint", typeof(ParticleSystem)).GetComponent<ParticleSystem>(), waitTime = 5 };

        BuildTimeMachine();
        BuildDuck();
    }

    private void BuildPlayer()
    {
        Player = Make<Player>("Player");
        GameObject go = Player.gameObject;
        go.tag = TagsConstants.PLAYER_TAG;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        Player.pmDefault = go.AddComponent<PlayerModeDefault>();
        Player.pmDuck = go.AddComponent<PlayerModeDuck>();
        Player.pocketDuckComponent = go.AddComponent<PocketDuckComponent>();
        PlayerAimGun gun = go.AddComponent<PlayerAimGun>();
        go.AddComponent<restartSceneScript>();
        Child(go.transform, "FollowTargetObject");
        Player.playerVisualsObject = Child(go.transform, "Visuals", typeof(SpriteRenderer), typeof(Animator));
        Child(go.transform, "GunTransform", typeof(SpriteRenderer));
        foreach (string vfx in new[] { "deathFilter", "teleportTrailGO", "introTeleportVFX", "outroTeleportVFX", "shieldSprite", "godModeShield" })
        {
            typeof(Player).GetField(vfx).SetValue(Player, Child(go.transform, vfx));
        }
        Player.warpParticles = Child(Prefabs.transform, "WarpParticles");

        PlayerModeDefault pmDefault = Player.pmDefault;
        pmDefault.animator = Player.playerVisualsObject.GetComponent<Animator>();
        pmDefault.visuals = Player.playerVisualsObject;
        pmDefault.m_spriteRenderer = Player.playerVisualsObject.GetComponent<SpriteRenderer>();
        pmDefault.groundedComp = Child(go.transform, "Grounded", typeof(groundedScript)).GetComponent<groundedScript>();
        PlayerModeDuck pmDuck = Player.pmDuck;
        GameObject duckVisuals = Child(go.transform, "DuckVisuals", typeof(SpriteRenderer), typeof(Animator));
        pmDuck.animator = duckVisuals.GetComponent<Animator>();
        pmDuck.visuals = duckVisuals;
        pmDuck.m_spriteRenderer = duckVisuals.GetComponent<SpriteRenderer>();
        pmDuck.groundedComp = pmDefault.groundedComp;

        GameObject aim = Child(go.transform, "Aim");
        pmDefault.playerAimGunGameObject = aim;
        gun.aimGunEndPointTransform = Child(aim.transform, "GunEnd").transform;
        GameObject bullet = Child(Prefabs.transform, "Bullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BulletScript));
        bullet.tag = TagsConstants.BULLET_TAG;
        gun.bulletTypes = new[] { bullet, bullet, bullet };
        Scenes.Set(gun, "GamepadAimCursor", Child(aim.transform, "GamepadAimCursor"));
        foreach (string root in new[] { "rootDefaultWeapon", "rootMiniDiscoBall", "rootPocketDuckinatorBullet", "riftWeapon" })
        {
            typeof(PlayerAimGun).GetField(root).SetValue(gun, Child(aim.transform, root));
        }

        CanvasUpgradeHUD hud = Make<CanvasUpgradeHUD>("CanvasUpgradeHUD");
        hud.upgradesPool = new List<UpgradeElementHUD>();
        hud.curve = new AnimationCurve();
        hud.layoutGroup = hud.gameObject.AddComponent<GridLayoutGroup>();
        hud.menuOptions = new List<OnSelectableElement>();
        PauseMenu pauseMenu = Make<PauseMenu>("PauseMenu");
        GameObject pauseView = Child(pauseMenu.transform, "PauseMenuView");
        pauseView.SetActive(false);
        pauseMenu.pauseMenuView = pauseView.AddComponent<PauseMenuView>();
        PlayerLivesUI lives = Make<PlayerLivesUI>("PlayerLivesUI");
        m_roots.Remove(lives.gameObject);
        lives.entireHeartsUI = Child(lives.transform, "Hearts");
        lives.multipleHeartsUI = Child(lives.transform, "MultipleHearts");

        hud.tooltipObject = Child(hud.transform, "Tooltip", typeof(Tooltip)).GetComponent<Tooltip>();
        UpgradeElementHUD element = Child(hud.transform, "Element", typeof(TextMeshProUGUI), typeof(Image), typeof(Button), typeof(UpgradeElementHUD)).GetComponent<UpgradeElementHUD>();
        element.stacks = element.GetComponent<TextMeshProUGUI>();
        element.icon = element.GetComponent<Image>();
        element.button = element.GetComponent<Button>();
        element.background = Child(element.transform, "Background", typeof(Image)).GetComponent<Image>();
        element.tierElements = Array.ConvertAll(Enum.GetValues<UpgradeTier>(), t => new TierElement { tier = t });
        hud.upgradesPool.Add(element);

        // The pick-an-upgrade screen, asleep until an egg asks for an upgrade.
        PickUI = Make<PickAnUpgradeUI>("PickAnUpgradeUI");
        m_roots.Remove(PickUI.gameObject);
        PickUI.AmountRolls = PickUI.gameObject.AddComponent<TextMeshProUGUI>();
        PickUI.rerollButton = Child(PickUI.transform, "Reroll", typeof(Button));
        PickUI.rerollBtn = PickUI.rerollButton.GetComponent<Button>();
        PickUI.showTooltipForSeconds = PickUI.gameObject.AddComponent<ShowTooltipForSeconds>();
        PickUI.showTooltipForSeconds.tooltipObject = hud.tooltipObject.gameObject;
        UpgradeCard[] cards = new UpgradeCard[3];
        for (int i = 0; i < cards.Length; i++)
        {
            GameObject card = Child(PickUI.transform, "Card" + i, typeof(TextMeshProUGUI), typeof(Image), typeof(Animator), typeof(Button), typeof(UpgradeCard));
            cards[i] = card.GetComponent<UpgradeCard>();
            cards[i].tier = card.GetComponent<TextMeshProUGUI>();
            cards[i].upgradeIcon = card.GetComponent<Image>();
            cards[i].worldItemIcon = Child(card.transform, "WorldItemIcon", typeof(Image)).GetComponent<Image>();
            cards[i].BorderSpriteAnimator = card.GetComponent<Animator>();
            cards[i].cardBtn = card.GetComponent<Button>();
            cards[i].cardBtn.onClick.AddListener(cards[i].OnCardClick);
            foreach (string text in new[] { "nameComp", "descriptionComp" })
            {
                LocalizationComponent comp = Child(card.transform, text, typeof(TextMeshProUGUI), typeof(LocalizationComponent)).GetComponent<LocalizationComponent>();
                comp.m_Text = comp.GetComponent<TextMeshProUGUI>();
                typeof(UpgradeCard).GetField(text).SetValue(cards[i], comp);
            }
        }
        PickUI.upgradeCard1 = cards[0];
        PickUI.upgradeCard2 = cards[1];
        PickUI.worldCard = cards[2];
        PickUI.upgradeCards = cards;
        WeaponView weaponView = Make<WeaponView>("WeaponSwitch");
        weaponView.glitchableImage = weaponView.gameObject.AddComponent<Image>();
        WeaponElementView normal = Child(weaponView.transform, "Normal", typeof(WeaponElementView)).GetComponent<WeaponElementView>();
        normal.weaponObject = normal.gameObject;
        normal.bullets = new BulletView[0];
        normal.weaponStates = new WeaponState[0];
        weaponView.weaponElements = new[] { normal };
        weaponView.gameObject.AddComponent<WeaponSwitchComponent>().weaponView = weaponView;
    }

    private void BuildTimeMachine()
    {
        TimeMachine = Make<TimeMachine>("TimeMachine");
        GameObject go = TimeMachine.gameObject;
        go.tag = TagsConstants.TIME_MACHINE_TAG;
        go.AddComponent<Animator>();
        go.transform.position = new Vector3(20, 0, 0);
        TimeMachine tm = TimeMachine;
        tm.animator = go.GetComponent<Animator>();
        tm.soulsText = Child(go.transform, "SoulsText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tm.SoulRange = Child(go.transform, "SoulRange");
        tm.SoulRange.tag = TagsConstants.SOUL_RANGE_TAG;
        tm.progressLevelView = Child(go.transform, "ProgressLevelView");
        tm.bringQuarkText = Child(go.transform, "BringQuarkText");
        tm.soulBar = Child(go.transform, "SoulBar", typeof(Slider)).GetComponent<Slider>();
        tm.soulBar.gameObject.SetActive(false);
        tm.soulAbsorbed_bar = Child(go.transform, "Absorbed", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tm.soulAbsorbed_BlackText = Child(go.transform, "AbsorbedBlack", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tm.soulNeeded_bar = Child(go.transform, "Needed", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tm.soulNeeded_BlackText = Child(go.transform, "NeededBlack", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tm.timeMachineEffects = Child(go.transform, "Effects", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        tm.worldColors = new[] { Color.yellow, Color.red, Color.blue };
        tm.grabMeArrow = Child(go.transform, "GrabMeArrow");
        tm.effectAnimation = Child(go.transform, "EffectAnimation", typeof(SpriteRenderer));
        tm.machineChargedExplosion = Child(Prefabs.transform, "MachineChargedExplosion");
        tm.playerSpawnPos = Child(go.transform, "PlayerSpawnPos").transform;
        Scenes.Set(tm, "objectForSound", go);
        Scenes.Set(tm, "explosionParticles", Child(go.transform, "ExplosionParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>());

        EggDrop = Child(Prefabs.transform, "UpgradeEgg", typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(WeaponPickUp));
        EggDrop.tag = TagsConstants.WEAPON_PICKUP_TAG;
        WeaponPickUp egg = EggDrop.GetComponent<WeaponPickUp>();
        egg.isEggDroppedFromPortal = true;
        egg.pickMeUpIndicator = Child(EggDrop.transform, "PickMeUp");
        egg.sparkles = Child(EggDrop.transform, "Sparkles");
        egg.lockObject = Child(EggDrop.transform, "Lock");
        egg.sprite = Child(EggDrop.transform, "Sprite", typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>();
        egg.rb = EggDrop.GetComponent<Rigidbody2D>();
        Scenes.Set(egg, "objectForSound", EggDrop);
        egg.circleCollider = EggDrop.GetComponent<CapsuleCollider2D>();
        egg.triggerCollider = Child(EggDrop.transform, "Trigger", typeof(CapsuleCollider2D)).GetComponent<CapsuleCollider2D>();
        tm.worldUpgradeDrops = new[]
        {
            new WorldUpgradeDrop { worldIdentifier = 1, upgradeDrops = new[] { EggDrop } },
            new WorldUpgradeDrop { worldIdentifier = 2, upgradeDrops = new[] { EggDrop } },
            new WorldUpgradeDrop { worldIdentifier = 3, upgradeDrops = new[] { EggDrop } },
        };
        tm.dropsAI = new GameObject[0];

        Kronit = Child(Prefabs.transform, "Kronit", typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(KronoBit));
        KronoBit bit = Kronit.GetComponent<KronoBit>();
        bit.value = 1;
        bit.moveSpeed = 10;
        bit.absorbDistanceTimeMachine = 5;
        bit.pickupDistance = 0.3f;
        Scenes.Set(bit, "objectForSound", Kronit);
    }

    private void BuildDuck()
    {
        Duck = Make<Duck>("Duck");
        GameObject go = Duck.gameObject;
        go.AddComponent<AIPath>();
        go.AddComponent<CircleCollider2D>();
        go.transform.position = new Vector3(5, 0, 0);
        go.GetComponent<AIPath>().maxSpeed = 6;
        Duck.aiPath = go.GetComponent<AIPath>();
        Duck.circleColliders2D = new[] { go.GetComponent<CircleCollider2D>() };
        Duck.followSpeed = 5;
        Duck.visuals = Child(go.transform, "Visuals");
        Duck.transitionAnimator = Duck.visuals.AddComponent<Animator>();
        GameObject[] looks = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            looks[i] = Child(Duck.visuals.transform, ((Duck.QuarkType)i).ToString(), typeof(SpriteRenderer), typeof(Animator));
        }
        Duck.normalVisuals = looks[0];
        Duck.discoVisuals = looks[1];
        Duck.rubberVisuals = looks[2];
        Duck.normalAnimator = looks[0].GetComponent<Animator>();
        Duck.discoAnimator = looks[1].GetComponent<Animator>();
        Duck.rubberAnimator = looks[2].GetComponent<Animator>();
        Duck.blackScreen = Child(go.transform, "BlackScreen");
        Duck.particleDisco = Child(go.transform, "ParticleDisco", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        Duck.particleRubber = Child(go.transform, "ParticleRubber", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        Duck.pickUpParticles = Child(go.transform, "PickUpParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        Duck.portalSpawnPos = Child(go.transform, "PortalSpawnPos");
        Duck.EnemySpawner = Child(Prefabs.transform, "EnemySpawner", typeof(endlessSpawner));
        endlessSpawner spawner = Duck.EnemySpawner.GetComponent<endlessSpawner>();
        spawner.Portalspawnee = Child(Prefabs.transform, "EnemyPortal");
        spawner.portalSpawnedLimit = 1;
        spawner.spawnPos = Child(spawner.transform, "SpawnPos");
        spawner.targetTransform = spawner.transform;
        Scenes.Set(Duck, "objectForSound", go);

        DuckFlashes flashes = go.AddComponent<DuckFlashes>();
        Scenes.Set(flashes, "m_sprites", Array.ConvertAll(looks, l => l.GetComponent<SpriteRenderer>()));
        Scenes.Set(flashes, "m_flashMaterial", new Material((Shader)null));
        Scenes.Set(flashes, "m_flashAnimationCurve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));
        Scenes.Set(flashes, "m_whiteAnimationCurve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));
        Scenes.Set(Duck, "m_duckFlashes", flashes);
    }

    public GameObject Prefab(string _name, params Type[] _components)
    {
        return Child(Prefabs.transform, _name, _components);
    }

    /// <summary>
    /// The goal reached as in play: the duck caught and brought to the machine, a kronit absorbed.
    /// </summary>
    public void ChargeMachine()
    {
        Vector3 portal = TimeMachine.transform.position;
        Duck.gameObject.SendMessage("OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Player.transform.position = portal + new Vector3(-2.5f, 0, 0);
        Duck.transform.position = portal + new Vector3(-2f, 0, 0);
        PlayerLoopHost.RunUntil(() => TimeMachine.SoulRangeIsActivated, 300);
        Object.Instantiate(Kronit, portal + new Vector3(0, 3, 0), Quaternion.identity);
        PlayerLoopHost.RunUntil(() => TimeMachine.isCharged, 600);
    }

    /// <summary>
    /// A disco (or rubber) flower with its duck spot.
    /// </summary>
    public DuckConverter AddFlower(Duck.QuarkType _type, Vector3 _position)
    {
        GameObject go = new GameObject("Flower", typeof(StudioEventEmitter), typeof(CircleCollider2D)) { tag = "DiscoFlower" };
        go.transform.position = _position;
        DuckConverter flower = go.AddComponent<DuckConverter>();
        Scenes.Set(flower, "quarkType", _type);
        Scenes.Set(flower, "_duckPosition", Child(go.transform, "DuckSpot"));
        return flower;
    }
}

public class J12_LevelGoalTests : GameTest
{
    private readonly List<string> m_loads = new List<string>();

    public J12_LevelGoalTests()
    {
        PlayerLoopHost.SceneLoaded += m_loads.Add;
    }

    private static void Touch(Component _receiver, Component _other, string _message = "OnTriggerEnter2D")
    {
        _receiver.gameObject.SendMessage(_message, _other.GetComponent<Collider2D>());
    }

    [Fact]
    public void DuckDeliveredAndMachineChargedWinsTheLevel()
    {
        Random.InitState(1);
        BootToMenu();
        GoalLevel level = GoalLevel.Load();
        Player player = level.Player;
        TimeMachine machine = level.TimeMachine;
        Vector3 portal = machine.transform.position;
        PlayerLoopHost.RunFrames(120);

        Touch(level.Duck, player);
        Assert.Same(level.Duck, player.followingDuck);
        Assert.True(OffScreenTarget.Instance.duckTarget.obtained);
        Assert.True(PlayerLoopHost.RunUntil(() => GameObject.Find("EnemyPortal(Clone)") != null, 180));

        // The player brings the duck near the machine (pathing is inert here: both are placed).
        player.transform.position = portal + new Vector3(-2.5f, 0, 0);
        level.Duck.transform.position = portal + new Vector3(-2f, 0, 0);
        Assert.True(PlayerLoopHost.RunUntil(() => machine.SoulRangeIsActivated, 300));
        Assert.True(machine.duckReturned);
        Assert.True(OffScreenTarget.Instance.portalTarget.obtained);

        Object.Instantiate(level.Kronit, portal + new Vector3(0, 3, 0), Quaternion.identity);
        Assert.True(PlayerLoopHost.RunUntil(() => machine.isCharged, 600));
        Assert.False(level.Duck.gameObject.activeSelf);
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_RUN_DUCKSSAVED));
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_RUN_KRONITSCOLLECTED));

        // The machine drops the world's egg; the player grabs it and picks a card.
        WeaponPickUp egg = null;
        Assert.True(PlayerLoopHost.RunUntil(() => (egg = Object.FindObjectOfType<WeaponPickUp>()) != null, 120));
        PlayerLoopHost.RunFrames(60);
        Touch(machine, player, "OnTriggerStay2D");
        Assert.False(TimeMachine.warping);
        Touch(player, egg);
        Assert.True(level.PickUI.gameObject.activeSelf);
        PlayerLoopHost.RunFrame();
        level.PickUI.upgradeCard1.cardBtn.onClick.Invoke();

        PlayerLoopHost.RunFrames(60);
        Touch(machine, player, "OnTriggerStay2D");
        Assert.True(PlayerLoopHost.RunUntil(() => m_loads.Contains(ProgressMapService.Instance.m_SceneName_ProgressMap), 300));
        Assert.Equal(ProgressMapService.LoadCommandType.Level, ProgressMapService.Instance.CommandType);
        Assert.Equal(2, ProgressMapService.Instance.AuxIndex);
        Assert.Equal(2, JourneyProgressionService.Instance.Level);
        Assert.Equal(1, GameSave.SaveService.LoadGameState().GetStatWithID(GameStateService.STAT_GLOBAL_DUCKSSAVED).value);
    }

    [Fact]
    public void FlowerTurnsTheDuckDiscoAndTheDiscoWorldIsNext()
    {
        Random.InitState(1);
        BootToMenu();
        GameStateService.Instance.ImpossibleModeActive = true;
        GoalLevel level = GoalLevel.Load();
        DuckConverter flower = level.AddFlower(Duck.QuarkType.Disco, new Vector3(8, 0, 0));
        PlayerLoopHost.RunFrames(120);
        Touch(level.Duck, level.Player);
        PlayerLoopHost.RunFrames(60);

        Touch(level.Duck, flower);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Player.canControlPlayer);
        Touch(level.Duck, flower);
        PlayerLoopHost.RunFrames(60);
        Assert.Equal(flower.GetDuckShadowPosition(), level.Duck.transform.position);
        Assert.True(PlayerLoopHost.RunUntil(() => Player.canControlPlayer, 200));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(Duck.QuarkType.Disco, level.Duck.currentType);
        Assert.True(level.Duck.discoVisuals.activeSelf && !level.Duck.normalVisuals.activeSelf);
        Assert.Equal(1, RuntimeManager.StartedEvents.Count(e => e.EndsWith("DiscoFlowerConvertsQuark")));

        // Impossible runs leave the drops: the machine lets the player through once they are out.
        level.ChargeMachine();
        Assert.Equal(level.TimeMachine.worldColors[1], level.TimeMachine.effectAnimation.GetComponent<SpriteRenderer>().color);
        Assert.True(PlayerLoopHost.RunUntil(() => level.TimeMachine.pufferTime, 200));
        Touch(level.TimeMachine, level.Player, "OnTriggerStay2D");
        Assert.True(PlayerLoopHost.RunUntil(() => m_loads.Contains(ProgressMapService.Instance.m_SceneName_ProgressMap), 300));
        Assert.Equal(2, JourneyProgressionService.Instance.WorldIdentifier);
        Assert.Contains(ProgressMapService.Instance.m_SceneName, WorldContainerService.Instance.containers[1].phases[0].levels);
    }

    [Fact]
    public void MachineDropsTheWorldsEggsAndBringsBackTheGrabbedOnes()
    {
        BootToMenu();
        GoalLevel level = GoalLevel.Load(3, 1, l =>
        {
            for (int world = 0; world < 3; world++)
            {
                GameObject egg = Object.Instantiate(l.EggDrop, l.Prefabs.transform);
                egg.name = "World" + (world + 1) + "Egg";
                egg.GetComponent<WeaponPickUp>().PickupTier = PickupTier.upgradeB1 + world;
                l.TimeMachine.worldUpgradeDrops[world].upgradeDrops = new[] { egg };
            }
        });
        WeaponPickUp grabbed = Object.Instantiate(level.EggDrop).GetComponent<WeaponPickUp>();
        grabbed.isEggDroppedFromPortal = false;
        PlayerLoopHost.RunFrames(120);
        Assert.Equal(PickupTier.upgradeB3, Assert.Single(PickupTrackerService.Instance.GetStatus()).tier);
        Touch(level.Player, grabbed);
        Assert.Contains(grabbed.gameObject, TimeMachine.grabbedEggs);

        level.ChargeMachine();
        PlayerLoopHost.RunFrame();
        Assert.Equal(new Vector3(1000, 1000, 0), grabbed.transform.position);
        WeaponPickUp drop = Assert.Single(Object.FindObjectsOfType<WeaponPickUp>(), p => p != grabbed);
        Assert.Equal("World3Egg(Clone)", drop.name);
        Assert.True(PlayerLoopHost.RunUntil(() => level.TimeMachine.upgradeDropped, 120));
        Assert.Equal(level.TimeMachine.transform.position, grabbed.transform.position);
        Assert.False(level.TimeMachine.upgradeDropWasPickedUp);
    }

    public enum WarpCase { Tutorial, WorldThreeBoss, WorldOneBoss, DemoCredits, CreditsUnlockingSurvival }

    [Theory]
    [InlineData(WarpCase.Tutorial)]
    [InlineData(WarpCase.WorldThreeBoss)]
    [InlineData(WarpCase.WorldOneBoss)]
    [InlineData(WarpCase.DemoCredits)]
    [InlineData(WarpCase.CreditsUnlockingSurvival)]
    public void WarpGoesWhereTheLevelKindLeads(WarpCase _case)
    {
        BootToMenu();
        bool unlockShown = false;
        JourneyProgressionService.Instance.newlyUnlockedSurvivalMode = _case == WarpCase.CreditsUnlockingSurvival;
        GoalLevel level = GoalLevel.Load(_case == WarpCase.WorldThreeBoss ? 3 : 1, _case == WarpCase.Tutorial ? 0 : 1, l =>
        {
            l.TimeMachine.tutorialLevel = l.Player.tutorial = _case == WarpCase.Tutorial;
            l.TimeMachine.bossLevel = _case == WarpCase.WorldThreeBoss || _case == WarpCase.WorldOneBoss;
            l.TimeMachine.creditsLevel = _case == WarpCase.DemoCredits || _case == WarpCase.CreditsUnlockingSurvival;
            l.TimeMachine.OnUnlockScene = new UnityEngine.Events.UnityEvent();
            l.TimeMachine.OnUnlockScene.AddListener(() => unlockShown = true);
        });
        PlayerLoopHost.RunFrames(10);
        GameStateService.Instance.EnemiesKilled(4);

        level.TimeMachine.StartCoroutine(level.TimeMachine.Warp());
        PlayerLoopHost.RunFrames(120);

        ProgressMapService map = ProgressMapService.Instance;
        int kills = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_ENEMIESKILLED);
        switch (_case)
        {
            case WarpCase.Tutorial:
                Assert.Equal((ProgressMapService.LoadCommandType.FirstLevel, WorldContainerService.Instance.containers[0].start, 1, 0), (map.CommandType, map.m_SceneName, map.AuxIndex, kills));
                break;
            case WarpCase.WorldThreeBoss:
                Assert.Equal((ProgressMapService.LoadCommandType.Ending, SceneConstants.SLIDES_ENDING), (map.CommandType, map.m_SceneName));
                break;
            case WarpCase.WorldOneBoss:
                Assert.Equal((ProgressMapService.LoadCommandType.Ending, "ThankYouScene"), (map.CommandType, map.m_SceneName));
                break;
            case WarpCase.DemoCredits:
                Assert.Equal((ProgressMapService.LoadCommandType.Ending, "DemoEndingScene", 3, true), (map.CommandType, map.m_SceneName, GameStateService.Instance.Lives, GameStateService.Instance.NewRun));
                break;
            case WarpCase.CreditsUnlockingSurvival:
                Assert.True(unlockShown);
                Assert.DoesNotContain(map.m_SceneName_ProgressMap, m_loads);
                Assert.False(JourneyProgressionService.Instance.newlyUnlockedSurvivalMode);
                return;
        }
        Assert.Contains(map.m_SceneName_ProgressMap, m_loads);
    }

    [Fact]
    public void SoulsCountOnlyForAReturnedDuckAndKronitsFillTheBarToTheGoal()
    {
        BootToMenu();
        GoalLevel level = GoalLevel.Load(1, 3);
        TimeMachine machine = level.TimeMachine;
        PlayerLoopHost.RunFrames(120);
        GameObject soulPrefab = level.Prefab("Soul", typeof(Soul));
        soulPrefab.GetComponent<Soul>().speed = 5;
        Soul early = Object.Instantiate(soulPrefab, machine.transform.position + Vector3.up, Quaternion.identity).GetComponent<Soul>();
        Assert.True(PlayerLoopHost.RunUntil(() => early == null, 120));
        Assert.Equal("3", machine.soulNeeded_bar.text);

        Touch(level.Duck, level.Player);
        level.Duck.transform.position = machine.transform.position + Vector3.left;
        Assert.True(PlayerLoopHost.RunUntil(() => machine.SoulRangeIsActivated, 120));
        Object.Instantiate(soulPrefab, machine.transform.position + Vector3.up, Quaternion.identity);
        PlayerLoopHost.RunFrames(60);
        Assert.Equal("1", machine.soulAbsorbed_bar.text);
        Assert.True(machine.soulBar.gameObject.activeSelf);

        level.Kronit.GetComponent<KronoBit>().value = 5;
        Object.Instantiate(level.Kronit, machine.transform.position + new Vector3(0, 3, 0), Quaternion.identity);
        Assert.True(PlayerLoopHost.RunUntil(() => machine.isCharged, 200));
        Assert.Equal("3", machine.soulAbsorbed_bar.text);
        Assert.Equal(1f, machine.soulBar.value);
        PlayerLoopHost.RunFrame();
        Assert.False(machine.soulBar.gameObject.activeSelf);
    }

    [Fact]
    public void FinalMachineTakesTheDuckAndStartsTheJourneyOver()
    {
        BootToMenu();
        GoalLevel level = GoalLevel.Load();
        GameObject go = new GameObject("FinalTimeMachine", typeof(BoxCollider2D));
        go.transform.position = new Vector3(-10, 0, 0);
        FinalTimeMachine final = go.AddComponent<FinalTimeMachine>();
        final.levelToUnlock = 4;
        PlayerLoopHost.RunFrames(120);
        Touch(level.Duck, level.Player);
        Touch(final, level.Player);
        Assert.Same(final.transform, level.Duck.followTarget);

        level.Duck.transform.position = go.transform.position;
        PlayerLoopHost.RunFrame();
        Assert.False(level.Duck.gameObject.activeSelf);
        Assert.Null(level.Player.followingDuck);
        Assert.Equal(4, PlayerPrefs.GetInt("levelAt"));
        Assert.Equal((ProgressMapService.LoadCommandType.FirstLevel, 1), (ProgressMapService.Instance.CommandType, JourneyProgressionService.Instance.Level));
        Assert.Equal(ProgressMapService.Instance.m_SceneName_ProgressMap, m_loads.Last());
    }
}
