using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level as the scene would hold it for the upgrade, pickup and QA jobs: the player with its
/// modes, gun and HUDs, the pause menu, the "LevelLoader" with the pick screen.
/// </summary>
internal static class UpgradeLevel
{
    public static GameObject Child(Transform _parent, string _name, bool _active = true)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent);
        go.SetActive(_active);
        return go;
    }

    /// <summary>
    /// A prefab: active itself (so its copies are) under a parked, inactive holder.
    /// </summary>
    public static GameObject Prefab(string _name)
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return Child(holder.transform, _name);
    }

    public static SpriteRenderer Sprite(GameObject _go)
    {
        SpriteRenderer sprite = _go.AddComponent<SpriteRenderer>();
        sprite.sharedMaterial = new Material((Shader)null);
        return sprite;
    }

    /// <summary>
    /// What a fresh start of the level holds: no eggs grabbed in an earlier level, a fixed seed,
    /// and the upgrade assets' duckling frames (art the data has no place for).
    /// </summary>
    public static void Prepare()
    {
        UnityEngine.Random.InitState(7);
        TimeMachine.grabbedEggs.Clear();
        foreach (Upgrade upgrade in UpgradeCollection.Instance.upgrades)
        {
            upgrade.ducklingSprites = Enumerable.Range(0, 4).Select(i => NewSprite(upgrade.uniqueID + i)).ToArray();
        }
    }

    public static string Errors()
    {
        return string.Join("\n----\n", PlayerLoopHost.Exceptions.Select(e => string.Join("\n", e.ToString().Split('\n').Take(4))));
    }

    /// <summary>
    /// The player and what its start looks for: camera, A*, off-screen target, timer, pickup
    /// tracker, frame stop, lives UI, weapon HUD, pause menu (with the world item row) and the
    /// upgrade HUD.
    /// </summary>
    public static Player BuildPlayer()
    {
        GameObject camera = new GameObject("MainCamera");
        camera.tag = "MainCamera";
        camera.AddComponent<cameraShake>();
        camera.AddComponent<Camera>();
        new GameObject("Astar").AddComponent<AstarPath>();
        OffScreenTarget offScreen = new GameObject("OffScreenTarget").AddComponent<OffScreenTarget>();
        offScreen.duckTarget = new Targets();
        offScreen.portalTarget = new Targets();
        new GameObject("TimerSystem").AddComponent<TimerSystem>();
        new GameObject("PickupTrackerService").AddComponent<PickupTrackerService>();

        GameObject bullet = Prefab("Bullet");
        bullet.AddComponent<BulletScript>();

        GameObject go = new GameObject("Player");
        go.SetActive(false);
        go.tag = TagsConstants.PLAYER_TAG;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        Player player = go.AddComponent<Player>();
        go.AddComponent<restartSceneScript>();
        PlayerAimGun gun = go.AddComponent<PlayerAimGun>();
        gun.bulletTypes = new[] { bullet, bullet, bullet };
        gun.rootPocketDuckinatorBullet = Child(go.transform, "DuckinatorRoot");
        gun.rootDefaultWeapon = Child(go.transform, "DefaultWeaponRoot");
        gun.riftWeapon = Child(go.transform, "RiftWeapon");
        gun.rootMiniDiscoBall = Child(go.transform, "DiscoRoot");
        Child(go.transform, "Aim");
        Sprite(Child(go.transform, "GunTransform"));
        Scenes.Set(gun, "GamepadAimCursor", Child(go.transform, "AimCursor"));

        player.pmDefault = Child(go.transform, "ModeDefault").AddComponent<PlayerModeDefault>();
        player.pmDefault.visuals = Child(go.transform, "Visuals");
        player.pmDefault.playerAimGunGameObject = Child(go.transform, "AimGunObject");
        player.pmDefault.groundedComp = Child(go.transform, "Grounded").AddComponent<groundedScript>();
        player.pmDefault.animator = player.pmDefault.visuals.AddComponent<Animator>();
        player.pmDefault.m_spriteRenderer = Sprite(player.pmDefault.visuals);
        player.pmDuck = Child(go.transform, "ModeDuck").AddComponent<PlayerModeDuck>();
        player.pmDuck.animator = player.pmDuck.gameObject.AddComponent<Animator>();
        player.pmDuck.m_spriteRenderer = Sprite(player.pmDuck.gameObject);
        player.pocketDuckComponent = Child(go.transform, "PocketDuck").AddComponent<PocketDuckComponent>();
        player.playerVisualsObject = player.pmDefault.visuals;
        player.deathFilter = Child(go.transform, "DeathFilter");
        player.teleportTrailGO = Child(go.transform, "TeleportTrail");
        player.introTeleportVFX = Child(go.transform, "IntroTeleport");
        player.outroTeleportVFX = Child(go.transform, "OutroTeleport");
        player.targetUpgradeFollow = Child(go.transform, "UpgradeFollow").transform;
        player.shieldSprite = Child(go.transform, "Shield", false);
        player.energyNumbersVFX = Child(go.transform, "EnergyNumbers").AddComponent<EnergyNumbersEffect>();
        Scenes.Set(player.energyNumbersVFX, "spawnPosition", player.energyNumbersVFX.transform);
        player.energyNumbersVFX.numberPlusPrefab = player.energyNumbersVFX.numberMinusPrefab = Prefab("EnergyNumber").AddComponent<DamageNumbersPro.DamageNumber>();
        player.energyNumbersVFX.numberPlusBigPrefab = player.energyNumbersVFX.numberMinusBigPrefab = player.energyNumbersVFX.numberPlusPrefab;
        player.PickUpShieldParticles = Child(go.transform, "ShieldParticles").AddComponent<ParticleSystem>();

        GameObject duckling = Prefab("Duckling");
        DucklingYoshiEgg ducklingEgg = duckling.AddComponent<DucklingYoshiEgg>();
        RendererSpriteAnimation ducklingAnimation = duckling.AddComponent<RendererSpriteAnimation>();
        ducklingAnimation.renderer = duckling.AddComponent<SpriteRenderer>();
        ducklingAnimation.sprites = new UnityEngine.Sprite[4];
        Scenes.Set(ducklingEgg, "ducklingSprite", ducklingAnimation.renderer);
        Scenes.Set(ducklingEgg, "animator", ducklingAnimation);
        player.duckling = duckling;

        go.SetActive(true);

        new GameObject("FrameStopManager").AddComponent<FrameStopManager>();
        GameObject lives = new GameObject("PlayerLivesUI");
        lives.SetActive(false);
        PlayerLivesUI livesUI = lives.AddComponent<PlayerLivesUI>();
        livesUI.entireHeartsUI = Child(lives.transform, "Hearts");
        livesUI.multipleHeartsUI = Child(lives.transform, "MultipleHearts", false);
        livesUI.livesText = livesUI.multipleHeartsUI.AddComponent<TextMeshProUGUI>();
        livesUI.multipleHeart = livesUI.multipleHeartsUI.AddComponent<HeartView>();
        livesUI.heartMultipleContainerView = livesUI.multipleHeartsUI.AddComponent<HeartContainerView>();
        livesUI.heartContainerView = livesUI.entireHeartsUI.AddComponent<HeartContainerView>();
        livesUI.heartArray = new HeartView[0];
        lives.SetActive(true);
        GameObject weapons = new GameObject("WeaponHUD");
        weapons.SetActive(false);
        WeaponView weaponView = weapons.AddComponent<WeaponView>();
        weaponView.glitchableImage = weapons.AddComponent<Image>();
        WeaponElementView normal = Child(weapons.transform, "Normal").AddComponent<WeaponElementView>();
        normal.weaponObject = normal.gameObject;
        normal.bullets = new BulletView[0];
        normal.weaponStates = new WeaponState[0];
        weaponView.weaponElements = new[] { normal };
        weapons.AddComponent<WeaponSwitchComponent>().weaponView = weaponView;
        weapons.SetActive(true);

        GameObject pause = new GameObject("PauseMenu");
        pause.SetActive(false);
        PauseMenu menu = pause.AddComponent<PauseMenu>();
        menu.pauseMenuView = pause.AddComponent<PauseMenuView>();
        menu.pauseMenuView.content = Child(pause.transform, "Content", false);
        menu.pauseMenuView.levelProgressView = Child(pause.transform, "LevelProgress", false);
        menu.pauseMenuView.settings = Child(pause.transform, "Settings", false).AddComponent<SettingsController>();
        BuildWorldItemsUI(menu.pauseMenuView.content.transform);
        pause.SetActive(true);

        BuildHud();
        return player;
    }

    /// <summary>
    /// The pause menu's row of world items, a finished and an unfinished look with piece icons
    /// per world.
    /// </summary>
    public static WorldItemsUI BuildWorldItemsUI(Transform _parent)
    {
        GameObject go = Child(_parent, "WorldItemsUI", false);
        WorldItemsUI ui = go.AddComponent<WorldItemsUI>();
        ui.m_worldItems = Enumerable.Range(1, 3).Select(w => new WorldItemsUIElement
        {
            m_ItemCompleted = Child(go.transform, "Complete" + w),
            m_ItemIncomplete = Child(go.transform, "Incomplete" + w),
            m_Shards = Enumerable.Range(0, 3).Select(i => Child(go.transform, "Shard" + w + i)).ToArray(),
            m_BossTokens = new[] { Child(go.transform, "Token" + w) }
        }).ToArray();
        go.SetActive(true);
        return ui;
    }

    public static UnityEngine.Sprite NewSprite(string _name)
    {
        UnityEngine.Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = _name;
        return sprite;
    }

    public static LocalizationComponent Text(Transform _parent, string _name)
    {
        GameObject go = Child(_parent, _name);
        LocalizationComponent text = go.AddComponent<LocalizationComponent>();
        text.m_Text = go.AddComponent<TextMeshProUGUI>();
        text.m_FontKey = LocalizationGlobals.FONT_NORMAL;
        return text;
    }

    /// <summary>
    /// The upgrade HUD with its pool of elements and the tooltip it shares with the pick screen.
    /// </summary>
    public static CanvasUpgradeHUD BuildHud()
    {
        GameObject canvas = new GameObject("CanvasUpgradeHUD");
        canvas.SetActive(false);
        CanvasUpgradeHUD hud = canvas.AddComponent<CanvasUpgradeHUD>();
        hud.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        hud.layoutGroup = canvas.AddComponent<GridLayoutGroup>();
        hud.menuOptions = new List<OnSelectableElement>();
        hud.upgradesPool = new List<UpgradeElementHUD>();

        GameObject tooltip = Child(canvas.transform, "Tooltip", false);
        hud.tooltipObject = tooltip.AddComponent<Tooltip>();
        Scenes.Set(hud.tooltipObject, "m_nameComp", Text(tooltip.transform, "Name"));
        Scenes.Set(hud.tooltipObject, "m_descriptionComp", Text(tooltip.transform, "Description"));
        Scenes.Set(hud.tooltipObject, "m_background", tooltip.AddComponent<Image>());

        TierElement[] tiers = Enum.GetValues<UpgradeTier>().Select(t => new TierElement { tier = t, sprite = NewSprite(t.ToString()) }).ToArray();
        for (int i = 0; i < UpgradeCollection.Instance.upgrades.Count; i++)
        {
            GameObject element = Child(canvas.transform, "Element" + i, false);
            UpgradeElementHUD hudElement = element.AddComponent<UpgradeElementHUD>();
            hudElement.stacks = element.AddComponent<TextMeshProUGUI>();
            hudElement.icon = element.AddComponent<Image>();
            hudElement.background = Child(element.transform, "Background").AddComponent<Image>();
            hudElement.button = element.AddComponent<Button>();
            hudElement.tierElements = tiers;
            hud.upgradesPool.Add(hudElement);
        }
        canvas.SetActive(true);
        return hud;
    }

    /// <summary>
    /// The "LevelLoader" with the manager, and the pick screen (two upgrade cards, the world
    /// card, the reroll button) whose card buttons click through to the card and its sound.
    /// </summary>
    public static PickAnUpgradeUI BuildPickScreen()
    {
        GameObject loader = new GameObject("LevelLoader");
        loader.tag = "LevelLoader";
        loader.AddComponent<RandomUpgradesManager>();
        RandomUpgradeSFX sfx = loader.AddComponent<RandomUpgradeSFX>();

        ShowTooltipForSeconds after = new GameObject("TooltipAfterPick").AddComponent<ShowTooltipForSeconds>();
        after.tooltipObject = UnityEngine.Object.FindObjectOfType<Tooltip>(true).gameObject;

        GameObject screen = new GameObject("PickAnUpgradeUI");
        screen.SetActive(false);
        PickAnUpgradeUI ui = screen.AddComponent<PickAnUpgradeUI>();
        ui.showTooltipForSeconds = after;
        ui.AmountRolls = Child(screen.transform, "Rolls").AddComponent<TextMeshProUGUI>();
        ui.rerollButton = Child(screen.transform, "Reroll");
        Button reroll = ui.rerollButton.AddComponent<Button>();
        reroll.onClick.AddListener(ui.Reroll);
        ui.rerollBtn = reroll;
        ui.upgradeCard1 = Card(screen.transform, "Card1", sfx);
        ui.upgradeCard2 = Card(screen.transform, "Card2", sfx);
        ui.worldCard = Card(screen.transform, "WorldCard", sfx);
        ui.upgradeCards = new[] { ui.upgradeCard1, ui.upgradeCard2 };
        ui.firstSelectedButton = ui.upgradeCard1.cardBtn.gameObject;
        return ui;
    }

    private static UpgradeCard Card(Transform _parent, string _name, RandomUpgradeSFX _sfx)
    {
        GameObject go = Child(_parent, _name);
        UpgradeCard card = go.AddComponent<UpgradeCard>();
        card.nameComp = Text(go.transform, "Name");
        card.descriptionComp = Text(go.transform, "Description");
        card.tier = Child(go.transform, "Tier").AddComponent<TextMeshProUGUI>();
        card.upgradeIcon = Child(go.transform, "Icon").AddComponent<Image>();
        card.worldItemIcon = Child(go.transform, "WorldItemIcon").AddComponent<Image>();
        card.BorderSpriteAnimator = Child(go.transform, "Border").AddComponent<Animator>();
        card.cardAnimator = go.AddComponent<Animator>();
        GameObject button = Child(go.transform, "Button");
        card.cardBtn = button.AddComponent<Button>();
        button.AddComponent<UpgradeCardButton>().upgradeCard = card;
        card.cardBtn.onClick.AddListener(() => _sfx.PlayTierSoundEffect(card));
        card.cardBtn.onClick.AddListener(card.OnCardClick);
        return card;
    }

    /// <summary>
    /// The world-1 card asset: its three pieces, offered for the world-1 boss tier.
    /// </summary>
    public static CardWorldItem WorldCard()
    {
        CardWorldItem card = ScriptableObject.CreateInstance<CardWorldItem>();
        card.world = Worlds.world1;
        card.pickupTier = PickupTier.upgradeB1;
        card.itemCards = Enumerable.Range(0, 3).Select(i => new ItemCard { sprite = NewSprite("piece" + i), hasAnim = i == 2 }).ToArray();
        return card;
    }

    /// <summary>
    /// An upgrade egg on the ground, as the egg prefab holds it.
    /// </summary>
    public static WeaponPickUp BuildEgg(Vector3 _position, bool _prefab = false)
    {
        GameObject go = _prefab ? Prefab("Egg") : new GameObject("Egg");
        go.SetActive(false);
        go.tag = TagsConstants.WEAPON_PICKUP_TAG;
        go.transform.position = _position;
        WeaponPickUp egg = go.AddComponent<WeaponPickUp>();
        egg.rb = go.AddComponent<Rigidbody2D>();
        egg.circleCollider = go.AddComponent<CapsuleCollider2D>();
        egg.triggerCollider = go.AddComponent<CapsuleCollider2D>();
        egg.sprite = Sprite(Child(go.transform, "Visual"));
        egg.sprite.gameObject.AddComponent<Animator>();
        egg.pickMeUpIndicator = Child(go.transform, "PickMeUp");
        egg.sparkles = Child(go.transform, "Sparkles");
        egg.lockObject = Child(go.transform, "Lock", false);
        egg.petrifiedParticles = Child(go.transform, "Petrified", false);
        egg.eggWithLegs = go.AddComponent<EggWithLegs>();
        egg.eggWithLegs.sprite = egg.sprite;
        egg.eggWithLegs.followSpeed = 2f;
        Scenes.Set(egg, "objectForSound", go);
        go.SetActive(true);
        return egg;
    }
}

