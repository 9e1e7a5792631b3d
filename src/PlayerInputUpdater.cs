using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

/// <summary>
/// Relays the PlayerInput on this object to the menus: the control scheme in use (raised when it
/// changes) and the Cancel and pause presses. Kept across scenes with the input.
/// </summary>
public class PlayerInputUpdater : MonoBehaviour
{
    public const string GAMEPAD_SCHEME = "Gamepad";
    public const string KEYBOARD_MOUSE_SCHEME = "Keyboard&Mouse";
    public const string CANCEL_ACTION = "Cancel";
    public const string PAUSE_ACTION = "PauseTheGame";

    #region Inspector
    public UnityEvent<string> onSchemeChange = new UnityEvent<string>();
    #endregion

    #region Events
    public event Action OnCancelPressed;
    public event Action OnPauseGamePressed;
    #endregion

    #region Fields
    private PlayerInput m_playerInput;
    private InputAction m_cancelAction;
    private InputAction m_pauseAction;
    private string m_currentScheme = KEYBOARD_MOUSE_SCHEME;
    #endregion

    #region Properties
    /// <summary>
    /// Name of the control scheme in use, e.g. "Gamepad"; keyboard and mouse until the input
    /// says otherwise.
    /// </summary>
    public string CurrentScheme => m_currentScheme;
    #endregion

    #region Unity
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        m_playerInput = GetComponent<PlayerInput>();
    }

    private void OnEnable()
    {
        if (m_playerInput == null)
        {
            return;
        }

        m_playerInput.onControlsChanged += Handle_OnControlsChanged;
        if (m_playerInput.actions != null)
        {
            m_cancelAction = m_playerInput.actions.FindAction(CANCEL_ACTION);
            m_pauseAction = m_playerInput.actions.FindAction(PAUSE_ACTION);
        }
        if (m_cancelAction != null)
        {
            m_cancelAction.performed += Handle_OnCancelPerformed;
        }
        if (m_pauseAction != null)
        {
            m_pauseAction.performed += Handle_OnPausePerformed;
        }

        SetScheme(m_playerInput.currentControlScheme);
    }

    private void OnDisable()
    {
        if (m_playerInput == null)
        {
            return;
        }

        m_playerInput.onControlsChanged -= Handle_OnControlsChanged;
        if (m_cancelAction != null)
        {
            m_cancelAction.performed -= Handle_OnCancelPerformed;
        }
        if (m_pauseAction != null)
        {
            m_pauseAction.performed -= Handle_OnPausePerformed;
        }
    }
    #endregion

    #region Private
    private void Handle_OnControlsChanged(PlayerInput _input)
    {
        SetScheme(_input.currentControlScheme);
    }

    private void Handle_OnCancelPerformed(InputAction.CallbackContext _context)
    {
        OnCancelPressed?.Invoke();
    }

    private void Handle_OnPausePerformed(InputAction.CallbackContext _context)
    {
        OnPauseGamePressed?.Invoke();
    }

    /// <summary>
    /// An empty scheme (no device paired yet) keeps the current one.
    /// </summary>
    private void SetScheme(string _scheme)
    {
        if (string.IsNullOrEmpty(_scheme) || _scheme == m_currentScheme)
        {
            return;
        }

        m_currentScheme = _scheme;
        onSchemeChange.Invoke(m_currentScheme);
    }
    #endregion
}
