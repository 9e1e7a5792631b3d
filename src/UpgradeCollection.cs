/*
 * Persistent singleton that lists every upgrade. Its count sets the size of the saved upgrade
 * state when a new or outdated save is initialized. Start counts how many upgrades fall in each of
 * tiers S, A and B.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UpgradeCollection : SingletonAsComponent<UpgradeCollection>
{
    public static UpgradeCollection Instance
    {
        get
        {
            return _Instance;
        }
    }

    public List<Upgrade> upgrades;
    public int UpgradeCount
    {
        get
        {
            // A null list gives 0, so saved upgrades can still be sized before any list is
            // assigned.
            if (upgrades == null)
            {
                return 0;
            }

            return upgrades.Count;
        }
    }

    public CardWorldItem[] worldCards;
    public int totalUpgradesS;
    public int totalUpgradesA;
    public int totalUpgradesB;

    private void Start()
    {
        totalUpgradesS = upgrades.Where(u => u.tier == UpgradeTier.S).Count();
        totalUpgradesA = upgrades.Where(u => u.tier == UpgradeTier.A).Count();
        totalUpgradesB = upgrades.Where(u => u.tier == UpgradeTier.B).Count();

        DontDestroyOnLoad(gameObject);
    }
}
