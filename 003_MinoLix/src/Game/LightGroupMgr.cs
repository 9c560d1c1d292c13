/*
 * Keeps two parallel sets of light groups. The Hray fields are used when a floor's
 * CurrentLightAppliedType is AppliedRenderServer, and the Vray fields when it is Applied3dMaxVary;
 * each set has a list of saved LightLogicGroup entries and one current working group. A current
 * group can be filled from another group, from a floor's live lights and light object groups, or
 * from XML. ApplyLights or ApplyCopyLights then puts a group back onto a floor: it deletes what is
 * there, rebuilds m_AssociatedLight and copies the group's sun values into the single UnrealSun
 * owned by House.Instance(). The XML readers and writers are paired by element name:
 * HrayLights/VrayLights hold the current groups, and HrayLightGroups/VrayLightGroups hold the
 * saved lists. Lights and object groups read from XML are spawned and then DeleteMe'd at once, and
 * ApplyLights calls Recover on them when a group is applied.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Game.HouseManager;
using System.Xml;
using MinoLix.DataMgr;
using MinoLix.Core;
using MinoLix.Game.Main;
using PritaDex.Utility;

namespace MinoLix.Game
{

    /// <summary>
    /// Has no constructor logic; every method reaches the scene through House.Instance(), the Floor
    /// passed in, or the EmLight and ObjectGroup objects stored in the groups.
    /// </summary>
    public class LightGroupMgr
    {
        /// <summary>
        /// Saved render-server groups, filled by SerializeInGroupLights and written by
        /// SerializeOutLightGroup. GetHrayLightGroupLst returns this list itself, so anything a
        /// caller adds to it is also saved.
        /// </summary>
        List<LightLogicGroup> m_HrayLightGroupLst = new List<LightLogicGroup>();     
        /// <summary>
        /// Saved Applied3dMaxVary groups, handled the same way as the Hray list through the Vray
        /// methods.
        /// </summary>
        List<LightLogicGroup> m_VrayLightGroupLst = new List<LightLogicGroup>();
        /// <summary>
        /// Working group for AppliedRenderServer. The field is never reassigned after construction;
        /// the Reset and serialize methods change its contents in place. A reference obtained from
        /// GetCurrentHrayLightGroup or GetCurrenterLightLogicGroup therefore keeps seeing later
        /// changes.
        /// </summary>
        LightLogicGroup m_CurrentHrayLightGroup = new LightLogicGroup();
        /// <summary>
        /// Working group for Applied3dMaxVary, kept in place the same way as the Hray one.
        /// </summary>
        LightLogicGroup m_CurrentVrayLightGroup = new LightLogicGroup();
        /// <summary>
        /// Last value resolved by the property getter. It is returned unchanged only when the
        /// current floor's applied type matches neither handled case.
        /// </summary>
        LightsAutoLayout.LightsLayoutType m_CurrentLightOperationType;
        /// <summary>
        /// Rebuilt from scratch by ApplyLights and ApplyCopyLights: it is cleared first, then given
        /// each re-added light together with that light's AssociatedLightsIndex.
        /// </summary>
        public AssociatedLight m_AssociatedLight = new AssociatedLight();

        /// <summary>
        /// Routes to the OperationType of the current group that matches the applied type of the
        /// house's current floor, so the same call touches the Hray group in one mode and the Vray
        /// group in the other.
        /// </summary>
        public LightsAutoLayout.LightsLayoutType CurrentLightOperationType
        {
            // For an applied type outside the two cases, the switch assigns nothing and the
            // previously cached value comes back.
            get
            {
                switch (House.Instance().GetCurrentFloor().CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        m_CurrentLightOperationType = m_CurrentHrayLightGroup.OperationType;
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        m_CurrentLightOperationType = m_CurrentVrayLightGroup.OperationType;
                        break;
                }

                return m_CurrentLightOperationType;
            }
            // For an applied type outside the two cases, the assignment is dropped and neither
            // group changes.
            set
            {
                switch (House.Instance().GetCurrentFloor().CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        m_CurrentHrayLightGroup.OperationType = value;
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        m_CurrentVrayLightGroup.OperationType = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps an applied type to its current group: AppliedRenderServer gives the Hray group and
        /// Applied3dMaxVary the Vray group. Any other value returns null. The callers below use the
        /// result without a null check, so they need one of the two handled types.
        /// </summary>
        public LightLogicGroup GetCurrenterLightLogicGroup(LightAppliedType appliedType)
        {
            LightLogicGroup currentLightGroup = null;

            switch (appliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    currentLightGroup = m_CurrentHrayLightGroup;
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    currentLightGroup = m_CurrentVrayLightGroup;
                    break;
            }

            return currentLightGroup;
        }

        /// <summary>
        /// Removes one light from the current group's HSLights, and a light not in the list is
        /// ignored. List.Remove takes out only the first match. The light is not deleted from the
        /// scene here.
        /// </summary>
        public void ClearCurrenterLight(LightAppliedType appliedType,EmLight light)
        {
            LightLogicGroup group = GetCurrenterLightLogicGroup(appliedType);

            if (group.HSLights.Contains(light))
            {
                group.HSLights.Remove(light);
            }
        }

        /// <summary>
        /// Same as ClearCurrenterLight, but for an ObjectGroup in HSLightObjectGroup; the group
        /// object itself is left alive.
        /// </summary>
        public void ClearCurrenterLighGroup(LightAppliedType appliedType, ObjectGroup objgrp)
        {
            LightLogicGroup group = GetCurrenterLightLogicGroup(appliedType);

            if(group.HSLightObjectGroup.Contains(objgrp))
            {
                group.HSLightObjectGroup.Remove(objgrp);
            }
        }

        /// <summary>
        /// Picks the target from the given floor's applied type rather than from the house's
        /// current floor, so it can hit a different group than CurrentLightOperationType would. The
        /// data is copied in, not stored by reference.
        /// </summary>
        public void SetCurrenterLightLogicGroup(LightLogicGroup lightLogicGroup, Floor floor)
        {
            switch (floor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    ResetHrayLightGroup(lightLogicGroup);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    ResetVrayLightGroup(lightLogicGroup);
                    break; 
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; DeleteHrayLightGroup and ClearHrayLightGroup change
        /// the same instance.
        /// </summary>
        public List<LightLogicGroup> GetHrayLightGroupLst()
        { 
            return m_HrayLightGroupLst; 
        }

        public List<LightLogicGroup> GetVrayLightGroupLst()
        {
            return m_VrayLightGroupLst;
        }

        /// <summary>
        /// True when the current Hray group holds no lights, since Count is never negative. Object
        /// groups are not counted, so a group that has only light object groups still returns true.
        /// </summary>
        public bool IsGraneratorHrayLights()
        {
            return m_CurrentHrayLightGroup.HSLights.Count <= 0;
        }

        /// <summary>
        /// Vray counterpart: true when the current Vray group's HSLights is empty, whatever its
        /// object groups hold.
        /// </summary>
        public bool IsGraneratorVrayLights()
        {
            return m_CurrentVrayLightGroup.HSLights.Count <= 0;
        }

        /// <summary>
        /// The local holds the same list instance as the group, so ListAddUnique changes the
        /// current group's HSLightObjectGroup directly.
        /// </summary>
        public void AddHsLightsObjGroup(ObjectGroup objGroup, LightAppliedType appliedType)
        {
            List<ObjectGroup> objGroupLst = GetCurrenterLightLogicGroup(appliedType).HSLightObjectGroup;

            StaticFuncs.ListAddUnique<ObjectGroup>(ref objGroupLst, objGroup);
        }

        /// <summary>
        /// Replaces the current Hray group with a snapshot of live lights; ResetCurrentLightsDoc
        /// uses this. With lightObjgrp given, it returns early only when both lists are empty.
        /// Example: 0 lights and 2 object groups clears HSLights, stores the 2 groups and takes the
        /// new sun. Without lightObjgrp, an empty light list returns at once and the group keeps
        /// its old lights, object groups and sun. Name, OperationType and GroupCreateTime are never
        /// touched.
        /// </summary>
        public void ResetHrayLightGroup(List<EmLight> lights, UnrealSun.UnrealSunParameters unrealSunData, List<ObjectGroup> lightObjgrp = null)
        {
            if (lightObjgrp != null)
            {
                if ((lights.Count == 0) && (lightObjgrp.Count == 0))
                {
                    return;
                }

                // Clearing before AddRange makes the list exactly lightObjgrp instead of adding to
                // the previous snapshot.
                m_CurrentHrayLightGroup.HSLightObjectGroup.Clear();
                m_CurrentHrayLightGroup.HSLightObjectGroup.AddRange(lightObjgrp);
            }
            else
            {
                if (lights.Count == 0)
                {
                    return;
                }
            }

            // Lights are replaced the same way. This runs whether or not lightObjgrp was given,
            // once the early-return checks have passed.
            m_CurrentHrayLightGroup.HSLights.Clear();
            m_CurrentHrayLightGroup.HSLights.AddRange(lights);

            m_CurrentHrayLightGroup.UnrealSun = unrealSunData;         
        }

        /// <summary>
        /// Copies every field of lightLogicGroup into the existing current object, so references to
        /// the current group stay valid. Both lists are cleared before copying, so passing the
        /// current group itself would leave both lists empty. The copied HSLights hold the same
        /// EmLight objects as the source group.
        /// </summary>
        public void ResetHrayLightGroup(LightLogicGroup lightLogicGroup)
        {
            m_CurrentHrayLightGroup.HSLights.Clear();
            m_CurrentHrayLightGroup.HSLightObjectGroup.Clear();
            m_CurrentHrayLightGroup.HSLights.AddRange(lightLogicGroup.HSLights);
            m_CurrentHrayLightGroup.HSLightObjectGroup.AddRange(lightLogicGroup.HSLightObjectGroup);
            m_CurrentHrayLightGroup.UnrealSun = lightLogicGroup.UnrealSun;
            m_CurrentHrayLightGroup.GroupName = lightLogicGroup.GroupName;
            m_CurrentHrayLightGroup.OperationType = lightLogicGroup.OperationType;
            m_CurrentHrayLightGroup.GroupCreateTime = lightLogicGroup.GroupCreateTime;
        }

        /// <summary>
        /// Vray counterpart of the copy above, with the same clear-then-copy order and the same
        /// field set.
        /// </summary>
        public void ResetVrayLightGroup(LightLogicGroup lightLogicGroup)
        {
            m_CurrentVrayLightGroup.HSLights.Clear();
            m_CurrentVrayLightGroup.HSLightObjectGroup.Clear();
            m_CurrentVrayLightGroup.HSLights.AddRange(lightLogicGroup.HSLights);
            m_CurrentVrayLightGroup.HSLightObjectGroup.AddRange(lightLogicGroup.HSLightObjectGroup);
            m_CurrentVrayLightGroup.UnrealSun = lightLogicGroup.UnrealSun;
            m_CurrentVrayLightGroup.GroupName = lightLogicGroup.GroupName;
            m_CurrentVrayLightGroup.OperationType = lightLogicGroup.OperationType;
            m_CurrentVrayLightGroup.GroupCreateTime = lightLogicGroup.GroupCreateTime;
        }


        /// <summary>
        /// Returns the working object itself, so changes made through it go straight into the state
        /// that ApplideHrayLightGroup and SerializeOutCurrentLightGroup use.
        /// </summary>
        public LightLogicGroup GetCurrentHrayLightGroup()
        {
            return m_CurrentHrayLightGroup;
        }
        /// <summary>
        /// Vray counterpart of the list-based ResetHrayLightGroup. The early-return rules are the
        /// same: it returns only when both lists are empty, or when lights is empty and no
        /// object-group list is given.
        /// </summary>
        public void ResetVrayLightGroup(List<EmLight> lights, UnrealSun.UnrealSunParameters unrealSunData, List<ObjectGroup> lightObjgrp = null)
        {
            if (lightObjgrp != null)
            {
                if ((lights.Count == 0) && (lightObjgrp.Count == 0))
                {
                    return;
                }

                m_CurrentVrayLightGroup.HSLightObjectGroup.Clear();
                m_CurrentVrayLightGroup.HSLightObjectGroup.AddRange(lightObjgrp);
            }
            else
            {
                if (lights.Count == 0)
                {
                    return;
                }
            }

            m_CurrentVrayLightGroup.HSLights.Clear();
            m_CurrentVrayLightGroup.HSLights.AddRange(lights);
            m_CurrentVrayLightGroup.UnrealSun = unrealSunData;
        }


        /// <summary>
        /// Returns the Vray working object itself, with the same sharing as
        /// GetCurrentHrayLightGroup.
        /// </summary>
        public LightLogicGroup GetCurrentVrayLightGroup()
        {
            return m_CurrentVrayLightGroup;
        }

        /// <summary>
        /// Puts the stored Hray objects themselves back onto the floor, not copies, so after this
        /// call those lights are the ones in the scene.
        /// </summary>
        public void ApplideHrayLightGroup(Floor floor)
        {
            ApplyLights(floor, m_CurrentHrayLightGroup);
        }

        /// <summary>
        /// Vray counterpart, applying m_CurrentVrayLightGroup through the same ApplyLights path.
        /// </summary>
        public void ApplideVrayLightGroup(Floor floor)
        {
            ApplyLights(floor, m_CurrentVrayLightGroup);
        }

        /// <summary>
        /// Replaces whatever lights are on floor with lightGroup's. Order matters: the floor's
        /// existing lights and light object groups are deleted and m_AssociatedLight is cleared
        /// before anything is re-added. That way the association data ends up holding only this
        /// group's lights and object-group child lights.
        /// </summary>
        void ApplyLights(Floor floor, LightLogicGroup lightGroup)
        {
            // delete remaining lights
            List<EmLight> lights = floor.GetAllLights(false);
            for (int i = 0; i < lights.Count; ++i)
                lights[i].DeleteMe();

            // Light object groups on the floor are removed as well; ApplyCopyLights skips this
            // step.
            List<ObjectGroup> objGrpLst = floor.GetAllLightsObjGroups(false);
            for (int i = 0; i < objGrpLst.Count; ++i)
            {
                objGrpLst[i].DeleteMe();
            }

            // reset associate lighs
            m_AssociatedLight.ClearAssociatedLights();


            // re-add lights   
            for (int i = 0; i < lightGroup.HSLights.Count; ++i)
            {
                // Recover runs first so the light is live again before floor.AddLight takes it and
                // before its AssociatedLightsIndex is registered.
                lightGroup.HSLights[i].Recover();
                floor.AddLight(lightGroup.HSLights[i]);
                m_AssociatedLight.AddAssociatedLights(lightGroup.HSLights[i], lightGroup.HSLights[i].AssociatedLightsIndex);
            }


            // re-add light objs
            List<ObjectGroup> lightObjLst = lightGroup.HSLightObjectGroup;
            for (int i = 0; i < lightObjLst.Count; i++)
            {
                // Resotre the light group
                if (lightObjLst[i].IsDeleted())
                {
                    // Only groups flagged as deleted are recovered; a group that is already live
                    // stays as it is. Its child lights are still recovered and registered below
                    // either way.
                    lightObjLst[i].Recover();
                }

                // Generate the associated index for each light
                List<Spawn3D> lightLst = lightObjLst[i].Children;
                // Child lights of each object group are registered in m_AssociatedLight, but they
                // are not passed to floor.AddLight; only HSLights go through that call.
                for (int j = 0; j < lightLst.Count; j++)
                {
                    // Children can hold objects that are not lights; the as-cast gives null for
                    // those and they are skipped.
                    EmLight light = lightLst[j] as EmLight;
                    if (light != null)
                    {
                        light.Recover();
                        m_AssociatedLight.AddAssociatedLights(light, light.AssociatedLightsIndex);
                    }
                }

            }

            // reset UnrealSun data
            UnrealSun sun = House.Instance().UnrealSun;
            // The group's stored sun values overwrite the single UnrealSun held by
            // House.Instance(). Position goes to the property spelled Postion.
            UnrealSun.UnrealSunParameters param = lightGroup.UnrealSun;
            sun.AngleY = param.AngleY;
            sun.AngleX = param.AngleX;
            sun.SunColor = param.SunColor;
            sun.Intensity = param.Intensity;
            sun.Postion = param.Position;

            // Intensity above 0 turns the sun on and sets Day. At 0 or below, the sun is turned
            // off and Night is set only when the group has HSLights. Example: intensity 0 with 3
            // lights gives Night. Intensity 0 with no HSLights, even if object groups hold lights,
            // leaves both the sun's active state and the outdoor type as they were.
            if (param.Intensity > 0)
            {
                sun.SetSunActive(true);
                House.Instance().SetOutDoorType(OutDoorType.Day);
            }
            else if (lightGroup.HSLights.Count > 0 && param.Intensity <= 0)
            {
                sun.SetSunActive(false);
                House.Instance().SetOutDoorType(OutDoorType.Night);
            }

            // The sun is placed from AngleX and the floor bound's center passed through
            // CGMath.Vector2ToVector3 with 0. AngleY is stored above but not passed to SetSun.
            sun.SetSun(param.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center, 0));
        }

        /// <summary>
        /// Applies a group by making copies, so lightGroup's own objects stay untouched and the
        /// group can be applied again. Unlike ApplyLights, it deletes only the floor's existing
        /// lights, not its light object groups. It also calls neither floor.AddLight for the copied
        /// lights nor Recover for the copied object groups. The copies and their child lights are
        /// registered in m_AssociatedLight, and the sun is handled exactly as in ApplyLights.
        /// </summary>
        public void ApplyCopyLights(Floor floor, LightLogicGroup lightGroup)
        {
            // delete remaining lights
            List<EmLight> lights = floor.GetAllLights(false);
            for (int i = 0; i < lights.Count; ++i)
                lights[i].DeleteMe();                      

            // reset associate lighs
            m_AssociatedLight.ClearAssociatedLights();

            // re-add lights   
            for (int i = 0; i < lightGroup.HSLights.Count; ++i)
            {               
                // CopyLights makes a new light from the stored one. The following Recover acts on
                // the copy, and the original in the group stays as it was.
                var tempLight = EmLight.CopyLights( lightGroup.HSLights[i]);

                tempLight.Recover();
                m_AssociatedLight.AddAssociatedLights(tempLight, tempLight.AssociatedLightsIndex);
            }


            // re-add light objs
            List<ObjectGroup> lightObjLst = lightGroup.HSLightObjectGroup;
            for (int i = 0; i < lightObjLst.Count; i++)
            {
                // Each object group is copied too, and the associated indexes are read from the
                // copy's children rather than from the stored group.
                ObjectGroup lightObjGrp = ObjectGroup.CopyObjectGroup(lightObjLst[i]);
                // A copy that comes back null is skipped, and the remaining object groups are
                // still processed.
                if (lightObjGrp != null)
                {
                    // Generate the associated index for each light
                    List<Spawn3D> lightLst = lightObjGrp.Children;
                    for (int j = 0; j < lightLst.Count; j++)
                    {
                        EmLight light = lightLst[j] as EmLight;
                        if (light != null)
                        {
                            m_AssociatedLight.AddAssociatedLights(light, light.AssociatedLightsIndex);
                        }
                    }
                }
               

            }

            // reset UnrealSun data
            UnrealSun sun = House.Instance().UnrealSun;
            // From here on the steps match ApplyLights: the house's UnrealSun takes this group's
            // values.
            UnrealSun.UnrealSunParameters param = lightGroup.UnrealSun;
            sun.AngleY = param.AngleY;
            sun.AngleX = param.AngleX;
            sun.SunColor = param.SunColor;
            sun.Intensity = param.Intensity;
            sun.Postion = param.Position;

            // Same sun rule as ApplyLights: intensity above 0 means on and Day; 0 or below means
            // off and Night only if HSLights is not empty.
            if (param.Intensity > 0)
            {
                sun.SetSunActive(true);
                House.Instance().SetOutDoorType(OutDoorType.Day);
            }
            else if (lightGroup.HSLights.Count > 0 && param.Intensity <= 0)
            {
                sun.SetSunActive(false);
                House.Instance().SetOutDoorType(OutDoorType.Night);
            }

            // The sun is placed from AngleX and the floor bound's center, as in ApplyLights.
            sun.SetSun(param.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center, 0));
        }

        /// <summary>
        /// Acts only if group is in the saved Hray list, and an unknown group is ignored. Each of
        /// its HSLights is deleted before the group is removed. Its object groups are not deleted
        /// here.
        /// </summary>
        public void DeleteHrayLightGroup(LightLogicGroup group)
        {
            if (m_HrayLightGroupLst.Contains(group))
            {
                //remove all lights in assiociated light group
                for (int i = 0; i < group.HSLights.Count; ++i)
                {
                    group.HSLights[i].DeleteMe();
                }

                m_HrayLightGroupLst.Remove(group);
            }
        }

        /// <summary>
        /// Vray counterpart: for a group in the saved Vray list, its HSLights are deleted and then
        /// the group is removed.
        /// </summary>
        public void DeleteVrayLightGroup(LightLogicGroup group)
        {
            if (m_VrayLightGroupLst.Contains(group))
            {
                //remove all lights in assiociated light group
                for (int i = 0; i < group.HSLights.Count; ++i)
                {
                    group.HSLights[i].DeleteMe();
                }

                m_VrayLightGroupLst.Remove(group);
            }
        }

        /// <summary>
        /// Only empties the saved list; unlike DeleteHrayLightGroup, no light is deleted.
        /// </summary>
        public void ClearHrayLightGroup()
        {
            m_HrayLightGroupLst.Clear();
        }

        /// <summary>
        /// Only empties the saved Vray list; no light is deleted.
        /// </summary>
        public void ClearVrayLightGroup()
        {
            m_VrayLightGroupLst.Clear();
        }

        /// <summary>
        /// Loads the two current groups from the optional HrayLights and VrayLights children of
        /// parent, and a missing node leaves that group unchanged. Name and OperationType are
        /// overwritten, but lights and object groups are appended to whatever the group already
        /// holds.
        /// </summary>
        public void SerializeInCurrentGroupLights(XmlDocument doc, XmlNode parent)
        {
            //serial in for Hray
            XmlNode hrayLightGroupNode = parent.SelectSingleNode("HrayLights");
            if (hrayLightGroupNode != null)
            {
                List<EmLight> hsLights = new List<EmLight>();
                string groupName = XmlWrapper.GetNodeValue(hrayLightGroupNode, "Name");

                // OperationType falls back to Custom when the node is absent or not an integer.
                // Any integer is cast with no range check, so 99 would become an enum value with
                // no named member.
                string layoutLightsTypeStr = XmlWrapper.GetNodeValue(hrayLightGroupNode, "OperationType");
                LightsAutoLayout.LightsLayoutType layoutLightTpye = LightsAutoLayout.LightsLayoutType.Custom;
                if (layoutLightsTypeStr != null)
                {
                    int temp = -1;
                    if (int.TryParse(layoutLightsTypeStr, out temp))
                    {
                        layoutLightTpye = (LightsAutoLayout.LightsLayoutType)temp;
                    }
                }

                XmlNodeList lightNodeLst = hrayLightGroupNode.SelectNodes("Light");
                foreach (XmlNode lightNode in lightNodeLst)
                {
                    // create the light data
                    string lightTypeStr = XmlWrapper.GetNodeValue(lightNode, "Type");
                    int lightType = -1;
                    // Only types 0 to 3 are accepted. A value that is not a number or is out of
                    // range logs a warning and skips that Light node, and the rest still load.
                    if (!int.TryParse(lightTypeStr, out lightType) || lightType < 0 || lightType > 3)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Invalid light type found.");
                        continue;
                    }

                    LightType ltType = (LightType)lightType;
                    // The light is spawned with a default transform and a LightInfo of the parsed
                    // type; SerializeIn below then fills in its real data from the node.
                    EmLight instLight = Spawn3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(ltType), PlaceType.Floor);
                    if (instLight == null)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Light creating fails.");
                        continue;
                    }

                    string strAssociatedIndex = string.Empty;
                    // The associatedIndex attribute is optional. A missing or empty value leaves
                    // the spawned light's AssociatedLightsIndex as it was, and this index is later
                    // passed to m_AssociatedLight by ApplyLights.
                    if (lightNode.Attributes["associatedIndex"] != null)
                    {
                        strAssociatedIndex = lightNode.Attributes["associatedIndex"].Value;
                        if (!string.IsNullOrEmpty(strAssociatedIndex))
                        {
                            instLight.AssociatedLightsIndex = strAssociatedIndex;
                        }
                    }

                    //serial in/out the light data
                    if (instLight.SerializeIn(doc, lightNode))
                    {
                        // Only lights whose SerializeIn returns true are kept. DeleteMe takes the
                        // freshly spawned light out of the scene at once, and the group holds it
                        // as data until ApplyLights calls Recover on it.
                        StaticFuncs.ListAddUnique(ref hsLights, instLight);
                        instLight.DeleteMe();
                    }
                }
                m_CurrentHrayLightGroup.GroupName = groupName;
                m_CurrentHrayLightGroup.OperationType = layoutLightTpye;
                m_CurrentHrayLightGroup.HSLights.AddRange(hsLights);

                // Sun angles, colour, intensity and position go into the group; any VrayParam
                // settings go to the house's live sun instead.
                SerializeInUnrealSun(doc, hrayLightGroupNode, m_CurrentHrayLightGroup);
                //serial in light Obj group
                XmlNode lightsObjGroupNode = hrayLightGroupNode.SelectSingleNode("ObjGroups");
                if (lightsObjGroupNode != null)
                {
                    XmlNodeList objGroupLst = lightsObjGroupNode.SelectNodes("ObjGroup");
                    List<ObjectGroup> objGroup = new List<ObjectGroup>();
                    foreach (XmlNode objNode in objGroupLst)
                    {
                        // The shared ObjectGroupTemplate is filled from the node and then
                        // Instantiate builds a group from it. The template is reused for every
                        // node, so each one is instantiated before the next node is read.
                        if (ObjectGroupTemplate.Instance.LigthObjGroupSerializeIn(doc, objNode))
                        {
                            ObjectGroup templObj = ObjectGroupTemplate.Instantiate();
                            // Deleted at once like the lights above; ApplyLights recovers groups
                            // whose IsDeleted is true.
                            templObj.DeleteMe();
                            StaticFuncs.ListAddUnique(ref objGroup, templObj);
                        }
                    }
                    m_CurrentHrayLightGroup.HSLightObjectGroup.AddRange(objGroup);
                }
            }

            //serial in for Vray
            XmlNode vrayLightGroupNode = parent.SelectSingleNode("VrayLights");
            // Mirrors the Hray section step by step, filling m_CurrentVrayLightGroup from
            // VrayLights.
            if (vrayLightGroupNode != null)
            {
                List<EmLight> hsLights = new List<EmLight>();
                string groupName = XmlWrapper.GetNodeValue(vrayLightGroupNode, "Name");

                string layoutLightsTypeStr = XmlWrapper.GetNodeValue(vrayLightGroupNode, "OperationType");
                // Same fallback as the Hray section: Custom when the node is absent or not an
                // integer.
                LightsAutoLayout.LightsLayoutType layoutLightTpye = LightsAutoLayout.LightsLayoutType.Custom;
                if (layoutLightsTypeStr != null)
                {
                    int temp = -1;
                    if (int.TryParse(layoutLightsTypeStr, out temp))
                    {
                        layoutLightTpye = (LightsAutoLayout.LightsLayoutType)temp;
                    }
                }

                XmlNodeList lightNodeLst = vrayLightGroupNode.SelectNodes("Light");
                foreach (XmlNode lightNode in lightNodeLst)
                {
                    // create the light data
                    string lightTypeStr = XmlWrapper.GetNodeValue(lightNode, "Type");
                    int lightType = -1;
                    // Same 0 to 3 type check as above; a bad entry is skipped with a warning.
                    if (!int.TryParse(lightTypeStr, out lightType) || lightType < 0 || lightType > 3)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Invalid light type found.");
                        continue;
                    }

                    LightType ltType = (LightType)lightType;
                    EmLight instLight = Spawn3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(ltType), PlaceType.Floor);
                    if (instLight == null)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Light creating fails.");
                        continue;
                    }

                    string strAssociatedIndex = string.Empty;
                    if (lightNode.Attributes["associatedIndex"] != null)
                    {
                        strAssociatedIndex = lightNode.Attributes["associatedIndex"].Value;
                        if (!string.IsNullOrEmpty(strAssociatedIndex))
                        {
                            instLight.AssociatedLightsIndex = strAssociatedIndex;
                        }
                    }

                    //serial in/out the light data
                    if (instLight.SerializeIn(doc, lightNode))
                    {
                        // As in the Hray section, a loaded light is kept but taken out of the
                        // scene until a group is applied.
                        StaticFuncs.ListAddUnique(ref hsLights, instLight);
                        instLight.DeleteMe();
                    }
                }
                m_CurrentVrayLightGroup.GroupName = groupName;
                m_CurrentVrayLightGroup.OperationType = layoutLightTpye;
                m_CurrentVrayLightGroup.HSLights.AddRange(hsLights);

                // For this group the VrayParam node, if present, is the usual source of the live
                // sun's shadow settings.
                SerializeInUnrealSun(doc, vrayLightGroupNode, m_CurrentVrayLightGroup);
 
                //serial in light Obj group
                XmlNode lightsObjGroupNode = vrayLightGroupNode.SelectSingleNode("ObjGroups");
                if (lightsObjGroupNode != null)
                {
                    XmlNodeList objGroupLst = lightsObjGroupNode.SelectNodes("ObjGroup");
                    List<ObjectGroup> objGroup = new List<ObjectGroup>();
                    foreach (XmlNode objNode in objGroupLst)
                    {
                        // Same template-then-Instantiate sequence as the Hray section.
                        if (ObjectGroupTemplate.Instance.LigthObjGroupSerializeIn(doc, objNode))
                        {
                            ObjectGroup templObj = ObjectGroupTemplate.Instantiate();
                            templObj.DeleteMe();
                            StaticFuncs.ListAddUnique(ref objGroup, templObj);
                        }
                    }
                    m_CurrentVrayLightGroup.HSLightObjectGroup.AddRange(objGroup);
                }
            }
        }  

        /// <summary>
        /// Loads saved groups. Each HrayLights child of HrayLightGroups and each VrayLights child
        /// of VrayLightGroups becomes a new LightLogicGroup appended to the matching list. Groups
        /// already in the lists are kept, so loading twice yields both sets.
        /// </summary>
        public void SerializeInGroupLights(XmlDocument doc, XmlNode parent)
        {
            //serial in for Hray
            XmlNode hrayLightGroupNode = parent.SelectSingleNode("HrayLightGroups");
            if (hrayLightGroupNode != null)
            {
                XmlNodeList lightsGroupLst = hrayLightGroupNode.SelectNodes("HrayLights");
                if (lightsGroupLst != null)
                {
                    for (int i = 0; i < lightsGroupLst.Count; i++)
                    {
                        List<EmLight> hsLights = new List<EmLight>();
                        string groupName = XmlWrapper.GetNodeValue(lightsGroupLst[i], "Name");

                        string layoutLightsTypeStr = XmlWrapper.GetNodeValue(lightsGroupLst[i], "OperationType");
                        // The fallback here is EarlyMorning, not Custom as for the current groups.
                        LightsAutoLayout.LightsLayoutType layoutLightTpye = LightsAutoLayout.LightsLayoutType.EarlyMorning;
                        if (layoutLightsTypeStr != null)
                        {
                            int temp = -1;
                            if (int.TryParse(layoutLightsTypeStr, out temp))
                            {
                                layoutLightTpye = (LightsAutoLayout.LightsLayoutType)temp;
                            }
                        }

                        // UpdateTime is kept as unparsed text and becomes GroupCreateTime, the
                        // value SerializeOutLightGroup writes back.
                        string updateTime = XmlWrapper.GetNodeValue(lightsGroupLst[i], "UpdateTime");

                        XmlNodeList lightNodeLst = lightsGroupLst[i].SelectNodes("Light");
                        foreach (XmlNode lightNode in lightNodeLst)
                        {
                            // create the light data
                            string lightTypeStr = XmlWrapper.GetNodeValue(lightNode, "Type");
                            int lightType = -1;
                            // Same 0 to 3 light type check as for the current groups.
                            if (!int.TryParse(lightTypeStr, out lightType) || lightType < 0 || lightType > 3)
                            {
                                Debug.LogWarning("[SerializeInGroupLights] Invalid light type found.");
                                continue;
                            }

                            LightType ltType = (LightType)lightType;
                            EmLight instLight = Spawn3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(ltType), PlaceType.Floor);
                            if (instLight == null)
                            {
                                Debug.LogWarning("[SerializeInGroupLights] Light creating fails.");
                                continue;
                            }

                            string strAssociatedIndex = string.Empty;
                            if (lightNode.Attributes["associatedIndex"] != null)
                            {
                                strAssociatedIndex = lightNode.Attributes["associatedIndex"].Value;
                                if (!string.IsNullOrEmpty(strAssociatedIndex))
                                {
                                    instLight.AssociatedLightsIndex = strAssociatedIndex;
                                }
                            }

                            //serial in/out the light data
                            if (instLight.SerializeIn(doc, lightNode))
                            {
                                // As with the current groups, loaded lights are taken out of the
                                // scene and kept only as data in the group.
                                StaticFuncs.ListAddUnique(ref hsLights, instLight);
                                instLight.DeleteMe();
                            }
                        }

                        // A new group is created for each node, so saved groups never share lists
                        // with each other or with the current groups.
                        LightLogicGroup lightLogicGroup = new LightLogicGroup();

                        //serial in light Obj group
                        XmlNode lightsObjGroupNode = lightsGroupLst[i].SelectSingleNode("ObjGroups");                       
                        if (lightsObjGroupNode != null)
                        {                           
                            XmlNodeList objGroupLst = lightsObjGroupNode.SelectNodes("ObjGroup");                                                      
                            foreach (XmlNode objNode in objGroupLst)
                            {
                                if (ObjectGroupTemplate.Instance.LigthObjGroupSerializeIn(doc, objNode))
                                {
                                    ObjectGroup templObj = ObjectGroupTemplate.Instantiate();
                                    // Object groups are also deleted right after they are built
                                    // and wait for ApplyLights to recover them.
                                    templObj.DeleteMe();
                                    lightLogicGroup.HSLightObjectGroup.Add(templObj);
                                }
                            }                           
                        }                        

                        lightLogicGroup.GroupName = groupName;
                        lightLogicGroup.OperationType = layoutLightTpye;
                        lightLogicGroup.GroupCreateTime = updateTime;
                        lightLogicGroup.HSLights.AddRange(hsLights);                       

                        // Called after the other fields are set; it replaces only the group's
                        // UnrealSun, and only if an UnrealSun child exists.
                        SerializeInUnrealSun(doc, lightsGroupLst[i], lightLogicGroup);

                        // Appended in document order, so list positions follow the order of the
                        // HrayLights nodes.
                        m_HrayLightGroupLst.Add(lightLogicGroup);
                    }
                }
            }

            //serial in for Vray
            XmlNode vrayLightGroupNode = parent.SelectSingleNode("VrayLightGroups");
            // Vray counterpart of the block above, with the same defaults and steps, appending to
            // m_VrayLightGroupLst.
            if (vrayLightGroupNode != null)
            {
                XmlNodeList vrayludeLightsLst = vrayLightGroupNode.SelectNodes("VrayLights");
                if (vrayludeLightsLst != null)
                {
                    for (int i = 0; i < vrayludeLightsLst.Count; i++)
                    {
                        List<EmLight> hsLights = new List<EmLight>();
                        string groupName = XmlWrapper.GetNodeValue(vrayludeLightsLst[i], "Name");

                        string layoutLightsTypeStr = XmlWrapper.GetNodeValue(vrayludeLightsLst[i], "OperationType");
                        // Same EarlyMorning fallback as the Hray saved groups.
                        LightsAutoLayout.LightsLayoutType layoutLightTpye = LightsAutoLayout.LightsLayoutType.EarlyMorning;
                        if (layoutLightsTypeStr != null)
                        {
                            int temp = -1;
                            if (int.TryParse(layoutLightsTypeStr, out temp))
                            {
                                layoutLightTpye = (LightsAutoLayout.LightsLayoutType)temp;
                            }
                        }

                        string updateTime = XmlWrapper.GetNodeValue(vrayludeLightsLst[i], "UpdateTime");

                        XmlNodeList lightNodeLst = vrayludeLightsLst[i].SelectNodes("Light");
                        foreach (XmlNode lightNode in lightNodeLst)
                        {
                            // create the light data
                            string lightTypeStr = XmlWrapper.GetNodeValue(lightNode, "Type");
                            int lightType = -1;
                            if (!int.TryParse(lightTypeStr, out lightType) || lightType < 0 || lightType > 3)
                            {
                                Debug.LogWarning("[SerializeInGroupLights] Invalid light type found.");
                                continue;
                            }

                            LightType ltType = (LightType)lightType;
                            EmLight instLight = Spawn3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(ltType), PlaceType.Floor);
                            if (instLight == null)
                            {
                                Debug.LogWarning("[SerializeInGroupLights] Light creating fails.");
                                continue;
                            }

                            string strAssociatedIndex = string.Empty;
                            if (lightNode.Attributes["associatedIndex"] != null)
                            {
                                strAssociatedIndex = lightNode.Attributes["associatedIndex"].Value;
                                if (!string.IsNullOrEmpty(strAssociatedIndex))
                                {
                                    instLight.AssociatedLightsIndex = strAssociatedIndex;
                                }
                            }

                            //serial in/out the light data
                            if (instLight.SerializeIn(doc, lightNode))
                            {
                                // Kept out of the scene until applied, as in the Hray branch.
                                StaticFuncs.ListAddUnique(ref hsLights, instLight);
                                instLight.DeleteMe();
                            }
                        }

                        LightLogicGroup lightLogicGroup = new LightLogicGroup();

                        //serial in light Obj group
                        XmlNode lightsObjGroupNode = vrayludeLightsLst[i].SelectSingleNode("ObjGroups");
                        if (lightsObjGroupNode != null)
                        {
                            XmlNodeList objGroupLst = lightsObjGroupNode.SelectNodes("ObjGroup");
                            foreach (XmlNode objNode in objGroupLst)
                            {
                                if (ObjectGroupTemplate.Instance.LigthObjGroupSerializeIn(doc, objNode))
                                {
                                    ObjectGroup templObj = ObjectGroupTemplate.Instantiate();
                                    templObj.DeleteMe();
                                    lightLogicGroup.HSLightObjectGroup.Add(templObj);
                                }
                            }                           
                        }                        
                        lightLogicGroup.GroupName = groupName;
                        lightLogicGroup.OperationType = layoutLightTpye;
                        lightLogicGroup.GroupCreateTime = updateTime;
                        lightLogicGroup.HSLights.AddRange(hsLights);

                        SerializeInUnrealSun(doc, vrayludeLightsLst[i], lightLogicGroup);

                        // Appended after any Vray groups already present.
                        m_VrayLightGroupLst.Add(lightLogicGroup);
                    }
                }             
            }
        }

        /// <summary>
        /// Fills group.UnrealSun from an UnrealSun child; without that child the group's sun stays
        /// unchanged. The three floats use float.Parse, which throws on text that is not a number
        /// and so ends the whole load.
        /// </summary>
        protected void SerializeInUnrealSun(XmlDocument doc, XmlNode parent, LightLogicGroup group)
        {
            XmlNode unrealSunNode = parent.SelectSingleNode("UnrealSun");
            if (unrealSunNode != null)
            {
                UnrealSun.UnrealSunParameters unrealSunparam = new UnrealSun.UnrealSunParameters();

                unrealSunparam.AngleX = float.Parse(XmlWrapper.GetNodeValue(unrealSunNode, "UnrealSunAngleX"));
                unrealSunparam.AngleY = float.Parse(XmlWrapper.GetNodeValue(unrealSunNode, "UnrealSunAngleY"));
                unrealSunparam.Intensity = float.Parse(XmlWrapper.GetNodeValue(unrealSunNode, "UnrealSunIntensity"));
                Color32 sunColor;
                XmlWrapper.GetColor(unrealSunNode, "UnrealSunColor", out sunColor);
                unrealSunparam.SunColor = sunColor;
                Vector3 sunLocation = Vector3.zero;
                XmlWrapper.GetVector3(unrealSunNode, "UnrealSunLocation", out sunLocation);
                unrealSunparam.Position = sunLocation;
                // IsActive is not read from the file but derived from intensity: 0.5 gives true,
                // and 0 or any negative value gives false.
                unrealSunparam.IsActive = unrealSunparam.Intensity > 0;
                group.UnrealSun = unrealSunparam;

                //serial in vray unreal sun param
                XmlNode vraySunNode = unrealSunNode.SelectSingleNode("VrayParam");
                // These values go into House.Instance().UnrealSun, not into the group, so each
                // group read with a VrayParam node overwrites what the previous one set.
                if (vraySunNode != null)
                {
                    UnrealSun sun = House.Instance().UnrealSun;
                    int tempInt;
                    XmlWrapper.GetInt(vraySunNode, "IsCastShadows", out tempInt);
                    // Stored as a byte and cast from int, which in the default unchecked context
                    // wraps: 256 would become 0.
                    sun.IsCastShadows = (byte)tempInt;
                    float tempFloat;
                    XmlWrapper.GetFloat(vraySunNode, "Hotspot", out tempFloat);
                    sun.Hotspot = tempFloat;
                    XmlWrapper.GetFloat(vraySunNode, "FallOff", out tempFloat);
                    sun.FallOff = tempFloat;
                    XmlWrapper.GetInt(vraySunNode, "ShadowGenerator", out tempInt);
                    sun.ShadowGenerator = tempInt;
                    XmlWrapper.GetInt(vraySunNode, "ConeShape", out tempInt);
                    sun.ConeShape = tempInt;

                    //serial in vray Shadow param
                    if (sun.ShadowGenerator == 5)   //VrayShadow
                    {
                        byte tempByte;
                        // Each shadow field is assigned only when its Get call returns true, so an
                        // absent entry keeps the sun's previous value; the five fields above do
                        // not check their results.
                        if (XmlWrapper.GetByte(vraySunNode, "VrayShadows_TransparentShadows", out tempByte))
                        {
                            sun.VrayShadows_TransparentShadows = tempByte;
                        }
                        if (XmlWrapper.GetFloat(vraySunNode, "VrayShadows_Bias", out tempFloat))
                        {
                            sun.VrayShadows_Bias = tempFloat;
                        }
                        if (XmlWrapper.GetByte(vraySunNode, "VrayShadows_AreaShadow", out tempByte))
                        {
                            sun.VrayShadows_AreaShadow = tempByte;
                        }
                        if (XmlWrapper.GetInt(vraySunNode, "VrayShadows_AreaShadowType", out tempInt))
                        {
                            sun.VrayShadows_AreaShadowType = tempInt;
                        }
                        if (XmlWrapper.GetFloat(vraySunNode, "VrayShadows_USize", out tempFloat))
                        {
                            sun.VrayShadows_USize = tempFloat;
                        }
                        if (XmlWrapper.GetFloat(vraySunNode, "VrayShadows_VSize", out tempFloat))
                        {
                            sun.VrayShadows_VSize = tempFloat;
                        }
                        if (XmlWrapper.GetFloat(vraySunNode, "VrayShadows_WSize", out tempFloat))
                        {
                            sun.VrayShadows_WSize = tempFloat;
                        }
                        if (XmlWrapper.GetInt(vraySunNode, "VrayShadows_Subdivs", out tempInt))
                        {
                            sun.VrayShadows_Subdivs = tempInt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the floor's applied type as its integer value, then snapshots the floor's lights
        /// into the matching current group. A later SerializeOutCurrentLightGroup call writes that
        /// snapshot.
        /// </summary>
        public void SerializeOutCurrentLightAPPlyType(XmlDocument doc, XmlNode parent, Floor floor)
        {
            LightAppliedType appliedType = floor.CurrentLightAppliedType;
            XmlWrapper.CreateNode(doc, parent, "CurrentLightApplyType", ((int)appliedType).ToString());

            ResetCurrentLightsDoc(floor);
        }

        void ResetCurrentLightsDoc(Floor floor)
        {
            //Unreal sun data
            UnrealSun sun = House.Instance().UnrealSun;
            // Captures the live sun as a parameter set. IsActive comes from IsLightOn here, while
            // the loader derives it from intensity.
            UnrealSun.UnrealSunParameters sunParam = new UnrealSun.UnrealSunParameters();
            sunParam.AngleX = sun.AngleX;
            sunParam.AngleY = sun.AngleY;
            sunParam.SunColor = sun.SunColor;
            sunParam.Intensity = sun.Intensity;
            sunParam.Position = sun.Postion;
            sunParam.IsActive = sun.IsLightOn;

            // For any other applied type nothing is snapshotted. If the floor has no lights and no
            // light object groups, the Reset call returns early and the current group keeps its
            // older contents, sun included.
            switch (floor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    ResetHrayLightGroup(floor.GetAllLights(false), sunParam, floor.GetAllLightsObjGroups(false));
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    ResetVrayLightGroup(floor.GetAllLights(false), sunParam, floor.GetAllLightsObjGroups(false));
                    break;
            }            
        }

        /// <summary>
        /// Writes both current groups, each as Name, OperationType, Light nodes, UnrealSun and
        /// ObjGroups, which is the layout SerializeInCurrentGroupLights reads. Both sections are
        /// always written, even for a group with no content.
        /// </summary>
        public void SerializeOutCurrentLightGroup(XmlDocument doc, XmlNode parent)
        {
            XmlNode hrayGroupNode = XmlWrapper.CreateSubNode(doc, parent, "HrayLights");
            XmlWrapper.CreateNode(doc, hrayGroupNode, "Name", m_CurrentHrayLightGroup.GroupName);
            XmlWrapper.CreateNode(doc, hrayGroupNode, "OperationType", ((int)m_CurrentHrayLightGroup.OperationType).ToString());

            List<EmLight> lightsCur = m_CurrentHrayLightGroup.HSLights;
            for (int i = 0; i < lightsCur.Count; ++i)
            {
                // Lights that belong to an object group are skipped here; the object groups are
                // written separately under ObjGroups below.
                if (!ObjectGroupTemplate.IsObjectGroupItem(lightsCur[i]))
                {
                    XmlNode lightNode = XmlWrapper.CreateSubNode(doc, hrayGroupNode, "Light");
                    lightsCur[i].SerializeOut(doc, lightNode);
                }
            }
            // Passing AppliedRenderServer means no VrayParam block is written for the Hray group.
            SerializeOutUnrealSun(doc, hrayGroupNode, m_CurrentHrayLightGroup.UnrealSun, LightAppliedType.AppliedRenderServer);

            List<ObjectGroup> objGroupsCur = m_CurrentHrayLightGroup.HSLightObjectGroup;
            // ObjGroups is created even when the list is empty, giving an element with no
            // children, which the reader accepts.
            XmlNode objGroupLstNode = XmlWrapper.CreateSubNode(doc, hrayGroupNode, "ObjGroups");
            for (int i = 0; i < objGroupsCur.Count; i++)
            {
                XmlNode objNode = XmlWrapper.CreateSubNode(doc, objGroupLstNode, "ObjGroup");
                objGroupsCur[i].SerializeOut(doc, objNode);
            }

            XmlNode vrayGroupNode = XmlWrapper.CreateSubNode(doc, parent, "VrayLights");
            XmlWrapper.CreateNode(doc, vrayGroupNode, "Name", m_CurrentVrayLightGroup.GroupName);
            XmlWrapper.CreateNode(doc, vrayGroupNode, "OperationType", ((int)m_CurrentVrayLightGroup.OperationType).ToString());

            List<EmLight> lightsCur2 = m_CurrentVrayLightGroup.HSLights;
            for (int i = 0; i < lightsCur2.Count; ++i)
            {
                // Same filter as for the Hray lights: object-group members are left to the
                // ObjGroups section.
                if (!ObjectGroupTemplate.IsObjectGroupItem(lightsCur2[i]))
                {
                    XmlNode lightNode = XmlWrapper.CreateSubNode(doc, vrayGroupNode, "Light");
                    lightsCur2[i].SerializeOut(doc, lightNode);
                }
            }
            // Passing Applied3dMaxVary adds the VrayParam block, taken from the live sun.
            SerializeOutUnrealSun(doc, vrayGroupNode, m_CurrentVrayLightGroup.UnrealSun, LightAppliedType.Applied3dMaxVary);

            List<ObjectGroup> objGroupsCur2 = m_CurrentVrayLightGroup.HSLightObjectGroup;
            XmlNode objGroupLstNode2 = XmlWrapper.CreateSubNode(doc, vrayGroupNode, "ObjGroups");
            for (int i = 0; i < objGroupsCur2.Count; i++)
            {
                XmlNode objNode = XmlWrapper.CreateSubNode(doc, objGroupLstNode2, "ObjGroup");
                objGroupsCur2[i].SerializeOut(doc, objNode);
            }
        }

        /// <summary>
        /// Writes the saved lists in the layout SerializeInGroupLights reads, with UpdateTime taken
        /// from GroupCreateTime. Unlike SerializeOutCurrentLightGroup, every HSLight is written,
        /// with no IsObjectGroupItem filter.
        /// </summary>
        public void SerializeOutLightGroup(XmlDocument doc, XmlNode parent)
        {
            //Hray 
            XmlNode hrayGroupNode = XmlWrapper.CreateSubNode(doc, parent, "HrayLightGroups");
            for (int i = 0; i < m_HrayLightGroupLst.Count; i++)
            {
                XmlNode lightsNode = XmlWrapper.CreateSubNode(doc, hrayGroupNode, "HrayLights");
                XmlWrapper.CreateNode(doc, lightsNode, "Name", m_HrayLightGroupLst[i].GroupName);
                XmlWrapper.CreateNode(doc, lightsNode, "OperationType", ((int)m_HrayLightGroupLst[i].OperationType).ToString());
                XmlWrapper.CreateNode(doc, lightsNode, "UpdateTime", m_HrayLightGroupLst[i].GroupCreateTime);

                List<EmLight> lights = m_HrayLightGroupLst[i].HSLights;
                for (int j = 0; j < lights.Count; ++j)
                {
                    XmlNode lightNode = XmlWrapper.CreateSubNode(doc, lightsNode, "Light");
                    lights[j].SerializeOut(doc, lightNode);

                }
                // No VrayParam for saved Hray groups, because the type passed is
                // AppliedRenderServer.
                SerializeOutUnrealSun(doc, lightsNode, m_HrayLightGroupLst[i].UnrealSun, LightAppliedType.AppliedRenderServer);

                List<ObjectGroup> objGroup = m_HrayLightGroupLst[i].HSLightObjectGroup;
                XmlNode objLstNode = XmlWrapper.CreateSubNode(doc, lightsNode, "ObjGroups");
                for (int m = 0; m < objGroup.Count; m++)
                {
                    XmlNode objNode = XmlWrapper.CreateSubNode(doc, objLstNode, "ObjGroup");
                    objGroup[m].SerializeOut(doc, objNode);
                }
            }

            //Vray
            XmlNode vrayGroupNode = XmlWrapper.CreateSubNode(doc, parent, "VrayLightGroups");
            for (int i = 0; i < m_VrayLightGroupLst.Count; i++)
            {
                XmlNode lightsNode = XmlWrapper.CreateSubNode(doc, vrayGroupNode, "VrayLights");
                XmlWrapper.CreateNode(doc, lightsNode, "Name", m_VrayLightGroupLst[i].GroupName);
                XmlWrapper.CreateNode(doc, lightsNode, "OperationType", ((int)m_VrayLightGroupLst[i].OperationType).ToString());
                XmlWrapper.CreateNode(doc, lightsNode, "UpdateTime", m_VrayLightGroupLst[i].GroupCreateTime);

                List<EmLight> lights = m_VrayLightGroupLst[i].HSLights;
                for (int j = 0; j < lights.Count; ++j)
                {
                    XmlNode lightNode = XmlWrapper.CreateSubNode(doc, lightsNode, "Light");
                    lights[j].SerializeOut(doc, lightNode);
                }
                // Each saved Vray group gets a VrayParam block read from the one live sun, so all
                // saved Vray groups carry the same values.
                SerializeOutUnrealSun(doc, lightsNode, m_VrayLightGroupLst[i].UnrealSun, LightAppliedType.Applied3dMaxVary);

                List<ObjectGroup> objGroup = m_VrayLightGroupLst[i].HSLightObjectGroup;
                XmlNode objLstNode = XmlWrapper.CreateSubNode(doc, lightsNode, "ObjGroups");
                for (int m = 0; m < objGroup.Count; m++)
                {
                    XmlNode objNode = XmlWrapper.CreateSubNode(doc, objLstNode, "ObjGroup");
                    objGroup[m].SerializeOut(doc, objNode);
                }
            }
        }

        /// <summary>
        /// The group's own angles, colour, intensity and position are written, but the VrayParam
        /// block comes from the live House sun, not from unrealSun. Angles use "f0" and intensity
        /// "f1", so values are rounded: AngleX 45.6 is saved as "46", and intensity 0.04 as "0.0",
        /// which SerializeInUnrealSun reads back as 0 and marks inactive.
        /// </summary>
        protected void SerializeOutUnrealSun(XmlDocument doc, XmlNode parent, UnrealSun.UnrealSunParameters unrealSun, LightAppliedType type)
        {
            UnrealSun sun = House.Instance().UnrealSun;
            //serial out unreal sun param
            XmlNode unrealSunNode = XmlWrapper.CreateSubNode(doc, parent, "UnrealSun");
            UnrealSun.UnrealSunParameters sunParam = unrealSun;
            XmlWrapper.CreateNode(doc, unrealSunNode, "UnrealSunAngleX", sunParam.AngleX.ToString("f0"));
            XmlWrapper.CreateNode(doc, unrealSunNode, "UnrealSunAngleY", sunParam.AngleY.ToString("f0"));
            XmlWrapper.CreateColorNode(doc, unrealSunNode, "UnrealSunColor", sunParam.SunColor);
            XmlWrapper.CreateNode(doc, unrealSunNode, "UnrealSunIntensity", sunParam.Intensity.ToString("f1"));
            XmlWrapper.CreateVector3Node(doc, unrealSunNode, "UnrealSunLocation", sunParam.Position);

            //serial out vray unreal sun param
            if (type != LightAppliedType.AppliedRenderServer && type == LightAppliedType.Applied3dMaxVary)
            {
                // Built with CreateNode and AppendChild, giving a VrayParam element with no
                // namespace under UnrealSun, the name the loader selects.
                XmlNode vraySunNode = doc.CreateNode(XmlNodeType.Element, "VrayParam", null);
                unrealSunNode.AppendChild(vraySunNode);

                XmlWrapper.CreateNode(doc, vraySunNode, "IsCastShadows", sun.IsCastShadows.ToString());
                XmlWrapper.CreateNode(doc, vraySunNode, "ShadowGenerator", sun.ShadowGenerator.ToString());
                XmlWrapper.CreateNode(doc, vraySunNode, "Hotspot", sun.Hotspot.ToString());
                XmlWrapper.CreateNode(doc, vraySunNode, "FallOff", sun.FallOff.ToString());
                XmlWrapper.CreateNode(doc, vraySunNode, "ConeShape", sun.ConeShape.ToString());
                //serial out vray shadow param
                if (sun.ShadowGenerator == 5)//VrayShadow
                {
                    // The shadow fields are written only under the same ShadowGenerator check the
                    // loader uses, so both sides agree on which entries exist.
                    XmlWrapper.CreateNode(doc, vraySunNode, "VrayShadows_TransparentShadows", sun.VrayShadows_TransparentShadows.ToString());
                    XmlWrapper.CreateNode(doc, vraySunNode, "VrayShadows_Bias", sun.VrayShadows_Bias.ToString());
                    XmlWrapper.CreateNode(doc, vraySunNode, "VrayShadows_AreaShadow", sun.VrayShadows_AreaShadow.ToString());
                    XmlWrapper.CreateNode(doc, vraySunNode, "VrayShadows_AreaShadowType", sun.VrayShadows_AreaShadowType.ToString());
                    XmlWrapper.CreateNode(doc, vraySunNode, "VrayShadows_USize", sun.VrayShadows_USize.ToString());
                    XmlWrapper.CreateNode(doc, vraySunNode, "VrayShadows_VSize", sun.VrayShadows_VSize.ToString());
                    XmlWrapper.CreateNode(doc, vraySunNode, "VrayShadows_WSize", sun.VrayShadows_WSize.ToString());
                    XmlWrapper.CreateNode(doc, vraySunNode, "VrayShadows_Subdivs", sun.VrayShadows_Subdivs.ToString());
                }
            }
        }
    }


}
