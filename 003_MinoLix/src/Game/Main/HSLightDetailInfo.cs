/*
 * Stores one member of an object group as a set of strings and converts it to JsonData or back to
 * typed values. SingleDetailInfo holds the guid, bounding size, relative transform and materials,
 * and its parsers turn parenthesized, comma-separated text into Vector3 or Quaternion, falling
 * back to zero or identity. LightSingleDetailInfo adds light and shadow settings and writes its
 * own JSON key set. It also offers one TryParse-style getter per field that returns false on bad
 * text, usually logging a warning and leaving the out value at a default.
 */
using System.Collections.Generic;
using MinoLix.Game.Main;
using LitJson;
using UnityEngine;
using System;

namespace MinoLix.Game.Main
{
    /// <summary>
    /// All string fields start as empty strings, so the parsers below see "" rather than null
    /// unless a caller assigns null.
    /// </summary>
    public class SingleDetailInfo
    {
        public string m_GUID = "";                  //打组物体Guid
        /// <summary>
        /// Stored as text and copied to the JSON "size" key; no method here parses it.
        /// </summary>
        public string m_strSize = "";					//打组物体包围盒大小
        public string m_strRelativePosition = "";		//相对位置
        public string m_strRelativeRotation = "";		//相对旋转	
        public string m_strRelativeScale = "";			//相对缩放
        /// <summary>
        /// m_attachGUID and m_attachDis are not written by GetSingleJson.
        /// </summary>
        public string m_attachGUID = "";			        //父物体GUID
        public string m_attachDis = "";
        /// <summary>
        /// GetSingleJson takes matCount from m_lstMats.Count, not from this string, so the two can
        /// differ.
        /// </summary>
        public string m_lstMatCount = "";
        /// <summary>
        /// Each entry becomes one element of the JSON matList array.
        /// </summary>
        public List<MatPartInfo> m_lstMats = new List<MatPartInfo>();     // 材质列表

        /// <summary>
        /// An empty string gives Vector3.zero; see GetVec3ByString for the accepted format.
        /// </summary>
        public Vector3 GetRelativePosition()
        {
            return GetVec3ByString(m_strRelativePosition);
        }

        /// <summary>
        /// An empty string gives Vector3.zero, so missing data yields a zero scale, not (1, 1, 1).
        /// </summary>
        public Vector3 GetRelativeScale()
        {
            return GetVec3ByString(m_strRelativeScale);
        }

        /// <summary>
        /// An empty or malformed string gives Quaternion.identity.
        /// </summary>
        public Quaternion GetRelativeRotation()
        {
            return GetQuaByString(m_strRelativeRotation);
        }

        /// <summary>
        /// Writes the transform strings unparsed, so the JSON carries them in their stored text
        /// form.
        /// </summary>
        public virtual JsonData GetSingleJson()
        {
            JsonData lightData = new JsonData();
            lightData["guid"] = this.m_GUID;
            lightData["pos"] = this.m_strRelativePosition;
            lightData["size"] = this.m_strSize;
            lightData["rot"] = this.m_strRelativeRotation;
            lightData["scale"] = this.m_strRelativeScale;

            // matCount is always written, as "0" for an empty list, while the matList key appears
            // only when there is at least one material.
            lightData["matCount"] = this.m_lstMats.Count.ToString();

            if(this.m_lstMats.Count != 0)
            {
                // Calling Add on this fresh JsonData makes LitJson treat it as an array.
                lightData["matList"] = new JsonData();
                for(int i = 0; i < this.m_lstMats.Count; i++)
                {
                    // Serializing to JSON text and parsing it back turns the MatPartInfo object
                    // into a JsonData tree that can be added to the array.
                    JsonData singleData = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(this.m_lstMats[i]));
                    lightData["matList"].Add(singleData);
                }
            }
            return lightData;
        }

