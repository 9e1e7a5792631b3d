/*
 * Runs a level's exit portal. A returned duck opens the absorbing range, absorbed energy fills
 * toward a requirement, and reaching it charges the machine and spawns upgrade drops. Once those
 * drops are taken and a short delay passes, the player is warped to the next scene. Update runs a
 * fixed sequence each frame, and the flags duckReturned, isCharged, upgradeDropWasPickedUp and
 * pufferTime gate the steps in that order. The static warping, cheatsEnabled, bossDead and
 * grabbedEggs outlive the scene and are reset in Awake or Start. The next scene depends on the
 * tutorial, credits and boss flags, the duck type and the journey service.
 */
using EditorUtils;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


using LoadCommandType = ProgressMapService.LoadCommandType;

public class TimeMachine : MonoBehaviour
{
    public Animator animator;

    public TextMeshProUGUI soulsText;
    public GameObject SoulRange;
    public GameObject progressLevelView;
    public GameObject bringQuarkText;
    public Slider soulBar;
    public TextMeshProUGUI soulAbsorbed_bar;
    public TextMeshProUGUI soulAbsorbed_BlackText;
    public TextMeshProUGUI soulNeeded_bar;
    public TextMeshProUGUI soulNeeded_BlackText;

    /// <summary>
    /// FMOD event for the looping absorb sound. Its instance is created in Awake, started and
    /// stopped by the absorbing-range methods, and released in OnDestroy.
    /// </summary>
    [SerializeField] EventReference suckingSound;
    FMOD.Studio.EventInstance suckingSoundInstance;
    bool isSuckingSoundPlaying = false;

    [SerializeField] GameObject objectForSound;

    public SpriteRenderer timeMachineEffects;
    public Color[] worldColors;

    public Color textColorGreen;

    /// <summary>
    /// Energy absorbed so far. AbsorbSoul adds to it without a cap, while chargeEnergyWithKronos
    /// clamps it to soulsNeeded; charging fires once it reaches soulsNeeded.
    /// </summary>
    private int soulsAbsorbed = 0;
    /// <summary>
    /// Set in Awake from the journey's GlobalLevel, and forced to 0 every frame on boss levels.
    /// </summary>
    public int soulsNeeded = 0;

    public bool isCharged = false;
    public bool SoulRangeIsActivated = false;
    /// <summary>
    /// Set once a following duck comes within 3 units; absorbing and charging both wait for it.
    /// </summary>
    public bool duckReturned = false;
    public Animator transition;
    public bool tutorialLevel = false;
    public bool firstLevel = false;
    public bool bossLevel = false;
    public bool creditsLevel = false;
    /// <summary>
    /// Last gate for the warp in OnTriggerStay2D. It is set 0.5 s after the drops finish spawning,
    /// or at once by ExternalActivateCommand.
    /// </summary>
    public bool pufferTime = false;
    public static bool bossDead = false;

    [SerializeField] float fillSpeed = 0.8f;
    private Player thePlayer;

    public static bool cheatsEnabled = false;
    /// <summary>
    /// Static, so it is shared by every TimeMachine and survives scene loads. Awake resets it for
    /// each new level, and Warp sets it to block further warps.
    /// </summary>
    public static bool warping = false;

    [Space(10), Header("Drops ")]
    public WorldUpgradeDrop[] worldUpgradeDrops;

    public GameObject[] dropsAI;
    [Space(10)]
    public bool upgradeDropWasPickedUp;
    /// <summary>
    /// Static list of eggs the player grabbed, replaced with an empty list in each Start.
    /// InstanceDropsCoroutine moves these eggs, and CheckUpgradeDropStatus counts the active ones.
    /// </summary>
    public static List<GameObject> grabbedEggs = new List<GameObject>();
    public bool upgradeDropped = false;
    /// <summary>
    /// Pickups spawned at charge time. CheckUpgradeDropStatus skips its drop check until this holds
    /// at least one entry.
    /// </summary>
    [SerializeField] private WeaponPickUp[] drops;

