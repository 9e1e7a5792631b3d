/// <summary>
/// Which tracked pickup an item is: the reward of each world's boss. None is never tracked.
/// </summary>
public enum PickupTier
{
    None,
    upgradeB1,
    upgradeB2,
    upgradeB3
}
