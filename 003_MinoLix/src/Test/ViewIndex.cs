namespace MinoLix.Test
{
    /// <summary>
    /// Ids of the test scene's views in Config/UISkin.xml.
    /// </summary>
    public enum ViewIndex
    {
        TopMenu = 1,
        BottomMenu = 2,
    }
}
