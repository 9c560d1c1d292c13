// Engine stand-in: asynchronous operations and asset bundles; everything here completes at once.
using System;

namespace UnityEngine
{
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

    // Bundle contents are art the stand-in cannot read: a bundle holds one blank prefab.
    public class AssetBundle : Object
    {
        Object[] m_Assets;

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            var request = new AssetBundleCreateRequest();
            if (binary != null && binary.Length > 0)
                request.m_Bundle = new AssetBundle { name = "AssetBundle" };
            else
                Debug.LogError("AssetBundle.LoadFromMemoryAsync: the data is empty.");
            return request;
        }

        public Object[] LoadAllAssets()
        {
            if (m_Assets == null)
                m_Assets = new Object[] { Placeholders.MakeAsset(name) };
            return (Object[])m_Assets.Clone();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest { m_Assets = LoadAllAssets() };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && m_Assets != null)
            {
                foreach (Object o in m_Assets)
                    Object.DestroyImmediate(o);
            }
            m_Assets = null;
            Object.DestroyImmediate(this);
        }
    }
}
