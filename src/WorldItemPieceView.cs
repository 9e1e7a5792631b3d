using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One piece of the world item cinematic: spawned at its place, flown to the item, then fused into
/// it. Unscaled time, since the cinematic runs with timeScale 0.
/// </summary>
public class WorldItemPieceView : MonoBehaviour
{
    #region Inspector
    [SerializeField] private Transform m_target;
    [SerializeField] private float m_duration = 0.5f;
    [SerializeField] private AnimationCurve m_curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    // Piece graphic, hidden on fusion (the whole object when empty).
    [SerializeField] private GameObject m_visual;
    [SerializeField] private GameObject m_fusionEffect;
    #endregion

    #region Private
    private bool m_hasSpawnPosition;
    private Vector3 m_spawnPosition;
    private Coroutine m_moving;
    #endregion

    #region Public
    /// <summary>
    /// Back to the spawn place, visible, with any move in progress dropped (its callback never
    /// runs). The spawn place is where the piece first sat.
    /// </summary>
    public void Spawn()
    {
        gameObject.SetActive(true);
        StopMove();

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
        StopMove();
        m_moving = StartCoroutine(DoMove(_onArrived));
    }

    public void Fusion()
    {
        StopMove();
        ShowVisual(false);
        SetEffect(true);
    }
    #endregion

    #region Private
    private IEnumerator DoMove(Action _onArrived)
    {
        Vector3 from = transform.position;
        Vector3 to = m_target != null ? m_target.position : from;
        float time = 0f;

        while (time < m_duration)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            transform.position = Vector3.Lerp(from, to, m_curve.Evaluate(Mathf.Clamp01(time / m_duration)));
        }

        transform.position = to;
        m_moving = null;
        _onArrived?.Invoke();
    }

    private void StopMove()
    {
        if (m_moving != null)
        {
            StopCoroutine(m_moving);
            m_moving = null;
        }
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
