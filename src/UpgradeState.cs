/*
 * Serializable saved stack count and unlock flag for one upgrade.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeState
{
    public string uID;
    public int stack;
    public bool unlocked;
}
