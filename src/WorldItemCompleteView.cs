using System;
using UnityEngine;

/// <summary>
/// The finished world item of the cinematic: waits at its spawn scale while the pieces fuse, then
/// grows. Unscaled time, since the cinematic runs with timeScale 0.
/// </summary>
public class WorldItemCompleteView : CurveAnimation
{
    #region Inspector
    [SerializeField] private Vector3 m_spawnScale = Vector3.one;
    [SerializeField] private Vector3 m_grownScale = new Vector3(1.5f, 1.5f, 1f);
    // Shown only once the item has grown from its pieces.
    [SerializeField] private GameObject m_completeVisual;
    #endregion

    #region Public
    /// <summary>
    /// Back to the spawn scale with the finished look hidden; a grow in progress is dropped.
    /// </summary>
    public void Spawn()
    {
        StopAnimation();
        transform.localScale = m_spawnScale;
        SetComplete(false);
    }

    public void Grow(Action _onDone)
    {
        SetComplete(true);
        PlayAnimation(_onDone);
    }
    #endregion

    #region Private
    protected override void Apply(float _progress)
    {
        transform.localScale = Vector3.Lerp(m_spawnScale, m_grownScale, _progress);
    }

    private void SetComplete(bool _complete)
    {
        if (m_completeVisual != null)
        {
            m_completeVisual.SetActive(_complete);
        }
    }
    #endregion
}
