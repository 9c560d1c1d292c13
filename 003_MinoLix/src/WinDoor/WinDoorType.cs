namespace MinoLix.Game.WinDoor
{
    /// <summary>
    /// Window kinds by level.
    /// </summary>
    public enum WinDoorType
    {
        WDT_Window_Level_3
    }
}
