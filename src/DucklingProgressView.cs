/*
 * On start, walks the upgrade collection in order and hands each tier B, A or S upgrade to the
 * next unused nest of that tier, together with that tier's path container.
 */
using System.Collections.Generic;
using UnityEngine;

public class DucklingProgressView : MonoBehaviour
{
    public List<DucklingNest> ducklingsA;
    public List<DucklingNest> ducklingsB;
    public List<DucklingNest> ducklingsS;
    public DucklingsPathContainer pathContainerB;
    public DucklingsPathContainer pathContainerA;
    public DucklingsPathContainer pathContainerS;

    private void Start()
    {
        List<Upgrade> upgradesList = UpgradeCollection.Instance.upgrades;
        int countIndexA = 0;
        int countIndexB = 0;
        int countIndexS = 0;
        // The nth upgrade of a tier goes to the nth nest in that tier's list, so each list needs
        // at least as many nests as the tier has upgrades; upgrades of any other tier are skipped.
        for (int i = 0; i < upgradesList.Count; i++)
        {
            switch (upgradesList[i].tier)
            {
                case UpgradeTier.B:
                    ducklingsB[countIndexB++].Initialize(upgradesList[i], pathContainerB);
                    break;
                case UpgradeTier.A:
                    ducklingsA[countIndexA++].Initialize(upgradesList[i], pathContainerA);
                    break;
                case UpgradeTier.S:
                    ducklingsS[countIndexS++].Initialize(upgradesList[i], pathContainerS);
                    break;
                default:
                    break;
            }
        }
    }
}