        /// <summary>
        /// Accepts the "(x, y, z)" layout of Unity's Vector3.ToString. Example: "(1.5, 2, -3)"
        /// loses its parentheses and splits into "1.5", " 2", " -3". float.Parse, which allows
        /// surrounding spaces and uses the current culture, then gives (1.5, 2, -3). Any part count
        /// other than three returns zero, but a non-numeric part throws FormatException, and a null
        /// argument throws at the Length check.
        /// </summary>
        private Vector3 GetVec3ByString(string p_sVec3)
        {
            if (p_sVec3.Length <= 0)
                return Vector3.zero;
            p_sVec3 = p_sVec3.Replace("(", "").Replace(")", "");
            string[] kArray = p_sVec3.Split(',');
            if (kArray != null && kArray.Length == 3)
            {
                float x = float.Parse(kArray[0]);
                float y = float.Parse(kArray[1]);
                float z = float.Parse(kArray[2]);
                Vector3 v3 = new Vector3(x, y, z);
                return v3;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Same steps as GetVec3ByString with four parts read in x, y, z, w order, the layout of
        /// Quaternion.ToString; for example "(0, 0, 0, 1)" gives identity. Wrong part counts give
        /// identity, while non-numeric parts throw.
        /// </summary>
        private Quaternion GetQuaByString(string p_sVec3)
        {
            if (p_sVec3.Length <= 0)
                return Quaternion.identity;
            p_sVec3 = p_sVec3.Replace("(", "").Replace(")", "");
            string[] kArray = p_sVec3.Split(',');
            if (kArray != null && kArray.Length == 4)
            {
                float x = float.Parse(kArray[0]);
                float y = float.Parse(kArray[1]);
                float z = float.Parse(kArray[2]);
                float w = float.Parse(kArray[3]);
                return new Quaternion(x, y, z, w);
            }
            return Quaternion.identity;
        }
    }

    /// <summary>
    /// Unlike the base strings, these fields have no initializer and start as null; the getters
    /// treat null as unparsable, but GetLightColor needs m_Color set because GetColorByString reads
    /// its Length.
    /// </summary>
    public class LightSingleDetailInfo : SingleDetailInfo
    {
        /// <summary>
        /// Holds the LightType enum's integer value as text; see GetLightType.
        /// </summary>
        public string m_LightType;				//灯光类型
        public string m_Intensity;				//灯光强度
        public string m_Width;					//灯光宽度
        public string m_Lengh;					//灯光长度
        /// <summary>
        /// Expected as "RGBA(r, g, b, a)" with byte channels; see GetColorByString.
        /// </summary>
        public string m_Color;					//灯光颜色
        public string m_Rang;					//灯光范围
        public string m_Ies;					//灯光ies文件名
        public string m_Temperature;			//色温
        public string m_ShadowBias;			    //阴影强度
        public string m_Cutoff;                 //环境光Cutoff
        public string m_Subdivs;                //VrayLight 采样
        public string m_Units;                  //单位
        public string m_ColorMode;              //colorMode
        /// <summary>
        /// The Is... flags from here on are read back as bytes, not as bool text.
        /// </summary>
        public string m_IsCastShadows;          //是否开阴影
        public string m_IsDoubleSided;          //是双面
        public string m_IsInvisible;            //不可见
        public string m_IsNoDecay;              //没衰减
        public string m_IsSkylightPortal;       //环境光门户
        public string m_IsStoreWithIrradianceMap;   //打进光照贴图
        public string m_IsAffectDiffuse;        //影响漫反射
        public string m_IsAffectSpecular;       //影响高光
        public string m_IsAffectReflections;    //影响反射
        public string m_IntensityAt;            //色调影响
        public string m_EmitLength;             //长度
        public string m_EmitWidth;              //宽度
        public string m_EmitRadius;             //辐射范围
        public string m_Contrast;               //颜色饱和度
        public string m_SoftenDiffuseEdge;      //柔化漫反射边缘
        //增加的属性
        public string m_ShadowGenerator;        //阴影类型
        public string m_IntensityType;          //强度单位
        public string m_EmitLightType;          //发射灯光类型
        public string m_IsAmbientOnly;          //半球不产生直射光

        //VrayShadows
        public string VrayShadows_TransparentShadows;       //透明度阴影
        public string VrayShadows_Bias;                     //阴影偏移
        public string VrayShadows_AreaShadow;               //区域阴影
        public string VrayShadows_AreaShadowType;           //区域阴影类型
        public string VrayShadows_USize;                    //长
        public string VrayShadows_VSize;                    //宽
        public string VrayShadows_WSize;                    //高
        public string VrayShadows_Subdivs;                  //采样

        /// <summary>
        /// Does not call the base version, so guid, size, scale and materials are left out; only
        /// pos and rot come from the base fields, followed by every light field. Key strings such
        /// as "lengh" and "rang" are written exactly as shown, so readers of this JSON must use the
        /// same spelling.
        /// </summary>
        public override JsonData GetSingleJson()
        {
            JsonData lightData = new JsonData();
            lightData["pos"] = this.m_strRelativePosition;
            lightData["rot"] = this.m_strRelativeRotation;
            lightData["lightType"] = this.m_LightType;
            lightData["intensity"] = this.m_Intensity;
            lightData["color"] = this.m_Color;
            lightData["width"] = this.m_Width;
            lightData["lengh"] = this.m_Lengh;
            lightData["rang"] = this.m_Rang;
            lightData["ies"] = this.m_Ies;
            lightData["temperature"] = this.m_Temperature;
            lightData["shadowBias"] = this.m_ShadowBias;
            lightData["cutoff"] = this.m_Cutoff;
            lightData["subdivs"] = this.m_Subdivs;
            lightData["units"] = this.m_Units;
            lightData["colorMode"] = this.m_ColorMode;
            lightData["isCastShadows"] = this.m_IsCastShadows;
            lightData["isDoubleSided"] = this.m_IsDoubleSided;
            lightData["isInvisible"] = this.m_IsInvisible;
            lightData["isNoDecay"] = this.m_IsNoDecay;
            lightData["isSkylightPortal"] = this.m_IsSkylightPortal;
            lightData["isStoreWithIrradianceMap"] = this.m_IsStoreWithIrradianceMap;
            lightData["isAffectDiffuse"] = this.m_IsAffectDiffuse;
            lightData["isAffectSpecular"] = this.m_IsAffectSpecular;
            lightData["isAffectReflections"] = this.m_IsAffectReflections;
            lightData["intensityAt"] = this.m_IntensityAt;
            lightData["emitLength"] = this.m_EmitLength;
            lightData["emitWidth"] = this.m_EmitWidth;
            lightData["emitRadius"] = this.m_EmitRadius;
            lightData["contrast"] = this.m_Contrast;
            lightData["softenDiffuseEdge"] = this.m_SoftenDiffuseEdge;
            lightData["shadowGenerator"] = this.m_ShadowGenerator;
            lightData["intensityType"] = this.m_IntensityType;
            lightData["emitLightType"] = this.m_EmitLightType;
            lightData["isAmbientOnly"] = this.m_IsAmbientOnly;

            // The shadow keys reuse the field names verbatim, including the VrayShadows_ prefix.
            lightData["VrayShadows_TransparentShadows"] = this.VrayShadows_TransparentShadows;
            lightData["VrayShadows_Bias"] = this.VrayShadows_Bias;
            lightData["VrayShadows_AreaShadow"] = this.VrayShadows_AreaShadow;
            lightData["VrayShadows_AreaShadowType"] = this.VrayShadows_AreaShadowType;
            lightData["VrayShadows_USize"] = this.VrayShadows_USize;
            lightData["VrayShadows_VSize"] = this.VrayShadows_VSize;
            lightData["VrayShadows_WSize"] = this.VrayShadows_WSize;
            lightData["VrayShadows_Subdivs"] = this.VrayShadows_Subdivs;
            return lightData;
        }

        /// <summary>
        /// Returns an all-zero Color32, transparent black, when m_Color is empty or malformed.
        /// </summary>
        public Color32 GetLightColor()
        {
            return GetColorByString(m_Color);
        }

        /// <summary>
        /// float.TryParse sets result to 0 on failure, so callers get false, a warning and 0; the
        /// same pattern repeats in the getters below, with int or byte in place of float.
        /// </summary>
        public bool GetIntensity(out float result)
        {
            if (float.TryParse(m_Intensity, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 Intensity数据有误！");
            return false;
        }

        /// <summary>
        /// The parsed integer is cast to Unity's LightType without checking that it names a defined
        /// member; "2" gives LightType.Point, and unparsable text leaves the preset LightType.Area
        /// with a false result.
        /// </summary>
        public bool GetLightType(out LightType lightTyp)
        {
            // Preset before parsing because an out parameter must be assigned on every path.
            lightTyp = LightType.Area;
            int temp;
            if (int.TryParse(m_LightType, out temp))
            {
                // Any integer text parses, including negatives such as "-1", and the method still
                // returns true.
                lightTyp = (LightType)temp;
                return true;
            }
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 lightTyp数据有误！");
            return false;
        }

        public bool GetWidth(out float result)
        {
            if (float.TryParse(m_Width, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetWidth 数据有误！");
            return false;
        }

        public bool GetLengh(out float result)
        {
            if (float.TryParse(m_Lengh, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetLengh 数据有误！");
            return false;
        }

        public bool GetRang(out float result)
        {
            if (float.TryParse(m_Rang, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetRang 数据有误！");
            return false;
        }

        /// <summary>
        /// Null or empty text still yields a usable name, "default.ies", in the out value, so
        /// callers may use it even when the method returns false.
        /// </summary>
        public bool GetIes(out string ies)
        {
            if (!string.IsNullOrEmpty(m_Ies))
            {
                ies = m_Ies;
                return true;
            }
            else
            {
                ies = "default.ies";
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetIes 数据有误！已被赋于默认值");
            }  
            return false;
        }

        public bool GetTemperature(out float result)
        {
            if (float.TryParse(m_Temperature, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetTemperature 数据有误！");
            return false;
        }

        public bool GetShadowBias(out float result)
        {
            if (float.TryParse(m_ShadowBias, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetShadowBias 数据有误！");
            return false;
        }

        public bool GetCutoff(out float result)
        {
            if (float.TryParse(m_Cutoff, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetCutoff 数据有误！");
            return false;
        }

        /// <summary>
        /// Parsed as int, so text like "8.0" or "2.5" fails and gives 0.
        /// </summary>
        public bool GetSubdivs(out int result)
        {
            if (int.TryParse(m_Subdivs, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetSubdivs 数据有误！");
            return false;
        }

        /// <summary>
        /// Units and ColorMode come back as raw integers with no mapping to meanings here.
        /// </summary>
        public bool GetUnits(out int result)
        {
            if (int.TryParse(m_Units, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetUnits 数据有误！");
            return false;
        }

        public bool GetColorMode(out int result)
        {
            if (int.TryParse(m_ColorMode, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetColorMode 数据有误！");
            return false;
        }

        /// <summary>
        /// Flags are stored as numeric text: "1" gives 1, while "true", "-1" or "256" fail byte
        /// parsing and give 0 with a warning.
        /// </summary>
        public bool GetCastShadows(out byte result)
        {
            if (byte.TryParse(m_IsCastShadows, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetCastShadows 数据有误！");
            return false;
        }

        public bool GetDoubleSided(out byte result)
        {
            if (byte.TryParse(m_IsDoubleSided, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetDoubleSided 数据有误！");
            return false;
        }

        public bool GetInvisible(out byte result)
        {
            if (byte.TryParse(m_IsInvisible, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetInvisible 数据有误！");
            return false;
        }

        public bool GetNoDecay(out byte result)
        {
            if (byte.TryParse(m_IsNoDecay, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 NoDecay 数据有误！");
            return false;
        }

        public bool GetSkylightPortal(out byte result)
        {
            if (byte.TryParse(m_IsSkylightPortal, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetSkylightPortal 数据有误！");
            return false;
        }

        public bool GetStoreWithIrradianceMap(out byte result)
        {
            if (byte.TryParse(m_IsStoreWithIrradianceMap, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetStoreWithIrradianceMap 数据有误！");
            return false;
        }

        public bool GetAffectDiffuse(out byte result)
        {
            if (byte.TryParse(m_IsAffectDiffuse, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetAffectDiffuse 数据有误！");
            return false;
        }

        public bool GetAffectSpecular(out byte result)
        {
            if (byte.TryParse(m_IsAffectSpecular, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetAffectSpecular 数据有误！");
            return false;
        }

        public bool GetAffectReflections(out byte result)
        {
            if (byte.TryParse(m_IsAffectReflections, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetAffectReflections 数据有误！");
            return false;
        }

        public bool GetIntensityAt(out float result)
        {
            if (float.TryParse(m_IntensityAt, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetIntensityAt 数据有误！");
            return false;
        }

        /// <summary>
        /// The emit length, width and radius are kept apart from m_Width, m_Lengh and m_Rang, each
        /// with its own field, JSON key and getter.
        /// </summary>
        public bool GetEmitLength(out float result)
        {
            if (float.TryParse(m_EmitLength, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitLength 数据有误！");
            return false;
        }

        public bool GetEmitWidth(out float result)
        {
            if (float.TryParse(m_EmitWidth, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitWidth 数据有误！");
            return false;
        }

        public bool GetEmitRadius(out float result)
        {
            if (float.TryParse(m_EmitRadius, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitRadius 数据有误！");
            return false;
        }

        public bool GetContrast(out float result)
        {
            if (float.TryParse(m_Contrast, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetContrast 数据有误！");
            return false;
        }

        public bool GetSoftenDiffuseEdge(out float result)
        {
            if (float.TryParse(m_SoftenDiffuseEdge, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetSoftenDiffuseEdge 数据有误！");
            return false;
        }

        /// <summary>
        /// GetShadowGenerator, GetIntensityType and GetEmitLightType return the raw integer with no
        /// mapping here.
        /// </summary>
        public bool GetShadowGenerator(out int result)
        {
            if (int.TryParse(m_ShadowGenerator, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetShadowGenerator 数据有误！");
            return false;
        }

        public bool GetIntensityType(out int result)
        {
            if (int.TryParse(m_IntensityType, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetIntensityType 数据有误！");
            return false;
        }

        public bool GetEmitLightType(out int result)
        {
            if (int.TryParse(m_EmitLightType, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitLightType 数据有误！");
            return false;
        }

        /// <summary>
        /// Ambient-only is another byte flag, so "1" parses and "true" does not.
        /// </summary>
        public bool GetAmbientOnly(out byte result)
        {
            if (byte.TryParse(m_IsAmbientOnly, out result))
                return true;
            else
                Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetAmbientOnly 数据有误！");
            return false;
        }

        /// <summary>
        /// Accepts the "RGBA(r, g, b, a)" layout of Color32.ToString. Example: "RGBA(255, 128, 0,
        /// 255)" becomes "255, 128, 0, 255" and splits into four parts. byte.TryParse, which allows
        /// surrounding spaces, then gives Color32(255, 128, 0, 255). Float text such as
        /// "RGBA(1.000, 0.500, 0.000, 1.000)" from Color.ToString fails byte parsing, as does any
        /// count other than four, and returns an all-zero Color32.
        /// </summary>
        private Color32 GetColorByString(string p_sVec4)
        {
            // An empty string returns the default Color32, with every channel including alpha at
            // 0.
            if (p_sVec4.Length <= 0)
                return new Color32();
            p_sVec4 = p_sVec4.Replace("RGBA", "").Replace("(", "").Replace(")", "");
            string[] kArray = p_sVec4.Split(',');
            byte r, g, b, a;
            // The && chain stops at the first part that fails, and C# definite assignment lets r,
            // g, b and a be used inside the block only because every TryParse in the chain
            // succeeded.
            if (kArray != null && kArray.Length == 4 &&
                byte.TryParse(kArray[0], out r) &&
                byte.TryParse(kArray[1], out g) &&
                byte.TryParse(kArray[2], out b) &&
                byte.TryParse(kArray[3], out a))
            {
                Color32 v4 = new Color32(r, g, b, a);
                return v4;
            }
            return new Color32();
        }

        /// <summary>
        /// The VrayShadows getters return false on bad text like the others but log nothing,
        /// leaving the out value at 0.
        /// </summary>
        public bool GetVrayShadows_TransparentShadows(out byte value)
        {
            if (byte.TryParse(VrayShadows_TransparentShadows, out value))
                return true;
            return false;
        }
        public bool GetVrayShadows_Bias(out float value)
        {
            if (float.TryParse(VrayShadows_Bias, out value))
                return true;
            return false;
        }
        public bool GetVrayShadows_AreaShadow(out byte value)
        {
            if (byte.TryParse(VrayShadows_AreaShadow, out value))
                return true;
            return false;
        }
        /// <summary>
        /// Returns the raw integer; no conversion to an enum is made here.
        /// </summary>
        public bool GetVrayShadows_AreaShadowType(out int value)
        {
            if (int.TryParse(VrayShadows_AreaShadowType, out value))
                return true;
            return false;
        }
        /// <summary>
        /// USize, VSize and WSize parse as floats; empty or null text gives false and 0.
        /// </summary>
        public bool GetVrayShadows_USize(out float value)
        {
            if (float.TryParse(VrayShadows_USize, out value))
                return true;
            return false;
        }
        public bool GetVrayShadows_VSize(out float value)
        {
            if (float.TryParse(VrayShadows_VSize, out value))
                return true;
            return false;
        }
        public bool GetVrayShadows_WSize(out float value)
        {
            if (float.TryParse(VrayShadows_WSize, out value))
                return true;
            return false;
        }
        /// <summary>
        /// Subdivision counts must be whole-number text for int parsing.
        /// </summary>
        public bool GetVrayShadows_Subdivs(out int value)
        {
            if (int.TryParse(VrayShadows_Subdivs, out value))
                return true;
            return false;
        }
    }
}
