using System;
using System.IO;
using System.Linq;
using FMODUnity;
using DamageNumbersPro;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level scene holding the player as the host would load it: camera, services of the level, the
/// player with its modes and gun, the HUD (lives, fuel, weapons, upgrades) and the stats popup.
/// Prefabs sit under an inactive holder, as assets are out of the scene.
/// </summary>
public class PlayerLevel
{
    public const string NAME = "Level_Player";

    public static PlayerLevel Current;

    public GameObject Prefabs;
    public Player Player;
    public PlayerAimGun Gun;
    public WeaponView Weapons;
    public PlayerLivesUI Lives;
    public StatsPopup Stats;
    public WeaponDefaultEnergyView EnergyView;

    /// <summary>
    /// Boots the services, loads the save (changed by _state if given) and loads the level; runs
    /// until the player's LateStart has run.
    /// </summary>
    public static PlayerLevel Load(string _saveFolder, Action<GameStateService> _state = null)
    {
        // Statics outlive the scenes; a fresh start has them false.
        PauseMenu.GameIsPaused = false;
        PauseMenu.pickingUpgrade = false;
        Scenes.Boot(_saveFolder);
        PlayerLoopHost.RunFrame();
        // The death capture is written under dataPath: keep it in the test's folder.
        Application.SetDataPath(_saveFolder);
        GameStateService.Instance.LoadGameState();
        _state?.Invoke(GameStateService.Instance);
        PlayerLoopHost.RegisterSceneHook(NAME, () =>
        {
            Current = new PlayerLevel();
            Current.Build();
        });
        SceneManager.LoadScene(NAME);
        PlayerLoopHost.RunFrames(3);
        return Current;
    }

    /// <summary>
    /// Raises an action of the project's input as a device would.
    /// </summary>
    public static void Input(string _action, InputActionPhase _phase, object _value = null)
    {
        Assert.True(UnityEngine.Object.FindObjectOfType<PlayerInput>().actions.FindAction(_action).Trigger(_phase, _value));
    }

    public static void Press(string _action, object _value = null)
    {
        Input(_action, InputActionPhase.Started, _value);
        Input(_action, InputActionPhase.Performed, _value);
    }

    public static void Release(string _action)
    {
        Input(_action, InputActionPhase.Canceled);
    }

    /// <summary>
    /// Something tagged _tag touches the player, as the physics would report it.
    /// </summary>
    public void Touch(string _tag)
    {
        GameObject other = new GameObject(_tag, typeof(BoxCollider2D)) { tag = _tag };
        Player.SendMessage("OnCollisionEnter2D", new Collision2D { collider = other.GetComponent<BoxCollider2D>() });
    }

    /// <summary>
    /// The ground check overlaps a platform.
    /// </summary>
    public void StandOnGround()
    {
        GameObject floor = new GameObject("Floor", typeof(BoxCollider2D)) { layer = Player.layerGround };
        Player.pmDefault.groundedComp.SendMessage("OnTriggerStay2D", floor.GetComponent<BoxCollider2D>());
    }

    private static GameObject Child(GameObject _parent, string _name, params Type[] _components)
    {
        GameObject go = new GameObject(_name, _components);
        go.transform.SetParent(_parent != null ? _parent.transform : null);
        return go;
    }

    private static T Add<T>(GameObject _parent, string _name) where T : Component
    {
        return Child(_parent, _name).AddComponent<T>();
    }

