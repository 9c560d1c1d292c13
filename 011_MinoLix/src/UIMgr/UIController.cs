/*
 * Keeps one registry of UI views keyed by presenter type, along with the ordered list of views
 * currently shown. Slots 0 and 1 of that list are always the main and state-main views, or
 * placeholders for them; slots after that hold stacked normal and popup views. Views are loaded
 * from Resources and registered with Bind. ShowView then opens and closes them by manner, uses a
 * mask view to block input behind popups, and adds entries to the list only at the end of the
 * frame. Input events go to shown views from the top down, Tick pushes model changes to views, and
 * a single topmost view lives outside the list.
 */
using MinoLix.Core;
using MinoLix.Mask;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.UIMgr
{
    /// <summary>
    /// Implements IEventProcessor so that an input source can hand the whole UI stack one event at
    /// a time.
    /// </summary>
    public sealed class UIController : TSingleton<UIController>, IEventProcessor
    {
        /// <summary>
        /// Callback type used to report the topmost view once it has been recorded.
        /// </summary>
        public delegate void OnCommandViewSet(ViewPresenter viewCmd);

        /// <summary>
        /// Must run before MainView, StateMainView, ShowView or ShowMainView use indexes 0 and 1.
        /// The flag makes repeated calls do nothing.
        /// </summary>
        public void InitMainUI()
        {
            if (!m_bInited)
            {
                //替补主界面
                m_arrShowedViews.Add(EmptyView.View(0));
                //替补状态主界面
                m_arrShowedViews.Add(EmptyView.View(1));
                m_bInited = true;
            }
        }
        /// <summary>
        /// Slot 0 holds the main view or its placeholder; it throws if InitMainUI has not run.
        /// </summary>
        public ViewPresenter MainView
        {
            get
            {
                return m_arrShowedViews[0];
            }
        }
        public ViewPresenter StateMainView
        {
            get
            {
                return m_arrShowedViews[1];
            }
        }
        /// <summary>
        /// Prefix joined with the resource name in Bind, so "Login" loads "Prefab/UI/Login".
        /// </summary>
        private string strResourcesPath = "Prefab/UI/";
        /// <summary>
        /// Every bound view, one per concrete presenter type.
        /// </summary>
        private Dictionary<Type, ViewPresenter> m_arrViews = new Dictionary<Type, ViewPresenter>();
        /// <summary>
        /// Shown views in stacking order; the last entry is the top. Event dispatch walks it
        /// backwards and canvas order comes from the index.
        /// </summary>
        private List<ViewPresenter> m_arrShowedViews = new List<ViewPresenter>();
        /// <summary>
        /// The topmost view is kept apart from the shown list: it gets Tick and resolution updates
        /// but no input events from this class.
        /// </summary>
        private ViewPresenter m_TopmostView;

        /// <summary>
        /// Screen size captured when the controller is created; Tick compares it to the current
        /// size to detect a resolution change.
        /// </summary>
        private int m_nScreenWidth = Screen.width;
        private int m_nScreenHeight = Screen.height;
        /// <summary>
        /// Raycaster enabled states recorded by DisableUIRaycast, so EnableUIRaycast can restore
        /// each view to how it was.
        /// </summary>
        private Dictionary<ViewPresenter, bool> m_dicViewRaycastState = new Dictionary<ViewPresenter, bool>();
        /// <summary>
        /// Models keyed by view type; access is locked, and a null model is stored when Bind gets
        /// none.
        /// </summary>
        private Dictionary<Type, UIModel> m_arrModels = new Dictionary<Type, UIModel>();
        private bool m_bInited = false;
        /// <summary>
        /// Guards against nested disable or enable calls: only the first DisableUIRaycast records
        /// state, and only the first EnableUIRaycast after it restores it.
        /// </summary>
        private bool m_bUIRaycastEnable = true;
        private OnCommandViewSet m_cbOnCmdViewSet = null;

        public void SetOnCmdViewSet(OnCommandViewSet callback)
        {
            m_cbOnCmdViewSet = callback;
        }

        /// <summary>
        /// Waits until the end of the frame before recording the topmost view and reporting it, so
        /// the callback sees a view whose Show has already run.
        /// </summary>
        IEnumerator InitTopmostViewAsync(ViewPresenter view)
        {
            yield return new WaitForEndOfFrame();
            m_TopmostView = view;
            if (m_TopmostView != null && m_cbOnCmdViewSet != null)
            {
                m_cbOnCmdViewSet(m_TopmostView);
            }
        }

        /// <summary>
        /// Returns false if the type is already bound or the prefab is missing, and true once the
        /// view is registered. A non-topmost view starts inactive; the topmost view is shown at
        /// once.
        /// </summary>
        public bool Bind<T>(string strResName, UIModel model = null) where T : ViewPresenter
        {
            if (m_arrViews.ContainsKey(typeof(T)))
            {
                return false;
            }
            //加载预设
            GameObject prefab = Resources.Load<GameObject>(strResourcesPath + strResName);
            if(prefab == null)
            {
                Debug.LogError("Can't Find " + strResName);
                return false;
            }

            // One instance per bound type; the instance stays for the life of the registry.
            GameObject luaUI = UnityEngine.Object.Instantiate(prefab);
            if (luaUI == null)
            {
                return false;
            }

            // Uses the prefab's own presenter if it has one; otherwise a new component of type T
            // is added to the instance.
            ViewPresenter view = (ViewPresenter)luaUI.GetComponent<T>();
            if (null == view)
            {
                view = (ViewPresenter)luaUI.AddComponent<T>();
            }
            if (null == view)
            {
                return false;
            }
            view.Attach(model);
            // The key is the component's actual type; Add throws if a view of that type is already
            // registered.
            m_arrViews.Add(view.GetType(), view);
            lock (m_arrModels)
            {
                m_arrModels.Add(view.GetType(), model);
            }
            // Bound views stay hidden until ShowView opens them, except the topmost view, which is
            // visible from binding onward.
            if (!view.IsTopmost())
            {
                luaUI.SetActive(false);
            }
            else
            {
                // m_TopmostView is set only at the end of the frame, so this null check sees only
                // a topmost view bound in an earlier frame.
                if (null == m_TopmostView)
                {
                    view.Show(true, ViewType.Topmost);
                    view.StartCoroutine(InitTopmostViewAsync(view));
                }
                else
                {
                    throw new InvalidOperationException("[UIController.Bind] Only one topmost view is supported.");
                }
            }
            return true;
        }
        public bool IsViewVisible<T>() where T : ViewPresenter
        {
            ViewPresenter view = null;
            m_arrViews.TryGetValue(typeof(T), out view);
            // For an unbound type the view is null; Contains then returns false and IsVisible is
            // never called.
            return m_arrShowedViews.Contains(view) && view.IsVisible();
        }
        public ViewPresenter GetView(Type type)
        {
            ViewPresenter view = null;
            m_arrViews.TryGetValue(type, out view);
            return view;
        }
        public T GetView<T>() where T : ViewPresenter
        {
            ViewPresenter view = null;
            m_arrViews.TryGetValue(typeof(T), out view);
            return view as T;
        }
        /// <summary>
        /// Does nothing if no view of type T is bound.
        /// </summary>
        public void SetViewPosition<T>(Vector2 vPos) where T : ViewPresenter
        {
            ViewPresenter view = null;
            m_arrViews.TryGetValue(typeof(T), out view);

            if (view != null)
            {
                view.SetPosition(vPos);
            }
        }
        /// <summary>
        /// Changes to the shown list are deferred to the end of the frame. bUpdate overwrites the
        /// given slot; otherwise the view is appended, or left where it is if already present. Its
        /// canvas order is then set from the resulting number unless FixedOrder is set.
        /// </summary>
        IEnumerator InsertShowedViewAsync(ViewPresenter view,bool bUpdate = false,int nViewIndex = -1)
        {
            yield return new WaitForEndOfFrame();
            if (bUpdate)
            {
                m_arrShowedViews[nViewIndex] = view;
            }
            else
            {
                if (!m_arrShowedViews.Contains(view))
                {
                    m_arrShowedViews.Add(view);
                    // The number used is the new count rather than the index: with three views
                    // shown, appending a fourth passes 4.
                    nViewIndex = m_arrShowedViews.Count;
                }
                else
                {
                    nViewIndex = m_arrShowedViews.IndexOf(view);
                }
            }

            if (!view.FixedOrder)
            {
                view.UpdateCanvasOrder(nViewIndex);
            }
        }

        /// <summary>
        /// The coroutine runs on the view being inserted, so that view's GameObject must be active
        /// for it to start.
        /// </summary>
        void InsertShowedView(ViewPresenter view, bool bUpdate = false, int nViewIndex = -1)
        {
            view.StartCoroutine(InsertShowedViewAsync(view,bUpdate,nViewIndex));
            
        }

        /// <summary>
        /// Returns false for an unbound type, for the topmost view, and for showing a view that is
        /// already in the shown list. Because appending waits until the end of the frame, a view
        /// opened earlier in the same frame is not yet in the list and can pass this check again.
        /// </summary>
        public  bool ShowView(Type type, bool active, ShowManner showManner = ShowManner.OverLapped)
        {
            ViewPresenter view = null;
            m_arrViews.TryGetValue(type, out view);
            // The topmost view is never opened or closed through here.
            if (null == view || view == m_TopmostView)
            {
                return false;
            }
            if (active && m_arrShowedViews.Contains(view))
            {
                return false;
            }
            if (active)
            {
                // With only the two placeholder slots present, Replace would close main or state
                // main, so it is refused.
                if (ShowManner.Replace == showManner && m_arrShowedViews.Count < 3)
                {
                    throw new Exception("YOU can not replace a main or state main window with a normal window.");
                }
                // Covers the manners from OverLapped through Replace. While a popup is on top
                // (above slots 0 and 1), only another popup or a slot manner may open.
                if (ShowManner.OverLapped <= showManner && ShowManner.Replace >= showManner && m_arrShowedViews.Count > 2 && m_arrShowedViews[m_arrShowedViews.Count - 1].IsPopup())
                {
                    throw new Exception("YOU can not open a Replace or OverLapped window on a Popup window");
                }
            }
            // Show runs before the list is updated; closing also runs Show(false) on the view
            // first.
            view.Show(active, FromShowManner(showManner));
            if (active)
            {
                // Manners below OverLapped stand for fixed slots. The manner's numeric value is
                // the slot index: the view in that slot is hidden, then the new view takes the
                // slot.
                if (ShowManner.OverLapped > showManner)
                {
                    int nViewIndex = (int)showManner;
                    ShowView(m_arrShowedViews[nViewIndex].GetType(), false, ShowManner.OverLapped);
                    InsertShowedView(view, true, nViewIndex);
                }
                else if (ShowManner.Popup == showManner)
                {
                    // Only one popup is stacked at a time. If the top entry beyond the two fixed
                    // slots is a popup, it is closed first, which also hides the mask through
                    // RecoverInteractive.
                    int nIndex = m_arrShowedViews.Count - 1;
                    if (nIndex > 1 && m_arrShowedViews[nIndex].IsPopup())
                    {
                        ShowView(m_arrShowedViews[nIndex].GetType(), false, ShowManner.OverLapped);
                        // Opens the mask view above the current stack. Its insertion is deferred,
                        // so the Deactive loop that follows sees only views that were already
                        // shown and never deactivates the mask.
                        DisableInteractive();
                        for (int i = 0; i < m_arrShowedViews.Count; ++i)
                        {
                            m_arrShowedViews[i].Deactive();
                        }
                        InsertShowedView(view);
                    }
                    else
                    {
                        DisableInteractive();
                        for (int i = 0; i < m_arrShowedViews.Count; ++i)
                        {
                            m_arrShowedViews[i].Deactive();
                        }
                        InsertShowedView(view);
                    }
                }
                else
                {
                    // Replace closes the current top view, which is removed from the list
                    // immediately, and then appends the new view.
                    if (ShowManner.Replace == showManner)
                    {
                        ShowView(m_arrShowedViews[m_arrShowedViews.Count - 1].GetType(), false, ShowManner.OverLapped);
                    }
                    InsertShowedView(view);
                }
            }
            else
            {
                // Closing a popup hides the mask; the mask's own close removes it from the list.
                if (view.IsPopup())
                {
                    RecoverInteractive();
                }
                // Main and state-main views are never removed: their slot goes back to the
                // placeholder, and only if this view currently occupies it.
                if (view.IsMain())
                {
                    int index = 0;
                    if (m_arrShowedViews[index] == view)
                    {
                        m_arrShowedViews[index] = EmptyView.View(index);
                    }
                }
                else if (view.IsStateMain())
                {
                    int index = 1;
                    if (m_arrShowedViews[index] == view)
                    {
                        m_arrShowedViews[index] = EmptyView.View(index);
                    }
                }
                else
                {
                    // Other views are removed at once, not deferred. After a popup closes, every
                    // remaining view is reactivated, reversing the Deactive calls made when it
                    // opened.
                    m_arrShowedViews.Remove(view);
                    if (view.IsPopup())
                    {
                        for (int i = 0; i < m_arrShowedViews.Count; ++i)
                        {
                            m_arrShowedViews[i].Active();
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the model stored by Bind for type T, or null when T is unbound or was bound
        /// without a model.
        /// </summary>
        public UIModel GetModel<T>()  where T : ViewPresenter
        {
            lock (m_arrModels)
            {
                UIModel model = null;
                m_arrModels.TryGetValue(typeof(T), out model);
                if (model != null)
                {
                    return model;
                }
            }
            return null;
        }
        /// <summary>
        /// A model of a different class also gives null, because of the as cast.
        /// </summary>
        public S GetModel<T,S>() where T :  ViewPresenter where S : UIModel
        {
            UIModel model = GetModel<T>();
            return model as S;
        }
        /// <summary>
        /// Forwards to whatever occupies slot 0, so with a placeholder there it does nothing.
        /// </summary>
        public void ShowMainView(bool bVisible)
        {
            m_arrShowedViews[0].Show(bVisible, ViewType.Main);
        }
        public void ShowStateMainView(bool bVisible)
        {
            m_arrShowedViews[1].Show(bVisible, ViewType.StateMain);
        }
        /// <summary>
        /// Hides or restores every shown view temporarily through ShowTemporary, without changing
        /// the shown list.
        /// </summary>
        public void EnableUIRender(bool bRender)
        {
            for (int i = 0; i < m_arrShowedViews.Count; ++i)
            {
                m_arrShowedViews[i].ShowTemporary(bRender);
            }
        }
        /// <summary>
        /// Records and switches off the GraphicRaycaster of every view shown at this moment. Views
        /// that have no raycaster are not recorded.
        /// </summary>
        public void DisableUIRaycast()
        {
            if (!m_bUIRaycastEnable)
            {
                return;
            }
            m_bUIRaycastEnable = false;
            // Earlier records are dropped, so only the views shown at the latest disable are
            // restored later.
            m_dicViewRaycastState.Clear();
            for (int i = 0; i < m_arrShowedViews.Count; ++i)
            {
                GraphicRaycaster graphicRaycaster = m_arrShowedViews[i].GetComponent<GraphicRaycaster>();
                bool enable = false;
                if (null != graphicRaycaster)
                {
                    enable = graphicRaycaster.enabled;
                    graphicRaycaster.enabled = false;
                    m_dicViewRaycastState[m_arrShowedViews[i]] = enable;
                }
            }
        }
        /// <summary>
        /// Restores each recorded raycaster to its saved state, so one that was already off stays
        /// off. Views shown after the disable were never touched.
        /// </summary>
        public void EnableUIRaycast()
        {
            if(m_bUIRaycastEnable)
            {
                return;
            }
            m_bUIRaycastEnable = true;
            foreach (KeyValuePair<ViewPresenter, bool> val in m_dicViewRaycastState)
            {
                GraphicRaycaster graphicRaycaster = val.Key.GetComponent<GraphicRaycaster>();
                if (null != graphicRaycaster)
                {
                    graphicRaycaster.enabled = val.Value;
                }
            }
        }
        /// <summary>
        /// The mask view must be bound through Bind; otherwise ShowView returns false and nothing
        /// blocks input.
        /// </summary>
        private void DisableInteractive()
        {
            ShowView(typeof(MaskView), true, ShowManner.OverLapped);
        }
        private void RecoverInteractive()
        {
            ShowView(typeof(MaskView), false, ShowManner.OverLapped);
        }
        /// <summary>
        /// Slot manners map to their view types and Popup to Popup; Topmost, OverLapped, Replace
        /// and any other value give Normal.
        /// </summary>
        private ViewType FromShowManner(ShowManner manner)
        {
            switch (manner)
            {
                case ShowManner.Main:
                    return  ViewType.Main;
                case ShowManner.StateMain:
                    return ViewType.StateMain;
                case ShowManner.Popup:
                    return  ViewType.Popup;
                case ShowManner.Topmost:
                case ShowManner.OverLapped:
                case ShowManner.Replace:
                default:
                    return  ViewType.Normal;
            }
        }
        public void OnRender()
        {
            for (int i = 0; i < m_arrShowedViews.Count; ++i)
            {
                m_arrShowedViews[i].OnRender();
            }
        }

        /// <summary>
        /// Keeps the value EnableUI(true) returns and passes it back in finally, so the earlier UI
        /// drawing state comes back even if a view throws.
        /// </summary>
        public void OnRenderUI()
        {
            bool UIEnabled = GLDraw.EnableUI(true);
            try
            {
                for (int i = 0; i < m_arrShowedViews.Count; ++i)
                {
                    m_arrShowedViews[i].OnRenderUI();
                }
            }
            finally
            {
                GLDraw.EnableUI(UIEnabled);
            }
        }

        /// <summary>
        /// Each frame: ticks shown views and then the topmost view, informs them all of a screen
        /// size change, then pushes changed models into their views.
        /// </summary>
        public void Tick(float deltaTime)
        {
            for (int i = 0; i < m_arrShowedViews.Count; ++i)
            {
                m_arrShowedViews[i].Tick(deltaTime);
            }
            if (m_TopmostView != null)
            {
                m_TopmostView.Tick(deltaTime);
            }
            // The stored size is updated before views are notified, so each new resolution is
            // reported exactly once.
            if (Screen.width != m_nScreenWidth || Screen.height != m_nScreenHeight)
            {
                m_nScreenWidth = Screen.width;
                m_nScreenHeight = Screen.height;
                for (int i = 0; i < m_arrShowedViews.Count; ++i)
                {
                    m_arrShowedViews[i].OnResolutionChanged(m_nScreenWidth, m_nScreenHeight);
                }
                if (m_TopmostView != null)
                {
                    m_TopmostView.OnResolutionChanged(m_nScreenWidth, m_nScreenHeight);
                }
            }

            //刷新
            for (int i = 0; i < m_arrShowedViews.Count; ++i)
            {
                // A view's ApplyModelChanged runs only when its model exists and reports a change.
                if (m_arrShowedViews[i].GetModel() != null && m_arrShowedViews[i].GetModel().IsChanged())
                {
                    m_arrShowedViews[i].ApplyModelChanged();
                }
            }

            if (m_TopmostView != null && m_TopmostView.GetModel() != null && m_TopmostView.GetModel().IsChanged())
            {
                m_TopmostView.ApplyModelChanged();
            }
        }

        /// <summary>
        /// Walks from the top of the stack down. The list is copied first because a handler may
        /// open or close views and change m_arrShowedViews during the loop. A view that consumes
        /// the event, or any popup, ends the walk, so views under a popup never get input.
        /// </summary>
        public bool OnLButtonDown(Vector3 pos)
        {
            List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if (view.OnLButtonDown(pos))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        public bool OnLButtonUp(Vector3 pos)
        {
            List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if (view.OnLButtonUp(pos))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        public bool OnRButtonDown(Vector3 pos)
        {
            List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if(view.OnRButtonDown(pos))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        public bool OnRButtonUp(Vector3 pos)
        {
            List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if (view.OnRButtonUp(pos))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        public bool OnMButtonDown(Vector3 pos)
        {
            List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if(view.OnMButtonDown(pos))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        public bool OnMButtonUp(Vector3 pos)
        {
            List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if (view.OnMButtonUp(pos))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Dispatched top-down in the same way; the topmost view, kept outside the list, never
        /// receives it.
        /// </summary>
        public bool OnMouseMove(Vector3 pos , PressedKey ePressedKey)
        {
            List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if(view.OnMouseMove(pos, ePressedKey))
                {
                    //事件被拦截，立即返回
                    return true;
                }
                if (view.IsPopup())
                { //不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A popup stops scrolling from reaching views below it even when it does not handle the
        /// scroll itself.
        /// </summary>
        public bool OnMouseScroll(float delta)
        {
            List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if (view.OnMouseScroll(delta))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Key events follow the same top-down, popup-blocking order as mouse events; the list copy
        /// keeps the loop valid if a handler closes its own view.
        /// </summary>
        public bool OnKeyDown(KeyCode key, PressedKey KeyStat)
        {
			List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if (view.OnKeyDown(key, KeyStat))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        public bool OnKeyUp(KeyCode key, PressedKey KeyStat)
        {
			List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if (view.OnKeyUp(key, KeyStat))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called for keys that stay held; returns false only when no shown view consumed the key
        /// and no popup was reached.
        /// </summary>
        public bool OnKeyHold(KeyCode key, PressedKey KeyStat)
        {
			List<ViewPresenter> tmpViewList = new List<ViewPresenter>(m_arrShowedViews);
            for (int i = tmpViewList.Count - 1; i > -1; --i)
            {
                ViewPresenter view = tmpViewList[i];
                if (view.OnKeyHold(key, KeyStat))
                {
                    return true;
                }
                if (view.IsPopup())
                {//不接收可穿透的事件
                    return true;
                }
            }
            return false;
        }
    }
}
