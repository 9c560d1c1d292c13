// Engine stand-in: asynchronous operations and asset bundles; everything here completes at once.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Every operation here is finished as soon as it exists: isDone is always true and progress
    /// always 1 in this stub, unlike Unity, where they stay false and below 1 while the operation
    /// runs, so a caller waiting on them resumes within the same frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone
        {
            get { return true; }
        }

        public virtual float progress
        {
            get { return isDone ? 1f : 0f; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal Object[] m_Assets;

        public Object[] allAssets
        {
            get { return m_Assets; }
        }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;

        public AssetBundle assetBundle
        {
            get { return m_Bundle; }
        }
    }

    // A bundle here is a text file in the form of the prefab files (Resources): its lines describe one
    // prefab, named by its line "UnityEngine.GameObject m_Name=NAME". Its assets are the materials of
    // the prefab's renderers, then the prefab: a material bundle is a prefab holding only a renderer.
    public class AssetBundle : Object
    {
        GameObject m_Prefab;
        Object[] m_Assets;

        /// <summary>
        /// The bytes are read as UTF-8 prefab text, whereas Unity's LoadFromMemoryAsync expects
        /// binary asset bundle data.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            var request = new AssetBundleCreateRequest();
            if (binary == null || binary.Length == 0)
            {
                Debug.LogError("AssetBundle.LoadFromMemoryAsync: the data is empty.");
                return request;
            }
            var prefab = new GameObject("AssetBundle", false);
            try
            {
                Resources.Read(prefab, Encoding.UTF8.GetString(binary).Split('\n'), "asset bundle");
                request.m_Bundle = new AssetBundle { name = prefab.name, m_Prefab = prefab };
            }
            catch (Exception e)
            {
                Object.DestroyImmediate(prefab);
                Debug.LogError("AssetBundle.LoadFromMemoryAsync: the data is no asset bundle: " + e.Message);
            }
            return request;
        }

        public Object[] LoadAllAssets()
        {
            if (m_Assets == null)
            {
                var assets = new List<Object>();
                foreach (Renderer r in m_Prefab.GetComponentsInChildren<Renderer>(true))
                {
                    foreach (Material m in r.sharedMaterials)
                    {
                        if (m != null && !assets.Contains(m))
                            assets.Add(m);
                    }
                }
                assets.Add(m_Prefab);
                m_Assets = assets.ToArray();
            }
            return (Object[])m_Assets.Clone();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest { m_Assets = LoadAllAssets() };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Assets ?? new Object[] { m_Prefab })
                    Object.DestroyImmediate(o);
            }
            m_Assets = null;
            Object.DestroyImmediate(this);
        }
    }
}
