/*
 * Wraps one native camera-info object in the VisionAPI library behind a handle, so that camera
 * position, three direction vectors, screen size, and scalar lens and stereo settings can be
 * written and read from C#. Each public accessor forwards to the extern function of the same name,
 * passing the stored handle as the first argument. Vector values cross the boundary through a
 * short-lived unmanaged block. The block is allocated from the managed struct and handed to the
 * native call. Getters read it back, and every accessor frees it before returning. The handle
 * comes from the parameterless constructor or is taken as given, and only Destory releases it.
 */
using System;
using System.Runtime.InteropServices;
using PritaDex.Utility;
using Object = UnityEngine.Object;

namespace PritaDex.Exporter
{
    public class CppCameraInfo
    {
        /// <summary>
        /// Opaque handle of the native camera-info instance. Every extern call below receives it as
        /// its id argument, and only the constructors assign it.
        /// </summary>
        private IntPtr m_CameraInfoID;
        /// <summary>
        /// Vector getters and setters take a pointer to a caller-owned block laid out as FVector,
        /// which the native side reads or fills. The managed FVector layout must match the native
        /// one, or the copied bytes will land in the wrong fields.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr CreateCameraInfoInstance();
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void DestroyCameraInfoInstance(IntPtr id);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetPos(IntPtr id, IntPtr Vec);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void GetPos(IntPtr id, IntPtr Vec);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetUDir(IntPtr id, IntPtr Vec);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void GetUDir(IntPtr id, IntPtr Vec);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetVDir(IntPtr id, IntPtr Vec);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void GetVDir(IntPtr id, IntPtr Vec);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetWDir(IntPtr id, IntPtr Vec);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void GetWDir(IntPtr id, IntPtr Vec);

        /// <summary>
        /// Same pointer-passing scheme, with the block laid out as FVector2D.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetScreenSize(IntPtr id, IntPtr Vec2d);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void GetScreenSize(IntPtr id, IntPtr Vec2d);

        /// <summary>
        /// Scalar settings travel by value as float, so they need no unmanaged buffer.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetLensRadius(IntPtr id, float value);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetLensRadius(IntPtr id);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetFocalDistance(IntPtr id, float value);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetFocalDistance(IntPtr id);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetFOV(IntPtr id, float value);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetFOV(IntPtr id);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetStereo360(IntPtr id, float value);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetStereo360(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetHalfEyeDistance(IntPtr id, float value);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetHalfEyeDistance(IntPtr id);

        /// <summary>
        /// Asks the native library for a new instance. This wrapper then holds its handle until
        /// Destory releases it.
        /// </summary>
        public CppCameraInfo()
        {
            m_CameraInfoID = CreateCameraInfoInstance();
        }

        /// <summary>
        /// Wraps a handle obtained elsewhere without creating anything. All accessors then act on
        /// that same native object.
        /// </summary>
        public CppCameraInfo(IntPtr id)
        {
            m_CameraInfoID = id;
        }

        /// <summary>
        /// Frees the native instance but leaves m_CameraInfoID unchanged, so no accessor should be
        /// called on this object afterwards.
        /// </summary>
        public void Destory()
        {
            DestroyCameraInfoInstance(m_CameraInfoID);
        }

        /// <summary>
        /// Exposes the raw handle so that other native calls can refer to this camera info.
        /// </summary>
        public IntPtr GetInPtr()
        {
            return m_CameraInfoID;
        }

        /// <summary>
        /// Copies Vec into a fresh unmanaged block, lets the native setter read it, then frees the
        /// block. The native side must not keep the pointer past this call.
        /// </summary>
        public void SetCameraPos(FVector Vec)
        {
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref intPtr, Vec);
            SetPos(m_CameraInfoID, intPtr);
            Marshal.FreeHGlobal(intPtr);
        }
        /// <summary>
        /// Getter pattern shared by the vector accessors: allocate a block sized for FVector, let
        /// the native getter write into it, marshal the bytes back into a new FVector, then free
        /// the block.
        /// </summary>
        public FVector GetCameraPos()
        {
            FVector retVal = new FVector();
            IntPtr intPtr = IntPtr.Zero;
            // Filling the block from a default FVector only sizes and initializes it; the native
            // getter overwrites its contents.
            StaticFuncs.InitIntPtrFromStruct<FVector>(ref intPtr, retVal);
            GetPos(m_CameraInfoID, intPtr);
            // The read-back must come before FreeHGlobal, because until then the result exists
            // only in the unmanaged block.
            retVal = (FVector)Marshal.PtrToStructure(intPtr, typeof(FVector));
            Marshal.FreeHGlobal(intPtr);
            return retVal;
        }

