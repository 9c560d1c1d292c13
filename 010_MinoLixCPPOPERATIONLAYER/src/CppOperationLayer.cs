/*
 * Wraps a native 2D layer of vertices, segments (straight lines or circular arcs) and rings behind
 * a C# object that owns one native handle, m_inst. Most public methods copy Unity Vector2 values
 * into unmanaged FVector2D memory through StaticFuncs, call the matching VisionAPI export with
 * m_inst, free the temporary memory, and wrap any returned native pointer in a CppOperationVertex,
 * CppSegment, CppCircleCurve or CppRing. A layer is either created fresh with a point tolerance or
 * copied from another layer, then edited through add, test-move, split, delete and flip calls, and
 * finally released with Destory. The geometry helpers near the end read points back through these
 * lookups and do their math in C#. SerializeOut writes vertices, then segments, then rings to XML,
 * and SerializeIn must read them back in that order because segments find their vertices by ID and
 * rings find their segments by ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System;
using System.Runtime.InteropServices;
using PritaDex.Exporter;
using UnityEngine;
using PritaDex.Utility;

namespace MinoLix.CPPOPERATIONLAYER
{
    public class CppOperationLayer
    {
        // C -> CS 光阑描边最大长度
        private const float MaxSegmentLength = 20.0f;
        #region DllImport

        /// <summary>
        /// Returns the native handle kept in m_inst; every other import takes that handle as its
        /// first argument.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "CreateOperationLayerInstance",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr CreateOperationLayerInstance();

        [DllImport("VisionAPI", EntryPoint = "DestroyOperationLayerInstance",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyOperationLayerInstance(System.IntPtr inst);

        /// <summary>
        /// Builds a separate native instance from an existing handle; the copy constructor stores
        /// the result as its own m_inst.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "CopyOperationLayer",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr CopyOperationLayer(System.IntPtr inst);

        [DllImport("VisionAPI", EntryPoint = "ClearLayerData",
  CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ClearLayerData(System.IntPtr inst);


        /// <summary>
        /// Called once, straight after creation, with the point tolerance passed to the first
        /// constructor.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "InitLayerDefaultOperationRule",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void InitLayerDefaultOperationRule(System.IntPtr inst, float fPointTolerance);

        /// <summary>
        /// Receives a native function pointer made from a C# delegate; see AddObserverCallback for
        /// how long that delegate must live.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "AddLayerObserverCallback",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddLayerObserverCallback(System.IntPtr inst, IntPtr onFinishOperation);

        [DllImport("VisionAPI", EntryPoint = "ClearLayerObserverCallback",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ClearLayerObserverCallback(System.IntPtr inst);

        /// <summary>
        /// The count is read first so the caller can size the pointer buffer that GetLayerVertices
        /// then fills.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerVerticesNum",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetLayerVerticesNum(System.IntPtr inst);

        [DllImport("VisionAPI", EntryPoint = "GetLayerVertices",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetLayerVertices(System.IntPtr inst, IntPtr buffer);

        /// <summary>
        /// Count-then-fill pair for segments, used the same way as the vertex pair above.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerSegmentsNum",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetLayerSegmentsNum(System.IntPtr inst);

        [DllImport("VisionAPI", EntryPoint = "GetLayerSegments",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetLayerSegments(System.IntPtr inst, IntPtr ppSegments);

        /// <summary>
        /// GetRing treats a zero pointer from this call as "no ring with that id".
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerRing",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetLayerRing(System.IntPtr inst, int ringID);

        /// <summary>
        /// Count-then-fill pair for rings; IsValid also uses the count alone.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerRingsNum",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetLayerRingsNum(System.IntPtr inst);

        [DllImport("VisionAPI", EntryPoint = "GetLayerRings",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetLayerRings(System.IntPtr inst, IntPtr ppRings);

        /// <summary>
        /// A zero pointer from this lookup makes GetVertex return null.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerVertexByID",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetLayerVertexByID(System.IntPtr inst, int vertexID);

        /// <summary>
        /// Takes a pointer to an FVector2D plus a distance tolerance; the C# side frees the point
        /// buffer after the call.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerVertexByPoint",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetLayerVertexByPoint(System.IntPtr inst, System.IntPtr pointPtr, float fTolerance);

        [DllImport("VisionAPI", EntryPoint = "GetLayerSegmentByID",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetLayerSegmentByID(System.IntPtr inst, int segID);

        /// <summary>
        /// Takes two native vertex pointers from existing wrappers, not positions.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerSegment",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetLayerSegment(System.IntPtr inst, System.IntPtr startVertexPtr, System.IntPtr endVertexPrt);

        /// <summary>
        /// Position-based lookup with two FVector2D buffers and a tolerance.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerSegmentByPoint",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetLayerSegmentByPoint(System.IntPtr inst, System.IntPtr startPointPtr, System.IntPtr endPointPrt, float fTolerance);

        /// <summary>
        /// The start and end lookups take the segment's native pointer and return a vertex pointer,
        /// or zero.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetLayerSegmentStart",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetLayerSegmentStart(System.IntPtr inst, System.IntPtr segment);

        [DllImport("VisionAPI", EntryPoint = "GetLayerSegmentEnd",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetLayerSegmentEnd(System.IntPtr inst, System.IntPtr segment);


        /// <summary>
        /// Callers pass a segment pointer here; the bool decides whether that pointer is wrapped as
        /// CppCircleCurve or as CppSegment.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "SegmentIsCircleCurve",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SegmentIsCircleCurve(System.IntPtr inst);


        // 中间Vertex/Segment/Ring的添加方式性能更好(只反序列化一次)，但是没有经过基本操作和规则测试。
        [DllImport("VisionAPI", EntryPoint = "AddLayerVertexPure",
  CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AddLayerVertexPure(System.IntPtr inst, System.IntPtr vertexPtr);

        /// <summary>
        /// Used only while reading XML; OnEndLayerSerializeIn runs once after every pure add has
        /// finished.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "AddLayerSegmentPure",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddLayerSegmentPure(System.IntPtr inst, System.IntPtr segPtr);

        [DllImport("VisionAPI", EntryPoint = "AddLayerRingPure",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddLayerRingPure(System.IntPtr inst, System.IntPtr ringPtr);

        /// <summary>
        /// Called last in SerializeIn, after vertices, segments and rings have all been added.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "OnEndLayerSerializeIn",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void OnEndLayerSerializeIn(System.IntPtr inst);

        // Operation



        [DllImport("VisionAPI", EntryPoint = "LayerResetEventID",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerResetEventID(System.IntPtr inst);

        /// <summary>
        /// Writes the snapped position into resultPtr, a buffer the caller allocates and reads
        /// back.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "LayerAdsorbPoint",
  CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerAdsorbPoint(System.IntPtr inst, System.IntPtr pointPtr, System.IntPtr resultPtr);


        /// <summary>
        /// The add and test imports return a native success flag that the wrappers pass on
        /// unchanged.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "LayerAddLine",
  CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerAddLine(System.IntPtr inst, System.IntPtr startPointPtr, System.IntPtr endPointPtr);

        [DllImport("VisionAPI", EntryPoint = "LayerAddRectangle",
        CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerAddRectangle(System.IntPtr inst, System.IntPtr vLTCornerPtr, System.IntPtr vRBCornerPtr);

        /// <summary>
        /// Receives a raw array of Vector2 values with an explicit point count.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "LayerAddPolygon",
        CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerAddPolygon(System.IntPtr inst, System.IntPtr pointsPtr, System.Int32 pointsNum);

        [DllImport("VisionAPI", EntryPoint = "LayerTurnSegment2CircleCurve",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerTurnSegment2CircleCurve(System.IntPtr inst, System.IntPtr segmentPtr, System.IntPtr ctrlPointPtr, System.Int32 sidesNum);

        /// <summary>
        /// sidesNum defaults to -1 both here and in TestMoveCtrlPoint, which forwards its own
        /// value.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "LayerTestMoveCtrlPoint",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerTestMoveCtrlPoint(System.IntPtr inst
            , System.IntPtr ctrlVertexPtr
            , System.IntPtr destPosPtr
            , int sidesNum = -1);

        [DllImport("VisionAPI", EntryPoint = "LayerTestMovePoint",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerTestMovePoint(System.IntPtr inst, System.IntPtr vertexPtr, System.IntPtr destPosPtr);

        /// <summary>
        /// The second pointer holds a move offset, not a destination position.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "LayerTestMoveSegment",
  CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerTestMoveSegment(System.IntPtr inst, System.IntPtr segmentPtr, System.IntPtr moveDirPtr);

        [DllImport("VisionAPI", EntryPoint = "LayerOnFinishOperation",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerOnFinishOperation(System.IntPtr inst);

        /// <summary>
        /// The delete imports take the native pointer held by a wrapper rather than an ID.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "LayerDeletePoint",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerDeletePoint(System.IntPtr inst, System.IntPtr pointPtr);


        [DllImport("VisionAPI", EntryPoint = "LayerDeleteSegment",
        CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerDeleteSegment(System.IntPtr inst, System.IntPtr segmentPtr);


        [DllImport("VisionAPI", EntryPoint = "LayerDeleteRing",
        CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerDeleteRing(System.IntPtr inst, System.IntPtr ringPtr);

        /// <summary>
        /// Returns the native flag telling whether the split took place.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "LayerSplitSegmentWithPoint",
          CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerSplitSegmentWithPoint(System.IntPtr inst, System.IntPtr segmentPtr, System.IntPtr pointPtr);

        [DllImport("VisionAPI", EntryPoint = "LayerUpdateCircleCurveSidesNum",
  CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerUpdateCircleCurveSidesNum(System.IntPtr inst, System.IntPtr circleCurvePtr, System.Int32 sidesNum);


        [DllImport("VisionAPI", EntryPoint = "LayerTurnOverHorizontal",
CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerTurnOverHorizontal(System.IntPtr inst, System.IntPtr pointPtr);

        [DllImport("VisionAPI", EntryPoint = "LayerTurnOverVertical",
CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void LayerTurnOverVertical(System.IntPtr inst, System.IntPtr pointPtr);


        /// <summary>
        /// Writes the nearest point into the closestPoint buffer; the C# side reads that buffer
        /// only when a segment pointer comes back.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "GetClosestSegment",
CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetClosestSegment(System.IntPtr inst, System.IntPtr point, System.IntPtr closestPoint, float fTolerance);

        /// <summary>
        /// The three validity checks take IDs rather than pointers; the wrappers pass GetID() of
        /// the object being checked.
        /// </summary>
        [DllImport("VisionAPI", EntryPoint = "LayerIsRingValid",
CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerIsRingValid(System.IntPtr inst, System.Int32 ringId);

        [DllImport("VisionAPI", EntryPoint = "LayerIsSegmentValid",
CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerIsSegmentValid(System.IntPtr inst, System.Int32 segId);

        [DllImport("VisionAPI", EntryPoint = "LayerIsVertexValid",
CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LayerIsVertexValid(System.IntPtr inst, System.Int32 vertexId);
        #endregion


        #region CSharpAPI
        /// <summary>
        /// Native layer handle owned by this object and set once by a constructor; every instance
        /// method passes it to native code.
        /// </summary>
        private System.IntPtr m_inst = System.IntPtr.Zero;
        /// <summary>
        /// Observer signature; the delegate is turned into a native function pointer, so its
        /// parameter list must match the native callback exactly.
        /// </summary>
        public delegate void CbOnFinishOperation(int eventID);

        /// <summary>
        /// Creates the native layer, then applies the default rule with fPointTolerance before any
        /// other call can see m_inst.
        /// </summary>
        public CppOperationLayer(float fPointTolerance)
        {
            m_inst = CreateOperationLayerInstance();
            InitLayerDefaultOperationRule(m_inst, fPointTolerance);
        }
        /// <summary>
        /// Takes a new native instance copied from otherLayer, independent of that layer's handle;
        /// InitLayerDefaultOperationRule is not called on this path.
        /// </summary>
        public CppOperationLayer(CppOperationLayer otherLayer)
        {
            m_inst = CopyOperationLayer(otherLayer.GetInst());
        }

        internal System.IntPtr GetInst()
        {
            return m_inst;
        }

        /// <summary>
        /// A layer counts as valid only when the native side reports at least one ring; vertices or
        /// segments alone give false.
        /// </summary>
        public bool IsValid()
        {
            return GetLayerRingsNum(m_inst) > 0;
        }

        /// <summary>
        /// Releases the native instance. Every other method passes m_inst to native code, so none
        /// should be called after this; a layer made by the copy constructor holds its own instance
        /// and needs its own Destory.
        /// </summary>
        public void Destory()
        {
            DestroyOperationLayerInstance(m_inst);
        }

        public void Clear()
        {
            ClearLayerData(m_inst);
        }

        /// <summary>
        /// Marshal.GetFunctionPointerForDelegate does not keep the delegate alive, so the caller
        /// must hold a reference to callback for as long as it stays registered; otherwise the
        /// garbage collector may collect it while the native side still has its pointer.
        /// </summary>
        public void AddObserverCallback(CbOnFinishOperation callback)
        {
            AddLayerObserverCallback(m_inst, Marshal.GetFunctionPointerForDelegate(callback));
        }

        public void ClearObserverCallback()
        {
            ClearLayerObserverCallback(m_inst);
        }
        public void ResetEventID()
        {
            LayerResetEventID(m_inst);
        }




        #region 数据获取
        public CppOperationVertex[] GetVertices()
        {
            // Count-then-fill: an unmanaged buffer of vCount pointer slots is made from a zeroed
            // array, the native side writes one vertex pointer per slot, and the slots are read
            // back and wrapped. Only the buffer is freed at the end; the vertex pointers
            // themselves live on inside the returned wrappers.
            int vCount = GetLayerVerticesNum(m_inst);
            System.IntPtr[] ptrs = new System.IntPtr[vCount];
            System.IntPtr ppRes = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref ppRes, ptrs);

            GetLayerVertices(m_inst, ppRes);
            ptrs = StaticFuncs.ReadPtrToObjectsArray<System.IntPtr>(ppRes, vCount);
            CppOperationVertex[] vertexes = new CppOperationVertex[ptrs.Length];
            for (int i = 0; i < ptrs.Length; ++i)
            {
                vertexes[i] = new CppOperationVertex(ptrs[i]);
            }

            StaticFuncs.FreeIntPtr(ref ppRes);
            return vertexes;
        }

        public CppSegment[] GetSegments()
        {
            // Same count-then-fill pattern as GetVertices, except each pointer is checked with
            // SegmentIsCircleCurve, so arcs come back as CppCircleCurve and callers can test them
            // with is or as.
            int sCount = GetLayerSegmentsNum(m_inst);
            System.IntPtr[] ptrs = new System.IntPtr[sCount];
            System.IntPtr ppRes = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref ppRes, ptrs);

            GetLayerSegments(m_inst, ppRes);
            ptrs = StaticFuncs.ReadPtrToObjectsArray<System.IntPtr>(ppRes, sCount);

            CppSegment[] segments = new CppSegment[ptrs.Length];
            for (int i = 0; i < ptrs.Length; ++i)
            {
                System.IntPtr ptr = ptrs[i];

                if (SegmentIsCircleCurve(ptr))
                {
                    segments[i] = new CppCircleCurve(ptr);
                }
                else
                {
                    segments[i] = new CppSegment(ptr);
                }
            }

            StaticFuncs.FreeIntPtr(ref ppRes);
            return segments;
        }


        public CppRing[] GetRings()
        {
            int rCount = GetLayerRingsNum(m_inst);
            // Unlike GetVertices and GetSegments, a count of zero or less returns an empty array
            // before any buffer is allocated.
            if (rCount <= 0)
            {
                return new CppRing[0];
            }

            System.IntPtr[] ptrs = new System.IntPtr[rCount];
            System.IntPtr ppRes = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref ppRes, ptrs);

            GetLayerRings(m_inst, ppRes);
            ptrs = StaticFuncs.ReadPtrToObjectsArray<System.IntPtr>(ppRes, rCount);
            CppRing[] rings = new CppRing[ptrs.Length];
            for (int i = 0; i < ptrs.Length; ++i)
            {
                rings[i] = new CppRing(ptrs[i]);
            }

            StaticFuncs.FreeIntPtr(ref ppRes);

            return rings;
        }
        public CppRing GetRing(int id)
        {
            // A zero pointer, for example from an unknown id, gives null instead of a wrapper.
            System.IntPtr ringPtr = GetLayerRing(m_inst, id);
            if (ringPtr != System.IntPtr.Zero) { return new CppRing(ringPtr); }
            return null;
        }

        public CppOperationVertex GetVertex(int vertexID)
        {
            // Returns null when no vertex has this ID; SerializeIn depends on this lookup to
            // resolve links, segment ends and control vertices.
            System.IntPtr vertexPtr = GetLayerVertexByID(m_inst, vertexID);
            if (vertexPtr != System.IntPtr.Zero) { return new CppOperationVertex(vertexPtr); }
            return null;
        }
        public CppOperationVertex GetVertex(Vector2 vPoint, float fTolerance = 0.001f)
        {
            System.IntPtr pointPtr = System.IntPtr.Zero;
            // Matches a vertex within fTolerance of vPoint (0.001 by default). The point buffer is
            // freed before the result is wrapped, since only vertexPtr is needed afterwards.
            StaticFuncs.InitIntPtrFromStruct(ref pointPtr, new FVector2D(vPoint));

            System.IntPtr vertexPtr = GetLayerVertexByPoint(m_inst, pointPtr, fTolerance);
            StaticFuncs.FreeIntPtr(ref pointPtr);
            if (vertexPtr != System.IntPtr.Zero) { return new CppOperationVertex(vertexPtr); }
            return null;
        }

        public CppSegment GetSegmentByID(int id)
        {
            // Applies the same circle-curve check as GetSegments, so an arc's ID yields a
            // CppCircleCurve; SerializeInRings and GetCircleCurveByCtrlVertex depend on that.
            System.IntPtr segmentPtr = GetLayerSegmentByID(m_inst, id);
            if (segmentPtr != System.IntPtr.Zero)
            {
                if (SegmentIsCircleCurve(segmentPtr))
                {
                    return new CppCircleCurve(segmentPtr);
                }
                else
                {
                    return new CppSegment(segmentPtr);
                }
            }
            return null;
        }

        public CppSegment GetSegment(CppOperationVertex start, CppOperationVertex end)
        {
            // Finds the segment that joins two vertex wrappers. The result is always wrapped as a
            // plain CppSegment, without the SegmentIsCircleCurve check that GetSegmentByID makes.
            System.IntPtr segmentPtr = GetLayerSegment(m_inst, start.GetInst(), end.GetInst());
            if (segmentPtr != System.IntPtr.Zero) { return new CppSegment(segmentPtr); }
            return null;
        }

        public CppSegment GetSegment(Vector2 vPoint1, Vector2 vPoint2, float fTolerance)
        {
            // Resolves a segment from two positions within fTolerance and picks the arc or
            // straight wrapper; both point buffers are freed whether or not a segment is found.
            System.IntPtr vPoint1Ptr = System.IntPtr.Zero, vPoint2Ptr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref vPoint1Ptr, new FVector2D(vPoint1));
            StaticFuncs.InitIntPtrFromStruct(ref vPoint2Ptr, new FVector2D(vPoint2));

            CppSegment segment = null;
            System.IntPtr segmentPtr = GetLayerSegmentByPoint(m_inst, vPoint1Ptr, vPoint2Ptr, fTolerance);
            if (segmentPtr != System.IntPtr.Zero)
            {
                if (SegmentIsCircleCurve(segmentPtr))
                {
                    segment = new CppCircleCurve(segmentPtr);
                }
                else
                {
                    segment = new CppSegment(segmentPtr);
                }
            }
            StaticFuncs.FreeIntPtr(ref vPoint1Ptr);
            StaticFuncs.FreeIntPtr(ref vPoint2Ptr);
            return segment;

        }

        public CppOperationVertex GetSegmentStart(CppSegment seg)
        {
            // Null when the native side gives no start vertex for this segment;
            // GetSegmentStartPoint turns that into Vector2.zero.
            System.IntPtr vertexPtr = GetLayerSegmentStart(m_inst, seg.GetInst());
            if (vertexPtr != System.IntPtr.Zero) { return new CppOperationVertex(vertexPtr); }
            return null;
        }
        public CppOperationVertex GetSegmentEnd(CppSegment seg)
        {
            System.IntPtr vertexPtr = GetLayerSegmentEnd(m_inst, seg.GetInst());
            if (vertexPtr != System.IntPtr.Zero) { return new CppOperationVertex(vertexPtr); }
            return null;
        }

        public Vector2 GetSegmentStartPoint(CppSegment seg)
        {
            // A missing start vertex gives Vector2.zero, which looks the same as a real vertex at
            // the origin.
            CppOperationVertex vertex = GetSegmentStart(seg);
            if (vertex == null) { return Vector2.zero; }
            return vertex.GetPoint();
        }

        public Vector2 GetSegmentEndPoint(CppSegment seg)
        {
            // Same fallback as GetSegmentStartPoint: a missing end vertex gives Vector2.zero.
            CppOperationVertex vertex = GetSegmentEnd(seg);
            if (vertex == null) { return Vector2.zero; }
            return vertex.GetPoint();
        }
        public Vector2 GetSegmentDir(CppSegment seg)
        {
            // Unit vector from start to end; for example, start (1,1) and end (4,5) give (3,4)/5 =
            // (0.6,0.8). Unity's normalized returns the zero vector for a zero-length segment.
            return (GetSegmentEndPoint(seg) - GetSegmentStartPoint(seg)).normalized;
        }

        public bool IsRingValid(CppRing ring)
        {
            // Checks by the wrapper's ID, so a null ring throws before the native call is made.
            return LayerIsRingValid(m_inst, ring.GetID());
        }

        public bool IsSegmentValid(CppSegment seg)
        {
            return LayerIsSegmentValid(m_inst, seg.GetID());
        }

        public bool IsVertexValid(CppOperationVertex vertex)
        {
            return LayerIsVertexValid(m_inst, vertex.GetID());
        }


        #endregion

        #region 操作
        // 测试添加点是否会吸附，(顶点和线上均可以吸附)
        public Vector2 AdsorbPoint(Vector2 point)
        {
            // The input point and a zero-initialised result are both copied to unmanaged memory.
            // The native call writes the snapped position into the result buffer, which is read
            // back with PtrToStructure before both buffers are freed.
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref pointPtr, new FVector2D(point));
            FVector2D res = new FVector2D();
            System.IntPtr resPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref resPtr, res);

            LayerAdsorbPoint(m_inst, pointPtr, resPtr);
            res = System.Runtime.InteropServices.Marshal.PtrToStructure<FVector2D>(resPtr);

            StaticFuncs.FreeIntPtr(ref pointPtr);
            StaticFuncs.FreeIntPtr(ref resPtr);
            return res.TransformToVector2();
        }



        public bool AddLine(Vector2 vStart, Vector2 vEnd)
        {
            // Both endpoint buffers are freed whatever the native flag says, and the flag is
            // returned as is.
            System.IntPtr startPtr = System.IntPtr.Zero, endPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref startPtr, new FVector2D(vStart));
            StaticFuncs.InitIntPtrFromStruct(ref endPtr, new FVector2D(vEnd));

            bool res = LayerAddLine(m_inst, startPtr, endPtr);

            StaticFuncs.FreeIntPtr(ref startPtr);
            StaticFuncs.FreeIntPtr(ref endPtr);
            return res;
        }

        public bool AddRectangle(Vector2 vLTCorner, Vector2 vRBCorner)
        {
            // Passes the two corners in the order their names give them, left-top first, then
            // right-bottom.
            System.IntPtr ltPtr = System.IntPtr.Zero, rbPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref ltPtr, new FVector2D(vLTCorner));
            StaticFuncs.InitIntPtrFromStruct(ref rbPtr, new FVector2D(vRBCorner));

            bool res = LayerAddRectangle(m_inst, ltPtr, rbPtr);

            StaticFuncs.FreeIntPtr(ref ltPtr);
            StaticFuncs.FreeIntPtr(ref rbPtr);
            return res;
        }

        public void AddPolygon(List<Vector2> poly)
        {
            // Copies the Vector2 array itself, not FVector2D values, and passes poly.Count as the
            // point count; no success flag comes back.
            System.IntPtr pointsPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref pointsPtr, poly.ToArray());
            LayerAddPolygon(m_inst, pointsPtr, poly.Count);
            StaticFuncs.FreeIntPtr(ref pointsPtr);
        }

        public bool TurnSegment2CircleCurve(CppSegment segment, Vector2 ctrlPoint, int sidesNum)
        {
            // Forwards the segment's native pointer, a control point buffer and sidesNum
            // unchanged, and frees the buffer before returning the native flag.
            System.IntPtr ctrlPointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref ctrlPointPtr, new FVector2D(ctrlPoint));

            bool res = LayerTurnSegment2CircleCurve(m_inst, segment.GetInst(), ctrlPointPtr, sidesNum);

            StaticFuncs.FreeIntPtr(ref ctrlPointPtr);
            return res;
        }

        public bool TestMoveCtrlPoint(CppOperationVertex ctrlVertex, Vector2 vDestPoint, int sidesNum = -1)
        {
            // A vertex that is not a control vertex gets false here without any native call, so
            // LayerTestMoveCtrlPoint only ever sees control vertices.
            if (!ctrlVertex.IsCtrlVertex()) { return false; }
            System.IntPtr destPosPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref destPosPtr, new FVector2D(vDestPoint));

            bool res = LayerTestMoveCtrlPoint(m_inst, ctrlVertex.GetInst(), destPosPtr, sidesNum);
            StaticFuncs.FreeIntPtr(ref destPosPtr);
            return res;
        }


        public bool TestMovePoint(CppOperationVertex vectex, Vector2 vDestPoint)
        {
            // Works on an ordinary vertex; there is no control-vertex check here, unlike
            // TestMoveCtrlPoint.
            System.IntPtr destPosPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref destPosPtr, new FVector2D(vDestPoint));
            bool res = LayerTestMovePoint(m_inst, vectex.GetInst(), destPosPtr);
            StaticFuncs.FreeIntPtr(ref destPosPtr);
            return res;
        }

        // 测试移动线是否会导致性质的所有点均不发生位置变化
        public bool TestMoveSegment(CppSegment segment, Vector2 moveDirPtr)
        {
            // moveDirPtr is a Vector2 offset copied into an FVector2D buffer; the bool comes
            // straight from the native test.
            System.IntPtr dirPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref dirPtr, new FVector2D(moveDirPtr));

            bool res = LayerTestMoveSegment(m_inst, segment.GetInst(), dirPtr);
            StaticFuncs.FreeIntPtr(ref dirPtr);
            return res;
        }

        public void OnFinishOperation()
        {
            // Forwards to the native finish step; observers are registered separately through
            // AddObserverCallback.
            LayerOnFinishOperation(m_inst);
        }

        public void DeletePoint(CppOperationVertex vertex)
        {
            // The delete methods take the wrapper's native pointer. A wrapper that still holds a
            // removed item can be checked by ID with IsVertexValid, IsSegmentValid or IsRingValid
            // before it is used again.
            LayerDeletePoint(m_inst, vertex.GetInst());
        }

        public void DeleteSegment(CppSegment segment)
        {
            LayerDeleteSegment(m_inst, segment.GetInst());
        }

        public void DeleteRing(CppRing ring)
        {
            LayerDeleteRing(m_inst, ring.GetInst());
        }

        public bool SplitSegmentWithPoint(CppSegment segment, Vector2 point)
        {
            // The point buffer is freed before the native split flag is returned, on either
            // outcome.
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref pointPtr, new FVector2D(point));

            bool res = LayerSplitSegmentWithPoint(m_inst, segment.GetInst(), pointPtr);
            StaticFuncs.FreeIntPtr(ref pointPtr);
            return res;
        }

        public void UpdateCircleCurveSidesNum(CppCircleCurve circleCurve, int sidesNum)
        {
            // Takes a CppCircleCurve only, so the caller needs an arc wrapper, such as one from
            // GetSegmentByID or GetSegments.
            LayerUpdateCircleCurveSidesNum(m_inst, circleCurve.GetInst(), sidesNum);
        }

        public void TurnOverHorizontal(Vector2 vCenter)
        {
            // vCenter is passed as an FVector2D buffer that is freed right after the call;
            // TurnOverVertical follows the same pattern.
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref pointPtr, new FVector2D(vCenter));
            LayerTurnOverHorizontal(m_inst, pointPtr);
            StaticFuncs.FreeIntPtr(ref pointPtr);
        }

        public void TurnOverVertical(Vector2 vCenter)
        {
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref pointPtr, new FVector2D(vCenter));
            LayerTurnOverVertical(m_inst, pointPtr);
            StaticFuncs.FreeIntPtr(ref pointPtr);
        }
        
        // 获得离point最近的segment 以及maxPoint (用于Adsorb)
        public CppSegment GetClosestSegment(Vector2 point, float fTolerance, out Vector2 closestPoint)
        {
            // closestPoint is set to zero first so the out value is defined even when no segment
            // is found. The native side writes into closestPtr, which is read only when a segment
            // pointer comes back and is freed on both paths. A found segment is wrapped as a plain
            // CppSegment, with no circle-curve check.
            closestPoint = Vector2.zero;
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref pointPtr, new FVector2D(point));

            FVector2D closestFVector = new FVector2D(closestPoint);
            System.IntPtr closestPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref closestPtr, closestFVector);

            System.IntPtr segmentPtr = GetClosestSegment(m_inst, pointPtr, closestPtr, fTolerance);
            StaticFuncs.FreeIntPtr(ref pointPtr);

            if (segmentPtr != System.IntPtr.Zero)
            {

                closestFVector = System.Runtime.InteropServices.Marshal.PtrToStructure<FVector2D>(closestPtr);
                closestPoint = closestFVector.TransformToVector2();
                StaticFuncs.FreeIntPtr(ref closestPtr);
                return new CppSegment(segmentPtr);
            }
            StaticFuncs.FreeIntPtr(ref closestPtr);
            return null;
        }

        

        #endregion
        #endregion



        #region 数据接口(序列化 反序列化)
        private void AddVertexPure(CppOperationVertex vertex)
        {
            // Used only by SerializeIn; the bool from AddLayerVertexPure is discarded.
            AddLayerVertexPure(m_inst, vertex.GetInst());
        }
        private void AddSegmentPure(CppSegment seg)
        {
            AddLayerSegmentPure(m_inst, seg.GetInst());
        }
        private void AddRingPure(CppRing ring)
        {
            AddLayerRingPure(m_inst, ring.GetInst());
        }

        #region SerializeOut

        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // Appends three sibling elements in a fixed order: VertexList, SegmentList, RingList.
            // SerializeIn finds them by name but must add their contents in this same order.
            XmlNode vertexListNode = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
            parent.AppendChild(vertexListNode);
            SerializeOutVertexes(doc, vertexListNode);

            XmlNode segListNode = doc.CreateNode(XmlNodeType.Element, "SegmentList", null);
            parent.AppendChild(segListNode);
            SerializeOutSegments(doc, segListNode);


            XmlNode ringListNode = doc.CreateNode(XmlNodeType.Element, "RingList", null);
            parent.AppendChild(ringListNode);
            SerializeOutRings(doc, ringListNode);
        }

        private void SerializeOutVertexes(XmlDocument doc, XmlNode parent)
        {
            // Each Vertex element holds Id, X, Y and LinkedIds, plus CurveID for control vertices
            // only; SerializeInVertexes uses the presence of CurveID to choose a constructor.
            CppOperationVertex[] vertexes = GetVertices();
            foreach (CppOperationVertex vertex in vertexes)
            {
                XmlNode vertexNode = doc.CreateNode(XmlNodeType.Element, "Vertex", null);
                parent.AppendChild(vertexNode);

                XmlNode idNode = doc.CreateNode(XmlNodeType.Element, "Id", null);
                idNode.InnerText = vertex.GetID().ToString();
                vertexNode.AppendChild(idNode);

                FVector2D vertexVector = vertex.GetVector();
                XmlNode xNode = doc.CreateNode(XmlNodeType.Element, "X", null);
                // Coordinates are written with four decimals, so 1.23456 becomes 1.2346; any finer
                // detail is lost on a round trip.
                xNode.InnerText = vertexVector.x.ToString("f4");
                vertexNode.AppendChild(xNode);
                XmlNode yNode = doc.CreateNode(XmlNodeType.Element, "Y", null);
                yNode.InnerText = vertexVector.y.ToString("f4");
                vertexNode.AppendChild(yNode);

                XmlNode linkedIdsNode = doc.CreateNode(XmlNodeType.Element, "LinkedIds", null);
                vertexNode.AppendChild(linkedIdsNode);
                // Only the IDs of linked vertices are stored; on load the links are rebuilt in a
                // second pass once every vertex exists.
                CppOperationVertex[] vertices = vertex.GetLinkedVertices();
                for (int i = 0; i < vertices.Length; ++i)
                {
                    XmlNode linkedIdNode = doc.CreateNode(XmlNodeType.Element, "Id", null);
                    linkedIdNode.InnerText = vertices[i].GetID().ToString();
                    linkedIdsNode.AppendChild(linkedIdNode);
                }

                if (vertex.IsCtrlVertex())
                {
                    XmlNode curveNode = doc.CreateNode(XmlNodeType.Element, "CurveID", null);
                    curveNode.InnerText = vertex.GetCurveID().ToString();
                    vertexNode.AppendChild(curveNode);
                }
            }
        }

        private void SerializeOutSegments(XmlDocument doc, XmlNode parent)
        {
            CppSegment[] segments = GetSegments();
            foreach (CppSegment segment in segments)
            {
                XmlNode segmentNode = doc.CreateNode(XmlNodeType.Element, "Segment", null);
                parent.AppendChild(segmentNode);

                XmlNode idNode = doc.CreateNode(XmlNodeType.Element, "Id", null);
                idNode.InnerText = segment.GetID().ToString();
                segmentNode.AppendChild(idNode);

                // Both end vertices must exist; a null from GetSegmentStart or GetSegmentEnd would
                // throw here.
                int startID = GetSegmentStart(segment).GetID();
                int endID = GetSegmentEnd(segment).GetID();

                XmlNode StartNode = doc.CreateNode(XmlNodeType.Element, "StartId", null);
                StartNode.InnerText = startID.ToString();
                segmentNode.AppendChild(StartNode);
                XmlNode endNode = doc.CreateNode(XmlNodeType.Element, "EndId", null);
                endNode.InnerText = endID.ToString();
                segmentNode.AppendChild(endNode);

                // Arcs add CtrlId and SideNum. SerializeInSegments treats any CtrlId as an arc and
                // then also requires SideNum.
                if (segment is CppCircleCurve)
                {
                    CppCircleCurve curve = segment as CppCircleCurve;
                    XmlNode ctrlNode = doc.CreateNode(XmlNodeType.Element, "CtrlId", null);
                    ctrlNode.InnerText = curve.GetCtrlVertexID().ToString();
                    segmentNode.AppendChild(ctrlNode);

                    XmlNode sidesNumNode = doc.CreateNode(XmlNodeType.Element, "SideNum", null);
                    sidesNumNode.InnerText = curve.GetSidesNum().ToString();
                    segmentNode.AppendChild(sidesNumNode);
                }
            }
        }

        private void SerializeOutRings(XmlDocument doc, XmlNode parent)
        {
            CppRing[] rings = GetRings();
            foreach (CppRing ring in rings)
            {
                XmlNode ringNode = doc.CreateNode(XmlNodeType.Element, "Ring", null);
                parent.AppendChild(ringNode);

                XmlNode idNode = doc.CreateNode(XmlNodeType.Element, "Id", null);
                idNode.InnerText = ring.GetID().ToString();
                ringNode.AppendChild(idNode);

                XmlNode segmentIdsNode = doc.CreateNode(XmlNodeType.Element, "SegmentIds", null);
                ringNode.AppendChild(segmentIdsNode);
                // SegmentIds holds the outer boundary, and each hole becomes its own
                // HoleSegmentIds list under HoleSegmentIdsList; that container is written even
                // when the ring has no holes.
                int[] segmentIDs = ring.GetSegmentIDs();
                for (int i = 0; i < segmentIDs.Length; ++i)
                {
                    XmlNode segmentIdNode = doc.CreateNode(XmlNodeType.Element, "Id", null);
                    segmentIdNode.InnerText = segmentIDs[i].ToString();
                    segmentIdsNode.AppendChild(segmentIdNode);
                }

                XmlNode holeListNode = doc.CreateNode(XmlNodeType.Element, "HoleSegmentIdsList", null);
                ringNode.AppendChild(holeListNode);
                int[][] holes = ring.GetAllHoleSegmentIDs();
                for (int i = 0; i < holes.Length; ++i)
                {
                    XmlNode holeNode = doc.CreateNode(XmlNodeType.Element, "HoleSegmentIds", null);
                    holeListNode.AppendChild(holeNode);
                    int[] hole = holes[i];
                    for (int j = 0; j < hole.Length; ++j)
                    {
                        XmlNode holeSegmentIdNode = doc.CreateNode(XmlNodeType.Element, "Id", null);
                        holeSegmentIdNode.InnerText = hole[j].ToString();
                        holeNode.AppendChild(holeSegmentIdNode);
                    }
                }
            }
        }

        #endregion

        #region SerializeIn

        public void SerializeIn(XmlNode parent)
        {

            // The order matters: segments look up their vertices by ID and rings look up their
            // segments by ID, so each list must be fully added before the next is read. A missing
            // list element gives null from SelectSingleNode, and the reader then throws.
            XmlNode vertexListNode = parent.SelectSingleNode("VertexList");
            SerializeInVertexes(vertexListNode);
            XmlNode segListNode = parent.SelectSingleNode("SegmentList");
            SerializeInSegments(segListNode);
            XmlNode ringListNode = parent.SelectSingleNode("RingList");
            SerializeInRings(ringListNode);
            OnEndLayerSerializeIn(m_inst);
        }

        private void SerializeInVertexes(XmlNode parent)
        {
            // Maps each vertex ID to its linked IDs so that links are set only after every vertex
            // exists, since a link may name a vertex listed later. A repeated Id overwrites the
            // earlier list.
            Dictionary<int, List<int>> linkedIdsDic = new Dictionary<int, List<int>>();
            XmlNodeList vertexNodes = parent.SelectNodes("Vertex");
            for (int i = 0; i < vertexNodes.Count; ++i)
            {
                XmlNode vertexNode = vertexNodes[i];
                int id = int.Parse(vertexNode.SelectSingleNode("Id").InnerText);
                FVector2D vector;
                // int.Parse and float.Parse throw on malformed text, which stops the load part-way
                // with the earlier items already added to the layer.
                vector.x = float.Parse(vertexNode.SelectSingleNode("X").InnerText);
                vector.y = float.Parse(vertexNode.SelectSingleNode("Y").InnerText);

                List<int> linkedIdList = new List<int>();
                XmlNodeList linkedIdsNodes = vertexNode.SelectSingleNode("LinkedIds").SelectNodes("Id");
                for (int j = 0; j < linkedIdsNodes.Count; ++j)
                {
                    int linkedId = int.Parse(linkedIdsNodes[j].InnerText);
                    linkedIdList.Add(linkedId);
                }
                linkedIdsDic[id] = linkedIdList;

                CppOperationVertex vertex;
                XmlNode curveIdNode = vertexNode.SelectSingleNode("CurveID");
                // A CurveID element marks a control vertex and supplies its curve ID; otherwise
                // the two-argument constructor makes a plain vertex.
                if (curveIdNode != null)
                {
                    int curveId = int.Parse(curveIdNode.InnerText);
                    vertex = new CppOperationVertex(vector, id, curveId);
                }
                else
                {
                    vertex = new CppOperationVertex(vector, id);
                }

                AddVertexPure(vertex);
            }

            // Second pass: source and target are both looked up in the layer, so every linked ID
            // must have been added during the first pass.
            foreach (KeyValuePair<int, List<int>> kv in linkedIdsDic)
            {
                CppOperationVertex source = GetVertex(kv.Key);
                for (int i = 0; i < kv.Value.Count; ++i)
                {
                    CppOperationVertex target = GetVertex(kv.Value[i]);
                    source.AddLinkedVertex(target);
                }
            }

        }

        private void SerializeInSegments(XmlNode parent)
        {
            XmlNodeList segNodes = parent.SelectNodes("Segment");
            for (int i = 0; i < segNodes.Count; ++i)
            {
                XmlNode segNode = segNodes[i];
                int id = int.Parse(segNode.SelectSingleNode("Id").InnerText);
                int startID = int.Parse(segNode.SelectSingleNode("StartId").InnerText);
                int endID = int.Parse(segNode.SelectSingleNode("EndId").InnerText);


                // The end vertices must already be in the layer from SerializeInVertexes; an
                // unknown ID gives null here.
                CppOperationVertex start = GetVertex(startID);
                CppOperationVertex end = GetVertex(endID);


                CppSegment segment;
                XmlNode ctrlNode = segNode.SelectSingleNode("CtrlId");
                if (ctrlNode != null)
                {
                    int ctrlID = int.Parse(ctrlNode.InnerText);
                    int sidesNum = int.Parse(segNode.SelectSingleNode("SideNum").InnerText);

                    // The control vertex is also found by ID among the vertices loaded earlier.
                    CppOperationVertex ctrlVertex = GetVertex(ctrlID);
                    segment = new CppCircleCurve(start, end, ctrlVertex, id, sidesNum);
                }
                else
                {
                    segment = new CppSegment(start, end, id);
                }

                AddSegmentPure(segment);
            }
        }

        private void SerializeInRings(XmlNode parent)
        {
            XmlNodeList ringNodes = parent.SelectNodes("Ring");
            for (int i = 0; i < ringNodes.Count; ++i)
            {
                XmlNode ringNode = ringNodes[i];
                int id = int.Parse(ringNode.SelectSingleNode("Id").InnerText);

                // The ring keeps the saved id, so segments' related ring IDs and GetRing lookups
                // still match after loading.
                CppRing ring = new CppRing(id);

                List<CppSegment> segments = new List<CppSegment>();
                XmlNodeList segmentIdsNodes = ringNode.SelectSingleNode("SegmentIds").SelectNodes("Id");
                for (int j = 0; j < segmentIdsNodes.Count; ++j)
                {
                    int segmentId = int.Parse(segmentIdsNodes[j].InnerText);
                    // A segment ID that is not in the layer ends the whole method: this ring and
                    // every ring after it are not added.
                    CppSegment segment = GetSegmentByID(segmentId);
                    if (segment == null) { return; }
                    segments.Add(segment);
                }
                ring.AddSegments(segments);

                XmlNodeList holeNodes = ringNode.SelectSingleNode("HoleSegmentIdsList").SelectNodes("HoleSegmentIds");
                for (int j = 0; j < holeNodes.Count; ++j)
                {
                    List<CppSegment> segList = new List<CppSegment>();
                    XmlNodeList segIdNodes = holeNodes[j].SelectNodes("Id");
                    for (int k = 0; k < segIdNodes.Count; ++k)
                    {
                        int segId = int.Parse(segIdNodes[k].InnerText);
                        segList.Add(GetSegmentByID(segId));
                    }
                    ring.AddHoles(segList);
                }

                // The ring is added only after its outer segments and all its holes are attached.
                AddRingPure(ring);

            }
        }
        #endregion

        #endregion








        #region 操作相关 - 线段ited函数

        public Vector2 GetSegmentNormal(CppSegment seg)
        {
            // Applies CGMath.VectorNormal to the start-to-end vector without regard to any ring;
            // GetSegmentFaceRingNormal adds the ring orientation.
            Vector2 astart = GetSegmentStartPoint(seg);
            Vector2 anormal = GetSegmentEndPoint(seg) - astart;

            return CGMath.VectorNormal(anormal);
        }

        // 返回与所在Ring externval同向的normal
        public Vector2 GetSegmentFaceRingNormal(CppSegment seg)
        {
            // Orients the segment along the vertex order of its first related ring before taking
            // the normal. With no related ring, the normal follows the segment's own start-to-end
            // direction.
            CppOperationVertex startVertex = GetSegmentStart(seg);
            CppOperationVertex endVertex = GetSegmentEnd(seg);
            Vector2 start = startVertex.GetPoint();
            Vector2 end = endVertex.GetPoint();
            int[] ringIds = seg.GetReleatedRingIDs();
            if (ringIds.Length > 0)
            {
                List<int> vertexIDs = GetRing(ringIds[0]).GetVertexIDArray().ToList();

                int fromID = startVertex.GetID();
                int toID = endVertex.GetID();
                int fromID_ofListIndex = vertexIDs.IndexOf(toID);

                // Example: ring order [3, 7, 9], segment start 7, end 3. IndexOf(3) is 0, the next
                // entry is 7, which equals the start ID, so start and end swap and the vector runs
                // 3 to 7 in ring order. For start 3, end 7, IndexOf(7) is 1 and the next entry is
                // 9, so there is no swap. The modulo wraps the last index back to 0.
                if (vertexIDs[(fromID_ofListIndex + 1) % vertexIDs.Count] == fromID)
                {
                    CGMath.Swap(ref start, ref end);
                }
            }
            return CGMath.VectorNormal(end - start);
        }

        /// <summary>
        /// 是不是可拉伸的线段 ( 即为挂在外圈外部的 一端为自由点 ,一端为控制点的线段 )
        /// </summary>
        /// <param name="seg"></param>
        /// <returns></returns>
        public bool IsSegmentStretchable(CppSegment seg)
        {
            // The local end holds the segment's start and start holds its end; the test is
            // symmetric, so this does not change the result. It is true when either end has
            // exactly one linked vertex.
            CppOperationVertex end = GetSegmentStart(seg);
            CppOperationVertex start = GetSegmentEnd(seg);

            return end.GetLinkedVerticesCount() == 1 || start.GetLinkedVerticesCount() == 1;
        }
        #endregion




        #region 操作相关 - 弧形Curve - Only CircleCurve

        public Vector2 GetCircleCurveCtrlPoint(CppCircleCurve curve)
        {
            // The control vertex must exist; GetVertex returns null for an unknown ID, and
            // GetPoint would then throw.
            int ctrlVertexID = curve.GetCtrlVertexID();
            return GetVertex(ctrlVertexID).GetPoint();
        }

        public Vector2 GetCircleCurveCenterPoint(CppCircleCurve curve)
        {
            // The center comes from the curve wrapper itself, converted from FVector2D.
            return curve.GetCircleCenter().TransformToVector2();
        }

        // vStart vEnd  为值线段CCW（逆时针顶点顺序）方向计算的线段，vStart vEnd和控制点ctrlPoint不发生绝对相对位置变化，如果存在就直接交换两个值，不用拷贝操作的开销
        public void GetCurveEndPoints(CppCircleCurve circleCurve, out Vector2 vStart, out Vector2 vEnd)
        {
            // ctrlPoint here holds GetSegmentNormal of the curve, built from the same start and
            // end points; the ends swap only when the dot product falls below -0.0001.
            vStart = GetSegmentStartPoint(circleCurve);
            vEnd = GetSegmentEndPoint(circleCurve);
            Vector2 ctrlPoint = GetSegmentNormal(circleCurve);

            if (Vector2.Dot(CGMath.VectorNormal(vEnd - vStart), ctrlPoint) < -0.0001f)
            {
                CGMath.Swap(ref vStart, ref vEnd);
            }
        }
        // 是否在圆弧的负向弧线（小于半圆部分）
        public bool IsNegativeCurveSide(CppCircleCurve circleCurve, Vector2 vStart, Vector2 vEnd)
        {
            // True when CGMath.PointLineTest gives a negative value for the control point against
            // the line through vStart along vEnd - vStart.
            int ctrlID = circleCurve.GetCtrlVertexID();
            Vector2 ctrPoint = GetVertex(ctrlID).GetPoint();
            return CGMath.PointLineTest(vStart, vEnd - vStart, ctrPoint) < 0;
        }
        #endregion





        public bool GetSegmentMinMaxLength(CppSegment seg, out float fMin, out float fMax)
        {
            // The defaults are set before the stretchable check, so a false return still leaves
            // fMin at 0.12 and fMax at 9999.
            fMin = 0.12f;
            fMax = 9999.0f;
            if (!IsSegmentStretchable(seg))
            {
                return false;
            }

            CppOperationVertex start = GetSegmentStart(seg);
            CppOperationVertex end = GetSegmentEnd(seg);
            CppOperationVertex startPoint = null;
            CppOperationVertex otherPoint = null;
            // otherPoint is the free end, the one with a single linked vertex, and startPoint is
            // the anchored end that length is measured from. When both ends are free, the
            // segment's end is taken as the free one.
            if (end.GetLinkedVerticesCount() == 1)
            {
                otherPoint = end;
                startPoint = start;

            }
            else
            {
                otherPoint = start;
                startPoint = end;
            }

            Vector2 vStart = startPoint.GetPoint();
            Vector2 vOtherPoint = otherPoint.GetPoint();

            Vector2 vDir = (vOtherPoint - vStart).normalized;
            // The probe runs from the free end a further MaxSegmentLength outward along the
            // segment's direction.
            Vector2 vOut = vOtherPoint + vDir * MaxSegmentLength;
            Vector2 vTMP, intersectPoint = default;
            foreach (CppSegment testSeg in GetSegments())
            {
                if (testSeg != seg)
                {
                    Vector2 vSegStart = GetSegmentStartPoint(testSeg);
                    vTMP = GetSegmentEndPoint(testSeg);
                    // Every other segment is tested against the probe, and a return of 0 from
                    // SegmentsIntersection means intersectPoint holds a crossing.
                    if (CGMath.SegmentsIntersection(vSegStart, vTMP, vOtherPoint, vOut, ref intersectPoint) == 0)
                    {
                        // Example: anchored end at (0,0), free end at (2,0), so the probe runs to
                        // (22,0). A segment crossing it at (5,0) gives 5 - (0.12 + 0.06) = 4.82,
                        // and the smallest such value over all crossings becomes fMax.
                        float length = Vector2.Distance(intersectPoint, vStart) - (0.12f + 0.06f);
                        if (length < fMax)
                        {
                            fMax = length;
                        }
                    }
                }
            }

            // With no crossing, 9999 is cut to 20. A value below 0.121 collapses to fMin, so on a
            // true return fMax always lies between 0.12 and 20.
            if (fMax > MaxSegmentLength)
            {
                fMax = MaxSegmentLength;
            }
            else if (fMax < fMin + 0.001f)
            {
                fMax = fMin;
            }

            return true;
        }


        //获得与线段重合的线段
        public CppSegment GetOverlapSegment(Vector2 vPoint1, Vector2 vPoint2, float fTolerance)
        {
            // Returns the first segment, in GetSegments order, whose overlap test passes with
            // fDeltaLength below fTolerance, and null if none does.
            Vector2 vStart, vEnd;
            float fDeltaLength = 0f;
            foreach (CppSegment seg in GetSegments())
            {
                vStart = GetSegmentStartPoint(seg);
                vEnd = GetSegmentEndPoint(seg);
                if (CGMath.SegmentOverlapTest(vStart, vEnd, vPoint1, vPoint2, out fDeltaLength))
                {
                    if (fDeltaLength < fTolerance)
                    {
                        return seg;
                    }
                }
            }
            return null;
        }

        // 包含圆弧的ring使用shrink和扩张都要考虑圆弧的弧度和向量方向，对于包含圆弧的ring数据，全部统一为逆时针
        #region 获得Circle弧度 - 计算圆弧周长
        public float GetCircleCurveRadian(CppCircleCurve curve)
        {
            // Returns the arc's angle in radians, from 0 to 2π.
            Vector2 vStart = GetSegmentStartPoint(curve);
            Vector2 vEnd = GetSegmentEndPoint(curve);
            Vector2 vCenter = GetCircleCurveCenterPoint(curve);
            Vector2 ctrlPoint = GetCircleCurveCtrlPoint(curve);

            Vector2 vStart2Center = (vStart - vCenter).normalized;
            Vector2 vEnd2Center = (vEnd - vCenter).normalized;
            Vector2 vCtrl2Center = (ctrlPoint - vCenter).normalized;
            // The Acos of the dot product of the two unit radius vectors gives the smaller angle
            // between them, in the range [0, π].
            float fRadian = Mathf.Acos(Vector2.Dot(vStart2Center, vEnd2Center));
            // The larger arc is chosen when the control point lies in the direction from the chord
            // midpoint toward the center. Example: center (0,0), start (1,0), end (0,1) give π/2,
            // and center minus the midpoint (0.5,0.5) points along (-0.707,-0.707). A control
            // point at (-0.707,-0.707) gives a dot of 1, so the result is 2π - π/2 = 3π/2, while
            // one at (0.707,0.707) keeps π/2. For a half circle that difference is the zero
            // vector, so the result stays π.
            if (Vector2.Dot((vCenter - (vStart + vEnd) * 0.5f).normalized, vCtrl2Center) > 0.001f)
            {
                fRadian = Mathf.PI * 2 - fRadian;
            }
            return fRadian;
        }
        #endregion

        public CppCircleCurve GetCircleCurveByCtrlVertex(CppOperationVertex vertex)
        {
            // The as cast yields null both when the curve ID names no segment and when it names a
            // straight one.
            return GetSegmentByID(vertex.GetCurveID()) as CppCircleCurve;
        }
    }
}