    public GameObject machineChargedExplosion;
    /// <summary>
    /// Stays true until HandleFirstTimeCharge has run, so that block runs once per machine even
    /// though isCharged stays true every frame.
    /// </summary>
    bool oneUseSwitch = true;
    GameObject player;

    Coroutine DisableBarCoroutine;



    /// <summary>
    /// World picked by the returned duck's type (1 to 3). It selects worldColors[targetWorld - 1]
    /// and is passed to GetNextLevel for the next non-boss level.
    /// </summary>
    int targetWorld = 1;

    public bool externalActivation = false;
    public System.Action OnCharged;
    public System.Action OnPortalActive;
    public GameObject grabMeArrow;
    public GameObject effectAnimation;
    public Color greyedOutColor;

    int duckTypeIndex = 0;

    [SerializeField] private ParticleSystem explosionParticles;
    public Transform playerSpawnPos;

    public UnityEngine.Events.UnityEvent OnUnlockScene;

    /// <summary>
    /// Runs before Start, so soulsNeeded and the player references exist before Start writes the
    /// text and spawns the player.
    /// </summary>
    void Awake()
    {
        InitializeAudio();
        InitializeGameState();
        InitializePlayer();
        InitializeTimeMachine();

        // The tutorial forces world 1 before Start uses WorldIdentifier to index
        // worldUpgradeDrops.
        if (tutorialLevel)
        {
            JourneyProgressionService.Instance.WorldIdentifier = 1;
        }
    }

    void Start()
    {
        // Static state left by the previous level is reset here, and targetWorld returns to 1
        // until a duck says otherwise.
        grabbedEggs = new List<GameObject>();

        targetWorld = 1;
        bossDead = false;

        StartCoroutine(SpawnPlayerAtStartPosition());

        HandleTutorialLevel();
        UpdateSoulNeededText();


        int targetWorldIdentifier = JourneyProgressionService.Instance.WorldIdentifier;
        AchievementsService.Instance.UnlockWorld(targetWorldIdentifier);
        // Indexed by position: WorldIdentifier 1 uses element 0, so the array needs an entry for
        // every world up to the highest. InstanceDropsCoroutine instead matches on
        // worldIdentifier.
        WorldUpgradeDrop currentWorldUpgradeDrop = worldUpgradeDrops[targetWorldIdentifier - 1];
        foreach (var item in currentWorldUpgradeDrop.upgradeDrops)
        {
            PickupTrackerService.Instance.RegisterPickup(item.GetComponent<IPickupTrackable>());
        }

        grabMeArrow.SetActive(false);
    }

    /// <summary>
    /// Charges without absorbed energy and without spawning drops or invoking OnCharged. Setting
    /// upgradeDropWasPickedUp and pufferTime lets OnTriggerStay2D warp at once, and since isCharged
    /// is true, the next Update runs HandleFirstTimeCharge. A LevelView must exist in the scene.
    /// </summary>
    public void ExternalActivateCommand()
    {
        LevelView level_view = FindObjectOfType<LevelView>();

        isCharged = true;
        level_view.ResetRifts();

        PlayChargeCompleteSFX();

        animator.SetBool("isCharged", true);
        soulsText.text = "Ready!";
        soulsText.color = Color.white;

        if (!creditsLevel)
        {
            ChangeMusicParameter((int)MusicTypes.Runtime_Normal);
        }

        upgradeDropWasPickedUp = true;
        pufferTime = true;

        Debug.Log("PATRUSHKA");

    }

    /// <summary>
    /// Order matters: on boss levels the override sets soulsNeeded to 0 before
    /// HandleTimeMachineCharging compares against it in the same frame.
    /// </summary>
    void Update()
    {
        HandleCheatActivation();

        UpdateAbsorbKronitsSFX();
        UpdateBossLevelSoulRequirement();

        CheckUpgradeDropStatus();
        HandleTimeMachineCharging();
        HandleDuckReturn();
    }