        public void SetCameraU(FVector Vec)
        {
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref intPtr, Vec);
            SetUDir(m_CameraInfoID, intPtr);
            Marshal.FreeHGlobal(intPtr);
        }
        public FVector GetCameraU()
        {
            FVector retVal = new FVector();
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector>(ref intPtr, retVal);
            GetUDir(m_CameraInfoID, intPtr);
            retVal = (FVector)Marshal.PtrToStructure(intPtr, typeof(FVector));
            Marshal.FreeHGlobal(intPtr);
            return retVal;
        }

        public void SetCameraV(FVector Vec)
        {
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref intPtr, Vec);
            SetVDir(m_CameraInfoID, intPtr);
            Marshal.FreeHGlobal(intPtr);
        }
        public FVector GetCameraV()
        {
            FVector retVal = new FVector();
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector>(ref intPtr, retVal);
            GetVDir(m_CameraInfoID, intPtr);
            retVal = (FVector)Marshal.PtrToStructure(intPtr, typeof(FVector));
            Marshal.FreeHGlobal(intPtr);
            return retVal;
        }

        public void SetCameraW(FVector Vec)
        {
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref intPtr, Vec);
            SetWDir(m_CameraInfoID, intPtr);
            Marshal.FreeHGlobal(intPtr);
        }
        public FVector GetCameraW()
        {
            FVector retVal = new FVector();
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector>(ref intPtr, retVal);
            GetWDir(m_CameraInfoID, intPtr);
            retVal = (FVector)Marshal.PtrToStructure(intPtr, typeof(FVector));
            Marshal.FreeHGlobal(intPtr);
            return retVal;
        }

        /// <summary>
        /// The inner call resolves to the extern SetScreenSize(IntPtr, IntPtr), because the handle
        /// and the pointer make two IntPtr arguments. This public method shares the name but takes
        /// one FVector2D.
        /// </summary>
        public void SetScreenSize(FVector2D Vec2d)
        {
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref intPtr, Vec2d);
            SetScreenSize(m_CameraInfoID, intPtr);
            Marshal.FreeHGlobal(intPtr);
        }
        public FVector2D GetScreenSize()
        {
            FVector2D retVal = new FVector2D();
            IntPtr intPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref intPtr, retVal);
            GetScreenSize(m_CameraInfoID, intPtr);
            retVal = (FVector2D)Marshal.PtrToStructure(intPtr, typeof(FVector2D));
            Marshal.FreeHGlobal(intPtr);
            return retVal;
        }

        /// <summary>
        /// Calls the two-argument extern of the same name. With no buffer involved, the float is
        /// passed and returned directly.
        /// </summary>
        public void SetLensRadius(float value)
        {
            SetLensRadius(m_CameraInfoID, value);
        }
        public float GetLensRadius()
        {
            return GetLensRadius(m_CameraInfoID);
        }
        public void SetFocalDistance(float value)
        {
            SetFocalDistance(m_CameraInfoID, value);
        }
        public float GetFocalDistance()
        {
            return GetFocalDistance(m_CameraInfoID);
        }
        public void SetFOV(float value)
        {
            SetFOV(m_CameraInfoID, value);
        }
        public float GetFOV()
        {
            return GetFOV(m_CameraInfoID);
        }
        public void SetStereo360(float value)
        {
            SetStereo360(m_CameraInfoID, value);
        }
        public float GetStereo360()
        {
            return GetStereo360(m_CameraInfoID);
        }
        public void SetHalfEyeDistance(float value)
        {
            SetHalfEyeDistance(m_CameraInfoID, value);
        }
        public float GetHalfEyeDistance()
        {
            return GetHalfEyeDistance(m_CameraInfoID);
        }
    }
}
