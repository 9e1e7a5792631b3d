/// <summary>
/// The player's weapons: the default gun and the three world item weapons.
/// </summary>
public enum WeaponType
{
    Normal,
    Disco,
    Duckinator,
    Rift
}
