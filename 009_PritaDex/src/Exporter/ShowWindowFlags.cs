namespace PritaDex.Exporter
{
    /// <summary>
    /// How a started process shows its main window (the values of the window system's show
    /// commands).
    /// </summary>
    public enum ShowWindowFlags
    {
        SW_SHOWNORMAL = 1,
        SW_SHOWMAXIMIZED = 3
    }
}
