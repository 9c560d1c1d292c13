/*
 * Wraps one material object that lives inside the native VisionAPI library and is addressed
 * through an opaque IntPtr handle held in m_MaterialId. Nearly every public accessor forwards to
 * the extern entry point of the same name and passes that handle first. Text values such as the
 * name, texture paths and template type cross as a FILEINFO struct in an unmanaged block. Colours,
 * sizes, UV scales and offsets cross as FVector4, FVector or FVector2D blocks, while floats, ints
 * and bytes pass by value. Callers construct, set or read properties in any order, then call
 * Destroy once; nothing calls it automatically, because the class has no finalizer and no Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
    /// <summary>
    /// The only state is the handle. Two CppMaterial objects built from the same IntPtr, or two
    /// references to one object, therefore read and write the same native material.
    /// </summary>
    public class CppMaterial
    {
    /// <summary>
    /// Returns a new handle. It is called only from the parameterless constructor, and the handle
    /// it returns becomes the id argument of every other import in this class.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "CreateMaterialInstance")]
        private static extern IntPtr CreateMaterialInstance();



    /// <summary>
    /// Called only from Destroy, with whatever handle m_MaterialId holds, whether this instance
    /// created it or received it through the IntPtr constructor.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "DestroyMaterialInstance")]
        private static extern void DestroyMaterialInstance(IntPtr id);
        
        
    /// <summary>
    /// For this and the other FILEINFO imports, the second argument points at an unmanaged block
    /// sized for FILEINFO. The Get wrappers read the block back after the call and the Set wrappers
    /// fill it before, so the managed and native layouts of FILEINFO must agree byte for byte.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetMaterialName")]
        private static extern void GetMaterialName(IntPtr id, IntPtr info);
        
        
    /// <summary>
    /// Write direction of the name pair: the wrapper has already copied a FILEINFO into the block
    /// before this entry point sees it.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetMaterialName")]
        private static extern void SetMaterialName(IntPtr id, IntPtr info);
        
        
    /// <summary>
    /// Each texture slot (emissive, diffuse, specular, mask, normal, gloss, refract gloss) has a
    /// Set and a Get import with the same (handle, FILEINFO block) signature. The wrappers below
    /// therefore differ only in the entry point they call.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetEmissiveTexture")]
        private static extern void SetEmissiveTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetEmissiveTexture")]
        private static extern void GetEmissiveTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetDiffuseTexture")]
        private static extern void SetDiffuseTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetDiffuseTexture")]
        private static extern void GetDiffuseTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSpecularTexture")]
        private static extern void SetSpecularTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSpecularTexture")]
        private static extern void GetSpecularTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetMaskTexture")]
        private static extern void SetMaskTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetMaskTexture")]
        private static extern void GetMaskTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetNormalTexture")]
        private static extern void SetNormalTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetNormalTexture")]
        private static extern void GetNormalTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetGlossTexture")]
        private static extern void SetGlossTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetGlossTexture")]
        private static extern void GetGlossTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetRefractGlossTexture")]
        private static extern void SetRefractGlossTexture(IntPtr id, IntPtr info);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetRefractGlossTexture")]
        private static extern void GetRefractGlossTexture(IntPtr id, IntPtr info);
        
        
    /// <summary>
    /// Shares the FILEINFO block signature of the texture getters but has no matching Set import,
    /// so the template type can be read but not changed from this class.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetTemplateType")]
        private static extern void GetTemplateType(IntPtr id, IntPtr info);



    // ================================================================
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSpecularColor")]
        private static extern void SetSpecularColor(IntPtr id, IntPtr color);
        
        
    /// <summary>
    /// The signatures do not fix the size of colour blocks; the managed struct that each wrapper
    /// passes does. Specular and transmission use FVector4, while subsurface scatte, diffuse and
    /// emissive use FVector, so each entry point must expect exactly the struct its wrapper hands
    /// over.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSpecularColor")]
        private static extern void GetSpecularColor(IntPtr id, IntPtr color);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetTransmissionColor")]
        private static extern void SetTransmissionColor(IntPtr id, IntPtr color);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetTransmissionColor")]
        private static extern void GetTransmissionColor(IntPtr id, IntPtr color);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSubSurfaceScatteColor")]
        private static extern void SetSubSurfaceScatteColor(IntPtr id, IntPtr color);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSubSurfaceScatteColor")]
        private static extern void GetSubSurfaceScatteColor(IntPtr id, IntPtr color);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetDiffuseColor")]
        private static extern void SetDiffuseColor(IntPtr id, IntPtr color);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetDiffuseColor")]
        private static extern void GetDiffuseColor(IntPtr id, IntPtr color);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetEmissiveColor")]
        private static extern void SetEmissiveColor(IntPtr id, IntPtr color);
        
        
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetEmissiveColor")]
        private static extern void GetEmissiveColor(IntPtr id, IntPtr color);



    // ================================================================
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetEmissiveSize")]
        private static extern void SetEmissiveSize(IntPtr id, IntPtr size);
    /// <summary>
    /// The size, UV scale and UV offset imports all take a block holding one FVector2D. Sizes cover
    /// transmission but not mask, while the UV scale and offset lists cover mask but not
    /// transmission.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetEmissiveSize")]
        private static extern void GetEmissiveSize(IntPtr id, IntPtr size);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetDiffuseSize")]
        private static extern void SetDiffuseSize(IntPtr id, IntPtr size);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetDiffuseSize")]
        private static extern void GetDiffuseSize(IntPtr id, IntPtr size);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSpecularSize")]
        private static extern void SetSpecularSize(IntPtr id, IntPtr size);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSpecularSize")]
        private static extern void GetSpecularSize(IntPtr id, IntPtr size);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetTransmissionSize")]
        private static extern void SetTransmissionSize(IntPtr id, IntPtr size);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetTransmissionSize")]
        private static extern void GetTransmissionSize(IntPtr id, IntPtr size);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetNormalSize")]
        private static extern void SetNormalSize(IntPtr id, IntPtr size);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetNormalSize")]
        private static extern void GetNormalSize(IntPtr id, IntPtr size);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetGlossSize")]
        private static extern void SetGlossSize(IntPtr id, IntPtr size);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetGlossSize")]
        private static extern void GetGlossSize(IntPtr id, IntPtr size);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetRefractGlossSize")]
        private static extern void SetRefractGlossSize(IntPtr id, IntPtr size);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetRefractGlossSize")]
        private static extern void GetRefractGlossSize(IntPtr id, IntPtr size);



    // ================================================================
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetDiffuseTextureUVScale")]
        private static extern void SetDiffuseTextureUVScale(IntPtr id, IntPtr scale);
    /// <summary>
    /// The UV scale imports come in Set/Get pairs for the same seven slots as the UV offset imports
    /// further down.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetDiffuseTextureUVScale")]
        private static extern void GetDiffuseTextureUVScale(IntPtr id, IntPtr scale);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetEmissiveTextureUVScale")]
        private static extern void SetEmissiveTextureUVScale(IntPtr id, IntPtr scale);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetEmissiveTextureUVScale")]
        private static extern void GetEmissiveTextureUVScale(IntPtr id, IntPtr scale);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetMaskTextureUVScale")]
        private static extern void SetMaskTextureUVScale(IntPtr id, IntPtr scale);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetMaskTextureUVScale")]
        private static extern void GetMaskTextureUVScale(IntPtr id, IntPtr scale);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetNormalTextureUVScale")]
        private static extern void SetNormalTextureUVScale(IntPtr id, IntPtr scale);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetNormalTextureUVScale")]
        private static extern void GetNormalTextureUVScale(IntPtr id, IntPtr scale);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSpecularTextureUVScale")]
        private static extern void SetSpecularTextureUVScale(IntPtr id, IntPtr scale);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSpecularTextureUVScale")]
        private static extern void GetSpecularTextureUVScale(IntPtr id, IntPtr scale);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetGlossTextureUVScale")]
        private static extern void SetGlossTextureUVScale(IntPtr id, IntPtr scale);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetGlossTextureUVScale")]
        private static extern void GetGlossTextureUVScale(IntPtr id, IntPtr scale);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetRefractGlossTextureUVScale")]
        private static extern void SetRefractGlossTextureUVScale(IntPtr id, IntPtr scale);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetRefractGlossTextureUVScale")]
        private static extern void GetRefractGlossTextureUVScale(IntPtr id, IntPtr scale);



    // ================================================================
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetDiffuseTextureUVOffset")]
        private static extern void SetDiffuseTextureUVOffset(IntPtr id, IntPtr offset);
    /// <summary>
    /// The offset pairs mirror the scale pairs one for one, so adding a slot to one list without
    /// the other leaves that slot with only scale or only offset.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetDiffuseTextureUVOffset")]
        private static extern void GetDiffuseTextureUVOffset(IntPtr id, IntPtr offset);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetEmissiveTextureUVOffset")]
        private static extern void SetEmissiveTextureUVOffset(IntPtr id, IntPtr offset);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetEmissiveTextureUVOffset")]
        private static extern void GetEmissiveTextureUVOffset(IntPtr id, IntPtr offset);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetMaskTextureUVOffset")]
        private static extern void SetMaskTextureUVOffset(IntPtr id, IntPtr offset);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetMaskTextureUVOffset")]
        private static extern void GetMaskTextureUVOffset(IntPtr id, IntPtr offset);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetNormalTextureUVOffset")]
        private static extern void SetNormalTextureUVOffset(IntPtr id, IntPtr offset);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetNormalTextureUVOffset")]
        private static extern void GetNormalTextureUVOffset(IntPtr id, IntPtr offset);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSpecularTextureUVOffset")]
        private static extern void SetSpecularTextureUVOffset(IntPtr id, IntPtr offset);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSpecularTextureUVOffset")]
        private static extern void GetSpecularTextureUVOffset(IntPtr id, IntPtr offset);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetGlossTextureUVOffset")]
        private static extern void SetGlossTextureUVOffset(IntPtr id, IntPtr offset);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetGlossTextureUVOffset")]
        private static extern void GetGlossTextureUVOffset(IntPtr id, IntPtr offset);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetRefractGlossTextureUVOffset")]
        private static extern void SetRefractGlossTextureUVOffset(IntPtr id, IntPtr offset);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetRefractGlossTextureUVOffset")]
        private static extern void GetRefractGlossTextureUVOffset(IntPtr id, IntPtr offset);



    // ================================================================
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetEmissiveBoost")]
        private static extern void SetEmissiveBoost(IntPtr id, float value);
    /// <summary>
    /// Scalar properties need no unmanaged block: the float goes in by value, and the getter's
    /// float is the native return value itself.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetEmissiveBoost")]
        private static extern float GetEmissiveBoost(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetDiffuseBoost")]
        private static extern void SetDiffuseBoost(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetDiffuseBoost")]
        private static extern float GetDiffuseBoost(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSpecularBoost")]
        private static extern void SetSpecularBoost(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSpecularBoost")]
        private static extern float GetSpecularBoost(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetNormalBoost")]
        private static extern void SetNormalBoost(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetNormalBoost")]
        private static extern float GetNormalBoost(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetReflectBoost")]
        private static extern void SetReflectBoost(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetReflectBoost")]
        private static extern float GetReflectBoost(IntPtr id);



    /// <summary>
    /// Same by-value float scheme as the boosts. The opacity mask clip value is one of the scalars
    /// that has both a setter and a getter below.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetOpacityMaskClipValue")]
        private static extern void SetOpacityMaskClipValue(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetOpacityMaskClipValue")]
        private static extern float GetOpacityMaskClipValue(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetROI")]
        private static extern void SetROI(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetROI")]
        private static extern float GetROI(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetGloss")]
        private static extern void SetGloss(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetGloss")]
        private static extern float GetGloss(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetInnerGloss")]
        private static extern void SetInnerGloss(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetInnerGloss")]
        private static extern float GetInnerGloss(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetHilightGloss")]
        private static extern void SetHilightGloss(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetHilightGloss")]
        private static extern float GetHilightGloss(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetDiffuseBrightnessFallOffEnd")]
        private static extern void SetDiffuseBrightnessFallOffEnd(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetDiffuseBrightnessFallOffEnd")]
        private static extern float GetDiffuseBrightnessFallOffEnd(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetDiffuseSaturationFallOffCoffe")]
        private static extern void SetDiffuseSaturationFallOffCoffe(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetDiffuseSaturationFallOffCoffe")]
        private static extern float GetDiffuseSaturationFallOffCoffe(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetTransmissionAlpha")]
        private static extern void SetTransmissionAlpha(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetTransmissionAlpha")]
        private static extern float GetTransmissionAlpha(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetFresnelPow")]
        private static extern void SetFresnelPow(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetFresnelPow")]
        private static extern float GetFresnelPow(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetEmissiveFresnel")]
        private static extern void SetEmissiveFresnel(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetEmissiveFresnel")]
        private static extern float GetEmissiveFresnel(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSubSurfaceScatteBound")]
        private static extern void SetSubSurfaceScatteBound(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSubSurfaceScatteBound")]
        private static extern float GetSubSurfaceScatteBound(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSubSurfaceScatteFallDownCoffe")]
        private static extern void SetSubSurfaceScatteFallDownCoffe(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSubSurfaceScatteFallDownCoffe")]
        private static extern float GetSubSurfaceScatteFallDownCoffe(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSubSurfaceScatteColorBrightness")]
        private static extern void SetSubSurfaceScatteColorBrightness(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSubSurfaceScatteColorBrightness")]
        private static extern float GetSubSurfaceScatteColorBrightness(IntPtr id);



    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetSubSurfaceScatteStrength")]
        private static extern void SetSubSurfaceScatteStrength(IntPtr id, float value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetSubSurfaceScatteStrength")]
        private static extern float GetSubSurfaceScatteStrength(IntPtr id);



    /// <summary>
    /// Blend mode crosses as a plain int with no enum here, so the meaning of each number is
    /// defined entirely on the native side.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetBlendMode")]
        private static extern void SetBlendMode(IntPtr id, int value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetBlendMode")]
        private static extern int GetBlendMode(IntPtr id);
    #region Bool
    /// <summary>
    /// These flags use byte rather than bool. A byte crosses as exactly one byte, whereas a bool
    /// parameter under default P/Invoke marshaling becomes a four-byte value. Nothing here maps
    /// true or false, so callers choose the byte values themselves.
    /// </summary>
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetFresnelSwitch")]
        private static extern void SetFresnelSwitch(IntPtr id, byte value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetFresnelSwitch")]
        private static extern byte GetFresnelSwitch(IntPtr id);

    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetTwoSided")]
        private static extern void SetTwoSided(IntPtr id, byte value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetTwoSided")]
        private static extern byte GetTwoSided(IntPtr id);

    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetVisibilityForCamera")]
        private static extern void SetVisibilityForCamera(IntPtr id, byte value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetVisibilityForCamera")]
        private static extern byte GetVisibilityForCamera(IntPtr id);

    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SetVisibilityForLight")]
        private static extern void SetVisibilityForLight(IntPtr id, byte value);
    [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "GetVisibilityForLight")]
        private static extern byte GetVisibilityForLight(IntPtr id);
    #endregion





        /// <summary>
        /// Handle shared by every accessor. Both constructors overwrite the IntPtr.Zero
        /// initializer, so zero is held only when CreateMaterialInstance returns it or a caller
        /// passes it in.
        /// </summary>
        private IntPtr m_MaterialId = IntPtr.Zero;

        /// <summary>
        /// Creates and owns a fresh native instance. Pair it with exactly one later call to
        /// Destroy.
        /// </summary>
        public CppMaterial()
        {
            m_MaterialId = CreateMaterialInstance();
        }

        /// <summary>
        /// Adopts an existing handle without creating or checking anything, for example one
        /// obtained from GetInPtr on another wrapper. Destroy on this wrapper releases that same
        /// native instance, so only one of the wrappers sharing a handle may call it.
        /// </summary>
        public CppMaterial(IntPtr MatId)
        {
            m_MaterialId = MatId;
        }



        /// <summary>
        /// Returns the same value on every call, since m_MaterialId is assigned only in the
        /// constructors. That makes it suitable for building a second wrapper through the IntPtr
        /// constructor.
        /// </summary>
        public IntPtr GetInPtr()
        {
            return m_MaterialId;
        }

        /// <summary>
        /// Returns the error code that represents the current state/outcome of the class engine.
        /// </summary>
        public int GetErrorCode()
        {
            // Delegated to DataUtilsWrapper with this handle, not to an import declared in this
            // class.
            return DataUtilsWrapper.GetErrorCode(m_MaterialId);
        }

        /// <summary>
        /// Must call this function when you are completely done with the class and want to deallocate all its resources.  After calling this, you should no longer
        /// try using the class as the underlying memory probably no-longer exists.
        /// </summary>
        public void Destroy()
        {
            DestroyMaterialInstance(m_MaterialId);
        }



    /// <summary>
    /// Reads the name in four steps. It allocates an unmanaged block the size of FILEINFO and lets
    /// the native side fill it. It then copies the block back into a managed FILEINFO with
    /// PtrToStructure, releases marshaler-owned fields in the block, and turns the copy into a
    /// string with GetPath.
    /// </summary>
    public string GetMaterialName()
    {
        // tmp only supplies the block size here. It is never written into the block, so the bytes
        // the native call writes are the only meaningful contents.
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetMaterialName(m_MaterialId, ptr);
        // PtrToStructure builds a new FILEINFO from the block and replaces tmp, so the defaults
        // from DefaultConstruct play no part in the result.
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        // This runs after the copy, so the managed FILEINFO already holds its data before the
        // marshaler releases any memory that fields inside the block point to.
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }

    /// <summary>
    /// Name setter. The name is stored as given, as the texture paths are.
    /// </summary>
    public void SetMaterialName(string MatName)
    {
        // Write direction of the same scheme: InitFromString fills a managed FILEINFO from the
        // text, and that struct is then copied into a fresh unmanaged block for the native call.
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        tmp.InitFromString(MatName);
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        // fDeleteOld is false because the block was just allocated and holds no earlier structure
        // whose fields could be released.
        Marshal.StructureToPtr(tmp, ptr, false);
        // The block is not read back afterwards; the native call is its only consumer.
        SetMaterialName(m_MaterialId, ptr);
    }
    
    


    
    /// <summary>
    /// Follows SetMaterialName step for step; only the native entry point differs.
    /// </summary>
    public void SetEmissiveTexture(string name)
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        // The path is stored as given, the same way as the material name.
        tmp.InitFromString(name);
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        Marshal.StructureToPtr(tmp, ptr, false);
        SetEmissiveTexture(m_MaterialId, ptr);
    }
    /// <summary>
    /// Same read sequence as GetMaterialName. A path set through SetEmissiveTexture comes back
    /// through InitFromString and then GetPath, so whether the returned string equals the one set
    /// depends on those two FILEINFO methods as well as on what the native side stores.
    /// </summary>
    public string GetEmissiveTexture()
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetEmissiveTexture(m_MaterialId, ptr);
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }



    
    /// <summary>
    /// Diffuse slot, written with the same FILEINFO sequence as the emissive setter.
    /// </summary>
    public void SetDiffuseTexture(string name)
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        tmp.InitFromString(name);
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        Marshal.StructureToPtr(tmp, ptr, false);
        SetDiffuseTexture(m_MaterialId, ptr);
    }
    /// <summary>
    /// Reads the diffuse path. As in GetMaterialName, only the native call fills the block.
    /// </summary>
    public string GetDiffuseTexture()
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetDiffuseTexture(m_MaterialId, ptr);
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }



    
    /// <summary>
    /// Specular slot write. The text reaches native code only in the FILEINFO layout that
    /// InitFromString produces.
    /// </summary>
    public void SetSpecularTexture(string name)
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        tmp.InitFromString(name);
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        Marshal.StructureToPtr(tmp, ptr, false);
        SetSpecularTexture(m_MaterialId, ptr);
    }
    /// <summary>
    /// Specular read. The result is the GetPath form of the copied FILEINFO, not the raw block.
    /// </summary>
    public string GetSpecularTexture()
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetSpecularTexture(m_MaterialId, ptr);
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }



    
    /// <summary>
    /// Mask slot write. The mask texture also has UV scale and offset accessors further down, but
    /// it has no size accessors.
    /// </summary>
    public void SetMaskTexture(string name)
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        tmp.InitFromString(name);
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        Marshal.StructureToPtr(tmp, ptr, false);
        SetMaskTexture(m_MaterialId, ptr);
    }
    /// <summary>
    /// Mask read, using the same allocate, fill, copy and release order as the other texture
    /// getters.
    /// </summary>
    public string GetMaskTexture()
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetMaskTexture(m_MaterialId, ptr);
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }



    
    /// <summary>
    /// Normal slot write, with the same FILEINFO sequence as the other texture setters.
    /// </summary>
    public void SetNormalTexture(string name)
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        tmp.InitFromString(name);
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        Marshal.StructureToPtr(tmp, ptr, false);
        SetNormalTexture(m_MaterialId, ptr);
    }
    /// <summary>
    /// Normal read. DestroyStructure again follows PtrToStructure, so the string is taken before
    /// the block's fields are released.
    /// </summary>
    public string GetNormalTexture()
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetNormalTexture(m_MaterialId, ptr);
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }



    
    /// <summary>
    /// Gloss slot write. Do not confuse it with SetGloss below, which sets a float rather than a
    /// texture path.
    /// </summary>
    public void SetGlossTexture(string name)
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        tmp.InitFromString(name);
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        Marshal.StructureToPtr(tmp, ptr, false);
        SetGlossTexture(m_MaterialId, ptr);
    }
    /// <summary>
    /// Gloss texture read; a separate value from the scalar returned by GetGloss.
    /// </summary>
    public string GetGlossTexture()
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetGlossTexture(m_MaterialId, ptr);
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }



    
    /// <summary>
    /// Refract gloss slot write, the last of the seven texture setters.
    /// </summary>
    public void SetRefractGlossTexture(string name)
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        tmp.InitFromString(name);
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        Marshal.StructureToPtr(tmp, ptr, false);
        SetRefractGlossTexture(m_MaterialId, ptr);
    }
    /// <summary>
    /// Refract gloss read, with the same sequence as the other texture getters.
    /// </summary>
    public string GetRefractGlossTexture()
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetRefractGlossTexture(m_MaterialId, ptr);
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }



    /// <summary>
    /// Read-only accessor. It reuses the FILEINFO block and GetPath even though the value is a
    /// template type rather than a texture path, so the returned text is whatever the native call
    /// writes in that layout.
    /// </summary>
    public string GetTemplateType()
    {
        FILEINFO tmp = FILEINFO.DefaultConstruct();
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(tmp));
        GetTemplateType(m_MaterialId, ptr);
        tmp = (FILEINFO)Marshal.PtrToStructure(ptr, typeof(FILEINFO));
        Marshal.DestroyStructure(ptr, typeof(FILEINFO));
        return tmp.GetPath();
    }



    // ================================================================

    public void SetSpecularColor(FVector4 color)
    {
        // Colour setter: StaticFuncs.InitIntPtrFromStruct receives ptr by reference together with
        // the colour, and the resulting ptr is what the native call reads. Unlike the size setters
        // further down, this method does no AllocHGlobal of its own.
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, color);
        SetSpecularColor(m_MaterialId, ptr);
    }
    public FVector4 GetSpecularColor()
    {
        // A default FVector4 goes through the same helper so that ptr refers to a block for
        // FVector4. The native call writes into that block, and PtrToStructure reads it back as
        // the result.
        FVector4 tmp = new FVector4();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetSpecularColor(m_MaterialId, ptr);
        // The result is a fresh copy from the block, so changing it later has no effect on the
        // material until it is passed to SetSpecularColor.
        return (FVector4)Marshal.PtrToStructure(ptr, typeof(FVector4));
    }

    
    
    public void SetTransmissionColor(FVector4 color)
    {
        // Transmission colour is an FVector4 like specular, so it uses the same helper with the
        // same struct.
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, color);
        SetTransmissionColor(m_MaterialId, ptr);
    }
    public FVector4 GetTransmissionColor()
    {
        // Same read sequence as GetSpecularColor, applied to the transmission entry point.
        FVector4 tmp = new FVector4();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetTransmissionColor(m_MaterialId, ptr);
        return (FVector4)Marshal.PtrToStructure(ptr, typeof(FVector4));
    }

    
    
    public void SetSubSurfaceScatteColor(FVector color)
    {
        // Subsurface scatte colour uses FVector, not FVector4, so the block here is sized for
        // FVector.
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, color);
        SetSubSurfaceScatteColor(m_MaterialId, ptr);
    }
    public FVector GetSubSurfaceScatteColor()
    {
        // Seeds the helper with a default FVector so that the block size matches what
        // PtrToStructure reads back.
        FVector tmp = new FVector();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetSubSurfaceScatteColor(m_MaterialId, ptr);
        return (FVector)Marshal.PtrToStructure(ptr, typeof(FVector));
    }

    
    
    public void SetDiffuseColor(FVector color)
    {
        // Diffuse colour setter, also FVector-based; it uses the same helper as the other colour
        // setters.
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, color);
        SetDiffuseColor(m_MaterialId, ptr);
    }
    public FVector GetDiffuseColor()
    {
        // Diffuse colour read, with the same FVector sequence as the subsurface scatte getter.
        FVector tmp = new FVector();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetDiffuseColor(m_MaterialId, ptr);
        return (FVector)Marshal.PtrToStructure(ptr, typeof(FVector));
    }

    
    
    public void SetEmissiveColor(FVector color)
    {
        // Emissive colour setter, the last FVector colour.
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, color);
        SetEmissiveColor(m_MaterialId, ptr);
    }
    public FVector GetEmissiveColor()
    {
        // Emissive colour read. The result is a copy, as with the other colour getters.
        FVector tmp = new FVector();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetEmissiveColor(m_MaterialId, ptr);
        return (FVector)Marshal.PtrToStructure(ptr, typeof(FVector));
    }



    // ================================================================

    public FVector2D GetEmissiveSize()
    {
        // Size getters pass a default FVector2D through StaticFuncs.InitIntPtrFromStruct, as the
        // colour getters do, whereas the size setters further down allocate their block
        // themselves.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetEmissiveSize(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetDiffuseSize()
    {
        // Diffuse size read, with the same FVector2D sequence as the emissive size.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetDiffuseSize(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetSpecularSize()
    {
        // Specular size read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetSpecularSize(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetTransmissionSize()
    {
        // Transmission size read. Transmission has a size but no UV scale or offset accessors.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetTransmissionSize(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetNormalSize()
    {
        // Normal size read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetNormalSize(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetGlossSize()
    {
        // Gloss size read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetGlossSize(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetRefractGlossSize()
    {
        // Refract gloss size read, the last of the seven size getters.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetRefractGlossSize(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }



    // ================================================================

    public FVector2D GetDiffuseTextureUVScale()
    {
        // UV scale getters follow the size getters exactly; only the entry point changes, and each
        // returns a copied FVector2D.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetDiffuseTextureUVScale(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetEmissiveTextureUVScale()
    {
        // Emissive UV scale read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetEmissiveTextureUVScale(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetMaskTextureUVScale()
    {
        // Mask UV scale read. The mask has UV accessors even though it has no size accessors.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetMaskTextureUVScale(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetNormalTextureUVScale()
    {
        // Normal UV scale read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetNormalTextureUVScale(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetSpecularTextureUVScale()
    {
        // Specular UV scale read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetSpecularTextureUVScale(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetGlossTextureUVScale()
    {
        // Gloss UV scale read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetGlossTextureUVScale(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetRefractGlossTextureUVScale()
    {
        // Refract gloss UV scale read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetRefractGlossTextureUVScale(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }



    // ================================================================

    public FVector2D GetDiffuseTextureUVOffset()
    {
        // UV offset getters use the same FVector2D read sequence as the UV scale getters, so a
        // value set through the matching offset setter comes back here as a copy.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetDiffuseTextureUVOffset(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetEmissiveTextureUVOffset()
    {
        // Emissive UV offset read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetEmissiveTextureUVOffset(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetMaskTextureUVOffset()
    {
        // Mask UV offset read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetMaskTextureUVOffset(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetNormalTextureUVOffset()
    {
        // Normal UV offset read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetNormalTextureUVOffset(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetSpecularTextureUVOffset()
    {
        // Specular UV offset read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetSpecularTextureUVOffset(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetGlossTextureUVOffset()
    {
        // Gloss UV offset read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetGlossTextureUVOffset(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }
    public FVector2D GetRefractGlossTextureUVOffset()
    {
        // Refract gloss UV offset read.
        FVector2D tmp = new FVector2D();
        IntPtr ptr = IntPtr.Zero;
        StaticFuncs.InitIntPtrFromStruct(ref ptr, tmp);
        GetRefractGlossTextureUVOffset(m_MaterialId, ptr);
        return (FVector2D)Marshal.PtrToStructure(ptr, typeof(FVector2D));
    }



    // ================================================================
    
    public float GetEmissiveBoost()
    {
        // Scalar getters return the native float directly, with no block and no copy step.
        return GetEmissiveBoost(m_MaterialId);
    }

    public float GetDiffuseBoost()
    {
        // Diffuse boost read, returned as the native side reports it.
        return GetDiffuseBoost(m_MaterialId);
    }

    public float GetSpecularBoost()
    {
        return GetSpecularBoost(m_MaterialId);
    }

    public float GetNormalBoost()
    {
        return GetNormalBoost(m_MaterialId);
    }

    public float GetReflectBoost()
    {
        return GetReflectBoost(m_MaterialId);
    }

    public float GetOpacityMaskClipValue()
    {
        // The clip value comes back unchanged; nothing here compares it against any range.
        return GetOpacityMaskClipValue(m_MaterialId);
    }

    public float GetROI()
    {
        // Returned as is. This float pairs with SetROI further down.
        return GetROI(m_MaterialId);
    }

    public float GetGloss()
    {
        // Scalar gloss, independent of the gloss texture path returned by GetGlossTexture.
        return GetGloss(m_MaterialId);
    }

    public float GetInnerGloss()
    {
        return GetInnerGloss(m_MaterialId);
    }

    public float GetHilightGloss()
    {
        return GetHilightGloss(m_MaterialId);
    }

    public float GetDiffuseBrightnessFallOffEnd()
    {
        // The remaining float getters follow the same direct-return pattern; the odd spellings in
        // their names match the native entry points exactly and must stay that way for lookup to
        // succeed.
        return GetDiffuseBrightnessFallOffEnd(m_MaterialId);
    }

    public float GetDiffuseSaturationFallOffCoffe()
    {
        return GetDiffuseSaturationFallOffCoffe(m_MaterialId);
    }

    public float GetTransmissionAlpha()
    {
        // Transmission alpha is a separate float from the alpha component of the FVector4
        // transmission colour.
        return GetTransmissionAlpha(m_MaterialId);
    }

    public float GetFresnelPow()
    {
        return GetFresnelPow(m_MaterialId);
    }

    public float GetEmissiveFresnel()
    {
        return GetEmissiveFresnel(m_MaterialId);
    }

    public float GetSubSurfaceScatteBound()
    {
        // Subsurface scatte bound, returned directly like the other scalars.
        return GetSubSurfaceScatteBound(m_MaterialId);
    }

    public float GetSubSurfaceScatteFallDownCoffe()
    {
        return GetSubSurfaceScatteFallDownCoffe(m_MaterialId);
    }

    public float GetSubSurfaceScatteColorBrightness()
    {
        return GetSubSurfaceScatteColorBrightness(m_MaterialId);
    }

    public float GetSubSurfaceScatteStrength()
    {
        return GetSubSurfaceScatteStrength(m_MaterialId);
    }

    /// <summary>
    /// Returns the raw int; mapping it to a mode name is left to callers.
    /// </summary>
    public int GetBlendMode()
    {
        return GetBlendMode(m_MaterialId);
    }

    /// <summary>
    /// Returns the raw byte the native side gives, unconverted, in line with the byte-based flag
    /// imports.
    /// </summary>
    public byte GetFresnelSwitch()
    {
        return GetFresnelSwitch(m_MaterialId);
    }


    // ================================================================

    public void SetEmissiveSize(FVector2D size)
    {
        // Size setters allocate a block of Marshal.SizeOf(size) bytes and copy the FVector2D into
        // it directly, rather than going through StaticFuncs as the getters do.
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(size));
        Marshal.StructureToPtr(size, ptr, true);
        // The native call then reads the two-component block that was just written.
        SetEmissiveSize(m_MaterialId, ptr);
    }
    public void SetDiffuseSize(FVector2D size)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(size));
        Marshal.StructureToPtr(size, ptr, true);
        // Diffuse size write; same allocate-and-copy sequence as the emissive size.
        SetDiffuseSize(m_MaterialId, ptr);
    }
    public void SetSpecularSize(FVector2D size)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(size));
        Marshal.StructureToPtr(size, ptr, true);
        SetSpecularSize(m_MaterialId, ptr);
    }
    public void SetTransmissionSize(FVector2D size)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(size));
        Marshal.StructureToPtr(size, ptr, true);
        // Transmission size write. Its counterpart is GetTransmissionSize above.
        SetTransmissionSize(m_MaterialId, ptr);
    }
    public void SetNormalSize(FVector2D size)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(size));
        Marshal.StructureToPtr(size, ptr, true);
        SetNormalSize(m_MaterialId, ptr);
    }
    public void SetGlossSize(FVector2D size)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(size));
        Marshal.StructureToPtr(size, ptr, true);
        SetGlossSize(m_MaterialId, ptr);
    }
    public void SetRefractGlossSize(FVector2D size)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(size));
        Marshal.StructureToPtr(size, ptr, true);
        // Refract gloss size write, the last of the seven size setters.
        SetRefractGlossSize(m_MaterialId, ptr);
    }



    // ================================================================

    public void SetDiffuseTextureUVScale(FVector2D scale)
    {
        // UV scale setters use the same allocate-and-copy sequence as the size setters, one per UV
        // scale import.
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(scale));
        Marshal.StructureToPtr(scale, ptr, true);
        SetDiffuseTextureUVScale(m_MaterialId, ptr);
    }
    public void SetEmissiveTextureUVScale(FVector2D scale)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(scale));
        Marshal.StructureToPtr(scale, ptr, true);
        SetEmissiveTextureUVScale(m_MaterialId, ptr);
    }
    public void SetMaskTextureUVScale(FVector2D scale)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(scale));
        Marshal.StructureToPtr(scale, ptr, true);
        // Mask UV scale write. It pairs with GetMaskTextureUVScale above.
        SetMaskTextureUVScale(m_MaterialId, ptr);
    }
    public void SetNormalTextureUVScale(FVector2D scale)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(scale));
        Marshal.StructureToPtr(scale, ptr, true);
        SetNormalTextureUVScale(m_MaterialId, ptr);
    }
    public void SetSpecularTextureUVScale(FVector2D scale)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(scale));
        Marshal.StructureToPtr(scale, ptr, true);
        SetSpecularTextureUVScale(m_MaterialId, ptr);
    }
    public void SetGlossTextureUVScale(FVector2D scale)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(scale));
        Marshal.StructureToPtr(scale, ptr, true);
        SetGlossTextureUVScale(m_MaterialId, ptr);
    }
    public void SetRefractGlossTextureUVScale(FVector2D scale)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(scale));
        Marshal.StructureToPtr(scale, ptr, true);
        // Refract gloss UV scale write.
        SetRefractGlossTextureUVScale(m_MaterialId, ptr);
    }



    // ================================================================

    public void SetDiffuseTextureUVOffset(FVector2D offset)
    {
        // UV offset setters repeat the size-setter sequence with the offset entry points.
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(offset));
        Marshal.StructureToPtr(offset, ptr, true);
        SetDiffuseTextureUVOffset(m_MaterialId, ptr);
    }
    public void SetEmissiveTextureUVOffset(FVector2D offset)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(offset));
        Marshal.StructureToPtr(offset, ptr, true);
        SetEmissiveTextureUVOffset(m_MaterialId, ptr);
    }
    public void SetMaskTextureUVOffset(FVector2D offset)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(offset));
        Marshal.StructureToPtr(offset, ptr, true);
        // Mask UV offset write.
        SetMaskTextureUVOffset(m_MaterialId, ptr);
    }
    public void SetNormalTextureUVOffset(FVector2D offset)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(offset));
        Marshal.StructureToPtr(offset, ptr, true);
        SetNormalTextureUVOffset(m_MaterialId, ptr);
    }
    public void SetSpecularTextureUVOffset(FVector2D offset)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(offset));
        Marshal.StructureToPtr(offset, ptr, true);
        SetSpecularTextureUVOffset(m_MaterialId, ptr);
    }
    public void SetGlossTextureUVOffset(FVector2D offset)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(offset));
        Marshal.StructureToPtr(offset, ptr, true);
        SetGlossTextureUVOffset(m_MaterialId, ptr);
    }
    public void SetRefractGlossTextureUVOffset(FVector2D offset)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(offset));
        Marshal.StructureToPtr(offset, ptr, true);
        // Refract gloss UV offset write, the last of the FVector2D setters.
        SetRefractGlossTextureUVOffset(m_MaterialId, ptr);
    }



    // ================================================================

    public void SetEmissiveBoost(float value)
    {
        // Forwards the float unchanged. No range check or clamping happens here, so values such as
        // negative numbers or NaN reach the native side as given.
        SetEmissiveBoost(m_MaterialId, value);
    }

    public void SetDiffuseBoost(float value)
    {
        SetDiffuseBoost(m_MaterialId, value);
    }

    public void SetSpecularBoost(float value)
    {
        SetSpecularBoost(m_MaterialId, value);
    }

    public void SetNormalBoost(float value)
    {
        SetNormalBoost(m_MaterialId, value);
    }

    public void SetReflectBoost(float value)
    {
        SetReflectBoost(m_MaterialId, value);
    }

    public void SetOpacityMaskClipValue(float value)
    {
        // The clip value is passed through without validation, as with every other float setter.
        SetOpacityMaskClipValue(m_MaterialId, value);
    }

    public void SetGloss(float value)
    {
        // Sets the scalar gloss, not the gloss texture path.
        SetGloss(m_MaterialId, value);
    }

    public void SetROI(float value)
    {
        // Forwards the float as is to the SetROI entry point.
        SetROI(m_MaterialId, value);
    }

    public void SetInnerGloss(float value)
    {
        SetInnerGloss(m_MaterialId, value);
    }

    public void SetHilightGloss(float value)
    {
        SetHilightGloss(m_MaterialId, value);
    }

    public void SetDiffuseBrightnessFallOffEnd(float value)
    {
        // Passed through unchanged; how the value is used is decided on the native side.
        SetDiffuseBrightnessFallOffEnd(m_MaterialId, value);
    }

    public void SetDiffuseSaturationFallOffCoffe(float value)
    {
        SetDiffuseSaturationFallOffCoffe(m_MaterialId, value);
    }

    public void SetTransmissionAlpha(float value)
    {
        // Sets the scalar transmission alpha, which is separate from the FVector4 transmission
        // colour.
        SetTransmissionAlpha(m_MaterialId, value);
    }

    public void SetFresnelPow(float value)
    {
        SetFresnelPow(m_MaterialId, value);
    }

    public void SetEmissiveFresnel(float value)
    {
        SetEmissiveFresnel(m_MaterialId, value);
    }

    public void SetSubSurfaceScatteBound(float value)
    {
        // The subsurface scatte floats are each forwarded unchanged to the entry point of the same
        // name.
        SetSubSurfaceScatteBound(m_MaterialId, value);
    }

    public void SetSubSurfaceScatteFallDownCoffe(float value)
    {
        SetSubSurfaceScatteFallDownCoffe(m_MaterialId, value);
    }

    public void SetSubSurfaceScatteColorBrightness(float value)
    {
        SetSubSurfaceScatteColorBrightness(m_MaterialId, value);
    }

    public void SetSubSurfaceScatteStrength(float value)
    {
        SetSubSurfaceScatteStrength(m_MaterialId, value);
    }

    /// <summary>
    /// Any int is forwarded; nothing here restricts it to known modes.
    /// </summary>
    public void SetBlendMode(int value)
    {
        SetBlendMode(m_MaterialId, value);
    }

    /// <summary>
    /// The byte is forwarded as is. It pairs with GetFresnelSwitch above, and any byte value
    /// reaches the native side.
    /// </summary>
    public void SetFresnelSwitch(byte value)
    {
        SetFresnelSwitch(m_MaterialId, value);
    }

    /// <summary>
    /// Two-sided flag write. As with the other flags, the caller decides which byte values to use.
    /// </summary>
    public void SetTwoSided(byte value)
    {
        SetTwoSided(m_MaterialId, value);
    }

    public byte GetTwoSided()
    {
        // Returns the raw byte from the native side.
        return GetTwoSided(m_MaterialId);
    }
    public void SetVisibilityForCamera(byte value)
    {
        // Camera visibility flag, forwarded unchanged as a single byte.
        SetVisibilityForCamera(m_MaterialId, value);
    }

    public byte GetVisibilityForCamera()
    {
        // Reads the camera visibility byte with no conversion.
        return GetVisibilityForCamera(m_MaterialId);
    }
    public void SetVisibilityForLight(byte value)
    {
        // Light visibility flag, forwarded unchanged as a single byte.
        SetVisibilityForLight(m_MaterialId, value);
    }

    public byte GetVisibilityForLight()
    {
        // Reads the light visibility byte with no conversion.
        return GetVisibilityForLight(m_MaterialId);
    }
}
}
