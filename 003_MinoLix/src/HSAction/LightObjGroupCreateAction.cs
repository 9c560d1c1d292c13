/*
 * Builds a group of lights from a JSON description and places it at a given position and rotation
 * as one undoable step. OnInstantiate stores the owner, the placement and the JSON. Execute parses
 * the JSON, spawns one light per entry, copies each setting the entry carries onto that light,
 * wraps the lights in a new ObjectGroup and adds them to the lights edit view's layer list. Undo
 * deletes that group, Redo recovers it, and each then raises m_ActionCall. Undo and Redo act only
 * on the group Execute created, so Execute has to run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    class LightObjGroupCreateAction : ActionBase
    {
        /// <summary>
        /// Raised with no arguments at the end of every Undo and Redo, after the group has been
        /// deleted or recovered.
        /// </summary>
        public event Action m_ActionCall;
        /// <summary>
        /// Group created by Execute. It stays null if parsing fails, a light type is missing or
        /// instantiation returns null; Undo and Redo then only raise m_ActionCall.
        /// </summary>
        protected ObjectGroup m_Instance;
        /// <summary>
        /// Placement point T, added after the rotation in Execute.
        /// </summary>
        protected Vector3 m_vPosition = Vector3.zero;
        /// <summary>
        /// Placement rotation R. It turns each light's offset from the highest point and is
        /// multiplied on the right of each light's own relative rotation.
        /// </summary>
        protected Quaternion m_qRotation = Quaternion.identity;
        protected LogicObject m_Owner = null;
        protected string m_JsonData = null;

        public ObjectGroup Inst
        {
            get
            {
                return m_Instance;
            }
        }

        /// <summary>
        /// args must hold a Vector3, a Quaternion and the JSON string, in that order. The two
        /// unboxing casts throw if an entry is missing, null or of another type. A third entry that
        /// is not a string only yields null, which makes Execute return false.
        /// </summary>
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Owner = obj as LogicObject;
            m_vPosition = (Vector3)args[0];
            m_qRotation = (Quaternion)args[1];
            m_JsonData = args[2] as string;
        }

        public override bool Execute()
        {
            // Without JSON there is nothing to build, so the action reports failure.
            if (m_JsonData != null)
            {
                ObjGroupDataInfo data = ObjGroupDataInfo.HSLightFromJsonString(m_JsonData); 

                // A group needs at least two lights. JSON that fails to parse, or that has one
                // entry or none, gives false before any light is spawned.
                if (data == null || data.SingleInfos.Count < 2)
                {
                    return false;
                }

                List<Spawn3D> listGroupObjects = new List<Spawn3D>();

                // 获取灯光组件Y最高的位置，采用最高位置的那个点作为基准
                Vector3 vMaxPosition = GetMaxYRelativePosition(data.SingleInfos);
              

                for (int i = 0; i < data.SingleInfos.Count; i++)
                {
                    // Each entry is cast to the light-specific info type. If GetLightType fails
                    // for any entry, the build stops and returns false.
                    Game.Main.LightSingleDetailInfo info = data.SingleInfos[i] as Game.Main.LightSingleDetailInfo;
                    LightType type;
                    if (!info.GetLightType(out type))
                    {
                        return false;
                    }

                    // 以基准点为原点的相对坐标旋转后平移到放置点：R*(P-Pmax)+T
                    Quaternion qRotation = info.GetRelativeRotation() * m_qRotation;
                    // Example: R = Euler(0,90,0), T = (10,0,0), highest point (0,3,0) and entry
                    // offset (1,3,0). The offset from the highest point is (1,0,0), and turning it
                    // 90° about Y gives (0,0,-1), so the light lands at (10,0,-1). The highest
                    // light itself always lands exactly on T.
                    Vector3 vPosition = m_qRotation * (info.GetRelativePosition() - vMaxPosition) + m_vPosition;
                    Vector3 vScale = info.GetRelativeScale();
                    // The light is spawned at the computed position and rotation with unit scale,
                    // and its type is wrapped in a LightInfo.
                    EmLight light = Spawn3D.Spawn<EmLight>(null, "", Vector3.zero, vPosition, qRotation, Vector3.one, new LightInfo(type), PlaceType.Floor);
                    light.SetColor(info.GetLightColor());

                    // Each getter below writes its out value and returns whether the entry carries
                    // that setting. Only settings that are present are copied, so absent ones keep
                    // what the freshly spawned light holds. Reusing f, t, n, b, d and k is
                    // harmless because each value is used only inside the if that set it.
                    float f = 0;
                    if (info.GetIntensity(out f))
                    {
                        light.SetIntensity(f);
                    }

                    if (info.GetWidth(out f))
                    {
                        light.SetWidth(f);
                    }

                    // The value from GetLengh is applied as the light's height.
                    if (info.GetLengh(out f))
                    {
                        light.SetHeight(f);
                    }

                    if (info.GetRang(out f))
                    {
                        light.SetRange(f);
                    }

                    string s = null;
                    if (info.GetIes(out s))
                    {
                        light.SetIES(s);
                    }

                    float t = 0;
                    if (info.GetTemperature(out t))
                    {
                        light.Temperature = t;
                    }

                    if (info.GetShadowBias(out t))
                    {
                        light.ShadowBias = t;
                    }

                    if (info.GetCutoff(out t))
                    {
                        light.Cutoff = t;
                    }

                    int n = 0;
                    if (info.GetSubdivs(out n))
                    {
                        light.Subdivs = n;
                    }

                    n = 0;
                    if (info.GetUnits(out n))
                    {
                        light.Units = n;
                    }

                    if(info.GetColorMode(out n))
                    {
                        light.ColorMode = n;
                    }

                    // Flag settings are read and assigned as bytes, not as bool.
                    byte b = 0;
                    if (info.GetCastShadows(out b))
                    {
                        light.IsCastShadows = b;
                    }

                    if (info.GetDoubleSided(out b))
                    {
                        light.IsDoubleSided = b;
                    }

                    if (info.GetInvisible(out b))
                    {
                        light.IsInvisible = b;
                    }

                    if (info.GetNoDecay(out b))
                    {
                        light.IsNoDecay = b;
                    }

                    
                    if (info.GetSkylightPortal(out b))
                    {
                        light.IsSkylightPortal = b;
                    }

                    if (info.GetStoreWithIrradianceMap(out b))
                    {
                        light.IsStoreWithIrradianceMap = b;
                    }

                    if (info.GetAffectDiffuse(out b))
                    {
                        light.IsAffectDiffuse = b;
                    }

                    if (info.GetAffectSpecular(out b))
                    {
                        light.IsAffectSpecular = b;
                    }

                    if (info.GetAffectReflections(out b))
                    {
                        light.IsAffectReflections = b;
                    }

                    float d;
                    if (info.GetIntensityAt(out d))
                    {
                        light.IntensityAt = d;
                    }
                    
                    if (info.GetEmitLength(out d))
                    {
                        light.EmitLength = d;
                    }

                    if (info.GetEmitWidth(out d))
                    {
                        light.EmitWidth = d;
                    }

                    if (info.GetEmitRadius(out d))
                    {
                        light.EmitRadius = d;
                    }

                    if (info.GetContrast(out d))
                    {
                        light.Contrast = d;
                    }

                    if (info.GetSoftenDiffuseEdge(out d))
                    {
                        light.SoftenDiffuseEdge = d;
                    }

                    int k;
                    if (info.GetShadowGenerator(out k))
                    {
                        light.ShadowGenerator = k;
                    }

                    if (info.GetIntensityType(out k))
                    {
                        light.IntensityType = k;
                    }

                    if (info.GetEmitLightType(out k))
                    {
                        light.EmitLightType = k;
                    }

                    if (info.GetAmbientOnly(out b))
                    {
                        light.IsAmbientOnly = b;
                    }

                    if (info.GetVrayShadows_TransparentShadows(out b))
                    {
                        light.VrayShadows_TransparentShadows = b;
                    }

                    if (info.GetVrayShadows_Bias(out d))
                    {
                        light.VrayShadows_Bias = d;
                    }

                    if (info.GetVrayShadows_AreaShadow(out b))
                    {
                        light.VrayShadows_AreaShadow = b;
                    }

                    if (info.GetVrayShadows_AreaShadowType(out k))
                    {
                        light.VrayShadows_AreaShadowType = k;
                    }
                    
                    if (info.GetVrayShadows_USize(out d))
                    {
                        light.VrayShadows_USize = d;
                    }

                    if (info.GetVrayShadows_VSize(out d))
                    {
                        light.VrayShadows_VSize = d;
                    }

                    if (info.GetVrayShadows_WSize(out d))
                    {
                        light.VrayShadows_WSize = d;
                    }

                    if (info.GetVrayShadows_Subdivs(out k))
                    {
                        light.VrayShadows_Subdivs = k;
                    }

                    // Only lights that got through every step above join the list that forms the
                    // group and the UI layer.
                    listGroupObjects.Add(light);
                }

                // Instantiate takes no arguments, so the lights reach the new group only through
                // QuickInstance, called just before it on the same static template.
                ObjectGroupTemplate.QuickInstance(listGroupObjects);
                m_Instance = ObjectGroupTemplate.Instantiate();
                if (m_Instance != null)
                {
                    // The group's metadata (guid, name, and the space, shape, environment and
                    // light-kind ids) is copied from the parsed data only when the group exists.
                    m_Instance.DataInfo.Guid = data.Guid;
                    m_Instance.DataInfo.Name = data.Name;
                    m_Instance.DataInfo.SpaceId = data.SpaceId;
                    m_Instance.DataInfo.ShapeId = data.ShapeId;
                    m_Instance.DataInfo.EnvironmentId = data.EnvironmentId;
                    m_Instance.DataInfo.LightKindId = data.LightKindId;
                }

                // The UI layer receives the lights whether or not instantiation returned a group.
                TSingleton<UIController>.Instance().GetView<LightsEdit.LightsEditTopView>().AddHSLightLayer(listGroupObjects);

                // Success means the group exists; spawned lights alone do not count.
                return m_Instance == null ? false : true;
            }
            return false;
        }

        public override void Undo()
        {
            if (m_Instance != null)
            {
                m_Instance.DeleteMe();
            }

            if (m_ActionCall != null)
            {
                m_ActionCall();
            }
           
        }

        public override void Redo()
        {
            if (m_Instance != null)
            {
                m_Instance.Recover();
            }

            if (m_ActionCall != null)
            {
                m_ActionCall();
            }
        }

        // 组合灯光中Y为最高值的点为相对坐标暂定原点
        private Vector3 GetMaxYRelativePosition(List<Game.Main.SingleDetailInfo> SingleInfos)
        {
            // Starting from zero means the result stays (0,0,0) unless some entry lies above y =
            // 0. For example, offsets (1,-2,0) and (0,-1,3) return (0,0,0), while (1,2,0) and
            // (0,5,1) return (0,5,1). Ties keep the earlier entry because the comparison is
            // strict.
            Vector3 vMaxPosition = Vector3.zero;
            for (int i = 0; i < SingleInfos.Count; i++)
            {
                if (SingleInfos[i].GetRelativePosition().y > vMaxPosition.y)
                {
                    vMaxPosition = SingleInfos[i].GetRelativePosition();
                }
            }
            return vMaxPosition;
        }
    }
}
