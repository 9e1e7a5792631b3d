using System.Collections.Generic;
using FMODUnity;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class J18_PauseTests : GameTest
{
    private PauseMenu m_menu;
    private PauseMenuView m_view;

    public J18_PauseTests()
    {
        RunScene.ResetStatics();
    }

    /// <summary>
    /// Boots, starts a run in a level and runs its first frames (still within the warm-up).
    /// </summary>
    private void StartRun()
    {
        BootToMenu();
        RunScene.LoadLevel(false);
        m_menu = Object.FindObjectOfType<PauseMenu>();
        m_view = m_menu.pauseMenuView;
    }

    private static void Press(string _action)
    {
        Object.FindObjectOfType<PlayerInput>().actions.FindAction(_action).Trigger(InputActionPhase.Performed);
    }

    private static float PauseParameter => RuntimeManager.GlobalParameters["PauseMenuActive"];

    [Fact]
    public void PauseAndResumeRestoreTimeMusicAndTimer()
    {
        StartRun();
        int paused = 0, unpaused = 0;
        PauseSignal signal = Object.FindObjectOfType<PauseSignal>();
        signal.OnPause.AddListener(() => paused++);
        signal.OnUnpause.AddListener(() => unpaused++);
        GameObject vCam = Object.FindObjectOfType<Cinemachine.CinemachineVirtualCamera>(true).gameObject;
        PlayerLoopHost.RunFrames(60);
        float levelTime = TimerSystem.Instance.LevelTime;

        Press(PlayerInputUpdater.PAUSE_ACTION);
        PlayerLoopHost.RunFrames(60);

        Assert.True(PauseMenu.GameIsPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1f, PauseParameter);
        Assert.Equal(levelTime, TimerSystem.Instance.LevelTime);
        Assert.True(m_view.content.activeSelf && m_view.levelProgressView.activeSelf && m_view.pcControls.activeSelf && vCam.activeSelf);
        Assert.Equal((1, 0), (paused, unpaused));

        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(60);

        Assert.False(PauseMenu.GameIsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, PauseParameter);
        Assert.True(TimerSystem.Instance.LevelTime > levelTime);
        Assert.False(m_view.content.activeSelf || m_view.levelProgressView.activeSelf || vCam.activeSelf);
        Assert.Equal((1, 1), (paused, unpaused));
    }

    [Fact]
    public void PauseIsBlockedInTheWarmUpTheUpgradePickAndByItsOwnPress()
    {
        StartRun();
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(PauseMenu.GameIsPaused);

        PlayerLoopHost.RunFrames(60);
        m_menu.PauseTheGameForUpgrades();
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1f, PauseParameter);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(m_view.content.activeSelf);
        m_menu.ResumeTheGameAfterUpgrades();
        Assert.False(PauseMenu.GameIsPaused || PauseMenu.pickingUpgrade);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, PauseParameter);

        // The press that pauses also sends Cancel on a gamepad: it must not resume at once.
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(2);
        Assert.True(PauseMenu.GameIsPaused);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(PauseMenu.GameIsPaused);
    }

    [Fact]
    public void SettingsAndGamepadHintsFromPause()
    {
        StartRun();
        PlayerLoopHost.RunFrames(60);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Object.FindObjectOfType<PlayerInput>().SwitchCurrentControlScheme(PlayerInputUpdater.GAMEPAD_SCHEME);
        Assert.True(m_view.gamePadControls.activeSelf);
        Assert.False(m_view.pcControls.activeSelf);
        Assert.Same(m_view.resumeButton.gameObject, EventSystem.current.currentSelectedGameObject);

        m_menu.GoToSettings();
        PlayerLoopHost.RunFrame();
        Assert.True(m_view.settings.isActiveAndEnabled);
        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(2);
        Assert.False(m_view.settings.isActiveAndEnabled);
        Assert.True(PauseMenu.GameIsPaused);

        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(2);
        Assert.False(PauseMenu.GameIsPaused);
    }

    [Fact]
    public void CompletedWorldItemsOfferTheirVideoWhilePaused()
    {
        StartRun();
        foreach (string id in new[] { PlayerConstants.ID_WORLDITEM_RIFTSLASHER, PlayerConstants.ID_WORLDITEM_POCKETDUCKINATOR })
        {
            WorldItemState state = GameStateService.Instance.GetWorldItemStateWithID(id);
            state.shards = 3;
            state.bossToken = 1;
        }
        m_view.worldItemTooltipW1.ShowVideoPlayer();
        PlayerLoopHost.RunFrames(60);

        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(m_view.worldItemTooltipW1.context.activeSelf);
        Assert.Equal((true, false, true), (m_view.worldItemBtnW1.gameObject.activeSelf, m_view.worldItemBtnW2.gameObject.activeSelf, m_view.worldItemBtnW3.gameObject.activeSelf));
        Assert.Same(m_view.worldItemBtnW1, m_view.resumeButton.navigation.selectOnLeft);
        Assert.Same(m_view.worldItemBtnW3, m_view.worldItemBtnW1.navigation.selectOnDown);
        Assert.Same(m_view.worldItemBtnW1, m_view.worldItemBtnW3.navigation.selectOnUp);
        m_view.OnWorldItemButtonSelected(3);
        Assert.Equal(m_view.worldItemHighlightScale, Object.FindObjectOfType<WorldItemsUI>().m_worldItems[2].m_ItemCompleted.transform.localScale);

        m_view.OnWorldItemClickW3();
        PlayerLoopHost.RunFrames(30);
        Assert.True(m_view.vPlayerPopupW3.vPlayer.isPlaying);
        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(30);
        Assert.False(m_view.vPlayerPopupW3.gameObject.activeSelf);
        Assert.True(PauseMenu.GameIsPaused);

        Press(PlayerInputUpdater.CANCEL_ACTION);
        PlayerLoopHost.RunFrames(2);
        Assert.False(PauseMenu.GameIsPaused);
        Assert.Equal(Vector3.one, Object.FindObjectOfType<WorldItemsUI>(true).m_worldItems[2].m_ItemCompleted.transform.localScale);
    }

    [Fact]
    public void QuittingTheRunEndsItThroughTheStatsPopup()
    {
        StartRun();
        PlayerLoopHost.RunFrames(60);
        Press(PlayerInputUpdater.PAUSE_ACTION);

        m_menu.QuitGame();
        Assert.False(PauseMenu.GameIsPaused);
        Assert.Equal(0f, PauseParameter);
        Assert.False(m_view.content.activeSelf);
        Assert.True(PlayerLoopHost.RunUntil(() => Object.FindObjectOfType<StatsPopup>() != null, 60 * 5));
    }

    [Fact]
    public void QuittingTheTutorialGoesToTheMenuAndTheFinalDemoPopupEndsTheRun()
    {
        StartRun();
        PlayerLoopHost.RunFrames(60);
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_DEMORUNS, 2);
        m_menu.ShowFinalDemoPopUp();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(m_menu.finalDemoPopUp.gameObject.activeSelf);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Assert.False(m_view.content.activeSelf);

        Press(PlayerInputUpdater.CANCEL_ACTION);
        Assert.False(m_menu.finalDemoPopUp.gameObject.activeSelf);
        Assert.False(PauseMenu.GameIsPaused);
        Assert.True(Player.dead);
        Assert.Equal(0, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_DEMORUNS));
        Assert.True(PlayerLoopHost.RunUntil(() => Object.FindObjectOfType<StatsPopup>() != null, 60 * 5));

        RunScene.LoadLevel(false).tutorial = true;
        GameStateService.Instance.SetStatWithID(GameStateService.STAT_GLOBAL_DEMOFIRSTTIME, 0);
        PlayerLoopHost.RunFrames(60);
        Press(PlayerInputUpdater.PAUSE_ACTION);
        Object.FindObjectOfType<PauseMenu>().QuitGame();
        PlayerLoopHost.RunFrames(2);
        Assert.Equal(SceneConstants.SPECIAL_MENU, SceneManager.GetActiveScene().name);
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_DEMOFIRSTTIME));
        Assert.Equal(1f, RuntimeManager.GlobalParameters["MusicType"]);
    }
}

