/*
 * Holds the objects of one weapon and switches which of its bullet and state objects are visible,
 * choosing each by matching an enum value.
 */
using UnityEngine;

public class WeaponElementView : MonoBehaviour
{
    public WeaponType m_weaponType;
    public GameObject weaponObject ;
    public Worlds weaponId; 
    public BulletView[] bullets;
    public WeaponState[] weaponStates;

    public void ActiveWeapon( bool _active )
    {
        gameObject.SetActive( _active );
    }

    public void ActiveBullet(BulletType _bullet)
    {
        foreach ( var b in bullets )
        {   
            // Every bullet object is set, so only the ones of the matching type stay active and
            // the rest are hidden.
            b.bullet.SetActive( b.bulletType == _bullet );
        }
    }

    public void ActiveWeaponState( EWeaponState eWeaponState ) {
        foreach ( var w in weaponStates ) {
            w.weaponObject.SetActive( w.weaponState == eWeaponState );
        }
    }
}

[System.Serializable]
public class BulletView {
    public GameObject bullet;
    public BulletType bulletType;
}

[System.Serializable]
public class WeaponState {
    public GameObject weaponObject;
    public EWeaponState weaponState;
}
