// Stand-in for UnityEngine.UI's Slider: value kept within min/max (rounded with wholeNumbers);
// onValueChanged fires when the value changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private float m_MinValue = 0f;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; Set(m_Value); }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(float _input)
        {
            float newValue = Mathf.Clamp(_input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (newValue == m_Value)
            {
                return;
            }
            // Unlike Unity, this stub moves no handle or fill before invoking the callback.
            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }
}
