// Engine stand-in: a single-line input field keeping its text, raising onValueChanged on change and onEndEdit when editing ends.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
    {
        public class EndEditEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private Text m_TextComponent = null;
        private string m_Text = string.Empty;
        [System.NonSerialized]
        private string m_OriginalText = string.Empty;
        [System.NonSerialized]
        private bool m_AllowInput;
        [System.NonSerialized]
        private bool m_SelectAll;
        private readonly EndEditEvent m_OnEndEdit = new EndEditEvent();
        private readonly OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public Text textComponent
        {
            get { return m_TextComponent; }
        }

        public EndEditEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = (value ?? string.Empty).Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField(false);
            base.OnDisable();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_Text;
            }
        }

        /// <summary>
        /// Input starts at once in this stub; Unity's ActivateInputField only flags the field, and
        /// input starts on its next LateUpdate.
        /// </summary>
        private void ActivateInputField()
        {
            if (m_AllowInput || !IsActive() || !IsInteractable())
            {
                return;
            }
            m_AllowInput = true;
            m_SelectAll = true;
            m_OriginalText = m_Text;
        }

        private void DeactivateInputField(bool canceled)
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            if (IsInteractable())
            {
                if (canceled)
                {
                    text = m_OriginalText;
                }
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField(false);
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            ActivateInputField();
        }

        // While the field has the focus: typed characters edit the text (the first replaces it, as focusing selects
        // all), Enter ends the edit, Escape ends it restoring the text it started with.
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!m_AllowInput)
            {
                return;
            }
            foreach (char c in Input.inputString)
            {
                if (c == '\n' || c == '\r')
                {
                    DeactivateInputField(false);
                    return;
                }
                // There is no caret or partial selection here, so characters are added at the end
                // and backspace drops the last one; Unity edits at the caret and replaces the
                // selected range.
                string kept = m_SelectAll ? string.Empty : m_Text;
                m_SelectAll = false;
                if (c == '\b')
                {
                    text = kept.Length > 0 ? kept.Substring(0, kept.Length - 1) : kept;
                }
                else if (!char.IsControl(c))
                {
                    text = kept + c;
                }
            }
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                DeactivateInputField(false);
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                DeactivateInputField(true);
            }
        }
    }
}