public class J13_UpgradesTests : GameTest
{
    private Player m_player;
    private PickAnUpgradeUI m_pick;
    private CanvasUpgradeHUD m_hud;
    private RandomUpgradesManager m_manager;

    /// <summary>
    /// The menu booted (services and save loaded), then a level with the player, its HUDs and
    /// the pick screen, run until the player's late start has loaded the upgrades.
    /// </summary>
    private void BootToLevel(Action _beforeLevel = null)
    {
        BootToMenu();
        UpgradeLevel.Prepare();
        _beforeLevel?.Invoke();
        m_player = UpgradeLevel.BuildPlayer();
        m_hud = UnityEngine.Object.FindObjectOfType<CanvasUpgradeHUD>();
        m_pick = UpgradeLevel.BuildPickScreen();
        m_manager = UnityEngine.Object.FindObjectOfType<RandomUpgradesManager>();
        PlayerLoopHost.RunFrames(3);
    }

    private static void Touch(Component _receiver, Component _other)
    {
        _receiver.gameObject.SendMessage("OnTriggerEnter2D", _other.GetComponent<Collider2D>());
    }

    private HashSet<Upgrade> Offered()
    {
        return new HashSet<Upgrade>(new[] { m_pick.upgradeCard1, m_pick.upgradeCard2 }.Where(c => c.gameObject.activeSelf).Select(c => c.myUpgrade));
    }

