/// <summary>
/// Unlocks the platform achievements (AchievementsConstants ids), each only once. The counted
/// ones unlock every tier whose CONDITION_ threshold the reported value has reached.
/// </summary>
public class AchievementsService : SingletonAsComponent<AchievementsService>
{
    public static AchievementsService Instance => _Instance;

    #region Public
    public void UnlockAchievement(string _id)
    {
        if (string.IsNullOrEmpty(_id) || GalaxyManager.Instance.IsAchievementUnlocked(_id))
        {
            return;
        }
        GalaxyManager.Instance.SetAchievement(_id);
    }

    /// <summary>
    /// _loop is the loop just started (1 after the first loop is finished).
    /// </summary>
    public void UnlockLoop(int _loop)
    {
        UnlockIfReached(_loop, AchievementsConstants.CONDITION_QUACKPOCALYPSE, AchievementsConstants.QUACKPOCALYPSE);
    }

    /// <summary>
    /// Reaching the disco world (2) or the duckwash world (3).
    /// </summary>
    public void UnlockWorld(int _worldIdentifier)
    {
        switch (_worldIdentifier)
        {
            case (int)Worlds.world2:
                UnlockAchievement(AchievementsConstants.DISCO);
                break;
            case (int)Worlds.world3:
                UnlockAchievement(AchievementsConstants.DUCKWASH);
                break;
        }
    }

    public void UnlockSurvivalRound(int _round)
    {
        UnlockIfReached(_round, AchievementsConstants.CONDITION_SURVIVE_QUACK, AchievementsConstants.SURVIVE_THE_QUACK);
        UnlockIfReached(_round, AchievementsConstants.CONDITION_SURVIVE_QUACKSPERT, AchievementsConstants.SURVIVAL_QUACKSPERT);
    }

    public void UnlockRunKills(int _kills)
    {
        UnlockIfReached(_kills, AchievementsConstants.CONDITION_QUACKSMASHER, AchievementsConstants.QUACKSMASHER);
        UnlockIfReached(_kills, AchievementsConstants.CONDITION_DUCKSTRUCTION, AchievementsConstants.DUCKSTRUCTION);
        UnlockIfReached(_kills, AchievementsConstants.CONDITION_QUACKTASTROPHE, AchievementsConstants.QUACKTASTROPHE);
    }

    public void UnlockGlobalKills(int _kills)
    {
        UnlockIfReached(_kills, AchievementsConstants.CONDITION_QUACK_SLAYER, AchievementsConstants.QUACK_SLAYER);
        UnlockIfReached(_kills, AchievementsConstants.CONDITION_QUACK_DESTROYER, AchievementsConstants.QUACK_DESTROYER);
        UnlockIfReached(_kills, AchievementsConstants.CONDITION_QUACK_ANNIHILATION, AchievementsConstants.QUACK_ANNIHILATION);
    }

    public void UnlockGlobalBulletShoot(int _bullets)
    {
        UnlockIfReached(_bullets, AchievementsConstants.CONDITION_BULLET_QUACKER, AchievementsConstants.BULLET_QUACKER);
        UnlockIfReached(_bullets, AchievementsConstants.CONDITION_BULLET_QUACKSTORM, AchievementsConstants.BULLET_QUACKSTORM);
        UnlockIfReached(_bullets, AchievementsConstants.CONDITION_BULLET_QUACKTORY, AchievementsConstants.BULLET_QUACKTORY);
    }

    /// <summary>
    /// Lives lost: _global over all runs, _run in the current run (still going after losing that
    /// many is IN_DUCK_STRUCTIBLE). Callers pass 0 for the count they do not report.
    /// </summary>
    public void UnlockDeaths(int _global, int _run)
    {
        UnlockIfReached(_global, AchievementsConstants.CONDITION_DIE_BTW, AchievementsConstants.BTW_YOUR_BULLETS_KILL_YOU_TOO);
        UnlockIfReached(_global, AchievementsConstants.CONDITION_DIE_WATCH, AchievementsConstants.WATCH_THE_BULLET);
        UnlockIfReached(_run, AchievementsConstants.CONDITION_IN_DUCK_STRUCTIBLE, AchievementsConstants.IN_DUCK_STRUCTIBLE);
    }

    /// <summary>
    /// _score is the best target shooting score.
    /// </summary>
    public void UnlockTargetShoot(int _score)
    {
        UnlockIfReached(_score, AchievementsConstants.CONDITION_TARGET_QUACKTITIONER, AchievementsConstants.TARGET_QUACKTITIONER);
    }
    #endregion

    #region Private
    private void UnlockIfReached(int _value, int _condition, string _id)
    {
        if (_value >= _condition)
        {
            UnlockAchievement(_id);
        }
    }
    #endregion
}
