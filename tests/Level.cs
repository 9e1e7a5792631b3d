/*
 * Builds a playable level scene in code inside a test host, with no scene asset. Load registers a
 * hook for the scene name, and the hook builds every object while the roots are inactive. It then
 * runs the caller's _extra and wakes all roots together, so Awake sees fields that are already
 * wired. Build runs its parts in a fixed order because later parts read fields that earlier parts
 * set: the HUD uses the gun, the pick screen uses the HUD tooltip, and the goal parts use the
 * loader. The static Current links the hook, the Prefab helper and the caller. The helpers also
 * raise input actions and send physics messages so tests can drive play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DamageNumbersPro;
using FMODUnity;
using Localization;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A level scene as the host would load it: camera, services of the level, the player with its
/// modes and gun, the HUD (lives, fuel, weapons, upgrades), the pause menu, the stats popup and
/// the "LevelLoader" with the pick-an-upgrade screen. The survival scene adds its rounds, points,
/// shop and end popup; a goal level adds the time machine and the duck. Prefabs sit under an
/// inactive holder, as assets are out of the scene.
/// </summary>
public class Level
{
    /// <summary>
    /// Default scene for Load, also listed among the build scenes registered in Load.
    /// </summary>
    public const string NAME = "Level_1-1";

    /// <summary>
    /// Assigned inside the scene hook, so it holds the most recently built level; the Prefab and
    /// Egg(prefab) helpers read Prefabs from it.
    /// </summary>
    public static Level Current;

    /// <summary>
    /// Inactive holder: objects parented here do not wake, so they act as prefab assets that
    /// Instantiate copies from.
    /// </summary>
    public GameObject Prefabs;
    public Player Player;
    public PlayerAimGun Gun;
    public WeaponView Weapons;
    public PlayerLivesUI Lives;
    public WeaponDefaultEnergyView EnergyView;
    public CanvasUpgradeHUD Hud;
    public StatsPopup Stats;
    public EnemyCounter Counter;
    public RandomUpgradesManager Manager;
    public PickAnUpgradeUI PickUI;
    public TimeMachine TimeMachine;
    public Duck Duck;
    public GameObject Kronit;
    public GameObject EggDrop;

    /// <summary>
    /// Every object made through Root is added here; Load activates them together, in insertion
    /// order, after Build and _extra.
    /// </summary>
    private readonly List<GameObject> m_roots = new List<GameObject>();
    /// <summary>
    /// Set from Load's _goal argument; adds the time machine, duck and crossfade in Build.
    /// </summary>
    private bool m_goal;
    /// <summary>
    /// True only when the loaded scene is the survival scene; it also sets Player.isSurvivalMode.
    /// </summary>
    private bool m_survival;

    /// <summary>
    /// Loads _scene through the scene manager (services booted) and runs its first frames. The
    /// survival scene holds the survival parts; _goal adds the time machine and the duck. _extra
    /// sets inspector values before the objects wake.
    /// </summary>
    public static Level Load(string _scene = NAME, bool _goal = false, Action<Level> _extra = null)
    {
        // The upgrade assets' duckling frames (art the data has no place for); no eggs grabbed before.
        foreach (Upgrade upgrade in UpgradeCollection.Instance.upgrades)
        {
            // Four one-pixel sprites per upgrade, each named the upgrade's uniqueID followed by
            // the index 0 to 3, so every upgrade gets distinct duckling frames.
            upgrade.ducklingSprites = Enumerable.Range(0, 4).Select(i => NewSprite(upgrade.uniqueID + i)).ToArray();
        }
        // grabbedEggs is static, so eggs grabbed in an earlier load would otherwise carry over
        // into this one.
        TimeMachine.grabbedEggs.Clear();
        SceneManager.SetBuildScenes(Scenes.INTRO, SceneConstants.SPECIAL_MENU, SceneConstants.SPECIAL_HUB, NAME, SceneConstants.SPECIAL_SURVIVAL);
        // The lambda runs only when _scene is loaded, so the objects are created inside that
        // scene.
        PlayerLoopHost.RegisterSceneHook(_scene, () =>
        {
            // The new Level replaces Current before Build, which is required because Prefab() and
            // Egg(_, true) read Current.Prefabs during Build.
            Current = new Level { m_goal = _goal, m_survival = _scene == SceneConstants.SPECIAL_SURVIVAL };
            Current.Build();
            // Runs while all roots are still inactive, so inspector values it changes are in place
            // before any Awake or OnEnable.
            _extra?.Invoke(Current);
            // Roots wake in the order Root was called in Build; the player is therefore active
            // before the HUD, pause menu and goal objects.
            Current.m_roots.ForEach(r => r.SetActive(true));
        });
        // Loading triggers the hook registered above; after the three frames, Current is whatever
        // that hook built.
        SceneManager.LoadScene(_scene);
        // Three frames give Awake, Start and the first updates time to run before the test
        // inspects the level.
        PlayerLoopHost.RunFrames(3);
        return Current;
    }

    /// <summary>
    /// Starts a run in _world as the hub does and loads its _level-th level, or the tutorial for
    /// level 0, with the time machine and the duck.
    /// </summary>
    public static Level Run(int _world = 1, int _level = 1, Action<Level> _extra = null)
    {
        // Clears the journey first, so the GetNextLevel calls below start from a fresh run.
        JourneyProgressionService.Instance.ClearJourney();
        // With _level 0 the loop never runs and this tutorial scene is loaded.
        string scene = SceneConstants.SPECIAL_TUTORIAL;
        // Each call's result replaces the previous one, so for _level 2 the scene is the result of
        // the second GetNextLevel call for _world.
        for (int i = 0; i < _level; i++)
        {
            scene = JourneyProgressionService.Instance.GetNextLevel(_world);
        }
        // Run always loads with the goal parts, unlike a plain Load.
        return Load(scene, true, _extra);
    }

    #region Helpers
    /// <summary>
    /// Creates a named child holding the given components, in the order given; SpriteRenderer goes
    /// through Sprite so the renderer also gets a material.
    /// </summary>
    public static GameObject Child(Transform _parent, string _name, params Type[] _components)
    {
        // Parented first, so a prefab under the asleep holder does not wake.
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent);
        foreach (Type type in _components)
        {
            if (type == typeof(SpriteRenderer))
            {
                Sprite(go);
            }
            else
            {
                go.AddComponent(type);
            }
        }
        return go;
    }

    /// <summary>
    /// Same as the Transform overload, for callers that hold a GameObject.
    /// </summary>
    public static GameObject Child(GameObject _parent, string _name, params Type[] _components) => Child(_parent.transform, _name, _components);

    /// <summary>
    /// Component-free child whose own active state is set right away; used for parts that start
    /// hidden, such as the lock or the shield.
    /// </summary>
    public static GameObject Child(Transform _parent, string _name, bool _active)
    {
        GameObject go = Child(_parent, _name);
        go.SetActive(_active);
        return go;
    }

    /// <summary>
    /// Creates a child named _name and returns its new component of type T, so a wired field and
    /// its object come from one call.
    /// </summary>
    private static T Add<T>(GameObject _parent, string _name) where T : Component => Child(_parent, _name).AddComponent<T>();

    /// <summary>
    /// A prefab: active itself (so its copies are) under the scene's inactive holder.
    /// </summary>
    public static GameObject Prefab(string _name, params Type[] _components) => Child(Current.Prefabs, _name, _components);

    /// <summary>
    /// Every renderer made here gets its own new Material built from a null shader, and the sprite
    /// field is left unset.
    /// </summary>
    public static SpriteRenderer Sprite(GameObject _go)
    {
        SpriteRenderer sprite = _go.AddComponent<SpriteRenderer>();
        sprite.sharedMaterial = new Material((Shader)null);
        return sprite;
    }

    /// <summary>
    /// A 1×1 texture covered by a full rect with a bottom-left pivot; only the name tells these
    /// sprites apart.
    /// </summary>
    public static Sprite NewSprite(string _name)
    {
        Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = _name;
        return sprite;
    }

    /// <summary>
    /// Localization component paired with a TextMeshProUGUI on the same object, using the normal
    /// font key; _key stays null unless the caller passes one.
    /// </summary>
    public static LocalizationComponent Text(GameObject _parent, string _name, string _key = null)
    {
        LocalizationComponent text = Add<LocalizationComponent>(_parent, _name);
        text.m_Text = text.gameObject.AddComponent<TextMeshProUGUI>();
        text.m_Key = _key;
        text.m_FontKey = LocalizationGlobals.FONT_NORMAL;
        return text;
    }

    /// <summary>
    /// Joins the exceptions the host has captured, each cut to its first four lines and separated
    /// by a "----" line, for use in assertion messages.
    /// </summary>
    public static string Errors()
    {
        return string.Join("\n----\n", PlayerLoopHost.Exceptions.Select(e => string.Join("\n", e.ToString().Split('\n').Take(4))));
    }

    /// <summary>
    /// Raises an action of the project's input as a device would.
    /// </summary>
    private static void Input(string _action, InputActionPhase _phase, object _value = null)
    {
        // Uses the first PlayerInput found in the scene and looks up the action by name; the
        // assertion fails the test when Trigger returns false.
        Assert.True(Object.FindObjectOfType<PlayerInput>().actions.FindAction(_action).Trigger(_phase, _value));
    }

    public static void Press(string _action, object _value = null)
    {
        // Started is followed by Performed with the same value, the phase order a button press
        // goes through.
        Input(_action, InputActionPhase.Started, _value);
        Input(_action, InputActionPhase.Performed, _value);
    }

    /// <summary>
    /// Canceled carries no value.
    /// </summary>
    public static void Release(string _action) => Input(_action, InputActionPhase.Canceled);

    /// <summary>
    /// Something tagged _tag touches the player, as the physics would report it.
    /// </summary>
    public void Touch(string _tag)
    {
        // A fresh object is created on every call and stays in the scene; _tag must be a tag the
        // project defines.
        GameObject other = new GameObject(_tag, typeof(BoxCollider2D)) { tag = _tag };
        // SendMessage reaches every behaviour on the player's object; the collision carries only
        // the new object's collider.
        Player.SendMessage("OnCollisionEnter2D", new Collision2D { collider = other.GetComponent<BoxCollider2D>() });
    }

    /// <summary>
    /// The ground check overlaps a platform.
    /// </summary>
    public void StandOnGround()
    {
        // The floor uses Player.layerGround, the layer in the ground check's mask (1 <<
        // layerGround, so layer 8 gives mask 256), so the grounded test accepts it.
        GameObject floor = new GameObject("Floor", typeof(BoxCollider2D)) { layer = Player.layerGround };
        // The message goes to the ground check object shared by the default and duck modes.
        Player.pmDefault.groundedComp.SendMessage("OnTriggerStay2D", floor.GetComponent<BoxCollider2D>());
    }

    /// <summary>
    /// The goal reached as in play: the duck caught and brought to the machine, a kronit absorbed.
    /// </summary>
    public void ChargeMachine()
    {
        // Needs a goal level: TimeMachine, Duck and Kronit are only built when _goal is set.
        Vector3 portal = TimeMachine.transform.position;
        // The duck's trigger sees the player's collider, which is how the player grabs it in play.
        Duck.gameObject.SendMessage("OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        // With the machine at (20,0,0), the player is placed at (17.5,0,0) and the duck at
        // (18,0,0), just left of the machine.
        Player.transform.position = portal + new Vector3(-2.5f, 0, 0);
        Duck.transform.position = portal + new Vector3(-2f, 0, 0);
        // Runs up to 300 frames, waiting for the machine to report its soul range as active.
        PlayerLoopHost.RunUntil(() => TimeMachine.SoulRangeIsActivated, 300);
        // The kronit copy appears at (20,3,0), three units above the machine and within the bit's
        // absorb distance of 5 set in BuildTimeMachine.
        Object.Instantiate(Kronit, portal + new Vector3(0, 3, 0), Quaternion.identity);
        // Runs up to 600 frames, waiting for the machine to report that it is charged.
        PlayerLoopHost.RunUntil(() => TimeMachine.isCharged, 600);
    }

    /// <summary>
    /// A disco (or rubber) flower with its duck spot.
    /// </summary>
    public static DuckConverter AddFlower(Duck.QuarkType _type, Vector3 _position)
    {
        // Tagged "DiscoFlower"; the emitter and collider are added with the object, before
        // DuckConverter.
        GameObject go = new GameObject("Flower", typeof(StudioEventEmitter), typeof(CircleCollider2D)) { tag = "DiscoFlower" };
        go.transform.position = _position;
        DuckConverter flower = go.AddComponent<DuckConverter>();
        // quarkType picks between the disco and rubber kinds; it and the duck spot are set through
        // Scenes.Set by field name.
        Scenes.Set(flower, "quarkType", _type);
        Scenes.Set(flower, "_duckPosition", Child(go, "DuckSpot"));
        return flower;
    }

    /// <summary>
    /// An upgrade egg on the ground (or a prefab), as the egg prefab holds it.
    /// </summary>
    public static WeaponPickUp Egg(Vector3 _position, bool _prefab = false)
    {
        // The prefab variant goes under Current.Prefabs and so needs a built level; the plain
        // variant is a scene object.
        GameObject go = _prefab ? Prefab("Egg") : new GameObject("Egg");
        // Kept inactive while its parts are wired, so WeaponPickUp and EggWithLegs wake at the end
        // with every field set.
        go.SetActive(false);
        go.tag = TagsConstants.WEAPON_PICKUP_TAG;
        go.transform.position = _position;
        WeaponPickUp egg = go.AddComponent<WeaponPickUp>();
        egg.rb = go.AddComponent<Rigidbody2D>();
        egg.circleCollider = go.AddComponent<CapsuleCollider2D>();
        egg.triggerCollider = go.AddComponent<CapsuleCollider2D>();
        // The visual renderer is shared by the pickup and by EggWithLegs.
        egg.sprite = Child(go, "Visual", typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>();
        egg.pickMeUpIndicator = Child(go, "PickMeUp");
        egg.sparkles = Child(go, "Sparkles");
        // Lock and petrified effects start hidden.
        egg.lockObject = Child(go.transform, "Lock", false);
        egg.petrifiedParticles = Child(go.transform, "Petrified", false);
        egg.eggWithLegs = go.AddComponent<EggWithLegs>();
        egg.eggWithLegs.sprite = egg.sprite;
        egg.eggWithLegs.followSpeed = 2f;
        Scenes.Set(egg, "objectForSound", go);
        // For the prefab variant this only sets activeSelf; the egg stays asleep under the
        // inactive holder while its copies start active.
        go.SetActive(true);
        return egg;
    }
    #endregion

    /// <summary>
    /// A scene root, kept asleep until the whole scene is built.
    /// </summary>
    public GameObject Root(string _name, params Type[] _components)
    {
        // Starts inactive and is activated by Load after the whole scene and _extra are done.
        GameObject go = Asleep(_name);
        m_roots.Add(go);
        // Components are added while the root is inactive, so none of them wakes before the rest
        // of the scene exists.
        Array.ForEach(_components, t => go.AddComponent(t));
        return go;
    }

    private static GameObject Asleep(string _name)
    {
        GameObject go = new GameObject(_name);
        go.SetActive(false);
        return go;
    }

    private void Build()
    {
        // Created before anything else because the player, gun and goal parts place their prefabs
        // here.
        Prefabs = new GameObject("Prefabs");
        Prefabs.SetActive(false);
        Root("EventSystem", typeof(EventSystem));
        GameObject camera = Root("Main Camera", typeof(Camera));
        // Tagged as main camera; cameraShake gets the camera's own Animator.
        camera.tag = TagsConstants.MAIN_CAMERA_TAG;
        camera.AddComponent<cameraShake>().camAnim = camera.AddComponent<Animator>();
        Root("A*", typeof(AstarPath));
        Root("FrameStopManager", typeof(FrameStopManager));
        Root("ExplosionsQueue", typeof(ExplosionsQueue));
        // Skipped when an OffScreenTarget singleton is already alive, for example one kept from an
        // earlier load.
        if (!SingletonAsComponent<OffScreenTarget>.IsAlive)
        {
            OffScreenTarget offScreen = Root("OffScreenTarget").AddComponent<OffScreenTarget>();
            // Duck and portal hints each get their own particle child and a wait time of 5.
            offScreen.duckTarget = new Targets { targetParticles = Add<ParticleSystem>(offScreen.gameObject, "DuckHint"), waitTime = 5 };
            offScreen.portalTarget = new Targets { targetParticles = Add<ParticleSystem>(offScreen.gameObject, "PortalHint"), waitTime = 5 };
        }

        // The player wakes first: the time machine and the weapon switch look it up in Awake.
        BuildPlayer();
        // The HUD must follow the player: it assigns Gun.playerWeaponView, and Gun is created in
        // BuildPlayer.
        BuildHud();
        BuildPauseMenu();
        BuildStatsPopup();
        // Needs the HUD: the pick screen's tooltip timer points at Hud.tooltipObject.
        BuildPickScreen();
        if (m_survival)
        {
            // Survival reads Player and Gun, so it follows the player and HUD.
            BuildSurvival();
        }
        if (m_goal)
        {
            // The "LevelLoader" transition the time machine plays.
            Child(Counter.gameObject, "Crossfade", typeof(Animator));
            BuildTimeMachine();
            BuildDuck();
        }
    }

    #region Player
    private void BuildPlayer()
    {
        // Rigidbody2D and CircleCollider2D come with the root; Touch and ChargeMachine rely on the
        // collider being present.
        GameObject go = Root("Player", typeof(Rigidbody2D), typeof(CircleCollider2D));
        go.tag = TagsConstants.PLAYER_TAG;
        Player = go.AddComponent<Player>();
        Player.isSurvivalMode = m_survival;
        Player.damageCooldown = 1f;
        // A value of 1 gives full certainty to the heart-drop chance on death.
        Player.chanceToDropHeartOnDeath = 1f;
        // Death, extra-life, shield, explosion and warp effects go under the inactive holder so
        // they act as prefabs.
        Player.deathEffect = Child(Prefabs, "DeathEffect");
        Player.extraLifePickUp = Child(Prefabs, "ExtraLife");
        Player.shieldParticles = Child(Prefabs, "ShieldParticles");
        Player.ExplosionNoChain = Child(Prefabs, "ExplosionNoChain");
        Player.warpParticles = Child(Prefabs, "WarpParticles");
        // Light saber and shield sprite start hidden, unlike the other player children.
        Player.lightsaber = Child(go.transform, "LightSaber", false);
        Player.shieldSprite = Child(go.transform, "Shield", false);
        Player.godModeShield = Child(go, "GodModeShield");
        Player.deathFilter = Child(go, "DeathFilter");
        Player.PickUpShieldParticles = Add<ParticleSystem>(go, "PickUpShieldParticles");
        Player.teleportTrailGO = Child(go, "TeleportTrail");
        Player.introTeleportVFX = Child(go, "IntroTeleport");
        Player.outroTeleportVFX = Child(go, "OutroTeleport");
        Player.targetUpgradeFollow = Child(go, "UpgradeFollow").transform;
        Child(go, "FollowTargetObject");
        Player.energyNumbersVFX = Add<EnergyNumbersEffect>(go, "EnergyNumbers");
        // The spawn position is the numbers object's own transform.
        Scenes.Set(Player.energyNumbersVFX, "spawnPosition", Player.energyNumbersVFX.transform);
        // The four damage-number prefabs share the prefab holder.
        Player.energyNumbersVFX.numberPlusPrefab = Add<DamageNumber>(Prefabs, "Plus");
        Player.energyNumbersVFX.numberMinusPrefab = Add<DamageNumber>(Prefabs, "Minus");
        Player.energyNumbersVFX.numberPlusBigPrefab = Add<DamageNumber>(Prefabs, "PlusBig");
        Player.energyNumbersVFX.numberMinusBigPrefab = Add<DamageNumber>(Prefabs, "MinusBig");

        // Duckling prefab with four empty frame slots; its egg component gets the renderer, the
        // animation and the player's warp particles.
        GameObject duckling = Child(Prefabs, "Duckling");
        RendererSpriteAnimation ducklingAnimation = Animation(duckling);
        ducklingAnimation.sprites = new Sprite[4];
        DucklingYoshiEgg ducklingEgg = duckling.AddComponent<DucklingYoshiEgg>();
        Scenes.Set(ducklingEgg, "ducklingSprite", ducklingAnimation.renderer);
        Scenes.Set(ducklingEgg, "animator", ducklingAnimation);
        Scenes.Set(ducklingEgg, "warpParticles", Player.warpParticles);
        Player.duckling = duckling;

        // Default mode owns the visuals and the ground check; the duck mode set up below reuses
        // that ground check.
        PlayerModeDefault pmDefault = go.AddComponent<PlayerModeDefault>();
        Player.pmDefault = pmDefault;
        pmDefault.visuals = Child(go, "Visuals", typeof(SpriteRenderer), typeof(Animator));
        pmDefault.animator = pmDefault.visuals.GetComponent<Animator>();
        pmDefault.m_spriteRenderer = pmDefault.visuals.GetComponent<SpriteRenderer>();
        pmDefault.groundedComp = Add<groundedScript>(go, "GroundCheck");
        // Mask of the single ground layer; StandOnGround builds its floor on that layer.
        pmDefault.groundedComp.platformsLayerMask = 1 << Player.layerGround;
        Player.playerVisualsObject = pmDefault.visuals;

        PlayerModeDuck pmDuck = go.AddComponent<PlayerModeDuck>();
        Player.pmDuck = pmDuck;
        pmDuck.visuals = Child(go, "DuckVisuals", typeof(SpriteRenderer), typeof(Animator));
        // Duck visuals start hidden, so only the default visuals show at start.
        pmDuck.visuals.SetActive(false);
        pmDuck.animator = pmDuck.visuals.GetComponent<Animator>();
        pmDuck.m_spriteRenderer = pmDuck.visuals.GetComponent<SpriteRenderer>();
        // Both modes read the same ground check, so StandOnGround affects either mode.
        pmDuck.groundedComp = pmDefault.groundedComp;
        pmDuck.kronoGlitchFilter = Child(go, "KronoGlitchFilter");
        // Straight line from (0,0) to (1,1) with slope 1 at both keys, so the drag follows time
        // linearly.
        pmDuck.timeMachineDragCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        Player.pocketDuckComponent = go.AddComponent<PocketDuckComponent>();
        go.AddComponent<restartSceneScript>();

        BuildGun(go);
    }

    /// <summary>
    /// The gun lives on the player object; its visual parts hang under an "Aim" child, which the
    /// default mode also uses as its gun object.
    /// </summary>
    private void BuildGun(GameObject _player)
    {
        GameObject aim = Child(_player, "Aim");
        Player.pmDefault.playerAimGunGameObject = aim;
        Child(aim, "GunTransform", typeof(SpriteRenderer));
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

        // Three bullet prefabs with shoot forces 20, 30 and 15; the normal and explosive bullets
        // share the bullet tag.
        Gun.bulletTypes = new[]
        {
            Bullet("Bullet", TagsConstants.BULLET_TAG, 20),
            Bullet("GigaLaser", TagsConstants.BULLET_GIGA_LASER_TAG, 30),
            Bullet("ExplosiveBullet", TagsConstants.BULLET_TAG, 15),
        };

        // Disco ball prefab used as a bullet, with a separate trigger child carrying its own tag.
        Gun.bulletDiscoBall = Child(Prefabs, "MiniDiscoBall", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(DiscoBall));
        Gun.bulletDiscoBall.tag = TagsConstants.DISCOBALL_TAG;
        Gun.bulletDiscoBall.GetComponent<DiscoBall>().isABullet = true;
        Child(Gun.bulletDiscoBall, "Trigger", typeof(CircleCollider2D)).tag = TagsConstants.DISCOBALL_TRIGGER_TAG;

        // Duckinator bullet prefab, with the player-to-duck and duck-to-player animations and a
        // break effect prefab.
        Gun.bulletPocketDuckinator = Child(Prefabs, "PocketDuckinatorBullet", typeof(Rigidbody2D), typeof(CircleCollider2D));
        PocketDuckinatorBullet duckinator = Gun.bulletPocketDuckinator.AddComponent<PocketDuckinatorBullet>();
        duckinator.playerToDuckAnim = Animation(Child(Gun.bulletPocketDuckinator, "PlayerToDuck"));
        duckinator.duckToPlayerAnim = Animation(Child(Gun.bulletPocketDuckinator, "DuckToPlayer"));
        duckinator.breakEffect = Child(Prefabs, "BreakEffect");
    }

    /// <summary>
    /// Adds a sprite animation with its own renderer and an empty frame list.
    /// </summary>
    private static RendererSpriteAnimation Animation(GameObject _go)
    {
        RendererSpriteAnimation animation = _go.AddComponent<RendererSpriteAnimation>();
        animation.renderer = _go.AddComponent<SpriteRenderer>();
        animation.sprites = new Sprite[0];
        return animation;
    }

    /// <summary>
    /// Creates a physics bullet prefab; shootForce is set through Scenes.Set by field name.
    /// </summary>
    private GameObject Bullet(string _name, string _tag, int _force)
    {
        GameObject bullet = Child(Prefabs, _name, typeof(Rigidbody2D), typeof(CircleCollider2D));
        bullet.tag = _tag;
        Scenes.Set(bullet.AddComponent<BulletScript>(), "shootForce", _force);
        return bullet;
    }
    #endregion

    #region HUD
    private void BuildHud()
    {
        // All HUD parts hang under one PlayerHud root and wake with it.
        GameObject hud = Root("PlayerHud", typeof(PlayerHud));

        Lives = Add<PlayerLivesUI>(hud, "Lives");
        Lives.entireHeartsUI = Child(Lives.gameObject, "Hearts");
        Lives.multipleHeartsUI = Child(Lives.gameObject, "MultipleHearts");
        // Three hearts named Heart1 to Heart3 with life numbers 1 to 3, under the whole-hearts
        // group.
        Lives.heartArray = Enumerable.Range(1, 3).Select(i => Heart(Lives.entireHeartsUI, i)).ToArray();
        Lives.heartContainerView = Container(Lives.entireHeartsUI);
        // The multiple-hearts view has a single heart, numbered 1, and a count text.
        Lives.multipleHeart = Heart(Lives.multipleHeartsUI, 1);
        Lives.heartMultipleContainerView = Container(Lives.multipleHeartsUI);
        Lives.livesText = Add<TextMeshProUGUI>(Lives.multipleHeartsUI, "Count");

        // The upgrade HUD with an element per upgrade and the tooltip it shares with the pick screen.
        Hud = Add<CanvasUpgradeHUD>(hud, "Upgrades");
        Hud.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        Hud.layoutGroup = Hud.gameObject.AddComponent<GridLayoutGroup>();
        Hud.menuOptions = new List<OnSelectableElement>();
        GameObject tooltip = Child(Hud.transform, "Tooltip", false);
        Hud.tooltipObject = tooltip.AddComponent<Tooltip>();
        Scenes.Set(Hud.tooltipObject, "m_nameComp", Text(tooltip, "Name"));
        Scenes.Set(Hud.tooltipObject, "m_descriptionComp", Text(tooltip, "Description"));
        Scenes.Set(Hud.tooltipObject, "m_background", tooltip.AddComponent<Image>());
        // One tier element per UpgradeTier value; the same array is shared by every HUD element.
        TierElement[] tiers = Enum.GetValues<UpgradeTier>().Select(t => new TierElement { tier = t, sprite = NewSprite(t.ToString()) }).ToArray();
        // One hidden element per upgrade in the collection, ready to be shown when an upgrade is
        // owned.
        Hud.upgradesPool = UpgradeCollection.Instance.upgrades.Select(_u =>
        {
            GameObject element = Child(Hud.transform, "Element", false);
            UpgradeElementHUD hudElement = element.AddComponent<UpgradeElementHUD>();
            hudElement.stacks = element.AddComponent<TextMeshProUGUI>();
            hudElement.icon = element.AddComponent<Image>();
            hudElement.background = Add<Image>(element, "Background");
            hudElement.button = element.AddComponent<Button>();
            hudElement.tierElements = tiers;
            return hudElement;
        }).ToList();

        // Fuel sound object wired to a separate fuel text.
        Add<SlowMoFuelScript>(hud, "FuelSFX").energyText = Add<TextMeshProUGUI>(hud, "FuelText");
        EnergyView = Add<WeaponDefaultEnergyView>(hud, "EnergyView");
        EnergyView.filler = EnergyView.gameObject.AddComponent<Image>();
        EnergyView.fillerEdge = Add<RectTransform>(EnergyView.gameObject, "Edge");
        // Top position of the energy filler, set to 100.
        EnergyView.topPosition = 100;

        GameObject weaponsObject = Child(hud, "Weapons");
        Weapons = weaponsObject.AddComponent<WeaponView>();
        Weapons.glitchableImage = weaponsObject.AddComponent<Image>();
        WeaponElementView normal = Weapon(weaponsObject, WeaponType.Normal, Worlds.none);
        // Only the normal weapon gets bullet views, one per BulletType value; the others keep the
        // empty array from Weapon.
        normal.bullets = Enum.GetValues<BulletType>().Select(type => new BulletView { bullet = Child(normal.gameObject, type.ToString()), bulletType = type }).ToArray();
        // Links the player's gun to the normal weapon view; this is why Gun must exist before the
        // HUD is built.
        Gun.playerWeaponView = normal;
        // Each weapon is tied to a world: normal to none, rift to world 1, disco to world 2,
        // duckinator to world 3.
        Weapons.weaponElements = new[]
        {
            normal,
            Weapon(weaponsObject, WeaponType.Rift, Worlds.world1),
            Weapon(weaponsObject, WeaponType.Disco, Worlds.world2),
            Weapon(weaponsObject, WeaponType.Duckinator, Worlds.world3),
        };
        // The switch component is given the finished WeaponView, including all four elements.
        weaponsObject.AddComponent<WeaponSwitchComponent>().weaponView = Weapons;
    }

    private static HeartView Heart(GameObject _parent, int _life)
    {
        // Life number, full and empty parts are set through Scenes.Set by field name.
        HeartView heart = Add<HeartView>(_parent, "Heart" + _life);
        Scenes.Set(heart, "m_lifeNumber", _life);
        Scenes.Set(heart, "m_fullHeart", Child(heart.gameObject, "Full"));
        Scenes.Set(heart, "m_emptyHeart", Child(heart.gameObject, "Empty"));
        return heart;
    }

    private static HeartContainerView Container(GameObject _parent)
    {
        // Box and shield images for a heart group.
        HeartContainerView container = Add<HeartContainerView>(_parent, "Box");
        Scenes.Set(container, "m_box", Child(container.gameObject, "BoxImage"));
        Scenes.Set(container, "m_shield", Child(container.gameObject, "ShieldImage"));
        return container;
    }

    private static WeaponElementView Weapon(GameObject _parent, WeaponType _type, Worlds _world)
    {
        // The element is its own weapon object, with one child for each of its two states.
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
    #endregion

    #region Pause
    private void BuildPauseMenu()
    {
        // Pause menu root; the view's content starts hidden, so its buttons and panels stay asleep
        // until the menu opens.
        GameObject go = Root("PauseMenu");
        PauseMenuView view = Add<PauseMenuView>(go, "View");
        view.content = Child(view.transform, "Content", false);
        view.gamePadControls = Child(view.content, "GamepadControls");
        view.pcControls = Child(view.content, "PcControls");
        view.levelProgressView = Child(view.content, "LevelProgress");
        view.resumeButton = Add<Button>(view.content, "Resume");
        view.quitButton = Add<Button>(view.content, "Quit");
        view.worldItemBtnW1 = Add<Button>(view.content, "WorldItemW1");
        view.worldItemBtnW2 = Add<Button>(view.content, "WorldItemW2");
        view.worldItemBtnW3 = Add<Button>(view.content, "WorldItemW3");
        // Three world tooltips and three video popups, one per world.
        view.worldItemTooltipW1 = VideoTooltip(view.content, "TooltipW1");
        view.worldItemTooltipW2 = VideoTooltip(view.content, "TooltipW2");
        view.worldItemTooltipW3 = VideoTooltip(view.content, "TooltipW3");
        view.vPlayerPopupW1 = VideoPopup(view.gameObject, "VideoW1");
        view.vPlayerPopupW2 = VideoPopup(view.gameObject, "VideoW2");
        view.vPlayerPopupW3 = VideoPopup(view.gameObject, "VideoW3");
        view.settings = Settings(view.gameObject);

        // The row of world items, a finished and an unfinished look with piece icons per world.
        WorldItemsUI items = Add<WorldItemsUI>(view.content, "WorldItems");
        // Per world w from 1 to 3: complete and incomplete looks, three shards named "Shard" + w +
        // index (world 2, index 1 gives "Shard21") and one token.
        items.m_worldItems = Enumerable.Range(1, 3).Select(w => new WorldItemsUIElement
        {
            m_ItemCompleted = Child(items.gameObject, "Complete" + w),
            m_ItemIncomplete = Child(items.gameObject, "Incomplete" + w),
            m_Shards = Enumerable.Range(0, 3).Select(i => Child(items.gameObject, "Shard" + w + i)).ToArray(),
            m_BossTokens = new[] { Child(items.gameObject, "Token" + w) },
        }).ToArray();

        PauseMenu menu = go.AddComponent<PauseMenu>();
        menu.pauseMenuView = view;
        // Final demo popup and the three world item objects start hidden.
        menu.finalDemoPopUp = Child(go.transform, "FinalDemoPopUp", false).AddComponent<PopUp>();
        menu.worldItemRiftSlasher = Child(go.transform, "WorldItemRiftSlasher", false);
        menu.worldItemMiniDiscoBall = Child(go.transform, "WorldItemMiniDiscoBall", false);
        menu.worldItemPocketDuckinator = Child(go.transform, "WorldItemPocketDuckinator", false);

        PauseSignal signal = Add<PauseSignal>(go, "PauseSignal");
        // Fresh events, so pause and unpause listeners can be added.
        signal.OnPause = new UnityEngine.Events.UnityEvent();
        signal.OnUnpause = new UnityEngine.Events.UnityEvent();
        // Separate root whose controller holds a Cinemachine virtual camera child.
        GameObject vCam = Root("PauseVCam");
        Scenes.Set(vCam.AddComponent<PauseVCamController>(), "vCam", Add<Cinemachine.CinemachineVirtualCamera>(vCam, "VCam"));
    }

    private static VidepPlayerTooltip VideoTooltip(GameObject _parent, string _name)
    {
        VidepPlayerTooltip tooltip = Add<VidepPlayerTooltip>(_parent, _name);
        tooltip.context = Child(tooltip.gameObject, "Context");
        tooltip.vPlayer = tooltip.context.AddComponent<VideoPlayer>();
        // Clip named after the tooltip, with a length of 3 seconds.
        tooltip.vPlayer.clip = new VideoClip { name = _name, length = 3f };
        return tooltip;
    }

    /// <summary>
    /// A tutorial video popup, shut until shown: the video and the close button come with the intro.
    /// </summary>
    public static VideoPlayerPopup VideoPopup(GameObject _parent, string _name)
    {
        VideoPlayerPopup popup = Add<VideoPlayerPopup>(_parent, _name);
        popup.context = Child(popup.transform, "Context", false);
        popup.vPlayer = Child(popup.context.transform, "Video", false).AddComponent<VideoPlayer>();
        popup.vPlayer.clip = new VideoClip { name = _name, length = 3f };
        popup.animTutoIntro = Add<ScaleAnimation>(popup.context, "Intro");
        popup.animTutoOutro = Add<ScaleAnimation>(popup.context, "Outro");
        popup.closeBtnGO = Child(popup.context.transform, "Close", false);
        // Close button calls the popup's own close handler.
        popup.closeBtnGO.AddComponent<Button>().onClick.AddListener(popup.OnCloseButtonClick);
        popup.gamePadControls = Child(popup.context, "GamepadControls");
        popup.pcControls = Child(popup.context, "PcControls");
        // Deactivated last, after all wiring, so the popup stays shut until something shows it.
        popup.gameObject.SetActive(false);
        return popup;
    }

    private static SettingsController Settings(GameObject _parent)
    {
        // Settings panel starts hidden; the reset button, localized texts and confirmation popup
        // are set through Scenes.Set.
        GameObject go = Child(_parent.transform, "Settings", false);
        SettingsController settings = go.AddComponent<SettingsController>();
        settings.m_firstButton = Child(go, "FullscreenOnButton");
        settings.m_CloseButton = Child(go, "CloseButton");
        Scenes.Set(settings, "m_resetBtn", Add<Button>(go, "ResetButton"));
        Scenes.Set(settings, "fullscreenStatus", Text(go, "FullscreenStatus", "STG_On"));
        Scenes.Set(settings, "languageComp", Text(go, "Language", "STG_LanguageOptions"));
        // Empty array of confirmation texts.
        Scenes.Set(settings, "confirmationTexts", new LocalizationComponent[0]);
        Scenes.Set(settings, "m_confirmationPopUp", Child(go.transform, "ConfirmPopUp", false).AddComponent<SettingsConfirmPopUp>());
        return settings;
    }
    #endregion

    #region Popups
    private void BuildStatsPopup()
    {
        // Asleep until the run ends.
        Stats = Asleep("StatsPopup").AddComponent<StatsPopup>();
        Stats.m_Screenshot = Add<Image>(Stats.gameObject, "Screenshot");
        Stats.m_MainSelectButton = Child(Stats.gameObject, "Continue");
        // Each stat view reads the GameStateService stat whose id it is given.
        Stats.m_Stat_CurrentLevel = Stat(GameStateService.STAT_RUN_LEVELPROGRESS);
        Stats.m_Stat_HighestLevel = Stat(GameStateService.STAT_GLOBAL_LEVELPROGRESS);
        // The highest-level view switches to the impossible-mode key when that mode applies.
        Stats.m_Stat_HighestLevel.m_UseAlternativeIfImpossibleMode = true;
        Stats.m_Stat_HighestLevel.m_AlternativeKey = GameStateService.STAT_GLOBAL_IMPOSSIBLELEVELPROGRESS;
        Stats.m_Stat_BulletsShot = Stat(GameStateService.STAT_RUN_BULLETSSHOT);
        Stats.m_Stat_EnemiesDefeated = Stat(GameStateService.STAT_RUN_ENEMIESKILLED);
        // This view also tracks changes to the enemies-killed stat.
        Stats.m_Stat_EnemiesDefeated.m_SubscribeToChange = true;
        Stats.m_Stat_KronitsCollected = Stat(GameStateService.STAT_RUN_KRONITSCOLLECTED);
        // Inline graphic index 3 for the kronits stat.
        Stats.m_Stat_KronitsCollected.m_InlineGraphicIdx = 3;
        Stats.m_Stat_DucksSaved = Stat(GameStateService.STAT_RUN_DUCKSSAVED);
    }

    /// <summary>
    /// Parents under Stats, so it is only valid after Stats is assigned in BuildStatsPopup.
    /// </summary>
    private StatView Stat(string _id)
    {
        StatView view = Add<StatView>(Stats.gameObject, _id);
        view.m_OnStartStatId = _id;
        view.m_StatName = Text(view.gameObject, "Name");
        view.m_Stat_Value = Add<TextMeshProUGUI>(view.gameObject, "Value");
        return view;
    }

    /// <summary>
    /// The "LevelLoader" (enemy counter, upgrade manager) and the pick screen, asleep
    /// until an egg asks for an upgrade: two upgrade cards, the world card and the reroll button,
    /// whose card buttons click through to the card and its sound.
    /// </summary>
    private void BuildPickScreen()
    {
        // Counter, upgrade manager and upgrade sound share the one object tagged "LevelLoader".
        GameObject loader = Root("LevelLoader", typeof(EnemyCounter), typeof(RandomUpgradesManager), typeof(RandomUpgradeSFX));
        loader.tag = "LevelLoader";
        Counter = loader.GetComponent<EnemyCounter>();
        Manager = loader.GetComponent<RandomUpgradesManager>();
        RandomUpgradeSFX sfx = loader.GetComponent<RandomUpgradeSFX>();

        // A root that shows the shared HUD tooltip after a pick.
        ShowTooltipForSeconds after = Root("TooltipAfterPick").AddComponent<ShowTooltipForSeconds>();
        after.tooltipObject = Hud.tooltipObject.gameObject;

        // Not a root, so Load does not wake it.
        GameObject screen = Asleep("PickAnUpgradeUI");
        PickUI = screen.AddComponent<PickAnUpgradeUI>();
        PickUI.showTooltipForSeconds = after;
        PickUI.AmountRolls = Add<TextMeshProUGUI>(screen, "Rolls");
        PickUI.rerollButton = Child(screen, "Reroll");
        Button reroll = PickUI.rerollButton.AddComponent<Button>();
        // Reroll calls PickUI.Reroll through its button.
        reroll.onClick.AddListener(PickUI.Reroll);
        PickUI.rerollBtn = reroll;
        PickUI.upgradeCard1 = Card(screen, "Card1", sfx);
        PickUI.upgradeCard2 = Card(screen, "Card2", sfx);
        PickUI.worldCard = Card(screen, "WorldCard", sfx);
        // Only the two upgrade cards are in this array; the world card is held separately.
        PickUI.upgradeCards = new[] { PickUI.upgradeCard1, PickUI.upgradeCard2 };
        // The first card's button is the one selected first.
        PickUI.firstSelectedButton = PickUI.upgradeCard1.cardBtn.gameObject;
    }

    private static UpgradeCard Card(GameObject _parent, string _name, RandomUpgradeSFX _sfx)
    {
        UpgradeCard card = Add<UpgradeCard>(_parent, _name);
        GameObject go = card.gameObject;
        card.nameComp = Text(go, "Name");
        card.descriptionComp = Text(go, "Description");
        card.tier = Add<TextMeshProUGUI>(go, "Tier");
        card.upgradeIcon = Add<Image>(go, "Icon");
        card.worldItemIcon = Add<Image>(go, "WorldItemIcon");
        card.BorderSpriteAnimator = Add<Animator>(go, "Border");
        card.cardAnimator = go.AddComponent<Animator>();
        card.cardBtn = Add<Button>(go, "Button");
        card.cardBtn.gameObject.AddComponent<UpgradeCardButton>().upgradeCard = card;
        // Listeners are added in this order: the tier sound first, then the card's own click.
        card.cardBtn.onClick.AddListener(() => _sfx.PlayTierSoundEffect(card));
        card.cardBtn.onClick.AddListener(card.OnCardClick);
        return card;
    }

    /// <summary>
    /// Two core spawners driven by the rounds, the points counter, the shop (an armed duck, a
    /// shield) and the end popup.
    /// </summary>
    private void BuildSurvival()
    {
        // One portal prefab is shared by both core spawners.
        GameObject portal = Child(Prefabs, "Portal");
        endlessModeRounds rounds = Root("Rounds").AddComponent<endlessModeRounds>();
        rounds.roundText = Add<TextMeshProUGUI>(rounds.gameObject, "RoundText");
        rounds.CoreSpawners = new endlessSpawner[2];
        for (int i = 0; i < 2; i++)
        {
            endlessSpawner spawner = Add<endlessSpawner>(rounds.gameObject, "CoreSpawner" + i);
            // Each spawner is run by the rounds and can have up to 10 portals, one every 10
            // seconds, aimed at its own transform.
            spawner.controlledExternally = true;
            spawner.Portalspawnee = portal;
            spawner.portalSpawnedLimit = 10;
            spawner.SpawnPortalEveryXSeconds = 10;
            spawner.spawnPos = Child(spawner.gameObject, "SpawnPos");
            spawner.targetTransform = spawner.transform;
            rounds.CoreSpawners[i] = spawner;
        }
        // The player reaches the rounds and the points script through these fields.
        Player.endlessModeRoundsScript = rounds;

        GameObject points = Root("Points", typeof(TextMeshProUGUI));
        // Tagged so the points object can be looked up by tag.
        points.tag = "pointsScriptObject";
        Player.pointsScriptSurvivalMode = points.AddComponent<PointsScript>();

        // One particles prefab serves both the duck's shield pickup and the shield shop.
        GameObject shieldParticles = Child(Prefabs, "BuyingParticles");
        duckWithWeapon duck = Root("DuckWithWeapon", typeof(CircleCollider2D)).AddComponent<duckWithWeapon>();
        duck.survivalMode = true;
        duck.followSpeed = 5f;
        duck.canvas = Add<Canvas>(duck.gameObject, "PriceCanvas");
        duck.animator = duck.gameObject.AddComponent<Animator>();
        // The follow target is created under the player, so the duck follows the player.
        duck.FollowTargetObject = Child(Player.gameObject, "DuckFollowTarget");
        duck.shieldPickupSpawnee = shieldParticles;
        duck.laser = Child(duck.gameObject, "Laser");
        duck.duckSprite = Child(duck.gameObject, "Sprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        GameObject duckGun = Child(duck.gameObject, "Gun", typeof(SpriteRenderer));
        Child(duckGun, "Aim");
        duck.duckAimGun = duckGun.AddComponent<DuckAimGun>();
        duck.duckAimGun.gunAnimator = duckGun.AddComponent<Animator>();
        duck.duckAimGun.gunSprite = duckGun.GetComponent<SpriteRenderer>();
        duck.duckAimGun.aimGunEndPointTransform = Child(duckGun, "GunEnd").transform;
        duck.duckAimGun.gunTrail = Child(duckGun, "GunTrail");
        // The duck's gun reuses the player's particles and the same bullet type array, not a copy.
        duck.duckAimGun.shootingParticles = Gun.shootingParticles;
        duck.duckAimGun.bulletTypes = Gun.bulletTypes;
        duckWithWeaponPriceScript price = Child(duck.canvas.gameObject, "Price", typeof(TextMeshProUGUI)).AddComponent<duckWithWeaponPriceScript>();
        price.duckWithWeaponScript = duck;

        shieldPickUpSurvivalMode shield = Root("ShieldShop").AddComponent<shieldPickUpSurvivalMode>();
        shield.priceText = Add<TextMeshProUGUI>(shield.gameObject, "Price");
        shield.buyingParticles = shieldParticles;

        // Asleep until the run ends.
        SurvivalEndPopup popup = Asleep("SurvivalEndPopup").AddComponent<SurvivalEndPopup>();
        popup.m_MainSelectButton = Child(popup.gameObject, "Retry");
        popup.m_CurrentRounds = Add<TextMeshProUGUI>(popup.gameObject, "Rounds");
    }
    #endregion

    #region Goal
    private void BuildTimeMachine()
    {
        GameObject go = Root("TimeMachine", typeof(Animator));
        go.tag = TagsConstants.TIME_MACHINE_TAG;
        // The machine sits at (20,0,0); ChargeMachine places the player, duck and kronit relative
        // to it.
        go.transform.position = new Vector3(20, 0, 0);
        TimeMachine tm = TimeMachine = go.AddComponent<TimeMachine>();
        tm.animator = go.GetComponent<Animator>();
        tm.soulsText = Child(go, "SoulsText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tm.SoulRange = Child(go, "SoulRange");
        tm.SoulRange.tag = TagsConstants.SOUL_RANGE_TAG;
        tm.progressLevelView = Child(go, "ProgressLevelView");
        tm.bringQuarkText = Child(go, "BringQuarkText");
        tm.soulBar = Child(go.transform, "SoulBar", false).AddComponent<Slider>();
        tm.soulAbsorbed_bar = Add<TextMeshProUGUI>(go, "Absorbed");
        tm.soulAbsorbed_BlackText = Add<TextMeshProUGUI>(go, "AbsorbedBlack");
        tm.soulNeeded_bar = Add<TextMeshProUGUI>(go, "Needed");
        tm.soulNeeded_BlackText = Add<TextMeshProUGUI>(go, "NeededBlack");
        tm.timeMachineEffects = Child(go, "Effects", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        // One color per world, in the order yellow, red, blue.
        tm.worldColors = new[] { Color.yellow, Color.red, Color.blue };
        tm.grabMeArrow = Child(go, "GrabMeArrow");
        tm.effectAnimation = Child(go, "EffectAnimation", typeof(SpriteRenderer));
        tm.machineChargedExplosion = Child(Prefabs, "MachineChargedExplosion");
        tm.playerSpawnPos = Child(go, "PlayerSpawnPos").transform;
        Scenes.Set(tm, "objectForSound", go);
        Scenes.Set(tm, "explosionParticles", Add<ParticleSystem>(go, "ExplosionParticles"));

        // Egg prefab marked as dropped from a portal; worlds 1 to 3 all drop this same prefab.
        WeaponPickUp egg = Egg(Vector3.zero, true);
        egg.isEggDroppedFromPortal = true;
        EggDrop = egg.gameObject;
        tm.worldUpgradeDrops = Enumerable.Range(1, 3).Select(w => new WorldUpgradeDrop { worldIdentifier = w, upgradeDrops = new[] { EggDrop } }).ToArray();
        // Empty array of AI drops.
        tm.dropsAI = new GameObject[0];

        // Kronit prefab with value 1, absorb distance 5 to the machine and pickup distance 0.3.
        Kronit = Child(Prefabs, "Kronit", typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(KronoBit));
        KronoBit bit = Kronit.GetComponent<KronoBit>();
        bit.value = 1;
        bit.moveSpeed = 10;
        bit.absorbDistanceTimeMachine = 5;
        bit.pickupDistance = 0.3f;
        Scenes.Set(bit, "objectForSound", Kronit);
    }

    private void BuildDuck()
    {
        GameObject go = Root("Duck", typeof(AIPath), typeof(CircleCollider2D));
        // The duck starts at (5,0,0).
        go.transform.position = new Vector3(5, 0, 0);
        Duck = go.AddComponent<Duck>();
        Duck.aiPath = go.GetComponent<AIPath>();
        Duck.aiPath.maxSpeed = 6;
        Duck.circleColliders2D = new[] { go.GetComponent<CircleCollider2D>() };
        Duck.followSpeed = 5;
        Duck.visuals = Child(go, "Visuals");
        Duck.transitionAnimator = Duck.visuals.AddComponent<Animator>();
        // Three looks named after Duck.QuarkType values 0, 1 and 2, each with its own renderer and
        // animator.
        GameObject[] looks = Enumerable.Range(0, 3).Select(i => Child(Duck.visuals, ((Duck.QuarkType)i).ToString(), typeof(SpriteRenderer), typeof(Animator))).ToArray();
        Duck.normalVisuals = looks[0];
        Duck.discoVisuals = looks[1];
        Duck.rubberVisuals = looks[2];
        Duck.normalAnimator = looks[0].GetComponent<Animator>();
        Duck.discoAnimator = looks[1].GetComponent<Animator>();
        Duck.rubberAnimator = looks[2].GetComponent<Animator>();
        Duck.blackScreen = Child(go, "BlackScreen");
        Duck.particleDisco = Add<ParticleSystem>(go, "ParticleDisco");
        Duck.particleRubber = Add<ParticleSystem>(go, "ParticleRubber");
        Duck.pickUpParticles = Add<ParticleSystem>(go, "PickUpParticles");
        Duck.portalSpawnPos = Child(go, "PortalSpawnPos");
        // Enemy spawner prefab limited to one portal, aimed at its own transform.
        Duck.EnemySpawner = Child(Prefabs, "EnemySpawner", typeof(endlessSpawner));
        endlessSpawner spawner = Duck.EnemySpawner.GetComponent<endlessSpawner>();
        spawner.Portalspawnee = Child(Prefabs, "EnemyPortal");
        spawner.portalSpawnedLimit = 1;
        spawner.spawnPos = Child(spawner.gameObject, "SpawnPos");
        spawner.targetTransform = spawner.transform;
        Scenes.Set(Duck, "objectForSound", go);

        DuckFlashes flashes = go.AddComponent<DuckFlashes>();
        // The same straight-line curve drives both the flash and the white curves.
        AnimationCurve line = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        // The flash effect covers the renderers of all three looks, and the duck is given this
        // flash component.
        Scenes.Set(flashes, "m_sprites", Array.ConvertAll(looks, l => l.GetComponent<SpriteRenderer>()));
        Scenes.Set(flashes, "m_flashMaterial", new Material((Shader)null));
        Scenes.Set(flashes, "m_flashAnimationCurve", line);
        Scenes.Set(flashes, "m_whiteAnimationCurve", line);
        Scenes.Set(Duck, "m_duckFlashes", flashes);
    }
    #endregion
}
