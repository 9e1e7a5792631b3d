// Stand-in for the Input System's PlayerInput: holds the actions and the control scheme and raises
// its C# events; the host switches schemes, reports lost/regained devices and triggers the actions.
using System;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        private InputActionAsset m_Actions;
        private InputActionMap m_CurrentActionMap;

        public string defaultControlScheme { get; set; }
        public string defaultActionMap { get; set; }
        public string currentControlScheme { get; private set; }

        /// <summary>Every started/performed/canceled of an action of <see cref="actions"/>.</summary>
        public event Action<InputAction.CallbackContext> onActionTriggered;
        public event Action<PlayerInput> onControlsChanged;
        public event Action<PlayerInput> onDeviceLost;
        public event Action<PlayerInput> onDeviceRegained;

        /// <summary>Assigning actions to an enabled PlayerInput activates them.</summary>
        public InputActionAsset actions
        {
            get { return m_Actions; }
            set
            {
                if (m_Actions == value)
                {
                    return;
                }
                if (m_Actions != null)
                {
                    DeactivateInput();
                    m_Actions.actionTriggered -= RaiseActionTriggered;
                }
                m_Actions = value;
                m_CurrentActionMap = null;
                if (m_Actions != null)
                {
                    m_Actions.actionTriggered += RaiseActionTriggered;
                    if (isActiveAndEnabled)
                    {
                        ActivateInput();
                    }
                }
            }
        }

        /// <summary>Raises onControlsChanged when the scheme differs from the current one.</summary>
        public bool SwitchCurrentControlScheme(string controlScheme)
        {
            if (currentControlScheme == controlScheme)
            {
                return true;
            }
            currentControlScheme = controlScheme;
            onControlsChanged?.Invoke(this);
            return true;
        }

        /// <summary>Enables the current (or default) action map, or every map when there is none.</summary>
        public void ActivateInput()
        {
            if (m_Actions == null)
            {
                return;
            }
            if (m_CurrentActionMap == null && !string.IsNullOrEmpty(defaultActionMap))
            {
                m_CurrentActionMap = m_Actions.FindActionMap(defaultActionMap);
            }
            if (m_CurrentActionMap != null)
            {
                m_CurrentActionMap.Enable();
            }
            else
            {
                m_Actions.Enable();
            }
            if (currentControlScheme == null)
            {
                currentControlScheme = defaultControlScheme;
            }
        }

        public void DeactivateInput()
        {
            if (m_CurrentActionMap != null)
            {
                m_CurrentActionMap.Disable();
            }
            else
            {
                m_Actions?.Disable();
            }
        }

        /// <summary>Host/test extra: a device of the scheme was unplugged.</summary>
        public void RaiseDeviceLost()
        {
            onDeviceLost?.Invoke(this);
        }

        /// <summary>Host/test extra: the lost device came back.</summary>
        public void RaiseDeviceRegained()
        {
            onDeviceRegained?.Invoke(this);
        }

        private void RaiseActionTriggered(InputAction.CallbackContext _context)
        {
            onActionTriggered?.Invoke(_context);
        }

        private void OnEnable()
        {
            ActivateInput();
        }

        private void OnDisable()
        {
            DeactivateInput();
        }
    }
}
