/*
 * Resets a floor's lights, together with the sun, as one undoable step. OnInstantiate snapshots
 * the lights and light groups that exist before the reset, plus the sun's position, color,
 * intensity and angle and the current layout type. Execute deletes those lights and groups. OnEnd
 * runs after the new lights exist and snapshots the floor's lights and groups, the sun, and the
 * edit view's current light group. Undo and Redo swap between the two snapshots: they delete one
 * set, recover the other, re-register associated lights, restore the sun, rebuild the UI layer and
 * call StateCall.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.LightsEdit;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class LightResetAction : ActionBase
    {
        /// <summary>
        /// Signature of the callback that reports the operation flag and layout type restored by
        /// Undo or Redo.
        /// </summary>
        public delegate void UpdataLogicState(bool isOp, LightsAutoLayout.LightsLayoutType layoutType);

        /// <summary>
        /// Called last in Undo with the initial values and last in Redo with the end values; it may
        /// be null.
        /// </summary>
        public UpdataLogicState StateCall;

        /// <summary>
        /// Lights present before the reset. Execute and Redo delete them, and Undo recovers them.
        /// </summary>
        private List<EmLight> m_LightsBeforeReset = new List<EmLight>();
        /// <summary>
        /// Lights found on the floor by OnEnd. Undo deletes them, and Redo recovers them.
        /// </summary>
        private List<EmLight> m_LightsAfterReset = new List<EmLight>();

        /// <summary>
        /// Groups from before (Pre) and after (Nex) the reset, handled the same way as the two
        /// light lists.
        /// </summary>
        private List<ObjectGroup> m_objGroupPre = new List<ObjectGroup>();
        private List<ObjectGroup> m_objGroupNex = new List<ObjectGroup>();

        private Vector3 m_vInitPos = Vector3.zero;
        private Vector3 m_vEndPos = Vector3.zero;
        private Color m_InitLightColor = Color.white;
        private float m_InitIntensity = 1;
        private Color m_EndLightColor = Color.white;
        private float m_EndIntensity = 1;
        /// <summary>
        /// Sun captured in OnInstantiate and reused by OnEnd, Undo and Redo, so it must be set
        /// there before any of them runs.
        /// </summary>
        private UnrealSun m_Sun;
        private float m_InitAngle;
        private float m_EndAngle;
        /// <summary>
        /// Passed to StateCall by Undo.
        /// </summary>
        public bool m_InitIsOp = false;
        public LightsAutoLayout.LightsLayoutType m_InitLayoutType;
        public bool m_EndIsOp = false;
        public LightsAutoLayout.LightsLayoutType m_EndLayoutType;
        /// <summary>
        /// The edit view's current light group as of OnEnd. Redo puts it back; Undo does not touch
        /// it.
        /// </summary>
        private LightLogicGroup m_EndGroup = null;

        public override void OnInstantiate(object obj, params object[] args)
        {
            // obj must be an object[] with a light list at index 0 and a group list at index 1;
            // args is not read. A null list adds nothing.
            object[] objs = obj as object[];
            List<EmLight> lstLight = objs[0] as List<EmLight>;
            List<ObjectGroup> lstGroup = objs[1] as List<ObjectGroup>;
            if ((lstLight != null && lstLight.Count >= 0) || (lstGroup != null && lstGroup.Count >= 0))
            {
                if (lstLight != null)
                {
                    m_LightsBeforeReset.AddRange(lstLight);
                }

                if (lstGroup != null)
                {
                    m_objGroupPre.AddRange(lstGroup);
                }
                // The sun and layout state are read only inside this branch, and OnEnd, Undo and
                // Redo all rely on m_Sun being set here.
                m_Sun = TSingleton<House>.Instance().UnrealSun;
                m_vInitPos = m_Sun.Postion;
                m_InitLightColor = m_Sun.SunColor;
                m_InitIntensity = m_Sun.Intensity;
                m_InitAngle = m_Sun.AngleX;
                m_InitLayoutType = TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType;
            }

        }

        public override void OnEnd()
        {
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            // Takes every light and light group on the current floor as the after-reset state, so
            // this must run after the reset has created its lights.
            m_LightsAfterReset.AddRange(floor.GetAllLights(false));
            m_objGroupNex.AddRange(floor.GetAllLightsObjGroups(false));
            m_vEndPos = m_Sun.Postion;
            m_EndLightColor = m_Sun.SunColor;
            m_EndIntensity = m_Sun.Intensity;
            m_EndAngle = m_Sun.AngleX;
            m_EndGroup = TSingleton<UIController>.Instance().GetView<LightsEditView>().CurrentLightGroup;
        }

        /// <summary>
        /// Only removes the before-reset lights and groups and reports true; nothing is created
        /// here, and OnEnd reads the floor's state later.
        /// </summary>
        public override bool Execute()
        {
            if (m_LightsBeforeReset.Count >= 0 || m_objGroupPre.Count >= 0)
            {
                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    m_LightsBeforeReset[i].DeleteMe();
                }
                for (int i = 0; i < m_objGroupPre.Count; i++)
                {
                    m_objGroupPre[i].DeleteMe();
                }
                return true;
            }
            return false;
        }



        /// <summary>
        /// Tells whether lstLights differs from the before-reset lights, pairing them by index. It
        /// returns false at once when there were no before-reset lights, even if the sun changed.
        /// Otherwise the first difference found returns true: a different count, a change to the
        /// sun, or any pair differing in position (0.0001), rotation, exact color, intensity
        /// (0.001), rectangle width or height (0.001), or spot or point range (0.001).
        /// </summary>
        private bool IsExecuteAction(List<EmLight> lstLights)
        {
            if (m_LightsBeforeReset != null && m_LightsBeforeReset.Count > 0)
            {
                if (m_LightsBeforeReset.Count != lstLights.Count)
                {
                    return true;
                }

                if (!CGMath.IsZeroFloat(m_InitIntensity - m_Sun.Intensity, 0.001f) || m_InitLightColor != m_Sun.SunColor || !CGMath.IsZeroFloat(m_InitAngle - m_Sun.AngleX, 0.001f) || !CGMath.IsZeroVector(m_vInitPos - m_Sun.Postion, 0.0001f))
                {
                    return true;
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    if (!CGMath.IsZeroVector(m_LightsBeforeReset[i].GetPosition() - lstLights[i].GetPosition(), 0.0001f))
                    {
                        return true;
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    // Two rotations count as equal when their dot product is within 0.0001 of 1,
                    // which means the orientations differ by less than about 1.6 degrees.
                    if (!CGMath.IsZeroFloat(Quaternion.Dot(m_LightsBeforeReset[i].GetRotation(), lstLights[i].GetRotation()) - 1f, 0.0001f))
                    {
                        return true;
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    Color ca = m_LightsBeforeReset[i].GetColor();
                    Color cb = lstLights[i].GetColor();
                    if (ca != cb)
                    {
                        return true;
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    // Example: intensities 1.0 and 1.0005 differ by 0.0005, which is inside the
                    // 0.001 tolerance, so they match.
                    if (!CGMath.IsZeroFloat(m_LightsBeforeReset[i].GetIntensity() - lstLights[i].GetIntensity(), 0.001f))
                    {
                        return true;
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    // Width, and below it height, are compared only when the before-reset light is
                    // a rectangle; the paired light's type is not checked.
                    if (m_LightsBeforeReset[i].GetLightType() == LightType.Rectangle)
                    {
                        if (!CGMath.IsZeroFloat(m_LightsBeforeReset[i].GetWidth() - lstLights[i].GetWidth(), 0.001f))
                        {
                            return true;
                        }
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    if (m_LightsBeforeReset[i].GetLightType() == LightType.Rectangle)
                    {
                        if (!CGMath.IsZeroFloat(m_LightsBeforeReset[i].GetHeight() - lstLights[i].GetHeight(), 0.001f))
                        {
                            return true;
                        }
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    if (m_LightsBeforeReset[i].GetLightType() == LightType.Spot || m_LightsBeforeReset[i].GetLightType() == LightType.Point)
                    {
                        if (!CGMath.IsZeroFloat(m_LightsBeforeReset[i].GetRange() - lstLights[i].GetRange(), 0.001f))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public override void Undo()
        {
            // The after-reset objects are deleted first, so that only the before-reset set is live
            // when the associations and UI layer are rebuilt.
            for (int i = 0; i < m_LightsAfterReset.Count; i++)
            {
                m_LightsAfterReset[i].DeleteMe();
            }

            for (int i = 0; i < m_objGroupNex.Count; i++)
            {
                m_objGroupNex[i].DeleteMe();
            }

            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            // The association registry is cleared, then refilled from each recovered light's own
            // AssociatedLightsIndex, so it ends up describing only the restored set.
            floor.CurrentHSLightGroupMgr.m_AssociatedLight.ClearAssociatedLights();
            for (int i = 0; i < m_LightsBeforeReset.Count; i++)
            {
                m_LightsBeforeReset[i].Recover();
                floor.CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(m_LightsBeforeReset[i], m_LightsBeforeReset[i].AssociatedLightsIndex);
            }

            // The floor's group list is emptied before the before-reset groups are recovered.
            // Their EmLight children are registered as associated lights, and children of other
            // types are skipped by the as cast.
            floor.ClearAllLightsObjectGroups();
            for (int i = 0; i < m_objGroupPre.Count; i++)
            {
                m_objGroupPre[i].Recover();
                List<Spawn3D> lstSpawn = m_objGroupPre[i].Children;
                for (int j = 0; j < lstSpawn.Count; j++)
                {
                    EmLight light = lstSpawn[j] as EmLight;
                    if (light != null)
                    {
                        floor.CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(light, light.AssociatedLightsIndex);
                    }
                }
            }
            // The sun's fields are written back before SetSun, which receives the restored angle
            // and the floor bounds' centre turned into a Vector3 with 0.
            m_Sun.Postion = m_vInitPos;
            m_Sun.Intensity = m_InitIntensity;
            m_Sun.SunColor = m_InitLightColor;
            m_Sun.AngleX = m_InitAngle;
            m_Sun.SetSun(m_Sun.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center, 0));
            // Rebuilds the edit UI's layer from the restored lights and groups.
            TSingleton<LightsEditOperation>.Instance().InitHSLightLayer(m_LightsBeforeReset, m_objGroupPre);

            if (StateCall != null)
            {
                StateCall(m_InitIsOp, m_InitLayoutType);
            }
        }
        public override void Redo()
        {
            // Mirrors Undo with the two snapshots swapped.
            for (int i = 0; i < m_LightsBeforeReset.Count; i++)
            {
                m_LightsBeforeReset[i].DeleteMe();
            }
            for (int i = 0; i < m_objGroupPre.Count; i++)
            {
                m_objGroupPre[i].DeleteMe();
            }

            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
            floor.CurrentHSLightGroupMgr.m_AssociatedLight.ClearAssociatedLights();
            for (int i = 0; i < m_LightsAfterReset.Count; i++)
            {
                m_LightsAfterReset[i].Recover();
                floor.CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(m_LightsAfterReset[i], m_LightsAfterReset[i].AssociatedLightsIndex);
            }

            floor.ClearAllLightsObjectGroups();
            for (int i = 0; i < m_objGroupNex.Count; i++)
            {
                m_objGroupNex[i].Recover();
                List<Spawn3D> lstSpawn = m_objGroupNex[i].Children;
                for (int j = 0; j < lstSpawn.Count; j++)
                {
                    EmLight light = lstSpawn[j] as EmLight;
                    if (light != null)
                    {
                        floor.CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(light, light.AssociatedLightsIndex);
                    }
                }
            }
            m_Sun.Postion = m_vEndPos;
            m_Sun.Intensity = m_EndIntensity;
            m_Sun.SunColor = m_EndLightColor;
            m_Sun.AngleX = m_EndAngle;
            m_Sun.SetSun(m_Sun.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center, 0));
            TSingleton<LightsEditOperation>.Instance().InitHSLightLayer(m_LightsAfterReset, m_objGroupNex);
            // Unlike Undo, Redo also restores the edit view's current light group recorded in
            // OnEnd.
            TSingleton<UIController>.Instance().GetView<LightsEditView>().CurrentLightGroup = m_EndGroup;
            if (StateCall != null)
            {
                // Passes m_EndIsOp together with the end layout type.
                StateCall(m_EndIsOp, m_EndLayoutType);
            }
        }
    }
}
