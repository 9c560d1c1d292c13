/*
 * Drives a mask panel built from a RectTransform and a background Image, switching it between
 * stretching over its parent and a fixed box. A cached size and world position, kept current by
 * the position and size setters, is what leaving fullscreen restores. Awake finds the components,
 * then replays both serialized flags through their setters, so other members expect Awake to have
 * run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;


namespace MinoLix.UI
{
    [ScriptOrder(-1)]
    public class UIMask : MonoBehaviour
    {
        Canvas canvas { get; set; }

        /// <summary>
        /// Needs a Canvas on the hierarchy root; without one canvas is null and this throws.
        /// </summary>
        public Vector2 canvasSize { get { return new Vector2(canvas.pixelRect.width, canvas.pixelRect.height); } }
        /// <summary>
        /// In fullscreen the mask covers the canvas, so the canvas pixel size is used; otherwise
        /// the rect's computed size.
        /// </summary>
        public Vector2 maskSize { get { return fullscreen ? canvasSize : rect.rect.size; } }

        Image m_Background;

        [SerializeField] bool m_Fullscreen = true;

        [SerializeField] bool m_MaskEnabled = true;

        private class PositionSizeCache
        {
            public Vector2 size;
            public Vector3 position;

            public PositionSizeCache(Vector2 inSize, Vector3 inPos)
            {
                size = inSize;
                position = inPos;
            }
        }

        /// <summary>
        /// Stays null until the first fullscreen switch or position or size write; the windowed
        /// branch then falls back to live rect values.
        /// </summary>
        PositionSizeCache cachedPosize { get; set; }

        void CachePosize(Vector2 size, Vector3 position)
        {
            if (cachedPosize != null)
            {
                cachedPosize.size = size;
                cachedPosize.position = position;
            }
            else
                cachedPosize = new PositionSizeCache(size, position);
        }

        public bool fullscreen
        {
            get { return m_Fullscreen; }
            set
            {
                bool wasFullscreen = m_Fullscreen;
                m_Fullscreen = value;
                if (m_Fullscreen == true)
                {
                    // Caches only when arriving from windowed mode or when nothing is cached yet,
                    // as during Awake, so setting true twice doesn't overwrite the windowed layout
                    // with the stretched one.
                    if (!wasFullscreen || cachedPosize == null)
                        CachePosize(rect.sizeDelta, rect.position);
                    // Anchors at the parent's corners with zero offset and sizeDelta make the rect
                    // exactly fill its parent.
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.one;
                    rect.pivot = Vector2.zero;
                    rect.anchoredPosition = Vector2.zero;
                    rect.sizeDelta = Vector2.zero;
                }
                else
                {
                    Vector2 size = cachedPosize != null ? cachedPosize.size : rect.rect.size;
                    Vector3 position = cachedPosize != null ? cachedPosize.position : rect.position;
                    // Anchoring both corners and the pivot to bottom-left makes sizeDelta the real
                    // size, e.g. a cached 200x100 at world (50,40) returns to exactly that box.
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.zero;
                    rect.pivot = Vector2.zero;
                    rect.sizeDelta = size;
                    rect.position = position;
                }
            }
        }

        public bool maskEnabled
        {
            get { return m_MaskEnabled; }
            set
            {
                m_MaskEnabled = value;
                if (m_Background != null)
                {
                    // The background catches raycasts only while the mask is enabled; before Awake
                    // finds the Image only the flag is stored.
                    if (m_MaskEnabled == true)
                        m_Background.raycastTarget = true;
                    else
                        m_Background.raycastTarget = false;
                }

            }
        }

        internal RectTransform rect { get; private set; }

        internal Vector3 position
        {
            set
            {
                rect.position = value;
                CachePosize(rect.sizeDelta, rect.position);
            }
            get { return rect.position; }
        }

        internal Vector3 localPosition
        {
            set
            {
                rect.localPosition = value;
                CachePosize(rect.sizeDelta, rect.position);
            }
            get { return rect.localPosition; }
        }

        internal Vector2 size
        {
            set
            {
                rect.sizeDelta = value;
                CachePosize(rect.sizeDelta, rect.position);
            }
            get { return rect.sizeDelta; }
        }

        void Awake()
        {
            InitCanvas();

            // Assigning the fields to themselves runs the setters, applying the serialized layout
            // and raycast state.
            fullscreen = m_Fullscreen;
            maskEnabled = m_MaskEnabled;
        }

        void InitCanvas()
        {
            if (null == canvas)
            {
                canvas = transform.root.GetComponent<Canvas>();
                rect = GetComponent<RectTransform>();
                m_Background = GetComponent<Image>();

                if (null == m_Background)
                {
                    // Throws when the GameObject has no Image, since color, texture, material and
                    // maskEnabled all act on it.
                    throw new InvalidOperationException("UIMask must be used with whole UIMaskNode.");
                }
            }
        }

        #region ModularSupport
        internal Color color
        {
            set { m_Background.color = value; }
            get { return m_Background.color; }
        }

        internal Sprite texture
        {
            set { m_Background.sprite = value; }
            get { return m_Background.sprite; }
        }

        internal Material material
        {
            set { m_Background.material = value; }
            get { return m_Background.material; }
        }


        #endregion
    }
}
