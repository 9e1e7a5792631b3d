using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays from a start to an end along a curve, then calls back; each subclass applies the progress
/// to what it animates. Unscaled time by default: popups open while paused and cinematics freeze
/// the game.
/// </summary>
public abstract class CurveAnimation : MonoBehaviour
{
    #region Inspector
    [SerializeField] private float m_duration = 0.5f;
    [SerializeField] private AnimationCurve m_curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField] private bool m_ignoreTimeScale = true;
    #endregion

    #region Private
    private Coroutine m_playing;
    #endregion

    #region Public
    /// <summary>
    /// A new play restarts from the start; the interrupted play never calls back.
    /// </summary>
    public void PlayAnimation(Action _onComplete)
    {
        StopAnimation();
        m_playing = StartCoroutine(DoPlay(_onComplete));
    }
    #endregion

    #region Private
    /// <summary>
    /// Drops a play in progress; its callback never runs.
    /// </summary>
    protected void StopAnimation()
    {
        if (m_playing != null)
        {
            StopCoroutine(m_playing);
            m_playing = null;
        }
    }

    /// <summary>
    /// _progress is 0 at the start and 1 at the end.
    /// </summary>
    protected abstract void Apply(float _progress);

    private IEnumerator DoPlay(Action _onComplete)
    {
        float time = 0f;
        Apply(0f);

        // A zero duration snaps straight to the end.
        while (time < m_duration)
        {
            yield return null;
            time += m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            Apply(m_curve.Evaluate(Mathf.Clamp01(time / m_duration)));
        }

        Apply(1f);
        m_playing = null;
        _onComplete?.Invoke();
    }
    #endregion
}
