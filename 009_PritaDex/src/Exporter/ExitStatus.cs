namespace PritaDex.Exporter
{
    /// <summary>
    /// What CppProcess.WaitForExit returns: the native wait result, or DEFAULT when there is no
    /// process.
    /// </summary>
    public enum ExitStatus
    {
        DEFAULT = -1
    }
}
