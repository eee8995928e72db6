// Stand-in for UnityEngine.UI's controls: Selectable, Button and Slider.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    /// <summary>A click is onClick.Invoke() on an active, interactable button, which is what the EventSystem does.</summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; this.value = m_Value; }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; this.value = m_Value; }
        }

        public float value
        {
            get { return m_Value; }
            // Only clamps in this stub; Unity's setter also invokes onValueChanged, an event this
            // stub lacks.
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }
    }
}
