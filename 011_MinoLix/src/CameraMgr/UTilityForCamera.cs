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
        // The vertical moves keep 5 and 6; every caller of Up/Down means forward/back (see below).
        WalkUpward,
        WalkDownward,
        // Spellings used by the controllers and states, each the move its callers mean.
        WalkForward = Forward,
        WalkBackward = Back,
        WalkRightward = Right,
        WalkLeftward = Left,
        // W key / scroll up moves toward the view point in the roam, overlook and wall-face states.
        Up = Forward,
        UP = Forward,
        Down = Back,
        ForWard = Forward,
        Backward = Back,
        RigHT = Right,
        Move_Forward = Forward,
        Move_Backward = Back,
        Move_Right = Right,
        Move_Left = Left,
        In = Forward,
        Out = Back,
        // The top view zooms in on the forward move (smaller orthographic size).
        ZoomIn = Forward,
        ZoomOut = Back,
        // Scrolling up lowers the top camera towards the plan, i.e. zooms in.
        MoveCameraDown = Forward,
        MoveCameraUp = Back,
        // A top-view pan by the distance given to SetMoveDistance takes the default branch.
        Drag = None,
        Relative = None,
        CameraMoveTo = None,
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
        // Spellings used by the callers, each the camera its caller means.
        TWO_D_CAMERA = TwoDView,
        // The 2D camera serves the screens without a 3D view: desktop, login, 2D plan and the
        // flat tile/wall/ceiling editors.
        MoveRotate = TwoDView,
        PanCamera = TwoDView,
        ModelCenterCamera = TwoDView,
        NormalLook = TwoDView,
        TopViewCamera = TopView,
        TOPVIEW_CAMERA = TopView,
        CS_TopView = TopView,
        // The dollhouse view looks down into the house, culling nothing.
        DollHouseCamera = TopView,
        OverlookCamera = Overlook,
        OVERLOOK_CAMERA = Overlook,
        OverlookState = Overlook,
        OverLook = Overlook,
        // Orbiting a look-at point, as the wall-face tool does.
        SurroundCamera = Overlook,
        BackLook = Overlook,
        RoamingCamera = Roam,
        e_RoamingCamera = Roam,
        RoamState = Roam,
        RoamCamera = Roam,
        RoamCameraState = Roam,
        ROAM_CAMERA = Roam,
        ROAM = Roam,
        // First person and the render camera's perspective view are the roam camera.
        FPCamera = Roam,
        ePerspectiveView = Roam,
    }
}
