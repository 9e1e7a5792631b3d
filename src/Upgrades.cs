/// <summary>
/// Upgrades looked up by name; each value is the asset's Upgrade.upgradeIndex, the index of its
/// stack in the game state.
/// </summary>
public enum Upgrades
{
    BlackHole = 13,
    PocketDucky = 28
}
