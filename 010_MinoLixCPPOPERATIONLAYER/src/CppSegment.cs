/*
 * Wraps a segment object in the native VisionAPI library that joins a start and an end vertex
 * under an ID. It adopts an existing native pointer or creates a segment from two
 * CppOperationVertex wrappers. It reads back the segment's points, its start and end vertex IDs,
 * and the ring IDs from GetSegmentReleatedRingIDs. Arrays use the same count, buffer, native fill,
 * read-back and free sequence as the other wrappers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using PritaDex.Exporter;
using MinoLix.GPCWrapper;
using PritaDex.Utility;

namespace MinoLix.CPPOPERATIONLAYER
{
    public class CppSegment
    {
		/// <summary>
		/// Native handle compared by Equals and hashed by GetHashCode; it is protected, so derived
		/// classes can set it.
		/// </summary>
		protected IntPtr m_inst;
        #region extern dll functions
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSegmentID(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSegmentPointsNum(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetSegmentPoints(IntPtr inst, IntPtr buffer);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSegmentReleatedRingsCount(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetSegmentReleatedRingIDs(IntPtr inst, IntPtr buffer);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NewSegment(IntPtr StartVertexPtr, IntPtr EndVeretxPtr, int nId);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSegmentStartID(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSegmentEndID(IntPtr inst);
        #endregion

        protected int mId = -1;
        /// <summary>
        /// Leaves m_inst as IntPtr.Zero and mId at -1; both fields are protected, so a derived
        /// class can assign them.
        /// </summary>
        internal CppSegment()
        {

        }
        internal CppSegment(IntPtr inst)
        {
            m_inst = inst;
            mId = GetSegmentID(m_inst);
        }
        /// <summary>
        /// Creates a native segment from the two vertices' native pointers, so both vertices must
        /// be non-null; mId takes nId.
        /// </summary>
        internal CppSegment(CppOperationVertex start, CppOperationVertex end, int nId)
        {
            m_inst = NewSegment(start.GetInst(),end.GetInst(), nId);
            mId = nId;
        }

        internal IntPtr GetInst()
        {
            return m_inst;
        }
        public override bool Equals(object obj)
        {
            CppSegment segObj = obj as CppSegment;
            if (segObj == null) return false;
            if (m_inst == segObj.m_inst) return true;
            return false;
        }
        public override int GetHashCode()
        {
            return m_inst.GetHashCode();
        }

        public int GetID()
        {
            return mId;
        }

        /// <summary>
        /// Unlike GetID, the start and end IDs are asked of the native object on every call.
        /// </summary>
        public int GetStartID()
        {
            return GetSegmentStartID(m_inst);
        }
        public int GetEndID()
        {
            return GetSegmentEndID(m_inst);
        }   
        
        /// <summary>
        /// Points are read as FVector2D and converted one by one with TransformToVector2, keeping
        /// native order; a count of 0 yields an empty list.
        /// </summary>
        public List<Vector2> GetPoints()
        {
            int size = GetSegmentPointsNum(m_inst);
            FVector2D[] points = new FVector2D[size];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray<FVector2D>(ref ptr, points);
            GetSegmentPoints(m_inst, ptr);
            points = StaticFuncs.ReadPtrToObjectsArray<FVector2D>(ptr, size);
            List<Vector2> retPoints = new List<Vector2>();
            for (int ptInd= 0;ptInd < points.Length;ptInd++)
            {
                retPoints.Add(points[ptInd].TransformToVector2());
            }
            StaticFuncs.FreeIntPtr(ref ptr);
            return retPoints;
        }

        public int GetReleatedRingsCount()
        {
            return GetSegmentReleatedRingsCount(m_inst);
        }

        /// <summary>
        /// Same count, buffer, fill and read-back steps as GetPoints, but for int ring IDs.
        /// </summary>
        public int[] GetReleatedRingIDs()
        {
            int size = GetReleatedRingsCount();
            int[] ids =new int[size];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray<int>(ref ptr, ids);
            GetSegmentReleatedRingIDs(m_inst, ptr);
            ids = StaticFuncs.ReadPtrToObjectsArray<int>(ptr, size);
            StaticFuncs.FreeIntPtr(ref ptr);
            return ids;
        }

    }
}
