/*
 * Manages a native brush model, which is created empty, copied natively from another model, or
 * adopted from a pointer. Brushes are added, Update forwards an entire flag, and GenerateMesh
 * fills a CppRawMeshData and returns per-element info. GenerateMesh gives native code three
 * out-slots, reads back the element data address and its count, and builds the managed
 * MeshElementInfo array. It then hands the native element block to ReleaseElementInfos before
 * freeing the slots. Destroy frees the native model and must come last.
 */
using System.Runtime.InteropServices;
using PritaDex.Utility;

namespace PritaDex.OM
{
    public class CppBrushModel
    {
        #region  Define
        protected System.IntPtr  m_inst;
        #endregion
        
        #region  API
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "CreateBrushModelInstance" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr CreateBrushModelInstance();

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "CopyBrushModel" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr CopyBrushModel(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "DestroyBrushModelInstance" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyBrushModelInstance(System.IntPtr inst);
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "BrushModelAddBrush" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern bool BrushModelAddBrush(System.IntPtr inst, System.IntPtr brushPtr);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "BrushModelUpdate" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void BrushModelUpdate(System.IntPtr inst, bool bEntire);
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "BrushModelGenerateMesh" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern bool BrushModelGenerateMesh(System.IntPtr inst , 
                    System.IntPtr meshPtr , 
                    System.IntPtr infoPtr , 
                    System.IntPtr infoDatasPtr , 
                    System.IntPtr sizePtr);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "ReleaseElementInfos" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void ReleaseElementInfos(System.IntPtr ptr);
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "SetBrushModelUnit" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetBrushModelUnit(System.IntPtr inst, int unit);
        #endregion
        
        #region  Wrapper
        public System.IntPtr GetInst(){
            return m_inst;
        }

        public CppBrushModel(){
            m_inst = CreateBrushModelInstance();
        }

        /// <summary>
        /// m_inst takes whatever pointer CopyBrushModel returns for other's instance, so each
        /// wrapper later calls Destroy on its own handle.
        /// </summary>
        public CppBrushModel(CppBrushModel other){
            m_inst = CopyBrushModel(other.m_inst);
        }

        /// <summary>
        /// Adopts a pointer without creating a model, so Destroy on this wrapper frees the adopted
        /// instance.
        /// </summary>
        public CppBrushModel(System.IntPtr ptr){
            m_inst = ptr;
        }

        public void Destroy(){
            DestroyBrushModelInstance(m_inst);
        }

        public bool AddBrush(CppBrush brush){
            return BrushModelAddBrush(m_inst , brush.GetInst());
        }
        
        public void Update(bool bEntire){
            BrushModelUpdate(m_inst , bEntire);
        }
        
        public bool GenerateMesh(CppRawMeshData meshdata , out MeshElementInfo[] elementInfos){
            // These three AllocHGlobal blocks are freed with FreeHGlobal before returning.
            System.IntPtr infoPtrPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.IntPtr)));
            // Slot whose pointer-sized content is read back as the start of the MeshElementInfo
            // data.
            System.IntPtr infoDatasPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.IntPtr)));
            // Slot for the element count, read back as a 32-bit int.
            System.IntPtr sizePtr    = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)));
            
            bool b = BrushModelGenerateMesh(m_inst , meshdata.GetInst() , infoPtrPtr , infoDatasPtr , sizePtr);
            // Keeps the slot's own address, because the next line overwrites infoDatasPtr with the
            // value stored in it and FreeHGlobal needs the original block.
            System.IntPtr infoDatasSlot = infoDatasPtr;
            infoDatasPtr = System.Runtime.InteropServices.Marshal.ReadIntPtr(infoDatasPtr);
            int size = System.Runtime.InteropServices.Marshal.ReadInt32(sizePtr);
            
            // Must run before ReleaseElementInfos below, since it reads native element data that
            // the call later releases. With size 0 it is asked for no entries.
            elementInfos = PritaDex.Utility.StaticFuncs.ReadPtrToObjectsArray<MeshElementInfo>(infoDatasPtr , size);
            
            // Releases the native block whose address was written into infoPtrPtr, reading that
            // address from the slot before the slot itself is freed.
            ReleaseElementInfos(System.Runtime.InteropServices.Marshal.ReadIntPtr(infoPtrPtr));
            System.Runtime.InteropServices.Marshal.FreeHGlobal(infoPtrPtr);
            // Frees the slot rather than infoDatasPtr, which now holds the native address read
            // from it.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(infoDatasSlot);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(sizePtr);
            return b;
        }
        
        /// <summary>
        /// The unit is passed as its int value, as in the CppBSPBuilder constructor.
        /// </summary>
        public void SetUnit(CppBrushUnit unit){
            SetBrushModelUnit(m_inst, (int)unit);
        }
        #endregion
    }
}
