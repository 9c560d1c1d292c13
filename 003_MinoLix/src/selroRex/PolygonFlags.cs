namespace MinoLix.Game.selroRex
{
    /// <summary>
    /// The part of the building a built polygon belongs to. It travels through the native
    /// builder as a uint and is saved by name.
    /// </summary>
    public enum PolygonFlags : uint
    {
        None = 0,
        Wall,
        OuterWall,
        Wall_Top,
        Wall_Side,
        Floor,
        FloorSide,
        Ceiling,
        CeilingSide,
        Ceiling_Side,
        OuterCeiling,
        CeilingBody,
        FloorCeilingBody,
        CeilingFloorHole,
        CeilingFloorHoleSide,
        CeilingFloorHoleOption,
        Area_Top,
        Area_Side,
        HalfWall,
        WallHole,
        WallHoleSide,
        WallHoleBottom,
        WallHole_Bottom,
        WinDoorHole,
        WinDoorHole_Bottom,
        RailHole,
        WallCover,
        WallCoverSide,
        Flue,
        FlueSide,
        Column_Top,
        Column_Side,
        Column_Bottom,
        Stair_Top,
        Stair_Front,
        Stair_Side,
        Stair_Bottom,
        Poly_EMPLinearStairTop,
        Poly_EMPLinearStairFront,
        Poly_EMPLinearStairLeft,
        Poly_EMPLinearStairOutside,
        SC_None,
        SC_Ceiling,
        SC_CeilingSide,
        SC_OutCeiling,
        SC_CoveredEdge,
        SC_Indent,
        SC_LampSide,
        // The names that the brush setters give a face, each the part that the readers of the
        // flag test: a wall side with no room is an outer wall, one with a room a wall, an
        // upward wall face its top; a door's or window's hole sides and bottom; a column's cap
        // and sides.
        GP_DOOR_HOLE_FACE = OuterWall,
        GP_DOOR_SIDE_FACE = WinDoorHole,
        GP_DOOR_BOTTM_FACE = WinDoorHole_Bottom,
        INVISIBILITY_SEPARATOR = Wall,
        VISIBILITY_SEPARATOR = 52,
        VISIBILITY_WALL_SIDE = Wall_Side,
        ENTITY = Wall_Top,
        PF_Wall_P = Column_Top,
        PF_CeilIng_P = Column_Bottom,
        PF_Out_Wall_N = Column_Side
    }
}
