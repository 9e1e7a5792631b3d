using UnityEngine;

/// <summary>
/// The current level's tear as the HUD and the progress map show it: open rifts, then a portal
/// once the duck is caught, a band-aid once the map repairs it, and unlocked after that. Exactly
/// one state's visuals are on.
/// </summary>
public class LevelView : MonoBehaviour
{
    public enum EState
    {
        Rift,
        Portal,
        BandAid,
        Unlocked
    }

    #region Inspector
    [SerializeField] private GameObject[] m_rifts;
    [SerializeField] private GameObject m_portal;
    [SerializeField] private GameObject m_bandAid;
    [SerializeField] private GameObject m_unlocked;
    [SerializeField] private ParticleSystem m_unlockParticles;
    #endregion

    #region Public
    public void ChangeToPortal()
    {
        Apply(EState.Portal);
    }

    public void ChangeToBandAid()
    {
        Apply(EState.BandAid);
    }

    public void RiftUnlock()
    {
        Apply(EState.Unlocked);

        if (m_unlockParticles != null)
        {
            m_unlockParticles.Play();
        }
    }

    /// <summary>
    /// Back to the open rifts of a level that has not been solved.
    /// </summary>
    public void ResetRifts()
    {
        Apply(EState.Rift);
    }
    #endregion

    #region Private
    private void Apply(EState _state)
    {
        if (m_rifts != null)
        {
            foreach (GameObject rift in m_rifts)
            {
                SetActive(rift, _state == EState.Rift);
            }
        }

        SetActive(m_portal, _state == EState.Portal);
        SetActive(m_bandAid, _state == EState.BandAid);
        SetActive(m_unlocked, _state == EState.Unlocked);
    }

    private static void SetActive(GameObject _go, bool _active)
    {
        if (_go != null)
        {
            _go.SetActive(_active);
        }
    }
    #endregion
}
