// Stand-in for ComponentAce zlib.net's ZOutputStream: zlib (RFC 1950) data through System.IO.Compression.ZLibStream.
using System;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    /// <summary>
    /// Given a level, what is written is compressed into the inner stream; without one, what is
    /// written is zlib data, inflated into the inner stream when the stream is closed.
    /// </summary>
    public class ZOutputStream : Stream
    {
        private Stream m_out;
        private ZLibStream m_deflater;
        private MemoryStream m_compressed;
        private bool m_closed;

        public ZOutputStream(Stream output)
        {
            m_out = output;
            m_compressed = new MemoryStream();
        }

        public ZOutputStream(Stream output, int level)
        {
            m_out = output;
            m_deflater = new ZLibStream(output, ToCompressionLevel(level), true);
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return !m_closed; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_closed)
            {
                throw new ObjectDisposedException(nameof(ZOutputStream));
            }
            if (m_deflater != null)
            {
                m_deflater.Write(buffer, offset, count);
            }
            else
            {
                m_compressed.Write(buffer, offset, count);
            }
        }

        public override void Flush()
        {
            if (m_deflater != null)
            {
                m_deflater.Flush();
            }
            m_out.Flush();
        }

        /// <summary>
        /// Ends the stream and gives the bytes of the inner stream, when it is a MemoryStream.
        /// </summary>
        public void Close(out byte[] result)
        {
            try
            {
                Finish();
                MemoryStream memory = m_out as MemoryStream;
                result = memory != null ? memory.ToArray() : null;
            }
            finally
            {
                m_out.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !m_closed)
            {
                try
                {
                    Finish();
                }
                finally
                {
                    m_out.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void Finish()
        {
            if (m_closed)
            {
                return;
            }
            m_closed = true;
            if (m_deflater != null)
            {
                m_deflater.Dispose();
            }
            else
            {
                m_compressed.Position = 0;
                using (ZLibStream inflater = new ZLibStream(m_compressed, CompressionMode.Decompress))
                {
                    inflater.CopyTo(m_out);
                }
            }
            m_out.Flush();
        }

        /// <summary>
        /// zlib.net passes the level, 0 to 9, on to deflate as it is; this stub folds it into four
        /// CompressionLevel values, so 4 to 8 and any other number all give Optimal.
        /// </summary>
        private static CompressionLevel ToCompressionLevel(int level)
        {
            if (level == 0)
            {
                return CompressionLevel.NoCompression;
            }
            if (level >= 1 && level <= 3)
            {
                return CompressionLevel.Fastest;
            }
            if (level == 9)
            {
                return CompressionLevel.SmallestSize;
            }
            return CompressionLevel.Optimal;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
