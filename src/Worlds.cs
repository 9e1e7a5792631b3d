/// <summary>
/// World identifiers (1..3). The names are also the world item ids, so ToString and TryParse
/// convert between them.
/// </summary>
public enum Worlds
{
    none = 0,
    world1 = 1,
    world2 = 2,
    world3 = 3
}
