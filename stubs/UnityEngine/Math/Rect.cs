// Engine stand-in: UnityEngine.Rect.
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// Read-only here, unlike Unity's Rect, which lets x, y, width and height be set.
        /// </summary>
        public float x => m_XMin;
        public float y => m_YMin;
        public float width => m_Width;
        public float height => m_Height;
        public Vector2 size => new Vector2(m_Width, m_Height);
        public Vector2 center => new Vector2(m_XMin + m_Width * 0.5f, m_YMin + m_Height * 0.5f);
        /// <summary>
        /// Internal and read-only here, unlike Unity's Rect, where xMin and xMax are public and
        /// settable.
        /// </summary>
        internal float xMin => m_XMin;
        internal float xMax => m_XMin + m_Width;
        public float yMin => m_YMin;
        public float yMax => m_YMin + m_Height;

        public Vector2 min
        {
            get
            {
                return new Vector2(m_XMin, m_YMin);
            }
            set
            {
                float xMax = m_XMin + m_Width, yMax = m_YMin + m_Height;
                m_XMin = value.x;
                m_YMin = value.y;
                m_Width = xMax - value.x;
                m_Height = yMax - value.y;
            }
        }

        public Vector2 max
        {
            get
            {
                return new Vector2(m_XMin + m_Width, m_YMin + m_Height);
            }
            set
            {
                m_Width = value.x - m_XMin;
                m_Height = value.y - m_YMin;
            }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

        public bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_XMin, m_YMin, m_Width, m_Height);
        }
    }
}
