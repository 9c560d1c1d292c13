using UnityEngine.Events;

namespace UnityEngine.UI.Extention
{
    /// <summary>
    /// Sits beside a Dropdown and reports every update of its value, a pick from the list or a
    /// match InputDropDown finds for typed text.
    /// </summary>
    public class DropDownExt : MonoBehaviour
    {
        public class DropDownUpdateEvent : UnityEvent<int>
        {
        }

        private DropDownUpdateEvent m_OnValueUpdate = new DropDownUpdateEvent();

        public DropDownUpdateEvent onValueUpdate
        {
            get { return m_OnValueUpdate; }
        }

        void Awake()
        {
            Dropdown dropdown = GetComponent<Dropdown>();
            if (dropdown != null)
            {
                dropdown.onValueChanged.AddListener(m_OnValueUpdate.Invoke);
            }
        }
    }
}