    void OnDestroy()
    {
        CleanUpAudio();
    }

    #region Initialization
    void InitializeAudio()
    {
        suckingSoundInstance = RuntimeManager.CreateInstance(suckingSound);
        isSuckingSoundPlaying = false;
    }
    void InitializeGameState()
    {
        warping = false;

        // The requirement equals the journey's GlobalLevel with a floor of 1, so 0 gives 1 and 4
        // gives 4; credits levels need none.
        int loop = JourneyProgressionService.Instance.GlobalLevel;

        if (!creditsLevel)
        {
            soulsNeeded = loop;

            soulsNeeded = Mathf.Max(soulsNeeded, 1);
        }
        else
        {
            soulsNeeded = 0;
        }

    }
    void InitializePlayer()
    {
        thePlayer = FindObjectOfType<Player>();
        player = GameObject.Find("Player");

        // Without a LevelLoader object, transition keeps its value from the inspector.
        if (GameObject.Find("LevelLoader") != null)
        {
            transition = GameObject.Find("LevelLoader").GetComponentInChildren<Animator>();
        }
    }
    void InitializeTimeMachine()
    {
        DeactivateAbsorbingRange();
        // Clears the static flag that HandleFirstTimeCharge set in the previous level.
        WeaponPickUp.levelCompleted = false;
    }
    void HandleCheatActivation()
    {
        // Toggles once per chord: in the frame its last key goes down.
        if (Input.GetKey("x") && Input.GetKey("l") && Input.GetKey("r") && Input.GetKey("o")
            && (Input.GetKeyDown("x") || Input.GetKeyDown("l") || Input.GetKeyDown("r") || Input.GetKeyDown("o")))
        {
            ToggleCheats();
        }
    }
    void UpdateAbsorbKronitsSFX()
    {
        UpdateParametersOfAbsorbKronitsAscendingChimeSFX();
    }
    void UpdateBossLevelSoulRequirement()
    {
        if (bossLevel)
        {
            soulsNeeded = 0;
        }
    }
    void CheckUpgradeDropStatus()
    {
        // In impossible mode the drops count as taken, so the warp needs no pickups.
        if (GameStateService.Instance.ImpossibleModeActive)
        {
            upgradeDropWasPickedUp = true;
            return;
        }

        if (drops != null && drops.Length > 0)
        {
            // The machine counts as cleared only when every drop is used and no grabbed egg is
            // active. For example, two used drops with one egg still active give false: the effect
            // turns grey and the arrow is hidden.
            bool allDropsUsed = true;
            foreach (var drop in drops)
            {
                if (!drop.used)
                {
                    allDropsUsed = false;
                    break;
                }
            }

            var activeDucks = 0;
            foreach (var duck in grabbedEggs)
            {
                if (duck.active)
                {
                    activeDucks++;
                }
            }

            allDropsUsed = (allDropsUsed && activeDucks <= 0);

            upgradeDropWasPickedUp = allDropsUsed;
            grabMeArrow.SetActive(allDropsUsed);
            // duckTypeIndex is refreshed from targetWorld just before it indexes worldColors.
            UpdateTimeMachineColor();

            if (allDropsUsed)
            {
                effectAnimation.GetComponent<SpriteRenderer>().color = worldColors[duckTypeIndex];
            }
            else
            {
                effectAnimation.GetComponent<SpriteRenderer>().color = greyedOutColor;
            }
        }
    }
    void HandleTimeMachineCharging()
    {
        // With soulsNeeded at 0 (boss levels), this fires in the first frame after the duck
        // returns. It does not fire while Player.dead is set.
        if (soulsAbsorbed >= soulsNeeded && !isCharged && duckReturned && !Player.dead)
        {
            ChargeTimeMachine();
        }
    }
    void HandleDuckReturn()
    {
        // This runs in every frame the duck is within 3 units, so FlyToTimeMachine and the target
        // completion repeat until followingDuck is cleared.
        if (thePlayer.followingDuck != null && Vector3.Distance(thePlayer.followingDuck.transform.position, transform.position) < 3)
        {
            thePlayer.followingDuck.FlyToTimeMachine(transform);
            duckReturned = true;
            OffScreenTarget.Instance.MarkPortalTargetAsComplete();

            DetectTypeOfDuck();
            // The colour follows the duck type: a Disco duck gives targetWorld 2 and
            // worldColors[1].
            effectAnimation.GetComponent<SpriteRenderer>().color = worldColors[targetWorld - 1];

        }

        // isCharged is tested before the distance, so once HandleFirstTimeCharge has cleared
        // followingDuck this block isn't reached. While the duck sits within 0.2 units it runs
        // each frame, invoking OnPortalActive each time.
        if (duckReturned && !isCharged && Vector3.Distance(thePlayer.followingDuck.transform.position, transform.position) < 0.2f)
        {
            bringQuarkText.SetActive(false);
            ActivateAbsorbingRange();

            OnPortalActive?.Invoke();

            thePlayer.followingDuck.SetActivated(true);
            UpdateChargingUI();
        }

        if (isCharged)
        {
            HandleMachineCharged();

        }

        if (cheatsEnabled)
        {
            HandleCheatInputs();
        }
    }
    void DetectTypeOfDuck()
    {
        switch (thePlayer.followingDuck.currentType)
        {
            case Duck.QuarkType.Normal:
                targetWorld = 1; // Default
                break;

            case Duck.QuarkType.Disco:
                targetWorld = 2;
                break;

            case Duck.QuarkType.Rubber:
                targetWorld = 3;
                break;

            // Any other duck type leaves targetWorld unchanged.
            default:
                break;
        }
    }
    #endregion

