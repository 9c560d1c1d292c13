/*
 * Base MonoBehaviour for a UI view. It holds a model, the Canvas and a positioned child
 * RectTransform, and converts points between screen, viewport and canvas space through the camera
 * in use. Input, render and tick calls go to the active child BasePanels in list order, and input
 * stops at the first panel that returns true. Show sets a flag before SetActive so that OnEnable
 * and OnDisable can tell a real show or hide from other activation changes. OnShow runs at end of
 * frame, and only then does IsVisible turn true. Positions requested while hidden are stored and
 * applied later by UpdatePosition.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MinoLix.Core;
using MinoLix.CameraMgr;
using System.Collections.Generic;
using System;

namespace MinoLix.UIMgr
{
	public abstract class ViewPresenter : MonoBehaviour,IEventProcessor
	{
		protected UIModel m_Model { get; set; }
		protected Canvas m_Canvas;
		protected RectTransform m_objTransform;
		/// <summary>
		/// Filled by InitTabSelect with InputField objects in hierarchy order; that order is the
		/// Tab cycle used by OnKeyUp.
		/// </summary>
		protected List<GameObject> m_SelectableControls = new List<GameObject>();
		/// <summary>
		/// Stays Normal until Show(true, eType) overwrites it; IsPopup, IsMain and the other type
		/// checks read only this.
		/// </summary>
		protected ViewType m_eViewType = ViewType.Normal;
		[SerializeField]
		bool m_Topmost = false;
		[SerializeField]
		public bool FixedOrder;
		[SerializeField]
		private bool m_AutoPixelPerfect = true;
		/// <summary>
		/// Screen coordinates; while hidden it holds the requested position unclamped until
		/// UpdatePosition clamps and applies it.
		/// </summary>
		protected Vector2 m_vPosition = Vector2.zero;
		Camera m_ExtraRenderCamera = null;
		public Camera ExtraRenderCamera { 
			get {
				return m_ExtraRenderCamera;
			} 
			set {
				m_ExtraRenderCamera = value;
			}
		}
			
		//默认的渲染摄影机
		public Camera CameraInUse
		{
			get
			{
				if (ExtraRenderCamera != null)return ExtraRenderCamera;
				return TSingleton<CameraManager>.Instance().GetCamera();
			}
		}

		public virtual void Attach(UIModel model)
		{
			m_Model = model;
		}
		public virtual UIModel GetModel()
		{
			return m_Model;
		}

		public bool IsTopmost()
		{
			return m_Topmost;
		}

		public virtual bool IsPopup()
		{
			return m_eViewType == ViewType.Popup;
		}
		public virtual bool IsMain()
		{			
			return m_eViewType == ViewType.Main;
		}

		public virtual bool IsStateMain()
		{
			return m_eViewType == ViewType.StateMain;
		}

		public virtual bool IsNormal()
		{
			return m_eViewType == ViewType.Normal;
		}

		public virtual bool IsVisible()
		{
			return m_bVisible;
		}

		/// <summary>
		/// Pixel size of the canvas; zero until Start has assigned m_Canvas.
		/// </summary>
		public virtual Vector2 CanvasSize()
		{
			Vector2 size = Vector2.zero;
			if (m_Canvas != null)
			{
				size = new Vector2(m_Canvas.pixelRect.width, m_Canvas.pixelRect.height);
			}
			return size;
		}

		/// <summary>
		/// Toggles the GraphicRaycaster so the canvas stops taking pointer hits. m_Canvas must
		/// already be set by Start or this throws. OnEnableCapture runs even when no raycaster
		/// exists.
		/// </summary>
		public virtual void EnableCapture(bool bEnable)
		{
			GraphicRaycaster gRaycaster = m_Canvas.GetComponent<GraphicRaycaster>();
			if (gRaycaster != null)
				gRaycaster.enabled = bEnable;

			OnEnableCapture(bEnable);
		}

		/// <summary>
		/// Treats the canvas point as screen pixels, converts it to viewport space, then multiplies
		/// by scaleFactor. Example: a 1920-wide full-screen camera and scaleFactor 2 turn x 480
		/// into 0.25, then 0.5.
		/// </summary>
		public virtual Vector2 CanvasToViewport(Vector2 ptInCanvas)
		{
			Camera cam = CameraInUse;
			if (cam != null)
			{
				Vector2 v2CanvasToScreen = cam.ScreenToViewportPoint(ptInCanvas);
				v2CanvasToScreen.Scale(new Vector2(m_Canvas.scaleFactor, m_Canvas.scaleFactor));
				return v2CanvasToScreen;
			}
			return CGMath.INVALID_VECTOR2;
		}

		public virtual Vector2 ViewportToCanvas(Vector2 ptInViewport)
		{
			Camera cam = CameraInUse;
			if (cam != null)
			{
				// Divides by scaleFactor before converting to pixels, the inverse of
				// CanvasToViewport's multiply; a scaleFactor of zero yields infinities.
				float fScaleReverse = 1f / m_Canvas.scaleFactor;
				ptInViewport.Scale(new Vector2(fScaleReverse, fScaleReverse));
				return cam.ViewportToScreenPoint(ptInViewport);
			}
			return CGMath.INVALID_VECTOR2;

		}

		/// <summary>
		/// Example: screen (960,540) on a 1920x1080 camera with scaleFactor 2 becomes viewport
		/// (0.5,0.5), then (0.25,0.25), then canvas (480,270).
		/// </summary>
		public virtual Vector2 ScreenToCanvas(Vector2 ptInScreen)
		{
			Camera cam = CameraInUse;
			if (cam != null)
			{
				Vector2 vScreenToViewport = cam.ScreenToViewportPoint(ptInScreen);
				float fScaleReverse = 1f / m_Canvas.scaleFactor;
				vScreenToViewport.Scale(new Vector2(fScaleReverse, fScaleReverse));				
				return (cam.ViewportToScreenPoint(vScreenToViewport));
			}
			return CGMath.INVALID_VECTOR2;

		}

		/// <summary>
		/// Inverse of ScreenToCanvas: canvas (480,270) at scaleFactor 2 maps back to screen
		/// (960,540).
		/// </summary>
		public virtual Vector2 CanvasToScreen(Vector2 ptInCanvas)
		{
			Camera cam = CameraInUse;
			if (cam != null)
			{
				Vector2 v2CanvasToScreen = cam.ScreenToViewportPoint(ptInCanvas);
				v2CanvasToScreen.Scale(new Vector2(m_Canvas.scaleFactor, m_Canvas.scaleFactor));
				return cam.ViewportToScreenPoint(v2CanvasToScreen);
			}
			return CGMath.INVALID_VECTOR2;
		}

		public virtual Vector2 ScreenToViewport(Vector2 ptInScreen)
		{
			Camera cam = CameraInUse;
			if (cam != null)
			{
				return cam.ScreenToViewportPoint(ptInScreen);
			}
			return CGMath.INVALID_VECTOR2;
		}

		public virtual Vector2 ViewportToScreen(Vector2 ptInViewport)
		{
			Camera cam = CameraInUse;
			if (cam != null)
			{
				return cam.ViewportToScreenPoint(ptInViewport);
			}
			return CGMath.INVALID_VECTOR2;
		}

		bool m_bRecaculateScale = true;
		float m_fScaleOfWorldToScreen = 1f;
		/// <summary>
		/// The scale is the pixel distance between world origin and one unit along x after
		/// projection. It returns the cached value only while m_bRecaculateScale is false, and
		/// 100000000 without caching when no camera exists.
		/// </summary>
		public virtual float ScaleOfWorldToScreen()
		{
			if (!m_bRecaculateScale)
				return m_fScaleOfWorldToScreen;
			Camera cam = CameraInUse;
			if (null == cam)
				return 100000000;

			Vector3 posO = cam.WorldToScreenPoint(Vector2.zero);
			Vector3 posR = cam.WorldToScreenPoint(Vector2.right);
			m_fScaleOfWorldToScreen = Vector3.Distance(posR, posO);
			return m_fScaleOfWorldToScreen;
		}

		public virtual Vector2 GetPositon()		//屏幕坐标
		{
			return m_vPosition;
		}

		/// <summary>
		/// Applies at once only when the panel exists and the view is visible. Otherwise it stores
		/// vPos and sets m_bSetNewPos so that Start or PreShow applies it.
		/// </summary>
		public virtual void SetPosition(Vector2 vPos) //屏幕坐标
		{
			if (m_objTransform != null && m_bVisible)
			{
				m_vPosition = ValidPosition(vPos);
				m_objTransform.anchoredPosition = ScreenToCanvas(m_vPosition);
			}
			else
			{
				m_vPosition = vPos;
				m_bSetNewPos = true;
			}
		}

		/// <summary>
		/// Converts sizeDelta from canvas units to pixels; a 200x100 panel at scaleFactor 1.5
		/// reports 300x150.
		/// </summary>
		public virtual Vector2 GetSize()
		{			
			if (m_objTransform != null&& m_Canvas!=null)
			{
				Vector2 vSize = m_objTransform.sizeDelta;
				return vSize * m_Canvas.scaleFactor;
			}
			return Vector2.zero;			
		}

		/// <summary>
		/// m_bVisible turns true only in OnShowAsync. m_bInitStateChanging swallows the OnEnable
		/// that follows Awake, and m_bInited makes OnDisable ignore disables before Start.
		/// </summary>
		bool m_bVisible = false;
		bool m_bVisibleStateChanging = false;
		bool m_bInited = false;
		bool m_bInitStateChanging = false;
		protected bool m_bSetNewPos = false;

		/// <summary>
		/// PreShow runs before SetActive, so a deferred position is applied before the object
		/// appears. If the object is already in the requested state, no OnEnable or OnDisable
		/// follows and the flag stays set for the next change.
		/// </summary>
		public virtual void Show(bool active, ViewType eType)
		{
			if (active)
			{
				m_eViewType = eType;
				PreShow();				
			}
			
			m_bVisibleStateChanging = true;			
			gameObject.SetActive(active);
		}
		
		public virtual void UpdateUnit(bool isOnShow)
		{		
		}

		public void Active()
		{
			OnActivate();
		}
		public void Deactive()
		{
			OnDeactive();
		}
		/// <summary>
		/// Skips the visibility flag, so OnActivate and OnDeactive run but OnShow and OnHide do
		/// not, and m_bVisible keeps its value.
		/// </summary>
		public virtual void ShowTemporary(bool bShow)
		{
			gameObject.SetActive(bShow);
		}
		public virtual void UpdateCanvasOrder(int nIndex)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas != null)
			{
				canvas.sortingOrder = nIndex;
			}
		}
		//公共方法
		public static bool ScreenPointTest(RectTransform transform, Vector2 vPoint)
		{
			return RectTransformUtility.RectangleContainsScreenPoint(transform, vPoint);
		}

		/// <summary>
		/// Unity calls OnEnable right after Awake for an active object; the flag set here makes
		/// that first OnEnable skip OnActivate and OnShow.
		/// </summary>
		void Awake()
		{
			m_bInitStateChanging = true;
			OnInit();
		}
		/// <summary>
		/// The order matters: m_Canvas must exist before UpdatePosition converts coordinates, and
		/// the panel from GetPositionPanel must exist before the deferred position is applied.
		/// </summary>
		void Start()
		{
			m_Canvas = gameObject.GetComponent<Canvas>();
			if (m_AutoPixelPerfect && m_Canvas != null)
			{
				m_Canvas.pixelPerfect = true;
			}
			GameObject obj = gameObject;
			// Searching from the parent also collects BasePanels on sibling objects, and inactive
			// ones too, because the argument is true.
			if (null != obj.transform.parent)
			{
				obj = obj.transform.parent.gameObject;
			}
			var panels = obj.GetComponentsInChildren<BasePanel>(true);
			m_lstChildPanels.AddRange(panels);

			GetPositionPanel();
			UpdatePosition();

			InitTabSelect();

			m_bInited = true;
			PostInit();
		}

		protected List<BasePanel> m_lstChildPanels = new List<BasePanel>();
		/// <summary>
		/// Runs OnShow after the frame finishes rendering; m_bVisible turns true only afterwards,
		/// so SetPosition calls made inside OnShow are still deferred.
		/// </summary>
		System.Collections.IEnumerator OnShowAsync()
		{			
			yield return new WaitForEndOfFrame();
			OnShow();
			m_bVisible = true;
		}

		/// <summary>
		/// A non-show enable, such as ShowTemporary, runs only OnActivate; a Show-driven enable
		/// also schedules OnShowAsync.
		/// </summary>
		void OnEnable()
		{			
			if (m_bInitStateChanging)
			{
				m_bInitStateChanging = false;
				return;
			}
			OnActivate();	
			if (m_bVisibleStateChanging)
			{
				m_bVisibleStateChanging = false;
				StartCoroutine(OnShowAsync());					
			}
		}
		/// <summary>
		/// On a Show-driven disable, m_bVisible is cleared before OnHide, so OnHide already sees
		/// the view as hidden.
		/// </summary>
		void OnDisable()
		{
			if (!m_bInited)
			{
				return;
			}

			OnDeactive();
			if (m_bVisibleStateChanging)
			{
				m_bVisibleStateChanging = false;
				m_bVisible = false;
				OnHide();
			}
		}


		public virtual void OnValidate()
		{
		}

		public virtual void OnDestroy()
		{
		}

		protected virtual void OnInit()
		{
		}

		protected virtual void PostInit()
		{
		}

		/// <summary>
		/// Overrides should call base; otherwise the deferred position is not applied and the scale
		/// is not flagged for recalculation.
		/// </summary>
		protected virtual void PreShow()
		{
			m_bRecaculateScale = true;
			UpdatePosition();
		}

		protected virtual void OnShow()
		{
		}
		protected virtual void OnHide()
		{
		}
		protected virtual void OnActivate()
		{
		}
		protected virtual void OnDeactive()
		{
		}

		/// <summary>
		/// List order is priority: the first active panel returning true consumes the press, and
		/// later panels never see it.
		/// </summary>
		public virtual bool OnLButtonDown(Vector3 pos)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnLButtonDown(pos))
				{
					return true;
				}
			}
			return false;
		}
		public virtual bool OnLButtonUp(Vector3 pos)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnLButtonUp(pos))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool OnRButtonDown(Vector3 pos)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnRButtonDown(pos))
				{
					return true;
				}
			}
			return false;
		}
		public virtual bool OnRButtonUp(Vector3 pos)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnRButtonUp(pos))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool OnMButtonDown(Vector3 pos)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnMButtonDown(pos))
				{
					return true;
				}
			}
			return false;
		}
		public virtual bool OnMButtonUp(Vector3 pos)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnMButtonUp(pos))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnMouseMove(pos, ePressedKey))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tab on a tracked input field is consumed here so no panel reacts to it; the focus
		/// actually moves on key up.
		/// </summary>
		public virtual bool OnKeyDown(UnityEngine.KeyCode key, PressedKey eKeyStat)
		{
			if (KeyCode.Tab == key && EventSystem.current.currentSelectedGameObject!=null && m_SelectableControls.Contains(EventSystem.current.currentSelectedGameObject))			
				return true;			

			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnKeyDown(key, eKeyStat))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool OnKeyUp(UnityEngine.KeyCode key, PressedKey eKeyStat)
		{
			if (KeyCode.Tab == key && EventSystem.current.currentSelectedGameObject != null && m_SelectableControls.Contains(EventSystem.current.currentSelectedGameObject))
			{
				// With three fields and the third selected, idx 2 gives (2+1)%3 = 0, wrapping
				// focus to the first.
				int idx = m_SelectableControls.FindIndex((GameObject obj) => { return obj == EventSystem.current.currentSelectedGameObject; });
				EventSystem.current.SetSelectedGameObject(m_SelectableControls[(idx + 1) % m_SelectableControls.Count]);
				return true;
			}

			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnKeyUp(key, eKeyStat))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool OnKeyHold(UnityEngine.KeyCode key, PressedKey eKeyStat)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnKeyHold(key, eKeyStat))
				{
					return true;
				}
			}
			return false;
		}

		public virtual bool OnMouseScroll(float delta)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf && m_lstChildPanels[i].OnMouseScroll(delta))
				{
					return true;
				}
			}
			return false;
		}

		//render前cull
		public virtual void OnRender()
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf)
					m_lstChildPanels[i].OnRender();
			}
		}

		//render后cull
		public virtual void OnRenderUI()
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf)
					m_lstChildPanels[i].OnRenderUI();
			}
		}

		public virtual void Tick(float deltaTime)
		{
			for (int i = 0; i < m_lstChildPanels.Count; ++i)
			{
				if (m_lstChildPanels[i].gameObject.activeSelf)
					m_lstChildPanels[i].Tick(deltaTime);
			}
		}


		//更新界面元素，由ContextCenter调用
		public virtual void ApplyModelChanged()
		{
		}

		public virtual void OnResolutionChanged(float width, float height)
		{
		}

		protected virtual void OnEnableCapture(bool bEnable)
		{
		}

		/// <summary>
		/// Adds an EmButton to every Selectable in Selectable.allSelectables, not just this view's,
		/// and each call adds another component.
		/// </summary>
		protected virtual void OnPointerEnterToSelectable()
		{
			foreach (var v in Selectable.allSelectables)
			{
				var ct = v.gameObject.AddComponent<MinoLix.Game.UIComponent.EmButton>();
			}
		}
		/// <summary>
		/// The exact type check keeps only InputField itself, so subclasses are left out, and
		/// inactive children are skipped because the argument is false.
		/// </summary>
		protected virtual void InitTabSelect()
		{
			if (null == m_SelectableControls)
				return;
			m_SelectableControls.Clear();
			var ts = gameObject.GetComponentsInChildren<Selectable>(false);
			if (ts != null)
			{
				for (int i = 0; i < ts.Length; i++)
				{
					if (ts[i] != null && ts[i].GetType() == typeof(InputField))
					{
						m_SelectableControls.Add(ts[i].gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Caches the first child as the movable panel. It returns null when there are no children
		/// or the first child has no RectTransform, and SetPosition then defers.
		/// </summary>
		protected RectTransform GetPositionPanel()
		{
			if (m_objTransform != null)
				return m_objTransform;
			if (gameObject.transform.childCount < 1)
				return null;
			m_objTransform = gameObject.transform.GetChild(0) as RectTransform;
			return m_objTransform;
		}

		protected void SetPanelPosition(RectTransform transform, Vector2 vPos)
		{
			vPos = ValidPosition(vPos);
			transform.anchoredPosition = ScreenToCanvas(vPos);
		}
		protected void UpdatePosition()
		{
			if (m_bSetNewPos && m_objTransform)
			{
				m_vPosition = ValidPosition(m_vPosition);
				m_objTransform.anchoredPosition = ScreenToCanvas(m_vPosition);
				m_bSetNewPos = false;
			}
		}
		/// <summary>
		/// Clamps x to [0, canvas width minus view width] and y to [view height, canvas height].
		/// Example: on a 1920x1080 canvas, a 400x300 view moves x 1700 to 1520 and y 100 to 300.
		/// </summary>
		protected virtual Vector2 ValidPosition(Vector2 vPos)
		{
			Vector2 v2ViewSize = GetSize();
			Vector2 v2ViewportSize = CanvasSize();
			vPos.x = Mathf.Clamp(vPos.x, 0, v2ViewportSize.x - v2ViewSize.x);
			vPos.y = Mathf.Clamp(vPos.y, v2ViewSize.y, v2ViewportSize.y);
			return vPos;
		}

	}
}
