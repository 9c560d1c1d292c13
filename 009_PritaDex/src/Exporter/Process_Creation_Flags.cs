namespace PritaDex.Exporter
{
    /// <summary>
    /// Process creation flags handed to the native process launcher; no flag is used yet.
    /// </summary>
    public enum Process_Creation_Flags : ulong
    {
    }
}
