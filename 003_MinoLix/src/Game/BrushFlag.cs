/*
 * Brush kinds, with None as zero: surfaces, holes, areas, drop ceilings, flues, stairs, columns,
 * wall covers and the SC_ group.
 */
namespace MinoLix.Game
{
	public enum BrushFlag
    {
        None = 0,

        Wall,
        Floor,
        Ceiling,

        WallHole,
        Area,
        Outer,

        DropCeiling,
        HalfWallHole,
        Flue,
        Stair,
        FCHole,
        FloorAreaHole,
        Column,
        WallCoverTop,
        WallCoverBottom,
        SC_Body,
        SC_Delete,
        SC_Indent,
        SC_Lamp,
        SC_LampSide,
        SC_CoveredEdge,
    }
}
