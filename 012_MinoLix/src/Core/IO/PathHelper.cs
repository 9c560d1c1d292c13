/*
 * Provides static path helpers that turn backslashes into '/' and cache a few base directories.
 * writablePath and baseAssetURI are computed on first read, from the process's current directory
 * and Unity's streaming assets path, normalised to end in '/', and reused afterwards. The public
 * fields let code preset these values, and a non-empty preset is returned as is. Combine,
 * GetWritablePath and GetStreamAssetPath join a relative path onto those bases with '/'
 * separators.
 */
using System.IO;
using System;
using UnityEngine;

namespace MinoLix.Core.IO
{
    public static class PathHelper
    {
        /// <summary>
        /// Cache behind writablePath; an empty string means not yet computed.
        /// </summary>
        public static string s_WritablePath = "";
        public static string s_BaseAssetURI = "";
        private static string s_BaseDir = "";
        /// <summary>
        /// Directory exists at path.(if double / will get error)
        /// </summary>
        public static bool Exists(string dir)
        {
            return Directory.Exists(dir);
        }

        /// <summary>
        /// 目录是否包含非法字符
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsValidDirectory(string path)
        {
            char[] invalidChars = Path.GetInvalidPathChars();
            return invalidChars == null ? true : path.IndexOfAny(invalidChars) == -1;
        }

        /// <summary>
        /// 文件名是否包含非法字符
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsValidFilename(string path)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            // The file-name set also contains the directory separator, so "a/b.txt" fails here
            // while IsValidDirectory accepts it.
            return invalidChars == null ? true : path.IndexOfAny(invalidChars) == -1;
        }

        public static string GetCurrentDirectory()
        {
            return Environment.CurrentDirectory.Replace('\\', '/');
        }

        /// <summary>
        /// Get path combine.
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            // Path.Combine returns path2 alone when it is rooted, so the base is then ignored.
            // Combining "C:/game/" with "save\a.ini" gives "C:/game/save/a.ini".
            return Path.Combine(path1, path2).Replace('\\', '/');
        }

        /// <summary>
        /// 格式化路径
        /// </summary>
        private static string ValidataPath(string path)
        {
            // "C:\game" becomes "C:/game/", and an already terminated path gets no second '/'.
            path = path.Replace('\\', '/');
            if (!path.EndsWith("/"))
            {
                path += "/";
            }
            return path;
        }

        /// <summary>
        /// 获取文件所在目录的路径
        /// </summary>
        /// <param name="filepath">原始路径[ccc/aaa/bbb.xml]</param>
        /// <returns>目录路径[ccc/aaa/]</returns>
        public static string GetDirectory(string filepath)
        {
            // Returns Path.GetDirectoryName unchanged, with no trailing separator and no '/'
            // normalisation.
            return Path.GetDirectoryName(filepath);
        }

        /// <summary>
        /// 获取路径中的文件名
        /// </summary>
        /// <param name="filepath">原始路径[ccc/aaa/bbb.xml]</param>
        /// <returns>文件名[bbb.xml]</returns>
        public static string GetFilename(string filepath)
        {
            return Path.GetFileName(filepath);
        }

        /// <summary>
        /// Create directory at path.
        /// </summary>
        public static bool CreateDirectory(string path)
        {
            // Any failure, such as an invalid path or missing permission, comes back only as false
            // and the exception is discarded. A directory that already exists counts as success.
            try
            {
                Directory.CreateDirectory(path);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Delete directory at path.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive)
        {
            try
            {
                Directory.Delete(path, recursive);
            }
            catch (Exception e)
            {
                // Braces in the exception text are doubled because a single string argument binds
                // to StaticLogger's format overload, which runs it through composite formatting.
                StaticLogger.Error(("[DeleteDirectory] " + e).Replace("{", "{{").Replace("}", "}}"));
            }
        }

        /// <summary>
        /// 可写路径(详情参考: http://docs.unity3d.com/ScriptReference/Application-persistentDataPath.html)
        /// </summary>
        public static string writablePath
        {
            get
            {
                // A preset value is returned untouched, without '/' normalisation.
                if (!string.IsNullOrEmpty(s_WritablePath)) return s_WritablePath;
                s_WritablePath = GetCurrentDirectory();
                s_WritablePath = ValidataPath(s_WritablePath);
                return s_WritablePath;
            }
        }

        /// <summary>
        /// 获取相对于可写目录的路径
        /// </summary>
        public static string GetWritablePath(string pathRelativeToRoot)
        {
            return Combine(writablePath, pathRelativeToRoot);
        }

        /// <summary>
        /// 基础资源目录(详情参考: http://docs.unity3d.com/ScriptReference/Application-streamingAssetsPath.html)
        /// </summary>
        public static string baseAssetURI
        {
            get
            {
                if (!string.IsNullOrEmpty(s_BaseAssetURI)) return s_BaseAssetURI;
                // Cached after the first read, the same way as writablePath.
                s_BaseAssetURI = ValidataPath(Application.streamingAssetsPath);
                return s_BaseAssetURI;
            }
        }

        /// <summary>
        /// 获取相对于基础资源目录的路径
        /// </summary>
        public static string GetStreamAssetPath(string pathRelativeToRoot)
        {
            // An empty relative path returns the base itself, ending in '/'.
            if (string.IsNullOrEmpty(pathRelativeToRoot))
                return baseAssetURI;

            return Combine(baseAssetURI, pathRelativeToRoot);
        }

        /// <summary>
        /// 程序所在目录
        /// </summary>
        public static string baseDir
        {
            get
            {
                // Unlike writablePath, this cached directory gets no trailing '/'.
                if (string.IsNullOrEmpty(s_BaseDir))
                {
                    s_BaseDir = GetCurrentDirectory();
                }
                return s_BaseDir;
            }
        }
    }
}
