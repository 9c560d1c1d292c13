/*
 * An ImageDownloadEvent for a rendered picture, built from the given file path with no listener.
 */
namespace MinoLix.Game.Event
{
    /// <summary>
    /// 效果图下载消息
    /// </summary>
    public class RenderPicDownLoadEvent : ImageDownloadEvent
    {
        public RenderPicDownLoadEvent(string filePath) : base(null, filePath)
        {
        }
    }
}
