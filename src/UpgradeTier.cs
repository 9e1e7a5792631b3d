/// <summary>
/// Rarity of an upgrade, rarest first. Serialized on the upgrade assets, so keep the order; each
/// name is also a bool parameter of the card border animator.
/// </summary>
public enum UpgradeTier
{
    S,
    A,
    B
}
