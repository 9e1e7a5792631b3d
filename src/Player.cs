/*
 * Runs the player character. It routes input, physics callbacks and per-frame ticks to one of two
 * mode components, pmDefault or pmDuck, chosen by mode, and itself owns fuel, shield, damage,
 * death and upgrade effects. Start subscribes to InputDeviceManager events and resets scene-wide
 * state; one frame later LateStart rebuilds upgrade effects from the stack counts in
 * GameStateService. Update ticks the active mode, then spends or regenerates fuel on a shared
 * 0.2-second timer. Damage lowers health in TakeDamage, Update turns that into die, and the
 * DeathProcess coroutine either restarts the scene or ends the run through PermaDeath.
 */
using System;
using System.Collections;
using Cinemachine;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;



[RequireComponent(typeof(Rigidbody2D))]
public class Player : MonoBehaviour
{
    #region Variables
    
    // Static
    public static bool enemyNearPlayer = false;
    /// <summary>
    /// Static, so it survives a scene reload, which is why Start clears it. While it is true,
    /// Update skips the health check and all fuel logic, and die returns at once.
    /// </summary>
    public static bool dead = false;
    
    // Layer Mask
    
    public static int layerDefault = 0;
    /// <summary>
    /// Shared layer numbers, held as mutable statics; nothing in this class reads them.
    /// </summary>
    public static int layerPlayer = 3;
    public static int layerGround = 6;
    public static int layerBullet = 7;
    public static int layerEnemy = 11;
    public static int layerLava = 15;
    public static int layerGate = 16;
    public static int layerIgnoreWithSlash = 18;
    public static int layerDestructibleWall = 22;
    public static int layerPlayerTriggerCollider = 24;
    
    // Upgrade Stack Indexes

    public static int upgradeIdx_00_PatoGonzalez = 0;
    /// <summary>
    /// Indexes passed to GetUpgradeStack, IncreaseStacks and SetUpgradeStack. LoadUpgrades uses one
    /// number both as a stack index and as a position in UpgradeCollection.Instance.upgrades, so
    /// these values must match that list's order.
    /// </summary>
    public static int upgradeIdx_01_DuckMotion = 1;
    public static int upgradeIdx_02_DuckPack = 2;
    public static int upgradeIdx_03_QuackAShield = 3;
    public static int upgradeIdx_04_DuckOnLava = 4;
    public static int upgradeIdx_05_Quackgnet = 5;
    public static int upgradeIdx_06_QuackAttack = 6;
    public static int upgradeIdx_07_GigaDuck = 7;
    public static int upgradeIdx_08_BigDuck = 8;
    public static int upgradeIdx_09_QuackShot = 9;
    public static int upgradeIdx_10_FireQuacker = 10;
    public static int upgradeIdx_11_QuackBombs = 11;
    public static int upgradeIdx_12_HigherDuck = 12;
    public static int upgradeIdx_13_DuckHole = 13;
    public static int upgradeIdx_14_PayDuck = 14;
    public static int upgradeIdx_15_QuickQuack = 15;
    public static int upgradeIdx_16_SlowQuack = 16;
    public static int upgradeIdx_17_InvertGravity = 17;
    public static int upgradeIdx_18_Duckannon = 18;
    public static int upgradeIdx_19_SuperDuckie = 19;
    public static int upgradeIdx_20_DashCharges = 20;
    public static int upgradeIdx_21_ZenDuck = 21;
    public static int upgradeIdx_22_DuckLoad = 22;
    public static int upgradeIdx_23_QuatumPhoenix = 23;
    public static int upgradeIdx_24_SlowDuck = 24;
    public static int upgradeIdx_25_GamblerDuck = 25;
    public static int upgradeIdx_26_NeoDuck = 26;
    public static int upgradeIdx_27_DruidDuck = 27;

    
    //MODE
    public enum PlayerMode
    {
        /// <summary>
        /// Cinematic has no mode component. Update, FixedUpdate and the input handlers do nothing
        /// for it, and OnTriggerEnter2D returns before handling any pickup.
        /// </summary>
        Default,
        Duck,
        Cinematic
    }
    public PlayerModeDefault pmDefault;
    public PlayerModeDuck pmDuck;
    public PocketDuckComponent pocketDuckComponent;


    /// <summary>
    /// Selects which of pmDefault and pmDuck gets updates, input and triggers. Change it only
    /// through TransformIntoMode, which activates and deactivates the components and raises
    /// OnPlayerModeChanged.
    /// </summary>
    public PlayerMode mode;

    [Header("*Variables to adjust*")]
    public bool godMode = false;
    /// <summary>
    /// In Default mode this counts as spending fuel on every consumption tick. Start resets it
    /// together with Physics2D.gravity.
    /// </summary>
    public bool gravityInverted = false;
    public bool isSurvivalMode;
    public bool isInHubWorld;
    public bool isInLabWorld;
    public bool isInSlidesScene;
    public bool tutorial;
    public bool isSandboxLevel;
    public bool staticCamera;
    /// <summary>
    /// Set by lava collisions unless the pocket duck is active, and cleared on collision exit.
    /// Update drains fuel while it is set, but only if the DuckOnLava upgrade has at least one
    /// stack.
    /// </summary>
    public bool touchingLava;
    public bool playerIsFacingRight;

    /// <summary>
    /// These read the mode component that matches mode, so in Cinematic mode the three power and
    /// waiting flags are false. IsGrounded below falls back to pmDefault in that mode.
    /// </summary>
    public bool IsUsingSlowMoPower => mode == PlayerMode.Default && pmDefault.usingSlowMoPower;
    public bool IsUsingGlitchPower => mode == PlayerMode.Duck && pmDuck.usingKronoGlitch;
    public bool IsWaitingToDie => mode == PlayerMode.Duck && pmDuck.IsWaitingToDie;
    public PlayerFuelState fuelState;
    
    public bool shieldIsActive;
    public bool pocketDuckActive;
    
    /// <summary>
    /// Fuel regained per recharge tick. EnergyRecharge sets it to 1 plus the ZenDuck stack count,
    /// and Update adds 1 more in Duck mode.
    /// </summary>
    public int FuelRechargedPerDelay;
    
    public float deathFramePauseDuration;
    
    /// <summary>
    /// Seconds after a hit during which TakeDamage ignores new hits. It is measured against
    /// Time.time, so slow motion stretches it in real time.
    /// </summary>
    public float damageCooldown;
    public int duckCounter;

    //weapon
    [NonSerialized] public bool warping;

    //Sprites
    public bool IsGrounded => mode == PlayerMode.Duck ? pmDuck.isGrounded : pmDefault.isGrounded;
    public Rigidbody2D RigBody => rb;
    public bool CinematicInputBlocked => cinematicInputBlock;

    [NonSerialized] public float horizontalMovement;
    [NonSerialized] public float verticalMovement;

    /// <summary>
    /// Starts at one point. A single unshielded hit of 1 brings it to 0, and the next Update that
    /// finds the player alive and controllable calls die.
    /// </summary>
    public int health = 1;
    /// <summary>
    /// Fuel drained per consumption tick while on lava. It stays 0 until UpgradeLavaEnergyCost sets
    /// it from the DuckOnLava stacks.
    /// </summary>
    private int FuelUsedLava = 0;

    /// <summary>
    /// One accumulator shared by consumption and recharge, and reset to 0 whenever either fires a
    /// tick. Consumption adds unscaled time and recharge adds scaled time, so slow motion slows
    /// regeneration but not spending.
    /// </summary>
    private float fuelChangeETA = 0;
    private float RechargeFuelTickTime = 0.2f;
    private float ConsumeFuelTickTime = 0.2f;
    