    private static string TooltipKey(Tooltip _tooltip)
    {
        return ((LocalizationComponent)typeof(Tooltip).GetField("m_nameComp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_tooltip)).m_Key;
    }

    [Fact]
    public void EggGrabbedAtLevelEndOffersCardsAndThePickedOneIsStackedAndShown()
    {
        BootToLevel();
        WeaponPickUp egg = UpgradeLevel.BuildEgg(m_player.transform.position + Vector3.right);
        PlayerLoopHost.RunFrame();

        Touch(m_player, egg.triggerCollider);
        Assert.True(egg.eggWithLegs.isFollowing);
        Assert.False(egg.triggerCollider.enabled);

        WeaponPickUp.levelCompleted = true;
        Assert.True(PlayerLoopHost.RunUntil(() => egg.triggerCollider.enabled, 60), UpgradeLevel.Errors());
        Touch(m_player, egg.triggerCollider);

        Assert.True(m_pick.gameObject.activeSelf, UpgradeLevel.Errors());
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PauseMenu.GameIsPaused);
        Upgrade offered = m_pick.upgradeCard1.myUpgrade;
        Assert.Equal(2, Offered().Count);
        Assert.False(m_pick.worldCard.gameObject.activeSelf);

        PlayerLoopHost.RunFrame();
        m_pick.upgradeCard1.cardBtn.onClick.Invoke();
        PlayerLoopHost.RunFrame();

        Assert.False(m_pick.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, GameStateService.Instance.GetUpgradeStack(offered.upgradeIndex));
        Assert.Same(offered, m_hud.upgradesPool[0].myUpgrade);
        Assert.True(m_hud.upgradesPool[0].gameObject.activeSelf);
        Assert.False(m_hud.upgradesPool[1].gameObject.activeSelf);
        Assert.True(m_hud.tooltipObject.gameObject.activeSelf);
        Assert.Equal(offered.NameKey, TooltipKey(m_hud.tooltipObject));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DucklingYoshiEgg>());
        Assert.Contains("event:/Gameplay/Upgrades/Pick" + offered.tier + "TierCard", RuntimeManager.StartedEvents);
    }

