/*
 * Describes one upgrade as an asset. Its three text keys are built from uniqueID: uniqueID "A"
 * gives "UPG_A_Name", "UPG_A_CDesc" and "UPG_A_TDesc".
 */
using UnityEngine;

[CreateAssetMenu(fileName = "upgradeXX", menuName = "Upgrade")]
public class Upgrade : ScriptableObject
{
    public int upgradeIndex;
    public string uniqueID;
    public UpgradeTier tier;
    public int probabilityPoints;

    public string NameKey
    {
        get { return "UPG_" + uniqueID + "_Name"; }
    }
    
    public string ShorDescKey
    {
        get { return "UPG_" + uniqueID + "_CDesc"; }
    }

    public string LongDescKey
    {
        get { return "UPG_" + uniqueID + "_TDesc"; }
    }

    public Sprite upgradeIcon;

    public Sprite lockedUpgradeIcon;

    public Sprite[] ducklingSprites;
}
