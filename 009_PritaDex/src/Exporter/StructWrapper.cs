/*
 * Declares fixed-layout value types that carry material data, per-model and per-scene material
 * references, and light settings across native interop. Every struct uses sequential layout with
 * Pack = 1, so fields sit back to back in declaration order with no padding, and that order is the
 * binary layout. Flags are bytes, and exclusion lists travel as a count plus a raw pointer.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// enum TextureType
    /// {
    ///     ETT_Emissive,
    ///     ETT_Diffuse,
    ///     ETT_Specular,
    ///     ETT_Mask,
    ///     ETT_Normal,
    ///     ETT_Gloss,
    ///     ETT_RefractGloss,
    ///     ETT_Max
    /// }
    /// </summary>
    public enum TextureType
    {
        /// <summary>
        /// Values count up from 0 in declaration order, so ETT_Max is 7, one past ETT_RefractGloss.
        /// </summary>
        ETT_Emissive,
        ETT_Diffuse,
        ETT_Specular,
        ETT_Mask,
        ETT_Normal,
        ETT_Gloss,
        ETT_RefractGloss,
        ETT_Max
    }

    /// <summary>
    /// Pack = 1 removes all alignment padding, so each field's offset is the sum of the sizes
    /// before it. Reordering fields or changing a field's type shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MATFILE
    {
        /// <summary>
        /// The file reference comes first and the material body follows directly after it.
        /// </summary>
        public FILEINFO file;
        public MATINFO material;
    }

    /// <summary>
    /// struct MATINFO
    /// {
    ///     FILEINFO		EmissiveTexture, DiffuseTexture, SpecularTexture, MaskTexture;
	///     FILEINFO		NormalTexture, GlossTexture, RefractGlossTexture;
    ///
    ///     FVector			DiffuseColor, EmissiveColor;
    ///     FVector4		ReflectColor, TransmissionColor;
    ///
    ///     FVector2D		EmissiveSize, DiffuseSize, SpecularSize, TransmissionSize;
    ///     FVector2D		NormalSize, GlossSize, RefractGlossSize;
    ///     FVector2D		DiffuseTextureUVScale, EmissiveTextureUVScale, MaskTextureUVScale, NormalTextureUVScale;
    ///     FVector2D		SpecularTextureUVScale, GlossTextureUVScale, RefractGlossTextureUVScale;
    ///     FVector2D		DiffuseTextureUVOffset, EmissiveTextureUVOffset, MaskTextureUVOffset, NormalTextureUVOffset;
    ///     FVector2D		SpecularTextureUVOffset, GlossTextureUVOffset, RefractGlossTextureUVOffset;
    ///
    ///     float			EmissiveBoost, DiffuseBoost, SpecularBoost, OpacityMaskClipValue;
    ///     unsigned char	TwoSided;
    /// };
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MATINFO
    {
        /// <summary>
        /// The seven texture slots follow the same order as the TextureType members from
        /// ETT_Emissive through ETT_RefractGloss.
        /// </summary>
        public FILEINFO EmissiveTexture, DiffuseTexture, SpecularTexture, MaskTexture;
        public FILEINFO NormalTexture, GlossTexture, RefractGlossTexture;
        /// <summary>
        /// LightSetting sits between the texture slots and the colours, so every later field's
        /// offset depends on its size.
        /// </summary>
        public LIGHTSETTING LightSetting;

        public FVector DiffuseColor, EmissiveColor;
        /// <summary>
        /// Reflect and transmission colours use four components, while diffuse and emissive use
        /// three.
        /// </summary>
        public FVector4 ReflectColor, TransmissionColor;

        public FVector2D EmissiveSize, DiffuseSize, SpecularSize, TransmissionSize;
        public FVector2D NormalSize, GlossSize, RefractGlossSize;
        public FVector2D DiffuseTextureUVScale, EmissiveTextureUVScale, MaskTextureUVScale, NormalTextureUVScale;
        public FVector2D SpecularTextureUVScale, GlossTextureUVScale, RefractGlossTextureUVScale;
        public FVector2D DiffuseTextureUVOffset, EmissiveTextureUVOffset, MaskTextureUVOffset, NormalTextureUVOffset;
        public FVector2D SpecularTextureUVOffset, GlossTextureUVOffset, RefractGlossTextureUVOffset;

        public float EmissiveBoost, DiffuseBoost, SpecularBoost, OpacityMaskClipValue;
        /// <summary>
        /// As the last field with Pack = 1, this byte adds no trailing padding.
        /// </summary>
        public byte TwoSided;
    };

    /// <summary>
    /// struct MODELMATINFO
    /// {
    /// 	FILEINFO	MatFile;
    /// 	int			FirstIndex;
    /// 	int			NumTriangles;
    /// };
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MODELMATINFO
    {
        public FILEINFO MatFile;
        /// <summary>
        /// The two ints follow MatFile with no gap and pair the material file with a starting index
        /// and a triangle count.
        /// </summary>
        public int FirstIndex;
        public int NumTriangles;
    }

    /// <summary>
    /// struct SCENEMATINFO
    /// {
    ///     FILEINFO		MatFile;
    ///     int				ElementIndex;
    /// };
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SCENEMATINFO
    {
        public FILEINFO MatFile;
        /// <summary>
        /// Pairs the material file with a single element index instead of a triangle span.
        /// </summary>
        public int ElementIndex;
    }


    /// <summary>
    /// struct VRAYPOINTLIGHT
    /// {
    ///     FVector			Color, Position;
    ///     float			SphereSize ,LightBound,Brightness;
    /// 
    ///     float			Temperature,ShadowBias,Cutoff;
    ///     int				Subdivs,Units,ColorMode;
    ///     int				ExcludeNum;
    ///     const int*		ExcludeList;
    ///     unsigned char	IsCastShadows,IsDoubleSided,IsInvisible,IsNoDecay;
    ///     unsigned char	IsSkylightPortal,IsStoreWithIrradianceMap;
    ///     unsigned char	IsAffectDiffuse,IsAffectSpecular,IsAffectReflections;
    /// };
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VRAYPOINTLIGHT
    {
        public FVector Color, Position;
        public float SphereSize, LightBound, Brightness;
        public float Temperature, ShadowBias, Cutoff;
        public int Subdivs, Units, ColorMode;
        public int ExcludeNum;
        /// <summary>
        /// Only the pointer value is marshalled, not the ints it points to, so that memory must
        /// stay valid while native code reads it. IntPtr is 4 bytes in a 32-bit process and 8 in a
        /// 64-bit one, so the struct size differs between the two.
        /// </summary>
        public IntPtr ExcludeList;
        /// <summary>
        /// byte is used instead of bool because bool marshals by default as a 4-byte BOOL, which
        /// would not match these one-byte fields.
        /// </summary>
        public byte IsCastShadows, IsDoubleSided, IsInvisible, IsNoDecay;
        public byte IsSkylightPortal, IsStoreWithIrradianceMap;
        public byte IsAffectDiffuse, IsAffectSpecular, IsAffectReflections;
    };

    /// <summary>
    /// The attribute still applies to the struct even though a comment comes between them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    /// 面光
    public struct VRAYAREALIGHT
    {
        //面光照
        public FVector Color, Position, Dir, UDir, VDir;
        public float Brightness;
        public float UDirLength, VDirLength;

        //vray
        public float Temperature, ShadowBias, Cutoff;
        /// <summary>
        /// The V-Ray block matches VRAYPOINTLIGHT from Temperature through the flag bytes, but
        /// follows area geometry instead of sphere data.
        /// </summary>
        public int Subdivs, Units, ColorMode;

        /// <summary>
        /// 排除物体相关
        /// </summary>
        public int ExcludeNum;
        public IntPtr ExcludeList;

        /// <summary>
        /// 阴影相关
        /// </summary>
        public byte IsCastShadows, IsDoubleSided, IsInvisible, IsNoDecay;
        /// <summary>
        /// 影响
        /// </summary>
        public byte IsSkylightPortal, IsStoreWithIrradianceMap;
        public byte IsAffectDiffuse, IsAffectSpecular, IsAffectReflections;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    // 近似面光源
    public struct VRAYDIRECTIONLIHGT
    {
        // Light Info
        public FVector Color, Direction, Position;
        public float Brightness;
        public float SoftShadowAngel;

        /// <summary>
        /// Hotspot and FallOff come right after the soft shadow angle and before the V-Ray shadow
        /// floats.
        /// </summary>
        public float Hotspot, FallOff;
        //vray
        public float VrayShadows_Bias,VrayShadows_USize, VrayShadows_VSize, VrayShadows_WSize;
        public int ShadowGenerator;
        public int ConeShape;

        /// <summary>
        /// 排除物体相关
        /// </summary>
        public int ExcludeNum;
        /// <summary>
        /// These two ints sit between ExcludeNum and ExcludeList, so the count and its pointer are
        /// not adjacent.
        /// </summary>
        public int VrayShadows_AreaShadowType, VrayShadows_Subdivs;
        public IntPtr ExcludeList;

        /// <summary>
        /// 阴影相关
        /// </summary>
        public byte IsCastShadows;
        /// <summary>
        /// The shadow flag bytes close the struct. With Pack = 1, nothing pads them out.
        /// </summary>
        public byte VrayShadows_TransparentShadows, VrayShadows_AreaShadow;
    };

    /// <summary>
    /// Holds exactly the leading fields of VRAYPOINTLIGHT, from Color through Brightness, in the
    /// same order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct POINTLIGHT
    {
        public FVector              Color, Position;
        public float                SphereSize, LightBound, Brightness;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VRAYSPOTLIGHT
    {
        /// <summary>
        /// The first fields, from IESFile through OuterConeAngle, match SPOTLIGHT in order, and the
        /// V-Ray extras follow them.
        /// </summary>
        public FILEINFO             IESFile;
        public FVector              Color, Position, Direction;
        public float                SphereSize, LightBound, Brightness;
        // 聚光特有
        public float                InnerConeAngle, OuterConeAngle;
        public float                IntensityAt, EmitLength, EmitWidth, EmitRadius, Contrast, SoftenDiffuseEdge;
        //vray
        public float VrayShadows_Bias, VrayShadows_USize, VrayShadows_VSize , VrayShadows_WSize;
        public int ShadowGenerator, IntensityType, EmitLightType;
        /// <summary>
        /// 排除物体相关
        /// </summary>
        public int ExcludeNum;
        public int VrayShadows_AreaShadowType, VrayShadows_Subdivs ;
        /// <summary>
        /// Preceded by the two V-Ray shadow ints, as in VRAYDIRECTIONLIHGT, so the count and its
        /// pointer are again not adjacent.
        /// </summary>
        public IntPtr ExcludeList;

        /// <summary>
        /// 影响
        /// </summary>
        public byte IsAffectDiffuse, IsAffectSpecular, IsAmbientOnly;

        /// <summary>
        /// 阴影相关
        /// </summary>
        public byte VrayShadows_TransparentShadows, VrayShadows_AreaShadow;
    }

    /// <summary>
    /// Holds the IES file, colour, placement and cone angles, with none of the V-Ray fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SPOTLIGHT
    {
        public FILEINFO             IESFile;
        public FVector              Color, Position, Direction;
        public float                SphereSize, LightBound, Brightness;
        // 聚光特有
        public float                InnerConeAngle, OuterConeAngle;
    }

}
