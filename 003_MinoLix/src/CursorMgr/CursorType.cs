/*
 * Cursor kinds, from normal and crosshair through to drag and move.
 */
namespace MinoLix.CursorMgr
{
    public enum CursorType
    {
        Normal,
        Crosshair,
        Click,
        Measure,
        CrosshairError,
        Drag,//鼠标的拖动
        Move,//鼠标的移动
    }
}
