/*
 * Wraps one native post-process settings object behind a handle that the constructor either
 * creates or adopts. Each public Set or Get method forwards its value, along with the handle, to
 * the native function of the same name. DefaultConstruct writes a fixed starting set of five
 * values through those setters. GetInPtr hands the raw handle to other native calls, and Destory
 * releases it.
 */
using System;
using System.Runtime.InteropServices;

using PritaDex.Utility;

namespace PritaDex.Exporter
{
    public class CppPostProcessSetting
    {
        /// <summary>
        /// Set once in a constructor and never changed afterward, not even by Destory.
        /// </summary>
        private IntPtr m_PostProcessSettingID;

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr CreatePostProcessSettingInstance();

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void DestroyPostProcessSettingInstance(IntPtr id);
        
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetBrightnessKey(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetBrightnessKey(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetBrightPassThreshold(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetBrightPassThreshold(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetBrightPassOffset(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetBrightPassOffset(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetBloomScale(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetBloomScale(IntPtr id);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void SetWhiteCutOff(IntPtr id, float value);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern float GetWhiteCutOff(IntPtr id);

        public CppPostProcessSetting()
        {
            m_PostProcessSettingID = CreatePostProcessSettingInstance();
        }

        /// <summary>
        /// Adopting an existing handle means that calling Destory on this wrapper also releases
        /// that shared native object.
        /// </summary>
        public CppPostProcessSetting(IntPtr id)
        {
            m_PostProcessSettingID = id;
        }

        /// <summary>
        /// Releases the native object; the handle stays stored, so the wrapper should not be used
        /// after this call.
        /// </summary>
        public void Destory()
        {
            DestroyPostProcessSettingInstance(m_PostProcessSettingID);
        }

        public IntPtr GetInPtr()
        {
            return m_PostProcessSettingID;
        }

        /// <summary>
        /// Call after construction. It overwrites whatever the five values held before, and the
        /// numbers are passed to native code exactly as written.
        /// </summary>
        public void DefaultConstruct()
        {
            this.SetBrightnessKey(0.38f);
            this.SetBrightPassThreshold(1.0f);
            this.SetBrightPassOffset(10.0f);
            this.SetBloomScale(0.2f);
            this.SetWhiteCutOff(3.05f);
        }

        /// <summary>
        /// The public and private methods share a name but differ in parameters, so this
        /// one-argument call resolves to the two-argument extern; the same holds for every Set and
        /// Get pair below.
        /// </summary>
        public void SetBrightnessKey(float value)
        {
            SetBrightnessKey(m_PostProcessSettingID, value);
        }

        public float GetBrightnessKey()
        {
            return GetBrightnessKey(m_PostProcessSettingID);
        }

        public void SetBrightPassThreshold(float value)
        {
            SetBrightPassThreshold(m_PostProcessSettingID, value);
        }

        public float GetBrightPassThreshold()
        {
            return GetBrightPassThreshold(m_PostProcessSettingID);
        }

        public void SetBrightPassOffset(float value)
        {
            SetBrightPassOffset(m_PostProcessSettingID, value);
        }

        public float GetBrightPassOffset()
        {
            return GetBrightPassOffset(m_PostProcessSettingID);
        }

        public void SetBloomScale(float value)
        {
            SetBloomScale(m_PostProcessSettingID, value);
        }

        public float GetBloomScale()
        {
            return GetBloomScale(m_PostProcessSettingID);
        }

        public void SetWhiteCutOff(float value)
        {
            SetWhiteCutOff(m_PostProcessSettingID, value);
        }

        public float GetWhiteCutOff()
        {
            return GetWhiteCutOff(m_PostProcessSettingID);
        }
    }
}
