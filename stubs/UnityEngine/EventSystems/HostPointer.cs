// Engine stand-in, host side: the pointer input module; turns the host's mouse state and clicks into UI events.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class HostPointer
    {
        private const float k_DoubleClickTime = 0.3f;

        private static readonly PointerEventData[] s_Pointers = new PointerEventData[3];

        // The object a host click is aimed at, under the pointer for the click's frames.
        private static GameObject s_Clicked;

        // A pointer click on the object, as a mouse makes it over the frames it takes: the pointer moves
        // to the object's centre, then the left button goes down and, a frame later, up. The event
        // system hands the press and the release to the object; the program reads both through Input.
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            // The art's clickable objects are widgets that the press selects, so the program, seeing a
            // selection, leaves the click to the interface; a blank placeholder for one is given a Button.
            GameObject handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (handler != null && handler.IsPlaceholder && handler.Own<Selectable>() == null)
            {
                handler.AddComponent<Button>();
            }
            Canvas.DriveRootCanvases();
            Vector2 pos = ScreenCenter(go, Pointer(0).position);
            s_Clicked = go;
            try
            {
                Input.SetMouse(pos.x, pos.y);
                EngineHost.RunFrames(1);
                Input.SetButton(0, true);
                EngineHost.RunFrames(1);
                Input.SetButton(0, false);
                EngineHost.RunFrames(1);
            }
            finally
            {
                s_Clicked = null;
            }
        }

        public static void Update()
        {
            Canvas.DriveRootCanvases();
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null && eventSystem.currentSelectedGameObject != null)
            {
                BaseEventData selectData = new BaseEventData(eventSystem);
                ExecuteEvents.Execute<IUpdateSelectedHandler>(eventSystem.currentSelectedGameObject, h => h.OnUpdateSelected(selectData));
            }
            Vector3 mouse = Input.mousePosition;
            Vector2 pos = new Vector2(mouse.x, mouse.y);
            GameObject hit = Over(pos);
            for (int button = 0; button < s_Pointers.Length; button++)
            {
                PointerEventData data = Pointer(button);
                data.delta = pos - data.position;
                data.position = pos;
                if (button == 0)
                {
                    MoveTo(data, hit);
                }
                if (Input.GetMouseButtonDown(button))
                {
                    Press(data, hit);
                }
                if (Input.GetMouseButtonUp(button))
                {
                    Release(data, hit);
                }
            }
        }

        // What the pointer is over: the object a host click is aimed at, else what the raycast hits.
        internal static GameObject Over(Vector2 pos)
        {
            return s_Clicked != null ? s_Clicked : Raycast(pos);
        }

        // The topmost raycast-target graphic under the point: root canvases by sortingOrder, then hierarchy draw order.
        // A blank placeholder is passed over: it has no art and no place on the screen.
        internal static GameObject Raycast(Vector2 pos)
        {
            GameObject best = null;
            int bestOrder = int.MinValue;
            foreach (GameObject root in EngineHost.Roots)
            {
                if (root != null)
                {
                    Visit(root.transform, null, null, true, pos, ref best, ref bestOrder);
                }
            }
            return best;
        }

        private static void Visit(Transform t, Canvas canvas, Canvas rootCanvas, bool allowed, Vector2 pos, ref GameObject best, ref int bestOrder)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            Canvas own = ExecuteEvents.Find<Canvas>(go);
            if (own != null && own.enabled)
            {
                canvas = own;
                if (rootCanvas == null)
                {
                    rootCanvas = own;
                }
            }
            GraphicRaycaster raycaster = ExecuteEvents.Find<GraphicRaycaster>(go);
            if (raycaster != null)
            {
                allowed = raycaster.enabled;
            }
            if (canvas != null && allowed)
            {
                Graphic graphic = ExecuteEvents.Find<Graphic>(go);
                if (graphic != null && !go.m_Blank && graphic.isActiveAndEnabled && graphic.raycastTarget && Contains(graphic.rectTransform, pos)
                    && (best == null || rootCanvas.sortingOrder >= bestOrder))
                {
                    best = go;
                    bestOrder = rootCanvas.sortingOrder;
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Visit(t.GetChild(i), canvas, rootCanvas, allowed, pos, ref best, ref bestOrder);
            }
        }

        // Screen-space overlay: world units are pixels, so the world corners span the screen rectangle.
        private static bool Contains(RectTransform rt, Vector2 p)
        {
            if (rt == null)
            {
                return false;
            }
            Vector3[] c = new Vector3[4];
            rt.GetWorldCorners(c);
            float ux = c[1].x - c[0].x, uy = c[1].y - c[0].y;
            float vx = c[3].x - c[0].x, vy = c[3].y - c[0].y;
            float det = vx * uy - vy * ux;
            if (det == 0f)
            {
                return false;
            }
            float px = p.x - c[0].x, py = p.y - c[0].y;
            float s = (px * uy - py * ux) / det;
            float r = (vx * py - vy * px) / det;
            return s >= 0f && s <= 1f && r >= 0f && r <= 1f;
        }

        private static Vector2 ScreenCenter(GameObject go, Vector2 fallback)
        {
            RectTransform rt = go.transform as RectTransform ?? ExecuteEvents.Find<RectTransform>(go);
            if (rt == null)
            {
                return fallback;
            }
            Vector3[] c = new Vector3[4];
            rt.GetWorldCorners(c);
            return new Vector2((c[0].x + c[2].x) * 0.5f, (c[0].y + c[2].y) * 0.5f);
        }

        private static PointerEventData Pointer(int button)
        {
            if (s_Pointers[button] == null)
            {
                s_Pointers[button] = new PointerEventData(EventSystem.current);
                s_Pointers[button].button = (PointerEventData.InputButton)button;
            }
            return s_Pointers[button];
        }

        private static void Press(PointerEventData data, GameObject go)
        {
            data.eligibleForClick = true;
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(null, data);
            }
            GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            }
            float time = Time.time;
            if (pressed != null && pressed == data.lastPress && time - data.clickTime < k_DoubleClickTime)
            {
                data.clickCount++;
            }
            else
            {
                data.clickCount = 1;
            }
            data.clickTime = time;
            data.pointerPress = pressed;
        }

        private static void Release(PointerEventData data, GameObject go)
        {
            GameObject pressed = data.pointerPress;
            ExecuteEvents.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (pressed != null && pressed == clickHandler && data.eligibleForClick)
            {
                ExecuteEvents.Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            }
            data.eligibleForClick = false;
            data.lastPress = pressed;
            data.pointerPress = null;
        }

        // Exit goes to the old object and its parents, enter to the new one and its parents, up to their common parent.
        private static void MoveTo(PointerEventData data, GameObject newEnter)
        {
            GameObject oldEnter = data.pointerEnter;
            if (newEnter == null || oldEnter == null)
            {
                foreach (GameObject h in new List<GameObject>(data.hovered))
                {
                    ExecuteEvents.Execute<IPointerExitHandler>(h, x => x.OnPointerExit(data));
                }
                data.hovered.Clear();
                if (newEnter == null)
                {
                    data.pointerEnter = null;
                    return;
                }
                oldEnter = null;
            }
            if (oldEnter == newEnter)
            {
                return;
            }
            Transform common = CommonRoot(oldEnter, newEnter);
            if (oldEnter != null)
            {
                for (Transform t = oldEnter.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, x => x.OnPointerExit(data));
                    data.hovered.Remove(t.gameObject);
                }
            }
            data.pointerEnter = newEnter;
            for (Transform t = newEnter.transform; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, x => x.OnPointerEnter(data));
                data.hovered.Add(t.gameObject);
            }
        }

        private static Transform CommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            for (Transform ta = a.transform; ta != null; ta = ta.parent)
            {
                for (Transform tb = b.transform; tb != null; tb = tb.parent)
                {
                    if (ta == tb)
                    {
                        return ta;
                    }
                }
            }
            return null;
        }
    }
}