/// <summary>
/// The objects a level scene holds for a run: the player with its parts, the HUD, the pause menu
/// and the end-of-run popups, wired as the inspector would wire them.
/// </summary>
internal static class RunScene
{
    public const string LEVEL = "Level_1-1";

    /// <summary>
    /// The pause flags are statics that outlive a scene (and a test's world).
    /// </summary>
    public static void ResetStatics()
    {
        PauseMenu.GameIsPaused = false;
        PauseMenu.pickingUpgrade = false;
    }

    /// <summary>
    /// Loads the level (or the survival scene) through the scene manager, as the hub's portals do,
    /// and runs its first frames.
    /// </summary>
    public static Player LoadLevel(bool _survival)
    {
        string scene = _survival ? SceneConstants.SPECIAL_SURVIVAL : LEVEL;
        SceneManager.SetBuildScenes(Scenes.INTRO, SceneConstants.SPECIAL_MENU, SceneConstants.SPECIAL_HUB, LEVEL, SceneConstants.SPECIAL_SURVIVAL);
        PlayerLoopHost.RegisterSceneHook(LEVEL, () => Build(false));
        PlayerLoopHost.RegisterSceneHook(SceneConstants.SPECIAL_SURVIVAL, () => Build(true));
        SceneManager.LoadScene(scene);
        PlayerLoopHost.RunFrames(3);
        return Object.FindObjectOfType<Player>();
    }

