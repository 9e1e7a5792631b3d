using UnityEngine;

/// <summary>
/// The demon duck's bullet: always hostile to the player and harmless to other enemies, so a
/// demon firing through a crowd only hurts its target. Owner id, impact and lifetime come from
/// BulletScript.
/// </summary>
public class BulletDemon : BulletScript
{
    private void Awake()
    {
        canKillPlayer = true;
        canHurtEnemies = false;
    }
}
