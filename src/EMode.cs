/// <summary>
/// Look of a progress map rift per world: (EMode)(worldIdentifier - 1). Regular is also the
/// neutral look of the instant lock and repair states.
/// </summary>
public enum EMode
{
    regular = 0,
    disco = 1,
    duckwash = 2
}
