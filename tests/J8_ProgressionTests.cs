/*
 * Drives the progress map and the journey between levels, and checks what each load command leaves
 * on screen and in the run's state. BootWithMap registers BuildProgressMap as the ProgressMap
 * scene's hook; it builds eight nodes, each with a flash and a rift whose Image colour shows
 * locked, repaired or unlocked. Tests send ProgressMapService.LoadSceneByCommand, wait for the map
 * and for the pawn to reach a node, then read rift colours and band-aids. Other tests use
 * JourneyProgressionService and TimerSystem directly, without the map. m_asyncLoad has to be set
 * before BootWithMap for the map to load asynchronously.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Scripts.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J8: the run from level to level, boss to boss and loop to loop, through the progress map.
/// </summary>
public class J8_ProgressionTests : GameTest
{
    private const string PROGRESS_MAP = "ProgressMap";
    private const int NODES = 8;

    /// <summary>
    /// Each rift state gets a colour of its own, so a rift's Image colour tells which data was
    /// applied; UNLOCKED holds one colour per mode, indexed by EMode.
    /// </summary>
    private static readonly Color LOCKED = Color.black;
    private static readonly Color REPAIRED = Color.green;
    private static readonly Color[] UNLOCKED = { Color.white, Color.red, Color.blue };

    /// <summary>
    /// One list reused across map loads: it is cleared and refilled on each build and handed to the
    /// map as its node list.
    /// </summary>
    private readonly List<AnimatedNode> m_nodes = new List<AnimatedNode>();
    private ProgressMapViewController m_map;
    private LevelView m_levelView;
    /// <summary>
    /// Copied onto the map when it is built, so it only takes effect if set before the map loads.
    /// </summary>
    private bool m_asyncLoad;

    #region Progress map scene
    private void BootWithMap()
    {
        BootToMenu();
        PlayerLoopHost.RegisterSceneHook(PROGRESS_MAP, BuildProgressMap);
    }

    private void BuildProgressMap()
    {
        // Cleared first because the list is shared with the map; a second map load must not keep
        // the old, destroyed nodes.
        m_nodes.Clear();
        m_map = new GameObject("ProgressMapViewController").AddComponent<ProgressMapViewController>();
        m_map.useAsyncLoad = m_asyncLoad;
        m_map.nodes = m_nodes;
        for (int i = 0; i < NODES; i++)
        {
            m_nodes.Add(BuildNode(i));
        }

        m_map.pawn = new GameObject("Pawn").AddComponent<AnimatedPawn>();
        m_map.pawn.pawnAnimator = m_map.pawn.gameObject.AddComponent<PawnAnimator>();
        m_map.pawn.pawnAnimator.animator = m_map.pawn.gameObject.AddComponent<Animator>();
        // The pawn's move between nodes eases in and out from 0 to 1, so it lands exactly on the
        // node's position.
        m_map.pawn.curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        m_map.curtain = new GameObject("Curtain").AddComponent<CurtainController>();
        m_map.curtain.instantImage = m_map.curtain.gameObject.AddComponent<Image>();
        m_map.curtain.crossfade = m_map.curtain.gameObject.AddComponent<Animator>();

        m_map.cameraControl = new GameObject("Camera").AddComponent<ProgressMapCamera>();
        m_map.cameraControl.progressMapViewController = m_map;
        // Both camera points start inactive, under the camera object.
        m_map.cameraControl.vCamOrigin = Child(m_map.cameraControl.transform, "VCamOrigin", false);
        m_map.cameraControl.vCamTarget = Child(m_map.cameraControl.transform, "VCamTarget", false);

        m_levelView = new GameObject("LevelView").AddComponent<LevelView>();
        // The level view starts with its rift shown and the portal, band-aid and unlocked views
        // hidden; a level command is expected to show Unlocked.
        Scenes.Set(m_levelView, "m_rifts", new[] { Child(m_levelView.transform, "Rift", true) });
        Scenes.Set(m_levelView, "m_portal", Child(m_levelView.transform, "Portal", false));
        Scenes.Set(m_levelView, "m_bandAid", Child(m_levelView.transform, "BandAid", false));
        Scenes.Set(m_levelView, "m_unlocked", Child(m_levelView.transform, "Unlocked", false));
    }

    /// <summary>
    /// Nodes sit two units apart on y 1 (node 3 at x 6), so the pawn's position tells which node it
    /// reached.
    /// </summary>
    private static AnimatedNode BuildNode(int _index)
    {
        AnimatedNode node = new GameObject("Node" + _index).AddComponent<AnimatedNode>();
        node.transform.position = new Vector3(_index * 2f, 1f, 0f);

        // The flash has short loop and break colours of 0.1 s each, so its cycles finish well
        // within the tests' waits.
        Flash flash = Child(node.transform, "Flash", true).AddComponent<Flash>();
        flash.panel = flash.gameObject.AddComponent<SpriteRenderer>();
        flash.loopColors = new List<ColorConfig> { new ColorConfig { color = Color.white, duration = 0.1f } };
        flash.breakColors = new List<ColorConfig> { new ColorConfig { color = Color.clear, duration = 0.1f } };
        flash.globalDuration = 0.1f;
        Scenes.Set(node, "colors", flash);

        RiftView rift = Child(node.transform, "Rift", true).AddComponent<RiftView>();
        rift.m_GlowingRift = Child(rift.transform, "GlowingRift", true).AddComponent<GlowingRift>();
        // RiftColor reads this Image, so its colour is the rift state the map applied.
        Scenes.Set(rift.m_GlowingRift, "m_rift", rift.m_GlowingRift.gameObject.AddComponent<Image>());
        Scenes.Set(rift.m_GlowingRift, "m_explosion", Child(rift.m_GlowingRift.transform, "Explosion", false));
        // Starts hidden; BandAidShown reports whether the map switched it on for a repaired node.
        Band_Aid bandAid = Child(rift.transform, "BandAid", false).AddComponent<Band_Aid>();
        bandAid.animator = bandAid.gameObject.AddComponent<Animator>();
        bandAid.particles = bandAid.gameObject.AddComponent<ParticleSystem>();
        rift.m_BandAids = new List<Band_Aid> { bandAid };
        rift.m_UnlockParticles = Child(rift.transform, "UnlockParticles", true).AddComponent<ParticleSystem>();
        rift.m_UnlockExplosion = Child(rift.transform, "UnlockExplosion", true).AddComponent<ParticleSystem>();
        rift.m_UnlockSuperNova = Child(rift.transform, "SuperNova", true).AddComponent<ParticleSystem>();
        // The insta data set a colour at once, the others over 0.5 s; since the colours differ,
        // the end state shows which data was used.
        rift.m_DataInstaLock = new GlowingRiftData { m_Color = LOCKED };
        rift.m_DataInstaRepair = new GlowingRiftData { m_Color = REPAIRED };
        rift.m_DataInstaUnlock = new GlowingRiftData { m_ModeColors = UNLOCKED };
        rift.m_DataRepair = new GlowingRiftData { m_Color = REPAIRED, m_Duration = 0.5f };
        rift.m_DataUnlock = new GlowingRiftData { m_ModeColors = UNLOCKED, m_Duration = 0.5f };
        Scenes.Set(node, "riftView", rift);
        return node;
    }

    private static GameObject Child(Transform _parent, string _name, bool _active)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent);
        go.SetActive(_active);
        return go;
    }

    private Color RiftColor(int _node)
    {
        // Reads the first GlowingRift under the node, which is the one BuildNode made.
        return m_nodes[_node].GetComponentInChildren<GlowingRift>().GetComponent<Image>().color;
    }

    private bool BandAidShown(int _node)
    {
        // Passes true so the band-aid is found even while inactive; the answer is its own active
        // flag.
        return m_nodes[_node].GetComponentInChildren<Band_Aid>(true).gameObject.activeSelf;
    }

    private static bool SceneIs(string _name)
    {
        return SceneManager.GetActiveScene().name == _name;
    }
    #endregion

    [Fact]
    public void FromTheFirstLevelThroughTheMapToTheNextLevel()
    {
        BootWithMap();
        // Starts from an empty journey, so GetNextLevel(1) gives the first world's start level.
        JourneyProgressionService.Instance.ClearJourney(true);
        string first = JourneyProgressionService.Instance.GetNextLevel(1);
        ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.FirstLevel, first, 1);
        // The map has to become active within 5 frames of the command; from there it loads the
        // level.
        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs(PROGRESS_MAP), 5));
        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs("Level_world1_start"), 600));
        // On the first level only node 0 is unlocked and the pawn starts on it.
        Assert.Equal(UNLOCKED[0], RiftColor(0));
        Assert.Equal(LOCKED, RiftColor(1));
        Assert.Equal(m_nodes[0].transform.position, m_map.pawn.transform.position);

        // The first level's time machine sends the run on to the world its duck chose.
        string next = JourneyProgressionService.Instance.GetNextLevel(2);
        // A level command goes through the map to the next level, which the journey picked from
        // world 2's first phase.
        Assert.StartsWith("Level_world2_phase1_", next);
        ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.Level, next, JourneyProgressionService.Instance.Level);
        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs(PROGRESS_MAP), 5));
        Vector3 secondNode = m_nodes[1].transform.position;
        // Waits for the pawn to stand exactly on node 1, the end of its move.
        Assert.True(PlayerLoopHost.RunUntil(() => m_map.pawn.transform.position == secondNode, 600));

        Assert.True(SceneIs(PROGRESS_MAP));
        // Node 0 is repaired and carries its band-aid, node 1 shows the disco colour, and nodes 2
        // to 7 stay locked.
        Assert.Equal(REPAIRED, RiftColor(0));
        Assert.True(BandAidShown(0));
        Assert.Equal(UNLOCKED[(int)EMode.disco], RiftColor(1));
        Assert.False(BandAidShown(1));
        Assert.All(Enumerable.Range(2, NODES - 2), i => Assert.Equal(LOCKED, RiftColor(i)));
        Assert.True(m_levelView.transform.Find("Unlocked").gameObject.activeSelf);
        // While the map shows a level command, MusicType is 2 and PlayerDeadOrNot reads as dead.
        Assert.Equal(2f, RuntimeManager.GlobalParameters["MusicType"]);
        Assert.Equal((float)PlayerDead.PlayerDead, RuntimeManager.GlobalParameters["PlayerDeadOrNot"]);

        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs(next), 600));
    }

    [Fact]
    public void AJourneyRunsStartPhasesAndBossThenLoops()
    {
        // Seeds Unity's random numbers so the journey's level picks repeat from run to run.
        Random.InitState(7);
        BootToMenu();
        JourneyProgressionService journey = JourneyProgressionService.Instance;
        journey.ClearJourney(true);

        List<string> levels = new List<string>();
        List<int> phases = new List<int>();
        for (int i = 0; i < JourneyProgressionService.LEVELS_PER_LOOP; i++)
        {
            // The first three calls ask for world 1 and the rest for world 3; the expected names
            // show the chosen world only changes the phase levels.
            levels.Add(journey.GetNextLevel(i < 3 ? 1 : 3));
            phases.Add(journey.Phase);
        }

        Assert.Equal("Level_world1_start", levels[0]);
        Assert.All(levels.Skip(1).Take(2), l => Assert.StartsWith("Level_world1_phase1_", l));
        Assert.All(levels.Skip(3).Take(2), l => Assert.StartsWith("Level_world3_phase2_", l));
        Assert.All(levels.Skip(5).Take(2), l => Assert.StartsWith("Level_world3_phase3_", l));
        Assert.Equal("Level_world3_BOSS", levels[7]);
        // No level repeats within one loop.
        Assert.Equal(levels.Count, levels.Distinct().Count());
        // Phase 0 is the start, phases 1 and 2 take two levels each, and phase 3 takes two levels
        // and the boss.
        Assert.Equal(new[] { 0, 1, 1, 2, 2, 3, 3, 3 }, phases);
        Assert.True(journey.IsBossLevelNext);
        Assert.Equal("8/8", journey.GetStrLevel());
        Assert.Empty(GalaxyManager.Instance.UnlockedAchievements);

        // A timer running for 60 frames before the loop wraps is expected to unlock
        // QUICKEST_QUACK, with NOT_AGAIN, when the next level starts a new loop.
        TimerSystem.Instance.StartTimer();
        PlayerLoopHost.RunFrames(60);
        Assert.Equal("Level_world1_start", journey.GetNextLevel(1));
        Assert.Equal(1, journey.Loop);
        Assert.Equal(1, journey.Level);
        // GlobalLevel keeps counting across loops: eight levels of loop 0 then level 1 of loop 1
        // give 9.
        Assert.Equal(9, journey.GlobalLevel);
        Assert.Equal("9", journey.GetStrLevel());
        Assert.Contains(AchievementsConstants.QUICKEST_QUACK, GalaxyManager.Instance.UnlockedAchievements);
        Assert.Contains(AchievementsConstants.NOT_AGAIN, GalaxyManager.Instance.UnlockedAchievements);

        // A new loop may play the levels of the last one again; a phase with too few levels repeats one.
        WorldContainerService.Instance.containers[0].phases[0].levels = new List<string> { "Level_world1_phase1_1" };
        Assert.Equal("Level_world1_phase1_1", journey.GetNextLevel(1));
        Assert.Equal("Level_world1_phase1_1", journey.GetNextLevel(1));

        // ClearJourney(false) keeps the loop count but sends the level back to 0 and the world to
        // world 1.
        journey.ClearJourney(false);
        Assert.Equal(1, journey.Loop);
        Assert.Equal(0, journey.Level);
        Assert.Equal((int)Worlds.world1, journey.WorldIdentifier);
    }

    [Fact]
    public void AsyncLoadWaitsUntilTheMapAllowsTheSceneStart()
    {
        // Set before booting, as BuildProgressMap copies it onto the map.
        m_asyncLoad = true;
        BootWithMap();
        ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.FirstLevel, "Level_world1_start", 1);
        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs(PROGRESS_MAP), 5));
        float mapStart = Time.time;

        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs("Level_world1_start"), 600));
        // Focus on the unlocked node (0.75 + 1.5 + 0.5 s), then the curtain's second: nothing loads earlier.
        Assert.True(Time.time - mapStart >= 3.75f);
        Assert.Equal(ProgressMapService.LoadCommandType.FirstLevel, ProgressMapService.Instance.CommandType);
    }

    [Fact]
    public void BossCommandUnlocksTheLastNodeAndEndingsLoadAtOnce()
    {
        BootWithMap();
        // World 3 is set so the boss command lands on that world's boss level.
        JourneyProgressionService.Instance.WorldIdentifier = 3;
        ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.Boss, "Level_world3_BOSS", NODES);
        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs(PROGRESS_MAP), 5));
        Vector3 lastNode = m_nodes[NODES - 1].transform.position;
        Assert.True(PlayerLoopHost.RunUntil(() => m_map.pawn.transform.position == lastNode, 600));
        // Nodes 0 to 5 carry band-aids, node 6 is repaired, and node 7, the boss node, shows the
        // duckwash colour with MusicType 7.
        Assert.All(Enumerable.Range(0, NODES - 2), i => Assert.True(BandAidShown(i)));
        Assert.Equal(REPAIRED, RiftColor(NODES - 2));
        Assert.Equal(UNLOCKED[(int)EMode.duckwash], RiftColor(NODES - 1));
        Assert.Equal(7f, RuntimeManager.GlobalParameters["MusicType"]);
        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs("Level_world3_BOSS"), 600));

        // An ending skips the map: the scene is active within 5 frames, with MusicType 1.
        ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.Ending, "DemoEndingScene");
        Assert.True(PlayerLoopHost.RunUntil(() => SceneIs("DemoEndingScene"), 5));
        Assert.Equal(1f, RuntimeManager.GlobalParameters["MusicType"]);
    }

    [Fact]
    public void TimerCountsOnlyWhileALevelRunsUnpaused()
    {
        BootToMenu();
        TimerSystem timer = TimerSystem.Instance;
        IReadOnlyCollection<string> unlocked = GalaxyManager.Instance.UnlockedAchievements;
        // Each of these frames lasts 1 s. The 600 s spent in the menu before StartTimer must not
        // count toward the loop time.
        PlayerLoopHost.RunFrames(600, 1f);

        // 301 s counted of the loop: over five minutes, within ten; the timer survives scene loads.
        timer.StartTimer();
        SceneManager.LoadScene("Level_world1_phase1_1");
        PlayerLoopHost.RunFrames(200, 1f);
        // The 600 s paused here and the 600 s after CompleteLevel are left out; only the 200 s and
        // the 101 s make the 301.
        timer.PauseTimer();
        PlayerLoopHost.RunFrames(600, 1f);
        timer.ResumeTimer();
        PlayerLoopHost.RunFrames(101, 1f);
        timer.CompleteLevel();
        PlayerLoopHost.RunFrames(600, 1f);
        timer.StartingNewLoop();
        // Only QUICK_QUACK is expected, since 301 s is over the five-minute bound for
        // QUICKEST_QUACK.
        Assert.Equal(new[] { AchievementsConstants.QUICK_QUACK }, unlocked);

        // A reset loop starts from 0: 200 s after it are within five minutes.
        timer.StartTimer();
        PlayerLoopHost.RunFrames(200, 1f);
        // The 200 s run before the reset are dropped, so the loop counts just the 200 s after the
        // restart.
        timer.ResetTimer();
        timer.StartTimer();
        PlayerLoopHost.RunFrames(200, 1f);
        timer.StartingNewLoop();
        Assert.Contains(AchievementsConstants.QUICKEST_QUACK, unlocked);
    }
}
