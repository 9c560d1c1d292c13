/*
 * Flip modes: vertical, horizontal, or none.
 */
namespace MinoLix.Draw2D
{
    /// <summary>
    /// 支持旋转方式
    /// </summary>
    public enum TurnOverType
    {
        Vertical,
        Horizontal,
        None
    }
}
