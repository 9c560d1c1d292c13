/*
 * Members have no explicit values, so each is numbered by position with Common as 0. Inserting or
 * reordering members renumbers every member after that point.
 */
namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// Which right-click menu RightMenuImplement shows.
    /// </summary>
    public enum ERightContentType
    {
        Common,
        Wall2D,
        Object3D,
        CameraFlag,
        FloorTile,
        FloorHole,
        FloorHoleSide,
        WallFace,
        DropCeiling,
        WallFaceArea,
        WinDoor3D,
        WinDoor2D,
        MultiMenu,
        Light2D,
        ObjectGroup,
        Ceiling,
        DropCeilingPreview3D,
        FurnitureBlueBox3D,
        FloorBlueBox3D,
        VirtualStair,
    }
}