    //Variables

    private float lastDamage;
    
    //VFX
    public GameObject lightsaber;
    public GameObject ExplosionNoChain;
    public GameObject deathEffect;
    public GameObject shieldParticles;
    public ParticleSystem PickUpShieldParticles;
    public GameObject warpParticles;
    public GameObject pocketDuckFilter;
    public GameObject deathFilter;
    public GameObject playerVisualsObject;
    public GameObject godModeShield;
    public GameObject shieldSprite;
    public GameObject extraLifePickUp;
    public GameObject duckling;
    public GameObject introTeleportVFX;
    public GameObject outroTeleportVFX;
    public GameObject teleportTrailGO;
    public EnergyNumbersEffect energyNumbersVFX;

    
    //INPUT
    public PlayerControls playerControls;
    public Transform targetUpgradeFollow;

    [Header("PER SCENE REFERENCES")]
    public endlessModeRounds endlessModeRoundsScript; //Only in survival Scenes
    public PointsScript pointsScriptSurvivalMode;//Only in survival Scenes
    
    private PauseMenu pauseMenu;
    private PlayerHud playerHud;
    private cameraShake cameraShaker;
    private CanvasUpgradeHUD upgradesUI;
    private SurvivalEndPopup survivalEndPopup;
    private restartSceneScript restartScene;
    private Rigidbody2D rb;
    private PlayerAimGun gun;
    
    
    /// <summary>
    /// Static hit counter. Start zeroes it and comboTimer clears it again every scaled second.
    /// </summary>
    [NonSerialized] public static int comboCounter;
    /// <summary>
    /// Static gate for input handlers, the Update checks and FixedUpdate. DisableControl clears it;
    /// EnableControl sets it only while not warping.
    /// </summary>
    [NonSerialized] public static bool canControlPlayer;
    
    /// <summary>
    /// Set with lastDeathPosition by ChanceToDropHeart. Both are static, so after the reload the
    /// next Start spawns an extra-life pickup at that spot, unless in the hub, and then clears the
    /// flag.
    /// </summary>
    [NonSerialized] public static bool freshDeath;
    [NonSerialized] public static Vector3 lastDeathPosition;
    
    [Header("RUNTIME ONLY")]
    public Duck followingDuck;
    public duckWithWeapon followingDuckWithWeapon;
    public PlayerLivesUI playerLivesUI;
    public PlayerAimGun playerAimGun;
    public WeaponSwitchComponent weaponSwitchComponent;
    
    /// <summary>
    /// Callbacks for other components. Only OnTurnIntoDuck, OnPlayerModeChanged and OnFuelChanged
    /// are raised in this class, each through a null-conditional call so that having no subscriber
    /// is allowed.
    /// </summary>
    public Action<bool> OnGravityChanged;
    public Action<bool> OnSlowmoChanged;
    public Action<bool> OnKronoGlitchChange;
    public Action<PlayerMode> OnPlayerModeChanged;
    public Action OnUnlockRiftSlasher;
    public Action OnTurnIntoDuck;
    public Action OnFuelChanged;


    /// <summary>
    /// Tracks ToggleHUD state, which shrinks the HUD to zero scale rather than deactivating it.
    /// </summary>
    private bool hudShown = true;
    
    /// <summary>
    /// Cached in Start so that the out-of-bounds check in Update can compare the scene name.
    /// </summary>
    private  Scene activeScene;
    /// <summary>
    /// Compared with Random.value in ChanceToDropHeart. At 0.5, roughly every other eligible death
    /// drops a heart; at 1, every eligible death does.
    /// </summary>
    public float chanceToDropHeartOnDeath = 0.5f;
    /// <summary>
    /// Lives count captured at the start of die, before RemoveLives. DeathProcess drops a heart
    /// only when this was 2, that is, when the death leaves one life.
    /// </summary>
    private int previousLives;
    /// <summary>
    /// When true, the jump, dash and special-skill handlers return at once, even for release
    /// events; pausing is not blocked.
    /// </summary>
    private bool cinematicInputBlock;
    #endregion

    /// <summary>
    /// Lazily looked up and cached. Unlike the other lookups below, this one passes no true flag to
    /// FindObjectOfType, so it only finds an active PointsScript.
    /// </summary>
    public PointsScript PointsScriptSurvivalMode
    {
        get
        {
            if (pointsScriptSurvivalMode == null)
            {
                pointsScriptSurvivalMode = FindObjectOfType<PointsScript>();
            }
            return pointsScriptSurvivalMode;
        }
    }
    
    /// <summary>
    /// Same lazy pattern, but FindObjectOfType(true) also finds inactive objects, so a hidden HUD
    /// or menu is still found. The null test runs again if the cached object is destroyed.
    /// </summary>
    public CanvasUpgradeHUD UpgradesUI
    {
        get
        {
            if (upgradesUI == null)
            {
                upgradesUI = FindObjectOfType<CanvasUpgradeHUD>(true);
            }
            return upgradesUI;
        }
    }

    public PauseMenu PauseMenu
    {
        get
        {
            if (pauseMenu == null)
            {
                pauseMenu = FindObjectOfType<PauseMenu>(true);
            }
            return pauseMenu;
        }
    }

    public PlayerHud PlayerHud
    {
        get
        {
            if (playerHud == null)
            {
                playerHud = FindObjectOfType<PlayerHud>(true);
            }
            return playerHud;
        }
    }

    public SurvivalEndPopup SurvivalEndPopup
    {
        get
        {
            if (survivalEndPopup == null)
            {
                survivalEndPopup = FindObjectOfType<SurvivalEndPopup>(true);
            }
            return survivalEndPopup;
        }
    }

