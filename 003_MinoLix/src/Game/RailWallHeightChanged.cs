namespace MinoLix.Game
{
    #region using
    #endregion

    /// <summary>
    /// 栏杆墙高度改变事件
    /// </summary>
    public class RailWallHeightChanged : ObservedEvent
    {

    }
}
