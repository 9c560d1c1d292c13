/*
 * Keeps a registry of EmMaterial objects keyed by the decimal string of their hash code, and loads
 * materials asynchronously through a coroutine. Map registers a material, GetMaterial looks it up
 * by that same string, and Clear destroys every registered material and empties the registry.
 * AsyncLoadMaterial runs LoadMaterialCoroutine on the given host only while the material is empty;
 * in both cases the callback receives the material with the caller's data.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// 材质管理器
    /// </summary>
    public class MaterialManager : TSingleton<MaterialManager>
    {
        /// <summary>
        /// 添加材质
        /// </summary>
        /// <param name="mat">材质</param>
        public void Map(EmMaterial mat)
        {
            // For example, a hash code of 1234 gives the key "1234", and GetMaterial must be
            // passed that exact string.
            string key = mat.GetHashCode().ToString();
            // When the key is already present, the new material is ignored and the first one
            // mapped stays.
            if (!m_dicEmMaterialMap.ContainsKey(key))
            {
                m_dicEmMaterialMap.Add(key, mat);
            }
        }
        /// <summary>
        /// 获取材质
        /// </summary>
        /// <param name="matHash">材质哈希码</param>
        public EmMaterial GetMaterial(string matHash)
        {
            // A missing key returns null rather than throwing, as the indexer would.
            if (m_dicEmMaterialMap.ContainsKey(matHash))
            {
                return m_dicEmMaterialMap[matHash];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 清除materialmap
        /// </summary>
        public void Clear()
        {
            StaticLogger.Warning("Destroy EmMaterial Count ; " + m_dicEmMaterialMap.Count);
            // Materials handed out earlier by GetMaterial are destroyed here as well.
            foreach (var item in m_dicEmMaterialMap)
            {
                item.Value.Destroy();
            }
            m_dicEmMaterialMap.Clear();
        }

        /// <summary>
        /// 异步加载材质
        /// </summary>
        /// <param name="mat">材质资源</param>
        public bool AsyncLoadMaterial(EmMaterial mat, ICoroutineHelper obj, Action<EmMaterial, object> cb = null, object data = null)
        {
            // Null input returns false without invoking the callback.
            if (mat == null)
            {
                return false;
            }
            if (obj == null)
            {
                return false;
            }
            // An already loaded material completes synchronously, so the callback runs before this
            // method returns.
            if (mat.IsEmpty())
            {
                obj.StartCoroutine(LoadMaterialCoroutine(mat, cb, data));
            }
            else
            {
                if (cb != null)
                {
                    cb(mat, data);
                }
            }
            return true;
        }

        /// <summary>
        /// 异步加载材质
        /// </summary>
        /// <param name="mat">材质资源</param>
        public bool AsyncLoadMaterial(EmMaterial mat, MonoBehaviour obj, Action<EmMaterial, object> cb = null, object data = null)
        {
            if (mat == null)
            {
                return false;
            }
            if (obj == null)
            {
                return false;
            }
            // Same flow as the ICoroutineHelper overload, with a MonoBehaviour as host.
            if (mat.IsEmpty())
            {
                obj.StartCoroutine(LoadMaterialCoroutine(mat, cb, data));
            }
            else
            {
                if (cb != null)
                {
                    cb(mat, data);
                }
            }
            return true;
        }

        /// <summary>
        /// 异步加载材质协成
        /// </summary>
        /// <param name="mat">材质</param>
        /// <param name="cb">材质加载完成回调</param>
        /// <param name="data">用户自定义数据</param>
        private IEnumerator LoadMaterialCoroutine(EmMaterial mat, Action<EmMaterial, object> cb, object data)
        {
            yield return mat.AsyncLoad();

            // Failure only logs a warning and the callback still runs, so callers must check
            // IsEmpty themselves.
            if (mat.IsEmpty())
            {
                Debug.LogWarningFormat("material(Name: {0} ; ID: {1}) load failed, to set default!", mat.Name, mat.AssetID);
            }

            cb?.Invoke(mat, data);
        }
        /// <summary>
        /// Loading does not add entries here; only Map does.
        /// </summary>
        private Dictionary<string, EmMaterial> m_dicEmMaterialMap = new Dictionary<string, EmMaterial>();
    }
}
