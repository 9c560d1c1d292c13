/*
 * Wraps a ring object held by the native VisionAPI library. It can adopt an existing native ring
 * or create one by ID, then fill it with boundary segments and hole segments. Each fill runs a
 * Begin, repeated Add, End sequence against the same native pointer. Queries return vertex IDs,
 * segment IDs, per-hole segment ID lists, containment by vertex ID, or a Polygon converted from a
 * gpc_polygon struct. Arrays are read by asking for a count, sizing a buffer through StaticFuncs,
 * letting the native call fill it, reading it back and freeing it.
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
    public class CppRing
    {
        /// <summary>
        /// Native handle; equality and hashing use it, so wrappers around the same native ring
        /// compare equal.
        /// </summary>
        private IntPtr m_inst;

        #region extern dll functions
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRingID(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRingVertexIDArrayNum(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetRingVertexIDArray(IntPtr inst, IntPtr buffer);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRingSegmentIDsNum(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetRingSegmentIDs(IntPtr inst, IntPtr buffer);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRingAllHoleSegmentIDsNum(IntPtr inst);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRingHoleSegmentIDsNum(IntPtr inst, int index);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetRingHoleSegmentIDs(IntPtr inst, IntPtr buffer, int index);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetRingGpcPolygon(IntPtr inst, IntPtr polygon);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool RingContainsVertexID(IntPtr inst, int nVertexId);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NewRing(int nId);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void BeginAddRingSegments(IntPtr ringPtr);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddRingSegmentPure(IntPtr ringPtr, IntPtr segPtr);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void EndAddRingSegments(IntPtr ringPtr);


        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void BeginAddRingHoles(IntPtr ringPtr);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddRingHolePure(IntPtr ringPtr, IntPtr segPtr);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void EndAddRingHoles(IntPtr ringPtr);
        #endregion

        /// <summary>
        /// Cached ID returned by GetID without a native call.
        /// </summary>
        int mId = -1;
        /// <summary>
        /// Adopts an existing native ring and reads its ID from the library.
        /// </summary>
        internal CppRing(IntPtr inst)
        {
            m_inst = inst;
            mId = GetRingID(m_inst);
        }
        /// <summary>
        /// Creates a new native ring; mId takes nId and is not read back.
        /// </summary>
        internal CppRing(int nId)
        {
            m_inst = NewRing(nId);
            mId = nId;
        }
        internal IntPtr GetInst()
        {
            return m_inst;
        }

        /// <summary>
        /// Begin and End bracket the additions even for an empty list. Each element's native
        /// pointer is passed in list order. A null element throws before its Add call, so
        /// EndAddRingSegments is not reached.
        /// </summary>
        internal void AddSegments(List<CppSegment> segs)
        {
            BeginAddRingSegments(m_inst);
            for (int segInd = 0; segInd < segs.Count; segInd++)
            {
                AddRingSegmentPure(m_inst, segs[segInd].GetInst());
            }
            EndAddRingSegments(m_inst);
        }
        /// <summary>
        /// Same bracketed sequence as AddSegments, but for hole segments through BeginAddRingHoles,
        /// AddRingHolePure and EndAddRingHoles.
        /// </summary>
        internal void AddHoles(List<CppSegment> segs)
        {
            BeginAddRingHoles(m_inst);
            for (int segInd = 0; segInd < segs.Count; segInd++)
            {
                AddRingHolePure(m_inst, segs[segInd].GetInst());
            }
            EndAddRingHoles(m_inst);
        }
        public override bool Equals(object obj)
        {
            CppRing ringObj = obj as CppRing;
            if (ringObj == null) return false;
            if (m_inst == ringObj.m_inst) return true;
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
        /// Count first, then a buffer of that many ints, filled by GetRingVertexIDArray and read
        /// back; a count of 0 gives an empty array.
        /// </summary>
        public int[] GetVertexIDArray()
        {
            int size = GetRingVertexIDArrayNum(m_inst);
            int[] ids = new int[size];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray<int>(ref ptr, ids);
            GetRingVertexIDArray(m_inst, ptr);
            ids = StaticFuncs.ReadPtrToObjectsArray<int>(ptr, size);
            StaticFuncs.FreeIntPtr(ref ptr);
            return ids;
        }

        /// <summary>
        /// Same count, fill and read-back steps as GetVertexIDArray, applied to the ring's segment
        /// IDs.
        /// </summary>
        public int[] GetSegmentIDs()
        {
            int size = GetRingSegmentIDsNum(m_inst);
            int[] ids = new int[size];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray<int>(ref ptr, ids);
            GetRingSegmentIDs(m_inst, ptr);
            ids = StaticFuncs.ReadPtrToObjectsArray<int>(ptr, size);
            StaticFuncs.FreeIntPtr(ref ptr);
            return ids;
        }

        /// <summary>
        /// A default gpc_polygon is placed in a buffer for GetRingGpcPolygon to write into. When
        /// the buffer pointer is non-zero, the struct is read back and converted by
        /// GpcWrapper.gpc_polygon_ToPolygon; otherwise null is returned. The buffer is freed on
        /// both paths.
        /// </summary>
        public Polygon GetPolygon()
        {
            GpcWrapper.gpc_polygon polygon = new GpcWrapper.gpc_polygon();
            IntPtr polyPort = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<GpcWrapper.gpc_polygon>(ref polyPort, polygon);
            GetRingGpcPolygon(m_inst, polyPort);
            if (polyPort != IntPtr.Zero)
            {
                polygon = System.Runtime.InteropServices.Marshal.PtrToStructure<GpcWrapper.gpc_polygon>(polyPort);
                Polygon retPoly= GpcWrapper.gpc_polygon_ToPolygon(polygon);
                StaticFuncs.FreeIntPtr(ref polyPort);
                return retPoly;
            }
            else
            {
                StaticFuncs.FreeIntPtr(ref polyPort);
            }
            
            return null;
        }

        /// <summary>
        /// Membership test by vertex ID, answered by the native ring.
        /// </summary>
        public bool Contains(int vertexID)
        {
            return RingContainsVertexID(m_inst, vertexID);
        }

        public int GetAllHoleSegmentIDsNum()
        {
            return GetRingAllHoleSegmentIDsNum(m_inst);
        }

        /// <summary>
        /// Builds a jagged array with one inner array per hole. Each inner array is sized by its
        /// own count query and filled through a fresh buffer that is freed before the next hole.
        /// For example, holes with 3 and 4 segments give ids[0] of length 3 and ids[1] of length 4;
        /// no holes give an empty outer array.
        /// </summary>
        public int[][] GetAllHoleSegmentIDs()
        {
            int allColsNum = GetRingAllHoleSegmentIDsNum(m_inst);
            int[][] ids = new int[allColsNum][];
            for (int colInd = 0; colInd < allColsNum; colInd++)
            {
                int size = GetRingHoleSegmentIDsNum(m_inst, colInd);
                int[] idCol = new int[size];
                IntPtr ptr = IntPtr.Zero;
                StaticFuncs.InitIntPtrFromStructArray<int>(ref ptr, idCol);
                GetRingHoleSegmentIDs(m_inst, ptr, colInd);
                idCol = StaticFuncs.ReadPtrToObjectsArray<int>(ptr, size);
                ids[colInd] = idCol;
                StaticFuncs.FreeIntPtr(ref ptr);
            }
            return ids;
        }
    }
}
