/*
 * Profile of a ceiling line: straight, convex or concave.
 */
namespace MinoLix.Game
{
    public enum CeilingLineType
    {
        Line,
        Convex,
        Concave
    }
}
