using System;
using UnityEngine;

/// <summary>
/// Serializable so each world's time machine drops can be listed in the inspector.
/// </summary>
[Serializable]
public class WorldUpgradeDrop
{
    /// <summary>
    /// World these drops belong to (1..3).
    /// </summary>
    public int worldIdentifier;

    /// <summary>
    /// Pickup prefabs spawned when the time machine is charged; each carries a WeaponPickUp.
    /// </summary>
    public GameObject[] upgradeDrops;
}
