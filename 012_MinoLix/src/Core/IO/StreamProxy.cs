/*
 * Wraps a StreamReader and/or StreamWriter behind one interface, so callers can read lines or
 * write text whether the data comes from a local file or an HTTP response. Subclass constructors
 * open the source and assign reader or writer; on failure they log the error and leave it null.
 * readable and writable report whether that worked, and must be checked first, because the other
 * members call straight through to the reader or writer. Dispose closes and clears both, and each
 * subclass's Close routes to it, with UrlReader also closing its web response.
 */
using System.Text;
using System.IO;
using System;

namespace MinoLix.Core.IO
{
    /// <summary>
    /// 流读写代理(可兼容网络流/本地文件流)
    /// </summary>
    public abstract class StreamProxy : IDisposable
    {
        public abstract void Close();

        /// <summary>
        /// Set by subclass constructors; null when the source could not be opened, and again after
        /// Dispose.
        /// </summary>
        internal StreamReader reader { get; set; }

        internal StreamWriter writer { get; set; }

        #region readFunc

        /// <summary>
        /// 文件已读到末尾
        /// </summary>
        public bool endOfStream
        {
            // Throws NullReferenceException when reader is null, as do all the read members, so
            // check readable first.
            get { return reader.EndOfStream; }
        }

        /// <summary>
        /// 读取用的基础流
        /// </summary>
        public Stream readerBase
        {
            get { return reader.BaseStream; }
        }

        /// <summary>
        /// 当前流的编码格式
        /// </summary>
        public Encoding readerEncoding
        {
            get { return reader.CurrentEncoding; }
        }

        /// <summary>
        /// 读取流正通畅
        /// </summary>
        public bool readable
        {
            get { return reader != null; }
        }

        #endregion readFunc

        #region writerFunc

        /// <summary>
        /// 每次写文使用是否清空流信息并立即写入磁盘
        /// </summary>
        public bool autoFlush
        {
            // Delegates to StreamWriter.AutoFlush; when true, every Write is flushed at once.
            get { return writer.AutoFlush; }
            set { writer.AutoFlush = value; }
        }

        /// <summary>
        /// 写入用的基础流
        /// </summary>
        public Stream writerBase
        {
            get { return writer.BaseStream; }
        }

        /// <summary>
        /// 当前流的编码格式
        /// </summary>
        public Encoding writerEncoding
        {
            get { return writer.Encoding; }
        }

        /// <summary>
        /// 写入流正通畅
        /// </summary>
        public bool writable
        {
            get { return writer != null; }
        }

        #endregion writerFunc

        public int Read(char[] buffer, int index, int count)
        {
            return reader.Read(buffer, index, count);
        }

        /// <summary>
        /// 输出为每行输出
        /// </summary>
        public string ReadLine()
        {
            // Returns null at the end of the stream, which is what ends INIConfig's read loop.
            return reader.ReadLine();
        }

        /// <summary>
        /// 输出完整文件文本
        /// </summary>
        public string ReadToEnd()
        {
            return reader.ReadToEnd();
        }

        #region writeFunc

        public void Write(char[] buffer, int index, int count)
        {
            writer.Write(buffer, index, count);
        }

        /// <summary>
        /// 输入为每行输出
        /// </summary>
        public void Write(string value)
        {
            // Text may stay buffered until Flush, AutoFlush or Dispose.
            writer.Write(value);
        }

        /// <summary>
        /// 手动写磁盘文件
        /// </summary>
        public void Flush()
        {
            writer.Flush();
        }

        #endregion writeFunc

        /// <summary>
        /// Closing the reader and writer also closes their underlying streams. Both are set to
        /// null, so a second Dispose does nothing and readable and writable turn false.
        /// </summary>
        public void Dispose()
        {
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }
    }

    public class FileReader : StreamProxy
    {
        public FileReader(string path, bool binary = false)
        {
            // A missing or unreadable file is logged and leaves reader null instead of throwing.
            // Both branches open the file as text, and the second passes true to enable
            // byte-order-mark encoding detection.
            try
            {
                if (binary)
                {
                    reader = new StreamReader(path);
                }
                else
                {
                    reader = new StreamReader(path, true);
                }
            }
            catch (Exception e)
            {
                StaticLogger.Error("FileReader ctor " + e);
            }
        }

        public override void Close()
        {
            Dispose();
        }
    }

    public class FileWriter : StreamProxy
    {
        /// <summary>
        /// Without append an existing file is overwritten; with it, text goes to the end. A missing
        /// file is created in both cases, and errors are logged, leaving writer null.
        /// </summary>
        public FileWriter(string path, bool append = false)
        {
            try
            {
                if (append)
                {
                    writer = new StreamWriter(path, true);
                }
                else
                {
                    writer = new StreamWriter(path);
                }
            }
            catch (Exception e)
            {
                StaticLogger.Error("FileWriter ctor " + e);
            }
        }

        /// <summary>
        /// 写入文件(支持格式)
        /// </summary>
        public FileWriter(string path, Encoding encoding, bool append = false)
        {
            // Same as the other constructor, but the text is written in the given encoding.
            try
            {
                if (append)
                {
                    writer = new StreamWriter(path, true, encoding);
                }
                else
                {
                    writer = new StreamWriter(path, false, encoding);
                }
            }
            catch (Exception e)
            {
                StaticLogger.Error("FileWriter ctor " + e);
            }
        }

        public override void Close()
        {
            Dispose();
        }
    }

    public class UrlReader : StreamProxy
    {
        /// <summary>
        /// Kept so Close can release the HTTP response after the reader.
        /// </summary>
        private System.Net.WebResponse response { get; set; }

        public UrlReader(string url, bool binary = false)
        {
            try
            {
                //创建网络访问请求
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                if (request != null)
                {
                    request.Method = "GET";

                    // GetResponse sends the GET and blocks until the server answers. A non-HTTP
                    // url already fails the cast above, and any error lands in the catch with
                    // reader left null.
                    response = request.GetResponse();
                    if (response != null)
                    {
                        //获取响应数据流信息
                        Stream stream = response.GetResponseStream();
                        if (stream != null)
                        {
                            if (binary)
                            {
                                reader = new StreamReader(stream);
                            }
                            else
                            {
                                reader = new StreamReader(stream, true);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the response, if one was obtained, is closed so it does not stay
                // open.
                StaticLogger.Error("UrlReader ctor" + e);
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
            }
        }

        private void DisposeResponse()
        {
            if (response != null)
            {
                response.Close();
                response = null;
            }
        }

        public override void Close()
        {
            // Dispose closes the reader, which closes the response stream, and DisposeResponse
            // then closes the response itself. Disposing through a using block calls only the base
            // Dispose and skips DisposeResponse.
            Dispose();
            DisposeResponse();
        }
    };
}
