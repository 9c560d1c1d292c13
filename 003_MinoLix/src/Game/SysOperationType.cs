namespace MinoLix.Game
{
    /// <summary>
    /// System operation asked for from the main bar or the window. It travels as an int in the
    /// message box's user data.
    /// </summary>
    public enum SysOperationType
    {
        Logout = 0,
        ExitApp = 1,
    }
}
