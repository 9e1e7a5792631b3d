using System.Collections;
using UnityEngine;

/// <summary>
/// A fired bullet. It damages the enemy it hits and dies on impact; giga lasers (destroyOnImpact
/// off) go through and enemies take their damage themselves. The shooter's instance id is
/// injected so the bullet never hits its own shooter, and hits on the player are left to the
/// player (it kills the bullet through KillBulletCoroutine).
/// </summary>
public class BulletScript : MonoBehaviour, IShootable
{
    #region Variables
    public int damage = 1;
    public bool canKillPlayer;
    public bool canHurtEnemies = true;
    public bool destroyOnImpact = true;
    [SerializeField] private int shootForce = 20;
    public float lifeTime = 3f;
    public float killDelay = 0.05f;

    [Header("VFX")]
    public GameObject impactEffect;
    // Spawned where the bullet dies, e.g. the explosive bullet's blast.
    public GameObject explosionOnImpact;

    private int m_ownerID;
    private bool m_hasOwner;
    private bool m_dying;

    public int ShootForce => shootForce;
    public int OwnerID => m_ownerID;
    #endregion

    #region Unity Messages
    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    private void OnCollisionEnter2D(Collision2D _collision)
    {
        if (m_dying || IsOwner(_collision.transform))
        {
            return;
        }

        // The player and other bullets settle hits on their side.
        if (_collision.gameObject.GetComponentInParent<Player>() != null || _collision.gameObject.GetComponent<BulletScript>() != null)
        {
            return;
        }

        Enemy enemy = _collision.gameObject.GetComponentInParent<Enemy>();
        if (enemy != null)
        {
            if (!canHurtEnemies)
            {
                KillBulletCoroutine();
                return;
            }
            if (destroyOnImpact)
            {
                enemy.TakeDamage(damage, transform.position);
                KillBulletCoroutine();
            }
            else if (enemy.detroyGigaLasersOnImpact)
            {
                KillBulletCoroutine();
            }
            return;
        }

        if (destroyOnImpact)
        {
            KillBulletCoroutine();
        }
    }
    #endregion

    #region Public Methods
    public void InjectOwnerID(int _instanceId)
    {
        m_ownerID = _instanceId;
        m_hasOwner = true;
    }

    /// <summary>
    /// Stops the bullet at once (no collider, no sprite, no motion), spawns its impact effects and
    /// destroys it after killDelay. Repeated calls do nothing.
    /// </summary>
    public void KillBulletCoroutine()
    {
        if (m_dying)
        {
            return;
        }
        m_dying = true;
        StartCoroutine(KillBullet());
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The owner id may belong to the hit object or any of its parents.
    /// </summary>
    private bool IsOwner(Transform _other)
    {
        if (!m_hasOwner)
        {
            return false;
        }
        for (Transform t = _other; t != null; t = t.parent)
        {
            if (t.GetInstanceID() == m_ownerID)
            {
                return true;
            }
        }
        return false;
    }

    private IEnumerator KillBullet()
    {
        if (impactEffect != null)
        {
            Instantiate(impactEffect, transform.position, Quaternion.identity);
        }
        if (explosionOnImpact != null)
        {
            Instantiate(explosionOnImpact, transform.position, Quaternion.identity);
        }

        foreach (var col in GetComponentsInChildren<Collider2D>())
        {
            col.enabled = false;
        }
        foreach (var rend in GetComponentsInChildren<SpriteRenderer>())
        {
            rend.enabled = false;
        }
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.velocity = Vector2.zero;
        }

        yield return new WaitForSeconds(killDelay);
        Destroy(gameObject);
    }
    #endregion
}
