namespace MinoLix.Sqlite
{
    /// <summary>
    /// The storage class of a column; Text is what a column without one gets.
    /// </summary>
    public enum ColType
    {
        Text,
        Int,
        Float
    }
}
