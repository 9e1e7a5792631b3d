using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// "Reset all data?" confirmation of the settings menu. Confirm raises OnResetData; decline (its
/// button or Cancel) only closes. Either way the popup hides and the open callback runs first.
/// </summary>
public class SettingsConfirmPopUp : MonoBehaviour
{
    #region Inspector
    // Focused for gamepads; the decline button, so a stray submit does not wipe the save.
    public GameObject m_firstButton;
    public ButtonChoiceForSFXOption ButtonSFX = ButtonChoiceForSFXOption._SettingsMenuResetUserDataClick;
    #endregion

    #region Public
    public Action OnResetData;
    #endregion

    #region Private
    private Action m_onClosed;
    private PlayerInputUpdater m_inputUpdater;

    private PlayerInputUpdater InputUpdater
    {
        get
        {
            if (m_inputUpdater == null)
            {
                m_inputUpdater = FindObjectOfType<PlayerInputUpdater>();
            }
            return m_inputUpdater;
        }
    }
    #endregion

    #region Unity
    private void OnEnable()
    {
        if (InputUpdater != null)
        {
            InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
            InputUpdater.OnCancelPressed += Handle_OnCancelPressed;
            Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        }
    }

    private void OnDisable()
    {
        if (m_inputUpdater != null)
        {
            m_inputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
            m_inputUpdater.OnCancelPressed -= Handle_OnCancelPressed;
        }
    }
    #endregion

    #region Open / Close
    /// <summary>
    /// Shows the popup; _onClosed runs once when it closes, by confirm or decline.
    /// </summary>
    public void OpenPopUP(Action _onClosed)
    {
        m_onClosed = _onClosed;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Confirm button. The caller gets its input back before the reset runs, so a reset that
    /// disables the settings menu also takes those listeners away again.
    /// </summary>
    public void OnConfirmClick()
    {
        if (Close())
        {
            OnResetData?.Invoke();
        }
    }

    public void OnDeclineClick()
    {
        Close();
    }

    /// <summary>
    /// False when the popup was not open, so a late click does nothing.
    /// </summary>
    private bool Close()
    {
        if (!gameObject.activeSelf)
        {
            return false;
        }

        if (UIAudioManager.Instance != null)
        {
            UIAudioManager.Instance.PlayUIBtnSFX(ButtonSFX);
        }

        gameObject.SetActive(false);

        Action onClosed = m_onClosed;
        m_onClosed = null;
        onClosed?.Invoke();
        return true;
    }
    #endregion

    #region Input
    private void Handle_OnCancelPressed()
    {
        OnDeclineClick();
    }

    private void Handle_OnSchemeChanged(string _currentScheme)
    {
        if (EventSystem.current == null)
        {
            return;
        }

        EventSystem.current.SetSelectedGameObject(_currentScheme.Equals("Gamepad") ? m_firstButton : null);
    }
    #endregion
}
