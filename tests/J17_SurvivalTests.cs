/*
 * Plays the survival scene: rounds on a timer, points from clicks, explosions and spare energy, a
 * shop for armed ducks and shields, an endless spawner's portal cooldown, and the end popup's quit
 * and retry. The constructor records the name of each loaded scene in m_loads. StartSurvival
 * registers a hook for the hub scene that builds a ten-row leaderboard, so quitting to the hub can
 * be checked against the board. Die damages the player and waits for the end popup, which the quit
 * and retry tests then drive.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class J17_SurvivalTests : GameTest
{
    private readonly List<string> m_loads = new List<string>();
    private Player m_player;
    private endlessModeRounds m_rounds;
    private PointsScript m_points;

    public J17_SurvivalTests()
    {
        // xUnit makes a new instance for each test, so m_loads starts empty every time;
        // subscribing before BootToMenu records the menu load as well.
        PlayerLoopHost.SceneLoaded += m_loads.Add;
    }

    /// <summary>
    /// Boots to the menu, registers the hub with its leaderboard and loads the survival scene.
    /// </summary>
    private void StartSurvival()
    {
        BootToMenu();
        // The hook is registered before the survival scene loads, so it is in place when a test
        // quits to the hub.
        PlayerLoopHost.RegisterSceneHook(SceneConstants.SPECIAL_HUB, BuildHubBoard);
        m_player = Level.Load(SceneConstants.SPECIAL_SURVIVAL).Player;
        m_rounds = Object.FindObjectOfType<endlessModeRounds>();
        m_points = Object.FindObjectOfType<PointsScript>();
    }

    private static void BuildHubBoard()
    {
        GameObject go = new GameObject("Leaderboard");
        // Built inactive so that LeaderboardView's Awake and OnEnable run only after all ten
        // entries are wired. Each rank starts as "stale", so an entry the board leaves alone shows
        // up in the rows instead of being filtered out as empty.
        go.SetActive(false);
        LeaderboardView view = go.AddComponent<LeaderboardView>();
        view.m_Entries = new List<LeaderboardEntry>();
        for (int i = 0; i < 10; i++)
        {
            LeaderboardEntry entry = Level.Child(go, "Entry" + i).AddComponent<LeaderboardEntry>();
            entry.m_Rank = Level.Child(entry.gameObject, "Rank").AddComponent<TextMeshProUGUI>();
            entry.m_Username = Level.Child(entry.gameObject, "Name").AddComponent<TextMeshProUGUI>();
            entry.m_Score = Level.Child(entry.gameObject, "Score").AddComponent<TextMeshProUGUI>();
            entry.m_Rank.text = "stale";
            view.m_Entries.Add(entry);
        }
        go.SetActive(true);
    }

    /// <summary>
    /// An entry with all three texts empty gives "  ", two spaces, which the theory filters out as
    /// an unused row.
    /// </summary>
    private static string Row(LeaderboardEntry _entry) => _entry.m_Rank.text + " " + _entry.m_Username.text + " " + _entry.m_Score.text;

    private void Die()
    {
        // One damage ends the run here, and up to 300 frames are allowed for the end popup to
        // appear.
        m_player.TakeDamage(1);
        Assert.True(PlayerLoopHost.RunUntil(() => Object.FindObjectOfType<SurvivalEndPopup>() != null, 60 * 5));
        PlayerLoopHost.RunFrame();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RunToDeathKeepsBestRoundAndTheBoardListsASignedInPlayer(bool _signedIn)
    {
        StartSurvival();
        if (_signedIn)
        {
            // A score of 1 is posted for Rival under id 1 before signing in as Tester with id 7.
            // The board should then hold both, with Tester's 2 rounds ranked first; signed out, it
            // lists no rows.
            GalaxyManager.Instance.SignIn(1, "Rival");
            GalaxyManager.Instance.SetLeaderboardScore("SurvivalMode", 1, null);
            GalaxyManager.Instance.SignIn(7, "Tester");
        }

        Assert.True(PlayerLoopHost.RunUntil(() => m_rounds.currentRound == 2, 60 * 30));
        Die();

        SurvivalEndPopup popup = Object.FindObjectOfType<SurvivalEndPopup>();
        // Dying in round 2 shows 2 on the popup and stores 2 as the best score, both in the
        // service and in the save file.
        Assert.Equal("2", popup.m_CurrentRounds.text);
        Assert.Equal(2f, GameStateService.Instance.GetBestScoreValueWhitId(SceneConstants.SPECIAL_SURVIVAL));
        Assert.Equal(2f, GameSave.SaveService.LoadGameState().GetScoreWithID(SceneConstants.SPECIAL_SURVIVAL).score);

        popup.Handle_OnQuit();
        PlayerLoopHost.RunFrames(2);

        Assert.Equal(SceneConstants.SPECIAL_HUB, SceneManager.GetActiveScene().name);
        Assert.Equal(6f, RuntimeManager.GlobalParameters["MusicType"]);
        List<LeaderboardEntry> rows = Object.FindObjectOfType<LeaderboardView>().m_Entries;
        Assert.Equal(_signedIn ? new[] { "1 Tester 2", "2 Rival 1" } : new string[0], rows.Select(Row).Where(_row => _row != "  "));
    }

    [Fact]
    public void RoundsComeLongerEachTimeOpenPortalsAndStopAtDeath()
    {
        StartSurvival();
        float start = Time.time;

        // Round 1 starts about 3 s in, and round 2 about 18 s after that.
        Assert.True(PlayerLoopHost.RunUntil(() => m_rounds.currentRound == 1, 60 * 10));
        Assert.InRange(Time.time - start, 2.9f, 3.2f);
        Assert.True(PlayerLoopHost.RunUntil(() => m_rounds.currentRound == 2, 60 * 30));
        Assert.InRange(Time.time - start, 20.9f, 21.2f);
        // One more frame passes before the spawners and the round text are read.
        PlayerLoopHost.RunFrame();
        Assert.All(m_rounds.CoreSpawners, _spawner => Assert.Equal(2, _spawner.portalsSpawned));
        Assert.Equal(2, m_rounds.CoreSpawners[0].currentRound);
        Assert.Equal("2", m_rounds.roundText.text);

        // Round 3 comes 21 s after round 2.
        m_rounds.currentRound = AchievementsConstants.CONDITION_SURVIVE_QUACK - 1;
        // Setting the counter one below the achievement's round lets the next round reach that
        // threshold without playing through; the timing window stays at about 42 s.
        Assert.True(PlayerLoopHost.RunUntil(() => m_rounds.currentRound == AchievementsConstants.CONDITION_SURVIVE_QUACK, 60 * 30));
        Assert.InRange(Time.time - start, 41.9f, 42.2f);
        Assert.Contains(AchievementsConstants.SURVIVE_THE_QUACK, GalaxyManager.Instance.UnlockedAchievements);

        Die();
        // After the death, 25 s pass, longer than the last 21 s gap, and neither the round nor the
        // spawners' portal counts move.
        PlayerLoopHost.RunFrames(60 * 25);
        Assert.Equal(AchievementsConstants.CONDITION_SURVIVE_QUACK, m_rounds.currentRound);
        Assert.All(m_rounds.CoreSpawners, _spawner => Assert.Equal(3, _spawner.portalsSpawned));
    }

    [Fact]
    public void ClicksExplosionsAndOverflowingEnergyAddPoints()
    {
        StartSurvival();
        GameObject pointsPrefab = new GameObject("Points");
        // The points prefab is inactive and holds a "+50" child as the explosion's points prefab;
        // after the 0.5 s wait, 40 frames on, the score is expected at 50.
        pointsPrefab.SetActive(false);
        Level.Child(pointsPrefab, "+50").AddComponent<pointsAdder>();
        ExplosionSurvivalMode explosion = new GameObject("Explosion").AddComponent<ExplosionSurvivalMode>();
        explosion.PointsPrefab = pointsPrefab.transform.GetChild(0).gameObject;
        explosion.SecondsToWait = 0.5f;

        PlayerLoopHost.RunFrames(40);
        Assert.Equal(50, m_points.scoreValue);
        // A left click adds 10, taking 50 to 60; the button is released right after so later
        // frames see no click.
        Input.SetMouseButton(0, true);
        PlayerLoopHost.RunFrame();
        Input.SetMouseButton(0, false);
        Assert.Equal(60, m_points.scoreValue);
        Assert.True(explosion == null);

        // Charging 30 energy adds 150, taking 60 to 210; the score text shows the new value only
        // after a frame.
        m_player.chargeEnergyWithKronos(30);
        Assert.Equal(60 + 150, m_points.scoreValue);
        PlayerLoopHost.RunFrame();
        Assert.Equal("210", m_points.score.text);
    }

    [Fact]
    public void ShopSellsArmedDucksAndShieldsAtRisingPrices()
    {
        StartSurvival();
        duckWithWeapon duck = Object.FindObjectOfType<duckWithWeapon>();
        shieldPickUpSurvivalMode shield = Object.FindObjectOfType<shieldPickUpSurvivalMode>();
        Collider2D playerCollider = m_player.GetComponent<CircleCollider2D>();

        // 999 is below the duck's price, so nothing is bought. From 1300, 300 is left, so the
        // price was 1000; the next price shows as "5,000" with a thousands separator.
        m_points.scoreValue = 999;
        duck.SendMessage("OnTriggerEnter2D", playerCollider);
        Assert.False(duck.isFollowing);

        m_points.scoreValue = 1300;
        duck.SendMessage("OnTriggerEnter2D", playerCollider);
        PlayerLoopHost.RunFrames(2);
        Assert.True(duck.isFollowing);
        Assert.Equal(300, m_points.scoreValue);
        Assert.Equal(5000, duck.price);
        Assert.Equal("5,000", duck.GetComponentInChildren<duckWithWeaponPriceScript>().priceText.text);
        Assert.True(m_player.shieldIsActive);

        // The bought duck fires with the player.
        PlayerLoopHost.RunFrames(60);
        // Counting before and after one Fire isolates the two new bullets.
        int bullets = Object.FindObjectsOfType<BulletScript>().Length;
        Object.FindObjectOfType<PlayerInput>().actions.FindAction("Fire").Trigger(InputActionPhase.Performed);
        Assert.Equal(bullets + 2, Object.FindObjectsOfType<BulletScript>().Length);

        // A shield is sold only without one up, for 300 then 600.
        shield.SendMessage("OnTriggerEnter2D", playerCollider);
        Assert.Equal(300, m_points.scoreValue);
        m_player.DeactivateShield();
        shield.SendMessage("OnTriggerEnter2D", playerCollider);
        Assert.Equal(0, m_points.scoreValue);
        Assert.Equal(600, shield.price);
        Assert.True(m_player.shieldIsActive);

        // The QUACK_SQUAD achievement is expected only on the second of these two calls.
        m_points.increasePrice();
        Assert.DoesNotContain(AchievementsConstants.QUACK_SQUAD, GalaxyManager.Instance.UnlockedAchievements);
        m_points.increasePrice();
        Assert.Contains(AchievementsConstants.QUACK_SQUAD, GalaxyManager.Instance.UnlockedAchievements);
    }

    [Fact]
    public void SpawnerOpenedByTheDuckRunsItsCooldownCutShortWhenItsEnemiesAreDead()
    {
        BootToMenu();
        Level level = Level.Run();
        endlessSpawner prefab = level.Duck.EnemySpawner.GetComponent<endlessSpawner>();
        // The spawner prefab is set up before the duck is triggered: at most 5 portals, one every
        // 5 s.
        prefab.portalSpawnedLimit = 5;
        prefab.SpawnPortalEveryXSeconds = 5;
        EnemyPortal portal = prefab.Portalspawnee.AddComponent<EnemyPortal>();
        portal.spawnee = Level.Prefab("Enemy");
        portal.spawnParticles = Level.Prefab("SpawnParticles");
        portal.rayParticle = portal.gameObject.AddComponent<ParticleSystem>();
        portal.sprite = portal.gameObject.AddComponent<SpriteRenderer>();
        // No detection centre: the portal measures from itself.
        portal.distanceToStartSpawning = 50;
        // A wave every 8 s: the first portal's second wave comes after the regular cooldown.
        portal.spawnDelay = 8;
        Scenes.Set(portal, "objectForSound", portal.gameObject);
        // The regular cooldown the test expects is 5 s plus 1.2 s per global level, for example
        // 7.4 s at level 2, with 0.3 s of slack allowed.
        float regular = 5 + JourneyProgressionService.Instance.GlobalLevel * 1.2f;
        PlayerLoopHost.RunFrame();

        // The player's collider entering the duck opens the spawner.
        level.Duck.gameObject.SendMessage("OnTriggerEnter2D", level.Player.GetComponent<Collider2D>());
        Assert.True(PlayerLoopHost.RunUntil(() => GameObject.Find("Enemy(Clone)") != null, 60 * 20));
        float wave = Time.time;
        endlessSpawner spawner = Object.FindObjectOfType<endlessSpawner>();
        Assert.True(PlayerLoopHost.RunUntil(() => spawner.portalsSpawned == 2, 60 * 20));
        Assert.InRange(Time.time - wave, regular, regular + 0.3f);

        // The first wave's enemy is no longer tracked; the next wave's, killed, cuts the wait.
        Object.DestroyImmediate(GameObject.Find("Enemy(Clone)"));
        Assert.True(PlayerLoopHost.RunUntil(() => GameObject.Find("Enemy(Clone)") != null, 60 * 5));
        Object.DestroyImmediate(GameObject.Find("Enemy(Clone)"));
        float killed = Time.time;
        // With the tracked enemy killed, the third portal comes after allDeadCooldown instead of
        // the regular wait.
        Assert.True(PlayerLoopHost.RunUntil(() => spawner.portalsSpawned == 3, 60 * 20));
        Assert.InRange(Time.time - killed, spawner.allDeadCooldown, spawner.allDeadCooldown + 0.3f);
    }

    [Fact]
    public void EndPopupRetryReloadsTheSurvivalScene()
    {
        StartSurvival();
        // Four seconds of frames let round 1 start, about 3 s in, before the death, so the best
        // score is 1.
        PlayerLoopHost.RunFrames(60 * 4);
        Die();

        Object.FindObjectOfType<SurvivalEndPopup>().Handle_OnRetry();
        PlayerLoopHost.RunFrames(60 * 4);

        // Three loads: the menu at boot, survival at the start, and survival again on retry. The
        // music, the round and the death flag all start over, while the best score keeps 1.
        Assert.Equal(new[] { SceneConstants.SPECIAL_MENU, SceneConstants.SPECIAL_SURVIVAL, SceneConstants.SPECIAL_SURVIVAL }, m_loads);
        Assert.Equal(0f, RuntimeManager.GlobalParameters["MusicType"]);
        Assert.Equal(1, Object.FindObjectOfType<endlessModeRounds>().currentRound);
        Assert.False(Object.FindObjectOfType<Player>().PauseMenu.playerIsDead);
        Assert.Equal(1f, GameStateService.Instance.GetBestScoreValueWhitId(SceneConstants.SPECIAL_SURVIVAL));
    }
}