    #region Logic
    void ToggleCheats()
    {
        cheatsEnabled = !cheatsEnabled;
    }
    void ChargeTimeMachine()
    {
        // isCharged is set first, and HandleTimeMachineCharging requires it to be false, so this
        // runs once per machine.
        isCharged = true;
        TimerSystem.Instance.CompleteLevel();
        progressLevelView.SetActive(true);
        bringQuarkText.SetActive(false);


        PlayChargeCompleteSFX();

        animator.SetBool("charging", false);
        animator.SetBool("isCharged", true);
        soulsText.text = "Ready!";
        soulsText.color = Color.white;
        DeactivateAbsorbingRange();
        SpawnUpgradeDrop();

        ChangeMusicParameter((int)MusicTypes.Runtime_Normal);
        OnCharged?.Invoke();
        FrameStopManager.StopFrameEffect(FrameStopManager.TimeMachineCompletedStopParams);
    }
    void UpdateChargingUI()
    {
        animator.SetBool("charging", true);
        soulBar.gameObject.SetActive(true);
        soulsText.enabled = false;
    }
    void HandleMachineCharged()
    {
        if (oneUseSwitch)
        {
            HandleFirstTimeCharge();
        }
    }
    void HandleCheatInputs()
    {
        // Holding all four keys with cheats on completes the level and warps. Warp sets warping
        // before its first yield, so the next frame's check fails and only one warp starts.
        if (Input.GetKey("h") && Input.GetKey("a") && Input.GetKey("c") && Input.GetKey("k") && !warping)
        {
            TimerSystem.Instance.CompleteLevel();
            StartCoroutine(Warp());
        }
    }
    void HandleFirstTimeCharge()
    {

        // DuckSaved is counted only when a duck is still following, which the
        // ExternalActivateCommand path does not require.
        if (thePlayer.followingDuck != null)
        {
            thePlayer.followingDuck.gameObject.SetActive(false);
            thePlayer.followingDuck = null;
            GameStateService.Instance.DuckSaved();
        }

        Instantiate(machineChargedExplosion, transform.position, Quaternion.identity);

        PlayMachineExplosionSFX();

        thePlayer.ActivateGodMode();
        // These static flags stay set for the rest of the level. WeaponPickUp.levelCompleted is
        // cleared again by InitializeTimeMachine when the next TimeMachine wakes.
        EnemyPortal.levelCompleted = true;
        endlessSpawner.stopSpawningPortals = true;
        WeaponPickUp.levelCompleted = true;
        oneUseSwitch = false;
    }

