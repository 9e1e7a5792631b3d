/// <summary>
/// Bullet of the default gun; the value is its bulletTypesIndex.
/// </summary>
public enum BulletType
{
    normal = 0,
    gigalaser = 1,
    explosive = 2
}
