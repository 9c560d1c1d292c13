/*
 * Wraps one native lighting-settings object in a managed class. Each instance holds one native
 * handle, and every getter and setter forwards through P/Invoke to the matching cdecl export of
 * the VisionAPI library, passing that handle first. Floats, ints and bytes cross by value. Colours
 * travel as FVector structs placed behind a pointer buffer by StaticFuncs, and the indirect
 * lighting boost travels as a float array. The handle comes either from the native create call or
 * from a caller, Destory hands it to the native destroy call, and DefaultConstruct writes a full
 * set of starting values through the public setters.
 */
using System;
using System.Runtime.InteropServices;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Keeps no managed copy of any setting. Each getter reads the current value back from native
    /// code, so changes made through another wrapper holding the same handle show up here too.
    /// </summary>
    public class CppLightSULSetting
    {
        /// <summary>
        /// Opaque native handle, set once by a constructor. Nothing here compares it to
        /// IntPtr.Zero, so whatever value it holds is forwarded to every native call.
        /// </summary>
        private IntPtr m_LightSULSettingID;

        /// <summary>
        /// Returns a new native settings object, and the default constructor stores that pointer as
        /// this wrapper's handle.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateLightSULSettingInstance();

        /// <summary>
        /// Ends the native object behind the given handle. The managed field is not reset by the
        /// wrapper that calls this.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyLightSULSettingInstance(IntPtr id);

        /// <summary>
        /// Colour calls take a pointer to an FVector-sized buffer instead of a struct value. The
        /// managed getter reads that same buffer back after the call, so the native side is
        /// expected to fill it.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetSkyLightColor(IntPtr id, IntPtr color);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetSkyLightColor(IntPtr id, IntPtr color);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetBackGroundColor(IntPtr id, IntPtr color);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetBackGroundColor(IntPtr id, IntPtr color);

        /// <summary>
        /// Float settings are passed and returned by value. No range is enforced on the managed
        /// side.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetSkyLightBoost(IntPtr id, float value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern float GetSkyLightBoost(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetDisplayGamma(IntPtr id, float value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern float GetDisplayGamma(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetCausticBoost(IntPtr id, float value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern float GetCausticBoost(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetSoftShadowMapRange(IntPtr id, float value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern float GetSoftShadowMapRange(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetPointLightAttenuation(IntPtr id, float value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern float GetPointLightAttenuation(IntPtr id);

        /// <summary>
        /// Integer counts are passed and returned by value, so zero or negative values reach native
        /// code unchanged.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetSkyLightShadowRayCount(IntPtr id, int value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSkyLightShadowRayCount(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetNumIndirectLightingBounces(IntPtr id, int value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetNumIndirectLightingBounces(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetIndirectLightingSampleCount(IntPtr id, int value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetIndirectLightingSampleCount(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetPointLightShadowRayCount(IntPtr id, int value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetPointLightShadowRayCount(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetSpotLightShadowRayCount(IntPtr id, int value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSpotLightShadowRayCount(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetDirectionalLightShadowRayCount(IntPtr id, int value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetDirectionalLightShadowRayCount(IntPtr id);

        /// <summary>
        /// Two separate iteration caps, one general and one for Cube360, both plain ints.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetMaxIterationCount(IntPtr id, int value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetMaxIterationCount(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetCube360MaxIteration(IntPtr id, int value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetCube360MaxIteration(IntPtr id);

        /// <summary>
        /// Flags cross the boundary as a single byte in both directions, not as a marshalled bool.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetUseAntiAlias(IntPtr id, byte value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern byte GetUseAntiAlias(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetUseShadowMap(IntPtr id, byte value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern byte GetUseShadowMap(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetIsCube360(IntPtr id, byte value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern byte GetIsCube360(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetIsSphere360(IntPtr id, byte value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern byte GetIsSphere360(IntPtr id);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetUseHDR(IntPtr id, byte value);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern byte GetUseHDR(IntPtr id);

        /// <summary>
        /// The setter takes a pointer to a float buffer. The getter returns a pointer into native
        /// memory, which GetIndirectLightingBoost only copies from.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetIndirectLightingBoost(IntPtr id, IntPtr InBuffer);

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetIndirectLightingBoost(IntPtr inst);



        /// <summary>
        /// Creates a fresh native object. Its values are whatever the native side starts with until
        /// DefaultConstruct or individual setters run.
        /// </summary>
        public CppLightSULSetting()
        {
            m_LightSULSettingID = CreateLightSULSettingInstance();
        }

        /// <summary>
        /// Wraps an existing handle without creating anything. Calling Destory both here and on
        /// another wrapper of the same handle would release that object twice.
        /// </summary>
        public CppLightSULSetting(IntPtr id)
        {
            m_LightSULSettingID = id;
        }

        /// <summary>
        /// Must be the last call on this instance: the handle field keeps its old value afterwards,
        /// so any later getter or setter would pass a released handle.
        /// </summary>
        public void Destory()
        {
            DestroyLightSULSettingInstance(m_LightSULSettingID);
        }

        /// <summary>
        /// Exposes the raw handle so that native calls or another wrapper, built through the IntPtr
        /// constructor, can refer to the same settings object.
        /// </summary>
        public IntPtr GetInPtr()
        {
            return this.m_LightSULSettingID;
        }

        /// <summary>
        /// The FVector layout must match what the native side reads from the pointer, since only
        /// the address is passed.
        /// </summary>
        public void SetSkyLightColor(FVector color)
        {
            // Starts at zero and is passed by ref, so StaticFuncs can replace it with the pointer
            // that native code receives.
            IntPtr PtrBuffer = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref PtrBuffer, color);

            SetSkyLightColor(m_LightSULSettingID, PtrBuffer);
        }

        /// <summary>
        /// Builds a zeroed FVector only to size and initialise the buffer, lets native code fill
        /// it, then marshals the buffer into a new FVector.
        /// </summary>
        public FVector GetSkyLightColor()
        {
            FVector color = new FVector();
            IntPtr PtrBuffer = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref PtrBuffer, color);

            GetSkyLightColor(this.m_LightSULSettingID, PtrBuffer);

            // PtrToStructure reads the buffer after the native call, so the result reflects what
            // native code wrote rather than the zeroed color above.
            return (FVector)System.Runtime.InteropServices.Marshal.PtrToStructure(PtrBuffer, typeof(FVector));
        }

        /// <summary>
        /// Uses the same buffer path as SetSkyLightColor, but targets the background colour.
        /// </summary>
        public void SetBackGroundColor(FVector color)
        {
            IntPtr PtrBuffer = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref PtrBuffer, color);

            SetBackGroundColor(this.m_LightSULSettingID, PtrBuffer);
        }

        /// <summary>
        /// Uses the same read-back path as GetSkyLightColor, so the returned value comes from
        /// native code, not from the local struct.
        /// </summary>
        public FVector GetBackGroundColor()
        {
            FVector color = new FVector();
            IntPtr PtrBuffer = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref PtrBuffer, color);

            GetBackGroundColor(this.m_LightSULSettingID, PtrBuffer);

            return (FVector)System.Runtime.InteropServices.Marshal.PtrToStructure(PtrBuffer, typeof(FVector));
        }

        /// <summary>
        /// Forwarded by value with no clamping. For example, a boost of 0 or a negative boost is
        /// stored as given.
        /// </summary>
        public void SetSkyLightBoost(float value)
        {
            SetSkyLightBoost(this.m_LightSULSettingID, value);
        }

        public float GetSkyLightBoost()
        {
            return GetSkyLightBoost(this.m_LightSULSettingID);
        }

        public void SetDisplayGamma(float value)
        {
            SetDisplayGamma(this.m_LightSULSettingID, value);
        }

        public float GetDisplayGamma()
        {
            return GetDisplayGamma(this.m_LightSULSettingID);
        }

        public void SetCausticBoost(float value)
        {
            SetCausticBoost(this.m_LightSULSettingID, value);
        }

        public float GetCausticBoost()
        {
            return GetCausticBoost(this.m_LightSULSettingID);
        }

        public void SetSoftShadowMapRange(float value)
        {
            SetSoftShadowMapRange(this.m_LightSULSettingID, value);
        }

        public float GetSoftShadowMapRange()
        {
            return GetSoftShadowMapRange(this.m_LightSULSettingID);
        }

        public void SetPointLightAttenuation(float value)
        {
            SetPointLightAttenuation(this.m_LightSULSettingID, value);
        }

        public float GetPointLightAttenuation()
        {
            return GetPointLightAttenuation(this.m_LightSULSettingID);
        }

        /// <summary>
        /// Each ray-count and sample-count setter passes its int unchanged. Validation, if any, is
        /// up to native code.
        /// </summary>
        public void SetSkyLightShadowRayCount(int value)
        {
            SetSkyLightShadowRayCount(this.m_LightSULSettingID, value);
        }

        public int GetSkyLightShadowRayCount()
        {
            return GetSkyLightShadowRayCount(this.m_LightSULSettingID);
        }

        public void SetNumIndirectLightingBounces(int value)
        {
            SetNumIndirectLightingBounces(this.m_LightSULSettingID, value);
        }

        public int GetNumIndirectLightingBounces()
        {
            return GetNumIndirectLightingBounces(this.m_LightSULSettingID);
        }

        public void SetIndirectLightingSampleCount(int value)
        {
            SetIndirectLightingSampleCount(this.m_LightSULSettingID, value);
        }

        public int GetIndirectLightingSampleCount()
        {
            return GetIndirectLightingSampleCount(this.m_LightSULSettingID);
        }

        public void SetPointLightShadowRayCount(int value)
        {
            SetPointLightShadowRayCount(this.m_LightSULSettingID, value);
        }

        public int GetPointLightShadowRayCount()
        {
            return GetPointLightShadowRayCount(this.m_LightSULSettingID);
        }

        public void SetSpotLightShadowRayCount(int value)
        {
            SetSpotLightShadowRayCount(this.m_LightSULSettingID, value);
        }

        public int GetSpotLightShadowRayCount()
        {
            return GetSpotLightShadowRayCount(this.m_LightSULSettingID);
        }

        public void SetDirectionalLightShadowRayCount(int value)
        {
            SetDirectionalLightShadowRayCount(this.m_LightSULSettingID, value);
        }

        public int GetDirectionalLightShadowRayCount()
        {
            return GetDirectionalLightShadowRayCount(this.m_LightSULSettingID);
        }

        public void SetMaxIterationCount(int value)
        {
            SetMaxIterationCount(this.m_LightSULSettingID, value);
        }

        public int GetMaxIterationCount()
        {
            return GetMaxIterationCount(this.m_LightSULSettingID);
        }

        public void SetCube360MaxIteration(int value)
        {
            SetCube360MaxIteration(this.m_LightSULSettingID, value);
        }

        public int GetCube360MaxIteration()
        {
            return GetCube360MaxIteration(this.m_LightSULSettingID);
        }

        /// <summary>
        /// Flag setters take the raw byte, so any nonzero value such as 2 reaches native code as 2,
        /// not as 1.
        /// </summary>
        public void SetUseAntiAlias(byte value)
        {
            SetUseAntiAlias(this.m_LightSULSettingID, value);
        }

        /// <summary>
        /// Widens the returned byte to int, unlike the other flag getters, which return byte. The
        /// result still lies between 0 and 255.
        /// </summary>
        public int GetUseAntiAlias()
        {
            return GetUseAntiAlias(this.m_LightSULSettingID);
        }

        public void SetUseShadowMap(byte value)
        {
            SetUseShadowMap(this.m_LightSULSettingID, value);
        }

        public byte GetUseShadowMap()
        {
            return GetUseShadowMap(this.m_LightSULSettingID);
        }

        public void SetIsCube360(byte value)
        {
            SetIsCube360(this.m_LightSULSettingID, value);
        }

        public byte GetIsCube360()
        {
            return GetIsCube360(this.m_LightSULSettingID);
        }

        public void SetIsSphere360(byte value)
        {
            SetIsSphere360(this.m_LightSULSettingID, value);
        }

        public byte GetIsSphere360()
        {
            return GetIsSphere360(this.m_LightSULSettingID);
        }

        public void SetUseHDR(byte value)
        {
            SetUseHDR(this.m_LightSULSettingID, value);
        }

        public byte GetUseHDR()
        {
            return GetUseHDR(this.m_LightSULSettingID);
        }

        /// <summary>
        /// Marshals the whole array into a pointer buffer. The array length is not checked here,
        /// while GetIndirectLightingBoost always reads 20 floats back.
        /// </summary>
        public void SetIndirectLightingBoost(float[] Inbuffer)
        {
            IntPtr PtrBuffer = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray<float>(ref PtrBuffer, Inbuffer);

            SetIndirectLightingBoost(this.m_LightSULSettingID, PtrBuffer);
        }

        /// <summary>
        /// Copies a fixed block from the native pointer into a managed byte array, then
        /// reinterprets those bytes as floats.
        /// </summary>
        public float[] GetIndirectLightingBoost()
        {
            // 4 * 5 gives 20 floats. With Marshal.SizeOf(float) equal to 4, that makes 80 bytes
            // for both copies below.
            int NumBoostBuffer = 4 * 5;
            int SizeOfFloat = Marshal.SizeOf(typeof(float));
            byte[] Outptr = new byte[NumBoostBuffer * SizeOfFloat];
            float[] m_IndirectLightingBoostPtrFloat = new float[NumBoostBuffer];
            // Marshal.Copy reads exactly 80 bytes from the returned pointer, so the native memory
            // there must hold at least 20 floats.
            Marshal.Copy(GetIndirectLightingBoost(this.m_LightSULSettingID), Outptr, 0, NumBoostBuffer * SizeOfFloat);
            // Buffer.BlockCopy counts bytes, not elements, so it takes the same 80 and fills all
            // 20 floats in one copy.
            Buffer.BlockCopy(Outptr, 0, m_IndirectLightingBoostPtrFloat, 0, NumBoostBuffer * SizeOfFloat);

            return m_IndirectLightingBoostPtrFloat;
        }


        /// <summary>
        /// Writes a complete baseline through the public setters. Every setting with a wrapper in
        /// this class gets a value except the indirect lighting boost array, which keeps whatever
        /// native code holds.
        /// </summary>
        public void DefaultConstruct()
        {
            // The sky light starts white, with all three components at 1, while the background
            // below starts at 0,0,0.
            this.SetSkyLightColor(new FVector(1.0f, 1.0f, 1.0f));
            // The sky light gets 32 shadow rays, while the point, spot and directional lights
            // below get 1 each.
            this.SetSkyLightShadowRayCount(32);
            this.SetSkyLightBoost(1);
            this.SetBackGroundColor(new FVector(0,0,0));
            // Three indirect bounces with 1024 samples each.
            this.SetNumIndirectLightingBounces(3);
            this.SetIndirectLightingSampleCount(1024);
            this.SetPointLightShadowRayCount(1);
            this.SetSpotLightShadowRayCount(1);
            this.SetDirectionalLightShadowRayCount(1);
            // Gamma and caustic boost are the only float values set here that are not whole
            // numbers or 1.
            this.SetDisplayGamma(0.4545f);
            this.SetCausticBoost(0.0f);
            // General iteration cap of 100, separate from the Cube360 cap of 240 set further down.
            this.SetMaxIterationCount(100);
            // The anti-alias, shadow map, Cube360 and Sphere360 flags all start at 0. Only HDR,
            // below, takes its value from elsewhere.
            this.SetUseAntiAlias(0);
            this.SetUseShadowMap(0);
            // The range of 4 is stored regardless of the shadow map flag just set to 0, because
            // this wrapper does not link the two settings.
            this.SetSoftShadowMapRange(4);
            this.SetIsCube360(0);
            this.SetIsSphere360(0);
            this.SetCube360MaxIteration(240);
            // Copies the current value of DataUtilsWrapper.s_byUseHDR at call time. Later changes
            // to that field reach this object only if SetUseHDR runs again.
            this.SetUseHDR(DataUtilsWrapper.s_byUseHDR);
            // Point light attenuation of 2 is the last value written, and nothing in this method
            // reads any value back.
            this.SetPointLightAttenuation(2);
        }

    }
}