    public static void Build(bool _survival)
    {
        List<GameObject> roots = new List<GameObject>();
        GameObject prefabs = Root(roots, "Prefabs");
        prefabs.SetActive(false);

        Root(roots, "EventSystem").AddComponent<EventSystem>();
        GameObject cameraObject = Root(roots, "Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<cameraShake>().camAnim = cameraObject.AddComponent<Animator>();
        Root(roots, "AstarPath").AddComponent<AstarPath>();
        Root(roots, "FrameStopManager").AddComponent<FrameStopManager>();
        if (!SingletonAsComponent<OffScreenTarget>.IsAlive)
        {
            OffScreenTarget offScreen = Root(roots, "OffScreenTarget").AddComponent<OffScreenTarget>();
            offScreen.duckTarget = new Targets { targetParticles = Child(offScreen.gameObject, "DuckHint").AddComponent<ParticleSystem>() };
            offScreen.portalTarget = new Targets { targetParticles = Child(offScreen.gameObject, "PortalHint").AddComponent<ParticleSystem>() };
        }

        Player player = BuildPlayer(roots, prefabs, _survival);
        BuildHud(roots);
        BuildPauseMenu(roots);
        BuildStatsPopup(roots);
        if (_survival)
        {
            BuildSurvival(roots, prefabs, player);
        }

        foreach (GameObject go in roots)
        {
            if (go != prefabs && go.name != "StatsPopup" && go.name != "SurvivalEndPopup")
            {
                go.SetActive(true);
            }
        }
    }

    #region Player
    private static Player BuildPlayer(List<GameObject> _roots, GameObject _prefabs, bool _survival)
    {
        GameObject go = Root(_roots, "Player");
        go.tag = "Player";
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<CircleCollider2D>();
        Player player = go.AddComponent<Player>();
        player.isSurvivalMode = _survival;
        player.damageCooldown = 1f;

        player.pmDefault = go.AddComponent<PlayerModeDefault>();
        player.pmDefault.animator = go.AddComponent<Animator>();
        player.pmDefault.visuals = Child(go, "Visuals");
        player.pmDefault.m_spriteRenderer = Sprite(player.pmDefault.visuals);
        player.pmDefault.groundedComp = go.AddComponent<groundedScript>();
        player.playerVisualsObject = player.pmDefault.visuals;

        player.pmDuck = go.AddComponent<PlayerModeDuck>();
        player.pmDuck.animator = player.pmDefault.animator;
        player.pmDuck.visuals = Child(go, "DuckVisuals");
        player.pmDuck.m_spriteRenderer = Sprite(player.pmDuck.visuals);
        player.pmDuck.groundedComp = player.pmDefault.groundedComp;
        player.pmDuck.kronoGlitchFilter = Child(go, "KronoGlitchFilter");
        player.pocketDuckComponent = go.AddComponent<PocketDuckComponent>();

        GameObject aim = Child(go, "Aim");
        GameObject gun = Child(aim, "GunTransform");
        Sprite(gun);
        player.pmDefault.playerAimGunGameObject = aim;
        PlayerAimGun aimGun = go.AddComponent<PlayerAimGun>();
        GameObject bullet = Child(_prefabs, "Bullet");
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<BulletScript>();
        aimGun.bulletTypes = new[] { bullet, bullet, bullet };
        aimGun.aimGunEndPointTransform = Child(aim, "GunEnd").transform;
        aimGun.gunAnimator = gun.AddComponent<Animator>();
        aimGun.gunTrail = Child(aim, "GunTrail");
        aimGun.shootingParticles = Child(_prefabs, "ShootingParticles");
        aimGun.gunSFXController = go.AddComponent<PlayerGunSFXController>();
        Set(aimGun, "GamepadAimCursor", Child(aim, "GamepadAimCursor"));
        go.AddComponent<restartSceneScript>();

        player.deathEffect = Child(_prefabs, "DeathEffect");
        player.extraLifePickUp = Child(_prefabs, "ExtraLife");
        player.shieldParticles = Child(_prefabs, "ShieldParticles");
        player.ExplosionNoChain = Child(_prefabs, "ExplosionNoChain");
        player.duckling = Child(_prefabs, "Duckling");
        player.shieldSprite = Child(go, "Shield");
        player.godModeShield = Child(go, "GodModeShield");
        player.deathFilter = Child(go, "DeathFilter");
        player.PickUpShieldParticles = Child(go, "PickUpShieldParticles").AddComponent<ParticleSystem>();
        player.teleportTrailGO = Child(go, "TeleportTrail");
        player.introTeleportVFX = Child(go, "IntroTeleport");
        player.outroTeleportVFX = Child(go, "OutroTeleport");
        return player;
    }
    #endregion

    #region HUD
    private static void BuildHud(List<GameObject> _roots)
    {
        GameObject hud = Root(_roots, "PlayerHud");
        hud.AddComponent<PlayerHud>();

        PlayerLivesUI lives = Child(hud, "Lives").AddComponent<PlayerLivesUI>();
        lives.entireHeartsUI = Child(lives.gameObject, "Hearts");
        lives.multipleHeartsUI = Child(lives.gameObject, "MultipleHearts");
        lives.heartArray = new[] { Heart(lives.entireHeartsUI), Heart(lives.entireHeartsUI), Heart(lives.entireHeartsUI) };
        lives.heartContainerView = Child(lives.entireHeartsUI, "Box").AddComponent<HeartContainerView>();
        lives.multipleHeart = Heart(lives.multipleHeartsUI);
        lives.heartMultipleContainerView = Child(lives.multipleHeartsUI, "Box").AddComponent<HeartContainerView>();
        lives.livesText = Child(lives.multipleHeartsUI, "Count").AddComponent<TextMeshProUGUI>();

        CanvasUpgradeHUD upgrades = Child(hud, "Upgrades").AddComponent<CanvasUpgradeHUD>();
        upgrades.tooltipObject = Child(upgrades.gameObject, "Tooltip").AddComponent<Tooltip>();
        upgrades.upgradesPool = new List<UpgradeElementHUD>();
        upgrades.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        upgrades.layoutGroup = upgrades.gameObject.AddComponent<GridLayoutGroup>();
        upgrades.menuOptions = new List<OnSelectableElement>();

        WeaponSwitchComponent weapons = Child(hud, "Weapons").AddComponent<WeaponSwitchComponent>();
        weapons.weaponView = weapons.gameObject.AddComponent<WeaponView>();
        weapons.weaponView.weaponElements = new WeaponElementView[0];
        weapons.weaponView.glitchableImage = weapons.gameObject.AddComponent<Image>();
    }

    private static HeartView Heart(GameObject _parent)
    {
        return Child(_parent, "Heart").AddComponent<HeartView>();
    }
    #endregion

    #region Pause
    private static void BuildPauseMenu(List<GameObject> _roots)
    {
        GameObject go = Root(_roots, "PauseMenu");
        PauseMenuView view = Child(go, "View").AddComponent<PauseMenuView>();
        view.content = Child(view.gameObject, "Content");
        view.content.SetActive(false);
        view.gamePadControls = Child(view.content, "GamepadControls");
        view.pcControls = Child(view.content, "PcControls");
        view.levelProgressView = Child(view.content, "LevelProgress");
        view.resumeButton = Child(view.content, "Resume").AddComponent<Button>();
        view.quitButton = Child(view.content, "Quit").AddComponent<Button>();
        view.worldItemBtnW1 = Child(view.content, "WorldItemW1").AddComponent<Button>();
        view.worldItemBtnW2 = Child(view.content, "WorldItemW2").AddComponent<Button>();
        view.worldItemBtnW3 = Child(view.content, "WorldItemW3").AddComponent<Button>();
        view.worldItemTooltipW1 = Tooltip(view.content, "TooltipW1");
        view.worldItemTooltipW2 = Tooltip(view.content, "TooltipW2");
        view.worldItemTooltipW3 = Tooltip(view.content, "TooltipW3");
        view.vPlayerPopupW1 = VideoPopup(view.gameObject, "VideoW1");
        view.vPlayerPopupW2 = VideoPopup(view.gameObject, "VideoW2");
        view.vPlayerPopupW3 = VideoPopup(view.gameObject, "VideoW3");
        view.settings = Settings(view.gameObject);

        WorldItemsUI items = Child(view.content, "WorldItems").AddComponent<WorldItemsUI>();
        items.m_worldItems = new WorldItemsUIElement[3];
        for (int i = 0; i < 3; i++)
        {
            items.m_worldItems[i] = new WorldItemsUIElement { m_ItemCompleted = Child(items.gameObject, "Completed" + i), m_ItemIncomplete = Child(items.gameObject, "Incomplete" + i) };
        }

        PauseMenu menu = go.AddComponent<PauseMenu>();
        menu.pauseMenuView = view;
        menu.finalDemoPopUp = Child(go, "FinalDemoPopUp").AddComponent<PopUp>();
        menu.finalDemoPopUp.gameObject.SetActive(false);
        menu.worldItemRiftSlasher = Child(go, "WorldItemRiftSlasher");
        menu.worldItemMiniDiscoBall = Child(go, "WorldItemMiniDiscoBall");
        menu.worldItemPocketDuckinator = Child(go, "WorldItemPocketDuckinator");
        menu.worldItemRiftSlasher.SetActive(false);
        menu.worldItemMiniDiscoBall.SetActive(false);
        menu.worldItemPocketDuckinator.SetActive(false);

        PauseSignal signal = Child(go, "PauseSignal").AddComponent<PauseSignal>();
        signal.OnPause = new UnityEngine.Events.UnityEvent();
        signal.OnUnpause = new UnityEngine.Events.UnityEvent();
        GameObject vCam = Root(_roots, "PauseVCam");
        Scenes.Set(vCam.AddComponent<PauseVCamController>(), "vCam", Child(vCam, "VCam").AddComponent<Cinemachine.CinemachineVirtualCamera>());
    }

    private static VidepPlayerTooltip Tooltip(GameObject _parent, string _name)
    {
        VidepPlayerTooltip tooltip = Child(_parent, _name).AddComponent<VidepPlayerTooltip>();
        tooltip.context = Child(tooltip.gameObject, "Context");
        tooltip.vPlayer = tooltip.context.AddComponent<VideoPlayer>();
        tooltip.vPlayer.clip = new VideoClip { name = _name, length = 3f };
        return tooltip;
    }

    private static VideoPlayerPopup VideoPopup(GameObject _parent, string _name)
    {
        VideoPlayerPopup popup = Child(_parent, _name).AddComponent<VideoPlayerPopup>();
        popup.context = Child(popup.gameObject, "Context");
        popup.vPlayer = Child(popup.context, "Video").AddComponent<VideoPlayer>();
        popup.vPlayer.clip = new VideoClip { name = _name, length = 3f };
        popup.animTutoIntro = Child(popup.context, "Intro").AddComponent<ScaleAnimation>();
        popup.animTutoOutro = Child(popup.context, "Outro").AddComponent<ScaleAnimation>();
        popup.closeBtnGO = Child(popup.context, "Close");
        popup.gamePadControls = Child(popup.context, "GamepadControls");
        popup.pcControls = Child(popup.context, "PcControls");
        popup.gameObject.SetActive(false);
        return popup;
    }

    private static SettingsController Settings(GameObject _parent)
    {
        GameObject go = Child(_parent, "Settings");
        go.SetActive(false);
        SettingsController settings = go.AddComponent<SettingsController>();
        settings.m_firstButton = Child(go, "FullscreenOnButton");
        settings.m_CloseButton = Child(go, "CloseButton");
        Set(settings, "m_resetBtn", Child(go, "ResetButton").AddComponent<Button>());
        Set(settings, "fullscreenStatus", Text(go, "FullscreenStatus", "STG_On"));
        Set(settings, "languageComp", Text(go, "Language", "STG_LanguageOptions"));
        Set(settings, "confirmationTexts", new LocalizationComponent[0]);
        GameObject popUp = Child(go, "ConfirmPopUp");
        popUp.SetActive(false);
        Set(settings, "m_confirmationPopUp", popUp.AddComponent<SettingsConfirmPopUp>());
        return settings;
    }
    #endregion

    #region Popups
    private static void BuildStatsPopup(List<GameObject> _roots)
    {
        StatsPopup popup = Root(_roots, "StatsPopup").AddComponent<StatsPopup>();
        popup.m_Screenshot = Child(popup.gameObject, "Screenshot").AddComponent<Image>();
        popup.m_MainSelectButton = Child(popup.gameObject, "Continue");
        popup.m_Stat_CurrentLevel = Stat(popup.gameObject, GameStateService.STAT_RUN_LEVELPROGRESS);
        popup.m_Stat_HighestLevel = Stat(popup.gameObject, GameStateService.STAT_GLOBAL_LEVELPROGRESS);
        popup.m_Stat_HighestLevel.m_UseAlternativeIfImpossibleMode = true;
        popup.m_Stat_HighestLevel.m_AlternativeKey = GameStateService.STAT_GLOBAL_IMPOSSIBLELEVELPROGRESS;
        popup.m_Stat_BulletsShot = Stat(popup.gameObject, GameStateService.STAT_RUN_BULLETSSHOT);
        popup.m_Stat_EnemiesDefeated = Stat(popup.gameObject, GameStateService.STAT_RUN_ENEMIESKILLED);
        popup.m_Stat_EnemiesDefeated.m_SubscribeToChange = true;
        popup.m_Stat_KronitsCollected = Stat(popup.gameObject, GameStateService.STAT_RUN_KRONITSCOLLECTED);
        popup.m_Stat_KronitsCollected.m_InlineGraphicIdx = 3;
        popup.m_Stat_DucksSaved = Stat(popup.gameObject, GameStateService.STAT_RUN_DUCKSSAVED);
    }

    private static StatView Stat(GameObject _parent, string _id)
    {
        StatView view = Child(_parent, _id).AddComponent<StatView>();
        view.m_OnStartStatId = _id;
        view.m_StatName = Text(view.gameObject, "Name", null);
        view.m_Stat_Value = Child(view.gameObject, "Value").AddComponent<TextMeshProUGUI>();
        return view;
    }

    /// <summary>
    /// Two core spawners driven by the rounds, the points counter, the shop (an armed duck, a
    /// shield) and the end popup.
    /// </summary>
    private static void BuildSurvival(List<GameObject> _roots, GameObject _prefabs, Player _player)
    {
        GameObject portal = Child(_prefabs, "Portal");
        endlessModeRounds rounds = Root(_roots, "Rounds").AddComponent<endlessModeRounds>();
        rounds.roundText = Child(rounds.gameObject, "RoundText").AddComponent<TextMeshProUGUI>();
        rounds.CoreSpawners = new endlessSpawner[2];
        for (int i = 0; i < 2; i++)
        {
            endlessSpawner spawner = Child(rounds.gameObject, "CoreSpawner" + i).AddComponent<endlessSpawner>();
            spawner.controlledExternally = true;
            spawner.Portalspawnee = portal;
            spawner.portalSpawnedLimit = 10;
            spawner.SpawnPortalEveryXSeconds = 10;
            spawner.spawnPos = Child(spawner.gameObject, "SpawnPos");
            spawner.targetTransform = spawner.transform;
            rounds.CoreSpawners[i] = spawner;
        }
        _player.endlessModeRoundsScript = rounds;

        GameObject points = Root(_roots, "Points");
        points.tag = "pointsScriptObject";
        points.AddComponent<TextMeshProUGUI>();
        _player.pointsScriptSurvivalMode = points.AddComponent<PointsScript>();

        GameObject shieldParticles = Child(_prefabs, "BuyingParticles");
        duckWithWeapon duck = Root(_roots, "DuckWithWeapon").AddComponent<duckWithWeapon>();
        duck.gameObject.AddComponent<CircleCollider2D>();
        duck.survivalMode = true;
        duck.followSpeed = 5f;
        duck.canvas = Child(duck.gameObject, "PriceCanvas").AddComponent<Canvas>();
        duck.animator = duck.gameObject.AddComponent<Animator>();
        duck.FollowTargetObject = Child(_player.gameObject, "DuckFollowTarget");
        duck.shieldPickupSpawnee = shieldParticles;
        duck.laser = Child(duck.gameObject, "Laser");
        duck.duckSprite = Sprite(Child(duck.gameObject, "Sprite"));
        GameObject duckGun = Child(duck.gameObject, "Gun");
        Child(duckGun, "Aim");
        duck.duckAimGun = duckGun.AddComponent<DuckAimGun>();
        duck.duckAimGun.gunAnimator = duckGun.AddComponent<Animator>();
        duck.duckAimGun.gunSprite = Sprite(duckGun);
        duck.duckAimGun.aimGunEndPointTransform = Child(duckGun, "GunEnd").transform;
        duck.duckAimGun.gunTrail = Child(duckGun, "GunTrail");
        duck.duckAimGun.shootingParticles = Child(_prefabs, "ShootingParticles");
        duck.duckAimGun.bulletTypes = _player.GetComponent<PlayerAimGun>().bulletTypes;
        duckWithWeaponPriceScript price = Child(duck.canvas.gameObject, "Price").AddComponent<duckWithWeaponPriceScript>();
        price.gameObject.AddComponent<TextMeshProUGUI>();
        price.duckWithWeaponScript = duck;

        shieldPickUpSurvivalMode shield = Root(_roots, "ShieldShop").AddComponent<shieldPickUpSurvivalMode>();
        shield.priceText = Child(shield.gameObject, "Price").AddComponent<TextMeshProUGUI>();
        shield.buyingParticles = shieldParticles;

        SurvivalEndPopup popup = Root(_roots, "SurvivalEndPopup").AddComponent<SurvivalEndPopup>();
        popup.m_MainSelectButton = Child(popup.gameObject, "Retry");
        popup.m_CurrentRounds = Child(popup.gameObject, "Rounds").AddComponent<TextMeshProUGUI>();
    }
    #endregion

    #region Helpers
    private static GameObject Root(List<GameObject> _roots, string _name)
    {
        GameObject go = new GameObject(_name);
        go.SetActive(false);
        _roots.Add(go);
        return go;
    }

    public static GameObject Child(GameObject _parent, string _name)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent.transform);
        return go;
    }

    public static LocalizationComponent Text(GameObject _parent, string _name, string _key)
    {
        GameObject go = Child(_parent, _name);
        LocalizationComponent text = go.AddComponent<LocalizationComponent>();
        text.m_Text = go.AddComponent<TextMeshProUGUI>();
        text.m_Key = _key;
        text.m_FontKey = LocalizationGlobals.FONT_NORMAL;
        return text;
    }

    private static SpriteRenderer Sprite(GameObject _go)
    {
        SpriteRenderer renderer = _go.AddComponent<SpriteRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        return renderer;
    }

    private static void Set(object _target, string _field, object _value) => Scenes.Set(_target, _field, _value);
    #endregion
}
