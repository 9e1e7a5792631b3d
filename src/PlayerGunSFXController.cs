using FMODUnity;
using UnityEngine;

/// <summary>
/// Plays the cue of the bullet type the gun has just switched to. The index is the gun's
/// bulletTypesIndex: 0 normal, 1 giga laser, 2 explosive.
/// </summary>
public class PlayerGunSFXController : MonoBehaviour
{
    #region Variables
    [Header("SFX")]
    [SerializeField] private EventReference normalBulletSound;
    [SerializeField] private EventReference gigaLaserSound;
    [SerializeField] private EventReference explosiveBulletSound;
    #endregion

    #region Public Methods
    public void BulletCheck(int _bulletTypesIndex)
    {
        switch ((BulletType)_bulletTypesIndex)
        {
            case BulletType.normal:
                RuntimeManager.PlayOneShot(normalBulletSound);
                break;
            case BulletType.gigalaser:
                RuntimeManager.PlayOneShot(gigaLaserSound);
                break;
            case BulletType.explosive:
                RuntimeManager.PlayOneShot(explosiveBulletSound);
                break;
        }
    }
    #endregion
}
