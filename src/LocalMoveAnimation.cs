using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves this transform between two local positions along a curve, then calls back. Runs on
/// unscaled time by default, since it plays in cinematics that freeze the game.
/// </summary>
public class LocalMoveAnimation : MonoBehaviour
{
    #region Inspector
    [SerializeField] private Vector3 m_startPosition;
    [SerializeField] private Vector3 m_endPosition;
    [SerializeField] private float m_duration = 1f;
    [SerializeField] private AnimationCurve m_curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField] private bool m_ignoreTimeScale = true;
    #endregion

    #region Private
    private Coroutine m_playing;
    #endregion

    #region Public
    /// <summary>
    /// A new play restarts from the start position; the interrupted play never calls back.
    /// </summary>
    public void PlayAnimation(Action _onComplete)
    {
        if (m_playing != null)
        {
            StopCoroutine(m_playing);
        }

        m_playing = StartCoroutine(DoPlay(_onComplete));
    }
    #endregion

    #region Private
    private IEnumerator DoPlay(Action _onComplete)
    {
        float time = 0f;
        transform.localPosition = m_startPosition;

        // A zero duration snaps straight to the end.
        while (time < m_duration)
        {
            yield return null;
            time += m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            transform.localPosition = Vector3.Lerp(m_startPosition, m_endPosition, m_curve.Evaluate(Mathf.Clamp01(time / m_duration)));
        }

        transform.localPosition = m_endPosition;
        m_playing = null;
        _onComplete?.Invoke();
    }
    #endregion
}
