/*
 * Downloads a URL to a local file. DownloadFile sends the request, rejects text responses, and
 * hands any other response to SaveBinaryFile, which streams the body to disk in 1024-byte chunks.
 * DownloadFile's finally block closes the stream and the response whatever happens.
 */
using System;
using System.IO;
using System.Net;

namespace Tool
{
    public class FileNetOperation
    {
        public static bool DownloadFile(string fileUrl, string savePath, int timeOut = -1)
        {
            bool result = false;
            WebResponse response = null;
            Stream stream = null;
            try
            {
                // 设置参数
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(fileUrl);
                // -1 keeps the request's default timeout; any other value sets it in milliseconds.
                if (timeOut != -1)
                {
                    request.Timeout = timeOut;
                }
                //发送请求并获取相应回应数据
                response = request.GetResponse();
                stream = response.GetResponseStream();

                // A content type starting with "text/" leaves result false, so an HTML error page,
                // for example, is never written as the downloaded file.
                if (!response.ContentType.ToLower().StartsWith("text/"))
                {
                    result = SaveBinaryFile(response, savePath);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from a bad URL to a network error or a disk error raised inside
                // SaveBinaryFile, is logged and reported as false.
                LogTool.Exception("下载错误！", ex);
                return false;
            }
            finally
            {
                //关闭流
                if (stream != null)
                {
                    stream.Close();
                }
                //关闭响应
                if (response != null)
                {
                    response.Close();
                }
            }
            return result;
        }

        public static bool SaveBinaryFile(WebResponse response, string savePath)
        {
            bool result = false;
            byte[] buffer = new byte[1024];
            Stream outStream = null;
            Stream inStream = null;
            try
            {
                // An older file at savePath is removed before File.Create writes the new content.
                if (File.Exists(savePath))
                    File.Delete(savePath);
                outStream = System.IO.File.Create(savePath);
                inStream = response.GetResponseStream();
                int l;
                do
                {
                    // Read returns 0 only at the end of the stream, which ends the loop; a partial
                    // chunk writes just the l bytes actually read.
                    l = inStream.Read(buffer, 0, buffer.Length);
                    if (l > 0)
                        outStream.Write(buffer, 0, l);
                }
                while (l > 0);
                // true is set only after the whole body is copied; an exception skips it and
                // reaches the caller once the finally block has closed both streams.
                result = true;
            }
            finally
            {
                if (outStream != null)
                    outStream.Close();
                if (inStream != null)
                    inStream.Close();
            }
            return result;
        }
    }
}
