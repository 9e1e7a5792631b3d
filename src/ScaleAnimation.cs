using UnityEngine;

/// <summary>
/// Scales this transform from one scale to another (a popup's intro grows it, its outro shrinks
/// it).
/// </summary>
public class ScaleAnimation : CurveAnimation
{
    #region Inspector
    [SerializeField] private Vector3 m_startScale = Vector3.zero;
    [SerializeField] private Vector3 m_endScale = Vector3.one;
    #endregion

    #region Private
    protected override void Apply(float _progress)
    {
        transform.localScale = Vector3.Lerp(m_startScale, m_endScale, _progress);
    }
    #endregion
}