    [Fact]
    public void EggLeftBehindLocksAtLevelEndAndAFollowingEggFadesNearEnemies()
    {
        BootToLevel();
        WeaponPickUp left = UpgradeLevel.BuildEgg(m_player.transform.position + Vector3.left * 5);
        WeaponPickUp follower = UpgradeLevel.BuildEgg(m_player.transform.position + Vector3.right);
        PlayerLoopHost.RunFrame();
        Touch(m_player, follower.triggerCollider);

        Player.enemyNearPlayer = true;
        PlayerLoopHost.RunFrame();
        Assert.Equal(follower.eggWithLegs.minAlpha, follower.sprite.color.a);
        Player.enemyNearPlayer = false;
        PlayerLoopHost.RunFrame();
        Assert.Equal(follower.eggWithLegs.maxAlpha, follower.sprite.color.a);

        WeaponPickUp.levelCompleted = true;
        PlayerLoopHost.RunFrame();
        Assert.True(left.locked);
        Assert.True(left.lockObject.activeSelf);
        Assert.Equal(RigidbodyType2D.Static, left.rb.bodyType);
        Assert.False(follower.locked);
    }

    [Fact]
    public void DrawSkipsUpgradesAtTheStackCapAndQueuedRequestsOpenInTurn()
    {
        BootToLevel();
        for (int i = 0; i < GameStateService.Instance.GetUpgradesCount(); i++)
        {
            GameStateService.Instance.SetUpgradeStack(i, i == 0 || i == 7 ? 3 : 4);
        }

        m_manager.RequestUpgrade(PickupTier.None);
        m_manager.RequestUpgrade(PickupTier.None);
        PlayerLoopHost.RunFrame();
        Upgrade giga = UpgradeCollection.Instance.upgrades[7];
        Assert.Equal(new HashSet<Upgrade> { UpgradeCollection.Instance.upgrades[0], giga }, Offered());
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_pick.upgradeCard2.cardBtn.gameObject);
        Assert.True(m_hud.tooltipObject.gameObject.activeSelf);
        Assert.Equal(m_pick.upgradeCard2.myUpgrade.NameKey, TooltipKey(m_hud.tooltipObject));
        Assert.Equal(m_pick.upgradeCard2.myUpgrade.NameKey, m_pick.upgradeCard2.nameComp.m_Key);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        Assert.False(m_hud.tooltipObject.gameObject.activeSelf);