    private void Build()
    {
        Prefabs = new GameObject("Prefabs");
        Prefabs.SetActive(false);
        GameObject[] roots =
        {
            Add<EventSystem>(null, "EventSystem").gameObject,
            Camera(),
            Add<AstarPath>(null, "A*").gameObject,
            Add<FrameStopManager>(null, "FrameStopManager").gameObject,
            OffScreen(),
            BuildPlayer(),
            BuildHud(),
            BuildPauseMenu(),
        };
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    private static GameObject Camera()
    {
        Camera camera = Add<Camera>(null, "Main Camera");
        camera.tag = TagsConstants.MAIN_CAMERA_TAG;
        camera.gameObject.AddComponent<cameraShake>().camAnim = camera.gameObject.AddComponent<Animator>();
        return camera.gameObject;
    }

    private static GameObject OffScreen()
    {
        OffScreenTarget offScreen = Add<OffScreenTarget>(null, "OffScreenTarget");
        offScreen.duckTarget = new Targets { targetParticles = Add<ParticleSystem>(offScreen.gameObject, "DuckHint"), waitTime = 5 };
        offScreen.portalTarget = new Targets { targetParticles = Add<ParticleSystem>(offScreen.gameObject, "PortalHint"), waitTime = 5 };
        return offScreen.gameObject;
    }

    private GameObject BuildPlayer()
    {
        GameObject go = new GameObject("Player", typeof(Rigidbody2D), typeof(CircleCollider2D));
        go.tag = TagsConstants.PLAYER_TAG;
        go.SetActive(false);
        Player = go.AddComponent<Player>();
        Player.damageCooldown = 1f;
        Player.chanceToDropHeartOnDeath = 1f;
        Player.deathEffect = Child(Prefabs, "DeathEffect");
        Player.extraLifePickUp = Child(Prefabs, "ExtraLife");
        Player.shieldParticles = Child(Prefabs, "ShieldParticles");
        Player.ExplosionNoChain = Child(Prefabs, "ExplosionNoChain");
        Player.warpParticles = Child(Prefabs, "WarpParticles");
        Player.duckling = Child(Prefabs, "Duckling");
        Player.lightsaber = Child(go, "LightSaber");
        Player.lightsaber.SetActive(false);
        Player.shieldSprite = Child(go, "Shield");
        Player.shieldSprite.SetActive(false);
        Player.godModeShield = Child(go, "GodModeShield");
        Player.deathFilter = Child(go, "DeathFilter");
        Player.PickUpShieldParticles = Add<ParticleSystem>(go, "PickUpShieldParticles");
        Player.teleportTrailGO = Child(go, "TeleportTrail");
        Player.introTeleportVFX = Child(go, "IntroTeleport");
        Player.outroTeleportVFX = Child(go, "OutroTeleport");
        Player.energyNumbersVFX = Add<EnergyNumbersEffect>(go, "EnergyNumbers");
        Scenes.Set(Player.energyNumbersVFX, "spawnPosition", Player.energyNumbersVFX.transform);
        Player.energyNumbersVFX.numberPlusPrefab = Add<DamageNumber>(Prefabs, "Plus");
        Player.energyNumbersVFX.numberMinusPrefab = Add<DamageNumber>(Prefabs, "Minus");
        Player.energyNumbersVFX.numberPlusBigPrefab = Add<DamageNumber>(Prefabs, "PlusBig");
        Player.energyNumbersVFX.numberMinusBigPrefab = Add<DamageNumber>(Prefabs, "MinusBig");

        PlayerModeDefault pmDefault = go.AddComponent<PlayerModeDefault>();
        Player.pmDefault = pmDefault;
        pmDefault.visuals = Child(go, "Visuals", typeof(SpriteRenderer), typeof(Animator));
        pmDefault.animator = pmDefault.visuals.GetComponent<Animator>();
        pmDefault.m_spriteRenderer = pmDefault.visuals.GetComponent<SpriteRenderer>();
        pmDefault.m_spriteRenderer.sharedMaterial = new Material((Shader)null);
        pmDefault.groundedComp = Add<groundedScript>(go, "GroundCheck");
        pmDefault.groundedComp.platformsLayerMask = 1 << Player.layerGround;
        Player.playerVisualsObject = pmDefault.visuals;

        PlayerModeDuck pmDuck = go.AddComponent<PlayerModeDuck>();
        Player.pmDuck = pmDuck;
        pmDuck.visuals = Child(go, "DuckVisuals", typeof(SpriteRenderer), typeof(Animator));
        pmDuck.visuals.SetActive(false);
        pmDuck.animator = pmDuck.visuals.GetComponent<Animator>();
        pmDuck.m_spriteRenderer = pmDuck.visuals.GetComponent<SpriteRenderer>();
        pmDuck.m_spriteRenderer.sharedMaterial = new Material((Shader)null);
        pmDuck.groundedComp = pmDefault.groundedComp;
        pmDuck.kronoGlitchFilter = Child(go, "KronoGlitchFilter");
        Player.pocketDuckComponent = go.AddComponent<PocketDuckComponent>();
        go.AddComponent<restartSceneScript>();

        BuildGun(go);
        return go;
    }

    private void BuildGun(GameObject _player)
    {
        GameObject aim = Child(_player, "Aim");
        Player.pmDefault.playerAimGunGameObject = aim;
        Child(aim, "GunTransform", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null);
        Gun = _player.AddComponent<PlayerAimGun>();
        Gun.initialShootingCooldown = 0.2f;
        Gun.gigaLaserCost = 20;
        Gun.aimGunEndPointTransform = Child(aim, "GunEnd").transform;
        Gun.gunAnimator = aim.AddComponent<Animator>();
        Gun.gunTrail = Child(aim, "GunTrail");
        Gun.shootingParticles = Child(Prefabs, "ShootingParticles");
        Gun.gigaLaserParticleEffect = Add<ParticleSystem>(aim, "LaserTrail");
        Gun.explosiveBulletParticleEffect = Add<ParticleSystem>(aim, "ExplosiveTrail");
        Gun.gunSFXController = aim.AddComponent<PlayerGunSFXController>();
        Gun.rootDefaultWeapon = Child(aim, "DefaultWeapon");
        Gun.rootMiniDiscoBall = Child(aim, "MiniDiscoBall");
        Gun.rootPocketDuckinatorBullet = Child(aim, "PocketDuckinator");
        Gun.pocketDuckinatorEmpty = Child(Gun.rootPocketDuckinatorBullet, "Empty");
        Gun.pocketDuckinatorFull = Child(Gun.rootPocketDuckinatorBullet, "Full");
        Gun.riftWeapon = Child(aim, "RiftWeapon");
        Scenes.Set(Gun, "GamepadAimCursor", Child(aim, "GamepadAimCursor"));

        Gun.bulletTypes = new[]
        {
            Bullet("Bullet", TagsConstants.BULLET_TAG, 20),
            Bullet("GigaLaser", TagsConstants.BULLET_GIGA_LASER_TAG, 30),
            Bullet("ExplosiveBullet", TagsConstants.BULLET_TAG, 15),
        };

        Gun.bulletDiscoBall = Child(Prefabs, "MiniDiscoBall", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(DiscoBall));
        Gun.bulletDiscoBall.tag = TagsConstants.DISCOBALL_TAG;
        Gun.bulletDiscoBall.GetComponent<DiscoBall>().isABullet = true;
        Child(Gun.bulletDiscoBall, "Trigger", typeof(CircleCollider2D)).tag = TagsConstants.DISCOBALL_TRIGGER_TAG;

        Gun.bulletPocketDuckinator = Child(Prefabs, "PocketDuckinatorBullet", typeof(Rigidbody2D), typeof(CircleCollider2D));
        PocketDuckinatorBullet duckinator = Gun.bulletPocketDuckinator.AddComponent<PocketDuckinatorBullet>();
        duckinator.playerToDuckAnim = Animation(Gun.bulletPocketDuckinator, "PlayerToDuck");
        duckinator.duckToPlayerAnim = Animation(Gun.bulletPocketDuckinator, "DuckToPlayer");
        duckinator.breakEffect = Child(Prefabs, "BreakEffect");
    }

    private static RendererSpriteAnimation Animation(GameObject _parent, string _name)
    {
        RendererSpriteAnimation animation = Add<RendererSpriteAnimation>(_parent, _name);
        animation.renderer = animation.gameObject.AddComponent<SpriteRenderer>();
        animation.sprites = new Sprite[0];
        return animation;
    }

    private GameObject Bullet(string _name, string _tag, int _force)
    {
        GameObject bullet = Child(Prefabs, _name, typeof(Rigidbody2D), typeof(CircleCollider2D));
        bullet.tag = _tag;
        Scenes.Set(bullet.AddComponent<BulletScript>(), "shootForce", _force);
        return bullet;
    }

    private GameObject BuildHud()
    {
        GameObject hud = new GameObject("PlayerHud");
        hud.SetActive(false);
        hud.AddComponent<PlayerHud>();

        Lives = Add<PlayerLivesUI>(hud, "Lives");
        Lives.entireHeartsUI = Child(Lives.gameObject, "Hearts");
        Lives.multipleHeartsUI = Child(Lives.gameObject, "MultipleHearts");
        Lives.heartArray = Enumerable.Range(1, 3).Select(i => Heart(Lives.entireHeartsUI, i)).ToArray();
        Lives.heartContainerView = Container(Lives.entireHeartsUI);
        Lives.multipleHeart = Heart(Lives.multipleHeartsUI, 1);
        Lives.heartMultipleContainerView = Container(Lives.multipleHeartsUI);
        Lives.livesText = Add<TextMeshProUGUI>(Lives.multipleHeartsUI, "Count");

        CanvasUpgradeHUD upgrades = Add<CanvasUpgradeHUD>(hud, "Upgrades");
        upgrades.tooltipObject = Add<Tooltip>(upgrades.gameObject, "Tooltip");
        upgrades.curve = new AnimationCurve();
        upgrades.layoutGroup = upgrades.gameObject.AddComponent<GridLayoutGroup>();
        upgrades.upgradesPool = Enumerable.Range(0, 4).Select(_i => UpgradeElement(upgrades.gameObject)).ToList();
        upgrades.menuOptions = new System.Collections.Generic.List<OnSelectableElement>();

        Add<SlowMoFuelScript>(hud, "FuelSFX").energyText = Add<TextMeshProUGUI>(hud, "FuelText");
        EnergyView = Add<WeaponDefaultEnergyView>(hud, "EnergyView");
        EnergyView.filler = EnergyView.gameObject.AddComponent<Image>();
        EnergyView.fillerEdge = Add<RectTransform>(EnergyView.gameObject, "Edge");
        EnergyView.topPosition = 100;

        GameObject weaponsObject = Child(hud, "Weapons");
        Weapons = weaponsObject.AddComponent<WeaponView>();
        Weapons.glitchableImage = weaponsObject.AddComponent<Image>();
        WeaponElementView normal = Weapon(weaponsObject, WeaponType.Normal, Worlds.none);
        normal.bullets = Enum.GetValues(typeof(BulletType)).Cast<BulletType>()
            .Select(type => new BulletView { bullet = Child(normal.gameObject, type.ToString()), bulletType = type }).ToArray();
        Gun.playerWeaponView = normal;
        Weapons.weaponElements = new[]
        {
            normal,
            Weapon(weaponsObject, WeaponType.Rift, Worlds.world1),
            Weapon(weaponsObject, WeaponType.Disco, Worlds.world2),
            Weapon(weaponsObject, WeaponType.Duckinator, Worlds.world3),
        };
        weaponsObject.AddComponent<WeaponSwitchComponent>().weaponView = Weapons;

        Stats = Add<StatsPopup>(hud, "StatsPopup");
        Stats.gameObject.SetActive(false);
        Stats.m_Screenshot = Stats.gameObject.AddComponent<Image>();
        Stats.m_MainSelectButton = Child(Stats.gameObject, "ContinueButton");
        return hud;
    }

    private static GameObject BuildPauseMenu()
    {
        GameObject go = new GameObject("PauseMenu");
        go.SetActive(false);
        PauseMenu menu = go.AddComponent<PauseMenu>();
        menu.pauseMenuView = Add<PauseMenuView>(menu.gameObject, "View");
        menu.worldItemRiftSlasher = Child(menu.gameObject, "WorldItemRiftSlasher");
        menu.worldItemMiniDiscoBall = Child(menu.gameObject, "WorldItemMiniDiscoBall");
        menu.worldItemPocketDuckinator = Child(menu.gameObject, "WorldItemPocketDuckinator");
        foreach (Transform popup in menu.transform)
        {
            popup.gameObject.SetActive(popup.name == "View");
        }
        return go;
    }

    private static UpgradeElementHUD UpgradeElement(GameObject _parent)
    {
        UpgradeElementHUD element = Add<UpgradeElementHUD>(_parent, "UpgradeElement");
        element.stacks = Add<TextMeshProUGUI>(element.gameObject, "Stacks");
        element.background = element.gameObject.AddComponent<Image>();
        element.icon = Add<Image>(element.gameObject, "Icon");
        element.button = element.gameObject.AddComponent<Button>();
        element.tierElements = Enum.GetValues(typeof(UpgradeTier)).Cast<UpgradeTier>().Select(_tier => new TierElement { tier = _tier }).ToArray();
        element.gameObject.SetActive(false);
        return element;
    }

    private static HeartView Heart(GameObject _parent, int _life)
    {
        HeartView heart = Add<HeartView>(_parent, "Heart" + _life);
        Scenes.Set(heart, "m_lifeNumber", _life);
        Scenes.Set(heart, "m_fullHeart", Child(heart.gameObject, "Full"));
        Scenes.Set(heart, "m_emptyHeart", Child(heart.gameObject, "Empty"));
        return heart;
    }

    private static HeartContainerView Container(GameObject _parent)
    {
        HeartContainerView container = Add<HeartContainerView>(_parent, "Box");
        Scenes.Set(container, "m_box", Child(container.gameObject, "BoxImage"));
        Scenes.Set(container, "m_shield", Child(container.gameObject, "ShieldImage"));
        return container;
    }

    private static WeaponElementView Weapon(GameObject _parent, WeaponType _type, Worlds _world)
    {
        WeaponElementView element = Add<WeaponElementView>(_parent, _type.ToString());
        element.m_weaponType = _type;
        element.weaponId = _world;
        element.weaponObject = element.gameObject;
        element.bullets = new BulletView[0];
        element.weaponStates = new[]
        {
            new WeaponState { weaponObject = Child(element.gameObject, "Normal"), weaponState = EWeaponState.normal },
            new WeaponState { weaponObject = Child(element.gameObject, "StateOne"), weaponState = EWeaponState.stateOne },
        };
        return element;
    }
}

public class J9_PlayerTests : GameTest
{
    private static GameStateService State => GameStateService.Instance;

