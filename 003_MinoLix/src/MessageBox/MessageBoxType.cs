namespace MinoLix.MessageBox
{
    /// <summary>
    /// Id of a message box preset in Data/MessageBoxData.ini, stored there as its number. A custom
    /// box takes its text and style from the model instead.
    /// </summary>
    public enum MessageBoxType
    {
        MB_TYPE_NONE = 0,
        MB_TYPE_CUSTOM = 1,
    }
}
