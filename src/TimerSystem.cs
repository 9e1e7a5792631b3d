using UnityEngine;

/// <summary>
/// Run clock in game time: counts while a level is played and not paused. Keeps the current
/// level, loop and run times and the loops finished; a loop done fast enough unlocks the quick
/// achievements (thresholds in minutes).
/// </summary>
public class TimerSystem : SingletonAsComponent<TimerSystem>
{
    public static TimerSystem Instance => _Instance;

    #region Fields
    private bool m_running;
    private bool m_paused;

    private float m_levelTime;
    private float m_loopTime;
    private float m_runTime;
    private float m_lastLevelTime;
    private float m_bestLoopTime;

    private int m_loops;
    private int m_levelsCompleted;
    #endregion

    #region Properties
    public bool IsRunning => m_running && !m_paused;
    public float LevelTime => m_levelTime;
    public float LoopTime => m_loopTime;
    public float RunTime => m_runTime;
    public float LastLevelTime => m_lastLevelTime;
    /// <summary>
    /// Fastest finished loop since the timer system was restarted; 0 while none is finished.
    /// </summary>
    public float BestLoopTime => m_bestLoopTime;
    /// <summary>
    /// Loops finished in this run.
    /// </summary>
    public int Loops => m_loops;
    public int LevelsCompleted => m_levelsCompleted;
    #endregion

    #region Unity
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (!IsRunning)
        {
            return;
        }

        float dt = Time.deltaTime;
        m_levelTime += dt;
        m_loopTime += dt;
        m_runTime += dt;
    }
    #endregion

    #region Public
    /// <summary>
    /// A level begins: its time starts from 0 and the clock runs.
    /// </summary>
    public void StartTimer()
    {
        m_levelTime = 0f;
        m_running = true;
        m_paused = false;
    }

    public void PauseTimer()
    {
        m_paused = true;
    }

    public void ResumeTimer()
    {
        m_paused = false;
    }

    /// <summary>
    /// A new run (back in the hub): every time and count goes back to 0 and the clock stops.
    /// </summary>
    public void ResetTimer()
    {
        m_running = false;
        m_paused = false;
        m_levelTime = 0f;
        m_loopTime = 0f;
        m_runTime = 0f;
        m_lastLevelTime = 0f;
        m_loops = 0;
        m_levelsCompleted = 0;
    }

    /// <summary>
    /// The user data was reset: like ResetTimer, and the best loop is forgotten too.
    /// </summary>
    public void RestartTimerSystem()
    {
        ResetTimer();
        m_bestLoopTime = 0f;
    }

    /// <summary>
    /// The loop just finished is judged by its time, then the next loop starts from 0.
    /// </summary>
    public void StartingNewLoop()
    {
        float finishedLoopTime = m_loopTime;

        // A loop that was never timed (no level played) is not judged.
        if (finishedLoopTime > 0f)
        {
            if (m_bestLoopTime <= 0f || finishedLoopTime < m_bestLoopTime)
            {
                m_bestLoopTime = finishedLoopTime;
            }

            if (finishedLoopTime <= AchievementsConstants.CONDITION_QUICK_QUACK * 60f)
            {
                AchievementsService.Instance.UnlockAchievement(AchievementsConstants.QUICK_QUACK);
            }
            if (finishedLoopTime <= AchievementsConstants.CONDITION_QUICKEST_QUACK * 60f)
            {
                AchievementsService.Instance.UnlockAchievement(AchievementsConstants.QUICKEST_QUACK);
            }
        }

        m_loops++;
        m_loopTime = 0f;
    }

    /// <summary>
    /// The level goal is reached: its time is kept and the clock stops until the next level.
    /// </summary>
    public void CompleteLevel()
    {
        if (!m_running)
        {
            return;
        }

        m_lastLevelTime = m_levelTime;
        m_levelsCompleted++;
        m_running = false;
    }
    #endregion
}
