/// <summary>
/// Tag names; each must match a tag of the project's Tag Manager.
/// </summary>
public static class TagsConstants
{
    /// <summary>
    /// Tag strings are matched exactly and case-sensitively, so each value here has to be spelled
    /// as in the Tag Manager, including capitals such as the M of MainCamera.
    /// </summary>
    public const string PLAYER_TAG = "Player";
    public const string MAIN_CAMERA_TAG = "MainCamera";
    public const string TIME_MACHINE_TAG = "TimeMachine";
    public const string ENEMY_TAG = "Enemy";
    public const string BOSS_TAG = "Boss";
    public const string PLATFORM_TAG = "Platform";
    public const string EGG_TAG = "Egg";
    public const string LAVA_TAG = "Lava";

    // Bullets and weapons
    public const string BULLET_TAG = "Bullet";
    /// <summary>
    /// BulletGigaLaser is a separate tag from Bullet, so a check for one does not match objects
    /// carrying the other.
    /// </summary>
    public const string BULLET_GIGA_LASER_TAG = "BulletGigaLaser";
    /// <summary>
    /// A GameObject carries only one tag, so no single object can match both DiscoBall and
    /// DiscoBallTrigger.
    /// </summary>
    public const string DISCOBALL_TAG = "DiscoBall";
    public const string DISCOBALL_TRIGGER_TAG = "DiscoBallTrigger";
    public const string LIGHT_SABER_TAG = "LightSaber";
    public const string RIFT_SLASHER_TAG = "RiftSlasher";
    public const string DUCKINATOR_TAG = "Duckinator";
    public const string BLACK_HOLE_TAG = "BlackHole";
    public const string MEGA_EXPLOSION_TAG = "MegaExplosion";
    public const string EXPLOSION_NO_CHAIN_TAG = "ExplosionNoChain";
    public const string SOUL_RANGE_TAG = "SoulRange";

    // Pickups
    public const string SHIELD_PICKUP_TAG = "ShieldPickup";
    public const string WEAPON_PICKUP_TAG = "WeaponPickup";
}
