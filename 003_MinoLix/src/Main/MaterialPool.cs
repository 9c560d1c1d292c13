/*
 * Hands out copies of a template material and owns them, keeping at most 50 in a ring. Once the
 * ring is full, each new copy destroys the copy held in its slot. A material returned by
 * GetMaterial therefore stays valid only until 50 further calls or until Clear is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MinoLix.Core;

namespace MinoLix.Main
{
    class MaterialPool : TSingleton<MaterialPool>
    {
        private List<Material> m_Materials = new List<Material>();
        private const int MAX_COUNT = 50;

        private int m_nCurrentIndex;

        public void Clear()
        {
            for (int i = 0; i < m_Materials.Count; ++i )
            {
                UnityEngine.Object.Destroy(m_Materials[i]);
            }

            // Resetting the index makes the next call start filling from slot 0.
            m_Materials.Clear();
            m_nCurrentIndex = 0;
        }

        #region Utility
        public Material GetMaterial(Material template)
        {
            if (null == template || null == template.shader)
            {
                throw new System.InvalidOperationException("[MaterialPool.GetMaterial] passed in invalid material or shader");
            }
            // While the pool fills, m_nCurrentIndex equals m_Materials.Count, so Add places the
            // copy in the slot this index names.
            int currentIndex = m_nCurrentIndex;
            if (m_Materials.Count < MAX_COUNT)
            {
                m_Materials.Add(new Material(template));
            }
            else
            {
                // e.g. the 51st call destroys the copy made by the first call and reuses slot 0.
                UnityEngine.Object.Destroy(m_Materials[m_nCurrentIndex]);
                m_Materials[m_nCurrentIndex] = new Material(template);
            }
            // HideAndDontSave and DontUnloadUnusedAsset keep the copy out of saved scenes and stop
            // it being unloaded as unused.
            m_Materials[m_nCurrentIndex].hideFlags = HideFlags.DontSaveInBuild | HideFlags.DontUnloadUnusedAsset | HideFlags.HideAndDontSave;
            m_nCurrentIndex++;
            if(MAX_COUNT == m_nCurrentIndex)
            {
                m_nCurrentIndex = 0;
            }

            return m_Materials[currentIndex];
        }
        #endregion
    }
}
