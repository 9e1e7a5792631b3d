/*
 * Builds a small hub scene in code and checks what its parts do with the loaded game state.
 * BootToHub goes to the menu, lets a test change GameStateService before the hub loads, and
 * registers BuildHub as the hub's scene hook, so a fresh set of objects is built for every hub
 * load. Tests then read the fields BuildHub filled in, fire triggers with Enter and press keys
 * with PressF. To boot twice in one test, a test calls PlayerLoopHost.ResetWorld first, and it
 * sets DemoManager.DemoMode itself when it needs the full game rather than the demo.
 */
using System.Linq;
using FMODUnity;
using Localization;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J7: the hub's time machines, level portals, best level and runs, hub ducks, fishing and looks.
/// </summary>
public class J7_HubTests : GameTest
{
    /// <summary>
    /// Set by BuildHub on each hub load, so after a second BootToHub these fields point at the
    /// newest objects, not the first boot's.
    /// </summary>
    private Player m_player;
    /// <summary>
    /// The curtain's Animator, kept so the time-machine test can read which state entering put it
    /// in.
    /// </summary>
    private Animator m_crossfade;
    private HubTimeMachine m_timeMachine;
    private ImpossibleModeTimeMachine m_impossible;
    /// <summary>
    /// The Locked child of the impossible-mode machine; its active flag shows which view the lock
    /// state switched on.
    /// </summary>
    private GameObject m_impossibleLockedView;
    private LevelPortal m_survivalPortal;
    private HighestLevelScript m_highest;
    /// <summary>
    /// The Ducks parent under which the hub ducks are expected to be spawned.
    /// </summary>
    private Transform m_hubDucks;
    private FeelLikeFishing m_fishing;
    /// <summary>
    /// The sprite whose material gets the hair, glasses and coat colour flags from the looks in the
    /// game state.
    /// </summary>
    private SpriteRenderer m_looks;

    #region Hub scene
    /// <summary>
    /// Boots to the menu, lets the test change the loaded state, then opens the hub.
    /// </summary>
    private void BootToHub(System.Action<GameStateService> _setup = null)
    {
        BootToMenu();
        // Runs before the hub scene loads, so the lives, run flags and stats it sets are what the
        // hub components find when they start.
        _setup?.Invoke(GameStateService.Instance);
        // Registered before LoadScene so the hook fires for this load and the hub has its objects
        // when it starts.
        PlayerLoopHost.RegisterSceneHook(SceneConstants.SPECIAL_HUB, BuildHub);
        SceneManager.LoadScene(SceneConstants.SPECIAL_HUB);
        // Three frames let the load finish and the built components run their start-up before any
        // assertion.
        PlayerLoopHost.RunFrames(3);
    }

