/*
 * Swaps the mouse cursor through the shared CursorManager while the pointer is over this UI
 * element. Entering applies the configured type and anchor position, and leaving restores the
 * normal centered cursor unless RecoverOnExit is cleared.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MinoLix.CursorMgr;
using MinoLix.Core;

namespace MinoLix
{
    public class EmHoverCursor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public bool RecoverOnExit = true;
        public CursorType cursorType;
        public CursorTexturePos cursorPos;

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            TSingleton<CursorManager>.Instance().SetCursorType(cursorType, cursorPos);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (RecoverOnExit)
            {
                TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
            }
        }
    }
}
