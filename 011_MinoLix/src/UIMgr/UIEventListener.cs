/*
 * Attaches to a UI GameObject and forwards Unity EventSystem callbacks to public delegate fields.
 * Each delegate is invoked with this listener's own GameObject, not with the event data. Get
 * reuses an existing component or adds one, so repeated calls share one set of delegates. Pointer
 * down, up, enter, exit and click fire only for the left button. The static helpers hook Slider
 * and InputField events and pass the control's current value; a null callback calls
 * RemoveAllListeners on that event instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MinoLix.Core;
using MinoLix.CameraMgr;

namespace MinoLix.UIMgr
{
	/// <summary>
	/// UIEventListener
	/// 处理UI响应事件
	/// </summary>
	public class UIEventListener : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
	{
		/// <summary>
		/// 点击事件回调
		/// </summary>
		public delegate void CallBackEventUI();
		/// <summary>
		/// Raised only from OnPointerClick, after onClick, so a subscriber here gets nothing while
		/// onClick is unset or when the click is not the left button.
		/// </summary>
		public event CallBackEventUI m_CallBackClickEvent;

		public delegate void VoidDelegate(GameObject go);
		/// <summary>
		/// These are plain delegate fields rather than events, so any caller can assign them, which
		/// replaces earlier handlers, or invoke them directly.
		/// </summary>
		public VoidDelegate onClick;
		public VoidDelegate onDown;
		public VoidDelegate onEnter;
		public VoidDelegate onExit;
		public VoidDelegate onUp;
		public VoidDelegate onSelect;
		public VoidDelegate onDeSelect;
		public VoidDelegate onUpdateSelect;
		public VoidDelegate onDragBegin;
		public VoidDelegate onDrag;
		public VoidDelegate onDragEnd;
		public VoidDelegate onDrop;
		public VoidDelegate onSubmit;
		public VoidDelegate onCancel;
		public object m_UserData = null;

		/// <summary>
		/// When a listener already exists it is returned rather than a second one being added, so
		/// handlers assigned by different callers land on the same instance.
		/// </summary>
		static public UIEventListener Get(GameObject go) {
			UIEventListener listener = go.GetComponent<UIEventListener>();
			if (listener == null) listener = go.AddComponent<UIEventListener>();
			return listener;
		}

		/// <summary>
		/// The drag, drop, select, submit and cancel forwards apply no button filter, unlike the
		/// pointer callbacks below.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData) {
			if (onDragBegin != null) onDragBegin(gameObject);
		}

		public void OnCancel(BaseEventData eventData) {
			if (onCancel != null) onCancel(gameObject);
		}

		public void OnDeselect(BaseEventData eventData) {
			if (onDeSelect != null) onDeSelect(gameObject);
		}

		public void OnDrag(PointerEventData eventData) {
			if (onDrag != null) onDrag(gameObject);
		}

		public void OnDrop(PointerEventData eventData) {
			if (onDrop != null) onDrop(gameObject);
		}

		public void OnEndDrag(PointerEventData eventData) {
			if (onDragEnd != null) onDragEnd(gameObject);
		}

		public void OnInitializePotentialDrag(PointerEventData eventData) {

		}

		public void OnMove(AxisEventData eventData) {

		}

		public void OnPointerClick(PointerEventData eventData) {
			// onClick and m_CallBackClickEvent share one guard: a right or middle click, or an
			// unset onClick, skips both.
			if (onClick != null && eventData.button == PointerEventData.InputButton.Left) {
				onClick(gameObject);
				if (m_CallBackClickEvent != null) {
					m_CallBackClickEvent();
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData) {
			if (onDown != null && eventData.button == PointerEventData.InputButton.Left) {
				onDown(gameObject);
			}
		}

		public void OnPointerEnter(PointerEventData eventData) {
			// Enter and exit use the same left-button test as down and up, so they fire only when
			// the event reports the left button.
			if (onEnter != null && eventData.button == PointerEventData.InputButton.Left) {
				onEnter(gameObject);
			}
		}

		public void OnPointerExit(PointerEventData eventData) {
			if (onExit != null && eventData.button == PointerEventData.InputButton.Left) {
				onExit(gameObject);
			}
		}

		public void OnPointerUp(PointerEventData eventData) {
			if (onUp != null && eventData.button == PointerEventData.InputButton.Left) {
				onUp(gameObject);
			}
		}
		
		public void OnSelect(BaseEventData eventData) {
			if (onSelect != null) onSelect(gameObject);
		}

		public void OnSubmit(BaseEventData eventData) {
			if (onSubmit != null) onSubmit(gameObject);
		}
		
		public void OnUpdateSelected(BaseEventData eventData) {
			if (onUpdateSelect != null) onUpdateSelect(gameObject);
		}

		//slider
		public delegate void SliderValueChanged(float fValue);

		/// <summary>
		/// Each non-null call adds another listener without removing older ones, so two
		/// registrations invoke both callbacks. The callback receives theSlider.value read at
		/// change time, not the lambda argument x.
		/// </summary>
		static public void AddSliderOnValueChanged(GameObject obj, SliderValueChanged callback) {
			if (obj != null) {
				UnityEngine.UI.Slider theSlider = obj.GetComponent<UnityEngine.UI.Slider>();
				if (theSlider != null) {
					if (callback != null)
						theSlider.onValueChanged.AddListener(delegate (float x) {
							callback(theSlider.value);
						});
					else
						theSlider.onValueChanged.RemoveAllListeners();
				}
			}
		}

		//InputOnEndEdit
		public delegate void InputOnEndEdit(string strValue);
		public delegate void InputOnEndEditWithData(string strValue,object obj);
		public delegate void InputOnEndEditWithObj(GameObject obj,string strValue);

		/// <summary>
		/// Same pattern for InputField.onEndEdit: the callback gets theInput.text when editing
		/// ends, and a null callback clears the event.
		/// </summary>
		static public void AddInputOnEndEdit(GameObject obj, InputOnEndEdit callback) {
			if (obj != null) {
				UnityEngine.UI.InputField theInput = obj.GetComponent<UnityEngine.UI.InputField>();
				if (theInput != null) {
					if (callback != null)
						theInput.onEndEdit.AddListener(delegate (string x) {
							callback(theInput.text);
						});
					else
						theInput.onEndEdit.RemoveAllListeners();
				}
			}
		}

		/// <summary>
		/// userData is captured once at registration, and the same object is passed on every
		/// end-edit.
		/// </summary>
		static public void AddInputOnEndEditWithData(GameObject obj, InputOnEndEditWithData callback, object userData)
		{
			if (obj != null)
			{
				UnityEngine.UI.InputField theInput = obj.GetComponent<UnityEngine.UI.InputField>();
				if (theInput != null)
				{
					if (callback != null)
						theInput.onEndEdit.AddListener(delegate (string x)
						{
							callback(theInput.text,userData);
						});
					else
						theInput.onEndEdit.RemoveAllListeners();
				}
			}
		}

		/// <summary>
		/// The InputField's GameObject is passed back with the text, so one handler can serve
		/// several fields and tell them apart.
		/// </summary>
		static public void AddInputOnEndEditWithObj(GameObject obj, InputOnEndEditWithObj callback)
		{
			if (obj != null)
			{
				UnityEngine.UI.InputField theInput = obj.GetComponent<UnityEngine.UI.InputField>();
				if (theInput != null)
				{
					if (callback != null)
						theInput.onEndEdit.AddListener(delegate (string x)
						{
							callback(obj ,theInput.text);
						});
					else
						theInput.onEndEdit.RemoveAllListeners();
				}
			}
		}
	}
}
