namespace MinoLix.MessageBox
{
    /// <summary>
    /// Buttons a message box shows. Data/MessageBoxData.ini stores a style as its number, and an
    /// entry without one reads 0, MB_NONE, which shows every button.
    /// </summary>
    public enum MessageBoxStyle
    {
        MB_NONE = 0,
        MB_YES = 1,
        MB_YESNO = 2,
        MB_YESNOCANCEL = 3,
        MB_OK = 4,
        MB_OKCANCEL = 5,
    }
}
