/*
 * Tracks progress through repeating loops of eight levels and picks the next scene to load.
 * GetNextLevel moves the level counter forward and takes a scene name from WorldContainerService.
 * The opening level comes from the first container, the eighth is the current world's boss, and
 * the rest are drawn at random from the phase that matches the level, skipping scenes already used
 * in this loop when possible. The call after the boss starts a new loop, clears the used-scene
 * list and notifies achievements and the timer. The object survives scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class JourneyProgressionService : SingletonAsComponent<JourneyProgressionService>
{
    public static JourneyProgressionService Instance
    {
        get
        {
            return _Instance;
        }
    }

    public static int LEVELS_PER_LOOP = 8;

    [SerializeField]
    private int loop;
    [SerializeField]
    private int level;

    public bool creditsOpenedFromUI;
    public bool openingSlidesOpenedFromCredits;
    public bool newlyUnlockedImpossibleMode;
    public bool newlyUnlockedSurvivalMode;

    [SerializeField] private List<string> launchedLevels;  
    [SerializeField] private int worldIdx;
    [SerializeField] private int worldIdentifier;
    public int WorldIdentifier
    {
        get
        {
            return worldIdentifier;
        }
        set
        {
            worldIdentifier = value;
        }
    }


    public int Phase
    {
        get
        {
            return GetPhase(level);
        }
    }

    public int Loop
    {
        get
        {
            return loop;
        }
    }

    public int Level
    {
        get
        {
            return level;
        }
    }

    public int GlobalLevel
    {
        get
        {
            // For example, loop 2 and level 3 give 2 × 8 + 3 = 19.
            return loop * LEVELS_PER_LOOP + level;
        }
    }

    public bool IsBossLevelNext
    {
        get
        {
            // Level becomes 8 right after GetNextLevel returns the boss scene; the next call then
            // wraps to a new loop.
            return level == LEVELS_PER_LOOP;
        }
    }

    private void Awake()
    {
        launchedLevels = new List<string>();
        DontDestroyOnLoad(this);
    }

    public void ClearJourney(bool _clearLoops = true)
    {
        if (_clearLoops)
        {
            loop = 0;
        }

        level = 0;
        worldIdx = 0;
        worldIdentifier = (int)Worlds.world1;
        launchedLevels.Clear();
    }

    /// <summary>
    /// Level goes up before the pick, so it holds the number of the scene just returned. Level 0
    /// returns the start scene and becomes 1; level 7 returns the boss and becomes 8; level 8 wraps
    /// to the next loop, resets to 0 and returns the start scene as level 1.
    /// </summary>
    public string GetNextLevel(int _world = (int)Worlds.world1)
    {
        worldIdentifier = _world;
        // Turns the 1-based world number into a list index, so world 1 reads containers[0].
        worldIdx = _world - 1;

        if (level == LEVELS_PER_LOOP)
        {
            level = 0;
            loop++;

            AchievementsService.Instance.UnlockAchievement(AchievementsConstants.NOT_AGAIN);
            launchedLevels.Clear();
            TimerSystem.Instance.StartingNewLoop();
            AchievementsService.Instance.UnlockLoop(loop);
        }

        if (level == 0)
        {
            level++;
            return WorldContainerService.Instance.containers[0].start;
        }

        if (level == 7)
        {
            level++;
            return WorldContainerService.Instance.containers[worldIdx].boss;
        }

        level++;
        // The phase comes from the new level: levels 2–3 use phase 1, 4–5 phase 2 and 6–7 phase 3,
        // read from phases[phase - 1].
        int phase = GetPhase(level);

        WorldContainer world = WorldContainerService.Instance.containers[worldIdx];

        List<string> levelsFromAllowedPhase = new List<string>(world.phases[phase - 1].levels);
        foreach(string launchedLvl in launchedLevels)
        {
            levelsFromAllowedPhase.Remove(launchedLvl);
        }

        // When every scene in the phase has been used this loop, one is picked at random from the
        // full list and is not recorded.
        if(levelsFromAllowedPhase.Count > 0)
        {
            int randomLevelIdx = Random.Range(0, levelsFromAllowedPhase.Count);
            launchedLevels.Add(levelsFromAllowedPhase[randomLevelIdx]);
            return levelsFromAllowedPhase[randomLevelIdx];
        }

        int levelIndex = UnityEngine.Random.Range(0, world.phases[phase - 1].levels.Count);
            return world.phases[phase - 1].levels[levelIndex];
    }

    /// <summary>
    /// Loop 0 shows "3/8"; later loops show the global count, so loop 1, level 3 shows "11".
    /// </summary>
    public string GetStrLevel()
    {
        if (loop < 1)
        {
            return string.Format("{0}/{1}", level, LEVELS_PER_LOOP);
        }
        else
        {
            return string.Format("{0}", level + (LEVELS_PER_LOOP * loop));
        }
    }

    /// <summary>
    /// Level 1 maps to phase 0. GetNextLevel never uses that phase, because level 1 is served by
    /// the start scene.
    /// </summary>
    private int GetPhase(int _level)
    {
        if (_level == 1)
        {
            return 0;
        }
        if (_level < 4)
        {
            return 1;
        }
        if (_level < 6)
        {
            return 2;
        }
        return 3;
    }
}
