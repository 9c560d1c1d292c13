/*
 * Wraps a vertex object held by the native VisionAPI library: it keeps the native pointer and
 * forwards most queries to exported C functions. A wrapper either adopts an existing native
 * pointer and reads its ID from it, or asks the library to create a plain or control vertex from a
 * 2D point. Structs and arrays cross the boundary in buffers set up by StaticFuncs. The native
 * call fills each buffer, the result is read back, and the buffer is freed. Wrappers for linked
 * vertices are built fresh on each call, so equality compares native pointers, not wrapper
 * references.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using PritaDex.Exporter;
using PritaDex.Utility;

namespace MinoLix.CPPOPERATIONLAYER
{
    public class CppOperationVertex
    {
		/// <summary>
		/// Native handle of the wrapped vertex; Equals and GetHashCode both key on it.
		/// </summary>
		protected IntPtr m_inst;

        #region extern dll functions
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetVertexID(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetVertexVector(IntPtr inst, IntPtr size);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetVertexLinkedVerticesCount(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetVertexLinkedVertices(IntPtr inst, IntPtr buffer);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetVertexLinkedIndex(IntPtr inst, IntPtr linkedVertexPtr);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetVertexPreLinked(IntPtr inst, int nIndex);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetVertexNextLinked(IntPtr inst, int nIndex);

        /// <summary>
        /// Has the same name as the public IsCtrlVertex() below; the IntPtr parameter lets overload
        /// resolution pick this extern.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsCtrlVertex(IntPtr inst);
        
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetCtrlVertexCurveID(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NewOperationVertex(IntPtr pointPtr, int nId);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NewCtrlVertex(IntPtr pointPtr, int nId, int nCurveId);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddOperationVertexLinkedVertex(IntPtr opVertexPtr, IntPtr linkedVertexPtr);
        #endregion

        /// <summary>
        /// ID cached at construction, so GetID needs no native call.
        /// </summary>
        int mId = -1;
        /// <summary>
        /// Adopts an existing native vertex, such as one returned by a linked-vertex query, and
        /// reads its ID from the library.
        /// </summary>
        internal CppOperationVertex(IntPtr inst)
        {
            m_inst = inst;
            mId = GetVertexID(m_inst);
        }
        /// <summary>
        /// The point goes through a temporary buffer that is freed once NewOperationVertex returns;
        /// mId takes nId rather than a value read back.
        /// </summary>
        internal CppOperationVertex(FVector2D point, int nId)
        {
            mId = -1;
            IntPtr pointPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref pointPtr, point);
            m_inst = NewOperationVertex(pointPtr, nId);
            mId = nId;

            StaticFuncs.FreeIntPtr(ref pointPtr);
        }
        /// <summary>
        /// Same steps as the two-argument constructor, but calls NewCtrlVertex, which also takes
        /// nCurveId; GetCurveID later reads a curve ID back from the native side.
        /// </summary>
        internal CppOperationVertex(FVector2D point, int nId, int nCurveId)
        {
            mId = -1;
            IntPtr pointPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref pointPtr, point);
            m_inst = NewCtrlVertex(pointPtr, nId, nCurveId);
            mId = nId;

            StaticFuncs.FreeIntPtr(ref pointPtr);
        }

        /// <summary>
        /// Passes the other wrapper's native pointer; a null vertex throws NullReferenceException
        /// before any native call.
        /// </summary>
        internal void AddLinkedVertex(CppOperationVertex vertex)
        {
            AddOperationVertexLinkedVertex(m_inst, vertex.GetInst());
        }

        internal IntPtr GetInst()
        {
            return m_inst;
        }

        public int GetID()
        {

            return mId;
        }

        /// <summary>
        /// Two wrappers are equal when they hold the same native pointer, so separate wrappers from
        /// GetLinkedVertices, GetPreLinked or GetNextLinked match in comparisons and hash-based
        /// collections; GetHashCode uses the same pointer to stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            CppOperationVertex vertObj = obj as CppOperationVertex;
            if (vertObj == null) return false;
            if (m_inst == vertObj.m_inst) return true;
            return false;
        }
        public override int GetHashCode()
        {
            return m_inst.GetHashCode();
        }

        /// <summary>
        /// A default FVector2D is placed in a buffer and GetVertexVector writes the position into
        /// it; the struct must be read back with PtrToStructure before FreeIntPtr.
        /// </summary>
        internal FVector2D GetVector()
        {
            FVector2D point = new FVector2D();
            IntPtr pointPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref pointPtr, point);
            GetVertexVector(m_inst,pointPtr);
            point = System.Runtime.InteropServices.Marshal.PtrToStructure<FVector2D>(pointPtr);
            StaticFuncs.FreeIntPtr(ref pointPtr);
            return point;
        }

        public Vector2 GetPoint()
        {
            return GetVector().TransformToVector2();
        }

        public int GetLinkedVerticesCount()
        {
            int size = GetVertexLinkedVerticesCount(m_inst);
            return size;
        }

        /// <summary>
        /// The count is fetched first because it sizes the pointer buffer that the native call
        /// fills; a count of 0 yields an empty array. Each pointer is wrapped through the adopting
        /// constructor, which also queries its ID. For example, 3 links give a 3-slot buffer, 3
        /// pointers read back and 3 new wrappers.
        /// </summary>
        public CppOperationVertex[] GetLinkedVertices()
        {
            
            int size = GetLinkedVerticesCount();
            IntPtr[] ptrs =new IntPtr[size];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray<IntPtr>(ref ptr, ptrs);
            GetVertexLinkedVertices(m_inst, ptr);
            ptrs = StaticFuncs.ReadPtrToObjectsArray<IntPtr>(ptr, size);
            CppOperationVertex[] verts = new CppOperationVertex[ptrs.Length];
            for (int vertexInd = 0; vertexInd < ptrs.Length; vertexInd++)
            {
                verts[vertexInd] = new CppOperationVertex(ptrs[vertexInd]);
            }
            StaticFuncs.FreeIntPtr(ref ptr);
            return verts;
        }

        public int GetLinkedIndex(CppOperationVertex vertex)
        {
            int index = GetVertexLinkedIndex(m_inst, vertex.GetInst());
            return index;
        }

        /// <summary>
        /// Returns null when the library yields a zero pointer, otherwise a new wrapper; index is
        /// passed through unchecked.
        /// </summary>
        public CppOperationVertex GetPreLinked(int index)
        {
            IntPtr inst = GetVertexPreLinked(m_inst, index);
            if (inst != IntPtr.Zero)
            {
                return new CppOperationVertex(inst);
            }
            return null;
        }

        public CppOperationVertex GetNextLinked(int index)
        {
            IntPtr inst = GetVertexNextLinked(m_inst, index);
            if (inst != IntPtr.Zero)
            {
                return new CppOperationVertex(inst);
            }
            return null;
        }

        public bool IsCtrlVertex()
        {
            return IsCtrlVertex(m_inst);
        }

        public int GetCurveID()
        {
            return GetCtrlVertexCurveID(m_inst);
        }
    }
}
