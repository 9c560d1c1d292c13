/*
 * Wraps a native circle-curve segment from the VisionAPI library and exposes its center, radius,
 * side count, control-vertex ID and the point linked to a given vertex. The native handle m_inst,
 * inherited from CppSegment, is either adopted as given or created by NewCircleCurve from three
 * vertex handles. Each getter passes that handle to the matching cdecl export. Point queries go
 * through a temporary unmanaged buffer that the native call fills.
 */
using System;
using System.Runtime.InteropServices;
using PritaDex.Utility;

namespace MinoLix.CPPOPERATIONLAYER
{
    public class CppCircleCurve : CppSegment
    {
        // ---- DllImports ----
        [DllImport("VisionAPI", EntryPoint = "GetCircleCurveSegmentCenter", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetCircleCurveSegmentCenter(IntPtr inst, IntPtr size);

        [DllImport("VisionAPI", EntryPoint = "GetCircleCurveSegmentSidesNum", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetCircleCurveSegmentSidesNum(IntPtr inst);

        [DllImport("VisionAPI", EntryPoint = "GetCircleCurveSegmentRadius", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern float GetCircleCurveSegmentRadius(IntPtr inst);

        /// <summary>
        /// Native side writes the point linked to vertexPtr into the caller-supplied buffer rather
        /// than returning it.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetCircleCurveLinkedPointByVertex", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetCircleCurveLinkedPointByVertex(IntPtr inst, IntPtr vertexPtr, IntPtr size);

        [DllImport("VisionAPI", EntryPoint = "GetCircleCurveCtrlVertexID", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetCircleCurveCtrlVertexID(IntPtr inst);

        /// <summary>
        /// Returns the new native curve's handle, which the constructor stores as m_inst.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "NewCircleCurve", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NewCircleCurve(IntPtr StartVertexPtr, IntPtr EndVeretxPtr, IntPtr CrtlVertexPtr, int nId, int nSideNum);

        // ---- Ctors ----
        internal CppCircleCurve(IntPtr inst) : base(inst) { }

        /// <summary>
        /// All three vertices must be non-null, since GetInst is called on each; mId is given the
        /// same nId passed to the native constructor.
        /// </summary>
        internal CppCircleCurve(CppOperationVertex start, CppOperationVertex end, CppOperationVertex ctrl, int nId, int nSideNum)
        {
            m_inst = NewCircleCurve(start.GetInst(), end.GetInst(), ctrl.GetInst(), nId, nSideNum);
            mId = nId;
        }

        // ---- Methods ----
        public PritaDex.Exporter.FVector2D GetCircleCenter()
        {
            PritaDex.Exporter.FVector2D structure = new PritaDex.Exporter.FVector2D();
            IntPtr intPtr = IntPtr.Zero;
            // Prepares an unmanaged buffer from the default struct so the native call has memory
            // to write the center into.
            StaticFuncs.InitIntPtrFromStruct(ref intPtr, structure);
            GetCircleCurveSegmentCenter(m_inst, intPtr);
            // Reading back must happen before the buffer is freed on the next line.
            structure = Marshal.PtrToStructure<PritaDex.Exporter.FVector2D>(intPtr);
            StaticFuncs.FreeIntPtr(ref intPtr);
            return structure;
        }

        public int GetSidesNum()
        {
            return GetCircleCurveSegmentSidesNum(m_inst);
        }

        public float GetRadius()
        {
            return GetCircleCurveSegmentRadius(m_inst);
        }

        /// <summary>
        /// Same buffer round-trip as GetCircleCenter, but the result depends on which vertex handle
        /// is passed.
        /// </summary>
        public PritaDex.Exporter.FVector2D GetLinkedPointByVertex(CppOperationVertex vertex)
        {
            PritaDex.Exporter.FVector2D structure = new PritaDex.Exporter.FVector2D();
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref intPtr, structure);
            GetCircleCurveLinkedPointByVertex(m_inst, vertex.GetInst(), intPtr);
            structure = Marshal.PtrToStructure<PritaDex.Exporter.FVector2D>(intPtr);
            StaticFuncs.FreeIntPtr(ref intPtr);
            return structure;
        }

        public int GetCtrlVertexID()
        {
            return GetCircleCurveCtrlVertexID(m_inst);
        }
    }
}
