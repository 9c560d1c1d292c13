/*
 * Keeps a canvas of five layer transforms (main, overlaps, topmost, popup, HUD) and tracks which
 * registered view ids are currently shown in each layer. Views report creation, show, hide and
 * destroy through IObserver.OnNotify: dynamic views are registered by id, shown views are moved
 * into their layer, and in the Main, Topmost and HUD layers a newly shown view hides the others of
 * its type. Views that report before Awake has resolved the layer transforms are queued and
 * handled at the end of Awake. Render, tick and resize walk the layers from main up to HUD, while
 * mouse and key input walk from the top dialog down to main and stop at the first view that
 * consumes it; the view that took a button or key down receives the matching up. The XML region
 * writes views that have a prefab URL to a file and reads such a file into allViewsConfig, which
 * the indexer uses to create views on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using MinoLix.Core.IO;
using MinoLix.Core;

namespace MinoLix.UI
{
    /// <summary>
    /// Owns the layer bookkeeping, the id-to-view registry and the input capture state; all other
    /// members read or update these fields.
    /// </summary>
    public class UIRoot : UIBase, IObserver, IEventProcessor
    {
        /// <summary>
        /// Ids of shown Overlap views in show order, so index 0 is the oldest; render walks the
        /// list forward and input walks it backward.
        /// </summary>
        [ReadOnly, SerializeField]
        List<int> m_Overlaps = new List<int>();
        /// <summary>
        /// Id of the shown Main view; 0 means none, and every per-id walker skips ids below 1.
        /// </summary>
        [ReadOnly, SerializeField]
        int m_Main;
        [ReadOnly, SerializeField]
        int m_Topmost;
        /// <summary>
        /// Stack of shown Popup ids, with the last entry being the top dialog; only the dialogId
        /// property and ProcessViewHide change it.
        /// </summary>
        [ReadOnly, SerializeField]
        List<int> m_Dialogs = new List<int>();
        [ReadOnly, SerializeField]
        int m_HUD;

        private int mainId
        {
            get { return m_Main; }
            set { m_Main = value; }
        }

        private List<int> overlapIds
        {
            get { return m_Overlaps; }
            set { m_Overlaps = value; }
        }

        private int topmostId
        {
            get { return m_Topmost; }
            set { m_Topmost = value; }
        }

        /// <summary>
        /// Reads as the top of the dialog stack, or 0 when it is empty. Writing a value below 1
        /// pops the top, and writing a positive id pushes it unless it is already present, so
        /// showing the same dialog twice never duplicates it.
        /// </summary>
        private int dialogId
        {
            get { return m_Dialogs.Count > 0 ? m_Dialogs.Last() : 0; }
            set
            {
                // Example: with stack [5, 7], writing 0 gives [5]; writing 7 again leaves [5, 7];
                // writing 9 gives [5, 7, 9].
                if (value < 1)
                {
                    if (m_Dialogs.Count > 0)
                        m_Dialogs.RemoveAt(m_Dialogs.Count - 1);
                }
                else if (!m_Dialogs.Contains(value))
                    m_Dialogs.Add(value);
                // The popup mask is active exactly when at least one dialog remains after the
                // write. Removals made directly on m_Dialogs do not reach this code and leave the
                // mask as it was.
                if (m_Dialogs.Count > 0)
                    mask.gameObject.SetActive(true);
                else
                    mask.gameObject.SetActive(false);
            }
        }

        private int hudId
        {
            get { return m_HUD; }
            set { m_HUD = value; }
        }

        private Transform main
        {
            get { return m_mainNode; }
            set { m_mainNode = value; }
        }

        private Transform overlaps
        {
            get { return m_overlapsNode; }
            set { m_overlapsNode = value; }
        }

        private Transform topmost
        {
            get { return m_topmostNode; }
            set { m_topmostNode = value; }
        }

        private Transform popup
        {
            get { return m_popupNode; }
            set { m_popupNode = value; }
        }

        private UIMask mask
        {
            get { return m_maskNode; }
            set { m_maskNode = value; }
        }

        private Transform hud
        {
            get { return m_hudNode; }
            set { m_hudNode = value; }
        }

        [ReadOnly, SerializeField]
        Transform m_mainNode;
        [ReadOnly, SerializeField]
        Transform m_overlapsNode;
        [ReadOnly, SerializeField]
        Transform m_topmostNode;
        [ReadOnly, SerializeField]
        Transform m_popupNode;
        [ReadOnly, SerializeField]
        UIMask m_maskNode;
        [ReadOnly, SerializeField]
        Transform m_hudNode;
        /// <summary>
        /// Registry of views by viewId; render, tick and input look ids up here with the indexer,
        /// which throws if an id in a layer field is not registered.
        /// </summary>
        Dictionary<int, BaseView> m_Views = new Dictionary<int, BaseView>();

        // When we get BaseView::OnCreated, BaseView has already completed the Start
        // So we need to update the static views after Start of UIRoot
        List<BaseView> m_staticViews = new List<BaseView>();

        /// <summary>
        /// Views whose show event arrived while IsValid was false; Awake shows them layer by layer
        /// and then clears the list.
        /// </summary>
        List<BaseView> m_staticShowViews = new List<BaseView>();

        /// <summary>
        /// Last seen canvas pixel size; Tick compares against it to detect a resolution change.
        /// </summary>
        public Vector2 canvasSize { get; private set; } = Vector2.zero;

        public Canvas canvas { get; private set; }

        /// <summary>
        /// Resolves the layers, then processes the views queued before this point. Every queued
        /// static view is first registered and assigned a type, and only then are the queued show
        /// events replayed, because the replay sorts by layer and reads viewType.
        /// </summary>
        private void Awake()
        {
            TSingleton<UIEventHelper>.Instance().Init();
            canvas = GetComponent<Canvas>();
            canvasSize = canvas.pixelRect.size;
            // The layer children must be in this order under the root: main, overlaps, topmost,
            // popup, HUD. The popup layer must hold a child named "mask" carrying a UIMask,
            // otherwise Find or GetComponent fails here.
            main = transform.GetChild(0);
            overlaps = transform.GetChild(1);
            topmost = transform.GetChild(2);
            popup = transform.GetChild(3);
            hud = transform.GetChild(4);
            mask = popup.Find("mask").GetComponent<UIMask>();

            // One bucket per layer, so views are shown layer by layer from main up to HUD,
            // whatever order their show events came in.
            List<BaseView> m = new List<BaseView>();
            List<BaseView> o = new List<BaseView>();
            List<BaseView> t = new List<BaseView>();
            List<BaseView> p = new List<BaseView>();
            List<BaseView> h = new List<BaseView>();
            // initialize the static views
            for (int i = 0; i < m_staticViews.Count; i++)
            {
                BaseView view = m_staticViews[i];
                InitStaticView(view);
            }
            // A single show event object is passed to every replayed show; ProcessViewShow only
            // checks it for null.
            var e = new ViewShowEvent();
            // send show events to visible views
            for (int i = 0; i < m_staticShowViews.Count; i++)
            {
                BaseView view = m_staticShowViews[i];
                // Views of other types, such as Child, fall into no bucket and are not replayed
                // here; the loop in ShowStaticViews shows visible static children itself.
                switch (view.viewType)
                {
                    case ViewType.Main: m.Add(view); break;
                    case ViewType.Overlap: o.Add(view); break;
                    case ViewType.Topmost: t.Add(view); break;
                    case ViewType.Popup: p.Add(view); break;
                    case ViewType.HUD: h.Add(view); break;
                    default: break;
                }
            }

            ShowStaticViews(m, e);
            ShowStaticViews(o, e);
            ShowStaticViews(t, e);
            ShowStaticViews(p, e);
            ShowStaticViews(h, e);

            // Clearing both lists ensures a later Awake or show cannot replay these views again.
            m_staticViews.Clear();
            m_staticShowViews.Clear();
        }

        /// <summary>
        /// Counts how many ancestors a transform has, so the scene root is level 0. Example: UIRoot
        /// &gt; Main layer &gt; view &gt; child gives the child level 3 when UIRoot is itself a
        /// scene root.
        /// </summary>
        public static int ComponentLevel(Transform transform)
        {
            int level = 0;
            Transform parent = transform;
            while (parent.parent != null)
            {
                level += 1;
                parent = parent.parent;
            }

            return level;
        }

        /// <summary>
        /// Shows the views of one layer in hierarchy order, so each later AttachTo moves its view
        /// to last sibling and the resulting sibling order matches the original one.
        /// </summary>
        private void ShowStaticViews(List<BaseView> views, ViewShowEvent e)
        {
            // sort all views according to their sibling index
            views.Sort((left, right) =>
            {
                int l = left.transform.GetSiblingIndex();
                int r = right.transform.GetSiblingIndex();
                return l.CompareTo(r);
            });

            // Each view's visible static children are shown before the view itself.
            for (int i = 0; i < views.Count; i++)
            {
                // Show static children before show the parent
                List<BaseView> children = views[i].staticChildren;
                for (int j = 0; j < children.Count; j++)
                {
                    if (children[j].isVisible)
                        ProcessViewShow(children[j], e);
                }
                ProcessViewShow(views[i], e);
            }
        }

        /// <summary>
        /// Prepares a static view that was found in the scene rather than created from a prefab,
        /// then registers it with the layer it sits under, or turns it into a child of another
        /// view.
        /// </summary>
        private void InitStaticView(BaseView view)
        {
            // Views placed directly under the root belong to no layer; they are logged and
            // destroyed at once.
            if (view.transform.parent == transform)
            {
                StaticLogger.Error("BaseView was added absolutely under UIRoot, remove it...");
                DestroyImmediate(view.gameObject);
                return;
            }
            // An enabled view component on an active object means shown. An active object whose
            // component is disabled is switched to inactive and the component enabled, so
            // "component disabled" in the scene is turned into "object hidden".
            if (!view.gameObject.activeSelf)
                view.enabled = true;
            else
            {
                if (!view.enabled)
                {
                    view.gameObject.SetActive(false);
                    view.enabled = true;
                }
            }
            // The layers are tried in order and the first whose subtree contains the view wins; a
            // view under no layer is left unregistered.
            if (UpdateStaticView(view, main, ViewType.Main))
                return;
            if (UpdateStaticView(view, overlaps, ViewType.Overlap))
                return;
            if (UpdateStaticView(view, topmost, ViewType.Topmost))
                return;
            if (UpdateStaticView(view, popup, ViewType.Popup))
                return;
            if (UpdateStaticView(view, hud, ViewType.HUD))
                return;
        }

        /// <summary>
        /// Only the registries are cleared; the view objects themselves are not touched here.
        /// </summary>
        void OnDestroy()
        {
            m_Views.Clear();
            m_staticViews.Clear();
        }

        /// <summary>
        /// False until Awake has assigned all five layer transforms; show and create events use
        /// this to decide whether to queue.
        /// </summary>
        public bool IsValid()
        {
            return main != null && overlaps != null && topmost != null
                && popup != null && hud != null;
        }

        /// <summary>
        /// Gets or creates the view through the indexer, then shows it with the type from its
        /// configuration; nothing is shown for an id with no configuration.
        /// </summary>
        public void OpenView(int viewid)
        {
            var view = this[viewid];
            ViewConfig config;
            if (allViewsConfig.TryGetValue(viewid, out config))
            {
                view.Show(config.Type(), null);
            }
        }

        /// <summary>
        /// Instantiates a view prefab under the root and returns it hidden. It does not add the
        /// view to m_Views: that happens when the new view's created event reaches
        /// ProcessViewCreated with isDynamic set.
        /// </summary>
        public BaseView CreateView(int id, string prefab)
        {
            // Ids must be positive because 0 marks an empty layer slot, and an id already
            // registered is refused.
            if (id < 1 || m_Views.ContainsKey(id))
            {
                StaticLogger.Error("Invalid View ID " + id);
                return null;
            }

            if (!IsValid())
            {
                StaticLogger.Error("Invalid UIRoot found!");
                return null;
            }

            // Setting id, type and isDynamic on the loaded prefab before Instantiate means the
            // copy is made from an already configured source.
            BaseView tmp = TSingleton<UIResource>.Instance().LoadView(prefab);
            if (null == tmp)
            {
                StaticLogger.Error("Prefab " + prefab + "doesn't contain BaseView!");
                return null;
            }
            InitDynamicView(tmp, id);
            // worldPositionStays is true, so the copy keeps its world placement; it stays directly
            // under the root until a show event attaches it to a layer.
            var gameObj = Instantiate<GameObject>(tmp.gameObject, transform, true);
            if (null == gameObj)
            {
                StaticLogger.Error("Can not instantiate GameObject!");
                return null;
            }
            BaseView view = gameObj.GetComponent<BaseView>();
            view.Hide();
            return view;
        }

        /// <summary>
        /// Returns the registered view for an id, or creates it from allViewsConfig when it is
        /// missing; the result is null when neither exists or creation fails.
        /// </summary>
        public BaseView this[int id]
        {
            get
            {
                BaseView view;
                m_Views.TryGetValue(id, out view);
                ViewConfig viewConfig;
                if (view == null && allViewsConfig.TryGetValue(id, out viewConfig))
                {
                    view = CreateView(id, viewConfig.ViewUrl);
                }
                return view;
            }
        }

        /// <summary>
        /// OnRender
        /// </summary>
        public void OnRender()
        {
            // A missing registry entry or a failing view stops the rest of this frame's render and
            // is logged instead of being thrown to the caller.
            try
            {
                RenderView(mainId);
                for (int i = 0; i < m_Overlaps.Count; i++)
                {
                    RenderView(m_Overlaps[i]);
                }
                RenderView(topmostId);
                for (int i = 0; i < m_Dialogs.Count; i++)
                {
                    RenderView(m_Dialogs[i]);
                }
                RenderView(hudId);
            }
            catch (Exception e)
            {
                StaticLogger.Error("Render error: " + e);
            }
        }

        /// <summary>
        /// Renders one layer view and then its visible children; ids below 1 mean an empty slot and
        /// are skipped.
        /// </summary>
        private void RenderView(int id)
        {
            if (id < 1)
                return;
            var view = m_Views[id];
            view.InternalRender();
            RenderChildren(view);
        }

        /// <summary>
        /// Static children render before dynamic ones, and each list is walked forward. Input
        /// handlers walk these same lists in the opposite order, so whatever renders last is tested
        /// first.
        /// </summary>
        private void RenderChildren(BaseView view)
        {
            var children = view.staticChildren;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].isVisible)
                    children[i].InternalRender();
            }
            children = view.dynamicChildren;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].isVisible)
                    children[i].InternalRender();
            }
        }

        /// <summary>
        /// OnRenderUI
        /// </summary>
        public void OnRenderUI()
        {
            // Same layer order and error handling as OnRender, but calls the UI render pass of
            // each view.
            try
            {
                RenderViewUI(mainId);
                for (int i = 0; i < m_Overlaps.Count; i++)
                {
                    RenderViewUI(m_Overlaps[i]);
                }
                RenderViewUI(topmostId);
                for (int i = 0; i < m_Dialogs.Count; i++)
                {
                    RenderViewUI(m_Dialogs[i]);
                }
                RenderViewUI(hudId);
            }
            catch (Exception e)
            {
                StaticLogger.Error("RenderUI error: " + e);
            }
        }

        /// <summary>
        /// Skips empty slots, then runs the UI render pass on the view and its visible children.
        /// </summary>
        private void RenderViewUI(int id)
        {
            if (id < 1)
                return;
            var view = m_Views[id];
            view.InternalRenderUI();
            RenderChildrenUI(view);
        }

        private void RenderChildrenUI(BaseView view)
        {
            var children = view.staticChildren;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].isVisible)
                    children[i].InternalRenderUI();
            }
            children = view.dynamicChildren;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].isVisible)
                    children[i].InternalRenderUI();
            }
        }

        /// <summary>
        /// Tick
        /// </summary>
        /// <param name="fDeltaTime">elapsed time since the last tick</param>
        public void Tick(float fDeltaTime)
        {
            // Ticks the event helper, then pushes a resolution change to the shown views before
            // updating them, so views see the new size in the same tick.
            try
            {
                TSingleton<UIEventHelper>.Instance().Tick();
                // Example: a window resized from 1280x720 to 1920x1080 makes the sizes differ
                // once; canvasSize is updated, and later ticks compare equal again.
                if (canvas.pixelRect.size != canvasSize)
                {
                    canvasSize = canvas.pixelRect.size;
                    UpdateViewsResolution(canvasSize.x, canvasSize.y);
                }
                TickViews(fDeltaTime);
            }
            catch (Exception e)
            {
                StaticLogger.Error("RenderUI error: " + e);
            }

        }

        /// <summary>
        /// Only views currently shown in a layer slot receive the new size; hidden and merely
        /// registered views do not.
        /// </summary>
        private void UpdateViewsResolution(float width, float height)
        {
            UpdateResolution(mainId, width, height);
            for (int i = 0; i < m_Overlaps.Count; i++)
            {
                UpdateResolution(m_Overlaps[i], width, height);
            }
            UpdateResolution(topmostId, width, height);
            for (int i = 0; i < m_Dialogs.Count; i++)
            {
                UpdateResolution(m_Dialogs[i], width, height);
            }
            UpdateResolution(hudId, width, height);
        }

        /// <summary>
        /// Skips empty slots; children are not visited here, unlike render and tick.
        /// </summary>
        private void UpdateResolution(int id, float width, float height)
        {
            if (id < 1)
                return;
            var view = m_Views[id];
            view.InternalUpdateResolution(width, height);
        }

        /// <summary>
        /// Same bottom-up layer walk as the render passes.
        /// </summary>
        private void TickViews(float fDeltaTime)
        {
            TickView(mainId, fDeltaTime);
            for (int i = 0; i < m_Overlaps.Count; i++)
            {
                TickView(m_Overlaps[i], fDeltaTime);
            }
            TickView(topmostId, fDeltaTime);
            for (int i = 0; i < m_Dialogs.Count; i++)
            {
                TickView(m_Dialogs[i], fDeltaTime);
            }
            TickView(hudId, fDeltaTime);
        }

        /// <summary>
        /// Updates the view, then its visible static and dynamic children.
        /// </summary>
        private void TickView(int id, float fDeltaTime)
        {
            if (id < 1)
                return;
            var view = m_Views[id];
            view.InternalUpdate(fDeltaTime);
            TickChildren(view, fDeltaTime);
        }

        /// <summary>
        /// Hidden children are skipped, so they receive no time updates while hidden.
        /// </summary>
        private void TickChildren(BaseView view, float fDeltaTime)
        {
            var children = view.staticChildren;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].isVisible)
                    children[i].InternalUpdate(fDeltaTime);
            }
            children = view.dynamicChildren;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].isVisible)
                    children[i].InternalUpdate(fDeltaTime);
            }
        }

        /// <summary>
        /// Dispatches by event type: each handler returns false when the as-cast gives null, so
        /// exactly one handler acts on a known event; events from non-view senders are ignored.
        /// </summary>
        void IObserver.OnNotify(object sender, ObservedEvent e)
        {
            var view = sender as BaseView;
            if (null == view || null == e)
                return;
            if (ProcessViewShow(view, e as ViewShowEvent))
                return;
            if (ProcessViewHide(view, e as ViewHideEvent))
                return;
            if (ProcessViewCreated(view, e as ViewCreatedEvent))
                return;
            ProcessViewDestroyed(view, e as ViewDestroyEvent);
        }

        /// <summary>
        /// Drops the view from the registry only; any layer field or stack that still holds its id
        /// is left as it was.
        /// </summary>
        private bool ProcessViewDestroyed(BaseView view, ViewDestroyEvent viewDestroy)
        {
            if (null == viewDestroy)
                return false;
            m_Views.Remove(view.viewId);
            return true;
        }

        /// <summary>
        /// Clears the layer slot the view occupied; Child and other types are accepted without
        /// bookkeeping.
        /// </summary>
        private bool ProcessViewHide(BaseView view, ViewHideEvent viewHide)
        {
            if (null == viewHide)
                return false;
            // Main, Topmost and HUD are reset to 0 regardless of which view currently holds the
            // slot.
            switch (view.viewType)
            {
                case ViewType.Main:
                    mainId = 0;
                    break;
                case ViewType.Overlap:
                    overlapIds.Remove(view.viewId);
                    break;
                case ViewType.Topmost:
                    topmostId = 0;
                    break;
                case ViewType.Popup:
                    // The hidden dialog is popped when it is on top; otherwise only its own id is
                    // removed from the stack.
                    if (dialogId == view.viewId)
                        dialogId = 0;
                    else
                        m_Dialogs.Remove(view.viewId);
                    // The new top dialog is raised to the front of the popup layer so it draws
                    // above the other dialogs.
                    if (dialogId > 0)
                        m_Views[dialogId].transform.SetAsLastSibling();
                    break;
                case ViewType.HUD:
                    hudId = 0;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Records the view in its layer slot and moves it into that layer. Before Awake, the event
        /// is only queued.
        /// </summary>
        private bool ProcessViewShow(BaseView view, ViewShowEvent viewShow)
        {
            if (null == viewShow)
                return false;
            if (!IsValid())
            {
                m_staticShowViews.Add(view);
                return true;
            }

            // Hiding happens before the slot is overwritten; for Main, Topmost and HUD, this
            // leaves at most one shown view of the type.
            HideViews(view);
            switch (view.viewType)
            {
                // Child views are placed under their owning view's transform, not under a layer.
                case ViewType.Child:
                    AttachTo(view, view.parent.transform);
                    break;
                case ViewType.Main:
                    mainId = view.viewId;
                    AttachTo(view, main);
                    break;
                case ViewType.Overlap:
                    overlapIds.Add(view.viewId);
                    AttachTo(view, overlaps);
                    break;
                case ViewType.Topmost:
                    topmostId = view.viewId;
                    AttachTo(view, topmost);
                    break;
                // The mask is moved to the front first and then the dialog is attached after it,
                // so the mask sits directly behind the newest dialog.
                case ViewType.Popup:
                    dialogId = view.viewId;
                    mask.transform.SetAsLastSibling();
                    AttachTo(view, popup);
                    break;
                case ViewType.HUD:
                    hudId = view.viewId;
                    AttachTo(view, hud);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Reparents while keeping world placement, and makes the view the last sibling so it draws
        /// above its siblings.
        /// </summary>
        private void AttachTo(BaseView view, Transform parent)
        {
            view.transform.SetParent(parent, true);
            view.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Hides every other registered view of the same type. Overlap and Popup layers may show
        /// several views at once and are skipped.
        /// </summary>
        private void HideViews(BaseView view)
        {
            if (IsMultiView(view.viewType))
                return;
            var iter = m_Views.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Value.viewType == view.viewType
                    && iter.Current.Value != view)
                {
                    iter.Current.Value.Hide();
                }
            }
        }

        /// <summary>
        /// True for the two layer types that keep lists of ids rather than one slot.
        /// </summary>
        private bool IsMultiView(ViewType type)
        {
            return ViewType.Overlap == type || ViewType.Popup == type;
        }

        /// <summary>
        /// Dynamic views are registered at once. Static views are queued until Awake when the
        /// layers are not resolved yet, otherwise prepared immediately.
        /// </summary>
        private bool ProcessViewCreated(BaseView view, ViewCreatedEvent viewCreated)
        {
            if (null == viewCreated)
                return false;

            // Dictionary.Add throws on a duplicate id; CreateView already refuses ids that are
            // registered.
            if (view.isDynamic)
            {
                m_Views.Add(view.viewId, view);
            }
            else if (!IsValid())
            {
                m_staticViews.Add(view);
            }
            else
                InitStaticView(view);
            return true;
        }

        /// <summary>
        /// Returns whether the view lies anywhere under this layer. A direct child of the layer is
        /// registered with the layer's type; a deeper view becomes a child of the view above it.
        /// Either way the caller stops trying further layers.
        /// </summary>
        private bool UpdateStaticView(BaseView view, Transform parent, ViewType type)
        {
            bool contain = view.transform.IsChildOf(parent);
            if (contain)
            {
                if (view.transform.parent == parent)
                {
                    view.viewType = type;
                    m_Views.Add(view.viewId, view);
                    // Static children are ordered by depth and then by sibling index. Example: two
                    // children at level 4 with sibling indexes 2 and 0 sort as index 0 then 2, and
                    // both come before any level 5 child.
                    view.staticChildren.Sort((left, right) =>
                    {
                        int l = ComponentLevel(left.transform);
                        int r = ComponentLevel(right.transform);
                        if (l == r)
                        {
                            int x = left.transform.GetSiblingIndex();
                            int y = right.transform.GetSiblingIndex();
                            return x.CompareTo(y);
                        }
                        return l.CompareTo(r);
                    });
                    return contain;
                }
                // Nested views are not registered in m_Views; they are reached only through their
                // owner's child lists.
                MakeStaticChild(view);
            }
            return contain;
        }

        /// <summary>
        /// Stops the nested view's events from reaching this root and marks it as a child.
        /// </summary>
        private void MakeStaticChild(BaseView view)
        {
            view.RemoveObserver(this);
            // The parent is the BaseView on the immediate transform parent, so the nested view's
            // object must sit directly under a view's object.
            view.parent = view.transform.parent.GetComponent<BaseView>();
            view.viewType = ViewType.Child;
        }

        /// <summary>
        /// Dynamic views start as Overlap with no parent, and isDynamic routes their created event
        /// to direct registration.
        /// </summary>
        private void InitDynamicView(BaseView view, int id)
        {
            view.viewId = id;
            view.viewType = ViewType.Overlap;
            view.parent = null;
            view.isDynamic = true;
        }

        /// <summary>
        /// Subscribes this root to a view's events; null is ignored.
        /// </summary>
        private void PreprocessView(BaseView view)
        {
            if (view != null)
                view.AddObserver(this);
        }

        /// <summary>
        /// Sends a press to one view only when the point hits it. Button 0, 1 and 2 map to left,
        /// right and middle, and any other button is refused.
        /// </summary>
        private bool ProcessViewMouseDown(BaseView view, int mouseId, Vector3 pos)
        {
            if (!view.PointTest(pos))
                return false;
            switch (mouseId)
            {
                case 0:
                    return view.InternalLButtonDown(pos);
                case 1:
                    return view.InternalRButtonDown(pos);
                case 2:
                    return view.InternalMButtonDown(pos);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Tests one layer view top-most first: dynamic children from last to first, then static
        /// children from last to first, then the view itself. Returns the view that consumed the
        /// press, or null.
        /// </summary>
        private BaseView ProcessViewMouseDown(int id, int mouseId, Vector3 pos)
        {
            if (id < 1)
                return null;
            var view = m_Views[id];
            var children = view.dynamicChildren;
            for (int i = children.Count - 1; i > -1; i--)
            {
                if (children[i].isVisible && ProcessViewMouseDown(children[i], mouseId, pos))
                {
                    return children[i];
                }
            }
            children = view.staticChildren;
            for (int i = children.Count - 1; i > -1; i--)
            {
                if (children[i].isVisible && ProcessViewMouseDown(children[i], mouseId, pos))
                {
                    return children[i];
                }
            }
            if (ProcessViewMouseDown(view, mouseId, pos))
                return view;
            return null;
        }

        /// <summary>
        /// Walks the layers from the top down and stops at the first view that takes the press.
        /// </summary>
        private void ProcessViewMouseDown(int mouseId, Vector3 pos, out BaseView view)
        {
            view = ProcessViewMouseDown(dialogId, mouseId, pos);
            // While any dialog is open, a press the dialog does not take is not passed to lower
            // layers; the HUD is never tested.
            if (view != null || dialogId > 0)
                return;
            view = ProcessViewMouseDown(topmostId, mouseId, pos);
            if (view != null)
                return;
            // The newest overlap is tested first, matching the render order where it draws last.
            for (int i = overlapIds.Count - 1; i > -1; i--)
            {
                view = ProcessViewMouseDown(overlapIds[i], mouseId, pos);
                if (view != null)
                    return;
            }
            view = ProcessViewMouseDown(mainId, mouseId, pos);
        }

        /// <summary>
        /// View that accepted the last left press; it receives the release even if the pointer has
        /// moved off it.
        /// </summary>
        BaseView mouseLeft { get; set; } = null;
        public bool OnLButtonDown(Vector3 pos)
        {
            ProcessViewMouseDown(0, pos, out BaseView view);
            mouseLeft = view;
            return mouseLeft != null;
        }

        /// <summary>
        /// Release goes only to the captured view, and the capture is cleared whether or not it
        /// handled it.
        /// </summary>
        public bool OnLButtonUp(Vector3 pos)
        {
            bool ret = false;
            if (mouseLeft != null)
            {
                ret = mouseLeft.InternalLButtonUp(pos);
            }
            mouseLeft = null;
            return ret;
        }

        BaseView mouseRight { get; set; } = null;
        public bool OnRButtonDown(Vector3 pos)
        {
            ProcessViewMouseDown(1, pos, out BaseView view);
            mouseRight = view;
            return mouseRight != null;
        }

        public bool OnRButtonUp(Vector3 pos)
        {
            bool ret = false;
            if (mouseRight != null)
            {
                ret = mouseRight.InternalRButtonUp(pos);
            }
            mouseRight = null;
            return ret;
        }

        /// <summary>
        /// Same top-most-first order as a press, but without a hit test: each visible view decides
        /// in InternalMouseMove whether it takes the move.
        /// </summary>
        private bool ProcessMouseMove(int id, Vector3 pos, PressedKey ePressedKey)
        {
            if (id < 1)
                return false;
            var view = m_Views[id];
            var children = view.dynamicChildren;
            for (int i = children.Count - 1; i > -1; i--)
            {
                if (children[i].isVisible && children[i].InternalMouseMove(pos, ePressedKey))
                {
                    return true;
                }
            }
            children = view.staticChildren;
            for (int i = children.Count - 1; i > -1; i--)
            {
                if (children[i].isVisible && children[i].InternalMouseMove(pos, ePressedKey))
                {
                    return true;
                }
            }
            return view.InternalMouseMove(pos, ePressedKey);
        }

        /// <summary>
        /// OnMouseMove
        /// </summary>
        public bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // Unlike presses, a move the dialog does not consume continues to lower layers.
            if (ProcessMouseMove(dialogId, pos, ePressedKey))
                return true;
            if (ProcessMouseMove(topmostId, pos, ePressedKey))
                return true;
            for (int i = overlapIds.Count - 1; i > -1; i--)
            {
                if (ProcessMouseMove(overlapIds[i], pos, ePressedKey))
                    return true;
            }
            if (ProcessMouseMove(mainId, pos, ePressedKey))
                return true;
            return false;
        }

        /// <summary>
        /// Middle-button capture, used the same way as the left and right captures.
        /// </summary>
        BaseView mousemMid { get; set; } = null;

        public bool OnMButtonDown(Vector3 pos)
        {
            ProcessViewMouseDown(2, pos, out BaseView view);
            mousemMid = view;
            return mousemMid != null;
        }

        public bool OnMButtonUp(Vector3 pos)
        {
            bool ret = false;
            if (mousemMid != null)
            {
                ret = mousemMid.InternalMButtonUp(pos);
            }
            mousemMid = null;
            return ret;
        }

        /// <summary>
        /// Scroll follows the same child-then-view order as moves, with no hit test.
        /// </summary>
        private bool ProcessMouseScroll(int id, float delta)
        {
            if (id < 1)
                return false;

            var view = m_Views[id];
            var children = view.dynamicChildren;
            for (int i = children.Count - 1; i > -1; i--)
            {
                if (children[i].isVisible && children[i].InternalMouseScroll(delta))
                {
                    return true;
                }
            }
            children = view.staticChildren;
            for (int i = children.Count - 1; i > -1; i--)
            {
                if (children[i].isVisible && children[i].InternalMouseScroll(delta))
                {
                    return true;
                }
            }
            return view.InternalMouseScroll(delta);
        }

        /// <summary>
        /// OnMouseScroll
        /// </summary>
        public bool OnMouseScroll(float delta)
        {
            // Dialog, topmost, overlaps newest first, then main; the first consumer stops the
            // walk.
            if (ProcessMouseScroll(dialogId, delta))
                return true;
            if (ProcessMouseScroll(topmostId, delta))
                return true;
            for (int i = overlapIds.Count - 1; i > -1; i--)
            {
                if (ProcessMouseScroll(overlapIds[i], delta))
                    return true;
            }
            if (ProcessMouseScroll(mainId, delta))
                return true;
            return false;
        }

        /// <summary>
        /// Offers a key to one layer view top-most first and returns the view that consumed it, or
        /// null.
        /// </summary>
        private BaseView ProcessKeyDown(int id, KeyCode key, PressedKey eKeyStat)
        {
            if (id < 1)
                return null;
            var view = m_Views[id];
            var children = view.dynamicChildren;
            for (int i = children.Count - 1; i > -1; i--)
            {
                if (children[i].isVisible && children[i].InternalKeyDown(key, eKeyStat))
                {
                    return children[i];
                }
            }
            children = view.staticChildren;
            for (int i = children.Count - 1; i > -1; i--)
            {
                if (children[i].isVisible && children[i].InternalKeyDown(key, eKeyStat))
                {
                    return children[i];
                }
            }
            if (view.InternalKeyDown(key, eKeyStat))
                return view;
            return null;
        }


        /// <summary>
        /// View that consumed the last key down; hold and up events go only to it. A new key down
        /// replaces it even while another key is still held.
        /// </summary>
        BaseView keyView { get; set; } = null;
        /// <summary>
        /// OnKeyDown
        /// </summary>
        public bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Layer order matches the mouse handlers, and keyView ends up null when no view takes
            // the key.
            keyView = ProcessKeyDown(dialogId, key, eKeyStat);
            if (keyView != null)
                return true;
            keyView = ProcessKeyDown(topmostId, key, eKeyStat);
            if (keyView != null)
                return true;
            for (int i = overlapIds.Count - 1; i > -1; i--)
            {
                keyView = ProcessKeyDown(overlapIds[i], key, eKeyStat);
                if (keyView != null)
                    return true;
            }
            keyView = ProcessKeyDown(mainId, key, eKeyStat);
            if (keyView != null)
                return true;
            return false;
        }

        /// <summary>
        /// Up goes to the captured view, then the capture is cleared.
        /// </summary>
        public bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            bool ret = false;
            if (keyView != null)
            {
                ret = keyView.InternalKeyUp(key, eKeyStat);
            }
            keyView = null;
            return ret;
        }

        /// <summary>
        /// Hold does not clear the capture; only OnKeyUp does.
        /// </summary>
        public bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (keyView != null)
                return keyView.InternalKeyHold(key, eKeyStat);
            return false;
        }

        #region XML
        /// <summary>
        /// Writes an XML file with a Root element holding the root prefab URL and a Views list
        /// built from the five layers in order.
        /// </summary>
        internal void WriteToXml(string path)
        {

            var m_doc = new XmlDocument();

            // The third argument is the standalone value; an empty string leaves the attribute out
            // of the declaration.
            XmlNode node = m_doc.CreateXmlDeclaration("1.0", "utf-8", "");
            m_doc.AppendChild(node);
            var root = m_doc.CreateNode(XmlNodeType.Element, "Root", null);
            m_doc.AppendChild(root);
            {
                var comment =
                    m_doc.CreateComment("UIRoot预制体在Resources下的相对路径, 或者assetbundle在服务器上的地址，支持空，则动态创建为空时将不使用所有静态界面配置");
                root.AppendChild(comment);
                var nodeURL = m_doc.CreateNode(XmlNodeType.Element, "UIRootURL", null);
                root.AppendChild(nodeURL);
                nodeURL.InnerText = prefabUrl;
            }
            {
                AddComment(root, "动态界面配置，存在预制体路径的界面视为动态的");
                var nodeViews = m_doc.CreateNode(XmlNodeType.Element, "Views", null);
                root.AppendChild(nodeViews);
                WriteViews(nodeViews, main, ViewType.Main);
                WriteViews(nodeViews, overlaps, ViewType.Overlap);
                WriteViews(nodeViews, topmost, ViewType.Topmost);
                WriteViews(nodeViews, popup, ViewType.Popup);
                WriteViews(nodeViews, hud, ViewType.HUD);
            }

            m_doc.Save(path);
        }

        /// <summary>
        /// GetComponentsInChildren with true includes inactive objects, so hidden views and nested
        /// views are written too. Only views with a non-empty prefab URL are written, which is what
        /// marks them as dynamic in the file.
        /// </summary>
        private void WriteViews(XmlNode nodeViews, Transform parent, ViewType viewType)
        {
            BaseView[] views = parent.GetComponentsInChildren<BaseView>(true);
            for (int i = 0; i < views.Length; i++)
            {
                if (!string.IsNullOrEmpty(views[i].prefabUrl))
                {
                    var nodeView = nodeViews.OwnerDocument.CreateNode(XmlNodeType.Element, "View", null);
                    nodeViews.AppendChild(nodeView);
                    WriteView(nodeView, views[i], viewType);
                }
            }
        }

        /// <summary>
        /// Writes Class, URL, ID, Name and Background in this order; InitViewsConfig and CreateView
        /// read them by element name.
        /// </summary>
        private void WriteView(XmlNode nodeView, BaseView view, ViewType viewType)
        {
            WriteViewClass(nodeView, view);
            WriteViewURL(nodeView, view);
            WriteViewID(nodeView, view);
            WriteViewName(nodeView, view);
            WriteBackground(nodeView, view);

        }

        private void WriteViewClass(XmlNode nodeView, BaseView view)
        {
            AddComment(nodeView, "BaseView 或其 派生类，必须包含完整的命名空间");
            AddValueNode(nodeView, "Class", view.GetType().ToString());
        }

        private void WriteViewURL(XmlNode nodeView, BaseView view)
        {
            AddComment(nodeView, "为预制体在Resources下的相对路径, 或者assetbundle在服务器上的地址, 不能为空");
            AddValueNode(nodeView, "URL", view.prefabUrl);
        }

        private void WriteViewID(XmlNode nodeView, BaseView view)
        {
            AddComment(nodeView, "界面ID，不得重复，必须大于0，也不得与 UIRoot 中的静态界面id重复，否则无法创建");
            AddValueNode(nodeView, "ID", view.viewId.ToString());
        }

        private void WriteViewName(XmlNode nodeView, BaseView view)
        {
            AddComment(nodeView, "界面名字，作为gameObject的名字");
            AddValueNode(nodeView, "Name", view.name);
        }

        /// <summary>
        /// Flags are written as 1 or 0. Size and Position are written only when the view is not
        /// fullscreen, and ApplyBackground reads them only in that case.
        /// </summary>
        private void WriteBackground(XmlNode nodeView, BaseView view)
        {
            AddComment(nodeView, "背景动态设置，针对 UIMask，非必须，有则设置，无则不管");
            var nodeBg = AddNode(nodeView, "Background");
            AddComment(nodeBg, "是否挡住界面后的操作");
            AddValueNode(nodeBg, "Mask", (view.maskEnabled ? 1 : 0).ToString());
            AddComment(nodeBg, "全屏设置，1和0");
            AddValueNode(nodeBg, "Fullscreen", (view.fullscreen ? 1 : 0).ToString());
            if (!view.fullscreen)
            {
                AddVectorNode(nodeBg, "Size", view.size, "非全屏时有效的窗口大小, fullscreen为0时有效");
                AddVectorNode(nodeBg, "Position", view.position, "非全屏时有效的窗口位置，世界位置，fullscreen为0时有效");
            }
            var nodeColor = AddNode(nodeBg, "Color");
            AddComment(nodeColor, "动态设置背景色");
            AddValueNode(nodeColor, "r", view.bgColor.r.ToString());
            AddValueNode(nodeColor, "g", view.bgColor.g.ToString());
            AddValueNode(nodeColor, "b", view.bgColor.b.ToString());
            AddValueNode(nodeColor, "a", view.bgColor.a.ToString());
        }

        /// <summary>
        /// Creates the comment through the owner document, because XML nodes can only be appended
        /// to the document that created them.
        /// </summary>
        private void AddComment(XmlNode node, string comment)
        {
            var xmlComment = node.OwnerDocument.CreateComment(comment);
            node.AppendChild(xmlComment);
        }

        private void AddValueNode(XmlNode node, string name, string value)
        {
            var temp = AddNode(node, name);
            temp.InnerText = value;
        }

        private XmlNode AddNode(XmlNode node, string name)
        {
            var temp = node.OwnerDocument.CreateNode(XmlNodeType.Element, name, null);
            node.AppendChild(temp);
            return temp;
        }

        /// <summary>
        /// Writes x and y with two decimals, so 100.5 becomes "100.50"; any third component of the
        /// value is not stored.
        /// </summary>
        private void AddVectorNode(XmlNode node, string name, Vector2 value, string comment)
        {
            var temp = AddNode(node, name);
            AddComment(temp, comment);
            AddValueNode(temp, "x", value.x.ToString("f2"));
            AddValueNode(temp, "y", value.y.ToString("f2"));
        }

        /// <summary>
        /// Loads the view configuration from the direct View children of the given node; views are
        /// not created here but on demand through the indexer.
        /// </summary>
        internal void InitFromXml(XmlNode nodeViews)
        {
            // SelectNodes with a bare name matches direct children only, so View elements nested
            // deeper are not read.
            var nodeViewList = nodeViews.SelectNodes("View");
            if (nodeViewList == null)
                return;
            InitViewsConfig(nodeViewList);

            // 因为 UIRoot 还没有 Start，此时创建 BaseView 后 OnCreated 到 processevent 也是在 Start 之前
            // 所以所有 dynamic 的界面我们全部改为 create 时将 BaseView 保存，之后再动态创建。大概这样解决顺序问题
        }

        /// <summary>
        /// Creates one view from a View element and checks it step by step: non-empty URL, a prefab
        /// that loads as a BaseView, a Class that equals the view's full type name, and a positive
        /// ID. Each failed step is logged and stops creation.
        /// </summary>
        private void CreateView(XmlNode nodeView)
        {
            var nodeURL = nodeView.SelectSingleNode("URL");
            if (nodeURL == null || string.IsNullOrEmpty(nodeURL.InnerText))
            {
                StaticLogger.Error("Null View URL.");
                return;
            }

            BaseView view = TSingleton<UIResource>.Instance().LoadView(nodeURL.InnerText);
            if (null == view)
            {
                StaticLogger.Error("Invalid View URL.");
                return;
            }

            var nodeClass = nodeView.SelectSingleNode("Class");
            if (nodeClass == null || string.IsNullOrEmpty(nodeClass.InnerText))
            {
                StaticLogger.Error("Invalid View class.");
                return;
            }

            // GetType().ToString() gives the namespace-qualified type name, so the Class text must
            // include the namespace.
            if (view.GetType().ToString() != nodeClass.InnerText)
            {
                StaticLogger.Error("Incompatible view class and url.");
                return;
            }

            var nodeId = nodeView.SelectSingleNode("ID");
            if (nodeId == null || !int.TryParse(nodeId.InnerText, out int id) || id < 1)
            {
                StaticLogger.Error("Invalid view id.");
                return;
            }

            // The prefab is loaded again by CreateView, which also refuses ids that are already
            // registered.
            BaseView dynamic = CreateView(id, nodeURL.InnerText);
            if (null == dynamic)
            {
                StaticLogger.Error("Can not create view with url {0} and id {1}", nodeURL.InnerText, id);
                return;
            }

            var nodeName = nodeView.SelectSingleNode("Name");
            if (nodeName != null && !string.IsNullOrEmpty(nodeName.InnerText))
                dynamic.name = nodeName.InnerText;
            var nodeBg = nodeView.SelectSingleNode("Background");
            if (nodeBg != null)
                ApplyBackground(nodeBg, dynamic);


        }

        /// <summary>
        /// Applies background settings to a view. Each value overrides the view's current one only
        /// when it is present and parses; unreadable values leave the old setting.
        /// </summary>
        private void ApplyBackground(XmlNode node, BaseView view)
        {
            var nodeMask = node.SelectSingleNode("Mask");
            if (nodeMask != null && int.TryParse(nodeMask.InnerText, out int mask))
            {
                view.maskEnabled = mask != 0;
            }
            var nodeFullScreen = node.SelectSingleNode("Fullscreen");
            if (nodeFullScreen != null && int.TryParse(nodeFullScreen.InnerText, out int fullscreen))
            {
                view.fullscreen = fullscreen != 0;
            }
            // This check reads fullscreen after the Fullscreen element was applied, so a file
            // setting fullscreen to 0 enables the Size and Position reads.
            if (!view.fullscreen)
            {
                if (ReadVector2(node, "Size", out Vector2 vecSize))
                {
                    view.size = vecSize;
                }
                if (ReadVector2(node, "Position", out Vector2 vecPos))
                {
                    view.position = vecPos;
                }
            }
            var nodeBgColor = node.SelectSingleNode("Color");
            if (nodeBgColor != null)
            {
                var nodeRed = nodeBgColor.SelectSingleNode("r");
                var nodeGreen = nodeBgColor.SelectSingleNode("g");
                var nodeBlue = nodeBgColor.SelectSingleNode("b");
                var nodeAlpha = nodeBgColor.SelectSingleNode("a");
                // All four channels must be present and parse, or the colour is left unchanged;
                // parsing uses the current culture.
                if (nodeRed != null && float.TryParse(nodeRed.InnerText, out float r) &&
                    nodeGreen != null && float.TryParse(nodeGreen.InnerText, out float g) &&
                    nodeBlue != null && float.TryParse(nodeBlue.InnerText, out float b) &&
                    nodeAlpha != null && float.TryParse(nodeAlpha.InnerText, out float a))
                {
                    view.bgColor = new Color(r, g, b, a);
                }
            }
        }

        /// <summary>
        /// Reads a named element with x and y children. It returns false and a zero vector when the
        /// element or either component is missing or does not parse.
        /// </summary>
        private bool ReadVector2(XmlNode parent, string name, out Vector2 dest)
        {
            dest = Vector2.zero;
            var node = parent.SelectSingleNode(name);
            if (null == node)
                return false;
            var nX = node.SelectSingleNode("x");
            var nY = node.SelectSingleNode("y");
            if (nX == null || nY == null || !float.TryParse(nX.InnerText, out float x) || !float.TryParse(nY.InnerText, out float y))
            {
                return false;
            }
            dest = new Vector2(x, y);
            return true;
        }

        /// <summary>
        /// allViewsConfig created from xml configuration file, it contanis all views defined there, including
        /// static views and dynamic views, However, static views will not be changed since their configurations are
        /// defined in the UIRoot prefab.
        /// </summary>
        public Dictionary<int, ViewConfig> allViewsConfig = new Dictionary<int, ViewConfig>();

        /// <summary>
        /// Rebuilds allViewsConfig from the View elements. The URL, Class, ID and Name elements are
        /// read without a null check, so each View element needs all four.
        /// </summary>
        private void InitViewsConfig(XmlNodeList views)
        {
            allViewsConfig.Clear();
            foreach (XmlNode nodeView in views)
            {
                ViewConfig viewConfig = new ViewConfig();
                var nodeURL = nodeView.SelectSingleNode("URL");
                viewConfig.ViewUrl = nodeURL.InnerText;

                var nodeClass = nodeView.SelectSingleNode("Class");
                viewConfig.ClassName = nodeClass.InnerText;

                var nodeID = nodeView.SelectSingleNode("ID");
                // When the ID text does not parse, ViewId keeps whatever value ViewConfig starts
                // with.
                if(int.TryParse(nodeID.InnerText, out int id))
                {
                    viewConfig.ViewId = id;
                }

                var nodeName = nodeView.SelectSingleNode("Name");
                viewConfig.ViewName = nodeName.InnerText;
                var nodeBg = nodeView.SelectSingleNode("Background");
                if (nodeBg != null)
                {
                    viewConfig.Background = new ViewBackground();
                    var nodeMask = nodeBg.SelectSingleNode("Mask");
                    if (nodeMask != null && int.TryParse(nodeMask.InnerText, out int mask))
                    {
                        viewConfig.Background.Mask = mask;
                    }
                    var nodeFullScreen = nodeBg.SelectSingleNode("Fullscreen");
                    if (nodeFullScreen != null && int.TryParse(nodeFullScreen.InnerText, out int fullscreen))
                    {
                        viewConfig.Background.Fullscreen = fullscreen;
                    }

                    var nodeBgColor = nodeBg.SelectSingleNode("Color");
                    if (nodeBgColor != null)
                    {
                        var nodeRed = nodeBgColor.SelectSingleNode("r");
                        var nodeGreen = nodeBgColor.SelectSingleNode("g");
                        var nodeBlue = nodeBgColor.SelectSingleNode("b");
                        var nodeAlpha = nodeBgColor.SelectSingleNode("a");
                        if (nodeRed != null && float.TryParse(nodeRed.InnerText, out float r) &&
                         nodeGreen != null && float.TryParse(nodeGreen.InnerText, out float g) &&
                         nodeBlue != null && float.TryParse(nodeBlue.InnerText, out float b) &&
                         nodeAlpha != null && float.TryParse(nodeAlpha.InnerText, out float a))
                        {
                            viewConfig.Background.BackgroundColor = new Color(r, g, b, a);
                        }
                    }
                }

                // Dictionary.Add throws on a repeated id, so two View elements with the same ID
                // stop the load at the second one.
                allViewsConfig.Add(viewConfig.ViewId, viewConfig);
            }
        }
        #endregion
    }
}
