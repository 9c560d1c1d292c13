/*
 * Holds two file system helpers. One wraps the Shell PathFileExists call; the other builds a
 * two-level directory named from the leading characters of a GUID string.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Tool
{
    public class FileExt
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool PathFileExists(StringBuilder path);

        /// <summary>
        /// 存在文件夹
        /// </summary>
        /// <param name="path"></param>
        public static void Exists(string path)
        {
            StringBuilder str = new StringBuilder();
            str.Append(path);
            PathFileExists(str);
        }

        /// <summary>
        /// 创建分片目录
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string GetGuidDirectory(string rootPath, string guid)
        {
            // For rootPath "data" and a guid starting "3fa8", the path is "data/3/fa"; guid needs
            // at least three characters or the indexing throws.
            string guidStructurePath = string.Format("{0}/{1}/{2}{3}", rootPath, guid[0], guid[1], guid[2]);
            // CreateDirectory also creates any missing parent folders, so neither the root nor the
            // first level has to exist beforehand.
            if (!Directory.Exists(guidStructurePath))
                Directory.CreateDirectory(guidStructurePath);

            return guidStructurePath;
        }
    }
}
