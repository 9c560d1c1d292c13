/*
 * Gives a read-only view of a native brush surface pointer, such as those returned by
 * CppBrush.GetSurfaces. Normal, ID and flag come straight from native calls. GetPolygon asks for a
 * vertex count, has native code write that many FVectors into a buffer, and reads them back. It
 * also needs the owning brush's pointer for that call.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using PritaDex.Exporter;

namespace PritaDex.OM
{
    public class CppBrushSurface
    {
        /// <summary>
        /// Adopted pointer. The class has no Destroy, so it never frees the surface.
        /// </summary>
        protected System.IntPtr m_inst;

        #region  API
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushSurfaceNormal" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetBrushSurfaceNormal(System.IntPtr inst, System.IntPtr normalPtr);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushSurfacePolygonVerticesNum" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetBrushSurfacePolygonVerticesNum(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushSurfacePolygon" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetBrushSurfacePolygon(System.IntPtr inst, System.IntPtr brushPtr, System.IntPtr polygonPtr);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushSurfaceUniqueID" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetBrushSurfaceUniqueID(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushSurfaceFlag" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetBrushSurfaceFlag(System.IntPtr inst);
        #endregion
        #region  Wrapper
        public System.IntPtr GetInst(){
            return m_inst;
        }

        public CppBrushSurface(System.IntPtr inst){
            m_inst = inst;
        }

        public FVector GetNormal(){
            FVector normal = new FVector();
            System.IntPtr normalPtr = System.IntPtr.Zero;
            // The helper sets normalPtr from a default FVector, giving native code a destination
            // for one vector.
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct<FVector>(ref normalPtr, normal);
            GetBrushSurfaceNormal(m_inst , normalPtr);
            // Copies the vector native code wrote back into a managed FVector.
            normal = Marshal.PtrToStructure<FVector>(normalPtr);
            return normal;
        }

        public int GetUniqueID(){
            return GetBrushSurfaceUniqueID(m_inst);
        }

        public int GetFlag(){
            return GetBrushSurfaceFlag(m_inst);
        }

        /// <summary>
        /// Reads the vertex count first so the buffer matches it, then passes the given brush's
        /// pointer along with this surface's, since the native call takes both.
        /// </summary>
        public FVector[] GetPolygon(CppBrush brush){
            int nVertNum = GetBrushSurfacePolygonVerticesNum(m_inst);
            FVector[] polygon = new FVector[nVertNum];
            System.IntPtr polygonPtr = System.IntPtr.Zero;
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStructArray<FVector>(ref polygonPtr, polygon);
            GetBrushSurfacePolygon(m_inst , brush.GetInst() , polygonPtr);
            // Reads nVertNum vectors back, so a triangle yields three FVectors.
            polygon = PritaDex.Utility.StaticFuncs.ReadPtrToObjectsArray<FVector>(polygonPtr , nVertNum);
            return polygon;
        }
        #endregion
    }
}
