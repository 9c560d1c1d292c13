using UnityEngine;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// What a right-click menu was opened on: the clicked object and the mouse position in metres.
    /// A value type, so callers may fill a default(RightMenuParamter) in place.
    /// </summary>
    public struct RightMenuParamter
    {
        public object userData;
        public Vector2 mousePos2D;
    }
}
