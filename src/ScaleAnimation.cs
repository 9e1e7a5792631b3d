using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Scales this transform from one scale to another along a curve, then calls back (a popup's
/// intro grows it, its outro shrinks it). Unscaled time by default: popups open while paused.
/// </summary>
public class ScaleAnimation : MonoBehaviour
{
    #region Inspector
    [SerializeField] private Vector3 m_startScale = Vector3.zero;
    [SerializeField] private Vector3 m_endScale = Vector3.one;
    [SerializeField] private float m_duration = 0.3f;
    [SerializeField] private AnimationCurve m_curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField] private bool m_ignoreTimeScale = true;
    #endregion

    #region Private
    private Coroutine m_playing;
    #endregion

    #region Public
    /// <summary>
    /// A new play restarts from the start scale; the interrupted play never calls back.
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
        transform.localScale = m_startScale;

        while (time < m_duration)
        {
            yield return null;
            time += m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            transform.localScale = Vector3.Lerp(m_startScale, m_endScale, m_curve.Evaluate(Mathf.Clamp01(time / m_duration)));
        }

        transform.localScale = m_endScale;
        m_playing = null;
        _onComplete?.Invoke();
    }
    #endregion
}
