/*
 * Numbered kinds of action: 2D, 3D, tiles, cupboard, 2D light and 2D drop ceiling.
 */
namespace MinoLix
{
    public enum ActionType
    {
        AMT_2D       = 0,
        AMT_3D       = 1,
        AMT_Tiles    = 2,
        AMT_Cupboard = 3,
        AMT_Light2D  = 4,
        AMT_DropCeiling2D = 5
    }
}
