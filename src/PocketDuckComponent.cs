using UnityEngine;

/// <summary>
/// The pocket duck's invincibility window on the player: while active the player ignores damage,
/// lava and boss contact. The views and the music under the player are told when it starts, how
/// much is left (1 to 0) and when it ends.
/// </summary>
public class PocketDuckComponent : MonoBehaviour
{
    #region Variables
    public float duration = 8f;

    private Player m_player;
    private PocketDuckView[] m_views = new PocketDuckView[0];
    private PocketDuckSFX[] m_sfx = new PocketDuckSFX[0];
    private bool m_active;
    private float m_remaining;

    public bool IsActive => m_active;
    #endregion

    #region Unity Messages
    /// <summary>
    /// Scaled time, so pause freezes the window and slow motion stretches it.
    /// </summary>
    private void Update()
    {
        if (!m_active)
        {
            return;
        }

        m_remaining -= Time.deltaTime;
        if (m_remaining <= 0f || Player.dead)
        {
            Deactivate();
            return;
        }
        RaiseValueChange(m_remaining / duration);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Starts the window, or refills it when a pocket duck is picked up while active.
    /// </summary>
    public void Restart()
    {
        m_remaining = duration;
        if (!m_active)
        {
            FindListeners();
            m_active = true;
            SetPlayerFlag(true);
            foreach (var view in m_views)
            {
                view.Handle_OnPocketDuckActivation();
            }
            foreach (var sfx in m_sfx)
            {
                sfx.Handle_OnPocketDuckActivation();
            }
        }
        RaiseValueChange(1f);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The views and the music live under the player; they are looked up at each activation so
    /// ones added later are found too.
    /// </summary>
    private void FindListeners()
    {
        m_player = GetComponentInParent<Player>();
        Transform root = m_player != null ? m_player.transform : transform;
        m_views = root.GetComponentsInChildren<PocketDuckView>(true);
        m_sfx = root.GetComponentsInChildren<PocketDuckSFX>(true);
    }

    private void Deactivate()
    {
        m_active = false;
        m_remaining = 0f;
        SetPlayerFlag(false);
        RaiseValueChange(0f);
        foreach (var view in m_views)
        {
            view.Handle_OnPocketDuckDeactivation();
        }
        foreach (var sfx in m_sfx)
        {
            sfx.Handle_OnPocketDuckDeactivation();
        }
    }

    private void SetPlayerFlag(bool _active)
    {
        if (m_player != null)
        {
            m_player.pocketDuckActive = _active;
        }
    }

    private void RaiseValueChange(float _progress)
    {
        foreach (var view in m_views)
        {
            view.Handle_OnValueChange(_progress);
        }
    }
    #endregion
}