    private void Start()
    {
        // Plays a one-shot FMOD snapshot event at the start of every scene.
        FMODUnity.RuntimeManager.PlayOneShot("event:/ToolsAndSnapshots/StatsPopupCloseSnapshot");
        
        // A heart dropped on the previous death is recreated at its stored position, because the
        // scene reload destroyed the first one.
        if (freshDeath && !isInHubWorld)
        {
            Instantiate(extraLifePickUp, lastDeathPosition, Quaternion.identity);
        }
        
        activeScene = SceneManager.GetActiveScene();

        warping = false;

        // Input arrives as events from the InputDeviceManager singleton rather than through
        // playerControls. OnDestroy removes the same handlers so that a destroyed player is not
        // called.
        InputDeviceManager.Instance.OnJump += JumpMethod;
        InputDeviceManager.Instance.OnPauseTheGame += PauseTheGame;
        InputDeviceManager.Instance.OnSlowDownTime += SlowDownTimeInput;
        InputDeviceManager.Instance.OnDash += DashInput;
        
        // Both mode components get their owner before any Update dispatches to them.
        pmDefault.Initialize(this);
        pmDuck.Initialize(this);
     
        // Physics2D.gravity is global and outlives the scene, so an inverted gravity from a
        // previous life is undone here.
        Physics2D.gravity = new Vector2(0, -9.81f);
        gravityInverted = false;
        FuelUsedLava = 0;
        
        gun = GetComponent<PlayerAimGun>();
        
        // GameObject.Find only returns an active object named GunTransform, so that object must
        // exist and be active when Start runs. Reading .material gives each renderer its own
        // material instance, so these shader settings affect only this player.
        SpriteRenderer PlayerSpriteRenderer = playerVisualsObject.GetComponent<SpriteRenderer>();
        SpriteRenderer GunSpriteRenderer = GameObject.Find("GunTransform").GetComponent<SpriteRenderer>();
        
        PlayerSpriteRenderer.material.EnableKeyword("ChangeHairColor"); // Enable the ChangeHairColor Shader
        PlayerSpriteRenderer.material.EnableKeyword("ChangeGlassesColor"); // Enable the ChangeGlassesColor Shader
        PlayerSpriteRenderer.material.EnableKeyword("ChangeCoatColor"); // Enable the ChangeCoatColor Shader

        GunSpriteRenderer.material.EnableKeyword("ChangeCoatColor"); // Enable the ChangeCoatColor Shader

        // Each cosmetic choice is written as 1 or 0 on every start, so a change made in the game
        // state shows after a reload.
        if (GameStateService.Instance.AltHair)
        {
            PlayerSpriteRenderer.material.SetFloat("ChangeHairColor", 1); // Alter the hair Color Shader using keyword
        }
        else
        {
            PlayerSpriteRenderer.material.SetFloat("ChangeHairColor", 0); // Alter the hair Color back to normal using keyword
        }
        
        if (GameStateService.Instance.AltGlasses)
        {
            PlayerSpriteRenderer.material.SetFloat("ChangeGlassesColor", 1); // Alter the glasses Color Shader using keyword
            
        }
        else
        {
            PlayerSpriteRenderer.material.SetFloat("ChangeGlassesColor", 0); // Alter the glasses Color back to normal using keyword
            
        }
        
        if (GameStateService.Instance.AltCoat)
        {
            PlayerSpriteRenderer.material.SetFloat("ChangeCoatColor", 1); // Alter the coat Color Shader using keyword
            GunSpriteRenderer.material.SetFloat("ChangeCoatColor", 1); // Alter the coat Color Shader using keyword
            
        }
        else
        {
            PlayerSpriteRenderer.material.SetFloat("ChangeCoatColor", 0); // Alter the coat Color back to normal using keyword
            GunSpriteRenderer.material.SetFloat("ChangeCoatColor", 0); // Alter the coat Color Shader using keyword
            
        }

        
        
        // Static flag of BlackHole, cleared so that a black hole left active at death does not
        // carry into the new scene.
        BlackHole.blackHoleIsCurrentlyActive = false;
        
        // Find references
        playerLivesUI = FindObjectOfType<PlayerLivesUI>(true);
        
        // Records the current global level as progress before any run logic runs.
        UpdateHighestLevel(JourneyProgressionService.Instance.GlobalLevel);
        
        // The hub always wipes upgrades, lives and the timer. Elsewhere, a pending new run is
        // started through GameStateService, and nothing is reset for a mid-run reload.
        if (isInHubWorld)
        {
            HubWorldSetup();
            ResetAllUpgrades();
            TimerSystem.Instance.ResetTimer();
        }
        
        else if (GameStateService.Instance.NewRun)
        {
            GameStateService.Instance.StartNewRun();
        }
        
        
        
        // Extra life stuff
        freshDeath = false;
        // The death flags are static and still hold their values from the previous life, so they
        // are cleared before control is re-enabled.
        dead = false;
        PauseMenu.playerIsDead = false;
        

        // The object tagged MainCamera must carry a cameraShake component, or ShakeCamera and die
        // fail later.
        cameraShaker = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<cameraShake>();

        // Rescans the A* pathfinding graphs for the loaded level before enemies start pathing.
        AstarPath.active.Scan();
        
        
        
        playerAimGun = GetComponent<PlayerAimGun>();
        weaponSwitchComponent = FindObjectOfType<WeaponSwitchComponent>(true);
        restartScene = GetComponent<restartSceneScript>();
        deathFilter.SetActive(false);
        
        
        // warping was set false at the top of Start, so control is granted here.
        EnableControl();
        
        
        // The run timer counts only in ordinary levels, not in the hub, lab, slides or tutorial.
        if (!isInHubWorld && !isInLabWorld && !isInSlidesScene && !tutorial)
        {
            TimerSystem.Instance.StartTimer();
        }
        
        OffScreenTarget.Instance.Initialize();
        
        // The hub keeps the god mode that HubWorldSetup turned on; slides scenes leave god mode as
        // it is.
        if (!isInHubWorld && !isInSlidesScene)
        {
            DeactivateGodMode();
        }

        comboCounter = 0;
        // Runs for the lifetime of this component, clearing comboCounter once per second.
        StartCoroutine(comboTimer());

        // Detached from the player so that the teleport effects stay in place in the world when
        // the player moves or is disabled.
        teleportTrailGO.transform.parent = null;
        introTeleportVFX.transform.parent = null;
        outroTeleportVFX.transform.parent = null;
        
        // Upgrade loading is deferred by one frame; see LateStart.
        StartCoroutine(LateStart());

    }
    
    /// <summary>
    /// Awake runs before OnEnable, which enables playerControls, so the controls and the fuel state
    /// must be created here rather than in Start.
    /// </summary>
    private void Awake()
    {
        playerControls = new PlayerControls();
        rb = GetComponent<Rigidbody2D>();
        fuelState = new PlayerFuelState();
    }

    /// <summary>
    /// Waits one frame, then spawns a duckling per upgrade stack, applies the upgrade effects
    /// (which also sets max fuel) and hands the weapon switcher to the gun. readyToUpdate is set
    /// last, so pmDefault's gated updates begin only after fuel and upgrades are in place.
    /// </summary>
    private IEnumerator LateStart()
    {
        yield return 0;
        LoadUpgrades();
        RefreshUpgrades();
        playerAimGun.Initialize(weaponSwitchComponent);
        pmDefault.readyToUpdate = true;
    }
    
