// Engine stand-in: a slider keeping its value clamped to min/max (whole numbers if asked), raising onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Slider, this one models only a left-to-right handle: it has no fill rect,
    /// direction, normalizedValue or SetValueWithoutNotify, and handleRect cannot be assigned.
    /// </summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private RectTransform m_HandleRect = null;
        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;
        private readonly SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform handleRect
        {
            get { return m_HandleRect; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    Set(m_Value, true);
                    UpdateVisuals();
                }
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    Set(m_Value, true);
                    UpdateVisuals();
                }
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                if (m_WholeNumbers != value)
                {
                    m_WholeNumbers = value;
                    Set(m_Value, true);
                    UpdateVisuals();
                }
            }
        }

        public float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        private float ClampValue(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(newValue) : newValue;
        }

        private void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(newValue);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
            UpdateVisuals();
        }

        // Left to right: the handle's anchors sit at the normalized value across its parent.
        private void UpdateVisuals()
        {
            if (m_HandleRect == null)
            {
                return;
            }
            float normalized = m_MinValue == m_MaxValue ? 0f : Mathf.Clamp((value - m_MinValue) / (m_MaxValue - m_MinValue), 0f, 1f);
            m_HandleRect.anchorMin = new Vector2(normalized, 0f);
            m_HandleRect.anchorMax = new Vector2(normalized, 1f);
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float m_Value;
        private readonly ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get { return m_Value; }
            // Unity's Scrollbar also moves its handle and rounds to numberOfSteps when the value
            // is set; here there is no handle, size or steps, only the clamp to 0..1 and the
            // event.
            set
            {
                float newValue = Mathf.Clamp(value, 0f, 1f);
                if (m_Value == newValue)
                {
                    return;
                }
                m_Value = newValue;
                m_OnValueChanged.Invoke(newValue);
            }
        }

        public ScrollEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }
    }
}
