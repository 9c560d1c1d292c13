/*
 * Ties one material slot of a model part to the part objects that render it and swaps that slot's
 * material asynchronously. The constructor and AddSubObject record each part renderer's shared
 * materials in the owning Spawn3D's RendererMaterials; ChangeMaterial starts a load through
 * MaterialManager, whose callback ChangeMaterialPure writes the loaded material into slot Index of
 * every part and updates that record. The class also serves as the coroutine host for the load,
 * passing coroutines on to SystemManager. The event classes at the end carry no data; their type
 * alone names what happened.
 */
using MinoLix.Core;
using MinoLix.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game
{
    public class Spawn3DMaterialInfo : ICoroutineHelper {
        public EmMaterial Material { get; set; }
        public string PartName { get; set; }
        public int Index { get { return m_index; } set { m_index = value; } }
        Spawn3D m_Parent = null;
        public List<GameObject> PartObjs = new List<GameObject>();
        /// <summary>
        /// -1 means no slot, so ChangeMaterial refuses to run.
        /// </summary>
        private int m_index = -1;

        public Spawn3DMaterialInfo()
        {
        }

        public Spawn3DMaterialInfo(GameObject partObj, EmMaterial mat, string partName, int nIndexInRenderer, Spawn3D obj3D)
        {
            PartObjs.Add(partObj);
            Material = mat;
            PartName = partName;
            Index = nIndexInRenderer;
            m_Parent = obj3D;
            // Only the first renderer under the part is recorded.
            Renderer lastRenderer = partObj != null ? partObj.GetComponentInChildren<Renderer>() : null;
            if (obj3D != null && lastRenderer != null && lastRenderer.sharedMaterials != null)
            {
                obj3D.RendererMaterials[lastRenderer] = lastRenderer.sharedMaterials;
            }
        }

        public Spawn3DMaterialInfo Copy()
        {
            // A shallow copy: a new list of the same GameObjects and the same parent, with nothing
            // added to RendererMaterials.
            return new Spawn3DMaterialInfo()
            {
                PartObjs = new List<GameObject>(PartObjs),
                Material = Material,
                PartName = PartName,
                Index = Index,
                m_Parent = m_Parent
            };
        }

        public void AddSubObject(GameObject partObj)
        {
            Renderer lastRenderer = partObj != null ? partObj.GetComponentInChildren<Renderer>() : null;
            if (m_Parent != null && lastRenderer != null && lastRenderer.sharedMaterials != null)
            {
                m_Parent.RendererMaterials[lastRenderer] = lastRenderer.sharedMaterials;
            }
            PartObjs.Add(partObj);
        }

        /// <summary>
        /// Returns true once the load is requested, before the material is applied; data is not
        /// used.
        /// </summary>
        public bool ChangeMaterial(EmMaterial mat, object data = null)
        {
            if (Index < 0) return false;

            TSingleton<MaterialManager>.Instance().AsyncLoadMaterial(mat, this, ChangeMaterialPure, null);

            return true;
        }

        protected void ChangeMaterialPure(EmMaterial mat, object obj)
        {
            foreach(GameObject obj3d in PartObjs)
            {
                if (null == obj3d) continue;

                Renderer renderer = obj3d.GetComponentInChildren<Renderer>(true);
                // Editing the returned array changes nothing until it is assigned back below.
                Material[] materials = renderer.materials;

                // An index past the renderer's slots leaves its materials as they were, though
                // they are still assigned and recorded.
                if (Index >= 0 && Index < materials.Length)
                    materials[Index] = mat.material;

                renderer.materials = materials;
                m_Parent.RendererMaterials[renderer] = materials;
            }
            Material = mat;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return TSingletonComponent<SystemManager>.Instance().StartCoroutine(routine);
        }
    }

    public class Spawn3DInstantiate : ObservedEvent
    {
        public Spawn3DInstantiate() { }
    }

    public class Spawn3DMeshInited : ObservedEvent
    {
        public Spawn3DMeshInited() { }
    }

    public class Spawn3DSelected : ObservedEvent
    {
        public Spawn3DSelected() { }
    }

    public class Spawn3DUnselected : ObservedEvent
    {
        public Spawn3DUnselected() { }
    }

    public class Spawn3DMoved : ObservedEvent
    {
        public Spawn3DMoved() { }
    }

    public class Spawn3DRotated : ObservedEvent
    {
        public Spawn3DRotated() { }
    }

    public class Spawn3DScaled : ObservedEvent
    {
        public Spawn3DScaled() { }
    }

    public class Spawn3DUpdateOwner : ObservedEvent
    {
        public Spawn3DUpdateOwner() { }
    }

    public class Spawn3DLoadFailed : ObservedEvent
    {
        public Spawn3DLoadFailed() { }
    }
}
