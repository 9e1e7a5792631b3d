using System;
using UnityEngine;

/// <summary>
/// One look of a progress map rift (locked, repaired, unlocked), applied by GlowingRift. The
/// instant states use a duration of 0.
/// </summary>
[Serializable]
public class GlowingRiftData
{
    /// <summary>
    /// Tint in the regular mode, and in any mode without its own entry in m_ModeColors.
    /// </summary>
    public Color m_Color = Color.white;

    /// <summary>
    /// Tint per world mode, indexed by (int)EMode.
    /// </summary>
    public Color[] m_ModeColors;

    [Range(0f, 1f)]
    public float m_Glow = 1f;

    public float m_Scale = 1f;

    /// <summary>
    /// Seconds to blend from the current look into this one; 0 applies it at once.
    /// </summary>
    public float m_Duration;

    public Color GetColor(EMode _mode)
    {
        int index = (int)_mode;
        if (m_ModeColors != null && index >= 0 && index < m_ModeColors.Length)
        {
            return m_ModeColors[index];
        }
        return m_Color;
    }
}
