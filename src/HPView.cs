using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boss HP bar. The fill jumps to the new value at once while a trail bar follows it down, so the
/// chunk just lost stays visible for a moment. Its presence in a scene marks a boss level.
/// </summary>
public class HPView : MonoBehaviour
{
    #region Inspector
    [SerializeField] private Image m_fill;
    // Optional bar behind the fill that catches up with it over time.
    [SerializeField] private Image m_trail;
    [SerializeField] private float m_trailSpeed = 0.5f;

    [Header("Vulnerable mode")]
    [SerializeField] private GameObject m_vulnerableIndicator;
    [SerializeField] private Color m_normalColor = Color.white;
    [SerializeField] private Color m_vulnerableColor = new Color(1f, 0.85f, 0.2f);
    #endregion

    #region Private
    private float m_normalizedHP = 1f;
    private bool m_vulnerable;
    #endregion

    #region Unity
    private void Update()
    {
        if (m_trail == null || m_trail.fillAmount <= m_normalizedHP)
        {
            return;
        }

        // Unscaled, so the trail still settles while a boss death freezes the frame.
        m_trail.fillAmount = Mathf.Max(m_normalizedHP, m_trail.fillAmount - m_trailSpeed * Time.unscaledDeltaTime);
    }
    #endregion

    #region Public
    public void RefreshHP(float _normalized)
    {
        m_normalizedHP = Mathf.Clamp01(_normalized);

        if (m_fill != null)
        {
            m_fill.fillAmount = m_normalizedHP;
        }

        // A heal (or a new fight) moves the trail up with the fill; only losses leave a trail.
        if (m_trail != null && m_trail.fillAmount < m_normalizedHP)
        {
            m_trail.fillAmount = m_normalizedHP;
        }
    }

    /// <summary>
    /// Called every frame by the disco boss; the visuals change only when the state does.
    /// </summary>
    public void UpdateVulnerableMode(bool _vulnerable)
    {
        if (m_vulnerable == _vulnerable)
        {
            return;
        }

        m_vulnerable = _vulnerable;

        if (m_vulnerableIndicator != null)
        {
            m_vulnerableIndicator.SetActive(_vulnerable);
        }

        if (m_fill != null)
        {
            m_fill.color = _vulnerable ? m_vulnerableColor : m_normalColor;
        }
    }
    #endregion
}