    #endregion

    #region SFX

    private void PlayChargeCompleteSFX()
    {
        RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Kronits/KronitsAbsorbedByTimeMachineComplete", objectForSound);
    }
    private void PlayMachineExplosionSFX()
    {
        RuntimeManager.PlayOneShotAttached("event:/Gameplay/SFX/Characters/Kronits/TimeMachineExplosion", objectForSound);
    }

    void ChangeMusicParameter(int parameterValue)
    {
        RuntimeManager.StudioSystem.setParameterByID(MusicManagerNEW.Instance.MusicTypeParamID, parameterValue);
    }

    /// <summary>
    /// Stops the sound with a fade-out and releases the instance created in InitializeAudio, so
    /// each machine frees its own sound when destroyed.
    /// </summary>
    void CleanUpAudio()
    {
        suckingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        suckingSoundInstance.release();
    }

    #endregion


    void UpdateTimeMachineColor()
    {
        duckTypeIndex = targetWorld - 1;
    }


    public IEnumerator SpawnPlayerAtStartPosition()
    {
        // Skipped in survival, credits and tutorial levels. Otherwise the player is shrunk to zero
        // scale and has no control for 1.5 s, then reappears at playerSpawnPos at its original
        // scale as the particles and teleport sound play.
        if (!player.GetComponent<Player>().isSurvivalMode && !creditsLevel && !tutorialLevel)
        {
            thePlayer.DisableControl();
            var initialScale = player.transform.localScale;
            player.transform.localScale = new Vector3(0f, 0f, 0f);
            timeMachineEffects.enabled = false;

            yield return new WaitForSeconds(1.5f);

            explosionParticles.Play();
            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFX");

            player.transform.position = playerSpawnPos.position;
            player.transform.localScale = initialScale;
            thePlayer.EnableControl();

            timeMachineEffects.enabled = true;
        }
    }
    void HandleTutorialLevel()
    {
        if (tutorialLevel)
        {
            thePlayer.ResetAllUpgrades();
            thePlayer.TutorialSetup();
        }
    }

    private void UpdateSoulNeededText()
    {
        soulNeeded_bar.text = soulsNeeded.ToString();
        soulNeeded_BlackText.text = soulsNeeded.ToString();
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Because staying inside is checked every frame, the warp starts in whichever frame the
        // last of the four conditions becomes true; warping then blocks further starts.
        if (other.tag == "Player"
            && isCharged
            && !warping
            && upgradeDropWasPickedUp
            && pufferTime)
        {
            StartCoroutine(Warp());
        }
    }

