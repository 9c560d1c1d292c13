/*
 * Collects mesh data that native code pushes in for each mesh index and turns it into Unity meshes
 * for a BaseModel. For a given index, the insert callbacks need Reset to have run first, because
 * Reset creates the lists they append to. After that, vertices, normals, tangents, binormals, UVs,
 * indices and a material range are streamed in, and OnPostSetting builds the Mesh. OnMeshCreated
 * hands the built meshes and material ranges to the model, while OnCreateMeshFailed destroys the
 * model's mesh instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace alteNex.selroRex
{
    public abstract class MeshFactory
    {
        public abstract void OnCreateMeshFailed(BaseModel model, int error);
        public abstract void OnMeshCreated(BaseModel model);
        public abstract void OnInsertVertex(BaseModel model, int meshIndex , float x , float y , float z);
        public abstract void OnInsertVertexIndex(BaseModel model, int meshIndex , int nIndex );
        public abstract void Reset(BaseModel model, int meshIndex);
        public abstract void OnInsertNormal(BaseModel model, int meshIndex , float x , float y , float z);
        public abstract void OnInsertTangent(BaseModel model, int meshIndex , float x , float y , float z);
        public abstract void OnInsertBinormal(BaseModel model, int meshIndex , float x , float y , float z);
        public abstract void OnInsertUV(BaseModel model, int meshIndex , float u , float v);
        public abstract void OnInsertMaterial(BaseModel model, int meshIndex, string pszMatName, uint nStartIndex, uint nTriangleCount, int nSurfFlags, Brush brush);
        // 请确保这个函数是最后被调用到
        public abstract void OnPostSetting(BaseModel model, int meshIndex);
        // 请确保仅在不会产生对mesh依赖时调用
        public abstract void ClearMeshData(BaseModel model);
    }

    public class StandardMeshFactory : MeshFactory
    {
        /// <summary>
        /// Describes one material range of a mesh: triangleCount triangles starting at startIndex
        /// in the index list, with the material name, surface flags and source brush as given to
        /// OnInsertMaterial.
        /// </summary>
        public struct Element
        {
            public int startIndex;
            public int triangleCount;
            public int surfFlags;
            public string materialName;
            public Brush brush;
        }

        #region internalData
        /// <summary>
        /// Vertex streams keyed by mesh index. OnPostSetting pairs the i-th entries of the normal,
        /// tangent and binormal lists, so those lists must stay in step with each other.
        /// </summary>
        private Dictionary<int, List<Vector3>> mapVertices = new Dictionary<int, List<Vector3>>();
        private Dictionary<int, List<Vector3>> mapNormals = new Dictionary<int, List<Vector3>>();
        private Dictionary<int, List<Vector3>> mapTangents = new Dictionary<int, List<Vector3>>();
        private Dictionary<int, List<Vector3>> mapBinoramls = new Dictionary<int, List<Vector3>>();
        private Dictionary<int, List<Vector2>> mapUVs = new Dictionary<int, List<Vector2>>();
        private Dictionary<int, List<int>> mapIndices = new Dictionary<int, List<int>>();
        private Dictionary<int, Element> mapElements = new Dictionary<int, Element>();
        /// <summary>
        /// Meshes built by OnPostSetting, held until OnMeshCreated hands them to the model.
        /// </summary>
        private Dictionary<int, Mesh> mapStaticMeshs = new Dictionary<int, Mesh>();
        #endregion

        public override void OnCreateMeshFailed(BaseModel model, int error)
        {
            // Logs with the model's GameObject name, then has the model destroy its mesh.
            Debug.LogWarningFormat("OnCreateMeshFailed on {0}", model.gameObject.name);
            model.DestroyMesh();
        }

        public override void OnInsertBinormal(BaseModel model, int meshIndex, float x, float y, float z)
        {
            // Indexing with meshIndex throws KeyNotFoundException unless Reset has created the
            // list for that index; the same holds for every insert callback here except
            // OnInsertMaterial.
            mapBinoramls[meshIndex].Add(new Vector3(x, y, z));
        }

        public override void OnInsertMaterial(BaseModel model, int meshIndex, string pszMatName, uint nStartIndex, uint nTriangleCount, int nSurfFlags, Brush brush)
        {
            Element element;
            element.materialName = pszMatName;
            element.startIndex = (int)nStartIndex;
            element.triangleCount = (int)nTriangleCount;
            element.surfFlags = nSurfFlags;
            element.brush = brush;
            // Only one Element is kept per mesh index, so a second call for the same index
            // replaces the first.
            mapElements[meshIndex] = element;
        }

        public override void OnInsertNormal(BaseModel model, int meshIndex, float x, float y, float z)
        {
            mapNormals[meshIndex].Add(new Vector3(x, y, z));
        }

        public override void OnInsertTangent(BaseModel model, int meshIndex, float x, float y, float z)
        {
            mapTangents[meshIndex].Add(new Vector3(x, y, z));
        }

        public override void OnInsertUV(BaseModel model, int meshIndex, float u, float v)
        {
            mapUVs[meshIndex].Add(new Vector2(u, v));
        }

        public override void OnInsertVertex(BaseModel model, int meshIndex, float x, float y, float z)
        {
            mapVertices[meshIndex].Add(new Vector3(x, y, z));
        }

        public override void OnInsertVertexIndex(BaseModel model, int meshIndex, int nIndex)
        {
            mapIndices[meshIndex].Add(nIndex);
        }

        public override void OnMeshCreated(BaseModel model)
        {
            // Passes new dictionaries so that a later Reset or ClearMeshData on this factory
            // leaves the model's collections intact; the Mesh objects themselves are shared
            // between both.
            model.OnMeshCreated(new Dictionary<int, Mesh>(mapStaticMeshs), new Dictionary<int, Element>(mapElements));
        }

        public override void OnPostSetting(BaseModel model, int meshIndex)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = mapVertices[meshIndex].ToArray();
            var normals = mapNormals[meshIndex].ToArray();
            mesh.normals = (normals);
            mesh.uv = mapUVs[meshIndex].ToArray();
            var binormals = mapBinoramls[meshIndex];
            var tangents = mapTangents[meshIndex];
            // Unity tangents carry handedness in w, and Mathf.Sign yields +1 or -1. Example:
            // normal (0,0,1) crossed with tangent (1,0,0) gives (0,1,0), so binormal (0,1,0) gives
            // w = 1 and binormal (0,-1,0) gives w = -1. Normals and binormals need at least as
            // many entries as tangents.
            Vector4[] candinatenents = new Vector4[tangents.Count];
            for (int i = 0; i < tangents.Count; ++i)
            {
                candinatenents[i] = tangents[i];
                candinatenents[i].w = Mathf.Sign(Vector3.Dot(Vector3.Cross(normals[i], tangents[i]), binormals[i]));
            }
            mesh.tangents = (candinatenents);
            mesh.subMeshCount = 0;// 外部根据rendererMatIndex设计
            mesh.triangles = mapIndices[meshIndex].ToArray();
            mapStaticMeshs[meshIndex] = mesh;
        }

        public override void Reset(BaseModel model, int meshIndex)
        {
            // Replaces the lists rather than clearing them, and drops any built mesh and element,
            // so data from an earlier build of this index does not carry into the next.
            mapVertices[meshIndex] = new List<Vector3>();
            mapNormals[meshIndex] = new List<Vector3>();
            mapTangents[meshIndex] = new List<Vector3>();
            mapBinoramls[meshIndex] = new List<Vector3>();
            mapUVs[meshIndex] = new List<Vector2>();
            mapIndices[meshIndex] = new List<int>();
            mapElements.Remove(meshIndex);
            mapStaticMeshs.Remove(meshIndex);
        }

        public override void ClearMeshData(BaseModel model)
        {
            // Removes every index, so after this the insert callbacks throw until Reset runs again
            // for an index.
            mapVertices.Clear();
            mapNormals.Clear();
            mapTangents.Clear();
            mapBinoramls.Clear();
            mapUVs.Clear();
            mapIndices.Clear();
            mapElements.Clear();
            mapStaticMeshs.Clear();
        }
    }
}
