using UnityEngine;
using UnityEngine.UI;
using Localization;

/// <summary>
/// Upgrade tooltip: icon, localised name and long description. One tooltip serves the picker, the
/// HUD and the after-pick reminder; myUpgrade is the upgrade the parameterless SetUI shows.
/// </summary>
public class Tooltip : MonoBehaviour
{
    #region Static
    public static Upgrade myUpgrade;
    #endregion

    #region Inspector
    [SerializeField] private LocalizationComponent m_nameComp;
    [SerializeField] private LocalizationComponent m_descriptionComp;
    [SerializeField] private Image m_icon;
    [SerializeField] private Image m_background;
    [SerializeField] private Color m_normalColor = Color.white;
    [SerializeField] private Color m_highlightColor = Color.white;
    #endregion

    #region Public
    public void SetUI()
    {
        SetUI(myUpgrade);
    }

    /// <summary>
    /// Nothing to show for a null upgrade (e.g. a world item card), so the last content stays.
    /// </summary>
    public void SetUI(Upgrade _upgrade)
    {
        if (_upgrade == null)
        {
            return;
        }

        if (m_nameComp != null)
        {
            m_nameComp.SetKey(_upgrade.NameKey);
        }

        if (m_descriptionComp != null)
        {
            m_descriptionComp.SetKey(_upgrade.LongDescKey);
        }

        if (m_icon != null)
        {
            m_icon.sprite = _upgrade.upgradeIcon;
        }
    }

    /// <summary>
    /// The pause menu highlights the tooltip while the game is paused.
    /// </summary>
    public void ChangeBackgroundColor(bool _highlight)
    {
        if (m_background != null)
        {
            m_background.color = _highlight ? m_highlightColor : m_normalColor;
        }
    }
    #endregion
}
