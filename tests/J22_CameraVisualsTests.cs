/*
 * Builds small scenes by hand, mostly from bare GameObjects with private fields set through
 * Scenes.Set or reflection, and checks camera and visual components frame by frame. BuildCameraRig
 * and Modifier assemble the follow camera, boundaries, aim target, movement tracker and offset
 * modifiers, which the first three tests drive by moving the player and triggering input. Later
 * tests cover the intro camera and shake, parallax layers, sprite and flash animations, world
 * backgrounds with post-process profiles, lasers and locked map clouds. Objects are often created
 * inactive so their fields are in place before Awake and OnEnable run. The frame counts fit 1/60 s
 * steps: a 0.25 s sprite frame has switched after 17 frames, and a 0.5 s shake is still running
 * after 20 frames and over after 32.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;

public class J22_CameraVisualsTests : GameTest
{
    /// <summary>
    /// Player of the loaded level; MovePlayer shifts it and runs one frame.
    /// </summary>
    private Player m_player;
    /// <summary>
    /// The tracker on the rig object; Modifier creates every modifier as a child of this object.
    /// </summary>
    private PlayerMovementTracker m_tracker;

    private static GameObject Marker(GameObject _parent, string _name)
    {
        // Each marker carries a SpriteRenderer, so the tests can check whether the components show
        // or hide it.
        GameObject marker = Level.Child(_parent, _name);
        marker.AddComponent<SpriteRenderer>();
        return marker;
    }

    /// <summary>
    /// A level's camera rig: the virtual camera on the main camera, the level boundaries, the aim
    /// target and the movement tracker the offset modifiers read.
    /// </summary>
    private CinemachineVirtualCamera BuildCameraRig(bool _withBoundaries = true)
    {
        // Booting and loading a level first makes the player and Camera.main exist; the virtual
        // camera is added to the main camera's object.
        BootToMenu();
        m_player = Level.Load().Player;
        CinemachineVirtualCamera vCam = Camera.main.gameObject.AddComponent<CinemachineVirtualCamera>();
        GameObject rig = new GameObject("CameraRig");
        // Boundaries are optional so a level without them can be tested; each side gets its own
        // marker.
        if (_withBoundaries)
        {
            BoundariesController bounds = rig.AddComponent<BoundariesController>();
            bounds.m_AuxTop = Marker(rig, "Top").transform;
            bounds.m_AuxBottom = Marker(rig, "Bottom").transform;
            bounds.m_AuxLeft = Marker(rig, "Left").transform;
            bounds.m_AuxRight = Marker(rig, "Right").transform;
        }
        CameraTargetAim aim = rig.AddComponent<CameraTargetAim>();
        // CameraTargetAim's marker fields are private, so Scenes.Set writes them; AuxPlayer gets
        // no renderer.
        Scenes.Set(aim, "m_AuxBoundaries", Marker(rig, "AuxBoundaries").transform);
        Scenes.Set(aim, "m_AuxPlayer", Level.Child(rig, "AuxPlayer").transform);
        m_tracker = rig.AddComponent<PlayerMovementTracker>();
        return vCam;
    }

    private T Modifier<T>(params (string field, object value)[] _values) where T : CamModifier
    {
        // Named after the type and parented under the tracker's object; each modifier gets an
        // AuxVisual marker before the name and value pairs are written into its fields.
        T modifier = Level.Child(m_tracker.gameObject, typeof(T).Name).AddComponent<T>();
        modifier.m_AuxVisual = Marker(modifier.gameObject, "AuxVisual").transform;
        foreach ((string field, object value) in _values)
        {
            Scenes.Set(modifier, field, value);
        }
        return modifier;
    }

    private void MovePlayer(Vector3 _step)
    {
        // Moves the player in one jump, then runs a single frame so the tracker and modifiers
        // update on that step.
        m_player.transform.position += _step;
        PlayerLoopHost.RunFrame();
    }

    [Fact]
    public void CameraFollowsThePlayerAndMovementModifiersOffsetItAlongTheTrackedTravel()
    {
        CinemachineVirtualCamera vCam = BuildCameraRig();
        CamMod_HMovementOffset horizontal = Modifier<CamMod_HMovementOffset>(("m_OffsetMagnitude", 2f), ("m_SmoothFactor", 0.5f));
        CamMod_VMovementOffset vertical = Modifier<CamMod_VMovementOffset>(("m_OffsetMagnitudeUp", 1f), ("m_OffsetMagnitudeDown", 3f), ("m_SmoothFactor", 1f));
        PlayerLoopHost.RunFrames(2);

        // The follow target sits on the player, and the modifier and boundary markers start
        // hidden.
        Assert.Equal(m_player.transform.position, vCam.Follow.position);
        Assert.False(horizontal.m_AuxVisual.GetComponent<SpriteRenderer>().enabled);
        Assert.False(Object.FindObjectOfType<BoundariesController>().m_AuxTop.GetComponent<SpriteRenderer>().enabled);
        MovePlayer(new Vector3(0.3f, -0.4f, 0f));
        MovePlayer(new Vector3(0.3f, -0.4f, 0f));
        Assert.False(m_tracker.IsStatic);
        // Two calls with no movement between them give 0.6 and then 0.9, so GetOffset keeps state
        // between calls; the numbers fit halfway steps (smooth factor 0.5) toward 1.2, which is
        // magnitude 2 times the 0.6 travelled right.
        Assert.Equal(0.6f, horizontal.GetOffset(Time.deltaTime).x, 3);
        Assert.Equal(0.9f, horizontal.GetOffset(Time.deltaTime).x, 3);
        Assert.Equal(m_player.transform.position.x + 0.9f, horizontal.m_AuxVisual.position.x, 3);
        // -2.4 likewise fits down magnitude 3 times the 0.8 travelled down; up and down use
        // separate magnitudes.
        Vector3 down = vertical.GetOffset(Time.deltaTime);
        Assert.Equal(new Vector3(0f, -2.4f, 0f), down);
        MovePlayer(new Vector3(0f, 0.5f, 0f));
        // After moving up, the vertical offset is expected at the up magnitude 1.
        Assert.Equal(1f, vertical.GetOffset(Time.deltaTime).y, 3);

        // A frame without movement makes the tracker static: both offsets drop to zero, and the
        // horizontal marker returns to the player.
        PlayerLoopHost.RunFrame();
        Assert.True(m_tracker.IsStatic);
        Assert.Equal(Vector3.zero, horizontal.GetOffset(Time.deltaTime));
        Assert.Equal(Vector3.zero, vertical.GetOffset(Time.deltaTime));
        Assert.Equal(m_player.transform.position, horizontal.m_AuxVisual.position);
    }

    [Fact]
    public void AimingAndCrouchingOffsetTheFollowTargetByTheRigsActiveModifiers()
    {
        CinemachineVirtualCamera vCam = BuildCameraRig();
        // enableVisualComps makes the modifier markers visible, which is checked below.
        ConfigService.Instance.cameraFollowConfig.enableVisualComps = true;
        CamMod_AimOffset aim = Modifier<CamMod_AimOffset>(("m_IsActive", true), ("m_Intensity", 1f), ("m_OffsetMagnitude", 2f), ("m_SmoothFactor", 1f));
        Modifier<CamMod_CrouchOffset>(("m_IsActive", true), ("m_Intensity", 0.5f), ("m_OffsetMagnitude", 2f), ("m_SmoothFactor", 1f));
        PlayerInput input = Object.FindObjectOfType<PlayerInput>();
        input.SwitchCurrentControlScheme(PlayerInputUpdater.GAMEPAD_SCHEME);
        PlayerLoopHost.RunFrame();
        // Aim gets a Vector2 to the right under the gamepad scheme, and Crouch is started.
        input.actions.FindAction("Aim").Trigger(InputActionPhase.Performed, Vector2.right);
        input.actions.FindAction("Crouch").Trigger(InputActionPhase.Started);
        // Grounded is set directly, so the crouch offset can take effect.
        m_player.pmDefault.groundedComp.isGrounded = true;
        PlayerLoopHost.RunFrames(3);

        Assert.True(aim.m_AuxVisual.GetComponent<SpriteRenderer>().enabled);
        // The expected (2, -1) is aim intensity 1 × magnitude 2 to the right plus crouch intensity
        // 0.5 × magnitude 2 downward.
        Assert.Equal(m_player.transform.position + new Vector3(2f, -1f, 0f), vCam.Follow.position);
    }

    [Fact]
    public void CrouchOffsetWaitsItsDelayOnTheGroundAndTheAttractorPullsOnlyWithinItsRadius()
    {
        // A level without boundaries: the rig still sets up and hides its marker.
        BuildCameraRig(false);
        // StaticModeOnly keeps the crouch offset only while the player stands still, and the 0.1 s
        // delay must pass on the ground before it applies.
        CamMod_CrouchOffset crouch = Modifier<CamMod_CrouchOffset>(("m_OffsetMagnitude", 2f), ("m_SmoothFactor", 1f), ("m_CrouchDelay", 0.1f), ("m_StaticModeOnly", true));
        CamMod_AttractorOffset attractor = Modifier<CamMod_AttractorOffset>(("m_OffsetMagnitude", 5f));
        attractor.m_AuxVisual.position = new Vector3(3f, 4f, 0f);
        InputAction crouchAction = Object.FindObjectOfType<PlayerInput>().actions.FindAction("Crouch");
        PlayerLoopHost.RunFrames(2);

        crouchAction.Trigger(InputActionPhase.Started);
        // Not grounded yet, so even 0.2 s of crouching gives no offset.
        Assert.Equal(Vector3.zero, crouch.GetOffset(0.2f));
        m_player.pmDefault.groundedComp.isGrounded = true;
        PlayerLoopHost.RunFrame();
        // The delay adds up across calls: the first 0.05 s is under 0.1 s, and the second reaches
        // it, so the full (0, -2) applies at smooth factor 1.
        Assert.Equal(Vector3.zero, crouch.GetOffset(0.05f));
        Assert.Equal(new Vector3(0f, -2f, 0f), crouch.GetOffset(0.05f));
        MovePlayer(Vector3.right);
        // Moving under StaticModeOnly drops the offset.
        Assert.Equal(Vector3.zero, crouch.GetOffset(0.2f));
        PlayerLoopHost.RunFrame();
        crouchAction.Trigger(InputActionPhase.Canceled);
        // After crouch is released the offset stays zero, even following a still frame.
        Assert.Equal(Vector3.zero, crouch.GetOffset(0.2f));

        // The expected (2, 4) is the attractor at (3, 4) minus the player at (1, 0), where the
        // earlier step right put it from the origin; √20 ≈ 4.47 is within magnitude 5, while after
        // stepping 2 left the gap (4, 4) ≈ 5.66 is not.
        Assert.Equal(new Vector3(2f, 4f, 0f), attractor.GetOffset(0f));
        MovePlayer(new Vector3(-2f, 0f, 0f));
        Assert.Equal(Vector3.zero, attractor.GetOffset(0f));
        Assert.False(GameObject.Find("AuxBoundaries").GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void IntroCameraFramesThePivotsWithTheHudHiddenThenShakesFadeOut()
    {
        GameObject hud = new GameObject("PlayerHud");
        hud.AddComponent<PlayerHud>();
        // Three pivots for the intro to frame; their mean is (1, 4).
        foreach (Vector3 position in new[] { new Vector3(-6f, 0f, 0f), new Vector3(6f, 8f, 0f), new Vector3(3f, 4f, 0f) })
        {
            new GameObject("Pivot").AddComponent<IntroVCamPivot>().transform.position = position;
        }
        GameObject introObject = new GameObject("IntroVCam");
        introObject.SetActive(false);
        // The intro object stays inactive until its camera, target and event are set.
        IntroVCamController intro = introObject.AddComponent<IntroVCamController>();
        intro.m_IntroDelay = 0.5f;
        intro.m_IntroDuration = 2f;
        GameObject vCamObject = new GameObject("IntroVirtualCamera");
        vCamObject.SetActive(false);
        CinemachineVirtualCamera vCam = vCamObject.AddComponent<CinemachineVirtualCamera>();
        Scenes.Set(intro, "vCam", vCam);
        Scenes.Set(intro, "target", new GameObject("IntroTarget").transform);
        int zoomOuts = 0;
        intro.OnZoomOut = new UnityEngine.Events.UnityEvent();
        intro.OnZoomOut.AddListener(() => zoomOuts++);
        introObject.SetActive(true);

        PlayerLoopHost.RunFrame();
        // Follow is at the pivots' mean (1, 4) with z -10, and the size 14.4222 equals the
        // distance from (-6, 0) to (6, 8), √(12² + 8²) = √208; the HUD is hidden during the intro.
        Assert.Equal(new Vector3(1f, 4f, -10f), vCam.Follow.position);
        Assert.Equal(14.4222f, vCam.m_Lens.OrthographicSize, 3);
        Assert.False(hud.activeSelf);
        PlayerLoopHost.RunFrames(40);
        Assert.True(vCamObject.activeSelf);
        // By 103 frames the zoom-out event has fired once and the HUD is back; the intro camera
        // then switches off within 70 more frames.
        PlayerLoopHost.RunFrames(62);
        Assert.Equal(1, zoomOuts);
        Assert.True(hud.activeSelf);
        Assert.True(PlayerLoopHost.RunUntil(() => !vCamObject.activeSelf, 70));

        CinemachineVirtualCamera shakeCam = new GameObject("ShakeCam").AddComponent<CinemachineVirtualCamera>();
        CinemachineBasicMultiChannelPerlin noise = Level.Child(shakeCam.gameObject, "Noise").AddComponent<CinemachineBasicMultiChannelPerlin>();
        CinemachineShake shake = shakeCam.gameObject.AddComponent<CinemachineShake>();
        // The shake component registers itself as the static Instance when it is created.
        Assert.Same(shake, CinemachineShake.Instance);
        // Amplitude 3 for 0.5 s: still 3 after 20 frames and 0 after 32.
        shake.ShakeCamera(3f, 0.5f);
        Assert.Equal(3f, noise.m_AmplitudeGain);
        PlayerLoopHost.RunFrames(20);
        Assert.Equal(3f, noise.m_AmplitudeGain);
        PlayerLoopHost.RunFrames(12);
        Assert.Equal(0f, noise.m_AmplitudeGain);
    }

    [Fact]
    public void ParallaxLayersMoveByDepthScaleWithZoomAndShowOnlyInTheirWorlds()
    {
        // World 2 is current, so the layer allowed only in world 1 is hidden.
        JourneyProgressionService.Instance.WorldIdentifier = 2;
        Camera camera = new GameObject("Main Camera") { tag = TagsConstants.MAIN_CAMERA_TAG }.AddComponent<Camera>();
        camera.orthographicSize = 4.5f;
        GameObject controllerObject = new GameObject("Parallax");
        controllerObject.SetActive(false);
        ParallaxController controller = controllerObject.AddComponent<ParallaxController>();
        controller.m_Camera = camera;
        controller.m_nodeCamera = new GameObject("NodeCam").AddComponent<CinemachineVirtualCamera>();
        // The node and normal lens sizes, 3 and 5, bracket the main camera's 4.5 used for layer
        // scale.
        controller.m_nodeCamera.m_Lens.OrthographicSize = 3f;
        controller.m_normalCamera = new GameObject("NormalCam").AddComponent<CinemachineVirtualCamera>();
        controller.m_normalCamera.m_Lens.OrthographicSize = 5f;
        ParallaxLayer far = new GameObject("Far").AddComponent<ParallaxLayer>();
        far.m_LayerDepthValue = 50f;
        far.m_ZoomInScale = 0.5f;
        far.m_ZoomOutScale = 1f;
        ParallaxLayer near = new GameObject("Near").AddComponent<ParallaxLayer>();
        near.transform.position = new Vector3(4f, 2f, 0f);
        ParallaxLayer worldOne = new GameObject("WorldOneOnly").AddComponent<ParallaxLayer>();
        worldOne.m_WorldIndexPermission = new[] { 1 };
        worldOne.transform.position = new Vector3(7f, 0f, 0f);
        controllerObject.SetActive(true);
        PlayerLoopHost.RunFrame();

        Assert.False(worldOne.gameObject.activeSelf);
        Assert.True(far.gameObject.activeSelf);
        camera.transform.position = new Vector3(10f, -4f, -10f);
        PlayerLoopHost.RunFrame();
        // The far layer (depth 50) moves by half of the camera's (10, -4) travel; the near layer,
        // with no depth set, stays where it was.
        Assert.Equal(new Vector3(5f, -2f, 50f), far.transform.localPosition);
        Assert.Equal(new Vector3(4f, 2f, 0f), near.transform.localPosition);
        // 0.875 follows from 4.5 lying 0.75 of the way from 3 to 5, and 0.75 of the way from
        // zoom-in scale 0.5 to zoom-out scale 1 is 0.875.
        Assert.Equal(0.875f, far.transform.localScale.x, 3);
        // The hidden world-one layer keeps its position.
        Assert.Equal(new Vector3(7f, 0f, 0f), worldOne.transform.position);

        Player player = new GameObject("Player").AddComponent<Player>();
        // The Player is disabled, so only its object takes part, not its behaviour.
        player.enabled = false;
        parallaxBackground background = new GameObject("Background").AddComponent<parallaxBackground>();
        background.transform.position = new Vector3(10f, -4f, 20f);
        PlayerLoopHost.RunFrame();
        camera.transform.position = new Vector3(109f, -4f, -10f);
        PlayerLoopHost.RunFrame();
        // The camera moves 99 units right, and the background is expected at x 12, which is 2 past
        // where it started.
        Assert.Equal(new Vector3(12f, -4f, 20f), background.transform.position);
    }

    [Fact]
    public void SpriteAnimationsCallBackOnceAtTheEndUnlessReplayedLoopedOrDisabled()
    {
        // Empty sprites are enough, since only which sprite the renderer shows is checked.
        Sprite[] sprites = { Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero) };
        RendererSpriteAnimation anim = new GameObject("Anim").AddComponent<RendererSpriteAnimation>();
        anim.renderer = anim.gameObject.AddComponent<SpriteRenderer>();
        anim.sprites = sprites;
        anim.frameDuration = 0.25f;
        int done = 0;
        // Each callback adds a different amount, so the total shows which ones ran: 10 means only
        // the second.
        anim.PlayAnimation(() => done += 1);
        PlayerLoopHost.RunFrame();
        Assert.Same(sprites[0], anim.renderer.sprite);
        PlayerLoopHost.RunFrames(16);
        Assert.Same(sprites[1], anim.renderer.sprite);
        // Playing again before the end replaces the first callback, which never runs.
        anim.PlayAnimation(() => done += 10);
        PlayerLoopHost.RunFrames(40);
        Assert.Equal(10, done);
        // A looping animation never reaches its end, so after 120 frames the +100 callback has not
        // run.
        anim.isLoop = true;
        anim.PlayAnimation(() => done += 100);
        PlayerLoopHost.RunFrames(120);
        Assert.Equal(10, done);

        RendererSpriteAnimationWithEvents events = new GameObject("Events").AddComponent<RendererSpriteAnimationWithEvents>();
        events.spriteRenderer = events.gameObject.AddComponent<SpriteRenderer>();
        // ignorePause with time scale 0 lets this animation advance on unscaled time.
        events.ignorePause = true;
        List<string> log = new List<string>();
        events.frames = new[] { new SpriteAnimFrame { sprite = sprites[0], frameDuration = 0.5f, onFrameEvent = new UnityEngine.Events.UnityEvent() }, new SpriteAnimFrame { sprite = sprites[1], frameDuration = 0.5f, onFrameEvent = new UnityEngine.Events.UnityEvent() } };
        events.frames[0].onFrameEvent.AddListener(() => log.Add("frame0"));
        events.frames[1].onFrameEvent.AddListener(() => log.Add("frame1"));
        Time.timeScale = 0f;
        events.PlayAnimation(() => log.Add("done"));
        // PlayAnimation fires the first frame's event at once, before any frame runs.
        Assert.Equal(new[] { "frame0" }, log);
        PlayerLoopHost.RunFrames(70);
        // Two 0.5 s frames finish within 70 frames: frame1's event fires, then the end callback.
        Assert.Equal(new[] { "frame0", "frame1", "done" }, log);
        events.PlayAnimation(() => log.Add("cut"));
        PlayerLoopHost.RunFrame();
        // Disabling and re-enabling the object mid-play stops the animation, so the cut callback
        // never runs.
        events.gameObject.SetActive(false);
        events.gameObject.SetActive(true);
        PlayerLoopHost.RunFrames(70);
        Assert.DoesNotContain("cut", log);
        // Time.timeScale is global, so it is put back to 1.
        Time.timeScale = 1f;
    }

    [Fact]
    public void FlashLoopCyclesItsColoursUntilABreakRunsOnceAndHidesThePanel()
    {
        Flash flash = new GameObject("Flash").AddComponent<Flash>();
        flash.panel = flash.gameObject.AddComponent<SpriteRenderer>();
        flash.globalDuration = 0.5f;
        // The two loop colours change instantly each 0.5 s step; the break colour fades in.
        flash.loopColors = new List<ColorConfig> { new ColorConfig { color = Color.red, instaChange = true }, new ColorConfig { color = Color.blue, instaChange = true } };
        flash.breakColors = new List<ColorConfig> { new ColorConfig { color = Color.green } };
        int started = 0;
        // StartFlashLoop runs its callback before returning and enables the panel.
        flash.StartFlashLoop(() => started++);

        Assert.Equal(1, started);
        Assert.True(flash.panel.enabled);
        PlayerLoopHost.RunFrames(10);
        Assert.Equal(Color.red, flash.panel.color);
        // After 40 frames the second step shows blue, and after 70 it is back to red.
        PlayerLoopHost.RunFrames(30);
        Assert.Equal(Color.blue, flash.panel.color);
        PlayerLoopHost.RunFrames(30);
        Assert.Equal(Color.red, flash.panel.color);

        // The break fades toward green: after 15 frames the colour is neither red nor green, and
        // after 35 it is green with the panel disabled.
        flash.StartFlashBreak();
        PlayerLoopHost.RunFrames(15);
        Assert.NotEqual(Color.red, flash.panel.color);
        Assert.NotEqual(Color.green, flash.panel.color);
        PlayerLoopHost.RunFrames(20);
        Assert.Equal(Color.green, flash.panel.color);
        Assert.False(flash.panel.enabled);

        // Steps of no length give the frame back instead of looping within it.
        flash.globalDuration = 0f;
        // Run on a worker task with a 5 s wait, so a loop that never yields fails this assertion
        // instead of hanging the test run.
        Assert.True(Task.Run(() => { flash.StartFlashLoop(); PlayerLoopHost.RunFrames(2); }).Wait(5000));
    }

    /// <summary>
    /// A level's background: one animated layer of two tiles (one shown), a tinted back sprite and
    /// the post-process volume.
    /// </summary>
    private static BackgroundManager BuildBackground(Sprite[] _frames)
    {
        GameObject backgroundObject = new GameObject("Background");
        // Kept inactive until every controller field is set.
        backgroundObject.SetActive(false);
        SpriteRenderer[] tiles = { Level.Child(backgroundObject, "Tile0").AddComponent<SpriteRenderer>(), Level.Child(backgroundObject, "Tile1").AddComponent<SpriteRenderer>() };
        ManualSpriteController sprites = new ManualSpriteController();
        // ManualSpriteController is a plain object, so Scenes.Set writes its private tiles, frames
        // and 0.25 s frame duration.
        Scenes.Set(sprites, "m_tiles", tiles);
        Scenes.Set(sprites, "m_frames", _frames);
        Scenes.Set(sprites, "m_frameDuration", 0.25f);
        WorldBackgroundController background = backgroundObject.AddComponent<WorldBackgroundController>();
        background.animControllers = new List<ManualSpriteController> { sprites };
        // Only one of the two tiles is shown.
        background.visibleTiles = 1;
        BackgroundManager manager = backgroundObject.AddComponent<BackgroundManager>();
        manager.middleWorldBackgroundCtrl = background;
        manager.backRenderer = backgroundObject.AddComponent<SpriteRenderer>();
        manager.phase1Color = Color.yellow;
        manager.bossColor = Color.red;
        PostProcessAssigner assigner = backgroundObject.AddComponent<PostProcessAssigner>();
        assigner.target = backgroundObject.AddComponent<Volume>();
        assigner.profileMain = ScriptableObject.CreateInstance<VolumeProfile>();
        assigner.profileW2 = ScriptableObject.CreateInstance<VolumeProfile>();
        backgroundObject.SetActive(true);
        return manager;
    }

    [Fact]
    public void BackgroundsAndPostProcessFollowTheLevelAndTilesAnimateOnScaledTime()
    {
        BootToMenu();
        TimeMachine portal = new GameObject("TimeMachine").AddComponent<TimeMachine>();
        portal.enabled = false;
        // Disabled and kept across scene loads, so the bossLevel flag set later is still there in
        // the boss scene.
        Object.DontDestroyOnLoad(portal.gameObject);
        Sprite[] frames = { Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero) };
        BackgroundManager manager = BuildBackground(frames);
        // Includes inactive objects and lists the root's backRenderer first, then Tile0 and Tile1,
        // so tiles[1] is Tile0 and tiles[2] is Tile1.
        SpriteRenderer[] tiles = manager.GetComponentsInChildren<SpriteRenderer>(true);
        PlayerLoopHost.RunFrame();

        // The first phase colour tints the back sprite and the visible tile, and the main profile
        // is assigned.
        Assert.Equal(Color.yellow, manager.backRenderer.color);
        Assert.Equal(Color.yellow, tiles[1].color);
        Assert.True(tiles[1].enabled);
        Assert.False(tiles[2].enabled);
        Assert.Same(manager.GetComponent<PostProcessAssigner>().profileMain, manager.GetComponent<Volume>().profile);
        // 17 frames pass 0.25 s, so frame 1 shows; 60 frames at time scale 0 change nothing, and
        // 30 more reach about 0.78 s, the third step, which wraps the three frames back to index
        // 0.
        PlayerLoopHost.RunFrames(16);
        Assert.Same(frames[1], tiles[1].sprite);
        Time.timeScale = 0f;
        PlayerLoopHost.RunFrames(60);
        Assert.Same(frames[1], tiles[1].sprite);
        Time.timeScale = 1f;
        PlayerLoopHost.RunFrames(30);
        Assert.Same(frames[0], tiles[1].sprite);

        portal.bossLevel = true;
        // The build list now includes the world 2 boss scene, and the hook rebuilds the background
        // when it loads.
        SceneManager.SetBuildScenes(Scenes.INTRO, SceneConstants.SPECIAL_MENU, "Level_world2_BOSS");
        PlayerLoopHost.RegisterSceneHook("Level_world2_BOSS", () => manager = BuildBackground(frames));
        SceneManager.LoadScene("Level_world2_BOSS");
        PlayerLoopHost.RunFrames(2);
        // With bossLevel set, the back sprite takes bossColor, and the world 2 scene gets
        // profileW2.
        Assert.Equal(Color.red, manager.backRenderer.color);
        Assert.Same(manager.GetComponent<PostProcessAssigner>().profileW2, manager.GetComponent<Volume>().profile);
    }

    [Fact]
    public void DiscoLasersEndAheadOfTheirFirePointAndLockedCloudsAreGreyAndDark()
    {
        GameObject ball = new GameObject("DiscoBall") { tag = TagsConstants.DISCOBALL_TAG };
        ball.AddComponent<DiscoBall>();
        GameObject player = new GameObject("Player") { tag = TagsConstants.PLAYER_TAG };
        // The player is at (100, 0), and both expected end points are the fire point plus (100, 0,
        // 0): (5, 3) gives (105, 3) and (-4, 2) gives (96, 2).
        player.transform.position = new Vector3(100f, 0f, 0f);
        VFXDiscoBall discoLaser = Laser<VFXDiscoBall>(new Vector3(5f, 3f, 0f));
        VFXLaser laser = Laser<VFXLaser>(new Vector3(-4f, 2f, 0f));
        laser.spriteAnimator = laser.gameObject.AddComponent<Animator>();
        PlayerLoopHost.RunFrame();

        Assert.Equal(new Vector3(105f, 3f, 0f), discoLaser.m_lineRenderer.GetPosition(1));
        Assert.Equal(new Vector3(96f, 2f, 0f), laser.m_lineRenderer.GetPosition(1));

        GameObject mapObject = new GameObject("ProgressMap");
        mapObject.SetActive(false);
        // The map stays inactive; only OnUnlockChanged is called on it.
        ProgressMapViewController map = mapObject.AddComponent<ProgressMapViewController>();
        GameObject cloudsObject = new GameObject("Clouds");
        SaturationClouds clouds = cloudsObject.AddComponent<SaturationClouds>();
        // With first node 2 still locked, the cloud gets saturation 0 and brightness 0.1, and
        // unlocking node 2 raises both to 1.
        clouds.firstNodeIndex = 2;
        SpriteRenderer cloud = Level.Sprite(Level.Child(cloudsObject, "Cloud"));
        PlayerLoopHost.RunFrame();
        Assert.Equal(0f, cloud.material.GetFloat("_saturation"));
        Assert.Equal(0.1f, cloud.material.GetFloat("_brightness"));
        map.OnUnlockChanged(2);
        Assert.Equal(1f, cloud.material.GetFloat("_saturation"));
        Assert.Equal(1f, cloud.material.GetFloat("_brightness"));
    }

    private static T Laser<T>(Vector3 _position) where T : MonoBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        // Kept inactive so reflection sets laserFirePoint and m_lineRenderer before Awake and
        // OnEnable run; GetField(string) finds public fields only, so T must declare both as
        // public.
        go.SetActive(false);
        go.transform.position = _position;
        T laser = go.AddComponent<T>();
        typeof(T).GetField("laserFirePoint").SetValue(laser, go.transform);
        typeof(T).GetField("m_lineRenderer").SetValue(laser, go.AddComponent<LineRenderer>());
        go.SetActive(true);
        return laser;
    }
}
