// Engine stand-in: base of the interactive UI widgets; tracks pointer, selection and interactable state.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public Color disabledColor { get; set; }

        public float colorMultiplier { get; set; }

        public float fadeDuration { get; set; }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; }

        public Sprite disabledSprite { get; }
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IEventSystemHandler
    {
        public enum Transition
        {
            ColorTint = 1,
            SpriteSwap = 2
        }

        protected enum SelectionState
        {
            Normal = 0,
            Highlighted = 1,
            Pressed = 2,
            Disabled = 4
        }

        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField]
        private Graphic m_TargetGraphic;
        private Transition m_Transition = Transition.ColorTint;
        private ColorBlock m_Colors = new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
            disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
        private SpriteState m_SpriteState = default;
        private bool m_Interactable = true;
        [System.NonSerialized]
        private bool m_PointerInside;
        [System.NonSerialized]
        private bool m_PointerDown;
        [System.NonSerialized]
        private bool m_HasSelection;

        public static List<Selectable> allSelectables
        {
            get { return new List<Selectable>(s_Selectables); }
        }

        /// <summary>
        /// Always ColorTint in this stub, with no setter and no None or Animation values; Unity's
        /// transition can be set.
        /// </summary>
        public Transition transition
        {
            get { return m_Transition; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set
            {
                m_Colors = value;
                OnSetProperty();
            }
        }

        public SpriteState spriteState
        {
            get { return m_SpriteState; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
        }

        public Image image
        {
            get { return m_TargetGraphic as Image; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                EventSystem eventSystem = EventSystem.current;
                if (!m_Interactable && eventSystem != null && eventSystem.currentSelectedGameObject == gameObject)
                {
                    eventSystem.SetSelectedGameObject(null);
                }
                OnSetProperty();
            }
        }

        private SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (m_PointerDown)
                {
                    return SelectionState.Pressed;
                }
                // A selected widget counts as Normal here; Unity reports a separate Selected state
                // for it.
                if (m_PointerInside && !m_HasSelection)
                {
                    return SelectionState.Highlighted;
                }
                return SelectionState.Normal;
            }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        // The editor wires the target graphic to the object's own graphic when the widget is added;
        // a placeholder widget gets the image its prefab would have had.
        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = ExecuteEvents.Find<Graphic>(gameObject) ?? GetComponent<Image>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Selectables.Add(this);
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null && eventSystem.currentSelectedGameObject == gameObject)
            {
                m_HasSelection = true;
            }
            m_PointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            m_PointerInside = false;
            m_PointerDown = false;
            m_HasSelection = false;
            if (m_Transition == Transition.SpriteSwap && image != null)
            {
                image.overrideSprite = null;
            }
            base.OnDisable();
        }

        private void OnSetProperty()
        {
            DoStateTransition(currentSelectionState, false);
        }

        // Colour tints fade the rendered colour only, which is not drawn here; sprite swaps change the image.
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy || m_Transition != Transition.SpriteSwap || image == null)
            {
                return;
            }
            // Pressed and Normal both clear the override here, as SpriteState has no pressed
            // sprite; Unity swaps in the pressed sprite for Pressed.
            Sprite sprite = null;
            if (state == SelectionState.Highlighted)
            {
                sprite = m_SpriteState.highlightedSprite;
            }
            else if (state == SelectionState.Disabled)
            {
                sprite = m_SpriteState.disabledSprite;
            }
            image.overrideSprite = sprite;
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>
        /// Does nothing here, so move events never change the selection; Unity selects the
        /// neighbouring selectable in the move direction.
        /// </summary>
        public virtual void OnMove(AxisEventData eventData)
        {
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            EventSystem eventSystem = EventSystem.current;
            if (IsInteractable() && eventSystem != null)
            {
                eventSystem.SetSelectedGameObject(gameObject, eventData);
            }
            m_PointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_PointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            m_PointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            m_PointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_HasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_HasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }
    }
}
