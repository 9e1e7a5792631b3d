/*
 * Serializable save data covering the current run and lasting progress: lives, mode and tutorial
 * flags, outfit and cinematic flags, upgrade states, world items, stats and scores. The lookup
 * methods create a missing list or entry on demand and return it, so callers can edit the result
 * in place and it persists. ClearRunTelemetry wipes per-run values but keeps stats that
 * ConfigService marks as global. Reset returns the data to a fresh run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class GameState
{
    public static string CUR_VERSION = "1.0.0.2";

    public string version;
    public int lives;
    public int level;

    public bool newRun;
    public bool impossibleMode;
    public bool shield;

    public bool tutoTurnIntoDuck;
    public bool tutoDeliverDuck;
    public bool altHair;   //Cedric's alternative look: new hair
    public bool altGlasses; //new glasses
    public bool altCoat; //new coat

    public bool seenCinematicOpening;
    public bool seenCinematicEnding;
    public bool seenCinematicEndingSecret;

    public UpgradeState[] upgrades;

    public List<WorldItemState> worldItems;
    public List<StatState> stats;

    public List<ScoreState> scoreStates;

    /// <summary>
    /// upgrades and worldItems start null. InitUpgrades must run before Reset or
    /// ConfigService.ApplyConfigInitialization, since both loop over upgrades.
    /// </summary>
    public GameState()
    {
        version = CUR_VERSION;
        newRun = true;
        stats = new List<StatState>();
        scoreStates = new List<ScoreState>();
    }

    public void InitUpgrades(int _size)
    {
        upgrades = new UpgradeState[_size];
        for (int i = 0; i < _size; i++)
        {
            upgrades[i] = new UpgradeState();
        }
    }

    /// <summary>
    /// The default applies only when the entry is created; for example, the first
    /// GetStatWithID("x", 5) stores 5, and later calls return the stored value whatever default
    /// they pass.
    /// </summary>
    public StatState GetStatWithID(string _id, int _defaultValue = 0)
    {
        if(stats == null)
        {
            stats = new List<StatState>();
        }
        StatState s = stats.Where(x => string.Equals(_id, x.id)).FirstOrDefault();
        if (s == null)
        {
            s = new StatState()
            {
                id = _id,
                value = _defaultValue
            };
            stats.Add(s);
        }
        return s;
    }

    public WorldItemState GetWorldItemWithID(string _id)
    {
        if (worldItems == null)
        {
            worldItems = new List<WorldItemState>();
        }
        WorldItemState s = worldItems.Where(x => string.Equals(_id, x.identifier)).FirstOrDefault();
        if (s == null)
        {
            s = new WorldItemState()
            {
                identifier = _id,
                shards = 0,
                bossToken = 0
            };
            worldItems.Add(s);
        }
        return s;
    }

    public ScoreState GetScoreWithID(string _id, bool _impossibleMode = false)
    {
        if (scoreStates == null)
        {
            scoreStates = new List<ScoreState>();
        }
        // Scores are keyed by id and mode together, so one id can have separate normal and
        // impossible-mode entries.
        ScoreState s = scoreStates.Where(x => string.Equals(_id, x.id) && x.impossibleMode == _impossibleMode).FirstOrDefault();
        if (s == null)
        {
            s = new ScoreState()
            {
                id = _id,
                score = 0,
                impossibleMode = _impossibleMode
            };
            scoreStates.Add(s);
        }
        return s;
    }

    public void DeleteStatWithID(string _id)
    {
        stats.RemoveAll(x => string.Equals(x.id, _id));
    }

    public void ClearRunTelemetry(bool _ignoreBossTokens = false)
    {
        foreach (StatState s in stats)
        {
            // Stats with no config, and global ones, keep their values.
            StatConfig config = ConfigService.Instance.GetStatConfigWithID(s.id);
            if (config != null && !config.isGlobal)
            {
                s.value = 0;
            }
        }
        if (worldItems == null)
        {
            worldItems = new List<WorldItemState>();
        }

        // With the flag set, world entries survive with shards zeroed and bossToken kept.
        // Otherwise all entries go, so a later GetWorldItemWithID recreates them with bossToken 0.
        if (_ignoreBossTokens)
        {
            foreach (WorldItemState w in worldItems)
            {
                w.shards = 0;
            }
        }
        else
        {
            worldItems.Clear();
        }
    }

    /// <summary>
    /// Level, version and the seen-cinematic flags are left as they are; upgrade entries stay but
    /// are locked with stack 0.
    /// </summary>
    public void Reset()
    {
        lives = 3;
        newRun = true;
        impossibleMode = false;
        shield = false;
        altHair = false;
        altGlasses = false;
        altCoat = false;
        tutoTurnIntoDuck = false;
        tutoDeliverDuck = false;

        stats.Clear();
        scoreStates.Clear();
        foreach (UpgradeState u in upgrades)
        {
            u.stack = 0;
            u.unlocked = false;
        }
        worldItems = new List<WorldItemState>();
    }
}
