/*
 * Gives managed access to a native brush held by the VisionBSP library. Each wrapper forwards
 * m_inst and its arguments to a Cdecl export and returns the result unchanged, converting mode
 * values between CppBrushMode and int. No constructor here sets m_inst, so the pointer comes from
 * a subclass such as CppExtendedSurface, which also overrides the empty Destroy. GetSurfaces has
 * the only real marshaling: it asks for the surface count, lets native code fill a buffer of
 * surface pointers, and wraps each one in a CppBrushSurface.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace PritaDex.OM
{
    public class CppBrush
    {
        #region  Define
        /// <summary>
        /// Protected so subclasses can assign it. No constructor in this class sets it, so a bare
        /// CppBrush passes IntPtr.Zero to every call.
        /// </summary>
        protected System.IntPtr          m_inst;
        #endregion

        #region  API

        /// <summary>
        /// The returned char* is marshaled as an ANSI string and copied into a new managed string.
        /// </summary>
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushSurfaceMaterial" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern string GetBrushSurfaceMaterial(System.IntPtr inst, int nSurfIndex);
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "IsBrushClosed" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsBrushClosed(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "IsBrushEmpty" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsBrushEmpty(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushMode" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetBrushMode(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "SetBrushMode" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetBrushMode(System.IntPtr inst, int mode);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "IsBrushSubstract" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsBrushSubstract(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "SetBrushFlag" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetBrushFlag(System.IntPtr inst, int nFlag);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushFlag" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetBrushFlag(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "IsBrushEntire" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsBrushEntire(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushSurfacesNum" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetBrushSurfacesNum(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBrushSurfaces" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetBrushSurfaces(System.IntPtr inst, System.IntPtr surfacesPtr);
        

        /// <summary>
        /// bool returns use default interop marshaling, a 4-byte Win32 BOOL, as do the other bool
        /// imports in this class.
        /// </summary>
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "BuildBrush" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern bool BuildBrush(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "UpdateBrush" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void UpdateBrush(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "ResetBrush" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void ResetBrush(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "BuildFromBrush" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern bool BuildFromBrush(System.IntPtr inst, System.IntPtr brushPtr, System.IntPtr meshPtr);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "SetBrushData" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetBrushData(System.IntPtr inst, System.IntPtr dataPtr);

        #endregion
        
        #region  Wrapper
        public System.IntPtr GetInst(){
            return m_inst;
        }

        /// <summary>
        /// Empty because this class never creates a native object. CppExtendedSurface overrides it,
        /// so a call through a CppBrush reference still frees that subclass's instance.
        /// </summary>
        public virtual void Destroy(){

        }

        public string GetSurfaceMaterial(int nSurfaceIndex){
            return GetBrushSurfaceMaterial(m_inst, nSurfaceIndex);
        }

        public void Update(){
            UpdateBrush(m_inst);
        }

        public void Reset(){
            ResetBrush(m_inst);
        }

        public bool Build(){
            return BuildBrush(m_inst);
        }

        /// <summary>
        /// Passes this brush, the source brush and the mesh handle together, and returns the native
        /// success flag unchanged.
        /// </summary>
        public bool BuildFrom(CppBrush brush , CppRawMeshData rawMashData){
            return BuildFromBrush(m_inst , brush.GetInst() , rawMashData.GetInst());
        }

        public bool IsEntire(){
            return IsBrushEntire(m_inst);
        }

        public void SetFlag(int flag){
            SetBrushFlag(m_inst, flag);
        }

        public int GetFlag(){
            return GetBrushFlag(m_inst);
        }

        public bool IsSubstract(){
            return IsBrushSubstract(m_inst);
        }

        public bool IsEmpty(){
            return IsBrushEmpty(m_inst);
        }

        public bool IsClosed(){
            return IsBrushClosed(m_inst);
        }

        /// <summary>
        /// The enum is passed as its int value and GetMode casts back the same way, so both sides
        /// must agree on CppBrushMode's numbering.
        /// </summary>
        public void SetMode(CppBrushMode mode){
            SetBrushMode(m_inst, (int)mode);
        }

        public CppBrushMode GetMode(){
            return (CppBrushMode)GetBrushMode(m_inst);
        }
        
        /// <summary>
        /// Reads in two steps: the count sizes the pointer buffer before native code fills it, so
        /// the surface count must not change between these calls.
        /// </summary>
        public CppBrushSurface[] GetSurfaces(){
            int nSurfacesNum            = GetBrushSurfacesNum(m_inst);
            System.IntPtr[] surfacePtrs = new System.IntPtr[nSurfacesNum];
            System.IntPtr surfacesPtr = System.IntPtr.Zero;
            // The helper sets surfacesPtr from the nSurfacesNum-entry array, and that pointer is
            // then handed to native code as the destination for the surface pointers.
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStructArray<System.IntPtr>(ref surfacesPtr, surfacePtrs);
            GetBrushSurfaces(m_inst , surfacesPtr);
            // Reads nSurfacesNum pointers back from the buffer, replacing the placeholder array.
            // For a count of 3 this yields three native surface pointers.
            surfacePtrs = PritaDex.Utility.StaticFuncs.ReadPtrToObjectsArray<System.IntPtr>(surfacesPtr , nSurfacesNum);
            // Only the pointer buffer is released here. The surfaces it listed are not, and
            // CppBrushSurface has no Destroy, so the wrappers below refer to native memory this
            // code never frees.
            Marshal.FreeHGlobal(surfacesPtr);
            CppBrushSurface[] surfaces = new CppBrushSurface[surfacePtrs.Length];
            for(int i = 0; i < surfacePtrs.Length; ++i){
                // Each wrapper adopts the raw pointer as it is.
                surfaces[i] = new CppBrushSurface(surfacePtrs[i]);
            }
            return surfaces;
        }

        /// <summary>
        /// The pointer is passed through untouched, and the native side defines what it must point
        /// to.
        /// </summary>
        public void SetData(System.IntPtr data){
            SetBrushData(m_inst, data);
        }

        #endregion
    }
}
