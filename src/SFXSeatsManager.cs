/*
 * Caps how many enemies hold a sound seat at once; enemies ask for a seat and later release it.
 */
using System.Collections.Generic;
using UnityEngine;
public class SFXSeatsManager : SingletonAsComponent<SFXSeatsManager>
{
    #region [SINGLETON VAR]
    public static SFXSeatsManager Instance
    {
        get
        {
            return _Instance;
        }
    }
    #endregion

    [Header("DEFINE MAX VALUES HERE")]
    public int maxEnemySeats = 10;

    [Header("LEAVE THEM EMPTY")]
    [SerializeField] List<Enemy> enemies = new List<Enemy>();


    public bool TryGetSeatForEnemy(Enemy _enemy)
    {
        // Refuses when the list is full or the enemy is already seated, so the count never exceeds
        // maxEnemySeats.
        if (enemies.Count >= maxEnemySeats || enemies.Contains(_enemy))
        {
            return false;
        }

        enemies.Add(_enemy);

        return true;
    }

    public bool TryReleaseSeatForEnemy(Enemy _enemy)
    {
        if (enemies.Contains(_enemy))
        {
            enemies.Remove(_enemy);
        }

        // Returns true whether or not the enemy held a seat.
        return true;

    }
}