        (m_pick.upgradeCard1.myUpgrade == giga ? m_pick.upgradeCard1 : m_pick.upgradeCard2).OnCardClick();

        Assert.Equal(4, GameStateService.Instance.GetUpgradeStack(7));
        Assert.True(m_pick.gameObject.activeSelf);
        Assert.Equal(new HashSet<Upgrade> { UpgradeCollection.Instance.upgrades[0] }, Offered());
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void CardsAreDrawnByTierWeight()
    {
        BootToLevel();
        m_manager.RequestUpgrade(PickupTier.None);
        Dictionary<UpgradeTier, int> drawn = Enum.GetValues<UpgradeTier>().ToDictionary(t => t, t => 0);
        for (int i = 0; i < 200; i++)
        {
            drawn[m_pick.upgradeCard1.myUpgrade.tier]++;
            drawn[m_pick.upgradeCard2.myUpgrade.tier]++;
            m_manager.Rerroll();
        }

        Assert.InRange(drawn[UpgradeTier.S], 10, 70);
        Assert.InRange(drawn[UpgradeTier.A], 80, 160);
        Assert.InRange(drawn[UpgradeTier.B], 200, 300);
    }

    [Fact]
    public void RerollSpendsAGamblerRollAndDrawsOtherCards()
    {
        BootToLevel(() => GameStateService.Instance.SetUpgradeStack(Player.upgradeIdx_25_GamblerDuck, 1));
        m_manager.RequestUpgrade(PickupTier.None);
        PlayerLoopHost.RunFrames(2);
        Assert.Equal("1", m_pick.AmountRolls.text);
        Assert.True(m_pick.rerollButton.activeSelf);
        HashSet<Upgrade> before = Offered();

        m_pick.rerollBtn.GetComponent<Button>().onClick.Invoke();

        Assert.Empty(before.Intersect(Offered()));
        Assert.Equal(2, Offered().Count);
        Assert.Equal("0", m_pick.AmountRolls.text);
        Assert.False(m_pick.rerollButton.activeSelf);
        Assert.Contains("event:/Gameplay/Upgrades/RerollUpgrade", RuntimeManager.StartedEvents);
    }

