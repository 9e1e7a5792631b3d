using UnityEngine;

/// <summary>
/// One heart of the lives HUD. A heart of the row is full while the lives reach its number; the
/// single numbered heart (four lives or more) stays full and only plays its animations.
/// </summary>
public class HeartView : MonoBehaviour
{
    #region Inspector
    // 1-based life this heart stands for in the row.
    [SerializeField] private int m_lifeNumber = 1;
    [SerializeField] private GameObject m_fullHeart;
    [SerializeField] private GameObject m_emptyHeart;
    [SerializeField] private Animator m_animator;
    [SerializeField] private string m_loseTrigger = "Lose";
    [SerializeField] private string m_fillTrigger = "Fill";
    #endregion

    #region Private
    private bool m_shown;
    private bool m_isFull;
    #endregion

    #region Public
    /// <summary>
    /// Shows the heart full or empty for the current lives. Without _simpleAnim a heart that
    /// changes state animates (lose or fill); the first show never animates.
    /// </summary>
    public void ShowHeart(bool _simpleAnim)
    {
        bool full = GameStateService.Instance.Lives >= m_lifeNumber;

        if (m_shown && !_simpleAnim && full != m_isFull)
        {
            if (full)
            {
                FillAnim();
            }
            else
            {
                LoseHealth();
            }
        }

        SetFull(full);
        m_shown = true;
    }

    public void LoseHealth()
    {
        Trigger(m_loseTrigger);
    }

    public void FillAnim()
    {
        Trigger(m_fillTrigger);
    }
    #endregion

    #region Private
    private void SetFull(bool _full)
    {
        m_isFull = _full;

        if (m_fullHeart != null)
        {
            m_fullHeart.SetActive(_full);
        }

        if (m_emptyHeart != null)
        {
            m_emptyHeart.SetActive(!_full);
        }
    }

    private void Trigger(string _trigger)
    {
        if (m_animator != null && !string.IsNullOrEmpty(_trigger))
        {
            m_animator.SetTrigger(_trigger);
        }
    }
    #endregion
}
