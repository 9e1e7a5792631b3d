using UnityEngine;

/// <summary>
/// Box behind the lives hearts, with the shield overlay shown while the player has a shield.
/// </summary>
public class HeartContainerView : MonoBehaviour
{
    #region Inspector
    [SerializeField] private GameObject m_box;
    [SerializeField] private GameObject m_shield;
    #endregion

    #region Public
    public void ShowBox()
    {
        if (m_box != null)
        {
            m_box.SetActive(true);
        }
    }

    public void ShowShield(bool _show)
    {
        if (m_shield != null)
        {
            m_shield.SetActive(_show);
        }
    }
    #endregion
}
