/*
 * Reads and writes a pack format that bundles several zlib-compressed files and a list of typed
 * text links into one file. PackFiles compresses every input in memory, then lays out a fixed
 * header (FileInfo), one FileHeadInfo per file, the LinkInfo records and finally the concatenated
 * compressed data. It patches each file's offset to be absolute before writing. UnpackFiles reads
 * the same sections in the same order, checks the header and total length, returns the links, and
 * inflates each file into a target folder after rejecting names that resolve outside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;
using MinoLix.Tool;
using MinoLix.Core;
using System.Collections.Generic;
using ComponentAce.Compression.Libs.zlib;

namespace MinoLix.Game
{
    /// <summary>
    /// 方案文件，存储前四个参数， 第5个参数为文件大小， 第6个参数为文件数目， 第7个参数为连接数目（不管要不要都存）
    /// 列表部分 1L个文件ｈｅａｄｅｒ部分　＋　２Ｌ个连接部分　＋　文件ｃｏｎｔｅｎｔ部分
    /// 结构 ：１Ｌ个文件ｈｅａｄｅｒ 结构：文件名长度　＋　文件名　＋　字节大小　＋　相对于文件头的偏移量　＋　压缩文件大小
    ///       ２Ｌ个连接 结构：连接内容长度　＋　连接内容　＋　类型(目前地址为１，二维码为２，３Ｄ网址为３)
    /// </summary>
    struct FileInfo
    {
        /// <summary>
        /// FIELD_LENGTH is the number of flag bytes at the start of the header. VERSION is both the
        /// lowest version IsValid accepts and the value PackFiles writes.
        /// </summary>
        public const string FILE_FLAG = "HPACK";
        public const Int64 INT_FLAG = 323250901064L;
        public const int FIELD_LENGTH = 5;
        public const int VERSION = 1000;
        public byte[] m_arrFileFlag;
        public int m_nVersion;
        public int m_nFileSize;

        public int m_nFileCount;

        /// <summary>
        /// 连接数目
        /// </summary>
        public int m_nLinkCount;

        /// <summary>
        /// Only the first FIELD_LENGTH bytes of _field are copied, and a shorter array makes
        /// Array.Copy throw. File size defaults to 0 because PackFiles only knows it after laying
        /// out every section.
        /// </summary>
        public FileInfo(byte[] _field, int _version, int _fileCount, int nLinkCount, int _fileSize = 0)
        {
            m_arrFileFlag = new byte[FIELD_LENGTH];
            Array.Copy(_field, m_arrFileFlag, FIELD_LENGTH);
            m_nVersion = _version;
            m_nFileSize = _fileSize;
            m_nFileCount = _fileCount;
            m_nLinkCount = nLinkCount;
        }

        public int Size()
        {
            // Must match GetByte: 5 flag bytes plus four 4-byte ints, 21 bytes in all. PackFiles
            // uses this to compute the absolute data offsets.
            return FIELD_LENGTH + sizeof(int) + sizeof(int) + sizeof(int) + sizeof(int);
        }
        /// <summary>
        /// 获取二进制流
        /// </summary>
        public byte[] GetByte()
        {
            // This is the on-disk order and must stay in step with ReadFileStream: flag, version,
            // total size, file count, link count.
            List<byte> packBytes = new List<byte>();
            packBytes.AddRange(m_arrFileFlag);
            packBytes.AddRange(BitConverter.GetBytes(m_nVersion));
            packBytes.AddRange(BitConverter.GetBytes(m_nFileSize));
            packBytes.AddRange(BitConverter.GetBytes(m_nFileCount));
            packBytes.AddRange(BitConverter.GetBytes(m_nLinkCount));
            return packBytes.ToArray();
        }
        /// <summary>
        /// 写入
        /// </summary>
        public long WriteToFileStream(FileStream fileStream)
        {
            var headBytes = GetByte();
            fileStream.Write(headBytes, 0, headBytes.Length);
            return headBytes.Length;
        }

        /// <summary>
        /// 读取
        /// </summary>
        public void ReadFileStream(FileStream fileStream)
        {
            m_arrFileFlag = new byte[FIELD_LENGTH];
            fileStream.Read(m_arrFileFlag, 0, FIELD_LENGTH);
            //版本
            byte[] temp = new byte[sizeof(uint)];
            fileStream.Read(temp, 0, sizeof(uint));
            m_nVersion = BitConverter.ToInt32(temp, 0);
            //文件大小
            fileStream.Read(temp, 0, sizeof(uint));
            m_nFileSize = BitConverter.ToInt32(temp, 0);
            //文件数目
            fileStream.Read(temp, 0, sizeof(uint));
            m_nFileCount = BitConverter.ToInt32(temp, 0);
            //链接数目
            fileStream.Read(temp, 0, sizeof(uint));
            m_nLinkCount = BitConverter.ToInt32(temp, 0);
        }

        /// <summary>
        /// 文件头是否有效
        /// </summary>
        public bool IsValid()
        {
            // Rejects a header with a missing or wrong-length flag, a version below VERSION, or no
            // files.
            if (m_arrFileFlag == null
                || m_arrFileFlag.Length != FIELD_LENGTH
                || m_nVersion < VERSION
                || m_nFileCount < 1)
            {
                return false;
            }

            // Packs the flag bytes little-endian into an Int64, shifting byte i left by 8*i, so a
            // five-byte flag fills the low 40 bits. The result is then compared with INT_FLAG.
            Int64 field = 0;
            for (int i = 0; i < m_arrFileFlag.Length; i++)
            {
                field |= (Int64)m_arrFileFlag[i] << (i * 8);
            }

            return INT_FLAG == field;
        }

    }

    /// <summary>
    /// 每个ｈｅａｄ
    /// </summary>
    struct FileHeadInfo
    {
        /// <summary>
        /// Counts the UTF-8 name bytes plus one trailing zero byte.
        /// </summary>
        public int m_nFilenameLength;
        public byte[] m_arrFilename;
        public int m_nFileSize;
        /// <summary>
        /// 相对文件初始位置的偏移量
        /// </summary>
        public int m_nOffset;
        /// <summary>
        /// 压缩文件大小
        /// </summary>
        public int m_nCompressFileSize;

        /// <summary>
        /// Only the file-name part of filePath is kept, so inputs with the same name in different
        /// folders produce the same entry name. Example: "C:/a/plan.json" stores "plan.json" as 9
        /// bytes plus a zero, giving a length of 10. PackFiles fills in the offset and compressed
        /// size later.
        /// </summary>
        public FileHeadInfo(string filePath, int _fileSize, int _offset = 0, int _compressFileSize = 0)
        {
            var filename = Path.GetFileName(filePath);
            var filenameArr = Encoding.UTF8.GetBytes(filename);
            var filenameLen = filenameArr.Length + 1;

            m_nFilenameLength = filenameLen;
            m_arrFilename = new byte[m_nFilenameLength];
            Array.Copy(filenameArr, m_arrFilename, filenameArr.Length);
            m_arrFilename[filenameArr.Length] = (byte)0;
            m_nFileSize = _fileSize;
            m_nOffset = _offset;
            m_nCompressFileSize = _compressFileSize;
        }

        public int Size()
        {
            // The name bytes plus four ints (length prefix, file size, offset, compressed size).
            // For the example name that is 10 + 16 = 26 bytes.
            return m_nFilenameLength + sizeof(int) + sizeof(int) + sizeof(int) + sizeof(int);
        }

        public string GetFilename()
        {
            // A stored length under 4 (fewer than three bytes before the terminator) yields an
            // empty string. Otherwise the trailing zero is dropped before decoding.
            if (m_arrFilename == null || m_nFilenameLength < 4)
            {
                return "";
            }

            return Encoding.UTF8.GetString(m_arrFilename, 0, m_nFilenameLength - 1);
        }

        public byte[] GetByte()
        {
            List<byte> packBytes = new List<byte>();
            packBytes.AddRange(BitConverter.GetBytes(m_nFilenameLength));
            packBytes.AddRange(m_arrFilename);
            packBytes.AddRange(BitConverter.GetBytes(m_nFileSize));
            packBytes.AddRange(BitConverter.GetBytes(m_nOffset));
            packBytes.AddRange(BitConverter.GetBytes(m_nCompressFileSize));
            return packBytes.ToArray();
        }

        /// <summary>
        /// 写入
        /// </summary>
        public long WriteToFileStream(FileStream fileStream)
        {
            var headBytes = GetByte();
            fileStream.Write(headBytes, 0, headBytes.Length);
            return headBytes.Length;
        }

        /// <summary>
        /// 读取
        /// </summary>
        public void ReadFileStream(FileStream fileStream)
        {
            // The length read from the stream sizes the name buffer directly, so each head must be
            // read exactly where GetByte's layout places it.
            byte[] temp = new byte[sizeof(int)];
            fileStream.Read(temp, 0, sizeof(int));
            m_nFilenameLength = BitConverter.ToInt32(temp, 0);        
            m_arrFilename = new byte[m_nFilenameLength];
            fileStream.Read(m_arrFilename, 0, m_nFilenameLength);

            fileStream.Read(temp, 0, sizeof(int));
            m_nFileSize = BitConverter.ToInt32(temp, 0);

            fileStream.Read(temp, 0, sizeof(int));
            m_nOffset = BitConverter.ToInt32(temp, 0);

            fileStream.Read(temp, 0, sizeof(int));
            m_nCompressFileSize = BitConverter.ToInt32(temp, 0);
        }
    }

    /// <summary>
    /// 每个link
    /// </summary>
    public struct LinkInfo
    {
        public int m_nLength;
        public byte[] m_arrContent;
        public int m_nType;

        /// <summary>
        /// Content is encoded as ASCII with a trailing zero, so m_nLength is the byte count plus
        /// one. Encoding.ASCII turns non-ASCII characters into '?'.
        /// </summary>
        public LinkInfo(string _content, int _type)
        {
            var _contentByte = Encoding.ASCII.GetBytes(_content);
            var _contentLength = _contentByte.Length + 1;
            m_nLength = _contentLength;
            m_arrContent = new byte[m_nLength];
            Array.Copy(_contentByte, m_arrContent, _contentByte.Length);
            m_arrContent[_contentByte.Length] = (byte)0;
            m_nType = _type;
        }

        public int Size()
        {
            // Length prefix, content and type int, which comes to m_nLength + 8 bytes.
            return m_nLength + sizeof(int) + sizeof(int);
        }

        private byte[] GetByte()
        {
            byte[] buffer = new byte[sizeof(int) + sizeof(int) + m_nLength];
            List<byte> packBytes = new List<byte>();
            packBytes.AddRange(BitConverter.GetBytes(m_nLength));
            packBytes.AddRange(m_arrContent);
            packBytes.AddRange(BitConverter.GetBytes(m_nType));
            buffer = new byte[packBytes.Count];
            packBytes.CopyTo(buffer);
            return buffer;
        }
        /// <summary>
        /// 写入
        /// </summary>
        public long WriteToFileStream(FileStream fileStream)
        {
            byte[] buffer = GetByte();
            fileStream.Write(buffer, 0, buffer.Length);
            return buffer.Length;
        }
        /// <summary>
        /// 读取
        /// </summary>
        public void ReadFileStream(FileStream fileStream)
        {
            byte[] temp = new byte[sizeof(int)];
            fileStream.Read(temp, 0, sizeof(int));
            m_nLength = BitConverter.ToInt32(temp, 0);
            m_arrContent = new byte[m_nLength];

            fileStream.Read(m_arrContent, 0, m_nLength);
            fileStream.Read(temp, 0, sizeof(int));
            m_nType = BitConverter.ToInt32(temp, 0);
        }

        public string GetUrl()
        {
            // Returns null for a link that was never filled. Otherwise it decodes every byte
            // except the last.
            if (m_arrContent != null)
            {
                return Encoding.ASCII.GetString(m_arrContent, 0, m_arrContent.Length - 1);//文件尾部为0，Encoding.ASCII.GetString会把0编码成尖竖线，所以需要去除
            }
            return null;
        }
    }

    /// <summary>
    /// 方案工具类
    /// </summary>
    public class HPackCompress
    {
        /// <summary>
        /// 解压缩HPACK文件
        /// </summary>
        /// <param name="FolderPath">解压首个文件的储存位置</param>
        /// <param name="fileName">hpack文件地址</param>
        /// <param name="links">hpack文件中的 连接</param>
        /// <returns></returns>
        public static bool UnpackFiles(string FolderPath, string fileName,out List<LinkInfo> links)
        {
            // links is assigned before any failure path, so callers always receive a list. The
            // list may be empty, or partly filled if reading throws.
            links = new List<LinkInfo>();
            try
            {
                using (var readStream = new FileStream(fileName, FileMode.Open))
                {
                    var fileInfo = new FileInfo();
                    fileInfo.ReadFileStream(readStream);
                    // The header's recorded total size must equal the real file length. This
                    // catches truncated or extended packs before any entry is read.
                    if (!fileInfo.IsValid() || fileInfo.m_nFileSize != readStream.Length)
                    {
                        TSingleton<UIHelper>.Instance().LogMessage("invalid file！", MinoLix.HUD.MessageColor.Black);
                        Debug.Log("[HPackCompress.UnpackFiles] Attempt to unpack invalid file");
                        return false;
                    }


                    // Heads and then links are read back-to-back right after the header, mirroring
                    // the write order. The stream position after the links is not used, because
                    // each file is located by its absolute offset.
                    var fileHeads = new List<FileHeadInfo>();
                    for (int fileIndex = 0; fileIndex < fileInfo.m_nFileCount; ++fileIndex)
                    {
                        var fileHead = new FileHeadInfo();
                        fileHead.ReadFileStream(readStream);
                        fileHeads.Add(fileHead);
                    }

                    for (int linkIndex = 0; linkIndex < fileInfo.m_nLinkCount; linkIndex++)
                    {
                        var linkInfo = new LinkInfo();
                        linkInfo.ReadFileStream(readStream);
                        links.Add(linkInfo);
                    }

                    for (int index = 0; index < fileInfo.m_nFileCount; index++)
                    {
                        var fileHead = fileHeads[index];
                        readStream.Seek(fileHead.m_nOffset, SeekOrigin.Begin);
                        var fileName2 = fileHead.GetFilename();
                        var outputFileName = Path.Combine(FolderPath, fileName2);
                        // Each resolved output path is checked before anything is deleted or
                        // created. One bad name aborts the whole unpack, and files already
                        // extracted stay in place.
                        if (!IsInsideFolder(FolderPath, outputFileName))
                        {
                            TSingleton<UIHelper>.Instance().LogMessage("invalid file！", MinoLix.HUD.MessageColor.Black);
                            Debug.Log("[HPackCompress.UnpackFiles] Invalid file name in pack: " + fileName2);
                            return false;
                        }
                        MinoLix.Core.IO.FileHelper.DeleteFile(outputFileName);
                        // A ZOutputStream created without a compression level inflates what is
                        // written to it. Exactly m_nCompressFileSize bytes are read from the
                        // entry's offset, and the using block closes the output file.
                        using (ZOutputStream unZipStream = new ZOutputStream(new FileStream(outputFileName, FileMode.Create)))
                        {
                            var uncompressBuffer = new byte[fileHead.m_nCompressFileSize];
                            readStream.Read(uncompressBuffer, 0, uncompressBuffer.Length);
                            unZipStream.Write(uncompressBuffer, 0, uncompressBuffer.Length);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Any IO or decompression exception is logged and reported as false.
                Debug.LogError(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the file path to start,
        /// case-insensitively, with the folder plus a separator; an empty folder means the current
        /// directory. Example: folder "out" and name "../x.bin" resolve beside out, so the result
        /// is false. The appended separator also stops "out2" from matching "out".
        /// </summary>
        private static bool IsInsideFolder(string folderPath, string filePath)
        {
            string baseDir = string.IsNullOrEmpty(folderPath) ? Directory.GetCurrentDirectory() : Path.GetFullPath(folderPath);
            baseDir = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 压缩方案文件
        /// </summary>
        /// <param name="path">方案保存路径</param>
        /// <param name="files">文件</param>
        /// <param name="links">连接</param>
        /// <returns></returns>
        public static bool PackFiles(string path, List<string> files, List<LinkInfo> links)
        {
            var fileBuffers = new List<byte[]>();
            var fileHeads = new List<FileHeadInfo>();
            // The first pass reads every input fully. Unreadable paths are removed from the
            // caller's files list, and the index steps back so the element shifted into that slot
            // is not skipped.
            for (int fileIndex = 0; fileIndex < files.Count; fileIndex++)
            {
                //先读取文件内的数据到buffer里，以便计算文件占用的空间
                byte[] fileBuffer = null;
                try
                {
                    fileBuffer = File.ReadAllBytes(files[fileIndex]);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("[PackFiles] passed in invalid file: " + ex.Message);
                    //移除不存在的文件
                    files.RemoveAt(fileIndex);
                    fileIndex -= 1;
                    continue;
                }
                var fileHead = new FileHeadInfo(files[fileIndex], fileBuffer.Length);
                //文件名，文件大小信息成为FileInfo的一部分
                fileBuffers.Add(fileBuffer);
                fileHeads.Add(fileHead);
            }
            // Returns false when no readable file remains, before the output file is created.
            if (files.Count < 1)
            {
                return false;
            }

            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(path, FileMode.Create);
            }
            catch (Exception ex)
            {
                Debug.LogError("[PackFiles] " + ex.Message);
                return false;
            }

            //先压缩数据填入FileHeadInfo中
            var dataBuffer = new List<byte>();
            int offset = 0;
            for (int fileIndex = 0; fileIndex < files.Count; fileIndex++)
            {
                // Each file is compressed on its own at level -1, zlib's default, and its offset
                // is first recorded relative to the start of the data block. Example: compressed
                // sizes of 100 and 50 give offsets 0 and 100.
                var compress = new ZOutputStream(new MemoryStream(), -1);
                var buffer = fileBuffers[fileIndex];
                compress.Write(buffer, 0, buffer.Length);
                byte[] compressResultBuffer = null;
                compress.Close(out compressResultBuffer);
                dataBuffer.AddRange(compressResultBuffer);

                var fileHead = fileHeads[fileIndex];
                fileHead.m_nCompressFileSize = compressResultBuffer.Length;
                fileHead.m_nOffset = offset;
                fileHeads[fileIndex] = fileHead;

                offset += fileHead.m_nCompressFileSize;
            }

            //计算所有文件头的大小
            int fileHeadsSize = 0;
            for (int index = 0; index < files.Count; index++)
            {
                fileHeadsSize += fileHeads[index].Size();
            }

            //计算link的总大小
            var linkSize = 0;
            foreach (var linkInfo in links)
            {
                linkSize += linkInfo.Size();
            }

            //文件数目
            var fileCount = files.Count;
            //存储信息文件头的大小
            var fileInfo = new FileInfo(Encoding.ASCII.GetBytes("HPACK"), 1000, fileCount, links.Count);
            // The header region is the fixed FileInfo, all the heads and all the links. Continuing
            // the example with two 10-byte names and no links: 21 + 26 + 26 = 73, so the total
            // size is 73 + 150 = 223.
            var headSize = fileHeadsSize + linkSize + fileInfo.Size();
            //压缩文件大小 = 文件头信息大小 + 数据大小
            var totalSize = headSize + dataBuffer.Count;
            fileInfo.m_nFileSize = totalSize;
            //更新FileHeadInfo的偏移
            for (int fileIndex = 0; fileIndex < files.Count; fileIndex++)
            {
                // Shifts each relative offset by the header size so that offsets become absolute
                // file positions: 73 and 173 in the example. UnpackFiles seeks to these positions.
                var tempInfo = fileHeads[fileIndex];
                tempInfo.m_nOffset += headSize;
                fileHeads[fileIndex] = tempInfo;
            }

            // The write order must match UnpackFiles: header, heads, links, data. Offsets and
            // sizes are stored as int, so the layout relies on the whole pack staying below
            // int.MaxValue bytes.
            fileInfo.WriteToFileStream(fileStream);

            for (int fileIndex = 0; fileIndex < files.Count; fileIndex++)
            {
                fileHeads[fileIndex].WriteToFileStream(fileStream);
            }

            for (int linkIndex = 0; linkIndex < links.Count; ++linkIndex)
            {
                links[linkIndex].WriteToFileStream(fileStream);
            }

            fileStream.Write(dataBuffer.ToArray(), 0, dataBuffer.Count);
            fileStream.Close();

            return true;
        }
    }
}
