/*
 * Codes for follow-up operations, with None as zero.
 */
namespace MinoLix.Game
{
    public enum HpackOperation
    {
        None = 0,

        /// <summary>
        /// 删除解压的文件，如qr图片
        /// </summary>
        DeleteFile,
    }
}
