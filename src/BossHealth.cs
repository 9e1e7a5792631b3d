using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Boss hit points. The base HP is scaled once per fight by Initialize; every hit that changes the
/// HP raises OnHPChanged, and the killing blow raises OnKilled instead, exactly once.
/// </summary>
public class BossHealth : MonoBehaviour
{
    #region Inspector
    [SerializeField] private int m_baseHP = 100;

    public UnityEvent OnHPChanged = new UnityEvent();
    public UnityEvent OnKilled = new UnityEvent();
    #endregion

    #region Private
    private int m_maxHP;
    private int m_currentHP;
    private bool m_killed;
    #endregion

    #region Properties
    public bool IsDead
    {
        get { return m_killed; }
    }

    /// <summary>
    /// 1 at full health, 0 once dead.
    /// </summary>
    public float NormalizedHP
    {
        get { return m_maxHP > 0 ? (float)m_currentHP / m_maxHP : 0f; }
    }
    #endregion

    #region Unity
    private void Awake()
    {
        // A boss that is never initialized fights with the unscaled base HP.
        Initialize(1f);
    }
    #endregion

    #region Public
    /// <summary>
    /// Sets full health to the base HP times _hpMultiplier, rounded, at least 1 (e.g. base 100 on
    /// loop 2 of the disco boss: 100 * 1.6 = 160).
    /// </summary>
    public void Initialize(float _hpMultiplier)
    {
        m_maxHP = Mathf.Max(1, Mathf.RoundToInt(m_baseHP * _hpMultiplier));
        m_currentHP = m_maxHP;
        m_killed = false;
        OnHPChanged.Invoke();
    }

    /// <summary>
    /// Non-positive damage and hits after death are ignored; HP never drops below 0.
    /// </summary>
    public void ApplyDamage(int _damage)
    {
        if (m_killed || _damage <= 0)
        {
            return;
        }

        m_currentHP = Mathf.Max(0, m_currentHP - _damage);

        if (m_currentHP == 0)
        {
            m_killed = true;
            OnKilled.Invoke();
        }
        else
        {
            OnHPChanged.Invoke();
        }
    }
    #endregion
}
