using System;
using UnityEngine;

/// <summary>
/// One piece of the world item cinematic: spawned at its place, flown to the item, then fused into
/// it. Unscaled time, since the cinematic runs with timeScale 0.
/// </summary>
public class WorldItemPieceView : CurveAnimation
{
    #region Inspector
    [SerializeField] private Transform m_target;
    // Piece graphic, hidden on fusion (the whole object when empty).
    [SerializeField] private GameObject m_visual;
    [SerializeField] private GameObject m_fusionEffect;
    #endregion

    #region Private
    private bool m_hasSpawnPosition;
    private Vector3 m_spawnPosition;
    private Vector3 m_from;
    private Vector3 m_to;
    #endregion

    #region Public
    /// <summary>
    /// Back to the spawn place, visible, with any move in progress dropped (its callback never
    /// runs). The spawn place is where the piece first sat.
    /// </summary>
    public void Spawn()
    {
        gameObject.SetActive(true);
        StopAnimation();

        if (!m_hasSpawnPosition)
        {
            m_spawnPosition = transform.localPosition;
            m_hasSpawnPosition = true;
        }

        transform.localPosition = m_spawnPosition;
        ShowVisual(true);
        SetEffect(false);
    }

    /// <summary>
    /// Flies from where it is to the target; _onArrived runs on arrival.
    /// </summary>
    public void MoveToTarget(Action _onArrived)
    {
        m_from = transform.position;
        m_to = m_target != null ? m_target.position : m_from;
        PlayAnimation(_onArrived);
    }

    public void Fusion()
    {
        StopAnimation();
        ShowVisual(false);
        SetEffect(true);
    }
    #endregion

    #region Private
    protected override void Apply(float _progress)
    {
        transform.position = Vector3.Lerp(m_from, m_to, _progress);
    }

    private void ShowVisual(bool _show)
    {
        if (m_visual != null)
        {
            m_visual.SetActive(_show);
        }
        else if (!_show)
        {
            gameObject.SetActive(false);
        }
    }

    private void SetEffect(bool _active)
    {
        if (m_fusionEffect != null)
        {
            m_fusionEffect.SetActive(_active);
        }
    }
    #endregion
}
