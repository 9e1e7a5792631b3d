// Stand-in for UnityEngine.UI's Toggle: isOn fires onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        private void Set(bool _value)
        {
            if (m_IsOn == _value)
            {
                return;
            }
            // Unlike Unity, this stub notifies no ToggleGroup and shows no checkmark change.
            m_IsOn = _value;
            onValueChanged.Invoke(_value);
        }
    }
}