    [Fact]
    public void BossTierOffersTheWorldCardWhoseShardIsGivenAndImpossibleModeOffersOnlyIt()
    {
        BootToLevel();
        UpgradeCollection.Instance.worldCards = new[] { UpgradeLevel.WorldCard() };
        GameStateService.Instance.AddShardForID("world1");

        m_manager.RequestUpgrade(PickupTier.upgradeB1);
        PlayerLoopHost.RunFrame();
        Assert.True(m_pick.worldCard.gameObject.activeSelf);
        Assert.Equal(2, Offered().Count);
        Assert.Same(UpgradeCollection.Instance.worldCards[0].itemCards[1].sprite, m_pick.worldCard.worldItemIcon.sprite);
        m_pick.worldCard.cardBtn.onClick.Invoke();
        Assert.Equal(2, GameStateService.Instance.GetWorldItemStateWithID("world1").shards);
        Assert.Equal(0, Enumerable.Range(0, 29).Sum(GameStateService.Instance.GetUpgradeStack));
        Assert.False(m_hud.tooltipObject.gameObject.activeSelf);

        GameStateService.Instance.ImpossibleModeActive = true;
        m_manager.RequestUpgrade(PickupTier.upgradeB1);
        Assert.True(m_pick.worldCard.gameObject.activeSelf);
        Assert.Empty(Offered());
        m_pick.worldCard.OnCardClick();
        Assert.Equal(3, GameStateService.Instance.GetWorldItemStateWithID("world1").shards);

        m_manager.RequestUpgrade(PickupTier.upgradeB1);
        Assert.False(m_pick.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void HudListsOwnedUpgradesWithStacksAndTheirTooltipAndADucklingPerStack()
    {
        BootToLevel(() =>
        {
            GameStateService.Instance.SetUpgradeStack(Player.upgradeIdx_03_QuackAShield, 2);
            GameStateService.Instance.SetUpgradeStack(Player.upgradeIdx_07_GigaDuck, 1);
        });
        List<Upgrade> upgrades = UpgradeCollection.Instance.upgrades;

        Assert.Same(upgrades[3], m_hud.upgradesPool[0].myUpgrade);
        Assert.Equal("2", m_hud.upgradesPool[0].stacks.text);
        Assert.Same(upgrades[7], m_hud.upgradesPool[1].myUpgrade);
        Assert.Equal("", m_hud.upgradesPool[1].stacks.text);
        Assert.False(m_hud.upgradesPool[2].gameObject.activeSelf);
        Assert.Equal("A", m_hud.upgradesPool[0].background.sprite.name);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<DucklingYoshiEgg>().Length);

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_hud.upgradesPool[1].gameObject);
        Assert.True(m_hud.tooltipObject.gameObject.activeSelf);
        Assert.Equal(upgrades[7].NameKey, TooltipKey(m_hud.tooltipObject));
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        Assert.False(m_hud.tooltipObject.gameObject.activeSelf);

        m_player.AddUpgrade(upgrades[12]);
        Assert.Same(upgrades[3], m_hud.upgradesPool[0].myUpgrade);
        Assert.Same(upgrades[12], m_hud.upgradesPool[2].myUpgrade);
        Assert.True(m_hud.upgradesPool[2].gameObject.activeSelf);
    }

