using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace PritaDex.Utility
{
    /// <summary>
    /// Reads a model asset file ("file://" URL or path) off the main thread; yielded, it waits
    /// until bytes holds the file's data (null when it can't be read).
    /// </summary>
    public class VisionAssetLoader : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Decrypt's result for data that is missing or too short to be an asset.
        /// </summary>
        public const int INVALID_DATA = -4;

        /// <summary>
        /// Decrypt's result for data in no encrypted form this build knows: it is used as it is.
        /// </summary>
        public const int NOT_ENCRYPTED = 1;

        private Task<byte[]> m_Reading;

        public VisionAssetLoader(string url)
        {
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            m_Reading = Task.Run(() => File.ReadAllBytes(path));
        }

        public byte[] bytes
        {
            get
            {
                return m_Reading.Status == TaskStatus.RanToCompletion ? m_Reading.Result : null;
            }
        }

        public override bool keepWaiting
        {
            get { return !m_Reading.IsCompleted; }
        }

        /// <summary>
        /// The assets this build's server hands out are plain asset bundles, so data is only
        /// checked: it decodes to nothing and the caller keeps the bytes it has.
        /// </summary>
        public static byte[] Decrypt(byte[] data, out int result)
        {
            result = data == null || data.Length == 0 ? INVALID_DATA : NOT_ENCRYPTED;
            return null;
        }

        public void Dispose()
        {
            m_Reading = Task.FromResult<byte[]>(null);
        }
    }
}
