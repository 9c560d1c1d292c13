/*
 * Downloads an image and reports the outcome through an optional ImageDownloadEvent. ImgDownload
 * builds the instance through ThreadHelper.CreateImageDownloader. PostDownload sets the event's
 * response from the message and dispatches it, while IsDownloadSuccess reads the base download
 * state instead.
 */
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.Network;

namespace MinoLix.Impl
{
	internal class ImageDownload: ImageDownloader
	{
        private ImageDownloadEvent m_ImgEvent;

        public ImageDownload(string strUrl, string strPath, int timeOut, ImageDownloadEvent imgEvent) : base(strUrl, strPath, timeOut)
        {
            m_ImgEvent = imgEvent;
        }

        public bool IsDownloadSuccess
        {
            get
            {
                DownloadState state=GetState();
                // Both SUCCESS and FINISHED count as success.
                return (state == DownloadState.DOWNLOAD_STATE_SUCCESS || state == DownloadState.DOWNLOAD_STATE_FINISHED);
            }
        }

        protected override void PostDownload(string strMsg)
        {
            // With no event, nothing is dispatched, but the download state can still be read.
            if (m_ImgEvent != null)
            {
                if (string.IsNullOrEmpty(strMsg))
                {
                    m_ImgEvent.ResponseMsg = ResMessages.Success;
                }
                else
                {
                    m_ImgEvent.ResponseMsg = ResMessages.Unsuccess;
                }
                TSingleton<EventDispatcher>.Instance().DispatchEvent(m_ImgEvent);
            }
        }

        
        public static ImageDownload ImgDownload(string url, string path,int timeOut, ImageDownloadEvent imgEvent)
		{
			return ThreadHelper.CreateImageDownloader<ImageDownload>( url, path, timeOut, imgEvent );
        }
    }

  
}