    /// <summary>
    /// A level of a run under way with _lives left; the damage cooldown of the first second is over.
    /// </summary>
    private PlayerLevel LoadRun(int _lives, Action<GameStateService> _state = null)
    {
        PlayerLevel level = PlayerLevel.Load(m_saveFolder, _s =>
        {
            _s.NewRun = false;
            _s.Lives = _lives;
            _state?.Invoke(_s);
        });
        PlayerLoopHost.RunFrames(90);
        return level;
    }

    [Fact]
    public void HitOnTheLastLifeEndsTheRunWithItsStatsSaved()
    {
        PlayerLevel level = LoadRun(1);

        level.Touch(TagsConstants.ENEMY_TAG);
        PlayerLoopHost.RunFrame();

        Assert.True(Player.dead);
        Assert.Equal(0, State.Lives);
        Assert.True(File.Exists(Path.Combine(m_saveFolder, ScreenCaptureService.FILENAME)));
        PlayerLoopHost.RunFrames(150);
        Assert.True(level.Stats.gameObject.activeSelf);
        Assert.True(level.Stats.m_Screenshot.enabled);
        GameState saved = GameSave.SaveService.LoadGameState();
        Assert.True(saved.newRun);
        Assert.Equal(3, saved.lives);
        Assert.Equal(1, saved.GetStatWithID(GameStateService.STAT_RUN_LIVESLOST).value);
        Assert.Equal(1, saved.GetStatWithID(GameStateService.STAT_GLOBAL_LIVESLOST).value);
    }

