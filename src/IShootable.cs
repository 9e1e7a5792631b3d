/// <summary>
/// A projectile prefab the shooters read their launch force from before firing it.
/// </summary>
public interface IShootable
{
    int ShootForce { get; }
}