    /// <summary>
    /// Unsubscribes only while the InputDeviceManager is still alive, so no Instance access is made
    /// after the manager is gone during teardown.
    /// </summary>
    void OnDestroy()
    {
        if (SingletonAsComponent<InputDeviceManager>.IsAlive) 
        {
            InputDeviceManager.Instance.OnJump -= JumpMethod;
            InputDeviceManager.Instance.OnPauseTheGame -= PauseTheGame;
            InputDeviceManager.Instance.OnSlowDownTime -= SlowDownTimeInput;
            InputDeviceManager.Instance.OnDash -= DashInput;
        }
    }

    
    /// <summary>
    /// Marks the FMOD global parameters as alive each time the player is enabled; die sets them to
    /// 1.
    /// </summary>
    void OnEnable()
    {
        playerControls.Enable();
        
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 0f);
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 0f);
    }
    
    void OnDisable()
    {
        playerControls.Disable();
    }

    void Update()
    {
        // While paused, nothing in Update runs: no mode tick, no fuel change and no out-of-bounds
        // check.
        if (PauseMenu.GameIsPaused)
            return;
        
        // Cheat: T swaps between Default and Duck; in Cinematic mode it does nothing.
        if (TimeMachine.cheatsEnabled && Input.GetKeyDown(KeyCode.T))
        {
            switch (mode)
            {
                case PlayerMode.Default:
                    TransformIntoMode(PlayerMode.Duck);
                    break;
                
                case PlayerMode.Duck:
                    TransformIntoMode(PlayerMode.Default);
                    break;
            }
        }

        float deltaTime = Time.deltaTime;
        float unscaledDeltatime = Time.unscaledDeltaTime;

        // Control stays off during a teleport, because DisableControl runs again every frame until
        // warping is cleared.
        if (warping)
        {
            DisableControl();
        }

        if (!dead && canControlPlayer)
        {
            // Normal game play

            if (health <= 0)
            {
                // Kill the player
                die();
            }

            // Cheat Codes

            if (TimeMachine.cheatsEnabled)
            {
                // The two-key cheats need both keys to go down in the same frame.
                if (Input.GetKeyDown("u") && Input.GetKeyDown("p"))
                {
                    GetAllUpgrades();
                }

                if (Input.GetKeyDown("d") && Input.GetKeyDown("o"))
                {
                    ResetAllUpgrades();
                }

                if (Input.GetKeyDown("k"))
                {
                    ToggleHUD();
                }

                if (Input.GetKeyDown("j"))
                {
                    ActivateGodMode();
                }
            }
        }
        
        

        // The active mode ticks even when dead or without control; only pausing stops it.
        switch (mode)
        {
            case PlayerMode.Default:
                pmDefault.OnUpdate(deltaTime, unscaledDeltatime);
                break;
            
            case PlayerMode.Duck:
                pmDuck.OnUpdate(deltaTime, unscaledDeltatime);
                break;
        }
        
        
        
        // FUEL
        
        if (!dead)
        {
            // Lava costs fuel only for a player with the DuckOnLava upgrade; without it, lava
            // deals damage in the collision handlers.
            bool consumingBecauseLava = touchingLava && GameStateService.Instance.GetUpgradeStack(upgradeIdx_04_DuckOnLava) > 0;

            bool isConsuming = consumingBecauseLava;

            // The mode adds its own reasons to spend fuel. In Cinematic, the default case clears
            // the flag, so even lava spends nothing and recharge runs instead.
            switch (mode)
            {
                case PlayerMode.Default:
                    // We can still spend it in default mode until its 0
                    isConsuming |= pmDefault.usingSlowMoPower || gravityInverted; 
                    break;
                
                case PlayerMode.Duck:
                    isConsuming |= pmDuck.usingKronoGlitch;
                    break;

                default:
                    isConsuming = false;
                    break;                
            }
            

            // Spending is quantised: with a 0.2-second tick, one charge lands every 0.2 unscaled
            // seconds, for example 5 lava drains per real second.
            if (isConsuming)
            {
                fuelChangeETA += unscaledDeltatime;

                bool canExecuteTick = false;
                
                if (fuelChangeETA >= ConsumeFuelTickTime)
                {
                    fuelChangeETA = 0;
                    canExecuteTick = true;
                }
                
                if (canExecuteTick)
                {
                    // Normal consumption
                    if (consumingBecauseLava)
                    {
                        // When fuel is already at 0 the drain is 0, yet ConsumeFuel still runs and
                        // raises OnFuelChanged.
                        int amount = 0;
                        
                        if (fuelState.currentFuel > 0)
                        {
                            amount += FuelUsedLava;
                        }
                        
                        ConsumeFuel(amount);
                    }
                    
                    // Each mode applies the cost of its own active skill on the same tick as the
                    // lava drain.
                    switch (mode)
                    {
                        case PlayerMode.Default:
                            pmDefault.ExecuteFuelConsumption();
                            break;
                        
                        case PlayerMode.Duck:
                            pmDuck.ExecuteFuelConsumption();
                            break;
                    }
                }

            }
            
            // RECHARGE
            int cached_RecharedFuelPerDelay = FuelRechargedPerDelay;

            // Duck mode regenerates one extra point per tick. For example, with 2 ZenDuck stacks
            // the rate is 1 + 2 = 3, or 4 in Duck mode, which is 20 fuel per second.
            if (mode == PlayerMode.Duck)
            {
                cached_RecharedFuelPerDelay += 1;
            }
            
            // Regeneration runs only when nothing is being spent, and it shares fuelChangeETA with
            // spending, so the first recharge tick can come early after spending stops.
            if (!isConsuming && cached_RecharedFuelPerDelay > 0)
            {
                // Regeneration            
                
                fuelChangeETA += deltaTime;

                if (fuelChangeETA >= RechargeFuelTickTime)
                {
                    fuelChangeETA = 0;
                    // Recharge is capped at max. With max 100, current 98 and a rate of 3, only
                    // 100 - 98 = 2 is added.
                    if ((fuelState.currentFuel + cached_RecharedFuelPerDelay) > (fuelState.maxFuel))
                    {
                        // Refill the missing amount
                        ConsumeFuel(-Mathf.FloorToInt(fuelState.maxFuel - fuelState.currentFuel));
                    }
                    else
                    {
                        ConsumeFuel(-cached_RecharedFuelPerDelay);
                    }
                }

            }
            

        }

        // Out-of-bounds check: leaving the square from -150 to 150 on either axis kills the player
        // in any scene not named HUB Level. It runs each unpaused frame, and die ignores the
        // repeat calls once dead.
        if (activeScene.name != "HUB Level" &&
            ( gameObject.transform.position.x > 150 || gameObject.transform.position.x < -150 ||
              gameObject.transform.position.y > 150 || gameObject.transform.position.y < -150)
           ) //Failsafe for floating away
        {
            die();
        }
    }

    void FixedUpdate()
    {
        // Physics ticks run only for a live, controllable, unpaused player. Inside FixedUpdate,
        // Unity returns the fixed step from Time.deltaTime.
        if (!dead && canControlPlayer && !PauseMenu.GameIsPaused)
        {
            // Normal game play
            float fixedDeltaTime = Time.deltaTime;

            switch (mode)
            {
                case PlayerMode.Default:
                    pmDefault.OnFixedUpdate(fixedDeltaTime);
                    break;
                
                case PlayerMode.Duck:
                    pmDuck.OnFixedUpdate(fixedDeltaTime);
                    break;
            }
        }
    }

    /// <summary>
    /// Any mode other than Duck, Cinematic included, returns the Default renderer.
    /// </summary>
    public SpriteRenderer GetSpriteRenderer()
    {
        if (mode == PlayerMode.Duck)
        {
            return pmDuck.m_spriteRenderer;
        }
        else
        {
            return pmDefault.m_spriteRenderer;
        }
    }

    /// <summary>
    /// Levels flagged with staticCamera never shake.
    /// </summary>
    public void ShakeCamera()
    {
        if (!staticCamera)
        {
            cameraShaker.shootShake();
        }
    }

    public void SetCinematicInputBlock(bool _blocked)
    {
        cinematicInputBlock = _blocked;
    }

    public void DisableControl()
    {
        canControlPlayer = false;
    }

    /// <summary>
    /// While a teleport is in progress this does nothing, so other code cannot hand control back
    /// mid-warp.
    /// </summary>
    public void EnableControl()
    {
        if (!warping)
            canControlPlayer = true;
    }

    /// <summary>
    /// A press starts the special skill only for a live, controllable, unpaused player. A release
    /// is passed on whenever the game is not paused, even when dead or without control, so a held
    /// skill can always be ended.
    /// </summary>
    public void SlowDownTimeInput(InputAction.CallbackContext context)
    {
        if (cinematicInputBlock)
        {
            return;
        }
        
        if (context.performed && !dead && !PauseMenu.GameIsPaused && canControlPlayer)
        {
            switch (mode)
            {
                case PlayerMode.Default:
                    pmDefault.ExecuteInputSpecialSkill(false);
                    break;
                
                case PlayerMode.Duck:
                    pmDuck.ExecuteInputSpecialSkill(false);
                    break;
            }
            
        }
        
        if (context.canceled && !PauseMenu.GameIsPaused)
        {
            switch (mode)
            {
                case PlayerMode.Default:
                    pmDefault.ExecuteInputSpecialSkill(true);
                    break;
                
                case PlayerMode.Duck:
                    pmDuck.ExecuteInputSpecialSkill(true);
                    break;
            }
        }
    }

    public void SetRiftSlashState(bool _active)
    {
        pmDefault.SetRiftSlashState(_active);
    }

    /// <summary>
    /// The callback form passes only the performed flag, so a dash always starts without free
    /// movement.
    /// </summary>
    public void DashInput(InputAction.CallbackContext context)
    {
        if (cinematicInputBlock)
        {
            return;
        }
        DashInput(context.performed, false);
    }

    /// <summary>
    /// Dash exists only in Default mode; in any other mode the request is dropped.
    /// </summary>
    public void DashInput(bool _performed, bool _freeMove)
    {
        if (_performed && !dead && !PauseMenu.GameIsPaused && canControlPlayer && mode == PlayerMode.Default)
        {
            pmDefault.ExecuteInputDashSkill(_freeMove);
        }   
    }

    /// <summary>
    /// Ends any running special skill of the active mode; die and TeleportPlayerEffect use it so
    /// that slow motion or a glitch does not outlast them.
    /// </summary>
    public void ExitTimeAction()
    {
        switch (mode)
        {
            case PlayerMode.Default:
                pmDefault.ExitSpecialSkill();
                break;
            
            
            case PlayerMode.Duck:
                pmDuck.ExitSpecialSkill();
                break;
        }
    }
    
    /// <summary>
    /// Contact with enemies and bosses costs 1 damage, subject to the cooldown and shield rules in
    /// TakeDamage.
    /// </summary>
    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag(TagsConstants.ENEMY_TAG))
        {
            TakeDamage(1);
        }

        else if (other.gameObject.CompareTag(TagsConstants.LAVA_TAG))
        {
            // An active pocket duck ignores lava entirely. Otherwise lava hurts unless the player
            // has the DuckOnLava upgrade and fuel left; running out of fuel while standing in lava
            // makes OnCollisionStay2D start dealing damage.
            if (!pocketDuckComponent.IsActive)
            {
                touchingLava = true;
                if (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_04_DuckOnLava) <= 0 || fuelState.currentFuel <= 0)
                {
                    TakeDamage(1);
                }
            }
        }

        else if (other.gameObject.CompareTag(TagsConstants.BOSS_TAG))
        {
            TakeDamage(1);
        }
    }

    /// <summary>
    /// Any FireQuacker stack makes explosions harmless to the player.
    /// </summary>
    public void ContactWithExplosion()
    {
        if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_10_FireQuacker) < 1)
        {
            TakeDamage(1);
        }
    }

    void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Lava"))
        {
            touchingLava = false;
        }
    }

    /// <summary>
    /// Repeats the lava rule on every physics step of contact; damageCooldown limits how often this
    /// actually takes health.
    /// </summary>
    void OnCollisionStay2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Lava") && !pocketDuckComponent.IsActive)
        {
            touchingLava = true;
            if (GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_04_DuckOnLava) <= 0 || fuelState.currentFuel <= 0)
            {
                TakeDamage(1);
            }
        }
    }

    /// <summary>
    /// The active mode sees the trigger first. Cinematic returns here, so no shield, weapon or boss
    /// trigger is handled in that mode.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        switch (mode)
        {
            case PlayerMode.Default:
                pmDefault.OnTriggerDetected(other);
                break;
            
            case PlayerMode.Duck:
                pmDuck.OnTriggerDetected(other);
                break;

            default:
                return;
        }
        
        if (other.gameObject.CompareTag(TagsConstants.SHIELD_PICKUP_TAG))
        {
            ActivateShield();
        }
        
        else if (other.gameObject.CompareTag(TagsConstants.WEAPON_PICKUP_TAG))
        {
            other.gameObject.GetComponent<WeaponPickUp>().PickUp();
        }

        else if(!pocketDuckComponent.IsActive && other.gameObject.CompareTag(TagsConstants.BOSS_TAG))
        {
            TakeDamage(1);
        }
        
        
        
    }

    /// <summary>
    /// Does nothing on repeat calls. Lives are read before RemoveLives, so both the screenshot test
    /// and the music choice see the count from before this death.
    /// </summary>
    public void die()
    {
        if (!dead)
        {
            previousLives = GameStateService.Instance.Lives;
            
            bool showScreenshot = false;
            
            //Only for non endless game-modes
            OffScreenTarget.Instance.Reset();
           
            // A normal-run death on the last life hides the HUD and takes a screenshot numbered by
            // runs played; DeathProcess shows the HUD again one frame later.
            if (!isInHubWorld && !isSurvivalMode && !isInLabWorld && GameStateService.Instance.Lives == 1)
            {
                showScreenshot = true;
                PlayerHud.gameObject.SetActive(false);
                int globalRunsPlayed = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED);
                ScreenCaptureService.Instance.CaptureScreenshot(globalRunsPlayed); 
            }
            DisableControl();
            TimerSystem.Instance.PauseTimer();
            // FMOD:
            // Play player dead music cues based on amount of lives left
            SelectAndPlayPlayerDeathMusicCue();
            
            // Freezing the rigidbody on both axes and rotation pins the body where it died while
            // the death sequence plays.
            bulletCounter.numberOfBullets = 0;
            PauseMenu.playerIsDead = true;
            dead = true;
            Instantiate(deathEffect, transform.position, Quaternion.identity);
            rb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;

            if (endlessModeRoundsScript != null)
            {
                endlessModeRoundsScript.playerIsAlive = false;
                endlessModeRoundsScript.SetScores();
            }

            if (!staticCamera)
            {
                cameraShaker.megaExplosionShake();
            }

            // The coroutine waits a frame before showing the HUD and death filter, so the
            // screenshot is taken without them.
            StartCoroutine(DeathProcess(showScreenshot));
            

            // FMOD:
            FrameStopManager.StopFrameEffect(FrameStopManager.playerDeathStopParams);
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadOrNot", 1f);
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("PlayerDeadPauseMenuBehavior", 1f);
            if (mode == PlayerMode.Default)
            {
                pmDefault.playerAimGunGameObject.SetActive(false);
            }

            // Tutorial deaths cost no life; DeathProcess restarts the tutorial and sets lives to
            // 3.
            if (!tutorial)
            {
                GameStateService.Instance.RemoveLives(1);
            }

            // Saving after RemoveLives stores the reduced lives count.
            playerLivesUI.UpdateLivesUI(false, true); // When dying, the bool is true to keep the required hearts. Otherwise is false

            // Save game state
            SavePlayer();
        }
    }

    /// <summary>
    /// In a normal run, after 2 seconds a remaining life restarts the scene, while 0 lives ends the
    /// run through PermaDeath, returning to the lab in the lab world or to the stats screen
    /// otherwise. Survival always ends the run after 2 seconds.
    /// </summary>
    public IEnumerator DeathProcess(bool _showScreenShot)
    {
        yield return 0;

        
        PlayerHud.gameObject.SetActive(true);
        deathFilter.SetActive(true);
        // Both mode renderers are hidden, whichever mode the player died in.
        pmDefault.m_spriteRenderer.enabled = false;
        pmDuck.m_spriteRenderer.enabled = false;

        shieldSprite.SetActive(false);
        ExitTimeAction();
        
        
        if (!isSurvivalMode)
        {
            if(!tutorial && !isInLabWorld)
            {
                // For example, with 2 lives before death and one left after, the player gets a
                // chance at a heart; the position is stored so that the restarted scene can spawn
                // it again.
                if (previousLives == 2)
                {
                    ChanceToDropHeart();
                    
                }
            }
            yield return new WaitForSeconds(2f);

            if (tutorial)
            {
                restartScene.SceneRestarter();
                GameStateService.Instance.Lives = 3;
            }
            else if (GameStateService.Instance.Lives <= 0)
            {
                //done dying   

                if (isInLabWorld)
                {
                    PermaDeath(SceneExitMode.lab);
                }
                else
                {
                    PermaDeath(SceneExitMode.stats);
                }
            }
            else
            {
                restartScene.SceneRestarter();
            }
        }
        else
        {
            //Survival Mode
            yield return new WaitForSeconds(2f);
            PermaDeath(SceneExitMode.survival);

        }
    }
    

    public void ForceCooldownImmunity()
    {
        lastDamage = Time.time;
    }

    /// <summary>
    /// Returns without touching lastDamage when within the cooldown, when the active mode reports
    /// immunity, or when god mode absorbs the hit. A shield break or a health loss restarts the
    /// cooldown.
    /// </summary>
    public void TakeDamage(int damage)
    {
        bool playerIsImmune = pmDefault.IsImmune;
        
        if (mode == PlayerMode.Duck)
        {
            playerIsImmune = pmDuck.IsImmune;
        }
        
        if ((Time.time - lastDamage) < damageCooldown || playerIsImmune) // This ignores damage for a set amount of time after being damaged
        {
            return;
        }
        else
        {
            if (godMode && canControlPlayer && !dead)
            {
                godModeShield.SetActive(true);
                return;
            }
            else
            {
                // With the pocket duck active, the shield is kept and, in the branch below, no
                // health is lost, yet the cooldown still restarts.
                if (shieldIsActive && !pocketDuckComponent.IsActive)
                {
                    DeactivateShield();
                    if (!staticCamera)
                    {
                        cameraShaker.megaExplosionShake();
                    }
                    Instantiate(shieldParticles, transform.position, Quaternion.identity);
                    
                    // PayDuck makes the shield break set off an explosion whose x scale is
                    // multiplied by 1 + 0.7 per stack. For example, 2 stacks give 1 + 1.4 = 2.4
                    // times the prefab size. The z scale is set to 0.
                    if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_14_PayDuck) > 0)  // Pay Duck Upgrade
                    {
                        GameObject explosion = Instantiate(ExplosionNoChain, transform.position, Quaternion.identity);
                        float explosionSize = explosion.transform.localScale.x *
                                               (1f + GameStateService.Instance.GetUpgradeStack(upgradeIdx_14_PayDuck) * 0.7f);
                        explosion.transform.localScale = new Vector3(explosionSize, explosionSize, 0f);
                    }
                }
                else
                {
                    if (!shieldIsActive && !godMode && !pocketDuckComponent.IsActive)
                    {
                        health -= damage;
                    }
                }
            }
        }

        lastDamage = Time.time;
    }

    /// <summary>
    /// Returns if a shield is already up or the player is dead. Raising a shield also arms an
    /// explosive bullet when QuackBombs is owned, and adds 30 fuel per DuckLoad stack, capped at
    /// max.
    /// </summary>
    public void ActivateShield()
    {
        if (!shieldIsActive && !dead)
        {
                shieldSprite.SetActive(true);
            PickUpShieldParticles.Play();
            // Collecting a shield while dashing adds a short frame stop.
            if (PlayerModeDefault.isDashing)
            {
                FrameStopManager.StopFrameEffect(FrameStopManager.CollectItemStopParams);
            }
            if(!isInHubWorld && !isInLabWorld)
                playerLivesUI.ActiveShieldView(true);
            
            shieldIsActive = true;
            GameStateService.Instance.Shield = true;
            
            if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_11_QuackBombs) > 0)
            {
                playerAimGun.explosiveBulletReady = true;
            }

            if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_22_DuckLoad) > 0)
            {
                chargeEnergyWithKronos(GameStateService.Instance.GetUpgradeStack(upgradeIdx_22_DuckLoad) * 30);
            }
        }
    }

    /// <summary>
    /// Dropping the shield with any QuackAShield stack schedules AutoShieldRecharge. The shield
    /// state is mirrored into GameStateService so that LoadShield can restore it after a reload.
    /// </summary>
    public void DeactivateShield()
    {
        if (shieldIsActive)
        {
            shieldSprite.SetActive(false);
            if(!isInHubWorld && !isInLabWorld)
                playerLivesUI.ActiveShieldView(false);
            shieldIsActive = false;
            GameStateService.Instance.Shield = false;
            if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_03_QuackAShield) > 0)
            {
                //Start AutoShieldTimer
                StartCoroutine(AutoShieldRecharge());
            }
            FrameStopManager.StopFrameEffect(FrameStopManager.PlayerHitStopParams);
        }
    }
    
    public void ActivateGodMode()
    {
        godMode = true;
    }

    public void DeactivateGodMode()
    {
        godMode = false;
    }

    /// <summary>
    /// Jump is Default-only. A press needs a live, controllable, unpaused player with no upgrade
    /// pick in progress; a release is always passed on, so a variable-height jump can be cut short.
    /// </summary>
    public void JumpMethod(InputAction.CallbackContext context)
    {
        if (cinematicInputBlock)
        {
            return;
        }
        
        if (mode != PlayerMode.Default)
        {
            return;
        }
        
        if (!PauseMenu.GameIsPaused && !PauseMenu.pickingUpgrade && context.performed && !dead && canControlPlayer)
        {
            pmDefault.ExecuteInputJump(false);
        }

        if (context.canceled)
        {
            pmDefault.ExecuteInputJump(true);
        }
    }

    /// <summary>
    /// Pausing needs only control, so it is refused while warping, during death and whenever
    /// DisableControl was called.
    /// </summary>
    public void PauseTheGame(InputAction.CallbackContext context)
    {
        if (context.performed && canControlPlayer)
        {
            PauseMenu.PauseTheGame();
        }
    }

    public IEnumerator AutoShieldRecharge()
    {
        // The delay shrinks with the logarithm of the stacks: 1 stack gives 10 s, 10 stacks give
        // 10 - 4 = 6 s, and 100 stacks give 2 s. The stack count is read when the coroutine
        // starts.
        float rechargeTime = 10f - 4.0f * Mathf.Log10(GameStateService.Instance.GetUpgradeStack(upgradeIdx_03_QuackAShield));

        yield return new WaitForSeconds(rechargeTime);
        
        ActivateShield();
    }

    /// <summary>
    /// Sets the static pickup radius. For example, 1 stack gives 2 and 3 stacks give 2 + 2 × 0.8 =
    /// 3.6. Only called when the stack count is above 0.
    /// </summary>
    public void ActivateQuackgnet()
    {
        //Base 2 / +1 && Up 0.8
        KronoBit.absorbDistancePlayer = (2f + ((GameStateService.Instance.GetUpgradeStack(upgradeIdx_05_Quackgnet)-1) * 0.8f));
    }

    /// <summary>
    /// Re-derives every upgrade effect from the stored stacks, restores a saved shield, then
    /// redraws the upgrade panel. It is called after any bulk stack change.
    /// </summary>
    public void RefreshUpgrades()
    {
        ValidateUpgrades();
        LoadShield(GameStateService.Instance.Shield);
        UpgradesUI.refreshUpgradeUI();
    }

    public void AddUpgrade(Upgrade _upgrade)
    {
        UpgradesUI.AddUpgrade(_upgrade);
    }
    
    /// <summary>
    /// Each step reads stack counts fresh, so calling this again reapplies the effects rather than
    /// stacking them twice. The exception is QuantumPhoenix, which spends a stack whenever lives
    /// are under 3.
    /// </summary>
    private void ValidateUpgrades()
    {
        //===== SHIELD =====
        
        // Quack A Shield Upgrade
        if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_03_QuackAShield) > 0)
        {
            // Any QuackAShield stack means the player starts each load shielded.
            ActivateShield();
        }
        
        //===== QUACKGNET =====
         
        // Quackgnet Upgrade
        if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_05_Quackgnet) > 0){
            ActivateQuackgnet();
        }
        
        //===== DASH CHARGES =====

        // Charge Dash Abilities        
        pmDefault.DashCharges();
        
        //===== ENERGY RECHARGE (ZEN DUCK) ====
        
        // Recharge When Standing Still / increases over distance traveled        
        EnergyRecharge();
        
        //===== QUANTUM PHOENIX =====
        
        if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_23_QuatumPhoenix) > 0 && GameStateService.Instance.Lives < 3)
        {
            // One QuantumPhoenix stack is spent to restore one life, at most once per call.
            GameStateService.Instance.IncreaseStacks(upgradeIdx_23_QuatumPhoenix, -1);
            GetExtraLife();   
        }
        
        //===== GIGA =====
        
        UpgradeGigaLaserCost();
        
        //===== LAVA DUCK =====
        
        UpgradeLavaEnergyCost();
        
        //===== GRAVITY =====
        
        pmDefault.UpgradeInvertGravity();
        
        //===== MAX FUEL =====
        
        UpdateFuelValues();
        
    }

    /// <summary>
    /// For example, 2 ZenDuck stacks give 3 fuel per recharge tick.
    /// </summary>
    private void EnergyRecharge()
    {
        FuelRechargedPerDelay = 1 + GameStateService.Instance.GetUpgradeStack(upgradeIdx_21_ZenDuck);
    }

    /// <summary>
    /// The laser cost falls by 20% per extra stack, rounded up: 1 stack costs 40, 2 cost 32 and 3
    /// cost ceil(25.6) = 26. With no stacks, the gun's cost is left unchanged.
    /// </summary>
    private void UpgradeGigaLaserCost()
    {
        if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_07_GigaDuck) > 0)
        {
            gun.gigaLaserCost = (int)Mathf.Ceil(40 * (Mathf.Pow(0.8f, (GameStateService.Instance.GetUpgradeStack(upgradeIdx_07_GigaDuck) - 1))));
        }
    }

    /// <summary>
    /// The lava drain falls by 25% per extra stack, rounded up: 1 stack drains 20, 2 drain 15 and 3
    /// drain ceil(11.25) = 12 per tick.
    /// </summary>
    private void UpgradeLavaEnergyCost()
    {
        if (GameStateService.Instance.GetUpgradeStack(upgradeIdx_04_DuckOnLava) > 0)
        {
            FuelUsedLava = (int)Mathf.Ceil(20 * (Mathf.Pow(0.75f, (GameStateService.Instance.GetUpgradeStack(upgradeIdx_04_DuckOnLava) - 1))));
        }        
    }

    /// <summary>
    /// Max fuel is the base plus 30 per DuckMotion stack, times 1.5 per SlowQuack stack, truncated
    /// to an int. Fuel is then refilled to max. As this runs last in ValidateUpgrades, any fuel
    /// granted earlier in the same call ends at max as well.
    /// </summary>
    void UpdateFuelValues()
    {
        float fuel =  PlayerFuelState.initialMaxFuel + (30 * GameStateService.Instance.GetUpgradeStack(upgradeIdx_01_DuckMotion));
        fuel *= Mathf.Pow(1.5f, (GameStateService.Instance.GetUpgradeStack(upgradeIdx_16_SlowQuack)));
        fuelState.maxFuel = (int)fuel;
        fuelState.currentFuel = fuelState.maxFuel;
        
        OnFuelChanged?.Invoke();
    }
    

    /// <summary>
    /// Spawns one duckling per stack of each upgrade; duckCounter gives each one its running
    /// number, starting at 1.
    /// </summary>
    public void LoadUpgrades()
    {
        duckCounter = 0;
        
        for (int i = 0; i < UpgradeCollection.Instance.upgrades.Count; i++)
        {
            var stacks = GameStateService.Instance.GetUpgradeStack(i);

            if (stacks > 0)
            {
                for (var j = 0; j < stacks; j++)
                {
                    SpawnDuckling(UpgradeCollection.Instance.upgrades[i], i);
                }
            }
        }
    }

    /// <summary>
    /// Ducklings are offset to the right by 0.1 units per upgrade index, so index 5 spawns 0.5
    /// units to the right of the player.
    /// </summary>
    public void SpawnDuckling(Upgrade _upgrade, int _index)
    {
        duckCounter++;
        Vector2 location = new Vector2(transform.position.x + (_index * 0.1f), transform.position.y);
        GameObject newDuckling = Instantiate(duckling, location, Quaternion.identity);
        newDuckling.GetComponent<DucklingYoshiEgg>().Initialize(_upgrade, duckCounter, _index);
    }

    /// <summary>
    /// Zeroes every stack, resets lives to 3, reapplies the now-empty effects and saves at once.
    /// </summary>
    public void ResetAllUpgrades()
    {
        for (int i = 0; i < UpgradeCollection.Instance.upgrades.Count; i++)
        {
            GameStateService.Instance.SetUpgradeStack(i, 0);
        }
        GameStateService.Instance.Lives = 3;

        RefreshUpgrades();
        
        SavePlayer();
    }

    /// <summary>
    /// Cheat: adds one stack of every upgrade and sets the runs-played stat to 100.
    /// </summary>
    public void GetAllUpgrades()
    {
        for (int i = 0; i < UpgradeCollection.Instance.upgrades.Count; i++)
        {
            GameStateService.Instance.IncreaseStacks(i, 1);
        }

        GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED, 100);
        
        RefreshUpgrades();
    }

    /// <summary>
    /// Ends the run for good: the next non-hub Start begins a new run, upgrades and lives are reset
    /// and saved, and the scene change is passed to restartSceneScript with the exit mode.
    /// </summary>
    public void PermaDeath(SceneExitMode _mode)
    {
        // Wipe duck unlocks
        GameStateService.Instance.NewRun = true;
        ResetAllUpgrades();
        
        SavePlayer();
        
        if (isInHubWorld)
        {
            SceneManager.LoadScene("Menu");
            //Needed to play the Trailer...
            MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("mainMenu");
            
        }
        else
        {
            restartScene.PermaDeathMethod(_mode);
        }
    }

    public void SavePlayer()
    {
        UpdateHighestLevel(JourneyProgressionService.Instance.GlobalLevel);
        
        GameStateService.Instance.SaveGameState();
    }

    /// <summary>
    /// Restores a saved shield only when none is active, so ActivateShield side effects such as
    /// DuckLoad energy do not repeat for an existing shield.
    /// </summary>
    public void LoadShield(bool hasShield)
    {
        if (hasShield && shieldIsActive == false)
        {
            ActivateShield();
        }
    }

    /// <summary>
    /// The hub is a reset point with no lives display and with god mode on.
    /// </summary>
    public void HubWorldSetup()
    {
        GameStateService.Instance.NewRun = true;
        shieldIsActive = false;
        GameStateService.Instance.Shield = false;
        GameStateService.Instance.Lives = 3;
        ResetAllUpgrades();
        
        playerLivesUI.HideLives();

        ActivateGodMode();
    }

    /// <summary>
    /// Same reset as the hub, but without god mode, so tutorial damage is real.
    /// </summary>
    public void TutorialSetup()
    {
        GameStateService.Instance.NewRun = true;
        shieldIsActive = false;
        GameStateService.Instance.Shield = false;
        GameStateService.Instance.Lives = 3;
        ResetAllUpgrades();

        playerLivesUI.HideLives();
    }

    /// <summary>
    /// Freezes and hides the player for a teleport and then disables this component, which stops
    /// Update and FixedUpdate. The warping flag set first keeps EnableControl from handing control
    /// back.
    /// </summary>
    public void TeleportPlayerEffect()
    {
        warping = true;
        DisableControl();
        ExitTimeAction();
        ActivateGodMode();
        if (!staticCamera) cameraShaker.megaExplosionShake();
        GetComponentInChildren<SpriteRenderer>().enabled = false;
        shieldSprite.SetActive(false);
        godModeShield.SetActive(false);
        if (mode == PlayerMode.Default)
        {
            pmDefault.playerAimGunGameObject.SetActive(false);
        }
        Instantiate(warpParticles, transform.position, Quaternion.identity);
        rb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;

        enabled = false;
    }

    /// <summary>
    /// Adds a life unless dead, and unlocks an achievement when the count lands exactly on the
    /// required value.
    /// </summary>
    public void GetExtraLife()
    {
        if (!dead)
        {
            GameStateService.Instance.Lives += 1;
            playerLivesUI.UpdateLivesUI(false, false);

            if (GameStateService.Instance.Lives == AchievementsConstants.CONDITION_DUCK_DYNASTY)
            {
                AchievementsService.Instance.UnlockAchievement(AchievementsConstants.DUCK_DYNASTY);
            }
            
        }
    }

    /// <summary>
    /// Chooses a short cue with 2 or more lives and a long cue with exactly 1, per world. Since die
    /// calls this before RemoveLives, 2 or more means lives remain after the death. At 0 lives or
    /// in another world, nothing plays.
    /// </summary>
    private void SelectAndPlayPlayerDeathMusicCue()
    {
        if (JourneyProgressionService.Instance.WorldIdentifier < 2 && GameStateService.Instance.Lives >= 2)
        {
            // Play HIGH Tempo dying music
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/Music/PlayerDeadCues/PlayerDeadShortLabWorld");
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PlayerDead");

        }
        else if (JourneyProgressionService.Instance.WorldIdentifier < 2 && GameStateService.Instance.Lives >= 1)
        {
            // Play LOW Tempo dying music
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/Music/PlayerDeadCues/PlayerDeadLongLabWorld");
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PlayerDead");

        }
        else if (JourneyProgressionService.Instance.WorldIdentifier == 2 && GameStateService.Instance.Lives >= 2)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/Music/PlayerDeadCues/PlayerDeadShortDiscoWorld");
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PlayerDead");
        }
        else if (JourneyProgressionService.Instance.WorldIdentifier == 2 && GameStateService.Instance.Lives >= 1)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/Music/PlayerDeadCues/PlayerDeadLongDiscoWorld");
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PlayerDead");
        }
        else if (JourneyProgressionService.Instance.WorldIdentifier == 3 && GameStateService.Instance.Lives >= 2)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/Music/PlayerDeadCues/PlayerDeadShortDuckwashDimension");
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PlayerDead");
            MusicManagerNEW.Instance.SetGlobalFMODMusicParameters("duckwashLevel");
        }
        else if (JourneyProgressionService.Instance.WorldIdentifier == 3 && GameStateService.Instance.Lives >= 1)
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/Music/PlayerDeadCues/PlayerDeadLongDuckwashDimension");
            FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/PlayerDead");
        }
    }

    /// <summary>
    /// Clears the combo on a fixed one-second beat, not one second after the last hit.
    /// </summary>
    public IEnumerator comboTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            comboCounter = 0;
        }
    }


    /// <summary>
    /// A positive amount spends fuel and a negative one restores it, each shown through the energy
    /// number effect. The result is floored at 0 but not capped at max, so callers that add fuel
    /// clamp it first.
    /// </summary>
    public void ConsumeFuel(int amount)
    {
        fuelState.currentFuel -= amount;

        if (amount > 0)
        {
            energyNumbersVFX.TickEnergyConsumed(amount);
        }
        else if (amount < 0)
        {
            amount = -amount;
            energyNumbersVFX.TickEnergyRecharge(amount);
        }
        
        fuelState.currentFuel = Mathf.Max(fuelState.currentFuel, 0);
        
        OnFuelChanged?.Invoke();
    }

    /// <summary>
    /// Overflow beyond max is clamped. In survival mode it also scores 5 points per unit of the
    /// full requested amount. For example, with max 100, current 90 and 30 requested, the score
    /// rises by 150 and fuel by 10.
    /// </summary>
    public void chargeEnergyWithKronos(int energyAmount)
    {
        if ((fuelState.currentFuel + energyAmount) > fuelState.maxFuel)
        {
            if (isSurvivalMode)
            {
                PointsScriptSurvivalMode.scoreValue += energyAmount * 5;
            }
            energyAmount = Mathf.FloorToInt(fuelState.maxFuel - fuelState.currentFuel);
        }
        ConsumeFuel(-energyAmount);
    }

    public void UpdateHighestLevel(int level)
    {
        GameStateService.Instance.UpdateLevelProgress(level);
    }

    /// <summary>
    /// On success, the heart is placed now and also recorded in the static fields, so that the
    /// reloaded scene's Start places it again.
    /// </summary>
    public void ChanceToDropHeart()
    {
        if (Random.value <= chanceToDropHeartOnDeath)
        {
            freshDeath = true;
            lastDeathPosition = transform.position;
            Instantiate(extraLifePickUp, lastDeathPosition, Quaternion.identity);
            
        }

    }

    /// <summary>
    /// Plays the pickup sound, destroys the collected object, then gives the gun a disco ball
    /// charge.
    /// </summary>
    public void RetrieveMiniDiscoBall(GameObject _go, bool changeWeapon = false)
    {
        FMODUnity.RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/MiniDiscoBall_Pickup");
        Destroy(_go);
        playerAimGun.ChargeDiscoBall();
    }

    /// <summary>
    /// Leaving Duck deactivates pmDuck; entering Duck from Default or Cinematic deactivates
    /// pmDefault. Entering Cinematic changes no component, so the previous one stays active but
    /// stops receiving updates. mode is assigned before OnPlayerModeChanged fires, so listeners
    /// read the new value.
    /// </summary>
    public void TransformIntoMode(PlayerMode _mode)
    {
        switch (_mode)
        {
            case PlayerMode.Default:
                
                if (mode == PlayerMode.Duck)
                {
                    pmDuck.Deactivate();
                }
                
                pmDefault.Activate();
                break;
            
            case PlayerMode.Duck:

                if (mode == PlayerMode.Default || mode == PlayerMode.Cinematic)
                {
                    pmDefault.Deactivate();
                }
                
                pmDuck.Activate();
                OnTurnIntoDuck?.Invoke();
                break;
            
            case PlayerMode.Cinematic:
                break;
        }

        mode = _mode;
        OnPlayerModeChanged?.Invoke(mode);
    }

    /// <summary>
    /// Scaling to zero hides the HUD while keeping its object active, so other code that finds or
    /// drives it still works.
    /// </summary>
    public void ToggleHUD()
    {
        if (hudShown)
        {
            hudShown = false;
            PlayerHud.gameObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        }
        else
        {
            if (!hudShown)
            {
                hudShown = true;
                PlayerHud.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }

}
