/*
 * Merges the meshes of many scene objects into fewer objects, one combined mesh per material name,
 * so each material group is drawn from a single mesh. Both public combining methods follow the
 * same steps. They read each source's shared material and reduce the names to a distinct list with
 * GetDiffrentMaterialNames. They then gather the matching MeshFilters and bake them into fresh
 * meshes with CombineMeshes, using world matrices. Every top-level object they create is recorded
 * in mCombineGameObjs, so one DestroyCombineObjs call frees the output of both, while the source
 * objects are left as they are.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.CombineGame
{
    /// <summary>
    /// 合并物体
    /// </summary>
    public class CombineGameObjectMgr
    {
        /// <summary>
        /// 合并由BSP生成的物体
        /// </summary>
        /// <param name="lstGameObj"></param>
        /// <returns></returns>
        public List<GameObject> GetBspCombineGameObj(List<GameObject> lstGameObj)
        {
            List<GameObject> combineObjs = new List<GameObject>();//合并物体
            List<MeshFilter> disObjMF = new List<MeshFilter>();//可场景销毁物体的网格
            Material[] materials = new Material[lstGameObj.Count];
            // Each entry must carry its MeshFilter and MeshRenderer on the object itself, since
            // children are not searched here, unlike GetCombineGameObj.
            for (int i = 0; i < lstGameObj.Count; i++)
            {
                GameObject tempObj = lstGameObj[i];
                disObjMF.Add(tempObj.GetComponent<MeshFilter>());
                materials[i] = tempObj.GetComponent<MeshRenderer>().sharedMaterial;
            }

            List<Material> t_mat = null;
            List<string> t_strName = GetDiffrentMaterialNames(materials, out t_mat);

            for (int i = 0; i < t_strName.Count; i++)
            {
                List<MeshFilter> meshFilters = new List<MeshFilter>();
                // Scans backwards so RemoveAt keeps the unvisited indices valid, and removing
                // matched filters shrinks the pool for later names. Example with materials A, B,
                // A: name A takes index 2 then index 0, leaving only index 1 for B.
                for (int j = disObjMF.Count - 1; j >= 0; j--)
                {
                    if (disObjMF[j].GetComponent<MeshRenderer>().sharedMaterial.name == t_strName[i])
                    {
                        meshFilters.Add(disObjMF[j]);
                        disObjMF.RemoveAt(j);
                    }
                }
                //开始合并
                CombineInstance[] combineInstances = new CombineInstance[meshFilters.Count];
                for (int n = 0; n < meshFilters.Count; n++)
                {
                    combineInstances[n].mesh = meshFilters[n].sharedMesh;
                    // World matrices are baked into the vertices, and the new object sits at the
                    // world origin with no rotation or scale, so the merged mesh appears where the
                    // sources were.
                    combineInstances[n].transform = meshFilters[n].transform.localToWorldMatrix;

                }
                //new出新的物体
                GameObject newMeshGameObj = new GameObject();
                newMeshGameObj.name = "BspCombineObj_" + i;
                MeshFilter newMeshFilter = newMeshGameObj.AddComponent<MeshFilter>();
                MeshRenderer newMeshRenderer = newMeshGameObj.AddComponent<MeshRenderer>();
                newMeshFilter.mesh = new Mesh();
                // Passing true merges all parts into one submesh, which matches the single
                // material assigned below.
                newMeshFilter.mesh.CombineMeshes(combineInstances, true);
                // t_mat runs parallel to t_strName, so index i gives the first Material seen with
                // that name, and distinct Materials that share a name are all drawn with it.
                newMeshRenderer.sharedMaterial = t_mat[i];
                newMeshGameObj.SetActive(true);
                combineObjs.Add(newMeshGameObj);
            }
            // Recorded so DestroyCombineObjs can later free these objects and their meshes.
            mCombineGameObjs.AddRange(combineObjs);
            return combineObjs;
        }
        /// <summary>
        /// Holds the top-level objects this instance created: BSP results and CombineObj_
        /// containers, whose per-material children are reached through them when destroying.
        /// </summary>
        List<GameObject> mCombineGameObjs = new List<GameObject>();
        /// <summary>
        /// 传入的物体必须是带MeshFilter和MeshRender的物体
        /// </summary>
        /// <param name="lstGameObj">要合并的物体集合</param>
        /// <returns>合并好的物体</returns>
        public List<GameObject> GetCombineGameObj(List<GameObject> lstGameObj)
        {
            List<GameObject> combineObjs = new List<GameObject>();//合并物体
            for (int i = 0; i < lstGameObj.Count; i++)
            {
                //填充MeshRenderer中的Material集合
                GameObject gameObj = new GameObject();
                // Only the container is tracked, and its per-material children are destroyed
                // through it.
                mCombineGameObjs.Add(gameObj);
                gameObj.name = "CombineObj_" + i;
                // Both arrays cover the root and its active descendants. Materials come from the
                // renderers, while the matching below looks up the renderer on each filter's own
                // object.
                MeshFilter[] meshFilters = lstGameObj[i].GetComponentsInChildren<MeshFilter>();
                MeshRenderer[] meshRenderers = lstGameObj[i].GetComponentsInChildren<MeshRenderer>();
                Material[] materials = new Material[meshRenderers.Length];
                for (int j = 0; j < meshRenderers.Length; j++)
                {
                    materials[j] = meshRenderers[j].sharedMaterial;
                }
                List<Material> t_mat = null;//MeshRender中的Material集合
                List<string> t_strName = GetDiffrentMaterialNames(materials,out t_mat);
                for (int n = 0; n < t_strName.Count; n++)
                {
                    GameObject combineObj_parent = new GameObject();
                    MeshFilter newMeshFilter = combineObj_parent.AddComponent<MeshFilter>();
                    MeshRenderer newMeshRenderer = combineObj_parent.AddComponent<MeshRenderer>();
                    newMeshFilter.mesh = new Mesh();
                    List<MeshFilter> t_lstMesh = new List<MeshFilter>();
                    string t_strObjName = t_strName[n];
                    // Unlike the BSP path, every filter is checked again for each name instead of
                    // being removed once matched.
                    for (int m = 0; m < meshFilters.Length; m++)
                    {
                        if (meshFilters[m].gameObject.GetComponent<MeshRenderer>().sharedMaterial.name == t_strName[n])
                        {
                            t_lstMesh.Add(meshFilters[m]);
                            // The child takes the material name only when at least one filter
                            // matches.
                            combineObj_parent.name = t_strObjName;
                        }
                    }
                    CombineInstance[] combine = new CombineInstance[t_lstMesh.Count];
                    for (int f = 0; f < t_lstMesh.Count; f++)
                    {
                        combine[f].mesh = t_lstMesh[f].sharedMesh;
                        combine[f].transform = t_lstMesh[f].transform.localToWorldMatrix;
                    }
                    newMeshFilter.mesh.CombineMeshes(combine, true);
                    newMeshRenderer.sharedMaterial = t_mat[n];   //Material赋值                
                    // SetParent keeps the world position by default, and both objects are at the
                    // origin, so the baked world coordinates stay correct.
                    combineObj_parent.transform.SetParent(gameObj.transform);
                    combineObjs.Add(combineObj_parent);
                }
                gameObj.SetActive(true);
            }
            // Returns the per-material children of all inputs as one flat list, not the
            // CombineObj_ containers.
            return combineObjs;
        }
        /// <summary>
        /// 得到Materilal集合中名字不同的Material名字集合
        /// </summary>
        /// <param name="materials">Material集合</param>
        /// <param name="lstMat">名字不同的Material集合</param>
        /// <returns>名字不同的Material名字集合</returns>
        private List<string> GetDiffrentMaterialNames(Material[] materials,out List<Material> lstMat)
        {
            // Keeps first-seen order, so lstMat[k] is the Material whose name is returned at index
            // k, and later Materials with a repeated name are dropped.
            lstMat = new List<Material>();
            List<string> t_lstObjName = new List<string>();
            for (int j = 0; j < materials.Length; j++)
            {
                if (!t_lstObjName.Contains(materials[j].name))
                {
                    t_lstObjName.Add(materials[j].name);
                    lstMat.Add(materials[j]);
                }
            }
            return t_lstObjName;        
        }
        /// <summary>
        /// 销毁合并后的物体
        /// </summary>
        public void DestroyCombineObjs()
        {
            for (int i = 0; i < mCombineGameObjs.Count; i++)
            {
                // Unity's overloaded comparison treats an already destroyed object as null, so its
                // meshes are skipped.
                if (mCombineGameObjs[i] != null)
                {
                    // Meshes made with new Mesh() are not released when their GameObject is
                    // destroyed. So each mesh in the object and all its descendants, inactive ones
                    // included, is destroyed first.
                    MeshFilter[] ownedFilters = mCombineGameObjs[i].GetComponentsInChildren<MeshFilter>(true);
                    for (int k = 0; k < ownedFilters.Length; k++)
                    {
                        if (ownedFilters[k].sharedMesh != null)
                        {
                            GameObject.DestroyImmediate(ownedFilters[k].sharedMesh);
                        }
                    }
                }
                GameObject.DestroyImmediate(mCombineGameObjs[i]);
            }
            // Cleared so a later call does not revisit these objects, and the next combines start
            // a fresh batch.
            mCombineGameObjs.Clear();
        }
    }
}
