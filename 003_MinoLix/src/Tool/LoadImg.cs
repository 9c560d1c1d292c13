using System;
using System.Collections.Generic;
using System.IO;
using MinoLix.Core;
using UnityEngine;

namespace MinoLix.Tool
{
    /// <summary>
    /// Image files as textures, each file read once; the callback gets the path, the texture
    /// (null when the file can't be read as an image) and the caller's own object.
    /// </summary>
    public class LoadImg : TSingleton<LoadImg>
    {
        private Dictionary<string, Texture2D> m_Textures = new Dictionary<string, Texture2D>();

        public void LoadTexture(string path, Action<string, Texture2D, object> onLoaded, object userData = null)
        {
            Texture2D texture;
            if (path == null || !m_Textures.TryGetValue(path, out texture) || texture == null)
            {
                texture = Read(path);
            }
            onLoaded?.Invoke(path, texture, userData);
        }

        /// <summary>
        /// Reads the file again, for a file that changed since it was loaded.
        /// </summary>
        public void ReloadTexture(string path, Action<string, Texture2D, object> onLoaded, object userData = null)
        {
            if (path != null)
            {
                m_Textures.Remove(path);
            }
            LoadTexture(path, onLoaded, userData);
        }

        private Texture2D Read(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.name = Path.GetFileNameWithoutExtension(path);
            if (!texture.LoadImage(File.ReadAllBytes(path)))
            {
                return null;
            }
            m_Textures[path] = texture;
            return texture;
        }
    }
}
