// Engine stand-in: the UI canvas; every canvas is screen-space overlay, a root canvas spans the screen in pixels.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public bool pixelPerfect { get; set; }

        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        /// <summary>
        /// Always 1 and not settable in this stub; Unity's scaleFactor can be set.
        /// </summary>
        public float scaleFactor
        {
            get { return 1f; }
        }

        public int sortingOrder { get; set; }

        /// <summary>
        /// Always null and not settable here; in Unity the camera can be set, and
        /// screen-space-camera and world-space canvases use it.
        /// </summary>
        public Camera worldCamera
        {
            get { return null; }
        }

        // The engine drives the RectTransform of each root overlay canvas to cover the screen.
        internal static void DriveRootCanvases()
        {
            foreach (GameObject root in EngineHost.Roots)
            {
                if (root != null)
                {
                    DriveFirstCanvas(root.transform);
                }
            }
        }

        private static void DriveFirstCanvas(Transform t)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            Canvas canvas = ExecuteEvents.Find<Canvas>(t.gameObject);
            if (canvas != null && canvas.enabled)
            {
                canvas.DriveRect();
                return;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                DriveFirstCanvas(t.GetChild(i));
            }
        }

        private void OnEnable()
        {
            if (transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null)
            {
                DriveRect();
            }
        }

        private void DriveRect()
        {
            RectTransform rt = transform as RectTransform ?? ExecuteEvents.Find<RectTransform>(gameObject);
            if (rt == null)
            {
                return;
            }
            float w = Screen.width;
            float h = Screen.height;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(w, h);
            rt.localScale = Vector3.one;
            rt.rotation = Quaternion.identity;
            rt.position = new Vector3(w * 0.5f, h * 0.5f, 0f);
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out local) && rect.rect.Contains(local);
        }

        // Intersects the screen ray (straight into the screen when there is no camera) with the rectangle's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
            {
                return false;
            }
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward)
                : cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 normal = rect.forward;
            float along = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(along) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / along;
            if (distance < 0f)
            {
                return false;
            }
            Vector3 local = rect.worldToLocalMatrix.MultiplyPoint(ray.GetPoint(distance));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
