// Stand-in for the Input System's InputAction, InputAction.CallbackContext and InputActionPhase.
// No devices are read: the host or a test raises a phase with the extra Trigger(phase, value).
using System;
using System.Globalization;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly object m_Value;

            /// <summary>Host/test extra: a context carrying a phase and a value.</summary>
            public CallbackContext(InputActionPhase phase, object value = null, InputAction action = null)
            {
                this.phase = phase;
                m_Value = value;
                this.action = action;
            }

            public InputActionPhase phase { get; }
            public InputAction action { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return ConvertValue<TValue>(m_Value);
            }
        }

        private object m_Value;

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            enabled = true;
            phase = InputActionPhase.Waiting;
        }

        /// <summary>An action in progress is canceled first.</summary>
        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed)
            {
                Trigger(InputActionPhase.Canceled);
            }
            enabled = false;
            phase = InputActionPhase.Disabled;
            m_Value = null;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return ConvertValue<TValue>(m_Value);
        }

        /// <summary>
        /// Host/test extra: raises started, performed or canceled with a context holding the value, as a
        /// device would. A disabled action ignores it and answers false. After canceled the action reads
        /// its default value again.
        /// </summary>
        public bool Trigger(InputActionPhase phase, object value = null)
        {
            if (!enabled || phase == InputActionPhase.Disabled || phase == InputActionPhase.Waiting)
            {
                return false;
            }
            bool isCanceled = phase == InputActionPhase.Canceled;
            m_Value = isCanceled ? null : value;
            this.phase = isCanceled ? InputActionPhase.Waiting : phase;
            CallbackContext context = new CallbackContext(phase, value, this);
            Action<CallbackContext> handlers = phase == InputActionPhase.Started ? started
                : phase == InputActionPhase.Performed ? performed : canceled;
            handlers?.Invoke(context);
            actionMap?.NotifyTriggered(context);
            return true;
        }

        /// <summary>The value as TValue: as it is, converted between number types, or the default for none.</summary>
        internal static TValue ConvertValue<TValue>(object _value) where TValue : struct
        {
            if (_value == null)
            {
                return default;
            }
            if (_value is TValue typed)
            {
                return typed;
            }
            if (_value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(TValue)))
            {
                return (TValue)Convert.ChangeType(_value, typeof(TValue), CultureInfo.InvariantCulture);
            }
            throw new InvalidOperationException("Cannot read value of type " + typeof(TValue).Name + " from " + _value.GetType().Name);
        }
    }
}
