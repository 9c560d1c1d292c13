/*
 * Wraps a native occlusion-culling library through P/Invoke and holds one native instance handle
 * for the life of the object. Occluders are registered with the library as DBR models and
 * occludees as AABB models. Each registration copies mesh vertices and indices into temporary
 * unmanaged buffers, passes them along with the world matrix and local bounds, and then frees
 * them. Two managed lists mirror the registration order, so an object's list position is the model
 * index used in native update and delete calls. A frame pushes the camera parameters, runs the
 * native update, and then reads one visibility flag per occludee. A separate set of handle-free
 * native calls drives mesh tessellation jobs, whose results are later added to the instance in one
 * batch.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PritaDex.Utility;

namespace MinoLix.Render.OcclusionCulling
{
    /// <summary>
    /// The native instance is released only by an explicit call to Destroy, since the class has no
    /// finalizer and does not implement IDisposable.
    /// </summary>
    public class OcclusionCullingOpera
    {
        /// <summary>
        /// Records only whether CreateMeshTessJob was called more recently than DestroyMeshTessJob
        /// through this wrapper; the job calls take no instance handle, so the flag says nothing
        /// about calls made elsewhere.
        /// </summary>
        private bool m_bJobManagerExist = false;

        //----------------------------------------------------
        //DllImport need declare inside of the class
        //----------------------------------------------------
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr OCC_CreateOcclusionCullingInst();
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_DestroyOcclusionCullingInst(IntPtr inst);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_ChangeResolution(IntPtr inst, int width, int height);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_Init(IntPtr inst, int width, int height);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_SetCameraPostion(IntPtr inst, in Vector3 pos);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_SetCameraFov(IntPtr inst, float fov);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_SetCameraAspect(IntPtr inst, float aspect);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_SetCameraNearClip(IntPtr inst, float nearClip);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_SetCameraFarClip(IntPtr inst, float farClip);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_SetCameraParentMatrix(IntPtr inst, in Matrix4x4 matrix);
        /// <summary>
        /// indexCount is the length of the flat index array, three entries per triangle, and
        /// boundHalfSize receives Bounds.extents, which is half the box size.
        /// </summary>
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_AddDBRModel(IntPtr inst, int indexCount, int vertexCount, IntPtr indices, IntPtr vertices,
                                                   in Matrix4x4 matrix, in Vector3 boundCenter,
                                                   in Vector3 boundHalfSize);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_DeleteDBRModel(IntPtr inst, int modelIndex);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_DeleteDBRAllModel(IntPtr inst);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_AddAABBModel(IntPtr inst, int indexCount, int vertexCount, IntPtr indices, IntPtr vertices,
                                                    in Matrix4x4 matrix, in Vector3 boundCenter,
                                                    in Vector3 boundHalfSize);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_DeleteAABBModel(IntPtr inst, int modelIndex);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_DeleteAABBAllModel(IntPtr inst);
        /// <summary>
        /// Only a vertex pointer is passed, with no counts, alongside the new matrix and bounds for
        /// an existing model index.
        /// </summary>
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_UpdateAABBModelInfo(IntPtr inst, int modelIndex, IntPtr vertices,
                                                           in Matrix4x4 matrix, in Vector3 boundCenter,
                                                           in Vector3 boundHalfSize);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int OCC_GetAABBModelsCount(IntPtr inst);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_DBRResetAllModelsInfo(IntPtr inst);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_AABBResetAllModelsInfo(IntPtr inst);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_Update(IntPtr inst);
        /// <summary>
        /// GetModelVisible reads from this pointer and never frees it.
        /// </summary>
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr OCC_GetModelVisible(IntPtr inst);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool OCC_IsAllTaskFinished(IntPtr inst);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_WriteBmp(IntPtr inst, IntPtr adress, int size);
        /// <summary>
        /// The tessellation calls from here down take no instance handle, so their job state is not
        /// tied to any one wrapper until OCC_AddMeshTessModel hands results to an instance.
        /// </summary>
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_CreateMeshTessJob(int threadCount);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_DestroyMeshTessJob();
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OCC_AddMeshTessJob(int index,int vertexCount, IntPtr vertices, int idxCount, IntPtr indices,
                                                           in Matrix4x4 matrix, in Vector3 boundCenter,
                                                           in Vector3 boundHalfSize);
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool OCC_MeshTessComplete();
        [DllImport("OcclusionCullingLibrary", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool OCC_AddMeshTessModel(IntPtr inst, bool showAll, int indexCount, IntPtr modelIndex);

        /// <summary>
        /// IntPtr.Zero means creation returned no instance; Init, ChangeResolution, AddOccluders,
        /// AddOccludees and Destroy then return without calling into the library.
        /// </summary>
        private IntPtr m_OCCOperaId = IntPtr.Zero;
        /// <summary>
        /// Index i in this list is the DBR model index the library is given for that occluder, so
        /// this list and the native set must change in step.
        /// </summary>
        private List<GameObject> m_Occluders = new List<GameObject>();
        /// <summary>
        /// Index i here is the AABB model index for that occludee and also the position of its flag
        /// in the GetModelVisible result.
        /// </summary>
        private List<GameObject> m_Occludees = new List<GameObject>();

        public OcclusionCullingOpera()
        {
            m_OCCOperaId = OCC_CreateOcclusionCullingInst();
        }

        /// <summary>
        /// Empties both managed lists together with the native model sets before the instance
        /// itself is destroyed.
        /// </summary>
        public void Destroy()
        {
            if (m_OCCOperaId != System.IntPtr.Zero)
            {
                DeleteAllOccludees();
                DeleteAllOccluders();
                OCC_DestroyOcclusionCullingInst(m_OCCOperaId);
            }
        }

        /// <summary>
        /// Passes the working resolution to the native instance; ChangeResolution is the separate
        /// call for size changes after this.
        /// </summary>
        public void Init(int width, int height)
        {
            if (m_OCCOperaId == System.IntPtr.Zero)
            {
                return;
            }
            OCC_Init(m_OCCOperaId, width, height);
        }

        public void ChangeResolution(int width, int height)
        {
            if (m_OCCOperaId == System.IntPtr.Zero)
            {
                return;
            }
            OCC_ChangeResolution(m_OCCOperaId, width, height);
        }

        private void UpdateCamera(Camera camera)
        {
            // Unity's fieldOfView is vertical and in degrees, and this converts it to a horizontal
            // angle in radians: for 60° at aspect 16/9, tan(30°) is 0.577, times 1.778 gives
            // 1.026, atan gives 0.798, and doubling gives about 1.597 rad (about 91.5°).
            OCC_SetCameraFov(m_OCCOperaId, Mathf.Atan(Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad * 0.5f) * camera.aspect) * 2);
            OCC_SetCameraAspect(m_OCCOperaId, camera.aspect);
            OCC_SetCameraNearClip(m_OCCOperaId, camera.nearClipPlane);
            OCC_SetCameraFarClip(m_OCCOperaId, camera.farClipPlane);
            // The camera's full world transform is sent as the parent matrix; OCC_SetCameraPostion
            // is never called here.
            OCC_SetCameraParentMatrix(m_OCCOperaId, camera.transform.localToWorldMatrix);
        }

        /// <summary>
        /// Applies the same vertical-to-horizontal conversion as the Camera overload, for callers
        /// holding raw values; fov must be vertical and in degrees, like Camera.fieldOfView.
        /// </summary>
        private void UpdateCamera(float fov, float aspect, float nearClip, float farClip,Matrix4x4 matrix)
        {
            OCC_SetCameraFov(m_OCCOperaId, Mathf.Atan(Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f) * aspect) * 2);
            OCC_SetCameraAspect(m_OCCOperaId, aspect);
            OCC_SetCameraNearClip(m_OCCOperaId, nearClip);
            OCC_SetCameraFarClip(m_OCCOperaId, farClip);
            OCC_SetCameraParentMatrix(m_OCCOperaId, matrix);
        }

        public void AddOccluders(List<GameObject> objs)
        {
            if (m_OCCOperaId == System.IntPtr.Zero)
            {
                return;
            }
            for (int i = 0; i < objs.Count; ++i)
            {
                GameObject obj = objs[i];
                // Passing false skips the per-object reset, so one reset after the loop covers the
                // whole batch and N objects cost one reset instead of N.
                AddOccluder(obj, null, null, false);
            }
            OCC_DBRResetAllModelsInfo(m_OCCOperaId);
        }

        public void AddOccludees(List<GameObject> objs)
        {
            if (m_OCCOperaId == System.IntPtr.Zero)
            {
                return;
            }
            for (int i = 0; i < objs.Count; ++i)
            {
                GameObject obj = objs[i];
                AddOccludee(obj, false);
            }
            OCC_AABBResetAllModelsInfo(m_OCCOperaId);
        }

        /// <summary>
        /// The object needs a MeshFilter, because GetComponent returns null otherwise and the mesh
        /// access throws. Vertex and triangle overrides replace the mesh data, but the bounds
        /// always come from the mesh.
        /// </summary>
        public void AddOccluder(GameObject obj, Vector3[] vertices = null, int[] triangles = null, bool bUpdateInfo = true)
        {
            Mesh objMesh = obj.GetComponent<MeshFilter>().mesh;
            Bounds objBounds = objMesh.bounds;
            if (vertices == null)
            {
                vertices = objMesh.vertices;
            }
            if (triangles == null)
            {
                triangles = objMesh.triangles;
            }
            IntPtr verticesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref verticesPtr, vertices);
            IntPtr trianglesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref trianglesPtr, triangles);
            // The matrix is the object's current world transform, while the bounds are in
            // mesh-local space; the two are sent together.
            OCC_AddDBRModel(m_OCCOperaId, triangles.Length, vertices.Length, trianglesPtr, verticesPtr, 
                            obj.transform.localToWorldMatrix, objBounds.center, objBounds.extents);
            // The unmanaged copies live only for the duration of the native call and are released
            // as soon as it returns.
            Marshal.FreeHGlobal(verticesPtr);
            Marshal.FreeHGlobal(trianglesPtr);
            // Appending after the native add makes the list position the model index used by later
            // updates and deletes. No duplicate check is made, so adding an object twice registers
            // two models.
            m_Occluders.Add(obj);
            if (bUpdateInfo)
            {
                OCC_DBRResetAllModelsInfo(m_OCCOperaId);
            }
        }

        /// <summary>
        /// obj is used only as the list key here, so it needs no MeshFilter, and unlike the other
        /// overload the reset always runs.
        /// </summary>
        public void AddOccluder(GameObject obj, Vector3[] vertices, int[] triangles, Matrix4x4 localToWorldMatrix, Vector3 boundCenter, Vector3 boundExtents)
        {
            IntPtr verticesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref verticesPtr, vertices);
            IntPtr trianglesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref trianglesPtr, triangles);
            OCC_AddDBRModel(m_OCCOperaId, triangles.Length, vertices.Length, trianglesPtr, verticesPtr,
                            localToWorldMatrix, boundCenter, boundExtents);
            Marshal.FreeHGlobal(verticesPtr);
            Marshal.FreeHGlobal(trianglesPtr);
            m_Occluders.Add(obj);
            OCC_DBRResetAllModelsInfo(m_OCCOperaId);
        }

        /// <summary>
        /// Mesh.vertexCount is sent as the vertex count, and it equals vertices.Length for the same
        /// mesh.
        /// </summary>
        public void AddOccludee(GameObject obj, bool bUpdateInfo = true)
        {
            Mesh objMesh = obj.GetComponent<MeshFilter>().mesh;
            Bounds objBounds = objMesh.bounds;
            Vector3[] vertices = objMesh.vertices;
            int[] triangles = objMesh.triangles;
            IntPtr verticesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref verticesPtr, vertices);
            IntPtr trianglesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref trianglesPtr, triangles);
            OCC_AddAABBModel(m_OCCOperaId, triangles.Length, objMesh.vertexCount,
                            trianglesPtr, verticesPtr, obj.transform.localToWorldMatrix,
                            objBounds.center, objBounds.extents);
            Marshal.FreeHGlobal(verticesPtr);
            Marshal.FreeHGlobal(trianglesPtr);
            m_Occludees.Add(obj);
            if (bUpdateInfo)
            {
                OCC_AABBResetAllModelsInfo(m_OCCOperaId);
            }
        }

        /// <summary>
        /// obj is only the lookup key for later UpdateOccludee and DeleteOccludee calls, and it
        /// needs no mesh.
        /// </summary>
        public void AddOccludee(GameObject obj, Vector3[] vertices, int[] triangles, Matrix4x4 localToWorldMatrix, Vector3 boundCenter, Vector3 boundExtents)
        {
            IntPtr verticesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref verticesPtr, vertices);
            IntPtr trianglesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref trianglesPtr, triangles);
            OCC_AddAABBModel(m_OCCOperaId, triangles.Length, vertices.Length,
                            trianglesPtr, verticesPtr, localToWorldMatrix,
                            boundCenter, boundExtents);
            Marshal.FreeHGlobal(verticesPtr);
            Marshal.FreeHGlobal(trianglesPtr);
            m_Occludees.Add(obj);
            OCC_AABBResetAllModelsInfo(m_OCCOperaId);
        }

        /// <summary>
        /// An object that was never registered is skipped silently, unlike the delete methods,
        /// which log an error. With duplicates, IndexOf finds the first entry only, and no reset
        /// call follows the update.
        /// </summary>
        public void UpdateOccludee(GameObject obj, Vector3[] vertices, Matrix4x4 localToWorldMatrix, Vector3 boundCenter, Vector3 boundExtents)
        {
            if (m_Occludees.Contains(obj))
            {
                int index = m_Occludees.IndexOf(obj);
                IntPtr verticesPtr = IntPtr.Zero;
                StaticFuncs.InitIntPtrFromStructArray(ref verticesPtr, vertices);
                OCC_UpdateAABBModelInfo(m_OCCOperaId, index, verticesPtr, localToWorldMatrix, boundCenter, boundExtents);
                Marshal.FreeHGlobal(verticesPtr);
            }
        }

        public void DeleteOccluder(GameObject obj)
        {
            if (m_Occluders.Contains(obj))
            {
                // Later entries shift down by one: with [A, B, C], deleting B removes index 1 and
                // C moves from index 2 to index 1.
                int index = m_Occluders.IndexOf(obj);
                m_Occluders.RemoveAt(index);
                OCC_DeleteDBRModel(m_OCCOperaId, index);  //This function must behind m_Occluders.Remove
                OCC_DBRResetAllModelsInfo(m_OCCOperaId);
            }
            else
            {
                Debug.LogError("the object is not occluder");
            }
        }

        /// <summary>
        /// Clears the managed list and every native DBR model, with no reset call afterwards.
        /// </summary>
        public void DeleteAllOccluders()
        {
            m_Occluders.Clear();
            OCC_DeleteDBRAllModel(m_OCCOperaId);
        }

        /// <summary>
        /// Follows the same shift rule as DeleteOccluder, applied to the AABB set.
        /// </summary>
        public void DeleteOccludee(GameObject obj)
        {
            if (m_Occludees.Contains(obj))
            {
                int index = m_Occludees.IndexOf(obj);
                m_Occludees.RemoveAt(index);
                OCC_DeleteAABBModel(m_OCCOperaId, index);  //This function must behind m_Occludees.Remove
                OCC_AABBResetAllModelsInfo(m_OCCOperaId);
            }
            else
            {
                Debug.LogError("the object is not occludee");
            }
        }

        public void DeleteAllOccludees()
        {
            m_Occludees.Clear();
            OCC_DeleteAABBAllModel(m_OCCOperaId);
        }

        /// <summary>
        /// The camera parameters are pushed on every call before OCC_Update, so camera changes take
        /// effect on the next update.
        /// </summary>
        public void Update(Camera camera)
        {
            UpdateCamera(camera);
            OCC_Update(m_OCCOperaId);
        }

        public void Update(float fov,float aspect,float nearClip,float farClip,Matrix4x4 matrix)
        {
            UpdateCamera(fov,aspect,nearClip,farClip,matrix);
            OCC_Update(m_OCCOperaId);
        }

        /// <summary>
        /// The length is the native AABB model count, read after the pointer; element i is the flag
        /// for m_Occludees[i] for as long as both sets stay in step.
        /// </summary>
        public bool[] GetModelVisible()
        {
            IntPtr ptr = OCC_GetModelVisible(m_OCCOperaId);
            int count = OCC_GetAABBModelsCount(m_OCCOperaId);
            return StaticFuncs.ReadPtrToObjectsArray<bool>(ptr, count);
        }

        /// <summary>
        /// The result comes straight from the native instance, and no state is kept on the managed
        /// side.
        /// </summary>
        public bool IsAllTaskFinished()
        {
            return OCC_IsAllTaskFinished(m_OCCOperaId);
        }

        /// <summary>
        /// The path is copied by hand as UTF-8 bytes, because the parameter is an IntPtr and the
        /// declared ANSI charset does not apply to it. For "a.bmp", five bytes plus a terminator
        /// give a six-byte buffer, and size 6 is passed.
        /// </summary>
        public void WriteBmp(string adress)
        {
            byte[] bts = Encoding.UTF8.GetBytes(adress);
            IntPtr ptr = Marshal.AllocHGlobal(bts.Length + 1);
            for (int i = 0; i < bts.Length; ++i)
            {
                Marshal.WriteByte(ptr, i, bts[i]);
            }
            // Writes the zero terminator; the size passed to the library counts this byte.
            Marshal.WriteByte(ptr, bts.Length, 0);
            OCC_WriteBmp(m_OCCOperaId, ptr, bts.Length + 1);
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// The flag is set without any check on the native side, since the call returns nothing.
        /// </summary>
        public void CreateMeshTessJob(int threadCount = 0)
        {
            OCC_CreateMeshTessJob(threadCount);
            m_bJobManagerExist = true;
        }

        public void DestroyMeshTessJob()
        {
            OCC_DestroyMeshTessJob();
            m_bJobManagerExist = false;
        }

        /// <summary>
        /// modelIndex is chosen by the caller and is not checked against either managed list; both
        /// buffers are freed once the native call returns.
        /// </summary>
        public void AddMeshTessJob(int modelIndex,Vector3[] vertices,int[] indices, Matrix4x4 matrix, Vector3 boundCenter, Vector3 boundHalfSize)
        {
            IntPtr verticesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref verticesPtr, vertices);
            IntPtr indicesPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref indicesPtr, indices);
            OCC_AddMeshTessJob(modelIndex, vertices.Length, verticesPtr,indices.Length,indicesPtr,matrix,boundCenter,boundHalfSize);
            Marshal.FreeHGlobal(verticesPtr);
            Marshal.FreeHGlobal(indicesPtr);
        }

        /// <summary>
        /// Polls the tessellation jobs, which are not tied to this instance's handle.
        /// </summary>
        public bool IsAllJobDone()
        {
            return OCC_MeshTessComplete();
        }

        /// <summary>
        /// With showAll set, the native call gets count 0 and a null pointer, and lstShowIndices is
        /// ignored. Otherwise lstShowIndices must be non-null, because ToArray throws on null. The
        /// native bool result is discarded, and the added models never enter m_Occluders or
        /// m_Occludees.
        /// </summary>
        public void AddCompleteMeshTessModel(bool showAll,List<int> lstShowIndices = null)
        {
            if (showAll)
            {
                OCC_AddMeshTessModel(m_OCCOperaId, showAll, 0, IntPtr.Zero);
                return;
            }
            IntPtr iptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref iptr, lstShowIndices.ToArray());
            OCC_AddMeshTessModel(m_OCCOperaId, showAll, lstShowIndices.Count, iptr);
            Marshal.FreeHGlobal(iptr);
        }

        /// <summary>
        /// Reports only this wrapper's own create and destroy calls.
        /// </summary>
        public bool MeshTessJobExist() => m_bJobManagerExist;
    }
}
