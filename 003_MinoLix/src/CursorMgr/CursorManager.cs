/*
 * Keeps one software-rendered mouse cursor and switches it by CursorType. Textures are loaded from
 * Resources on first use and cached per type. SetCursorType turns a CursorTexturePos into a pixel
 * hotspot before handing the texture to Unity. ResetDefault and SetCrossHair go through the
 * singleton instance and its stored current type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace MinoLix.CursorMgr {
    public class CursorManager : MinoLix.Core.TSingleton<CursorManager> {


        /// <summary>
        /// Filled by GetCursorTexture. A type whose load returned null stays cached as null and is
        /// not loaded again.
        /// </summary>
        private Dictionary<CursorType, Texture2D> m_dicCursorTexture;
        const string m_Root = @"Textures\Cursor";

        private CursorType m_CurType;

        private Dictionary<CursorType, string> m_dicCursorName;
        /// <summary>
        /// Hotspot as a fraction of texture size, measured from the top-left corner, which is where
        /// Unity measures a cursor hotspot from.
        /// </summary>
        private Dictionary<CursorTexturePos, Vector2> m_dicCurTexturePos;

        public CursorManager() {
            m_dicCursorTexture = new Dictionary<CursorType, Texture2D>();
            m_dicCursorName = new Dictionary<CursorType, string>() {
                {CursorType.Normal, "normal" },
                { CursorType.Crosshair, "crosshair"},
                { CursorType.Click, "clickicon"},
                { CursorType.Measure, "measure"},
                { CursorType.CrosshairError, "crosshairerror"},
                { CursorType.Drag, "dragicon"},
                { CursorType.Move, "moveicon"}
            };
            m_dicCurTexturePos = new Dictionary<CursorTexturePos, Vector2>() {
                {CursorTexturePos.TopLeft, new Vector2(0,0) },
                {CursorTexturePos.TopRight, new Vector2(1,0) },
                {CursorTexturePos.Center, new Vector2(0.5f,0.5f) },
                {CursorTexturePos.BottomLeft, new Vector2(0,1) },
                {CursorTexturePos.BottomRight, new Vector2(1,1) },
            };
        }

        public void SetCursorType(CursorType cursorType, CursorTexturePos posType = CursorTexturePos.Center ) {
            // A call with the type already set does nothing, even if posType differs from the one
            // used before.
            if (m_CurType != cursorType) {
                Texture2D texture2D = null;
                Vector2 offset = Vector2.zero;
                texture2D = GetCursorTexture(cursorType);
                if (texture2D != null) {
                    Vector2 posvec2 = m_dicCurTexturePos[posType];
                    // Example: a 32x32 texture with BottomRight (1,1) gives hotspot (32,32), and
                    // Center gives (16,16). With no texture the offset stays zero.
                    offset = new Vector2(texture2D.width * posvec2.x, texture2D.height * posvec2.y);
                }
                // Passing a null texture makes Unity fall back to the system default cursor.
                Cursor.SetCursor(texture2D, offset, CursorMode.ForceSoftware);
                m_CurType = cursorType;
            }
        }

        public CursorType GetCurrentType() {
            return m_CurType;
        }

        public void ResetDefault() {
            if (MinoLix.Core.TSingleton<CursorManager>.Instance().GetCurrentType() != CursorType.Normal) {
                SetCursorType(CursorType.Normal);
            }
        }

        public void ShowCursor(bool bShow) {
            Cursor.visible = bShow;
        }

        public Texture2D GetCursorTexture(CursorType type) {
            if (m_dicCursorTexture.ContainsKey(type)) {
                return m_dicCursorTexture[type];
            } else if (m_dicCursorName.ContainsKey(type)) {
                // Replace makes the Resources path use '/' whatever separator Path.Combine
                // inserts, e.g. Textures/Cursor/normal.
                Texture2D texture = Resources.Load<Texture2D>(Path.Combine(m_Root, m_dicCursorName[type]).Replace('\\', '/'));
                m_dicCursorTexture.Add(type, texture);
                return texture;
            }
            return null;
        }

        public void SetCrossHair(CursorType setTypes) {
            if (MinoLix.Core.TSingleton<CursorManager>.Instance().GetCurrentType() != setTypes) {
                MinoLix.Core.TSingleton<CursorManager>.Instance().SetCursorType(setTypes);
            }

        }


    }
}
