using UnityEngine;

/// <summary>
/// The disco boss's breakable beak. Hits wear it down; when it breaks the boss becomes vulnerable.
/// Refresh (the boss's RespawnBeak) grows it back and ends the vulnerable window.
/// </summary>
public class BossDiscoBeak : MonoBehaviour
{
    #region Inspector
    [SerializeField] private BossDisco m_boss;
    [SerializeField] private int m_hitsToBreak = 10;
    [SerializeField] private GameObject m_beakVisual;
    [SerializeField] private Collider2D m_collider;
    [SerializeField] private GameObject m_breakEffect;
    #endregion

    #region Private
    private int m_hits;
    private bool m_broken;
    #endregion

    #region Unity
    private void Start()
    {
        if (m_boss == null)
        {
            m_boss = GetComponentInParent<BossDisco>();
        }

        Refresh();
    }

    private void OnCollisionEnter2D(Collision2D _other)
    {
        if (_other.gameObject.CompareTag(TagsConstants.BULLET_TAG))
        {
            BulletScript bullet = _other.gameObject.GetComponent<BulletScript>();
            Destroy(_other.gameObject);
            Hit(bullet != null ? bullet.damage : 1);
        }
    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        // The same sources the boss takes critical hits from break the beak at once.
        if (_other.gameObject.CompareTag(TagsConstants.DISCOBALL_TRIGGER_TAG)
            || _other.gameObject.CompareTag(TagsConstants.EXPLOSION_NO_CHAIN_TAG)
            || _other.gameObject.CompareTag(TagsConstants.RIFT_SLASHER_TAG))
        {
            Hit(m_hitsToBreak);
        }
        else if (_other.gameObject.CompareTag(TagsConstants.BULLET_GIGA_LASER_TAG))
        {
            BulletScript bullet = _other.gameObject.GetComponent<BulletScript>();
            Hit(bullet != null ? bullet.damage : 1);
        }
    }
    #endregion

    #region Public
    /// <summary>
    /// Beak back in place with no wear, and the boss out of its vulnerable window.
    /// </summary>
    public void Refresh()
    {
        m_hits = 0;
        m_broken = false;
        ShowBeak(true);

        if (m_boss != null)
        {
            m_boss.vulnerable = false;
        }
    }
    #endregion

    #region Private
    private void Hit(int _amount)
    {
        if (m_broken || m_boss == null || m_boss.dead)
        {
            return;
        }

        m_hits += Mathf.Max(1, _amount);
        if (m_hits < m_hitsToBreak)
        {
            return;
        }

        // Broken once per refresh, so the boss gets one vulnerable window per beak.
        m_broken = true;
        ShowBeak(false);

        if (m_breakEffect != null)
        {
            Instantiate(m_breakEffect, transform.position, Quaternion.identity);
        }

        m_boss.BecomeVulnerable();
    }

    private void ShowBeak(bool _show)
    {
        if (m_beakVisual != null)
        {
            m_beakVisual.SetActive(_show);
        }

        if (m_collider != null)
        {
            m_collider.enabled = _show;
        }
    }
    #endregion
}