    /// <summary>
    /// Creates every hub object the tests touch and wires the references each component needs, so
    /// nothing is looked up from a real scene. It runs once per hub load through the scene hook.
    /// </summary>
    private void BuildHub()
    {
        // The player only takes the teleport here: its own Start (J9) is left out by keeping it disabled.
        GameObject playerObject = new GameObject("Player") { tag = TagsConstants.PLAYER_TAG };
        // Kept inactive while components and children are added, so no component wakes up before
        // its references are set; it is switched on at the end.
        playerObject.SetActive(false);
        playerObject.AddComponent<Rigidbody2D>();
        playerObject.AddComponent<BoxCollider2D>();
        m_player = playerObject.AddComponent<Player>();
        m_player.enabled = false;
        m_player.staticCamera = true;
        Child(playerObject.transform, "Visuals").AddComponent<SpriteRenderer>();
        m_player.shieldSprite = Child(playerObject.transform, "Shield");
        m_player.godModeShield = Child(playerObject.transform, "GodModeShield");
        m_player.warpParticles = Prefab("WarpParticles");
        m_player.pmDefault = playerObject.AddComponent<PlayerModeDefault>();
        m_player.pmDefault.playerAimGunGameObject = Child(playerObject.transform, "Gun");
        // This is the fishing spot: the fishing test moves the player back to x -3 to fish, and to
        // x -7 to be out of reach.
        playerObject.transform.position = new Vector3(-3f, 1.535f, 0f);
        playerObject.SetActive(true);

        // The curtain gets both an instant Image and a crossfade Animator; the crossfade is the
        // one the time-machine test checks.
        CurtainController curtain = new GameObject("Crossfade").AddComponent<CurtainController>();
        curtain.instantImage = curtain.gameObject.AddComponent<Image>();
        m_crossfade = curtain.crossfade = curtain.gameObject.AddComponent<Animator>();

        m_timeMachine = new GameObject("HubTimeMachine").AddComponent<HubTimeMachine>();
        // Enter sends the trigger message through this collider, so it stands for the time
        // machine's entry zone.
        m_timeMachine.collider = m_timeMachine.gameObject.AddComponent<BoxCollider2D>();

        m_impossible = new GameObject("ImpossibleModeTimeMachine").AddComponent<ImpossibleModeTimeMachine>();
        m_impossible.boxCollider = m_impossible.gameObject.AddComponent<BoxCollider2D>();
        m_impossibleLockedView = Child(m_impossible.transform, "Locked");
        // Both views are children of the machine, so the impossible-mode test can tell from
        // activeSelf which one the lock state turned on.
        m_impossible.activateWhenLocked = new[] { m_impossibleLockedView };
        m_impossible.activateWhenUnlocked = new[] { Child(m_impossible.transform, "Unlocked") };

        GameObject levelLoader = new GameObject("LevelLoader");
        Child(levelLoader.transform, "Crossfade").AddComponent<Animator>();
        m_survivalPortal = new GameObject("SurvivalPortal").AddComponent<LevelPortal>();
        m_survivalPortal.levelStringToTransport = SceneConstants.SPECIAL_SURVIVAL;
        // With one boss killed outside the demo the portal test expects it shut, with the lock
        // text formatted with 2; with two killed it opens.
        m_survivalPortal.bossesDefeatedToUnlock = 2;
        m_survivalPortal.collider = m_survivalPortal.gameObject.AddComponent<CircleCollider2D>();
        m_survivalPortal.lockObject = Child(m_survivalPortal.transform, "Lock");
        m_survivalPortal.demoLockObject = Child(m_survivalPortal.transform, "DemoLock");
        // The unlock text is a localized component whose TextMeshPro text the portal writes; the
        // test compares it with the Spanish string.
        m_survivalPortal.unlockComp = Child(m_survivalPortal.transform, "UnlockText").AddComponent<LocalizationComponent>();
        m_survivalPortal.unlockComp.m_Text = m_survivalPortal.unlockComp.gameObject.AddComponent<TextMeshProUGUI>();
        m_survivalPortal.unlockComp.m_FontKey = LocalizationGlobals.FONT_NORMAL;

        m_highest = new GameObject("HighestLevel").AddComponent<HighestLevelScript>();
        // The strings are the component's field names, so they must match those fields exactly for
        // the references to land.
        Scenes.Set(m_highest, "highestLevelNumber", Child(m_highest.transform, "Level").AddComponent<TextMeshProUGUI>());
        Scenes.Set(m_highest, "runsPlayedNumber", Child(m_highest.transform, "Runs").AddComponent<TextMeshProUGUI>());
        // The same Runs child whose text shows the run count, so hiding this object hides that
        // number.
        m_highest.runsPlayedGameObject = m_highest.transform.Find("Runs").gameObject;
        m_highest.demoAttemptsLeftGameObject = Child(m_highest.transform, "DemoAttempts");
        // Starts hidden; the best-level test expects the hub to show it in the demo while it hides
        // the runs line.
        m_highest.demoAttemptsLeftGameObject.SetActive(false);

        HubDucksManager ducks = new GameObject("HubDucksManager").AddComponent<HubDucksManager>();
        ducks.anchorsParentTransform = Child(ducks.transform, "Anchors").transform;
        // Two anchors at x -4 and x 4, both on y 0; the duck test expects every duck target to
        // stay on y 0 between those x values.
        Child(ducks.anchorsParentTransform, "A").transform.position = new Vector3(-4f, 0f, 0f);
        Child(ducks.anchorsParentTransform, "B").transform.position = new Vector3(4f, 0f, 0f);
        m_hubDucks = ducks.ducksParentTransform = Child(ducks.transform, "Ducks").transform;
        ducks.targetParentTransform = Child(ducks.transform, "Targets").transform;
        ducks.targetSpeed = 0.5f;
        // The prefab sits under an inactive holder, so the template never runs; the duck test
        // expects four copies under the Ducks parent.
        GameObject duckPrefab = Prefab("HubDuck");
        HubDuck duck = duckPrefab.AddComponent<HubDuck>();
        duck.visuals = Child(duckPrefab.transform, "Visuals").transform;
        duck.visuals.gameObject.AddComponent<SpriteRenderer>();
        // The duck test expects this setter's target to be the very transform the duck keeps as
        // its own target.
        duckPrefab.AddComponent<AIDestinationSetter>();
        ducks.hubDuckPrefab = duckPrefab;

        m_fishing = new GameObject("FeelLikeFishing").AddComponent<FeelLikeFishing>();
        Transform fishingT = m_fishing.transform;
        foreach (string field in new[] { "gunFX", "fishingRod", "fishingBauble", "slider", "result" })
        {
            GameObject part = Child(fishingT, field);
            // Only gunFX starts shown; the rod, bauble, slider and result views start hidden, and
            // the fishing test reads the rod and result flags.
            part.SetActive(field == "gunFX");
            Scenes.Set(m_fishing, field, part);
        }
        Scenes.Set(m_fishing, "lineR", fishingT.gameObject.AddComponent<LineRenderer>());
        Scenes.Set(m_fishing, "fishSR", Child(fishingT, "Fish").AddComponent<SpriteRenderer>());
        // Five empty sprites paired by index with the five names below; a successful catch is
        // expected to show one of these names.
        Scenes.Set(m_fishing, "fishes", Enumerable.Range(0, 5).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray());
        Scenes.Set(m_fishing, "fishStrings", new[] { "Carp", "Trout", "Pike", "Eel", "Boot" });
        // The fishing component gets the player's transform and the Player itself, so it can tell
        // where the player stands.
        Scenes.Set(m_fishing, "playerT", playerObject.transform);
        Scenes.Set(m_fishing, "ballT", Child(fishingT, "Ball").transform);
        Scenes.Set(m_fishing, "targetT", Child(fishingT, "Target").transform);
        Scenes.Set(m_fishing, "resultTxt", Child(fishingT, "ResultText").AddComponent<TextMeshProUGUI>());
        Scenes.Set(m_fishing, "pl", m_player);

        m_looks = new GameObject("ProgressMapCharacter").AddComponent<SpriteRenderer>();
        // A material is set so the colour script has one to write its flags into; the test reads
        // them back through material.
        m_looks.sharedMaterial = new Material((Shader)null);
        m_looks.gameObject.AddComponent<ColorChangeProgressMap>();
    }

