/*
 * Captures a group of spawned objects, either furniture or lights, as one text record per child
 * plus group metadata, and converts it to and from LitJson. Update rebuilds the records from a
 * live ObjectGroup, storing each child's rotation and position relative to the group. ToJsonData
 * and ToJson write the records together with the name, guid, place type, size, ids and a count.
 * FromJsonString rebuilds plain records under a guid supplied by the caller, while
 * HSLightFromJsonString rebuilds light records and reads the guid and ids from the text. The
 * writer stamps version 1000, and both readers load the list only when the version is missing,
 * unparsable or not above 1000.
 */
using MinoLix;
using MinoLix.Core;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.Main;
using MinoLix.Tool;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game
{
    public class ObjGroupDataInfo
    {
        /// <summary>
        /// Returns a new list on each call, so callers can add or remove entries without changing
        /// the stored list; the records inside are the same objects.
        /// </summary>
        public System.Collections.Generic.List<MinoLix.Game.Main.SingleDetailInfo> SingleInfos
        {
            get
            {
                return new System.Collections.Generic.List<MinoLix.Game.Main.SingleDetailInfo>(m_lstSingleInfos);
            }
        }
        public string Guid
        {
            get
            {
                return m_strGuid;
            }
            set
            {
                m_strGuid = value;
            }
        }

        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        /// <summary>
        /// Real size of the whole group; only Update's furniture branch sets it, so it stays zero
        /// for light groups and for parsed instances, and ToJsonData then omits "size".
        /// </summary>
        public Vector3 vSize
        {
            get;
            set;
        }

        public string SpaceId
        {
            get 
            {
                return m_SpaceId;
            }
            set 
            {
                m_SpaceId = value;
            }
        }

        public string ShapeId
        {
            get
            {
                return m_ShapeId;
            }
            set
            {
                m_ShapeId = value;
            }
        }

        public string EnvironmentId
        {
            get
            {
                return m_EnvironmentId;
            }
            set
            {
                m_EnvironmentId = value;
            }
        }

        public string LightKindId
        {
            get
            {
                return m_LightKindId;
            }
            set
            {
                m_LightKindId = value;
            }
        }

        public PlaceType PlaceType
        {
            get
            {
                return m_ePlaceType;
            }
            set
            {
                m_ePlaceType = value;
            }
        }
        private string m_strGuid = "";

        private string m_strName = "未命名";

        private string m_SpaceId = "";

        private string m_ShapeId = "";

        private string m_EnvironmentId = "";

        private string m_LightKindId = "";

        /// <summary>
        /// Stays Invalid until Update handles a group of two or more children or a reader's legacy
        /// path parses "position".
        /// </summary>
        private PlaceType m_ePlaceType = PlaceType.Invalid;

        private System.Collections.Generic.List<MinoLix.Game.Main.SingleDetailInfo> m_lstSingleInfos = new System.Collections.Generic.List<MinoLix.Game.Main.SingleDetailInfo>();

        /// <summary>
        /// Rebuilds the records from a live group: clears them, then, when the group has two or
        /// more children, writes one record per child in a form chosen by the first child's type,
        /// and finally copies that first child's place type.
        /// </summary>
        internal void Update(ObjectGroup inst)
        {
            m_lstSingleInfos.Clear();
            // The list is already cleared here, so a null or one-child group leaves no records,
            // while vSize and the place type keep their previous values.
            if (inst == null || inst.ChildrenCount < 2) return;

            System.Collections.Generic.List<Spawn3D> children = inst.Children;
            // The first child decides the branch for every child; a first child that is neither
            // furniture nor a light yields no records but still sets the place type below.
            if (children[0] is Furniture)
            {
                vSize = inst.GetRealSize();
                for (int n = 0; n < children.Count; n++)
                {
                    Spawn3D spawn3D = children[n];
                    Resource t = spawn3D.GetSpawnInfo().GetUserData() as Resource;
                    MinoLix.Game.Main.SingleDetailInfo single_DetailInfo = new MinoLix.Game.Main.SingleDetailInfo();
                    // The guid is filled only when the spawn info's user data is a Resource;
                    // otherwise the record keeps its default.
                    if (t != null)
                    {
                        single_DetailInfo.m_GUID = t.Guid;
                    }

                    // The child's rotation is multiplied on the right by the inverse of the group
                    // rotation, so for an unrotated group the stored value equals the child's
                    // world rotation.
                    Quaternion qInverseGroupRotation = Quaternion.Inverse(inst.GetRotation());
                    Quaternion qRelativeRotation = spawn3D.GetRotation() * qInverseGroupRotation;

                    single_DetailInfo.m_strRelativeRotation = qRelativeRotation.ToString("f3");

                    // The world offset from the group origin is turned back by the inverse group
                    // rotation, with no scale applied; e.g. a group turned 90° about Y with a
                    // child offset of (1,0,0) stores (0,0,1).
                    Vector3 vRelativePosition = qInverseGroupRotation * (spawn3D.GetPosition() - inst.GetPosition());
                    single_DetailInfo.m_strRelativePosition = vRelativePosition.ToString("f3");
                    // Scale is the child's local scale as it stands, not a value relative to the
                    // group.
                    single_DetailInfo.m_strRelativeScale = spawn3D.GetTransform().localScale.ToString("f3");
                    Vector3 realSize = spawn3D.GetRealSize();
                    // Size is three comma-joined numbers with three decimals, e.g. 1.2, 0.5, 2
                    // becomes "1.200,0.500,2.000", unlike the rotation and position strings above,
                    // which use Unity's own vector formatting.
                    single_DetailInfo.m_strSize = string.Format("{0},{1},{2}", realSize.x.ToString("f3"), realSize.y.ToString("f3"), realSize.z.ToString("f3"));

                    // 材质配置.
                    System.Collections.Generic.List<MatPartInfo> matPartsInfoList = spawn3D.GetMatPartsInfoList();
                    single_DetailInfo.m_lstMats = matPartsInfoList;
                    // The material count is stored as text beside the list it describes.
                    single_DetailInfo.m_lstMatCount = matPartsInfoList.Count.ToString();
                    m_lstSingleInfos.Add(single_DetailInfo);
                }
            }
            else if (children[0] is EmLight)
            {
                // Light branch: each child is cast to EmLight and gets a LightSingleDetailInfo
                // with the same relative transform strings plus each light setting as text; the
                // group size is not recorded here.
                for (int n = 0; n < children.Count; n++)
                {
                    EmLight emLight = children[n] as EmLight;
                    Resource data = emLight.GetSpawnInfo().GetUserData() as Resource;
                    LightSingleDetailInfo single_DetailInfo = new LightSingleDetailInfo();
                    single_DetailInfo.m_GUID = "";
                    Quaternion qInverseGroupRotation = Quaternion.Inverse(inst.GetRotation());
                    Quaternion qRelativeRotation = emLight.GetRotation() * qInverseGroupRotation;
                    single_DetailInfo.m_strRelativeRotation = qRelativeRotation.ToString("f3");
                    Vector3 vRelativePosition = qInverseGroupRotation * (emLight.GetPosition() - inst.GetPosition());
                    single_DetailInfo.m_strRelativePosition = vRelativePosition.ToString("f3");
                    single_DetailInfo.m_strRelativeScale = children[n].GetTransform().localScale.ToString("f3");

                    #region 基础属性
                    // The light type is stored as its integer value, not its name.
                    single_DetailInfo.m_LightType = ((int)emLight.GetLightType()).ToString();
                    single_DetailInfo.m_Intensity = emLight.GetIntensity().ToString();
                    single_DetailInfo.m_Color = emLight.GetColor().ToString();
                    single_DetailInfo.m_Width = emLight.GetWidth().ToString("f3");
                    single_DetailInfo.m_Lengh = emLight.GetHeight().ToString("f3");
                    single_DetailInfo.m_Rang = emLight.GetRange().ToString("f3");
                    single_DetailInfo.m_Ies = emLight.GetIES();
                    #endregion
                    #region VrayIES
                    single_DetailInfo.m_Temperature = emLight.Temperature.ToString();
                    #endregion
                    #region VrayLightRectangle
                    single_DetailInfo.m_ShadowBias = emLight.ShadowBias.ToString();
                    #endregion
                    #region VraySpotLight
                    single_DetailInfo.m_Cutoff = emLight.Cutoff.ToString();
                    #endregion
                    #region VraySun
                    single_DetailInfo.m_Subdivs = emLight.Subdivs.ToString();
                    single_DetailInfo.m_Units = emLight.Units.ToString();
                    #endregion
                    single_DetailInfo.m_ColorMode = emLight.ColorMode.ToString();
                    single_DetailInfo.m_IsCastShadows = emLight.IsCastShadows.ToString();
                    single_DetailInfo.m_IsDoubleSided = emLight.IsDoubleSided.ToString();
                    single_DetailInfo.m_IsInvisible = emLight.IsInvisible.ToString();
                    single_DetailInfo.m_IsNoDecay = emLight.IsNoDecay.ToString();
                    single_DetailInfo.m_IsSkylightPortal = emLight.IsSkylightPortal.ToString();
                    single_DetailInfo.m_IsStoreWithIrradianceMap = emLight.IsStoreWithIrradianceMap.ToString();

                    single_DetailInfo.m_IsAffectDiffuse = emLight.IsAffectDiffuse.ToString();
                    single_DetailInfo.m_IsAffectSpecular = emLight.IsAffectSpecular.ToString();
                    single_DetailInfo.m_IsAffectReflections = emLight.IsAffectReflections.ToString();

                    single_DetailInfo.m_IntensityAt = emLight.IntensityAt.ToString();
                    single_DetailInfo.m_EmitLength = emLight.EmitLength.ToString();
                    single_DetailInfo.m_EmitWidth = emLight.EmitWidth.ToString();
                    single_DetailInfo.m_EmitRadius = emLight.EmitRadius.ToString();
                    single_DetailInfo.m_Contrast = emLight.Contrast.ToString();
                    single_DetailInfo.m_SoftenDiffuseEdge = emLight.SoftenDiffuseEdge.ToString();
                    single_DetailInfo.m_ShadowGenerator = emLight.ShadowGenerator.ToString();
                    single_DetailInfo.m_IntensityType = emLight.IntensityType.ToString();
                    single_DetailInfo.m_EmitLightType = emLight.EmitLightType.ToString();
                    single_DetailInfo.m_IsAmbientOnly = emLight.IsAmbientOnly.ToString();

                    // 静态阴影属性.
                    single_DetailInfo.VrayShadows_TransparentShadows = emLight.VrayShadows_TransparentShadows.ToString();
                    single_DetailInfo.VrayShadows_Bias = emLight.VrayShadows_Bias.ToString("f3");
                    single_DetailInfo.VrayShadows_AreaShadow = emLight.VrayShadows_AreaShadow.ToString();
                    single_DetailInfo.VrayShadows_AreaShadowType = emLight.VrayShadows_AreaShadowType.ToString();
                    single_DetailInfo.VrayShadows_USize = emLight.VrayShadows_USize.ToString("f1");
                    single_DetailInfo.VrayShadows_VSize = emLight.VrayShadows_VSize.ToString("f1");
                    single_DetailInfo.VrayShadows_WSize = emLight.VrayShadows_WSize.ToString("f1");
                    single_DetailInfo.VrayShadows_Subdivs = emLight.VrayShadows_Subdivs.ToString();

                    // 灯光色温单位Kelvin对应的具体颜色. 以后用于重新校正色温需要.
                    single_DetailInfo.GetLightColor();

                    m_lstSingleInfos.Add(single_DetailInfo);
                }
            }

            // Reached only for groups of two or more children; the place type comes from the first
            // child whichever branch ran.
            m_ePlaceType = children[0].GetSpawnInfo().GetPlaceType();
        }
        /// <summary>
        /// Builds the saved form: name, guid, the place type as an integer under "position", a
        /// fixed version of 1000, the app version, the four ids, the record count and a "list"
        /// array of the records.
        /// </summary>
        public JsonData ToJsonData()
        {
            JsonData data = new JsonData();
            data["name"] = this.Name;
            data["guid"] = this.Guid;
            data["position"] = (int)this.PlaceType;
            // Size is written only when nonzero, so light groups and groups never filled by Update
            // carry no "size" key.
            if (vSize != Vector3.zero)
            {
                data["size"] = string.Format("{0},{1},{2}", vSize.x.ToString("f3"), vSize.y.ToString("f3"), vSize.z.ToString("f3")); ;
            }
            // The readers treat only versions above 1000 as new, so output written here takes
            // their legacy path, which loads the list.
            data["version"] = 1000;
            data["clientVer"] = TSingleton<UserHelper>.Instance().AppVersion;

            data["space"] = this.SpaceId;
            data["shape"] = this.ShapeId;
            data["envir"] = this.EnvironmentId;
            data["light"] = this.LightKindId;

            // The readers loop over "count", so it has to match the number of elements appended to
            // "list" below.
            data["count"] = m_lstSingleInfos.Count;

            data["list"] = new JsonData();
            for (int i = 0; i < m_lstSingleInfos.Count; i++)
            {
                // Each record is serialized to text and parsed back, which turns it into a
                // JsonData node that can be appended to the array.
                var insertElement = JsonMapper.ToObject(JsonMapper.ToJson(m_lstSingleInfos[i]));
                data["list"].Add(insertElement);
            }
            return data;
        }

        /// <summary>
        /// Text form of ToJsonData.
        /// </summary>
        public string ToJson()
        {
            var data = this.ToJsonData();
            return data.ToJson();
        }

        /// <summary>
        /// Writes only the name and the four ids, with no records, place type or version.
        /// </summary>
        public string GroupDataInfoToJson()
        {
            var data = new JsonData();
            data["name"] = this.Name;
            data["space"] = this.SpaceId;
            data["shape"] = this.ShapeId;
            data["envir"] = this.EnvironmentId;
            data["light"] = this.LightKindId;

            return data.ToJson(); ;
        }
        /// <summary>
        /// Parses text written by ToJson into a new instance carrying the caller's guid; any
        /// failure while parsing or indexing is logged and yields null instead of a partial object.
        /// </summary>
        public static ObjGroupDataInfo FromJsonString(string json, string guid)
        {
            var aaa = new ObjGroupDataInfo();
            try
            {
                JsonData info = JsonMapper.ToObject(json);
                bool isNew = false;
                int ver = -1;
                // A missing or non-integer "version" leaves isNew false, so such text is read the
                // legacy way; e.g. 1000 is legacy and 1001 is new.
                if (info.Inst_Object.ContainsKey("version") && int.TryParse(info["version"].ToString(), out ver))
                {
                    isNew = ver > 1000;
                }

                // For new-version text only the guid is set, and the record list stays empty.
                aaa.Guid = guid;
                if (!isNew)
                {
                    // Loops "count" times over "list", so a count larger than the array throws
                    // inside the try and the method returns null.
                    var count = Convert.ToInt32(info["count"].ToString());

                    for (int i = 0; i < count; ++i)
                    {
                        // Each element is re-serialized and mapped onto a SingleDetailInfo record.
                        var observableTableInfo = JsonMapper.ToObject<SingleDetailInfo>(JsonMapper.ToJson(info["list"][i]));
                        aaa.m_lstSingleInfos.Add(observableTableInfo);
                    }
                    // Name and place type are read only on this path; this method never reads the
                    // space, shape, environment or light ids.
                    aaa.PlaceType = (PlaceType)Convert.ToInt32(info["position"].ToString());
                    aaa.Name = info["name"].ToString();
                }
            }
            catch (Exception e)
            {
                // The partly filled instance is dropped, so callers see either a complete parse or
                // null.
                Debug.LogError("[ObjGroupDataInfo.FromJsonString] : " + e.Message + "\r\n" + e.StackTrace);
                return null;
            }

            return aaa;
        }

        /// <summary>
        /// Light-group reader: works like FromJsonString but takes the guid from "guid", builds
        /// LightSingleDetailInfo records, and on the legacy path also reads each of the four ids
        /// that is present.
        /// </summary>
        public static ObjGroupDataInfo HSLightFromJsonString(string json)
        {
            var aaa = new ObjGroupDataInfo();
            try
            {
                JsonData info = JsonMapper.ToObject(json);
                bool isNew = false;
                int ver = -1;
                if (info.Inst_Object.ContainsKey("version") && int.TryParse(info["version"].ToString(), out ver))
                {
                    isNew = ver > 1000;
                }

                // Unlike FromJsonString, the guid comes from the text, and it is set for
                // new-version text too.
                aaa.Guid = info["guid"].ToString();
                if (!isNew)
                {
                    var count = Convert.ToInt32(info["count"].ToString());

                    for (int i = 0; i < count; ++i)
                    {
                        // Light records go into the same list as plain records, so SingleInfos
                        // returns them typed as SingleDetailInfo.
                        var observableTableInfo = JsonMapper.ToObject<LightSingleDetailInfo>(JsonMapper.ToJson(info["list"][i]));
                        aaa.m_lstSingleInfos.Add(observableTableInfo);
                    }
                    aaa.PlaceType = (PlaceType)Convert.ToInt32(info["position"].ToString());
                    aaa.Name = info["name"].ToString();

                    // The four ids are optional; an absent key leaves the value from the field
                    // initializer.
                    if (info.Inst_Object.ContainsKey("space"))
                    {
                        aaa.SpaceId = info["space"].ToString();
                    }
                    if (info.Inst_Object.ContainsKey("shape"))
                    {
                        aaa.ShapeId = info["shape"].ToString();
                    }
                    if (info.Inst_Object.ContainsKey("envir"))
                    {
                        aaa.EnvironmentId = info["envir"].ToString();
                    }
                    if (info.Inst_Object.ContainsKey("light"))
                    {
                        aaa.LightKindId = info["light"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[ObjGroupDataInfo.FromJsonString] : " + e.Message + "\r\n" + e.StackTrace);
                return null;
            }

            return aaa;
        }
    }
}