    [Fact]
    public void ShopSellsADropForPointsRaisingThePriceAndTheDropRequestsAnUpgrade()
    {
        BootToLevel();
        GameObject pointsObject = new GameObject("Points");
        pointsObject.tag = "pointsScriptObject";
        pointsObject.AddComponent<TextMeshProUGUI>();
        PointsScript points = pointsObject.AddComponent<PointsScript>();
        points.scoreValue = 200;
        Guck guck = new GameObject("Guck").AddComponent<Guck>();
        guck.price = 100;
        guck.priceText = UpgradeLevel.Child(guck.transform, "Price").AddComponent<TextMeshProUGUI>();
        guck.spawnPos = UpgradeLevel.Child(guck.transform, "SpawnPos");
        guck.buyingParticles = UpgradeLevel.Prefab("BuyingParticles");
        guck.dropCollection = new[] { new DropData { prefab = UpgradeLevel.BuildEgg(Vector3.zero, true).gameObject, probsWeight = 1 } };
        PlayerLoopHost.RunFrame();

        Touch(guck, m_player);
        Touch(guck, m_player);
        PlayerLoopHost.RunFrame();
        Assert.Equal(100, points.scoreValue);
        Assert.Equal(150, guck.price);
        Assert.Equal("150", guck.priceText.text);
        WeaponPickUp drop = UnityEngine.Object.FindObjectsOfType<WeaponPickUp>().Single();

        PlayerLoopHost.RunFrames(100);
        Touch(guck, m_player);
        Assert.Equal(100, points.scoreValue);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<WeaponPickUp>());

