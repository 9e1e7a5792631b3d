using UnityEngine;

/// <summary>
/// Run clock in game time: counts while a level is played and not paused. Keeps the loop time;
/// a loop done fast enough unlocks the quick achievements (thresholds in minutes).
/// </summary>
public class TimerSystem : SingletonAsComponent<TimerSystem>
{
    public static TimerSystem Instance => _Instance;

    #region Fields
    private bool m_running;
    private bool m_paused;

    private float m_loopTime;
    #endregion

    #region Unity
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (!m_running || m_paused)
        {
            return;
        }

        m_loopTime += Time.deltaTime;
    }
    #endregion

    #region Public
    /// <summary>
    /// A level begins: the clock runs.
    /// </summary>
    public void StartTimer()
    {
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
    /// A new run (back in the hub): the loop time goes back to 0 and the clock stops.
    /// </summary>
    public void ResetTimer()
    {
        m_running = false;
        m_paused = false;
        m_loopTime = 0f;
    }

    /// <summary>
    /// The user data was reset: like ResetTimer.
    /// </summary>
    public void RestartTimerSystem()
    {
        ResetTimer();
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
            if (finishedLoopTime <= AchievementsConstants.CONDITION_QUICK_QUACK * 60f)
            {
                AchievementsService.Instance.UnlockAchievement(AchievementsConstants.QUICK_QUACK);
            }
            if (finishedLoopTime <= AchievementsConstants.CONDITION_QUICKEST_QUACK * 60f)
            {
                AchievementsService.Instance.UnlockAchievement(AchievementsConstants.QUICKEST_QUACK);
            }
        }

        m_loopTime = 0f;
    }

    /// <summary>
    /// The level goal is reached: the clock stops until the next level.
    /// </summary>
    public void CompleteLevel()
    {
        m_running = false;
    }
    #endregion
}
