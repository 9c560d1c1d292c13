/*
 * Three kinds of wall description line: center, inter and divide.
 */
namespace MinoLix.DescribeMgr
{
    public enum WallDesLineType
    {
        Center,
        Inter,
        Divide
    }
}
