using System;
using UnityEngine;

/// <summary>
/// Upgrade lists applied when initializing a fresh or migrated state.
/// </summary>
[Serializable]
public class InitializationConfig
{
    public Upgrade[] initUpgrades;
    public Upgrade[] tutoUpgrades;
}
