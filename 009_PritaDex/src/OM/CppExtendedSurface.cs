/*
 * Extends CppBrush with a native extended surface that is created, copied or adopted here and
 * freed through the overridden Destroy. Geometry goes in as one polygon or as several lines, each
 * with a normal and a height, marshaled into native buffers. GeomInit, GetPolygon and GetDirection
 * are forwarded on the same handle, and the inherited brush wrappers act on it too. Three
 * registrations let native code call back into managed code per line and segment to mark, set a
 * material, or set texture coordinates.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using PritaDex.Exporter;

namespace PritaDex.OM
{
    public class CppExtendedSurface : CppBrush 
    {
        #region Define
        // LineIndex , Segment Index
        public delegate bool MarkCallback(System.IntPtr brushID , System.IntPtr brushPtr , System.IntPtr brushSurfacePtr , int nLineIndex , int nSegIndex , ref int nUnique , ref int nFlag);

        // LineIndex , Segment Index
        public delegate bool SetMaterialCallback(System.IntPtr brushID , System.IntPtr brushPtr , System.IntPtr brushSurfacePtr , int nLineIndex , int nSegIndex , System.IntPtr material , int size);

        // LineIndex , Segment Index , Min U , Max U.
        public delegate bool SetTexcoordCallback(System.IntPtr brushID , System.IntPtr brushPtr , System.IntPtr brushSurfacePtr , int nLineIndex , int nSegIndex , float fMinU , float fMaxU , ref FVector vBase , ref FVector vUDir , ref FVector vVDir);
        #endregion

        #region  API
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "CreateExtendedSurfaceInstance" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr CreateExtendedSurfaceInstance();

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "CopyExtendedSurface" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr CopyExtendedSurface(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "DestroyExtendedSurfaceInstance" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyExtendedSurfaceInstance(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "SetExtendedSurfacePolygon" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetExtendedSurfacePolygon(System.IntPtr inst, System.IntPtr polygonPtr, int polygonNum, System.IntPtr normalPtr, float fHeight);
        
        /// <summary>
        /// linesPtr points to an array of per-line pointers, linesNumArrPtr to a parallel int array
        /// of each line's vertex count, and linesNum is the number of lines.
        /// </summary>
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "SetExtendedSurfaceLines" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetExtendedSurfaceLines(System.IntPtr inst, System.IntPtr linesPtr, int linesNum, System.IntPtr linesNumArrPtr, System.IntPtr normalPtr, float fHeight);
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetExtendedSurfacePolygonVerticesNum" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetExtendedSurfacePolygonVerticesNum(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetExtendedSurfacePolygon" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetExtendedSurfacePolygon(System.IntPtr inst, System.IntPtr polygonPtr);

        /// <summary>
        /// Its second argument, named size, receives the FVector buffer from GetDirection.
        /// </summary>
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetExtendedSurfaceDirection" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetExtendedSurfaceDirection(System.IntPtr inst, System.IntPtr size);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GeomInitExtendedSurface" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void GeomInitExtendedSurface(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "RegisterExtendedSurfaceMarkCallback" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterExtendedSurfaceMarkCallback(System.IntPtr inst, System.IntPtr callback);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "RegisterExtendedSurfaceMateriallCallback" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterExtendedSurfaceMateriallCallback(System.IntPtr inst, System.IntPtr callback);
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "RegisterExtendedSurfaceTexcoordCallback" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterExtendedSurfaceTexcoordCallback(System.IntPtr inst, System.IntPtr callback);
        #endregion
        #region Wrapper

        /// <summary>
        /// base() runs first and leaves m_inst as IntPtr.Zero, then the native create call replaces
        /// it.
        /// </summary>
        public CppExtendedSurface():base(){
            m_inst = CreateExtendedSurfaceInstance();
        }

        /// <summary>
        /// m_inst takes whatever pointer CopyExtendedSurface returns for other's instance, and
        /// other is left as it was on the managed side.
        /// </summary>
        public CppExtendedSurface(CppExtendedSurface other){
            m_inst = CopyExtendedSurface(other.m_inst);
        }

        public CppExtendedSurface(System.IntPtr inst) {
            m_inst = inst;
        }

        /// <summary>
        /// Overrides the empty CppBrush.Destroy, so a CppBrush reference to this object also frees
        /// the native extended surface.
        /// </summary>
        public override void Destroy(){
            DestroyExtendedSurfaceInstance(m_inst);
        }

        /// <summary>
        /// The vertex count sent is polygon.Length, so a square passes 4. The normal and height
        /// travel in the same call.
        /// </summary>
        public void SetPolygon(FVector[] polygon , FVector normal , float fHeight){
            System.IntPtr polygonPtr = System.IntPtr.Zero;
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStructArray<FVector>(ref polygonPtr, polygon);

            System.IntPtr normalPtr = System.IntPtr.Zero;
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct<FVector>(ref normalPtr, normal);

            SetExtendedSurfacePolygon(m_inst , polygonPtr , polygon.Length , normalPtr , fHeight);
        }

        /// <summary>
        /// Marshals a jagged array in two levels: one buffer per line, then an array of those
        /// buffer pointers, plus a parallel array of line lengths.
        /// </summary>
        public void SetLines(FVector[][] lines , FVector normal , float fHeight){
            System.IntPtr normalPtr = System.IntPtr.Zero;
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct<FVector>(ref normalPtr , normal);

            System.IntPtr[] linesPtr = new System.IntPtr[lines.Length];
            
            for(int i = 0; i < lines.Length; ++i){
                // Each line gets its own buffer, with its pointer stored at linesPtr[i]. For lines
                // of 3 and 5 vertices this makes two buffers.
                PritaDex.Utility.StaticFuncs.InitIntPtrFromStructArray<FVector>(ref linesPtr[i], lines[i]);
            }

            System.IntPtr linesPtr1 = System.IntPtr.Zero;
            // Packs the per-line pointers into one buffer, so native code receives a single
            // pointer to lines.Length pointers.
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStructArray<System.IntPtr>(ref linesPtr1, linesPtr);
            
            int[] lineSizes = new int[lines.Length];

            // Lengths are kept in line order, so entry i describes the buffer at linesPtr[i]. The
            // example gives {3, 5}.
            for(int i = 0; i < lines.Length; ++i){
                lineSizes[i] = lines[i].Length;
            }
            
            System.IntPtr linesNumArrPtr = System.IntPtr.Zero;
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStructArray<int>(ref linesNumArrPtr, lineSizes);
            
            // lines.Length is the line count, 2 in the example, and it must match both the pointer
            // array and the length array.
            SetExtendedSurfaceLines(m_inst , linesPtr1 , lines.Length , linesNumArrPtr , normalPtr , fHeight);
        }

        public FVector[] GetPolygon(){
            // Asks for the count first, then native code fills a buffer of that many vectors,
            // which is read back, the same pattern as CppBrush.GetSurfaces.
            int nVertNum = GetExtendedSurfacePolygonVerticesNum(m_inst);
            FVector[] polygon = new FVector[nVertNum];
            System.IntPtr polygonPtr = System.IntPtr.Zero;
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStructArray<FVector>(ref polygonPtr, polygon);
            GetExtendedSurfacePolygon(m_inst , polygonPtr);
            polygon = PritaDex.Utility.StaticFuncs.ReadPtrToObjectsArray<FVector>(polygonPtr , nVertNum);
            return polygon;
        }

        public void GeomInit(){
            GeomInitExtendedSurface(m_inst);
        }

        /// <summary>
        /// Uses the same pattern as CppBrushSurface.GetNormal: native code writes into a
        /// one-FVector buffer, which is then copied back.
        /// </summary>
        public FVector GetDirection(){
            FVector dir = new FVector();
            System.IntPtr dirPtr = System.IntPtr.Zero;
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct<FVector>(ref dirPtr, dir);
            GetExtendedSurfaceDirection(m_inst , dirPtr);
            dir = Marshal.PtrToStructure<FVector>(dirPtr);
            return dir;
        }
        #endregion

        /// <summary>
        /// Only a function pointer is registered, so the caller must keep each callback referenced
        /// as long as native code may call it. The same applies to the two registrations below. The
        /// mark callback returns nUnique and nFlag to native code through its ref parameters.
        /// </summary>
        public void RegisterMarkCallback(MarkCallback callback){
            RegisterExtendedSurfaceMarkCallback(m_inst , Marshal.GetFunctionPointerForDelegate(callback));
        }

        /// <summary>
        /// The callback receives the material as a pointer plus an int named size, not as a managed
        /// string.
        /// </summary>
        public void RegisterSetMateriallCallback(SetMaterialCallback callback){
            RegisterExtendedSurfaceMateriallCallback(m_inst , Marshal.GetFunctionPointerForDelegate(callback));
        }

        /// <summary>
        /// The callback writes vBase, vUDir and vVDir through ref parameters, so the values it
        /// assigns go back to native code alongside its bool result.
        /// </summary>
        public void RegisterSetTexcoordCallback(SetTexcoordCallback callback){
            RegisterExtendedSurfaceTexcoordCallback(m_inst , Marshal.GetFunctionPointerForDelegate(callback));
        }
    }
}
