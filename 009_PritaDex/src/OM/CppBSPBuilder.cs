/*
 * Wraps a native BSP builder from the VisionBSP library behind the m_inst handle. The constructor
 * either creates the native builder from a CppBrushUnit, cast to int, or adopts an existing
 * pointer. Extended-surface brushes are added by index, Build is handed a completion callback, and
 * GetCurrentState reads the state as a WorkState. Every wrapper passes m_inst first, so Destroy
 * must be the last call.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using PritaDex.Exporter;

namespace PritaDex.OM
{
    public class CppBSPBuilder
    {
        #region  Define
        /// <summary>
        /// Native builder pointer. Only the constructors set it and nothing clears it, so after
        /// Destroy it still holds the freed address.
        /// </summary>
        protected System.IntPtr                 m_inst;
        /// <summary>
        /// Signature of the callback handed to BSPBuilderBuild, which receives a model pointer, a
        /// WorkState and a success flag.
        /// </summary>
        public delegate void OnBuiltDone(System.IntPtr modelPtr , WorkState state , bool bSuccess);
        #endregion
        
        #region  API
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "CreateBSPBuilderInstance" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr CreateBSPBuilderInstance(int unit);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "DestroyBSPBuilderInstance" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyBSPBuilderInstance(System.IntPtr inst);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "BSPBuilderAddExtendedSurfaceBrush" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void BSPBuilderAddExtendedSurfaceBrush(System.IntPtr inst, System.IntPtr brushPtr, int index);

        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "BSPBuilderBuild" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void BSPBuilderBuild(System.IntPtr inst, bool bEntire, System.IntPtr callbackPtr);
        
        [DllImport("VisionBSP" , 
                CharSet = CharSet.Ansi, 
                EntryPoint = "GetBSPBuilderState" , 
                CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetBSPBuilderState(System.IntPtr inst);
        #endregion
        
        #region Wrapper
        public System.IntPtr GetInst(){
            return m_inst;
        }
        
        public CppBSPBuilder(CppBrushUnit unit){
            m_inst = CreateBSPBuilderInstance((int)unit);
        }

        /// <summary>
        /// Adopts an existing native pointer without creating one, so whoever calls Destroy on this
        /// wrapper must be the only owner of that pointer.
        /// </summary>
        public CppBSPBuilder(System.IntPtr inst){
            m_inst = inst;
        }

        public void Destroy(){
            DestroyBSPBuilderInstance(m_inst);
        }

        public void AddBrush(CppExtendedSurface brush , int index){
            BSPBuilderAddExtendedSurfaceBrush(m_inst , brush.GetInst() , index);
        }

        public void Build(bool bEntire , OnBuiltDone callback){
            // Only a function pointer reaches native code, so the caller must keep callback
            // referenced for as long as native code may invoke it.
            BSPBuilderBuild(m_inst , bEntire , Marshal.GetFunctionPointerForDelegate(callback));
        }
        
        public WorkState GetCurrentState(){
            // The native int is cast without a range check, so a value with no WorkState member
            // comes through as an unnamed enum value.
            return (WorkState)GetBSPBuilderState(m_inst);
        }
        #endregion
    }
}
