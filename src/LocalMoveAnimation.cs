using UnityEngine;

/// <summary>
/// Moves this transform between two local positions.
/// </summary>
public class LocalMoveAnimation : CurveAnimation
{
    #region Inspector
    [SerializeField] private Vector3 m_startPosition;
    [SerializeField] private Vector3 m_endPosition;
    #endregion

    #region Private
    protected override void Apply(float _progress)
    {
        transform.localPosition = Vector3.Lerp(m_startPosition, m_endPosition, _progress);
    }
    #endregion
}