    /// <summary>
    /// Creates an empty, active object under _parent. Tests find many of these again by name with
    /// Find, so the names act as keys.
    /// </summary>
    private static GameObject Child(Transform _parent, string _name)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent);
        return go;
    }

    /// <summary>
    /// A prefab asset: active itself, kept out of the running scene under an inactive holder.
    /// </summary>
    private static GameObject Prefab(string _name)
    {
        // A new inactive holder on each call, so every prefab has its own and none of them runs in
        // the scene.
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return Child(holder.transform, _name);
    }

    /// <summary>
    /// The player walks into a trigger; a disabled collider gets no trigger message, as in the engine.
    /// </summary>
    private void Enter(Collider2D _trigger)
    {
        if (_trigger.enabled)
        {
            // The player's BoxCollider2D is passed as the other collider, as the engine would pass
            // it on contact.
            _trigger.SendMessage("OnTriggerEnter2D", m_player.GetComponent<BoxCollider2D>());
        }
    }
    #endregion

    [Fact]
    public void EnteringTheHubTimeMachineStartsANewRunAndRequestsTheFirstLevel()
    {
        // Lives 1 and NewRun false are set so the test can see entering reset them to 3 and true.
        BootToHub(_state =>
        {
            _state.Lives = 1;
            _state.NewRun = false;
        });
        // The hub starts with MusicType 6; the check for 0 after entering shows the time machine
        // changed it.
        Assert.Equal(6f, RuntimeManager.GlobalParameters["MusicType"]);

        Enter(m_timeMachine.collider);
        // Taken right after the trigger so the wait for the ProgressMap scene can be measured: at
        // least 3 s is expected.
        float entered = Time.time;
        // RunUntil gives up after 600 frames, so a teleport that never loads the map fails here
        // rather than hanging.
        Assert.True(PlayerLoopHost.RunUntil(() => SceneManager.GetActiveScene().name == "ProgressMap", 600));

        Assert.True(Time.time - entered >= 3f);
        Assert.Equal(3, GameStateService.Instance.Lives);
        Assert.True(GameStateService.Instance.NewRun);
        // Visuals holds the only SpriteRenderer under the player, so this reads whether the
        // teleport hid the player's sprite.
        Assert.False(m_player.GetComponentInChildren<SpriteRenderer>().enabled);
        Assert.Equal(Animator.StringToHash("Crossfade_Start"), m_crossfade.GetCurrentAnimatorStateInfo(0).shortNameHash);
        Assert.Contains("event:/Gameplay/SFX/Other/TeleportSFX", RuntimeManager.StartedEvents);
        Assert.Contains("event:/Gameplay/SFX/Other/TeleportSFXEndlessMode", RuntimeManager.StartedEvents);
        // The map is expected to get a FirstLevel command for the first world's start level, with
        // the journey at level 1.
        Assert.Equal(ProgressMapService.LoadCommandType.FirstLevel, ProgressMapService.Instance.CommandType);
        Assert.Equal("Level_world1_start", ProgressMapService.Instance.m_SceneName);
        Assert.Equal(1, JourneyProgressionService.Instance.Level);
        Assert.Equal(0f, RuntimeManager.GlobalParameters["MusicType"]);
        Assert.Equal(0f, RuntimeManager.GlobalParameters["NumberOfBullets"]);
    }

    [Fact]
    public void ImpossibleModeStaysLockedInTheDemoAndUntilTheWorld3BossIsKilled()
    {
        BootToHub(_state => _state.GetStatWithID(GameStateService.STAT_GLOBAL_KILLBOSSW3).value = 1);
        // Killing the world 3 boss is not enough in the demo, which is the default after
        // BootToMenu: the machine stays locked, its collider off.
        Assert.True(m_impossible.locked);
        Assert.False(m_impossible.boxCollider.enabled);
        Assert.True(m_impossibleLockedView.activeSelf);

        PlayerLoopHost.ResetWorld();
        DemoManager.DemoMode = false;
        // Full game but no boss kill: still locked. DemoMode stays false into the third boot,
        // where only the boss stat is added.
        BootToHub();
        Assert.True(m_impossible.locked);

        PlayerLoopHost.ResetWorld();
        BootToHub(_state => _state.GetStatWithID(GameStateService.STAT_GLOBAL_KILLBOSSW3).value = 1);
        Assert.False(m_impossible.locked);
        Assert.False(m_impossibleLockedView.activeSelf);
        // Unlocking alone does not turn impossible mode on; that happens only on entering.
        Assert.False(GameStateService.Instance.ImpossibleModeActive);

        // One starting life is set on the machine so the test can tell the run's Lives came from
        // it.
        m_impossible.startLivesForThisMode = 1;
        Enter(m_impossible.boxCollider);
        Assert.True(PlayerLoopHost.RunUntil(() => SceneManager.GetActiveScene().name == "ProgressMap", 600));
        Assert.True(GameStateService.Instance.ImpossibleModeActive);
        Assert.Equal(1, GameStateService.Instance.Lives);
        Assert.Equal("Level_world1_start", ProgressMapService.Instance.m_SceneName);
    }

    [Fact]
    public void LevelPortalLocksByBossesKilledAndAlwaysInTheDemo()
    {
        // In the demo even five bosses keep the portal shut, and the demo lock is shown rather
        // than the normal lock.
        BootToHub(_state => _state.GetStatWithID(GameStateService.STAT_GLOBAL_BOSSESKILLED).value = 5);
        Assert.False(m_survivalPortal.collider.enabled);
        Assert.True(m_survivalPortal.demoLockObject.activeSelf);
        Assert.False(m_survivalPortal.lockObject.activeSelf);

        PlayerLoopHost.ResetWorld();
        DemoManager.DemoMode = false;
        BootToHub(_state => _state.GetStatWithID(GameStateService.STAT_GLOBAL_BOSSESKILLED).value = 1);
        Assert.False(m_survivalPortal.collider.enabled);
        Assert.True(m_survivalPortal.lockObject.activeSelf);
        Assert.False(m_survivalPortal.demoLockObject.activeSelf);
        // The Spanish text for this key has to carry a {0} placeholder, which the portal fills
        // with the count.
        string lockText = LocalizationService.Instance.GetTextWithKey("HUB_RunsToUnlock_01", (int)eSupportedLanguage.SPA);
        Assert.Contains("{0}", lockText);
        // The language is switched after the hub booted, and the portal's text is expected to
        // follow it.
        LocalizationService.Instance.SetLanguage(eSupportedLanguage.SPA);
        Assert.Equal(string.Format(lockText, 2), m_survivalPortal.unlockComp.m_Text.text);

        PlayerLoopHost.ResetWorld();
        BootToHub(_state =>
        {
            _state.StartNewRun();
            _state.GetStatWithID(GameStateService.STAT_GLOBAL_BOSSESKILLED).value = 2;
        });
        // With two bosses killed the portal opens: collider on, lock hidden and the unlock text
        // emptied.
        Assert.True(m_survivalPortal.collider.enabled);
        Assert.False(m_survivalPortal.lockObject.activeSelf);
        Assert.Equal(string.Empty, m_survivalPortal.unlockComp.m_Text.text);

        Enter(m_survivalPortal.collider);
        Assert.True(PlayerLoopHost.RunUntil(() => SceneManager.GetActiveScene().name == SceneConstants.SPECIAL_SURVIVAL, 600));
        // Entering the open portal loads the survival scene with MusicType 0.
        Assert.Equal(0f, RuntimeManager.GlobalParameters["MusicType"]);
    }

    [Fact]
    public void HubShowsBestLevelRunsDucksAndLooks()
    {
        BootToHub(_state =>
        {
            _state.GetStatWithID(GameStateService.STAT_GLOBAL_LEVELPROGRESS).value = 4;
            _state.GetStatWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED).value = 7;
            _state.AltHair = true;
        });

        // Best level 4 and runs 7 are written as plain numbers into the two TextMeshPro children.
        Assert.Equal("4", m_highest.transform.Find("Level").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("7", m_highest.transform.Find("Runs").GetComponent<TextMeshProUGUI>().text);
        // In the demo the runs line is hidden and the attempts-left line shown in its place.
        Assert.False(m_highest.runsPlayedGameObject.activeSelf);
        Assert.True(m_highest.demoAttemptsLeftGameObject.activeSelf);

        // AltHair sets only the hair flag to 1; the glasses and coat flags stay at 0.
        Assert.Equal(1f, m_looks.material.GetFloat("ChangeHairColor"));
        Assert.Equal(0f, m_looks.material.GetFloat("ChangeGlassesColor"));
        Assert.Equal(0f, m_looks.material.GetFloat("ChangeCoatColor"));

        HubDuck[] ducks = m_hubDucks.GetComponentsInChildren<HubDuck>();
        // Four ducks are expected at start; the 30 frames after it let them pick targets before
        // the checks.
        Assert.Equal(4, ducks.Length);
        PlayerLoopHost.RunFrames(30);
        foreach (HubDuck duck in ducks)
        {
            Assert.Same(duck.target, duck.GetComponent<AIDestinationSetter>().target);
            Assert.Equal(0f, duck.target.position.y);
            Assert.InRange(duck.target.position.x, -4f, 4f);
        }
    }

    [Fact]
    public void FishingRunsOnTheFKeyAtTheFishingSpot()
    {
        BootToHub();
        Transform ball = m_fishing.transform.Find("Ball");
        Transform target = m_fishing.transform.Find("Target");
        GameObject rod = m_fishing.transform.Find("fishingRod").gameObject;
        TMP_Text result = m_fishing.transform.Find("ResultText").GetComponent<TextMeshProUGUI>();

        // At x -7 the player is out of reach of the fishing spot, so F does nothing and the rod
        // stays hidden.
        m_player.transform.position = new Vector3(-7f, 1.535f, 0f);
        PressF();
        Assert.False(rod.activeSelf);

        m_player.transform.position = new Vector3(-3f, 1.535f, 0f);
        PressF();
        Assert.True(rod.activeSelf);
        // Placing the target on the ball makes the catch succeed; the rod is put away and one of
        // the fish names shown.
        target.localPosition = ball.localPosition;
        PressF();
        Assert.False(rod.activeSelf);
        Assert.Contains(result.text, new[] { "Carp", "Trout", "Pike", "Eel", "Boot" });

        // This press starts a new cast. The target is then put 0.4 on the side away from the ball,
        // so the next press misses and shows ":(".
        PressF();
        target.localPosition = new Vector3(ball.localPosition.x > 0f ? -0.4f : 0.4f, 0f, 0f);
        PressF();
        Assert.Equal(":(", result.text);
        // 301 frames, one more than five seconds at sixty frames a second, after which the result
        // view is expected hidden again.
        PlayerLoopHost.RunFrames(5 * 60 + 1);
        Assert.False(m_fishing.transform.Find("result").gameObject.activeSelf);
    }

    /// <summary>
    /// Holds F for one frame and releases it for one, so each call is a single press and the next
    /// call can press again.
    /// </summary>
    private static void PressF()
    {
        Input.SetKey(KeyCode.F, true);
        PlayerLoopHost.RunFrame();
        Input.SetKey(KeyCode.F, false);
        PlayerLoopHost.RunFrame();
    }
}
