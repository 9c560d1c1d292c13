/*
 * Declares a read-only view of one light's settings. Each method returns one property, from
 * geometry such as width, height and cone data to V-Ray shadow options and exclusion lists, so
 * code that packs lights can read any light through the same calls.
 */
namespace PritaDex.Exporter
{
    public interface ILightWrapper
    {
        float GetIntensity();
        float GetWidth();
        float GetHeight();
        float GetSphereSize();
        float GetSoftShadowAngle();
        float GetTemperature();
        float GetShadowBias();
        float GetCutoff();
        float GetIntensityAt();
        float GetEmitLength();
        float GetEmitWidth();
        float GetEmitRadius();
        float GetContrast();
        float GetSoftenDiffuseEdge();
        float GetHotspot();
        float GetFallOff();
        int GetSubdivs();
        int GetUnits();
        int GetColorMode();
        int GetShadowGenerator();
        int GetIntensityType();
        int GetEmitLightType();
        int GetConeShape();
        /// <summary>
        /// Returns a managed array, whereas the light structs hold exclusions as an ExcludeNum
        /// count plus an IntPtr ExcludeList.
        /// </summary>
        int[] GetExcludeList();
        /// <summary>
        /// Flag getters return byte, the same type as the Is... fields of the packed light structs.
        /// </summary>
        byte GetIsCastShadows();
        byte GetIsDoubleSided();
        byte GetIsInvisible();
        byte GetIsNoDecay();
        byte GetIsSkylightPortal();
        byte GetIsStoreWithIrradianceMap();
        byte GetIsAffectDiffuse();
        byte GetIsAffectSpecular();
        byte GetIsAffectReflections();
        byte GetIsAmbientOnly();
        string GetIES();
        UnityEngine.Color32 GetColor();
        UnityEngine.Transform GetTransform();
        float GetRange();
        float GetSpotAngle();
        UnityEngine.LightType GetLightType();
        byte GetVrayShadows_TransparentShadows();
        float GetVrayShadows_Bias();
        byte GetVrayShadows_AreaShadow();
        int GetVrayShadows_AreaShadowType();
        float GetVrayShadows_USize();
        float GetVrayShadows_VSize();
        float GetVrayShadows_WSize();
        int GetVrayShadows_Subdivs();
    }
}
