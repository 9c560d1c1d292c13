// Engine stand-in: UnityEngine.Camera, with real perspective and orthographic projection (nothing is drawn).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private float m_FieldOfView = 60f;
        private float m_NearClipPlane = 0.3f;
        private float m_FarClipPlane = 1000f;
        private bool m_Orthographic;
        private float m_OrthographicSize = 5f;
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        private int m_CullingMask = -1;
        private RenderTexture m_TargetTexture;

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane => m_NearClipPlane;
        public float farClipPlane => m_FarClipPlane;
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // The viewport rect in pixels of the target (the texture, else the screen).
        internal Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                float x0 = Mathf.Clamp01(m_Rect.x), y0 = Mathf.Clamp01(m_Rect.y);
                float x1 = Mathf.Clamp01(m_Rect.x + m_Rect.width), y1 = Mathf.Clamp01(m_Rect.y + m_Rect.height);
                return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
            }
        }

        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        public float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Orthographic)
                {
                    float h = m_OrthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, m_NearClipPlane, m_FarClipPlane);
                }
                return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
            }
        }

        // Camera space looks down -z, as in the engine; scale of the transform is ignored.
        internal Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Transform t = transform;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse;
            }
        }

        public void Render()
        {
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return Project(position, pixelRect);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return Project(position, new Rect(0f, 0f, 1f, 1f));
        }

        private Vector3 Project(Vector3 p, Rect viewport)
        {
            Vector3 ndc;
            if (!(projectionMatrix * worldToCameraMatrix).PerspectivePoint(p, out ndc))
            {
                return Vector3.zero;
            }
            Transform t = transform;
            return new Vector3(viewport.x + (1f + ndc.x) * viewport.width * 0.5f, viewport.y + (1f + ndc.y) * viewport.height * 0.5f,
                Vector3.Dot(p - t.position, t.forward));
        }

        // The point at the screen position, position.z units in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 ndc = new Vector3((position.x - r.x) * 2f / r.width - 1f, (position.y - r.y) * 2f / r.height - 1f, 0.95f);
            Vector3 onPlane;
            if (!(projectionMatrix * worldToCameraMatrix).inverse.PerspectivePoint(ndc, out onPlane))
            {
                return Vector3.zero;
            }
            Transform t = transform;
            Vector3 camPos = t.position, forward = t.forward.normalized;
            Vector3 dir = onPlane - camPos;
            float distToPlane = Vector3.Dot(dir, forward);
            if (System.Math.Abs(distToPlane) < 1E-06f)
            {
                return Vector3.zero;
            }
            if (m_Orthographic)
            {
                return onPlane - forward * (distToPlane - position.z);
            }
            return camPos + dir * (position.z / distToPlane);
        }

        // From the near plane through the screen position.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_NearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_FarClipPlane));
            return new Ray(near, far - near);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
    }
}
