namespace MinoLix.AutoSaveMgr
{
    /// <summary>
    /// Kept as its number in the auto-save list.
    /// </summary>
    public enum FileType
    {
        None,
        IgnoreFile,
        NoSaveFile,
        CrashFile
    }
}
