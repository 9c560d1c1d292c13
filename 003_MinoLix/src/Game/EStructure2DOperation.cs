/*
 * State of a 2D structure operation: add, move, selected, or none.
 */
namespace MinoLix.Game
{
    public enum EStructure2DOperation
	{
		Add,
		Move,
		Selected,
		None
	}
}