    [Fact]
    public void LostLifeRestartsTheLevelWithTheDroppedHeart()
    {
        PlayerLevel level = LoadRun(2);
        level.Player.transform.position = new Vector3(4, 1, 0);

        level.Touch(TagsConstants.LAVA_TAG);
        PlayerLoopHost.RunFrames(150);

        PlayerLevel restarted = PlayerLevel.Current;
        Assert.NotSame(level, restarted);
        Assert.False(Player.dead);
        Assert.True(Player.canControlPlayer);
        Assert.Equal(1, State.Lives);
        Assert.Equal(new[] { true, false, false }, restarted.Lives.heartArray.Select(_h => _h.IsFull));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), _t => _t.name == "ExtraLife(Clone)" && _t.position == new Vector3(4, 1, 0));
        Assert.False(File.Exists(Path.Combine(m_saveFolder, ScreenCaptureService.FILENAME)));
    }

    [Fact]
    public void LastLifeLostInTheLabGoesBackToTheHub()
    {
        PlayerLevel level = LoadRun(1);
        level.Player.isInLabWorld = true;

        level.Touch(TagsConstants.BOSS_TAG);
        PlayerLoopHost.RunFrames(150);

        Assert.False(level.Stats.gameObject.activeSelf);
        Assert.Equal(SceneConstants.SPECIAL_HUB, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ShieldTakesOneHitAndCheatGodModeTakesAll()
    {
        PlayerLevel level = LoadRun(2);
        GameObject pickup = new GameObject("ShieldPickup", typeof(BoxCollider2D)) { tag = TagsConstants.SHIELD_PICKUP_TAG };
        level.Player.SendMessage("OnTriggerEnter2D", pickup.GetComponent<BoxCollider2D>());
        Assert.True(State.Shield);
        Assert.True(level.Lives.heartContainerView.ShieldShown);

        level.Touch(TagsConstants.ENEMY_TAG);
        Assert.Equal(1, level.Player.health);
        Assert.False(level.Player.shieldIsActive);
        Assert.False(level.Lives.heartContainerView.ShieldShown);
        Assert.Equal(0.05f, Time.timeScale);
        PlayerLoopHost.RunFrames(90);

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
        PlayerLevel level = LoadRun(3);
        State.SetUpgradeStack(Player.upgradeIdx_17_InvertGravity, 1);
        level.Player.RefreshUpgrades();
        Rigidbody2D body = level.Player.RigBody;

        PlayerLevel.Press("DuckMove", new Vector2(-1, 0));
        PlayerLoopHost.RunFrames(3);
        Assert.True(body.velocity.x < 0);
        Assert.False(level.Player.playerIsFacingRight);
        PlayerLevel.Release("DuckMove");

        level.StandOnGround();
        PlayerLoopHost.RunFrame();
        PlayerLevel.Press("Jump");
        Assert.Equal(13f, body.velocity.y);
        PlayerLevel.Release("Jump");
        Assert.Equal(6.5f, body.velocity.y);

        // In the air a jump flips gravity with the upgrade, and the flip costs fuel.
        level.Player.pmDefault.groundedComp.SendMessage("OnTriggerExit2D", (Collider2D)null);
        PlayerLoopHost.RunFrame();
        PlayerLevel.Press("Jump");
        Assert.True(level.Player.gravityInverted);
        Assert.Equal(9.81f, Physics2D.gravity.y);
        PlayerLoopHost.RunFrames(30);
        Assert.True(level.Player.fuelState.currentFuel < level.Player.fuelState.maxFuel);
        PlayerLevel.Press("Jump");
        PlayerLevel.Release("Jump");
        Assert.Equal(-9.81f, Physics2D.gravity.y);

        PlayerLevel.Press("Crouch");
        PlayerLoopHost.RunFrame();
        Assert.True(OneWayPlatform.pressingDown);
        PlayerLevel.Release("Crouch");
        PlayerLoopHost.RunFrame();
        Assert.False(OneWayPlatform.pressingDown);
    }

    [Fact]
    public void DashSpendsChargesThatComeBackOverTime()
    {
        PlayerLevel level = LoadRun(3);
        State.SetUpgradeStack(Player.upgradeIdx_20_DashCharges, 1);
        level.Player.RefreshUpgrades();
        Rigidbody2D body = level.Player.RigBody;
        PlayerLevel.Press("DuckMove", new Vector2(1, 0));
        PlayerLoopHost.RunFrame();

        PlayerLevel.Press("Dash");
        Assert.True(PlayerModeDefault.isDashing);
        Assert.Equal(new Vector2(25, 0), body.velocity);
        Assert.Equal(0, body.gravityScale);
        PlayerLoopHost.RunFrames(12);
        Assert.False(PlayerModeDefault.isDashing);
        Assert.Equal(1, body.gravityScale);

        PlayerLevel.Press("Dash");
        PlayerLoopHost.RunFrames(12);
        PlayerLevel.Press("Dash");
        Assert.False(PlayerModeDefault.isDashing);
        PlayerLoopHost.RunFrames(60);
        PlayerLevel.Press("Dash");
        Assert.True(PlayerModeDefault.isDashing);
    }

    [Fact]
    public void SlowMotionBurnsFuelUntilEmpty()
    {
        PlayerLevel level = LoadRun(3);
        PlayerFuelState fuel = level.Player.fuelState;

        PlayerLevel.Press("SlowDownTime");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(95, fuel.currentFuel);
        PlayerLoopHost.RunFrames(60);
        Assert.Equal(85, fuel.currentFuel);
        Assert.Equal(0.85f, level.EnergyView.filler.fillAmount, 3);
        PlayerLevel.Release("SlowDownTime");
        Assert.Equal(1f, Time.timeScale);

        PlayerLevel.Press("SlowDownTime");
        PlayerLoopHost.RunUntil(() => fuel.currentFuel == 0, 60 * 10);
        Assert.False(level.Player.IsUsingSlowMoPower);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("event:/Gameplay/SFX/Characters/Normal/NoEnergySlowMo", RuntimeManager.StartedEvents);
    }
}
