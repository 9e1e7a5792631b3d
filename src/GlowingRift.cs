using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The glowing tear of a progress map node. ApplyData blends tint, glow and size into a
/// GlowingRiftData look (tinted per world mode) over the data's duration; InitExplosion shows or
/// hides the burst played before an unlock.
/// </summary>
public class GlowingRift : MonoBehaviour
{
    #region Inspector
    [SerializeField] private Image m_rift;
    // Glow layer over the rift; its alpha is the look's glow.
    [SerializeField] private Image m_glow;
    [SerializeField] private GameObject m_explosion;
    #endregion

    #region Private
    private Coroutine m_blending;
    #endregion

    #region Public
    public void ApplyData(GlowingRiftData _data, EMode _mode)
    {
        if (_data == null)
        {
            return;
        }

        if (m_blending != null)
        {
            StopCoroutine(m_blending);
            m_blending = null;
        }

        Color color = _data.GetColor(_mode);
        Vector3 scale = Vector3.one * _data.m_Scale;

        // Instant looks (and an inactive rift, which can run no coroutine) apply at once.
        if (_data.m_Duration <= 0f || !gameObject.activeInHierarchy)
        {
            SetLook(color, _data.m_Glow, scale);
            return;
        }

        m_blending = StartCoroutine(Blend(color, _data.m_Glow, scale, _data.m_Duration));
    }

    public void InitExplosion(bool _active)
    {
        if (m_explosion != null)
        {
            m_explosion.SetActive(_active);
        }
    }
    #endregion

    #region Private
    private IEnumerator Blend(Color _color, float _glow, Vector3 _scale, float _duration)
    {
        Color fromColor = m_rift != null ? m_rift.color : _color;
        float fromGlow = m_glow != null ? m_glow.color.a : _glow;
        Vector3 fromScale = transform.localScale;
        float time = 0f;

        while (time < _duration)
        {
            yield return null;
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / _duration);
            SetLook(Color.Lerp(fromColor, _color, t), Mathf.Lerp(fromGlow, _glow, t), Vector3.Lerp(fromScale, _scale, t));
        }

        SetLook(_color, _glow, _scale);
        m_blending = null;
    }

    private void SetLook(Color _color, float _glow, Vector3 _scale)
    {
        if (m_rift != null)
        {
            m_rift.color = _color;
        }

        if (m_glow != null)
        {
            Color glow = m_glow.color;
            glow.a = _glow;
            m_glow.color = glow;
        }

        transform.localScale = _scale;
    }
    #endregion
}
