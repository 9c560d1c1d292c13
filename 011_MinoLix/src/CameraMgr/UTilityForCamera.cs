using UnityEngine;

namespace MinoLix.CameraMgr
{
    /// <summary>
    /// 相机状态
    /// </summary>
    public enum CameraMoveState
    {
        /// <summary>
        /// None marks that no move is taking place.
        /// </summary>
        None = 0,
        Forward,
        Back,
        Right,
        Left,
        Up,
        Down,
    }

    /// <summary>
    /// 相机视角类型
    /// </summary>
    public enum CameraState
    {
        /// <summary>
        /// None is the starting state and has no controller, so Current stays null until a switch.
        /// </summary>
        None = 0,
        TwoDView,
        TopView,
        Overlook,
        Roam,
    }
}
