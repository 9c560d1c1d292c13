/*
 * Turns meshes from a StandardMeshFactory into child GameObjects, then manages their materials,
 * colliders and visibility. OnMeshCreated gives each mesh key its own child with a filter,
 * collider, renderer and MeshUvSetting, records a PolygonInfo for that key in a PolygonMapping,
 * applies materials and runs queued callbacks. Later methods take keys from that mapping and use
 * each key as an index into the MeshRenderers under the mapping's object. A key therefore reaches
 * its own mesh only while key values match child order. Public methods that read the mapping
 * return early, false or an empty list before OnMeshCreated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using UnityEngine;

namespace MinoLix.Game.selroRex
{
    public static class ModelType
    {
        public static string HouseBsp_FloorCeiling = "HouseBsp_FloorCeiling";
        public static string HouseBsp_Wall = "HouseBsp_Wall";
        public static string HouseBsp_WallCover = "HouseBsp_WallCover";
        public static string HouseBsp_Flue = "HouseBsp_Flue";
        public static string StairBsp = "StairBsp";
        public static string SpiralColumn = "SpiralColumn";
    }

    public class Model : alteNex.selroRex.TModel<alteNex.selroRex.StandardMeshFactory>
    {
        /// <summary>
        /// Created in OnMeshCreated and null before then. It maps each mesh key to the PolygonInfo
        /// that records its flag, brush, material and GameObject.
        /// </summary>
        protected PolygonMapping m_PolygonMapping;

        /// <summary>
        /// Callbacks queued by AddOnMeshCreate and drained at the end of OnMeshCreated. Each one
        /// runs once and is removed.
        /// </summary>
        protected Queue<Action> OnMeshCreateActs = new Queue<Action>();

        public GameObject GetPolygonMappingObj()
        {
            if (m_PolygonMapping != null)
            {
                return m_PolygonMapping.gameObject;
            }

            return null;
        }

        public override void OnMeshCreated(Dictionary<int, Mesh> mapMeshs,
            Dictionary<int, alteNex.selroRex.StandardMeshFactory.Element> mapElements)
        {
            // The mapping component is added to the root returned by CreateMeshRoot. Every later
            // renderer lookup searches under that same root.
            GameObject rootObj = CreateMeshRoot();
            m_PolygonMapping = rootObj.AddComponent<PolygonMapping>();

            Transform rootTransform = rootObj.transform;

            foreach (KeyValuePair<int, Mesh> m in mapMeshs)
            {
                // Each mesh key must exist in mapElements; a missing key throws and stops the
                // loop. A brush that is not an EmBrush becomes null here, and its Data is only
                // read when no material is found.
                var e = mapElements[m.Key];
                var brush = e.brush as EmBrush;

                // 1 创建GameObject
                GameObject meshObj = new GameObject(m.Key.ToString());
                meshObj.layer = LayerMask.NameToLayer("BSP");

                Transform meshTransform = meshObj.transform;
                // Resets the local transform so the vertices keep their positions relative to the
                // root. SetAsLastSibling appends the child, so child order follows the order in
                // which meshes are enumerated.
                meshTransform.SetParent(rootTransform);
                meshTransform.localPosition = Vector3.zero;
                meshTransform.localRotation = Quaternion.identity;
                meshTransform.localScale = Vector3.one;
                meshTransform.SetAsLastSibling();

                // 2 添加MeshFilter和Mesh
                MeshFilter meshFilter = meshObj.AddComponent<MeshFilter>();
                meshFilter.sharedMesh = m.Value;

                // 3 添加MeshCollider
                meshObj.AddComponent<MeshCollider>();

                // 4 添加MeshRenderer，创建并设置材质
                MeshRenderer meshRenderer = meshObj.AddComponent<MeshRenderer>();
                // MeshUvSetting reads the MeshFilter's mesh in its Start, which runs later, so the
                // filter assigned above is already in place.
                meshObj.AddComponent<MeshUvSetting>();

                EmMaterial mat = null;
                // Material choice: a name containing Default goes to GetDefaultMaterial, and any
                // other non-empty name is looked up in MaterialManager. An empty name or a null
                // result falls back to the brush's own material, or to a new EmMaterial when that
                // is null.
                if (!string.IsNullOrEmpty(e.materialName) && e.materialName.Contains("Default"))
                {
                    //墙体用的 e.materialName 传的是DefaultProperty.WALL_MATERIAL，表示用默认墙的材质
                    //吊顶 e.materialName 有传值： DefaultProperty.DROPCEILING_MATERIAL
                    mat = GetDefaultMaterial(e.materialName);
                }
                else if (!string.IsNullOrEmpty(e.materialName))
                {
                    mat = MaterialManager.Instance().GetMaterial(e.materialName);
                }

                if (mat == null)
                {
                    mat = brush.Data.m_Material != null ? brush.Data.m_Material : new EmMaterial();
                }

                // The renderer gets the material immediately, even when the EmMaterial is still
                // empty. InitMaterials below loads empty ones and assigns them again.
                meshRenderer.material = mat.material;

                // 5 添加PolygonInfo
                PolygonInfo pg = new PolygonInfo((PolygonFlags)e.surfFlags, brush, mat, meshObj);
                // The mesh key becomes the PolygonInfo id used by every later lookup. The
                // element's surface flags are cast to PolygonFlags.
                m_PolygonMapping.Map(m.Key, pg);
            }

            // 6 材质初始化
            InitMaterials();

            // 7 回调
            ExecuteAllOnMeshCreateActs();
        }

        /// <summary>
        /// Queued actions run only when a later OnMeshCreated finishes. Nothing in this class runs
        /// them for meshes that already exist.
        /// </summary>
        public void AddOnMeshCreate(Action act)
        {
            OnMeshCreateActs.Enqueue(act);
        }

        protected void ExecuteAllOnMeshCreateActs()
        {
            // Drains the queue one action at a time, skipping null entries. An exception in one
            // action is logged without stopping the rest. An action enqueued during the loop also
            // runs in the same pass.
            while (OnMeshCreateActs.Count > 0)
            {
                Action act = OnMeshCreateActs.Dequeue();
                try
                {
                    if (act != null)
                    {
                        act();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// For each mapped polygon, an empty EmMaterial starts an asynchronous load that applies
        /// the material when it arrives. Otherwise the material is applied to that single renderer
        /// at once.
        /// </summary>
        protected void InitMaterials()
        {
            if (m_PolygonMapping == null)
            {
                return;
            }

            Dictionary<int, PolygonInfo> dicInfo = m_PolygonMapping.GetMappings();
            foreach (KeyValuePair<int, PolygonInfo> kvp in dicInfo)
            {
                EmMaterial EmMat = kvp.Value.EmMaterial;
                if (EmMat.IsEmpty())
                {
                    StartCoroutine(LoadMaterialCoroutine(EmMat, kvp.Key));
                    continue;
                }

                List<int> idList = new List<int>();
                idList.Add(kvp.Key);
                ChangeMaterialPure(idList, EmMat.material);
            }
        }

        /// <summary>
        /// Applies mat to every renderer whose polygon has the given flag. Returns false when there
        /// is no mapping or no matching polygon, and true otherwise.
        /// </summary>
        public bool ChangeMaterial(PolygonFlags flag, Material mat)
        {
            if (m_PolygonMapping == null)
            {
                return false;
            }

            List<int> matIds = m_PolygonMapping.MaterialIds(flag);
            if (matIds.Count < 1)
            {
                return false;
            }

            ChangeMaterialPure(matIds, mat);
            return true;
        }

        /// <summary>
        /// Restores each polygon with the flag to its brush's own material, skipping brushes whose
        /// material is null or empty. Returns true whenever the mapping exists, even if nothing
        /// matched.
        /// </summary>
        public bool ResetMaterial(PolygonFlags flag)
        {
            if (m_PolygonMapping == null)
            {
                return false;
            }

            var dic = m_PolygonMapping.GetPolygonInfo(t => t.Flag == flag);
            foreach (var pair in dic)
            {
                var brushData = pair.Value.OwnerBrush.Data;
                if (brushData.m_Material != null && !brushData.m_Material.IsEmpty())
                {
                    System.Collections.Generic.List<int> list = new List<int>();
                    list.Add(pair.Key);
                    ChangeMaterialPure(list, brushData.m_Material.material);
                }
            }

            return true;
        }

        /// <summary>
        /// Works like the flag overload but selects polygons with a predicate. A null mat also
        /// returns false, after logging the same error as a missing mapping.
        /// </summary>
        public bool ChangeMaterial(Func<PolygonInfo, bool> match, Material mat)
        {
            if (m_PolygonMapping == null || mat == null)
            {
                Debug.LogError(
                    $"[Model][ChangeMaterial] Can't find PolygonMapping!");
                return false;
            }

            List<int> matIds = m_PolygonMapping.MaterialIds(match);
            if (matIds.Count < 1)
            {
                return false;
            }

            ChangeMaterialPure(matIds, mat);
            return true;
        }

        /// <summary>
        /// getMat is asked for a material for each matching polygon, and a null answer leaves that
        /// renderer unchanged. Returns true whenever the mapping exists.
        /// </summary>
        public bool ResetMaterial(Func<PolygonInfo, bool> matchPolygonInfo, Func<PolygonInfo, Material> getMat)
        {
            if (m_PolygonMapping == null)
            {
                return false;
            }

            var dic = m_PolygonMapping.GetPolygonInfo(matchPolygonInfo);
            foreach (var pair in dic)
            {
                Material mat = getMat(pair.Value);
                if (mat != null)
                {
                    List<int> list = new List<int>();
                    list.Add(pair.Key);
                    ChangeMaterialPure(list, mat);
                }
            }

            return true;
        }

        /// <summary>
        /// Stores EmMat on the polygon before applying it, so the PolygonInfo shows the new
        /// material even while it is still loading. An empty material loads in a coroutine, and
        /// callback fires only after a successful load. Otherwise the material is applied and
        /// callback runs at once. An unknown id logs an error and never calls callback.
        /// </summary>
        public void ChangeMaterialById(int matId, EmMaterial EmMat, Action callback)
        {
            if (m_PolygonMapping == null)
            {
                return;
            }

            PolygonInfo polygon = m_PolygonMapping.GetPolygonInfo(matId);
            if (polygon == null)
            {
                Debug.LogError($"[Model][ChangeMaterialById] Can't find PolygonInfo! id = {matId}");
                return;
            }

            polygon.EmMaterial = EmMat;

            if (polygon.EmMaterial.IsEmpty())
            {
                StartCoroutine(LoadMaterialCoroutine(polygon.EmMaterial, matId, callback));
                return;
            }

            List<int> ids = new List<int>();
            ids.Add(matId);
            ChangeMaterialPure(ids, polygon.EmMaterial.material);
            callback?.Invoke();
        }

        /// <summary>
        /// Yields on the EmMaterial's own asynchronous load. If it is still empty afterwards, the
        /// failure is logged and neither the renderer nor the callback is touched, so the renderer
        /// keeps its previous material.
        /// </summary>
        protected IEnumerator LoadMaterialCoroutine(EmMaterial EmMat, int matId, Action callback = null)
        {
            yield return EmMat.AsyncLoad();
            if (EmMat.IsEmpty())
            {
                Debug.LogErrorFormat("material(Name: {0} ; ID: {1}) load failed, to set default!", EmMat.Name,
                    EmMat.AssetID);
            }
            else
            {
                List<int> ids = new List<int>();
                ids.Add(matId);
                ChangeMaterialPure(ids, EmMat.material);
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Collects renderers under the mapping's root, inactive ones included, and uses each id as
        /// an index into that array. With 5 renderers, ids 2 and 7 change only renderer 2, and id 7
        /// is ignored.
        /// </summary>
        protected void ChangeMaterialPure(List<int> matIds, Material mat)
        {
            MeshRenderer[] mrs = m_PolygonMapping.GetComponentsInChildren<MeshRenderer>(true);
            int length = mrs.Length;
            for (int i = 0; i < matIds.Count; i++)
            {
                int id = matIds[i];
                if (id < length)
                {
                    mrs[id].material = mat;
                }
            }
        }

        #region 默认材质

        /// <summary>
        /// Maps Default-Wall and Default-DropCeiling to their DefaultProperty materials. Any other
        /// name, including other Default names, gets the wall material.
        /// </summary>
        public static EmMaterial GetDefaultMaterial(string name)
        {
            if (name == "Default-Wall")
            {
                return DefaultProperty.WALL_MATERIAL;
            }
            else if (name == "Default-DropCeiling")
            {
                return DefaultProperty.DROPCEILING_MATERIAL;
            }

            return DefaultProperty.WALL_MATERIAL;
        }

        #endregion

        /// <summary>
        /// Returns an empty list when the root is missing or inactive in the hierarchy. With the
        /// default true, only active renderers are included; false includes inactive ones too.
        /// </summary>
        public List<GameObject>
            GetAllMeshObjects(bool bIgnoreActive = true) //不带参数时，默认不是包含非激活物体，
        {
            List<GameObject> list = new List<GameObject>();
            if (m_PolygonMapping != null && m_PolygonMapping.gameObject.activeInHierarchy)
            {
                MeshRenderer[] mrs = m_PolygonMapping.GetComponentsInChildren<MeshRenderer>(!bIgnoreActive);
                for (int i = 0; i < mrs.Length; i++)
                {
                    list.Add(mrs[i].gameObject);
                }
            }

            return list;
        }


        /// <summary>
        /// Limited to polygons with the given flag, and always searches inactive children. An
        /// inactive root still yields an empty list.
        /// </summary>
        public List<GameObject> GetFlagMeshObjects(PolygonFlags flag)
        {
            List<GameObject> list = new List<GameObject>();
            if (m_PolygonMapping != null && m_PolygonMapping.gameObject.activeInHierarchy)
            {
                MeshRenderer[] mrs = m_PolygonMapping.GetComponentsInChildren<MeshRenderer>(true);
                List<int> ids = m_PolygonMapping.MaterialIds(flag);
                int length = mrs.Length;
                for (int i = 0; i < ids.Count; i++)
                {
                    int id = ids[i];
                    if (id < length)
                    {
                        list.Add(mrs[id].gameObject);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// 获取指定 楼层或者区域 上的面片，只有是洞的时候，才能同时指定PolygonFlags
        /// </summary>
        /// <param name="floor"></param>
        /// <returns></returns>
        public List<GameObject> GetMeshObjectsByFloor(Floor floor, PolygonFlags flag = PolygonFlags.None)
        {
            List<GameObject> list = new List<GameObject>();
            if (m_PolygonMapping == null)
            {
                return list;
            }

            // Owners are gathered from active EmBrush components under this model rather than from
            // the mapping, and each owner appears once.
            List<LogicObject> ownerObjs = GetOwnerLogicObjects();
            for (int i = 0; i < ownerObjs.Count; i++)
            {
                LogicObject ownerObj = ownerObjs[i];
                // A match is the floor itself or any object whose top owner is that floor. With
                // flag None, every polygon of the owner is taken; otherwise only polygons with
                // that flag are taken.
                if ((ownerObj == floor || ownerObj.GetTopOwner() == floor))
                {
                    List<int> ids;
                    if (flag == PolygonFlags.None)
                    {
                        ids = m_PolygonMapping.MaterialIds(ownerObj);
                    }
                    else
                    {
                        ids = m_PolygonMapping.MaterialIds(ownerObj, flag);
                    }

                    MeshRenderer[] mrs = m_PolygonMapping.GetComponentsInChildren<MeshRenderer>(true);
                    int length = mrs.Length;
                    for (int j = 0; j < ids.Count; j++)
                    {
                        int id = ids[j];
                        if (id < length)
                        {
                            list.Add(mrs[id].gameObject);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Enables or disables the Collider on each renderer object whose polygon has exactly this
        /// flag. Objects without a collider, and ids past the renderer count, are skipped.
        /// </summary>
        public void SetMeshObjectsColliderEnable(PolygonFlags flag, bool bEnable)
        {
            if (m_PolygonMapping == null)
            {
                return;
            }

            MeshRenderer[] mrs = m_PolygonMapping.GetComponentsInChildren<MeshRenderer>(true);
            var dicPolygonInfo = m_PolygonMapping.GetPolygonInfo(t => t.Flag == flag);
            foreach (var polygonInfo in dicPolygonInfo)
            {
                int len = mrs.Length;
                if (polygonInfo.Key < len)
                {
                    var coll = mrs[polygonInfo.Key].GetComponent<Collider>();
                    if (coll != null)
                        coll.enabled = bEnable;
                }
            }
        }

        /// <summary>
        /// The five SetMeshObjectsActive overloads differ only in how ids are chosen: by flag, by
        /// owner and flag, by owner, by owner minus excluded flags, or by owner and brush flag. All
        /// of them end in SetMeshActiveByIndexes.
        /// </summary>
        public void SetMeshObjectsActive(PolygonFlags flag, bool bActive)
        {
            if (m_PolygonMapping == null)
            {
                return;
            }

            List<int> ids = m_PolygonMapping.MaterialIds(flag);

            SetMeshActiveByIndexes(ids, bActive);
        }

        public void SetMeshObjectsActive(LogicObject obj, PolygonFlags flag, bool bActive)
        {
            if (m_PolygonMapping == null)
            {
                return;
            }

            List<int> ids = m_PolygonMapping.MaterialIds(obj, flag);
            SetMeshActiveByIndexes(ids, bActive);
        }

        public void SetMeshObjectsActive(LogicObject obj, bool bActive)
        {
            if (m_PolygonMapping == null)
            {
                return;
            }

            List<int> ids = m_PolygonMapping.MaterialIds(obj);
            SetMeshActiveByIndexes(ids, bActive);
        }

        /// <summary>
        /// Keeps polygons owned by obj whose flag matches none of excludeFlag. When no flags are
        /// passed, every polygon owned by obj is kept.
        /// </summary>
        public void SetMeshObjectsActive(LogicObject obj, bool bActive, params PolygonFlags[] excludeFlag)
        {
            if (m_PolygonMapping == null)
            {
                return;
            }

            var dic = m_PolygonMapping.GetPolygonInfo(t => t.GetObjOwner() == obj);
            List<int> ids = new List<int>();
            foreach (var pair in dic)
            {
                bool bExclude = false;
                for (int i = 0; i < excludeFlag.Length; i++)
                {
                    if (pair.Value.Flag == excludeFlag[i])
                    {
                        bExclude = true;
                        break;
                    }
                }

                if (bExclude == false)
                {
                    ids.Add(pair.Key);
                }
            }

            SetMeshActiveByIndexes(ids, bActive);
        }

        /// <summary>
        /// Searches all EmBrush components under this model, inactive ones included, and returns
        /// those whose data names obj as owner.
        /// </summary>
        public List<EmBrush> GetBrushes(LogicObject obj)
        {
            EmBrush[] brushes = GetComponentsInChildren<EmBrush>(true);
            List<EmBrush> lstBrush = new List<EmBrush>();
            foreach (var brush in brushes)
            {
                if (brush.Data.m_objOwner == obj)
                {
                    lstBrush.Add(brush);
                }
            }

            return lstBrush;
        }

        public void SetMeshObjectsActive(LogicObject obj, BrushFlag brushFlag, bool bActive)
        {
            if (m_PolygonMapping == null)
            {
                return;
            }

            List<int> ids = m_PolygonMapping.MaterialIds(obj, brushFlag);
            SetMeshActiveByIndexes(ids, bActive);
        }

        /// <summary>
        /// Returns the distinct non-null owners of active EmBrush components, in the order they are
        /// first seen.
        /// </summary>
        public List<LogicObject> GetOwnerLogicObjects()
        {
            List<LogicObject> list = new List<LogicObject>();
            EmBrush[] brushs = GetComponentsInChildren<EmBrush>();
            foreach (EmBrush brush in brushs)
            {
                LogicObject owner = brush.Data.m_objOwner;
                if (owner != null && !list.Contains(owner))
                {
                    list.Add(owner);
                }
            }

            return list;
        }

        /// <summary>
        /// Turns whole child objects on or off, finding each one by using its id as an index into
        /// the renderer array. The search includes inactive children, so hidden meshes can be shown
        /// again.
        /// </summary>
        private void SetMeshActiveByIndexes(List<int> ids, bool bActive)
        {
            MeshRenderer[] mrs = m_PolygonMapping.GetComponentsInChildren<MeshRenderer>(true);
            int length = mrs.Length;
            for (int i = 0; i < ids.Count; i++)
            {
                int id = ids[i];
                if (id < length)
                {
                    mrs[id].gameObject.SetActive(bActive);
                }
            }
        }
    }
}
