/*
 * Wraps System.IO calls so that failures become a logged warning and a return value instead of an
 * exception. ReadFileAsync is an iterator meant to run as a coroutine. It opens the file for
 * shared reading, reads it in fixed-size pieces and yields between pieces. The callback can pause
 * or stop the read through the object it returns.
 */
using System;
using System.Collections;
using System.IO;

namespace MinoLix.Core.IO
{
    /// <summary>
    /// File operations that log a failure instead of throwing.
    /// </summary>
    public static class FileHelper
    {
        public static bool Exists(string strPath)
        {
            // A null or empty path counts as missing without reaching File.Exists.
            return !string.IsNullOrEmpty(strPath) && File.Exists(strPath);
        }

        public static bool CopyFile(string strSource, string strDest, bool bOverwrite = false)
        {
            try
            {
                string strDir = Path.GetDirectoryName(strDest);
                if (!string.IsNullOrEmpty(strDir))
                {
                    // Missing destination folders are created first; a destination with no folder
                    // part skips this.
                    Directory.CreateDirectory(strDir);
                }
                // With bOverwrite false, an existing destination makes File.Copy throw, which ends
                // as a warning and a false return.
                File.Copy(strSource, strDest, bOverwrite);
                return true;
            }
            catch (Exception e)
            {
                StaticLogger.Warning("[FileHelper.CopyFile] " + strSource + " -> " + strDest + ": " + e.Message);
                return false;
            }
        }

        public static void DeleteFile(string strPath)
        {
            try
            {
                if (Exists(strPath))
                {
                    File.Delete(strPath);
                }
            }
            catch (Exception e)
            {
                StaticLogger.Warning("[FileHelper.DeleteFile] " + strPath + ": " + e.Message);
            }
        }

        /// <summary>
        /// Reads a file a chunk of at most nBufferSize bytes a frame, handing each chunk (an array
        /// of exactly its length) to onRead; reading ends at the file's end or when the switch
        /// onRead returns is stopped (a paused one holds it). A file that can't be read gives one
        /// call with false.
        /// </summary>
        public static IEnumerator ReadFileAsync(string strPath, int nBufferSize, Func<bool, byte[], int, AsyncSwith> onRead)
        {
            FileStream stream = null;
            try
            {
                stream = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                StaticLogger.Warning("[FileHelper.ReadFileAsync] " + strPath + ": " + e.Message);
            }
            if (stream == null)
            {
                onRead(false, null, 0);
                yield break;
            }
            using (stream)
            {
                // A size below 1 still reads one byte at a time.
                byte[] buffer = new byte[Math.Max(nBufferSize, 1)];
                while (true)
                {
                    int length;
                    try
                    {
                        length = stream.Read(buffer, 0, buffer.Length);
                    }
                    catch (Exception e)
                    {
                        StaticLogger.Warning("[FileHelper.ReadFileAsync] " + strPath + ": " + e.Message);
                        onRead(false, null, 0);
                        yield break;
                    }
                    if (length == 0)
                    {
                        // End of file ends the loop with no further callback.
                        yield break;
                    }
                    // A full read hands over the shared buffer itself, which the next read
                    // overwrites, so onRead must copy it to keep it. Only the last, shorter piece
                    // gets its own array. For example, 10 bytes with size 4 give 4 and 4 in the
                    // buffer, then a new 2-byte array.
                    byte[] chunk = buffer;
                    if (length < buffer.Length)
                    {
                        chunk = new byte[length];
                        Array.Copy(buffer, chunk, length);
                    }
                    AsyncSwith controler = onRead(true, chunk, length);
                    yield return null;
                    // A null switch means keep reading, and Stop ends the read even while paused.
                    while (controler != null && controler.Pause && !controler.Stop)
                    {
                        yield return null;
                    }
                    if (controler != null && controler.Stop)
                    {
                        yield break;
                    }
                }
            }
        }
    }
}
