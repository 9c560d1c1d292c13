namespace MinoLix.Utility
{
    /// <summary>
    /// Flags of the native MessageBox (user32): button set ORed with icon.
    /// </summary>
    [System.Flags]
    public enum MB_DialogType : uint
    {
        MB_OK = 0x00000000,
        OK = MB_OK,
        Ok = MB_OK,
        MB_ICONNULL = 0x00000000,
        MB_ICONINFORMATION = 0x00000040,
        Icon_Info = MB_ICONINFORMATION,
    }
}
