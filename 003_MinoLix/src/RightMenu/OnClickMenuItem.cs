namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// Runs a chosen menu item with the parameter the menu was shown with.
    /// </summary>
    public delegate void OnClickMenuItem(RightMenuParamter data);
}
