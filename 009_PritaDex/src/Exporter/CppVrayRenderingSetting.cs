/*
 * Wraps a native rendering-settings object in the VisionAPI library so managed code can create it,
 * fill it in and pass it back to native code. One IntPtr field holds the native pointer, and every
 * public setter forwards that pointer plus one value to a matching exported function. An instance
 * is either made natively by the parameterless constructor or wraps a pointer received from native
 * code. Callers then set values one by one or all at once through DefaultConstruct, can hand the
 * pointer on through GetInPtr, and release it with Destory. The class keeps no copy of any value,
 * so nothing can be read back from the managed side.
 */
using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Holds no managed state besides the pointer, so two wrappers built from the same IntPtr act
    /// on the same native object.
    /// </summary>
    public class CppVrayRenderingSetting
    {
        #region DLLImport
        /// <summary>
        /// Each import is resolved by name in the VisionAPI library on its first call, so a missing
        /// library or export shows up as an exception at that call rather than at construction.
        /// Cdecl must match how the native side exports these functions.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateVrayRenderingSettingInstance();

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyVrayRenderingSettingInstance(IntPtr id);

        /// <summary>
        /// Float setters pass a 32-bit float by value; the native side decides whether any range
        /// applies.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetFilterSize(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetFilterParamA(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetFilterParamB(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetFilterParamC(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiAoAmount(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiAoRadius(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiAoSubdivs(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetDmcEarlyTerminationAmount(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetDmcEarlyTerminationThreshold(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetDmcSubdivsMult(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetColorMappingDarkMult(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetColorMappingBrightMult(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetColorMappingGamma(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetLightcacheSampleSize(IntPtr id, float value);

        /// <summary>
        /// Int setters pass a 32-bit signed integer unchanged, so negative values such as the
        /// irradiance map rates set in DefaultConstruct reach the native side as they are.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImageSamplerType(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImageSamplerShadingRate(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetFilterKernel(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiIrradmapPreset(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiIrradmapSubdivs(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiIrradmapInterpSamples(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiIrradmapMinRate(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiIrradmapMaxRate(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetColorMappingType(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetLightcacheSubdivs(IntPtr id, int value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetDmcEarlyTerminationMinSamples(IntPtr id, int value);

        /// <summary>
        /// These switch-like settings take a byte instead of bool, so exactly the given byte
        /// crosses the boundary with no bool marshaling; DefaultConstruct passes 1.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetFilterOn(IntPtr id, byte value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGiAoOn(IntPtr id, byte value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetDmcTimeDependent(IntPtr id, byte value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetLightcacheStoreDirectLight(IntPtr id, byte value);
        #endregion

        /// <summary>
        /// Opaque native pointer shared by every method; this class never inspects it and never
        /// changes it after construction.
        /// </summary>
        private IntPtr m_VrayRenderingSettingID;

        public CppVrayRenderingSetting()
        {
            // The new native object starts with whatever values the native side gives it;
            // DefaultConstruct is a separate step that writes this class's own defaults.
            m_VrayRenderingSettingID = CreateVrayRenderingSettingInstance();
        }

        // Used when get ptr from c++ side
        public CppVrayRenderingSetting(IntPtr id)
        {
            // No native object is created here, so all setters and Destory act on the object
            // behind the passed pointer, including one owned elsewhere.
            m_VrayRenderingSettingID = id;
        }

        /// <summary>
        /// Passes the pointer to the native destroy function but leaves the field unchanged, so any
        /// later call on this wrapper or through GetInPtr still sends the same pointer; call it
        /// once, after the last use.
        /// </summary>
        public void Destory()
        {
            DestroyVrayRenderingSettingInstance(m_VrayRenderingSettingID);
        }

        /// <summary>
        /// Returns the raw pointer so it can be given to other native calls that take this settings
        /// object.
        /// </summary>
        public IntPtr GetInPtr()
        {
            return m_VrayRenderingSettingID;
        }

        #region Public Function

        /// <summary>
        /// Each public setter has the same name as a private import but takes one argument fewer,
        /// so overload resolution picks the import with the IntPtr parameter and the call does not
        /// recurse.
        /// </summary>
        public void SetFilterSize(float value)
        {
            SetFilterSize(m_VrayRenderingSettingID, value);
        }

        public void SetFilterParamA(float value)
        {
            SetFilterParamA(m_VrayRenderingSettingID, value);
        }

        public void SetFilterParamB(float value)
        {
            SetFilterParamB(m_VrayRenderingSettingID, value);
        }

        public void SetFilterParamC(float value)
        {
            SetFilterParamC(m_VrayRenderingSettingID, value);
        }

        public void SetGiAoAmount(float value)
        {
            SetGiAoAmount(m_VrayRenderingSettingID, value);
        }

        public void SetGiAoRadius(float value)
        {
            SetGiAoRadius(m_VrayRenderingSettingID, value);
        }

        public void SetGiAoSubdivs(float value)
        {
            SetGiAoSubdivs(m_VrayRenderingSettingID, value);
        }

        public void SetDmcEarlyTerminationAmount(float value)
        {
            SetDmcEarlyTerminationAmount(m_VrayRenderingSettingID, value);
        }

        public void SetDmcEarlyTerminationThreshold(float value)
        {
            SetDmcEarlyTerminationThreshold(m_VrayRenderingSettingID, value);
        }

        public void SetDmcSubdivsMult(float value)
        {
            SetDmcSubdivsMult(m_VrayRenderingSettingID, value);
        }

        public void SetColorMappingDarkMult(float value)
        {
            SetColorMappingDarkMult(m_VrayRenderingSettingID, value);
        }

        public void SetColorMappingBrightMult(float value)
        {
            SetColorMappingBrightMult(m_VrayRenderingSettingID, value);
        }

        public void SetColorMappingGamma(float value)
        {
            SetColorMappingGamma(m_VrayRenderingSettingID, value);
        }

        public void SetLightcacheSampleSize(float value)
        {
            SetLightcacheSampleSize(m_VrayRenderingSettingID, value);
        }

        /// <summary>
        /// From here on the setters forward int values; like the float ones, they return nothing
        /// and report no native failure to the caller.
        /// </summary>
        public void SetImageSamplerType(int value)
        {
            SetImageSamplerType(m_VrayRenderingSettingID, value);
        }

        public void SetImageSamplerShadingRate(int value)
        {
            SetImageSamplerShadingRate(m_VrayRenderingSettingID, value);
        }

        public void SetFilterKernel(int value)
        {
            SetFilterKernel(m_VrayRenderingSettingID, value);
        }

        public void SetGiIrradmapPreset(int value)
        {
            SetGiIrradmapPreset(m_VrayRenderingSettingID, value);
        }

        public void SetGiIrradmapSubdivs(int value)
        {
            SetGiIrradmapSubdivs(m_VrayRenderingSettingID, value);
        }

        public void SetGiIrradmapInterpSamples(int value)
        {
            SetGiIrradmapInterpSamples(m_VrayRenderingSettingID, value);
        }

        public void SetGiIrradmapMinRate(int value)
        {
            SetGiIrradmapMinRate(m_VrayRenderingSettingID, value);
        }

        public void SetGiIrradmapMaxRate(int value)
        {
            SetGiIrradmapMaxRate(m_VrayRenderingSettingID, value);
        }

        public void SetColorMappingType(int value)
        {
            SetColorMappingType(m_VrayRenderingSettingID, value);
        }

        public void SetLightcacheSubdivs(int value)
        {
            SetLightcacheSubdivs(m_VrayRenderingSettingID, value);
        }

        public void SetDmcEarlyTerminationMinSamples(int value)
        {
            SetDmcEarlyTerminationMinSamples(m_VrayRenderingSettingID, value);
        }

        /// <summary>
        /// Any byte value is forwarded, not only 0 and 1.
        /// </summary>
        public void SetFilterOn(byte value)
        {
            SetFilterOn(m_VrayRenderingSettingID, value);
        }

        public void SetGiAoOn(byte value)
        {
            SetGiAoOn(m_VrayRenderingSettingID, value);
        }

        public void SetDmcTimeDependent(byte value)
        {
            SetDmcTimeDependent(m_VrayRenderingSettingID, value);
        }

        public void SetLightcacheStoreDirectLight(byte value)
        {
            SetLightcacheStoreDirectLight(m_VrayRenderingSettingID, value);
        }

        #endregion

        #region Construction

        /// <summary>
        /// Writes a full set of starting values in 30 separate native calls; each setter used here
        /// is called once, so calling single setters afterward overrides just those values. Needs a
        /// live pointer, so call it before Destory.
        /// </summary>
        public void DefaultConstruct()
        {
            // The four filter values go together: size 4 and parameters 0.25, 0.333 and 0 are
            // written before the kernel and the on-switch set further down.
            this.SetFilterSize(4f);
            this.SetFilterParamA(0.25f);
            this.SetFilterParamB(0.333f);
            this.SetFilterParamC(0f);

            // The AO subdivision count is sent as the float 15f because its import takes a float,
            // unlike the int subdivision setters for the irradiance map and light cache.
            this.SetGiAoAmount(0.2f);
            this.SetGiAoRadius(5f);
            this.SetGiAoSubdivs(15f);

            // Early termination amount 0.85 and threshold 0.005 are paired with the minimum of 16
            // samples set later in this method.
            this.SetDmcEarlyTerminationAmount(0.85f);
            this.SetDmcEarlyTerminationThreshold(0.005f);
            this.SetDmcSubdivsMult(1f);

            // All three color mapping multipliers start at 1, which together with the mapping type
            // set below makes up the color mapping block.
            this.SetColorMappingDarkMult(1f);
            this.SetColorMappingBrightMult(1f);
            this.SetColorMappingGamma(1f);

            // Sample size 0.005 here and 1000 light cache subdivisions below describe the same
            // light cache.
            this.SetLightcacheSampleSize(0.005f);

            // Integer codes such as sampler type 1, kernel 11, preset 3 and mapping type 6 are
            // passed on as plain numbers; their meaning is defined on the native side.
            this.SetImageSamplerType(1);

            this.SetImageSamplerShadingRate(1);
            this.SetFilterKernel(11);
            this.SetGiIrradmapPreset(3);
            this.SetGiIrradmapSubdivs(50);
            this.SetGiIrradmapInterpSamples(30);
            // Minimum rate -3 is lower than maximum rate -1, so the pair stays ordered min ≤ max
            // as written.
            this.SetGiIrradmapMinRate(-3);
            this.SetGiIrradmapMaxRate(-1);
            this.SetColorMappingType(6);
            this.SetLightcacheSubdivs(1000);
            this.SetDmcEarlyTerminationMinSamples(16);
            // The four byte switches are all set to 1 last, after the values they switch have been
            // written.
            this.SetFilterOn((byte)1);
            this.SetGiAoOn((byte)1);
            this.SetDmcTimeDependent((byte)1);
            this.SetLightcacheStoreDirectLight((byte)1);
        }

        #endregion
    }
}
