/*
 * Plays a level through to its goal: picking up the duck, returning it to the time machine,
 * filling the machine with souls and kronits, the upgrade drops, and the warp that loads the next
 * scene. The constructor subscribes to PlayerLoopHost.SceneLoaded so that m_loads records every
 * scene loaded during a test, and the warp checks read it. Touch sends a trigger message straight
 * to a component's object with the other side's collider, in place of physics contacts. Positions
 * are set directly where the tests need objects moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class J12_LevelGoalTests : GameTest
{
    /// <summary>
    /// Filled by the SceneLoaded handler added in the constructor. xUnit creates a new instance for
    /// each test, so each list holds one test's loads.
    /// </summary>
    private readonly List<string> m_loads = new List<string>();

    public J12_LevelGoalTests()
    {
        PlayerLoopHost.SceneLoaded += m_loads.Add;
    }

    /// <summary>
    /// Defaults to a trigger enter. Tests pass OnTriggerStay2D where the receiver acts on staying
    /// in contact.
    /// </summary>
    private static void Touch(Component _receiver, Component _other, string _message = "OnTriggerEnter2D")
    {
        _receiver.gameObject.SendMessage(_message, _other.GetComponent<Collider2D>());
    }

    [Fact]
    public void DuckDeliveredAndMachineChargedWinsTheLevel()
    {
        Random.InitState(1);
        BootToMenu();
        Level level = Level.Run();
        Player player = level.Player;
        TimeMachine machine = level.TimeMachine;
        Vector3 portal = machine.transform.position;
        PlayerLoopHost.RunFrames(120);

        // Touching the duck makes it follow the player and marks the duck target as obtained.
        // Enemy portals are expected within 180 frames after that.
        Touch(level.Duck, player);
        Assert.Same(level.Duck, player.followingDuck);
        Assert.True(OffScreenTarget.Instance.duckTarget.obtained);
        Assert.True(PlayerLoopHost.RunUntil(() => GameObject.Find("EnemyPortal(Clone)") != null, 180));

        // The player brings the duck near the machine (pathing is inert here: both are placed).
        player.transform.position = portal + new Vector3(-2.5f, 0, 0);
        level.Duck.transform.position = portal + new Vector3(-2f, 0, 0);
        // With the duck two units left of the machine, soul range activates within 300 frames, the
        // duck counts as returned and the portal target is obtained.
        Assert.True(PlayerLoopHost.RunUntil(() => machine.SoulRangeIsActivated, 300));
        Assert.True(machine.duckReturned);
        Assert.True(OffScreenTarget.Instance.portalTarget.obtained);

        // One kronit three units above the machine charges it. The duck is hidden, and one saved
        // duck and one collected kronit are counted.
        Object.Instantiate(level.Kronit, portal + new Vector3(0, 3, 0), Quaternion.identity);
        Assert.True(PlayerLoopHost.RunUntil(() => machine.isCharged, 600));
        Assert.False(level.Duck.gameObject.activeSelf);
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_RUN_DUCKSSAVED));
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_RUN_KRONITSCOLLECTED));

        // The machine drops the world's egg; the player grabs it and picks a card.
        WeaponPickUp egg = null;
        // The assignment inside the predicate keeps the found pickup for the later touch.
        Assert.True(PlayerLoopHost.RunUntil(() => (egg = Object.FindObjectOfType<WeaponPickUp>()) != null, 120));
        PlayerLoopHost.RunFrames(60);
        // Staying at the machine before the egg is taken does not start a warp.
        Touch(machine, player, "OnTriggerStay2D");
        Assert.False(TimeMachine.warping);
        // Grabbing the egg opens the pick UI, and the first card is chosen by invoking its button.
        Touch(player, egg);
        Assert.True(level.PickUI.gameObject.activeSelf);
        PlayerLoopHost.RunFrame();
        level.PickUI.upgradeCard1.cardBtn.onClick.Invoke();

        PlayerLoopHost.RunFrames(60);
        // Once the pick is made, staying at the machine warps to the progress map with a Level
        // command, aux index 2 and journey level 2, and the global ducks-saved stat is saved.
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
        Level level = Level.Run();
        // The flower converts to the disco type and stands eight units right.
        DuckConverter flower = Level.AddFlower(Duck.QuarkType.Disco, new Vector3(8, 0, 0));
        PlayerLoopHost.RunFrames(120);
        Touch(level.Duck, level.Player);
        PlayerLoopHost.RunFrames(60);

        // The first touch freezes time and takes control from the player. The second touch, while
        // frozen, is expected to produce only one conversion sound.
        Touch(level.Duck, flower);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Player.canControlPlayer);
        Touch(level.Duck, flower);
        PlayerLoopHost.RunFrames(60);
        // The duck is placed at the flower's shadow position. Control and time scale return within
        // 200 frames, with the duck disco-typed and its disco visuals showing.
        Assert.Equal(flower.GetDuckShadowPosition(), level.Duck.transform.position);
        Assert.True(PlayerLoopHost.RunUntil(() => Player.canControlPlayer, 200));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(Duck.QuarkType.Disco, level.Duck.currentType);
        Assert.True(level.Duck.discoVisuals.activeSelf && !level.Duck.normalVisuals.activeSelf);
        Assert.Equal(1, RuntimeManager.StartedEvents.Count(e => e.EndsWith("DiscoFlowerConvertsQuark")));

        // Impossible runs leave the drops: the machine lets the player through once they are out.
        level.ChargeMachine();
        // The machine's effect tint is expected to be worldColors[1] once the duck is disco.
        Assert.Equal(level.TimeMachine.worldColors[1], level.TimeMachine.effectAnimation.GetComponent<SpriteRenderer>().color);
        Assert.True(PlayerLoopHost.RunUntil(() => level.TimeMachine.pufferTime, 200));
        Touch(level.TimeMachine, level.Player, "OnTriggerStay2D");
        Assert.True(PlayerLoopHost.RunUntil(() => m_loads.Contains(ProgressMapService.Instance.m_SceneName_ProgressMap), 300));
        // The warp leads to world identifier 2, and the next scene is one of the levels in the
        // second container's first phase.
        Assert.Equal(2, JourneyProgressionService.Instance.WorldIdentifier);
        Assert.Contains(ProgressMapService.Instance.m_SceneName, WorldContainerService.Instance.containers[1].phases[0].levels);
    }

    [Fact]
    public void MachineDropsTheWorldsEggsAndBringsBackTheGrabbedOnes()
    {
        BootToMenu();
        // The setup gives each of three worlds one named egg with tier upgradeB1 + world, so in a
        // world-3 run the tracker expects upgradeB3.
        Level level = Level.Run(3, 1, l =>
        {
            for (int world = 0; world < 3; world++)
            {
                GameObject egg = Object.Instantiate(l.EggDrop, l.Prefabs.transform);
                egg.name = "World" + (world + 1) + "Egg";
                egg.GetComponent<WeaponPickUp>().PickupTier = PickupTier.upgradeB1 + world;
                l.TimeMachine.worldUpgradeDrops[world].upgradeDrops = new[] { egg };
            }
        });
        // This egg does not come from the portal. Once the player touches it, the machine lists it
        // among its grabbed eggs.
        WeaponPickUp grabbed = Object.Instantiate(level.EggDrop).GetComponent<WeaponPickUp>();
        grabbed.isEggDroppedFromPortal = false;
        PlayerLoopHost.RunFrames(120);
        Assert.Equal(PickupTier.upgradeB3, Assert.Single(PickupTrackerService.Instance.GetStatus()).tier);
        Touch(level.Player, grabbed);
        Assert.Contains(grabbed.gameObject, TimeMachine.grabbedEggs);

        level.ChargeMachine();
        PlayerLoopHost.RunFrame();
        // Charging parks the grabbed egg at (1000, 1000) and drops only World3Egg. Once the drop
        // is done, the grabbed egg is moved to the machine and the drop is not yet marked as
        // picked up.
        Assert.Equal(new Vector3(1000, 1000, 0), grabbed.transform.position);
        WeaponPickUp drop = Assert.Single(Object.FindObjectsOfType<WeaponPickUp>(), p => p != grabbed);
        Assert.Equal("World3Egg(Clone)", drop.name);
        Assert.True(PlayerLoopHost.RunUntil(() => level.TimeMachine.upgradeDropped, 120));
        Assert.Equal(level.TimeMachine.transform.position, grabbed.transform.position);
        Assert.False(level.TimeMachine.upgradeDropWasPickedUp);
    }

    /// <summary>
    /// One entry per warp destination. Each case sets the machine's flags and the run's world and
    /// level.
    /// </summary>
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
        // World 3 only for the world-three boss, and level 0 only for the tutorial.
        Level level = Level.Run(_case == WarpCase.WorldThreeBoss ? 3 : 1, _case == WarpCase.Tutorial ? 0 : 1, l =>
        {
            l.TimeMachine.tutorialLevel = l.Player.tutorial = _case == WarpCase.Tutorial;
            l.TimeMachine.bossLevel = _case == WarpCase.WorldThreeBoss || _case == WarpCase.WorldOneBoss;
            l.TimeMachine.creditsLevel = _case == WarpCase.DemoCredits || _case == WarpCase.CreditsUnlockingSurvival;
            l.TimeMachine.OnUnlockScene = new UnityEngine.Events.UnityEvent();
            l.TimeMachine.OnUnlockScene.AddListener(() => unlockShown = true);
        });
        PlayerLoopHost.RunFrames(10);
        // Four kills are added before the warp. Only the tutorial case reads the global stat
        // afterwards, and it expects 0.
        GameStateService.Instance.EnemiesKilled(4);

        // The warp is started directly as a coroutine, and 120 frames are allowed for it to
        // finish.
        level.TimeMachine.StartCoroutine(level.TimeMachine.Warp());
        PlayerLoopHost.RunFrames(120);

        ProgressMapService map = ProgressMapService.Instance;
        int kills = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_ENEMIESKILLED);
        switch (_case)
        {
            case WarpCase.Tutorial:
                // Tutorial sends a FirstLevel command to the first container's start scene with
                // aux index 1.
                Assert.Equal((ProgressMapService.LoadCommandType.FirstLevel, WorldContainerService.Instance.containers[0].start, 1, 0), (map.CommandType, map.m_SceneName, map.AuxIndex, kills));
                break;
            case WarpCase.WorldThreeBoss:
                Assert.Equal((ProgressMapService.LoadCommandType.Ending, SceneConstants.SLIDES_ENDING), (map.CommandType, map.m_SceneName));
                break;
            case WarpCase.WorldOneBoss:
                Assert.Equal((ProgressMapService.LoadCommandType.Ending, "ThankYouScene"), (map.CommandType, map.m_SceneName));
                break;
            case WarpCase.DemoCredits:
                // Demo credits also reset lives to 3 and mark a new run.
                Assert.Equal((ProgressMapService.LoadCommandType.Ending, "DemoEndingScene", 3, true), (map.CommandType, map.m_SceneName, GameStateService.Instance.Lives, GameStateService.Instance.NewRun));
                break;
            case WarpCase.CreditsUnlockingSurvival:
                // The survival unlock raises the unlock event instead of loading the map, then
                // clears the flag. The return skips the final map check.
                Assert.True(unlockShown);
                Assert.DoesNotContain(map.m_SceneName_ProgressMap, m_loads);
                Assert.False(JourneyProgressionService.Instance.newlyUnlockedSurvivalMode);
                return;
        }
        // Every other case has loaded the progress map.
        Assert.Contains(map.m_SceneName_ProgressMap, m_loads);
    }

    [Fact]
    public void SoulsCountOnlyForAReturnedDuckAndKronitsFillTheBarToTheGoal()
    {
        BootToMenu();
        // A level whose bar asks for three souls.
        Level level = Level.Run(1, 3);
        TimeMachine machine = level.TimeMachine;
        PlayerLoopHost.RunFrames(120);
        GameObject soulPrefab = Level.Prefab("Soul", typeof(Soul));
        soulPrefab.GetComponent<Soul>().speed = 5;
        // A soul arriving before the duck is returned disappears without lowering the number
        // needed.
        Soul early = Object.Instantiate(soulPrefab, machine.transform.position + Vector3.up, Quaternion.identity).GetComponent<Soul>();
        Assert.True(PlayerLoopHost.RunUntil(() => early == null, 120));
        Assert.Equal("3", machine.soulNeeded_bar.text);

        Touch(level.Duck, level.Player);
        level.Duck.transform.position = machine.transform.position + Vector3.left;
        Assert.True(PlayerLoopHost.RunUntil(() => machine.SoulRangeIsActivated, 120));
        // After the return, one soul sets the absorbed count to 1 and shows the bar.
        Object.Instantiate(soulPrefab, machine.transform.position + Vector3.up, Quaternion.identity);
        PlayerLoopHost.RunFrames(60);
        Assert.Equal("1", machine.soulAbsorbed_bar.text);
        Assert.True(machine.soulBar.gameObject.activeSelf);

        // Raising the kronit's value to 5 lets one kronit charge the machine. The absorbed count
        // stops at the goal of 3 with the bar full, and the bar hides a frame later.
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
        Level level = Level.Run();
        GameObject go = new GameObject("FinalTimeMachine", typeof(BoxCollider2D));
        go.transform.position = new Vector3(-10, 0, 0);
        FinalTimeMachine final = go.AddComponent<FinalTimeMachine>();
        // Reaching this machine writes 4 to the levelAt preference.
        final.levelToUnlock = 4;
        PlayerLoopHost.RunFrames(120);
        Touch(level.Duck, level.Player);
        // With the duck following, touching the final machine retargets the duck to it.
        Touch(final, level.Player);
        Assert.Same(final.transform, level.Duck.followTarget);

        // With the duck on the machine, one frame hides the duck, frees the player, restarts the
        // journey at level 1 with a FirstLevel command, and loads the progress map last.
        level.Duck.transform.position = go.transform.position;
        PlayerLoopHost.RunFrame();
        Assert.False(level.Duck.gameObject.activeSelf);
        Assert.Null(level.Player.followingDuck);
        Assert.Equal(4, PlayerPrefs.GetInt("levelAt"));
        Assert.Equal((ProgressMapService.LoadCommandType.FirstLevel, 1), (ProgressMapService.Instance.CommandType, JourneyProgressionService.Instance.Level));
        Assert.Equal(ProgressMapService.Instance.m_SceneName_ProgressMap, m_loads.Last());
    }
}
