namespace PritaDex.Exporter
{
    /// <summary>
    /// Start-up info flags handed to the native process launcher (Win32 values).
    /// </summary>
    public enum STARTUPINFOW_FLAGS : ulong
    {
        STARTF_USESHOWWINDOW = 0x1
    }
}