        Assert.True(drop.triggerCollider.enabled);
        Touch(m_player, drop);
        Assert.True(m_pick.gameObject.activeSelf);
        Assert.Equal(2, Offered().Count);
    }

    [Fact]
    public void CollectionScreenShowsUnlockedDucklingsAndTierProgress()
    {
        BootToLevel(() =>
        {
            foreach (Upgrade upgrade in UpgradeCollection.Instance.upgrades.Where(u => u.tier == UpgradeTier.S))
            {
                GameStateService.Instance.IncreaseStacks(upgrade.upgradeIndex);
            }
        });
        GameObject screen = new GameObject("DucklingProgressView");
        screen.SetActive(false);
        DucklingProgressView progress = screen.AddComponent<DucklingProgressView>();
        DucklingsPathContainer path = screen.AddComponent<DucklingsPathContainer>();
        path.nodes = new List<DucklingPathNode> { UpgradeLevel.Child(screen.transform, "Node").AddComponent<DucklingPathNode>() };
        progress.pathContainerA = progress.pathContainerB = progress.pathContainerS = path;
        List<DucklingNest> Nests(UpgradeTier _tier) => UpgradeCollection.Instance.upgrades.Where(u => u.tier == _tier).Select(u =>
        {
            DucklingNest nest = UpgradeLevel.Child(screen.transform, "Nest" + u.uniqueID).AddComponent<DucklingNest>();
            nest.activeGO = UpgradeLevel.Child(nest.transform, "Active", false);
            nest.inactiveGO = UpgradeLevel.Child(nest.transform, "Inactive");
            nest.animIdle = UpgradeLevel.Child(nest.activeGO.transform, "Idle").AddComponent<RendererSpriteAnimation>();
            nest.animFlying = UpgradeLevel.Child(nest.activeGO.transform, "Flying").AddComponent<RendererSpriteAnimation>();
            nest.animFlying.renderer = nest.animFlying.gameObject.AddComponent<SpriteRenderer>();
            nest.movablePivot = nest.activeGO.transform;
            return nest;
        }).ToList();
        progress.ducklingsA = Nests(UpgradeTier.A);
        progress.ducklingsB = Nests(UpgradeTier.B);
        progress.ducklingsS = Nests(UpgradeTier.S);
        DucklingTierView[] tiers = new[] { UpgradeTier.S, UpgradeTier.B }.Select(t =>
        {
            DucklingTierView view = UpgradeLevel.Child(screen.transform, "Tier" + t).AddComponent<DucklingTierView>();
            view.tier = t;
            view.progress = view.gameObject.AddComponent<TextMeshProUGUI>();
            view.filler = view.gameObject.AddComponent<Image>();
            view.OnTierComplete = new UnityEngine.Events.UnityEvent();
            return view;
        }).ToArray();
        int completed = 0;
        tiers[0].OnTierComplete.AddListener(() => completed++);
        tiers[1].OnTierComplete.AddListener(() => completed += 10);
        screen.SetActive(true);
        PlayerLoopHost.RunFrames(70);

        Assert.Equal("7/7", tiers[0].progress.text);
        Assert.Equal("3/10", tiers[1].progress.text);
        Assert.Equal(0.3f, tiers[1].filler.fillAmount, 3);
        Assert.Equal(1, completed);
        Assert.True(progress.ducklingsB[0].activeGO.activeSelf);
        Assert.Same(UpgradeCollection.Instance.upgrades[0].ducklingSprites[3], progress.ducklingsB[0].animIdle.sprites[1]);
        Assert.False(progress.ducklingsB[3].activeGO.activeSelf);
        Assert.True(progress.ducklingsB[3].inactiveGO.activeSelf == progress.ducklingsB[3].showInactiveDucklings);
        Assert.True(progress.ducklingsS.All(n => n.activeGO.activeSelf));
        Assert.False(progress.ducklingsA[0].activeGO.activeSelf);
    }
}
