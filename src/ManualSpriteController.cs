using UnityEngine;

/// <summary>
/// Sprite animation of a background layer, stepped by its WorldBackgroundController instead of by
/// an Animator: every tile shows the same frame, and frames advance on the owner's scaled time.
/// </summary>
[System.Serializable]
public class ManualSpriteController
{
    #region Inspector
    [SerializeField] private SpriteRenderer[] m_tiles;
    [SerializeField] private Sprite[] m_frames;
    [SerializeField] private float m_frameDuration = 0.1f;
    #endregion

    #region Private
    private float m_elapsed;
    private int m_frame;
    #endregion

    #region Public
    /// <summary>
    /// Shows the first frame. Only the owner's first visibleTiles tiles are shown (all of them
    /// when it is 0 or less).
    /// </summary>
    public void Initialize(WorldBackgroundController _owner)
    {
        m_elapsed = 0f;
        m_frame = 0;

        if (m_tiles == null)
        {
            return;
        }

        int visible = _owner != null && _owner.visibleTiles > 0 ? _owner.visibleTiles : m_tiles.Length;
        for (int i = 0; i < m_tiles.Length; i++)
        {
            if (m_tiles[i] != null)
            {
                m_tiles[i].enabled = i < visible;
            }
        }

        ShowFrame();
    }

    /// <summary>
    /// A long step skips frames rather than slowing the loop down.
    /// </summary>
    public void OnUpdate(float _dt)
    {
        if (m_frames == null || m_frames.Length == 0 || m_frameDuration <= 0f)
        {
            return;
        }

        m_elapsed += _dt;
        if (m_elapsed < m_frameDuration)
        {
            return;
        }

        int steps = (int)(m_elapsed / m_frameDuration);
        m_elapsed -= steps * m_frameDuration;
        m_frame = (m_frame + steps) % m_frames.Length;
        ShowFrame();
    }

    public void SetColor(Color _color)
    {
        if (m_tiles == null)
        {
            return;
        }

        foreach (SpriteRenderer tile in m_tiles)
        {
            if (tile != null)
            {
                tile.color = _color;
            }
        }
    }
    #endregion

    #region Private
    private void ShowFrame()
    {
        if (m_tiles == null || m_frames == null || m_frames.Length == 0)
        {
            return;
        }

        foreach (SpriteRenderer tile in m_tiles)
        {
            if (tile != null)
            {
                tile.sprite = m_frames[m_frame];
            }
        }
    }
    #endregion
}
