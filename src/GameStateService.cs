/*
 * Holds the loaded save data for the running game. It exposes lives and flags, named integer
 * stats, upgrade stacks, world item shards and boss tokens, and per-level best scores. Initialize
 * loads the save once the Galaxy manager reports a sign-in or a 10-second wait runs out, then
 * calls the ready callback. Most other members use gameState directly, so they expect that load to
 * have happened. Stat updates add to run counters only outside survival mode and add to global
 * counters in every case; several also pass totals to the achievements service and raise
 * OnStatsChanged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GameStateService : SingletonAsComponent<GameStateService>
{
    public static GameStateService Instance
    {
        get
        {
            return _Instance;
        }
    }

    public System.Action OnServiceReady = null;
    public System.Action OnWorldItemChanged = null;
    public System.Action OnBestScoreUpdated = null;

    Player player = null;
    /// <summary>
    /// Found with FindObjectOfType on first access and cached. If no Player exists, the search
    /// repeats on every access and the run stats are skipped.
    /// </summary>
    public Player CurPlayer
    {
        get
        {
            if (player == null)
            {
                player = FindObjectOfType<Player>();
            }

            return player;
        }
    }


    [Header("Runtime use only")]
    GameState gameState = null;
    /// <summary>
    /// Null until LoadGameState runs; the properties below use it without a null check.
    /// </summary>
    public GameState GameState
    {
        get
        {
            return gameState;
        }
    }
    public int Lives
    {
        get
        {
            return gameState.lives;
        }
        set
        {
            gameState.lives = value;
        }
    }
    public bool ImpossibleModeActive
    {
        get
        {
            return gameState.impossibleMode;
        }
        set
        {
            gameState.impossibleMode = value;
        }
    }
    public bool NewRun
    {
        get { return gameState.newRun; }
        set { gameState.newRun = value; }
    }
    public bool Shield
    {
        get { return gameState.shield; }
        set { gameState.shield = value; }
    }
    public bool TutoTurnIntoDuck
    {
        get { return gameState.tutoTurnIntoDuck; }
        set { gameState.tutoTurnIntoDuck = value; }
    }
    public bool TutoDeliverDuck
    {
        get { return gameState.tutoDeliverDuck; }
        set { gameState.tutoDeliverDuck = value; }
    }
    public bool AltHair
    {
        get { return gameState.altHair; }
        set { gameState.altHair = value; }
    }
    public bool AltGlasses
    {
        get { return gameState.altGlasses; }
        set { gameState.altGlasses = value; }
    }
    public bool AltCoat
    {
        get { return gameState.altCoat; }
        set { gameState.altCoat = value; }
    }

    #region Stat Registry
    public static string STAT_RUN_LEVELPROGRESS = "runLevel";
    public static string STAT_RUN_LIVESLOST = "runDeaths";
    public static string STAT_RUN_BULLETSSHOT = "runBullets";
    public static string STAT_RUN_ENEMIESKILLED = "runKills";
    public static string STAT_RUN_KRONITSCOLLECTED = "runKronits";
    public static string STAT_RUN_DUCKSSAVED = "runDucks";
    public static string STAT_GLOBAL_LEVELPROGRESS = "globalLevel";
    public static string STAT_GLOBAL_LIVESLOST = "globalDeaths";
    public static string STAT_GLOBAL_BULLETSSHOT = "globalBullets";
    public static string STAT_GLOBAL_ENEMIESKILLED = "globalKills";
    public static string STAT_GLOBAL_KRONITSCOLLECTED = "globalKronits";
    public static string STAT_GLOBAL_DUCKSSAVED = "globalDucks";
    public static string STAT_GLOBAL_RUNSPLAYED = "globalRuns";
    public static string STAT_GLOBAL_SHOOTSCORE = "globalShooting";
    public static string STAT_GLOBAL_BOSSESKILLED = "globalBosses"; 
    public static string STAT_GLOBAL_KILLBOSSW1 = "globalBossW1";
    public static string STAT_GLOBAL_KILLBOSSW2 = "globalBossW2";
    public static string STAT_GLOBAL_KILLBOSSW3 = "globalBossW3";

    public static string STAT_GLOBAL_BOSSTOKENW1 = "globalBossTokenW1";
    public static string STAT_GLOBAL_BOSSTOKENW2 = "globalBossTokenW2";
    public static string STAT_GLOBAL_BOSSTOKENW3 = "globalBossTokenW3"; 
    public static string STAT_GLOBAL_IMPOSSIBLELEVELPROGRESS = "globalImpossibleLevel";
    public static string STAT_GLOBAL_IMPOSSIBLERUNSPLAYED = "globalImpossibleRuns";

    public static string STAT_GLOBAL_DEMORUNS = "demoAttempts";
    public static string STAT_GLOBAL_DEMOFIRSTTIME = "demoFirstTime";
    #endregion
    
    public System.Action OnStatsChanged = null;

    public bool startedFromIntroScene = false;

    /// <summary>
    /// Only an instance flagged as started from the intro scene clears its state and survives scene
    /// loads; any other instance stays tied to its scene.
    /// </summary>
    void Start()
    {
        if (startedFromIntroScene == false)
        {
            return;
        }

        gameState = null;

        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// If the player is already signed in, the save loads and the callback runs at once. Otherwise
    /// loading waits for the polling coroutine. The callback replaces any earlier OnServiceReady
    /// handler.
    /// </summary>
    public void Initialize(System.Action _onReadyCallback)
    {
        OnServiceReady = _onReadyCallback;

        if (GalaxyManager.Instance.IsSignedIn() == true)
        {
            LoadGameState();
            if (OnServiceReady != null)
            {
                OnServiceReady();
            }
        }
        else
        {
            StartCoroutine(GiveGOGSDKAMoment());
        }        
    }

    /// <summary>
    /// Checks every 0.5 s until sign-in or until 10 s have passed (at most 20 waits). It then loads
    /// the save whether or not sign-in happened, so a timeout still ends with a ready service.
    /// </summary>
    IEnumerator GiveGOGSDKAMoment()
    {
        int maxTimeToWait = 10;
        float refreshFrequency = 0.5f;
        float elapsedTime = 0.0f;

        do
        {
            yield return new WaitForSeconds(refreshFrequency);
            elapsedTime += refreshFrequency;
        } while (elapsedTime < maxTimeToWait && GalaxyManager.Instance.IsSignedIn() == false);
        
        LoadGameState();

        if (OnServiceReady != null)
        {
            OnServiceReady();
        }
    }

    // ===========================

    public void StartNewRun()
    {
        // Resets lives to 3 and clears the new-run flag before counting the run under the
        // impossible or normal runs-played stat.
        gameState.newRun = false;
        gameState.lives = 3;

        if (ImpossibleModeActive == true)
        {
            gameState.GetStatWithID(STAT_GLOBAL_IMPOSSIBLERUNSPLAYED).value += 1;
        }
        else
        {
            gameState.GetStatWithID(STAT_GLOBAL_RUNSPLAYED).value += 1;
        }

        string sceneName = SceneManager.GetActiveScene().name;
        ScoreState scoreState = gameState.GetScoreWithID(sceneName);
        gameState.ClearRunTelemetry();
    }

    // ===========================

    public StatState GetStatWithID(string _id, int _defaultValue = 0)
    {
        return gameState.GetStatWithID(_id, _defaultValue);
    }
    /// <summary>
    /// _value is also passed as the lookup's default and then assigned, so the stat ends at _value
    /// either way.
    /// </summary>
    public void SetStatWithID(string _id, int _value)
    {
        StatState stat = gameState.GetStatWithID(_id, _value);
        stat.value = _value;

        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }
    }

    public int GetStatValueWithID(string _id, int _defaultValue = 0)
    {
        return gameState.GetStatWithID(_id, _defaultValue).value;
    }

    public void DeleteStatWithID(string _id)
    {
        gameState.DeleteStatWithID(_id);
    }

    /// <summary>
    /// Skips the run counter when no Player is found or the player is in survival mode; the global
    /// counter grows by _amount in both cases.
    /// </summary>
    public void DuckSaved(int _amount=1)
    {
        if (CurPlayer != null && CurPlayer.isSurvivalMode == false)
        {
            gameState.GetStatWithID(STAT_RUN_DUCKSSAVED).value += _amount;
        }

        gameState.GetStatWithID(STAT_GLOBAL_DUCKSSAVED).value += _amount;

        // Stats changed
        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }
    }

    /// <summary>
    /// The achievements service gets each counter's new total, not the increment: a run total of 9
    /// plus 1 sends 10.
    /// </summary>
    public void EnemiesKilled(int _amount=1)
    {
        if (CurPlayer != null && CurPlayer.isSurvivalMode == false)
        {
            StatState runStat = gameState.GetStatWithID(STAT_RUN_ENEMIESKILLED);
            runStat.value += _amount;
            AchievementsService.Instance.UnlockRunKills(runStat.value);
        }

        StatState globalStat = gameState.GetStatWithID(STAT_GLOBAL_ENEMIESKILLED);
        globalStat.value += _amount;
        AchievementsService.Instance.UnlockGlobalKills(globalStat.value);

        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }
    }

    /// <summary>
    /// Picks the boss counter from the journey's world identifier, 1 to 3; any other value updates
    /// only the global boss total. Both unlock flags are judged on counts from before this kill.
    /// newlyUnlockedImpossibleMode is written only for world 3 and is true on its first kill.
    /// newlyUnlockedSurvivalMode is rewritten on every call and is true only when the global total
    /// was 1 beforehand.
    /// </summary>
    public void BossKilled(int _amount = 1)
    {
        int id = JourneyProgressionService.Instance.WorldIdentifier;
        switch (id)
        {
            case 1:
                gameState.GetStatWithID(STAT_GLOBAL_KILLBOSSW1).value += _amount;
                break;
            case 2:
                gameState.GetStatWithID(STAT_GLOBAL_KILLBOSSW2).value += _amount;
                break;
            case 3:
                StatState w3boss = gameState.GetStatWithID(STAT_GLOBAL_KILLBOSSW3);
                JourneyProgressionService.Instance.newlyUnlockedImpossibleMode = w3boss.value == 0;
                w3boss.value += _amount;
                break;
        }

        StatState globalStat = gameState.GetStatWithID(STAT_GLOBAL_BOSSESKILLED);
        JourneyProgressionService.Instance.newlyUnlockedSurvivalMode = globalStat.value == 1;
        globalStat.value += _amount;

        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }
    }

    public void KronitsCollected(int _amount = 1)
    {
        if (CurPlayer != null && CurPlayer.isSurvivalMode == false)
        {
            gameState.GetStatWithID(STAT_RUN_KRONITSCOLLECTED).value += _amount;
        }

        gameState.GetStatWithID(STAT_GLOBAL_KRONITSCOLLECTED).value += _amount;

        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }
    }

    /// <summary>
    /// Achievements are told after OnStatsChanged fires, and only the global total is sent.
    /// </summary>
    public void BulletsShot(int _amount = 1)
    {
        if (CurPlayer != null && CurPlayer.isSurvivalMode == false)
        {
            gameState.GetStatWithID(STAT_RUN_BULLETSSHOT).value += _amount;
        }

        StatState globalStat = gameState.GetStatWithID(STAT_GLOBAL_BULLETSSHOT);
        globalStat.value += _amount;

        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }

        AchievementsService.Instance.UnlockGlobalBulletShoot(globalStat.value);
    }

    /// <summary>
    /// gameState.lives drops by exactly one on each call, while the death stats grow by _amount.
    /// UnlockDeaths gets the global total as its first argument and the run total as its second,
    /// with 0 in the other slot.
    /// </summary>
    public void RemoveLives(int _amount = 1)
    {
        gameState.lives--;

        if (CurPlayer != null && CurPlayer.isSurvivalMode == false)
        {
            StatState runStat = gameState.GetStatWithID(STAT_RUN_LIVESLOST);
            runStat.value += _amount;
            AchievementsService.Instance.UnlockDeaths(0, runStat.value);
        }

        StatState globalStat = gameState.GetStatWithID(STAT_GLOBAL_LIVESLOST);
        globalStat.value += _amount;
        AchievementsService.Instance.UnlockDeaths(globalStat.value, 0);

        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }
    }

    /// <summary>
    /// Run progress is simply overwritten. The global progress for the active mode only goes up:
    /// with a best of 12, reporting 9 keeps 12 and reporting 14 stores 14.
    /// </summary>
    public void UpdateLevelProgress(int _level)
    {
        gameState.GetStatWithID(STAT_RUN_LEVELPROGRESS).value = _level;

        if (ImpossibleModeActive == true)
        {
            StatState impossibleStatState = gameState.GetStatWithID(STAT_GLOBAL_IMPOSSIBLELEVELPROGRESS);

            if (_level > impossibleStatState.value)
            {
                impossibleStatState.value = _level;
            }
        }
        else
        {
            StatState globalStatState = gameState.GetStatWithID(STAT_GLOBAL_LEVELPROGRESS);

            if (_level > globalStatState.value)
            {
                globalStatState.value = _level;          
            }            
        }

        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }
    }

    /// <summary>
    /// Unlike level progress, the shooting score is overwritten even when it is lower than the
    /// stored one.
    /// </summary>
    public void UpdateHighscore (int _highscore)
    {
        StatState globalStat = gameState.GetStatWithID(STAT_GLOBAL_SHOOTSCORE);
        globalStat.value = _highscore;

        if (OnStatsChanged != null)
        {
            OnStatsChanged();
        }

        AchievementsService.Instance.UnlockTargetShoot(globalStat.value);
    }


    // ===========================

    public int GetUpgradeStack(int _index)
    {
        // Any exception, such as an index out of range or a missing state or array, returns 0
        // instead.
        try
        {
            return gameState.upgrades[_index].stack;
        }
        catch
        {
            return 0;
        }
    }

    public int GetUpgradesCount()
    {
        // Returns 0 when gameState or its upgrade array is missing.
        try
        {
            return gameState.upgrades.Length;
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// A positive stack also unlocks the upgrade. Zero or less leaves the unlocked flag unchanged,
    /// so this never locks an upgrade again. A bad index is ignored without a message.
    /// </summary>
    public void SetUpgradeStack(int _index, int _stacks)
    {
        try
        {
            gameState.upgrades[_index].stack = _stacks;

            if (_stacks > 0)
            {
                gameState.upgrades[_index].unlocked = true;                
            }
        }
        catch
        {
            // Silent catch
        }
    }

    public bool IsUpgradeUnlocked(int _index)
    {
        try
        {
            return gameState.upgrades[_index].unlocked;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Unlocks when the resulting stack is positive: a stack of 0 plus 1 gives 1 and unlocks. A
    /// negative _amount can lower the stack without locking the upgrade.
    /// </summary>
    public void IncreaseStacks(int _index, int _amount=1)
    {
        try
        {
            gameState.upgrades[_index].stack += _amount;

            if (gameState.upgrades[_index].stack > 0)
            {
                gameState.upgrades[_index].unlocked = true;
            }            
        }
        catch
        {
            // Silent catch
        }
    }

    // ===========================

    // UI Customization
    public void ToggleAltHair()
    {
        gameState.altHair = !gameState.altHair;
    }
    public void ToggleAltGlasses()
    {
        gameState.altGlasses = !gameState.altGlasses;
    }
    public void ToggleAltCoat()
    {
        gameState.altCoat = !gameState.altCoat;
    }

    public WorldItemState GetWorldItemStateWithID(string _id)
    {
        return gameState.GetWorldItemWithID(_id);
    }

    /// <summary>
    /// Another shard may spawn only while the saved count is below the configured requirement; at
    /// exactly the requirement this returns false.
    /// </summary>
    public bool CanSpawnShardForID(string _id)
    {
        WorldItemConfig config = ConfigService.Instance.GetWorldItemConfigWithID(_id);
        WorldItemState state = gameState.GetWorldItemWithID(_id);
        return state.shards < config.requiredShards;
    }

    public bool CanSpawnBossTokenForID(string _id)
    {
        WorldItemConfig config = ConfigService.Instance.GetWorldItemConfigWithID(_id);
        WorldItemState state = gameState.GetWorldItemWithID(_id);
        return state.bossToken < config.requiredBossTokens;
    }

    /// <summary>
    /// The reverse of CanSpawnShardForID: true once the count has reached the requirement.
    /// </summary>
    public bool HasMoreThanRequiredShards(string _id)
    {
        WorldItemConfig config = ConfigService.Instance.GetWorldItemConfigWithID(_id);
        WorldItemState state = gameState.GetWorldItemWithID(_id);
        return state.shards >= config.requiredShards;
    }

    /// <summary>
    /// The count stops at the configured requirement, and OnWorldItemChanged fires only when a
    /// shard was actually added.
    /// </summary>
    public void AddShardForID(string _id)
    {
        WorldItemConfig config = ConfigService.Instance.GetWorldItemConfigWithID(_id);
        WorldItemState state = gameState.GetWorldItemWithID(_id);

        if (state.shards < config.requiredShards)
        {
            state.shards++;
            if (OnWorldItemChanged != null)
            {
                OnWorldItemChanged();
            }
        }
    }

    /// <summary>
    /// Besides the item's own token count, this adds one to a per-world global stat, chosen by
    /// parsing config.identifier as a Worlds name. Only world1 to world3 match a stat.
    /// </summary>
    public void AddBossTokenForID(string _id)
    {
        WorldItemConfig config = ConfigService.Instance.GetWorldItemConfigWithID(_id);
        WorldItemState state = gameState.GetWorldItemWithID(_id);

        if (state.bossToken < config.requiredBossTokens)
        {
            state.bossToken++;

            Worlds world;
            System.Enum.TryParse(config.identifier, out world);

            switch (world)
            {
                case Worlds.world1:
                    gameState.GetStatWithID(STAT_GLOBAL_BOSSTOKENW1).value += 1;
                    break;
                case Worlds.world2:
                    gameState.GetStatWithID(STAT_GLOBAL_BOSSTOKENW2).value += 1;
                    break;
                case Worlds.world3:
                    gameState.GetStatWithID(STAT_GLOBAL_BOSSTOKENW3).value += 1;
                    break;
            }

            if (OnWorldItemChanged != null)
            {
                OnWorldItemChanged();
            }
        }
    }

    /// <summary>
    /// Complete means both counts equal their requirements exactly; the Add methods never push a
    /// count past its requirement.
    /// </summary>
    public bool IsWorldItemCompleteForID(string _id)
    {
        WorldItemConfig config = ConfigService.Instance.GetWorldItemConfigWithID(_id);
        WorldItemState state = gameState.GetWorldItemWithID(_id);
        return state.bossToken == config.requiredBossTokens &&
            state.shards == config.requiredShards;
    }

    // ===========================

    [EditorUtils.Button]
    public void SaveGameState()
    {
        GameSave.SaveService.SaveGameState(gameState);
    }

    [EditorUtils.Button]
    public void LoadGameState()
    {
        // Initialize calls this on both of its paths. Afterwards gameState is never null, because
        // a missing save is replaced by a fresh state with upgrades sized to the collection and
        // config defaults applied.
        gameState = GameSave.SaveService.LoadGameState();

        // No save file ! Init to defaults
        if (gameState == null)
        {
            gameState = new GameState();
            gameState.InitUpgrades(UpgradeCollection.Instance.UpgradeCount);
            ConfigService.Instance.ApplyConfigInitialization(gameState);
        }

        // Savefile exists but is from an older version!
        if (string.Equals(gameState.version, GameState.CUR_VERSION) == false)
        {
            // Initialize NEW values to defaults
            gameState.InitUpgrades(UpgradeCollection.Instance.UpgradeCount);
            ConfigService.Instance.ApplyConfigInitialization(gameState);
        }
    }

    [EditorUtils.Button]
    public void DeleteGameState()
    {
        GameSave.SaveService.DeleteGameState();
    }

    // ===========================

    public ScoreState GetScoreWithID(string _id, bool _impossibleMode)
    {
        return gameState.GetScoreWithID(_id, _impossibleMode);
    }
    /// <summary>
    /// Reads the score for the active mode, so one level id keeps separate normal and impossible
    /// best scores.
    /// </summary>
    public float GetBestScoreValueWhitId(string _id)
    {
        return gameState.GetScoreWithID(_id, ImpossibleModeActive).score;
    }
    /// <summary>
    /// Overwrites without comparing to the stored value; deciding whether _score is better is left
    /// to the caller.
    /// </summary>
    public void SetBestScoreWithID(string _id, float _score)
    {
        gameState.GetScoreWithID(_id, ImpossibleModeActive).score = _score;
        if (OnBestScoreUpdated != null)
        {
            OnBestScoreUpdated();
        }
    }
}
