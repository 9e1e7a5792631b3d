using System;
using System.Collections.Generic;

/// <summary>
/// Online leaderboard of the survival mode through the platform: finds the board, uploads the
/// stored best survival score and downloads the top rows.
/// </summary>
public class LeaderboardsService : SingletonAsComponent<LeaderboardsService>
{
    public static LeaderboardsService Instance => _Instance;

    #region Fields
    private string m_leaderboardId;
    private List<GalaxyLeaderboardEntry> m_leaderboardDataset;
    #endregion

    #region Properties
    /// <summary>
    /// Best survival score kept in the game state (0 when none was played).
    /// </summary>
    public int SurvivalModeScore
    {
        get { return (int)GameStateService.Instance.GetBestScoreValueWhitId(SceneConstants.SPECIAL_SURVIVAL); }
    }

    /// <summary>
    /// Rows of the last download, best first; null until one has arrived.
    /// </summary>
    public IList<GalaxyLeaderboardEntry> LeaderboardDataset => m_leaderboardDataset;
    #endregion

    #region Public
    public void InitializeService(string _leaderboardId, Action _onDone)
    {
        m_leaderboardId = _leaderboardId;
        m_leaderboardDataset = null;
        GalaxyManager.Instance.FindOrCreateLeaderboard(m_leaderboardId, _onDone);
    }

    /// <summary>
    /// Uploads _score; the board keeps the player's best.
    /// </summary>
    public void UpdateScore(int _score, Action _onDone)
    {
        GalaxyManager.Instance.SetLeaderboardScore(m_leaderboardId, _score, _onDone);
    }

    public void GetLeaderBoardData(Action _onLoaded, int _count)
    {
        GalaxyManager.Instance.RequestLeaderboardEntries(m_leaderboardId, _count, (List<GalaxyLeaderboardEntry> _rows) =>
        {
            m_leaderboardDataset = _rows;
            _onLoaded?.Invoke();
        });
    }
    #endregion
}
