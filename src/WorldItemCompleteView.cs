using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The finished world item of the cinematic: waits at its spawn scale while the pieces fuse, then
/// grows. Unscaled time, since the cinematic runs with timeScale 0.
/// </summary>
public class WorldItemCompleteView : MonoBehaviour
{
    #region Inspector
    [SerializeField] private Vector3 m_spawnScale = Vector3.one;
    [SerializeField] private Vector3 m_grownScale = new Vector3(1.5f, 1.5f, 1f);
    [SerializeField] private float m_duration = 0.75f;
    [SerializeField] private AnimationCurve m_curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    // Shown only once the item has grown from its pieces.
    [SerializeField] private GameObject m_completeVisual;
    #endregion

    #region Private
    private Coroutine m_growing;
    #endregion

    #region Public
    /// <summary>
    /// Back to the spawn scale with the finished look hidden; a grow in progress is dropped.
    /// </summary>
    public void Spawn()
    {
        StopGrow();
        transform.localScale = m_spawnScale;
        SetComplete(false);
    }

    public void Grow(Action _onDone)
    {
        StopGrow();
        SetComplete(true);
        m_growing = StartCoroutine(DoGrow(_onDone));
    }
    #endregion

    #region Private
    private IEnumerator DoGrow(Action _onDone)
    {
        float time = 0f;

        while (time < m_duration)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            transform.localScale = Vector3.Lerp(m_spawnScale, m_grownScale, m_curve.Evaluate(Mathf.Clamp01(time / m_duration)));
        }

        transform.localScale = m_grownScale;
        m_growing = null;
        _onDone?.Invoke();
    }

    private void StopGrow()
    {
        if (m_growing != null)
        {
            StopCoroutine(m_growing);
            m_growing = null;
        }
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