    IEnumerator PufferTime()
    {
        yield return new WaitForSeconds(0.5f);
        pufferTime = true;

    }
    public void WinLevel()
    {

        // Tutorial stats are zeroed before SavePlayer is called.
        if (thePlayer.tutorial)
        {
            ClearTutorialStats();
        }

        thePlayer.SavePlayer();
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_DEMOFIRSTTIME, 0);
    }

    void ClearTutorialStats()
    {
        string[] statsForTutorial = new string[]{
            GameStateService.STAT_GLOBAL_ENEMIESKILLED,
            GameStateService.STAT_GLOBAL_DUCKSSAVED,
            GameStateService.STAT_GLOBAL_BULLETSSHOT,
            GameStateService.STAT_GLOBAL_KRONITSCOLLECTED,
            GameStateService.STAT_GLOBAL_RUNSPLAYED,
            GameStateService.STAT_RUN_ENEMIESKILLED,
            GameStateService.STAT_RUN_DUCKSSAVED,
            GameStateService.STAT_RUN_BULLETSSHOT,
            GameStateService.STAT_RUN_KRONITSCOLLECTED
        };

        foreach (var statID in statsForTutorial)
        {
            // Each of the nine stats is set to 0 on the object GetStatWithID returns.
            GameStateService.Instance.GetStatWithID(statID, 0).value = 0;
        }
    }
    public void AbsorbSoul()
    {
        // Energy counts only after the duck has returned. Unlike chargeEnergyWithKronos, this adds
        // 1 with no cap and leaves the bar value unchanged.
        if (duckReturned)
        {
            soulsAbsorbed++;

            EditSoulAbsorbedText(soulsAbsorbed);
        }
    }

    void EditSoulAbsorbedText(int souls)
    {
        var stringSouls = souls.ToString();
        soulAbsorbed_bar.text = stringSouls;
        soulAbsorbed_BlackText.text = stringSouls;
    }

    public void ActivateAbsorbingRange()
    {
        // Both guards let this run every frame without restarting anything: the range and the
        // looping sound each start once and stay on until DeactivateAbsorbingRange.
        if (!SoulRangeIsActivated)
        {
            SoulRange.SetActive(true);
            SoulRangeIsActivated = true;
        }

        if (!isSuckingSoundPlaying)
        {
            suckingSoundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(objectForSound));
            suckingSoundInstance.start();
            isSuckingSoundPlaying = true;

        }
    }

    public void DeactivateAbsorbingRange()
    {
        // The sound stop and the bullet counter reset happen only when the range was on, so the
        // call from Awake does nothing unless SoulRangeIsActivated was already true.
        if (SoulRangeIsActivated)
        {
            SoulRange.SetActive(false);
            SoulRangeIsActivated = false;
            if (isSuckingSoundPlaying)
            {
                suckingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                isSuckingSoundPlaying = false;
            }
            bulletCounter.numberOfBullets = 0;
        }
    }
    public void SpawnRandomEgg()
    {
        Vector3 direction = player.transform.position - transform.position;

        // Range with int bounds excludes the maximum, so the index runs from 0 to dropsAI.Length -
        // 1, and dropsAI needs at least one prefab. The egg then gets an impulse of 3 toward the
        // player.
        int intRandom = UnityEngine.Random.Range(0, dropsAI.Length);

        var item= Instantiate(dropsAI[intRandom], transform.position, Quaternion.identity);

        Rigidbody2D rb = item.GetComponent<Rigidbody2D>();

        if (rb != null)
        {

            float force = 3f;
            rb.AddForce(direction.normalized * force, ForceMode2D.Impulse);

        }
    }
    public void SpawnUpgradeDrop()
    {     
        // upgradeDropped is set only at the end of InstanceDropsCoroutine.
        if (!upgradeDropped)
        {
            InstanceDrops();

        }
    }
    public void InstanceDrops()
    {

        StartCoroutine(InstanceDropsCoroutine());
    }


    private IEnumerator InstanceDropsCoroutine()
    {
        foreach (var duck in grabbedEggs)
        {
            // Grabbed eggs are parked far away at (1000, 1000) while the new drops spawn, then
            // brought back to the machine one by one.
            duck.transform.position = new Vector3(1000, 1000, 0);

        }
        // The direction is taken once, from where the player stands when spawning begins, so every
        // drop and egg is pushed the same way even if the player moves.
        Vector3 direction = player.transform.position - transform.position;

        var selectDrops = new List<GameObject>();


        // drops is replaced with a fresh array sized to this world's list, which
        // CheckUpgradeDropStatus then watches.
        selectDrops.AddRange(worldUpgradeDrops.FirstOrDefault(x => x.worldIdentifier == JourneyProgressionService.Instance.WorldIdentifier).upgradeDrops);
        drops = new WeaponPickUp[selectDrops.Count];


        for (int i = 0; i < selectDrops.Count; i++)
        {
            drops[i] = Instantiate(selectDrops[i], transform.position, Quaternion.identity).GetComponent<WeaponPickUp>();
            Rigidbody2D rb = drops[i].GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                float force = 3f;
                rb.AddForce(direction.normalized * force, ForceMode2D.Impulse);
            }
            // Spawns are 0.6 s apart: 3 drops and 2 eggs take 5 × 0.6 = 3 s before PufferTime adds
            // its 0.5 s.
            yield return new WaitForSeconds(0.6f);
        }


        for (int i = 0; i < grabbedEggs.Count; i++)
        {
            grabbedEggs[i].transform.position = transform.position;
            Rigidbody2D rb = grabbedEggs[i].GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                float force = 3f;
                rb.AddForce(direction.normalized * force, ForceMode2D.Impulse);
            }
            yield return new WaitForSeconds(0.6f);
        }

        StartCoroutine(PufferTime());
        upgradeDropped = true;
    }

    public IEnumerator Warp()
    {
        // Both flags are set before the first yield, so the trigger and cheat checks start no
        // second warp in the same frame.
        warping = true;
        Player.canControlPlayer = false;

        thePlayer.transform.position = transform.position;
        thePlayer.TeleportPlayerEffect();
        RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFX");

        WinLevel(); //Playerstats etc.

        // 1 s for the teleport effect, then the LevelLoader Start trigger, then 0.5 s more before
        // the bullet parameters are cleared and the next scene is chosen.
        yield return new WaitForSeconds(1f);

        transition.SetTrigger("Start");

        yield return new WaitForSeconds(0.5f);

        RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFXEndlessMode");

        RuntimeManager.StudioSystem.setParameterByName("NumberOfBullets", 0);
        RuntimeManager.StudioSystem.setParameterByName("NumberOfBulletsDisco", 0);

        LoadNextLevel();
    }

    private void LoadNextLevel()
    {
        if (tutorialLevel)
        {
            LoadFirstLevel();
        }
        else if (creditsLevel)
        {
            // When survival mode was newly unlocked, the flag is cleared and OnUnlockScene is
            // invoked instead; this method loads no scene on that path.
            if (JourneyProgressionService.Instance.newlyUnlockedSurvivalMode)
            {
                JourneyProgressionService.Instance.newlyUnlockedSurvivalMode = false;
                OnUnlockScene?.Invoke();
            }
            else
            {
            LoadCreditsOrDemoEnding();

            }
        }
        else
        {
            LoadNextLoopLevel();
        }
    }


    /// <summary>
    /// Loads the first level of the journey with the ID 1.
    /// </summary>
    private void LoadFirstLevel()
    {
        var firstLevelFromJourney = JourneyProgressionService.Instance.GetNextLevel(1);
        ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.FirstLevel, firstLevelFromJourney, 1);
    }

    /// <summary>
    /// In demo mode: loads the demo ending. Otherwise: starts again at the first level of the journey.
    /// </summary>
    public void LoadCreditsOrDemoEnding()
    {
        if (DemoManager.DemoMode)
        {
            targetWorld = 1;
            thePlayer.HubWorldSetup();
            ProgressMapService.Instance.LoadSceneByCommand(LoadCommandType.Ending, "DemoEndingScene");
        }
        else
        {
            MusicManagerNEW.Instance.SetGlobalFMODMusicParameters(FMODMusicParams.normalLevel);
            targetWorld = 1;

            var firstLevelFromJourney = JourneyProgressionService.Instance.GetNextLevel(1);
            ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.FirstLevel, firstLevelFromJourney, 1);
        }
    }

    private void LoadNextLoopLevel()
    {
        if (bossLevel)
        {
            // A boss in world 3 leads to an ending chosen by ImpossibleModeActive, each with its
            // own achievement. A boss in any other world loads ThankYouScene with credits music.
            if (JourneyProgressionService.Instance.WorldIdentifier == 3)
            {
                if (GameStateService.Instance.ImpossibleModeActive)
                {
                    ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.Ending, SceneConstants.SLIDES_ENDINGSECRET);
                    AchievementsService.Instance.UnlockAchievement(AchievementsConstants.MOVING_ON);
                }
                else
                {
                    ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.Ending, SceneConstants.SLIDES_ENDING);
                    AchievementsService.Instance.UnlockAchievement(AchievementsConstants.THE_BEGINNING);
                }
            }
            else
            {
                ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.Ending, "ThankYouScene");
                MusicManagerNEW.Instance.SetGlobalFMODMusicParameters(FMODMusicParams.credits);
            }
        }
        else
        {
            // The next level comes from the duck-chosen targetWorld. Level and IsBossLevelNext are
            // read from the service after this call, and the boss flag picks the Boss or Level
            // load command.
            var levelFromJourney = JourneyProgressionService.Instance.GetNextLevel(targetWorld);
            var nextLevelID = JourneyProgressionService.Instance.Level;

            if (JourneyProgressionService.Instance.IsBossLevelNext)
            {
                ProgressMapService.Instance.LoadSceneByCommand(LoadCommandType.Boss, levelFromJourney, nextLevelID);
            }
            else
            {
                ProgressMapService.Instance.LoadSceneByCommand(LoadCommandType.Level, levelFromJourney, nextLevelID);
            }
        }
    }
    public void chargeEnergyWithKronos(int energyAmount)
    {
        // Clamps at soulsNeeded: with 5 needed and 4 absorbed, adding 3 gives 5 rather than 7. The
        // bar then shows 5 / 5 = 1.
        if (soulsAbsorbed + energyAmount <= soulsNeeded)
        {
            soulsAbsorbed += energyAmount;
        }
        else if (soulsAbsorbed + energyAmount > soulsNeeded)
        {
            soulsAbsorbed = soulsNeeded;
        }


        EditSoulAbsorbedText(soulsAbsorbed);
        soulBar.value = ((float)soulsAbsorbed / soulsNeeded);

        // DisableBarCoroutine is never cleared, so only the first call starts the watcher, which
        // hides the bar once its value reaches exactly 1.
        if (DisableBarCoroutine == null)
        {
            DisableBarCoroutine = StartCoroutine(DisableSoulBar());
        }
    }


    private IEnumerator DisableSoulBar()
    {
        yield return new WaitUntil(() => soulBar.value == 1);
        soulBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps progress to the FMOD parameter on a 0 to 99 scale: 0 absorbed gives 0, a full or
    /// overfull machine gives 99, and 2 of 8 gives 25.
    /// </summary>
    private void UpdateParametersOfAbsorbKronitsAscendingChimeSFX()
    {
        if (soulsAbsorbed == 0) // Starting
        {
            RuntimeManager.StudioSystem.setParameterByName("TimeMachineChargePercentage", 0);
            return;
        }
        else if (soulsAbsorbed == soulsNeeded) // Maximum
        {
            RuntimeManager.StudioSystem.setParameterByName("TimeMachineChargePercentage", 99);
            return;
        }
        else if (soulsAbsorbed < soulsNeeded) // Between
        {
            RuntimeManager.StudioSystem.setParameterByName("TimeMachineChargePercentage", ((float)soulsAbsorbed / soulsNeeded) * 100);
            return;
        }
        else if (soulsAbsorbed >= soulsNeeded) // Standard-Maximum, falls soulsAbsorbed = soulsNeeded nie aufgefallen sein sollte.
        {
            RuntimeManager.StudioSystem.setParameterByName("TimeMachineChargePercentage", 99);
            return;
        }
    }
}
