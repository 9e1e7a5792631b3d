// Stand-in for the GOG Galaxy wrapper GalaxyManager (in memory: signed out unless a host/test call signs in;
// achievements and leaderboards are kept in memory and answer at once).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GalaxyLeaderboardEntry
{
    public int Rank;
    public string UserName;
    public int Score;
}

public class GalaxyManager : MonoBehaviour
{
    private static GalaxyManager s_Instance;

    /// <summary>The registered manager, or a new one on its own object when none is alive.</summary>
    public static GalaxyManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject holder = new GameObject("GalaxyManager");
                DontDestroyOnLoad(holder);
                s_Instance = holder.AddComponent<GalaxyManager>();
            }
            return s_Instance;
        }
    }

    private bool m_SignedIn;
    private string m_UserName;
    private readonly HashSet<string> m_Achievements = new HashSet<string>();
    private readonly Dictionary<string, Dictionary<ulong, GalaxyLeaderboardEntry>> m_Leaderboards =
        new Dictionary<string, Dictionary<ulong, GalaxyLeaderboardEntry>>();

    /// <summary>The signed-in user's id (0 while signed out); ToString() gives the number.</summary>
    public ulong MyGalaxyID { get; private set; }

    public IReadOnlyCollection<string> UnlockedAchievements => m_Achievements;

    private void Awake()
    {
        s_Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Host/test extra: signs the user in.</summary>
    public void SignIn(ulong _id, string _userName)
    {
        MyGalaxyID = _id;
        m_UserName = _userName;
        m_SignedIn = true;
    }

    public bool IsSignedIn(bool _silent = false)
    {
        return m_SignedIn;
    }

    public void SetAchievement(string _id)
    {
        m_Achievements.Add(_id);
    }

    public bool IsAchievementUnlocked(string _id)
    {
        return m_Achievements.Contains(_id);
    }

    public void FindOrCreateLeaderboard(string _name, Action _onDone)
    {
        GetLeaderboard(_name);
        _onDone?.Invoke();
    }

    /// <summary>Keeps the signed-in user's best score; nothing is kept while signed out.</summary>
    public void SetLeaderboardScore(string _name, int _score, Action _onDone)
    {
        Dictionary<ulong, GalaxyLeaderboardEntry> board = GetLeaderboard(_name);
        if (m_SignedIn && (!board.TryGetValue(MyGalaxyID, out GalaxyLeaderboardEntry entry) || _score > entry.Score))
        {
            board[MyGalaxyID] = new GalaxyLeaderboardEntry { UserName = m_UserName, Score = _score };
        }
        _onDone?.Invoke();
    }

    /// <summary>The best _count entries, highest score first, ranked from 1.</summary>
    public void RequestLeaderboardEntries(string _name, int _count, Action<List<GalaxyLeaderboardEntry>> _onLoaded)
    {
        List<GalaxyLeaderboardEntry> rows = GetLeaderboard(_name).Values
            .OrderByDescending(x => x.Score)
            .Take(Math.Max(0, _count))
            .Select((x, i) => new GalaxyLeaderboardEntry { Rank = i + 1, UserName = x.UserName, Score = x.Score })
            .ToList();
        _onLoaded?.Invoke(rows);
    }

    private Dictionary<ulong, GalaxyLeaderboardEntry> GetLeaderboard(string _name)
    {
        if (!m_Leaderboards.TryGetValue(_name, out Dictionary<ulong, GalaxyLeaderboardEntry> board))
        {
            board = new Dictionary<ulong, GalaxyLeaderboardEntry>();
            m_Leaderboards[_name] = board;
        }
        return board;
    }
}
