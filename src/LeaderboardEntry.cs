using TMPro;
using UnityEngine;

/// <summary>
/// One row of the leaderboard view: rank, player name and score.
/// </summary>
public class LeaderboardEntry : MonoBehaviour
{
    #region Inspector
    public TMP_Text m_Rank;
    public TMP_Text m_Username;
    public TMP_Text m_Score;
    #endregion

    #region Public
    public void SetEntryValue(GalaxyLeaderboardEntry _row)
    {
        m_Rank.text = _row.Rank.ToString();
        m_Username.text = _row.UserName;
        m_Score.text = _row.Score.ToString();
    }

    public void Clear()
    {
        m_Rank.text = string.Empty;
        m_Username.text = string.Empty;
        m_Score.text = string.Empty;
    }
    #endregion
}
