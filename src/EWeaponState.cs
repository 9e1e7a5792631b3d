/// <summary>
/// Visual state of a weapon element; stateOne is its alternate look (e.g. the pocket duckinator
/// while its bullet is out).
/// </summary>
public enum EWeaponState
{
    normal,
    stateOne
}
