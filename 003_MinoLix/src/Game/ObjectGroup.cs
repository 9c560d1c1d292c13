/*
 * Bundles several Spawn3D objects into one movable, selectable group. Members normally arrive as
 * the spawn's user data: OnInstantiated hands them to PrivateUpdateMembers, which attaches each
 * one and makes the group its only observer. The observers a member had before are kept in
 * m_FormerObservers so that UnpackPure can give them back. CaculateSpawnInfo derives the group's
 * size, pivot position and rotation from its members' bounds, and the XML readers and SerializeOut
 * save and load members as Furniture or Light nodes. ObjectGroupTemplate is a lazily spawned
 * shared group for temporary grouping, and its Instantiate turns that grouping into a real
 * ObjectGroup.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;
using PritaDex.Utility;

using MinoLix.Core;

namespace MinoLix.Game
{
    [SelectionAttribute(SelectMask.ObjGroup)]
    public class ObjectGroup : MovableObject, IObserver
    {
        /// <summary>
        /// Rebuilt from the current members by UpdateDataInfo; OnNotify compares its SingleInfos
        /// count with the number of members whose meshes have finished loading.
        /// </summary>
        private ObjGroupDataInfo m_dataInfo = new ObjGroupDataInfo();

        public ObjGroupDataInfo DataInfo
        {
            get { return m_dataInfo; }
        }

        /// <summary>
        /// Spawns a new group in the same room, with the same size, position, rotation and place
        /// type. Members are copied only when the first child is an EmLight; for any other group
        /// the member list given to the spawn stays empty. Name, SpaceId, ShapeId, EnvironmentId
        /// and LightKindId are copied over, but Guid is not.
        /// </summary>
        public static ObjectGroup CopyObjectGroup(ObjectGroup objGroup)
        {
            Vector3 size = objGroup.GetSpawnInfo().GetSize();
            Vector3 pos = objGroup.GetPosition();
            Quaternion rot = objGroup.GetRotation();
            PlaceType t = objGroup.GetSpawnInfo().GetPlaceType();
            LogicObject owner = objGroup.GetOwner<HouseManager.Room>();

            List<Spawn3D> lstCopy = new List<Spawn3D>(); 

            if(objGroup.IsHSLightObjectGroup())
            {
                for (int i = 0; i < objGroup.ChildrenCount; i++)
                {
                    EmLight emlight = EmLight.CopyLights(objGroup.Children[i] as EmLight);
                    lstCopy.Add(emlight);
                }

                // A group needs at least two members, so a light group that yields fewer than two
                // copies gives null and nothing is spawned.
                if (lstCopy.Count < 2)
                {
                    Debug.LogError("CopyObjectGroup: the lstCopy Count < 2");
                    return null;
                }
            }

            // lstCopy goes in as spawn user data; OnInstantiated on the new group reads it back
            // and attaches the copies as members.
            ObjectGroup objCopy = MinoLix.Core.TSingleton<SpawnManager>.Instance().Spawn<ObjectGroup>(
                owner, "", size, pos, rot, Vector3.one, lstCopy, t);

            objCopy.DataInfo.Name = objGroup.DataInfo.Name;
            objCopy.DataInfo.SpaceId = objGroup.DataInfo.SpaceId;
            objCopy.DataInfo.ShapeId = objGroup.DataInfo.ShapeId;
            objCopy.DataInfo.EnvironmentId = objGroup.DataInfo.EnvironmentId;
            objCopy.DataInfo.LightKindId = objGroup.DataInfo.LightKindId;

            return objCopy;
        }

        /// <summary>
        /// Returns defaults (zero size and position, identity rotation, Floor, null owner) when
        /// there are fewer than two objects. Otherwise the object at nMainIndex supplies the place
        /// type and owner, and for wall types also the yaw. Size and pivot come from the members'
        /// combined bounds, placed according to the place type.
        /// </summary>
        public static void CaculateSpawnInfo(List<Spawn3D> objs,
            out Vector3 vSize, out Vector3 vPosition, out Quaternion rotation,
            out PlaceType eType,
            out LogicObject owner,
            int nMainIndex = -1)
        {
            vSize = Vector3.zero;
            vPosition = Vector3.zero;
            rotation = Quaternion.identity;
            eType = PlaceType.Floor;
            owner = null;
            if (objs.Count < 2)
            {
                return;
            }
            // Keeps the main index in range; the default of -1 becomes 0, and an index past the
            // end becomes the last object.
            nMainIndex = Mathf.Clamp(nMainIndex, 0, objs.Count - 1);
            Spawn3D obj = objs[nMainIndex];
            eType = obj.GetSpawnInfo().GetPlaceType();
            owner = obj.GetOwner<LogicObject>();
            //combine
            Bounds bounds = objs[0].GetBounds();
            for (int i = 1; i < objs.Count; i++)
            {
                Bounds childbBounds = objs[i].GetBounds();
                bounds.Encapsulate( childbBounds);
            }

            vPosition = bounds.center;
            vSize = bounds.size;

            // Floor pivot is the bottom center of the union. downVect3 becomes (0, -size.y/2, 0),
            // so a center y of 1.5 with a height of 1 gives a pivot y of 1.0.
            if (Spawn3D.IsFloorPivot(eType))
            {
                Vector3 downVect3 = Vector3.down;
                downVect3.Scale(new Vector3(1f, bounds.size.y * 0.5f, 1f));
                vPosition = bounds.center + downVect3;
                
            }
            else if (Spawn3D.IsCeilingPivot(eType))
            {
                // Ceiling pivot is the top center: for the same numbers the pivot y is 2.0.
                Vector3 upVect3 = Vector3.up;
                upVect3.Scale(new Vector3(1f, bounds.size.y * 0.5f, 1f));
                vPosition = bounds.center + upVect3;
                
            }
            else if (Spawn3D.IsWallPivot(eType))
            {
                // different order different result 
                Bounds furnBounds = new Bounds();
                Quaternion face2Zero = new Quaternion();
                for (int i = 0; i < objs.Count; i++)
                {
                    var itemspawn3d = objs[i] as Spawn3D;
                    var itemSpawnInfo = itemspawn3d.GetSpawnInfo();
                    var itemMatrix = itemSpawnInfo.GetTransformMatrix();
                    var itemSize = itemSpawnInfo.GetSize();
                    if (i == 0)
                    {
                        // Rotation that carries the first item's forward direction onto world
                        // forward; the same rotation is then applied to every later item.
                        face2Zero = Quaternion.FromToRotation(itemMatrix.MultiplyVector(Vector3.forward), Vector3.forward);
                        itemMatrix = Matrix4x4.TRS(Vector3.zero, face2Zero, Vector3.one) * itemMatrix;

                        furnBounds = itemspawn3d.CaculateBounds(itemSize, itemMatrix);
                    }
                    else
                    {
                        itemMatrix = Matrix4x4.TRS(Vector3.zero, face2Zero, Vector3.one) * itemMatrix;
                        Bounds itemsbounds = itemspawn3d.CaculateBounds(itemSize, itemMatrix);
                        furnBounds.Encapsulate(itemsbounds);
                    }
                }
                // Only the size comes from the rotated bounds; the position below still starts
                // from the world-aligned union center.
                vSize = furnBounds.size;

                // Yaw only, taken from the main object, so any tilt or roll of the members is
                // dropped.
                rotation = Quaternion.AngleAxis(
                    obj.GetRotation().eulerAngles.y, Vector3.up);
                Vector3 backVect3 = Vector3.back;
                Vector3 upVect3 = Vector3.up;
                backVect3.Scale(new Vector3(1f, 1f, vSize.z * 0.5f));
                backVect3 = rotation * backVect3;
                upVect3.Scale(new Vector3(1f, vSize.y * 0.5f, 1f));
                upVect3 = rotation * upVect3;
                // The pivot is moved back by half the depth and up by half the height along the
                // rotated axes. For example, a size of (2, 1, 0.4) at yaw 0 gives center + (0, 0,
                // -0.2) + (0, 0.5, 0).
                vPosition = bounds.center + backVect3 + upVect3;
            }
        }

        /// <summary>
        /// 用list中的所有对象更新当前对象的组员
        /// </summary>
        public void UpdateMembers(List<Spawn3D> objs)
        {
            objs.Remove(this);
            objs.RemoveAll(test => test == null);
            if (objs.Count < 2)
            {
                return;
            }
            // Releasing the old members first gives them back their own observers before the new
            // set is captured.
            UnpackPure();
            Vector3 vSize, vPosition;
            Quaternion rotation;
            PlaceType eType;
            LogicObject owner;
            CaculateSpawnInfo(objs, out vSize, out vPosition, 
                out rotation, out eType, out owner, 0);
            SetOwner(owner);
            SetPosition(vPosition);
            SetRotation(rotation);
            m_SpawnInfo.SetSize(vSize);
            m_SpawnInfo.SetPlaceType(eType);
            PrivateUpdateMembers(objs);
        }

        public override int CanHitLayers()
        {
            return HitCheck.DragCheckLayers;
        }

        /// <summary>
        /// Any null in the list returns at once with no changes; the template relies on this to
        /// start with no members. Each member is attached and told of the attach while its old
        /// observers are still in place, so they receive that event. After that the group becomes
        /// its sole observer.
        /// </summary>
        protected void PrivateUpdateMembers(List<Spawn3D> objs)
        {
            if (objs.Contains(null))
            {
                return;
            }
            m_FormerObservers.Clear();
            for (int i = 0; i < objs.Count; i++)
            {
                Spawn3D obj = objs[i];
                obj.TryAttach(this);
                obj.Notify(new Obj3DAttach2Group());
                List<IObserver> lstOb = obj.Observers;
                // Stored by index, and UnpackPure matches these entries to Children by index, so
                // restoring observers depends on Children listing members in this same order.
                m_FormerObservers.Add(lstOb);
                for (int j = 0; j < lstOb.Count; j++)
                {
                    obj.RemoveObserver(lstOb[j]);
                }
                obj.AddObserver(this);
            }
            UpdateDataInfo();
        }

        /// <summary>
        /// One saved observer list per member, in attach order; cleared on every attach and every
        /// unpack.
        /// </summary>
        private List<List<IObserver>> m_FormerObservers = new List<List<IObserver>>();

        /// <summary>
        /// Reverses PrivateUpdateMembers for each child. Former observers are put back before the
        /// detach event is sent, so they receive it, and only then is the child detached. The
        /// group's transform and DataInfo are left unchanged.
        /// </summary>
        private void UnpackPure()
        {
            List<Spawn3D> listObj = Children;
            for (int i = 0; i < listObj.Count; i++)
            {
                Spawn3D obj = listObj[i];
                obj.RemoveObserver(this);
                if (m_FormerObservers.Count > i)
                {
                    List<IObserver> lstOb = m_FormerObservers[i];
                    for (int j = 0; j < lstOb.Count; j++)
                    {
                        obj.AddObserver(lstOb[j]);
                    }
                }
                obj.Notify(new Obj3DDetachFromGroup());
                obj.TryAttach(null);
            }
            m_FormerObservers.Clear();
        }

        /// <summary>
        /// Full ungrouping: the members are released, DataInfo is refreshed to reflect that, and
        /// the group itself is moved back to the origin with identity rotation.
        /// </summary>
        public void Unpack()
        {
            UnpackPure();
            UpdateDataInfo();
            SetRotation(Quaternion.identity);
            SetPosition(Vector3.zero);
        }

        public void UpdateDataInfo()
        {
            DataInfo.Update(this);
        }

        /// <summary>
        /// The member list is passed in as spawn user data by whoever spawned the group. It is
        /// cleared here so the spawn info no longer holds it, and the mesh-loaded event is raised
        /// after the members are attached.
        /// </summary>
        public override void OnInstantiated()
        {
            base.OnInstantiated();
            List<Spawn3D> objlist = m_SpawnInfo.GetUserData() as List<Spawn3D>;
            m_SpawnInfo.SetUserData(null);
            PrivateUpdateMembers(objlist);
            Notify(new Spawn3DMeshInited());
        }


        /// <summary>
        /// Counts Spawn3DMeshInited events coming from members; it is never reset in this class.
        /// </summary>
        int m_childrenMeshInited = 0;


        /// <summary>
        /// Deleting the group also deletes each member, and Recover below brings them all back the
        /// same way.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            List<Spawn3D> children = Children;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].DeleteMe();
            }
        }

        public override void Recover()
        {
            base.Recover();
            List<Spawn3D> children = Children;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].Recover();
            }
        }

        /// <summary>
        /// Members always share the group's owner, both on assignment and on load.
        /// </summary>
        public override void SetOwner(LogicObject Owner)
        {
            base.SetOwner(Owner);
            var children = Children;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetOwner(Owner);
            }
        }
        /// <summary>
        /// Forced destruction is passed on to every member.
        /// </summary>
        public override void ForceDestroy()
        {
            base.ForceDestroy();
            List<Spawn3D> children = Children;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].ForceDestroy();
            }
        }
        /// <summary>
        /// The requested scale is ignored, so the group always keeps a scale of one.
        /// </summary>
        public override void SetScale(Vector3 vScale)
        {
            base.SetScale(Vector3.one);
        }

        /// <summary>
        /// Only the members' pickability is changed; the base method is not called for the group
        /// itself.
        /// </summary>
        public override void SetPickable(bool bEnable)
        {
            List<Spawn3D> children = Children;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetPickable(bEnable);
            }
        }

        /// <summary>
        /// Hiding or showing the group applies to every member as well.
        /// </summary>
        public override void ShowMe(bool bShow)
        {
            base.ShowMe(bShow);
            List<Spawn3D> children = Children;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].ShowMe(bShow);
            }
        }


        /// <summary>
        /// The group raises a single selected or unselected event. Each child's IsNotifySelected is
        /// turned off while the child is selected and then set back to its saved value.
        /// </summary>
        public override void SelectMe(bool bSelect)
        {
            IsSelected = bSelect;
            if (IsSelected)
            {
                Notify(new Spawn3DSelected());
            }
            else
            {
                Notify(new Spawn3DUnselected());
            }

            List<Spawn3D> children = Children;
            for (int i = 0; i < children.Count; i++)
            {
                bool bSv = children[i].IsNotifySelected;
                children[i].IsNotifySelected = false;
                children[i].SelectMe(bSelect);
                children[i].IsNotifySelected = bSv;
            }
        }

        /// <summary>
        /// Looks only at the first child; an empty group counts as a non-light group.
        /// </summary>
        public bool IsHSLightObjectGroup()
        {
            var listchildren = Children;
            if(listchildren.Count > 0 && listchildren[0] is EmLight)
            {
                return true;
            }

            return false; 
        }

        /// <summary>
        /// Loads name (with a default), Guid, location, rotation and at least two Furniture nodes.
        /// Any creation or load failure destroys the members made so far and returns false. If Size
        /// is present, the stored transform is kept and members are only attached. If Size is
        /// absent, UpdateMembers recomputes the transform and place type from the members' bounds,
        /// replacing the values read here.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // Owner is cleared first; SetOwner then also clears it on any existing children.
            SetOwner(null);

            string sname = "未命名";
            if (parent.SelectSingleNode("GroupName") != null)
            {
                sname = XmlWrapper.GetNodeValue(parent, "GroupName");
            }
            
            string strGuid = XmlWrapper.GetNodeValue(parent, "Guid");

            Vector3 vpos;
            XmlWrapper.GetVector3(parent, "Location", out vpos);
            SetPosition(vpos);

            Quaternion qRot;
            XmlWrapper.GetRotation(parent, "Rotation", out qRot);
            SetRotation(qRot);

            XmlNodeList childList = parent.SelectNodes("Furniture");
            if ((childList == null) || (childList.Count < 2))
            {
                Debug.LogError("[ObjectGroup.SerializeIn] furniture count is less than 3");
                return false;
            }
           
            List<Spawn3D> objList = new List<Spawn3D>();

            try
            {
                foreach (XmlNode child in childList)
                {
                    // A Furniture node with no type attribute throws here and is handled like any
                    // other member failure by the catch below.
                    string typeStr = child.Attributes["type"].Value;
                    Furniture obj = Furniture.Create(typeStr);
                    if (obj == null)
                    {
                        Debug.LogError("[ObjectGroup.SerializeIn] furniture created fail at " + typeStr);
                        throw new System.InvalidCastException();
                    }
                    if (obj.SerializeIn(doc, child))
                    {
                        objList.Add(obj);
                    }
                    else
                    {
                        throw new System.InvalidOperationException();
                    }
                }
            }
            catch (Exception)
            {
                for (int i = 0; i < objList.Count; i++)
                {
                    objList[i].ForceDestroy();
                }
                return false;
            }

            // SerializeOut always writes Size, so groups saved by this class load back through the
            // PrivateUpdateMembers path with their saved transform.
            bool bUpdateMembers = true;
            Vector3 vSize;
            if (XmlWrapper.GetVector3(parent, "Size", out vSize))
            {
                m_SpawnInfo.SetSize(vSize);
                bUpdateMembers = false;
            }
            int nPlaceType = 0;
            if (XmlWrapper.GetInt(parent, "PlaceType", out nPlaceType))
            {
                m_SpawnInfo.SetPlaceType((PlaceType)nPlaceType);
            }
            if (bUpdateMembers)
            {
                UpdateMembers(objList);
                
            }
            else
            {
                PrivateUpdateMembers(objList);
            }

            DataInfo.Name = sname;
            DataInfo.Guid = strGuid;
            return true;
        }

        /// <summary>
        /// Same flow as SerializeIn, but for Light nodes, and it also reads SpaceId, ShapeId,
        /// EnvironmentId and LightKindId when present. A light with an invalid type, or whose spawn
        /// fails, is skipped with a warning instead of failing the whole load. The two-member check
        /// applies only to the node count.
        /// </summary>
        public bool LigthObjGroupSerializeIn(XmlDocument doc, XmlNode parent)
        {
            SetOwner(null);

            string sname = "未命名";
            if (parent.SelectSingleNode("GroupName") != null)
            {
                sname = XmlWrapper.GetNodeValue(parent, "GroupName");
                // The name is set here and again at the end, so both places get the same value.
                DataInfo.Name = sname;
            }

            string strGuid = XmlWrapper.GetNodeValue(parent, "Guid");

            if (parent.SelectSingleNode("SpaceId") != null) {
                DataInfo.SpaceId = XmlWrapper.GetNodeValue(parent, "SpaceId");
            }

            if (parent.SelectSingleNode("ShapeId") != null) {
                DataInfo.ShapeId = XmlWrapper.GetNodeValue(parent, "ShapeId");
            }

            if (parent.SelectSingleNode("EnvironmentId") != null) {
                DataInfo.EnvironmentId = XmlWrapper.GetNodeValue(parent, "EnvironmentId");
            }

            if (parent.SelectSingleNode("LightKindId") != null) {
                DataInfo.LightKindId = XmlWrapper.GetNodeValue(parent, "LightKindId");
            }

            Vector3 vpos;
            XmlWrapper.GetVector3(parent, "Location", out vpos);
            SetPosition(vpos);

            Quaternion qRot;
            XmlWrapper.GetRotation(parent, "Rotation", out qRot);
            SetRotation(qRot);

            XmlNodeList childList = parent.SelectNodes("Light");
            if ((childList == null) || (childList.Count < 2))
            {
                Debug.LogError("[ObjectGroup.SerializeIn] Light count is less than 2");
                return false;
            }

            List<Spawn3D> objList = new List<Spawn3D>();

            try
            {
                foreach (XmlNode child in childList)
                {
                    // light type
                    string typeStr = XmlWrapper.GetNodeValue(child, "Type");
                    int lightType = -1;
                    // Accepts only whole numbers from 0 up to the value of LightType.Area;
                    // anything else, including text that is not a number, skips this node.
                    if (!int.TryParse(typeStr, out lightType) || lightType < 0 ||
                        lightType > (int)(LightType.Area))
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Invalid light type found.");
                        continue;
                    }
                    LightType tp = (LightType)lightType;
                    LightInfo info = new LightInfo(tp);

                    // create light 
                    EmLight light = Spawn3D.Spawn<EmLight>(
                        null, "", Vector3.zero, Vector3.zero,
                        Quaternion.identity, Vector3.one, info, PlaceType.Floor);
                    if (light == null)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Light creating fails.");
                        continue;
                    }

                    string index = "";
                    if ((child.Attributes["associatedIndex"]) != null)
                    {
						index = child.Attributes["associatedIndex"].Value;
                        if (!string.IsNullOrEmpty(index))
                        {
                            // associatedIndex is copied only when the attribute exists and is not
                            // empty.
                            light.AssociatedLightsIndex = index;
                        }
                    }
                    
                    // load properties from xml
                    if (light.SerializeIn(doc, child))
                    {
                        objList.Add(light);

                        light.DeleteMe();
                    }
                }
            }
            catch (Exception)
            {
                for (int i = 0; i < objList.Count; i++)
                {
                    objList[i].ForceDestroy();
                }
                return false;
            }

            bool bUpdateMembers = true;
            Vector3 vSize;
            if (XmlWrapper.GetVector3(parent, "Size", out vSize))
            {
                m_SpawnInfo.SetSize(vSize);
                bUpdateMembers = false;
            }
            int nPlaceType = 0;
            if (XmlWrapper.GetInt(parent, "PlaceType", out nPlaceType))
            {
                m_SpawnInfo.SetPlaceType((PlaceType)nPlaceType);
            }
            // Skipped or failed lights can leave fewer than two members. UpdateMembers then
            // returns without grouping, while PrivateUpdateMembers attaches whatever was loaded.
            if (bUpdateMembers)
            {
                UpdateMembers(objList);

            }
            else
            {
                PrivateUpdateMembers(objList);
            }

            DataInfo.Name = sname;
            DataInfo.Guid = strGuid;
            return true;
        }

        /// <summary>
        /// Writes the group fields and then one node per child: "Light" for EmLight and "Furniture"
        /// for everything else. These match the node names the two readers select.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            string typeStr = StaticFuncs.GetPureTypeName(GetType());
            XmlWrapper.CreateAttribute(doc, parent, "type", typeStr);
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName);
            
            XmlWrapper.CreateNode(doc, parent, "GroupName", DataInfo.Name);
            XmlWrapper.CreateNode(doc, parent, "Guid", DataInfo.Guid);
            XmlWrapper.CreateNode(doc, parent, "SpaceId", DataInfo.SpaceId);  
            XmlWrapper.CreateNode(doc, parent, "ShapeId", DataInfo.ShapeId); 
            XmlWrapper.CreateNode(doc, parent, "EnvironmentId", DataInfo.EnvironmentId); 
            XmlWrapper.CreateNode(doc, parent, "LightKindId", DataInfo.LightKindId); 
            XmlWrapper.CreateVector3Node(doc, parent, "Location", m_SpawnInfo.GetPosition());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", m_SpawnInfo.GetRotation());
            XmlWrapper.CreateVector3Node(doc, parent, "Size", m_SpawnInfo.GetSize());
            // Place type is written as its integer value, which is what the readers cast back.
            XmlWrapper.CreateNode(doc, parent, "PlaceType", string.Format("{0}", (int)(m_SpawnInfo.GetPlaceType())));

            List<Spawn3D> children = Children;
            for (int i = 0; i < children.Count; i++)
            {
                Spawn3D spawn = children[i];
                EmLight emLight = spawn as EmLight; 
                if(emLight != null)
                {
                    XmlNode xmlNode = XmlWrapper.CreateSubNode(doc, parent, "Light");
                     emLight.SerializeOut(doc, xmlNode);
                }
                else
                {
                    XmlNode xmlNode = XmlWrapper.CreateSubNode(doc, parent, "Furniture");
                    spawn.SerializeOut(doc, xmlNode);
                }
               
            }
        }


        public Vector3 GetHandle3DPos()
        {
            // A point 0.5 units from the group position along the root's local +X axis, in world
            // space. Normalizing keeps that distance at 0.5 whatever the root's scale.
            return GetPosition() + GetRoot().transform.localToWorldMatrix.MultiplyVector(new Vector3(1f, 0f, 0f)).normalized * 0.5f;
        }
        /// <summary>
        /// Draws a yellow rectangle over the members' horizontal extent at the top of their bounds,
        /// and a white line from the bounds center up to it.
        /// </summary>
        public void DrawBounds()
        {
            //计算灯组中所有灯的中心
            List<Spawn3D> children = Children;
            Vector3 CenterV = Vector3.zero;

            //灯组中所有灯的位置
            List<Vector3> lsv = new List<Vector3>();


            for (int i = 0; i < children.Count; i++)
            {
                CenterV += children[i].GetPosition();

                // Four points 0.05 away along ±X and ±Z give the rectangle some width even for one
                // light or for lights in a line.
                lsv.Add(children[i].GetPosition() + Vector3.right * 0.05f);
                lsv.Add(children[i].GetPosition() - Vector3.right * 0.05f);
                lsv.Add(children[i].GetPosition() + Vector3.forward * 0.05f);
                lsv.Add(children[i].GetPosition() - Vector3.forward * 0.05f);
            }
            CenterV = CenterV / children.Count;


            // Example: lights at (0,2,0) and (1,2,0) give points spanning x from -0.05 to 1.05 and
            // z from -0.05 to 0.05. That is a size of (1.1, 0, 0.1) with center (0.5, 2, 0).
            Bounds b = GetBoundsOfLight(lsv);

            //计算矩形的四个点
            Vector3 extentsX = new Vector3(1.0f, 0, 0).normalized * b.extents.x;
            Vector3 extentsZ = new Vector3(0, 0, 1.0f).normalized * b.extents.z;
            // Center of the top face; with all lights at one height the y extent is 0, so this
            // equals the bounds center.
            Vector3 center =  b.center + Vector3.up * b.extents.y;
            
            Vector3 p0 = center - extentsX + extentsZ;
            Vector3 p1 = center + extentsX + extentsZ;
            Vector3 p2 = center + extentsX - extentsZ;
            Vector3 p3 = center - extentsX - extentsZ;

            GLDraw.DrawLine3Ds(new Vector3[] {p0, p1, p2, p3, p0},
                new Color32(0xff, 0xff, 0x47, 0xff));


            //中心点
            GLDraw.DrawLine3D(b.center, center, new Color32(0xff, 0xff, 0xff, 0xff));

        }
        /// <summary>
        /// 获得灯组两个边界点
        /// </summary>
        /// <param name="rectPoints"></param>
        /// <returns></returns>
        private Bounds GetBoundsOfLight(List<Vector3> rectPoints)
        {
            // Here max collects the per-axis minimum and min the per-axis maximum; the starting
            // values of ±1e8 are beaten by any real point.
            Vector3 max = new Vector3(100000000, 100000000, 100000000);
            Vector3 min = -max;

            List<Vector3> centers = new List<Vector3>();

            Vector3 v = Vector3.zero;
            for (int i = 0; i < rectPoints.Count; i++)
            {
                v += rectPoints[i];
            }
            // The center is the mean of the points, not the midpoint of their extremes, so it
            // matches the box center only when the points are spread evenly.
            Vector3 centerV =  v / rectPoints.Count;

            for (int i = 0; i < rectPoints.Count; i++)
            {
                max.x = Mathf.Min(max.x, rectPoints[i].x);
                max.y = Mathf.Min(max.y, rectPoints[i].y);
                max.z = Mathf.Min(max.z, rectPoints[i].z);

                min.x = Mathf.Max(min.x, rectPoints[i].x);
                min.y = Mathf.Max(min.y, rectPoints[i].y);
                min.z = Mathf.Max(min.z, rectPoints[i].z);
            }

            // The difference of the two extremes is the full span, and the Bounds constructor
            // takes it as the size.
            Vector3 extents = new Vector3(min.x - max.x, min.y - max.y, min.z - max.z);

            Bounds bounds = new Bounds(centerV, extents);

            return bounds;
        }

        /// <summary>
        /// Returns the per-axis maximum x and y of the points, using the same swapped names as
        /// GetBoundsOfLight.
        /// </summary>
        private Vector2 GetMaxVect2(List<Vector3> rectPoints)
        {
            Vector2 max = new Vector2(100000000, 100000000);
            Vector2 min = -max;

            for (int i = 0; i < rectPoints.Count; i++)
            {
                max.x = Mathf.Min(max.x, rectPoints[i].x);
                max.y = Mathf.Min(max.y, rectPoints[i].y);

                min.x = Mathf.Max(min.x, rectPoints[i].x);
                min.y = Mathf.Max(min.y, rectPoints[i].y);
            }

            return new Vector2(min.x, min.y);

        }

        /// <summary>
        /// As the only observer of its members, the group passes their events on. Once as many
        /// members as DataInfo.SingleInfos holds have reported a loaded mesh, it raises its own
        /// mesh-loaded event. Move and rotate events update the member's occludee; all other events
        /// go to OccCullingMgr.OnNotify.
        /// </summary>
        void IObserver.OnNotify(object sender, ObservedEvent e)
        {
            if (e is Spawn3DMeshInited)
            {
                m_childrenMeshInited++;
                if (m_childrenMeshInited == m_dataInfo.SingleInfos.Count)
                {
                    Notify(new Spawn3DMeshInited());
                }
            }
            if (!(e is Spawn3DMoved) && !(e is Spawn3DRotated))
            {
                if (sender is Spawn3D)
                    TSingleton<OccCullingMgr>.Instance().OnNotify(sender, e);
            }

            if (e is Spawn3DMoved || e is Spawn3DRotated)
            {
                if (sender is Spawn3D)
                    TSingleton<OccCullingMgr>.Instance().UpdateOccludee(sender as Spawn3D);
            }
        }
    }

    /// <summary>
    /// Shared grouping object, created on first use. QuickInstance regroups objects into it, and
    /// Instantiate turns its current members into a real ObjectGroup.
    /// </summary>
    public sealed class ObjectGroupTemplate : ObjectGroup
    {
        private static ObjectGroupTemplate g_Instance;

        public static ObjectGroupTemplate Instance
        {
            get
            {
                if (g_Instance == null)
                {
                    SpawnManager spawnMgr = TSingleton<SpawnManager>.Instance();

                    string strName = "";
                    Vector3 vSize = Vector3.one;
                    Vector3 vPosition = Vector3.zero;
                    Quaternion rotation = Quaternion.identity;
                    Vector3 localScale = Vector3.one;
                    List<Spawn3D> userData = new List<Spawn3D>();
                    // Two nulls make PrivateUpdateMembers in OnInstantiated return at once, so the
                    // template starts with no members.
                    userData.Add(null);
                    userData.Add(null);

                    g_Instance = spawnMgr.Spawn<ObjectGroupTemplate>(
                        null, strName, vSize,
                        vPosition, rotation, localScale, userData, PlaceType.Invalid);

                    if (g_Instance != null)
                    {
                        TSingleton<SpawnManager>.Instance().AddToTransparent(g_Instance);
                    }
                }
                return g_Instance;
            }
        }

        /// <summary>
        /// Changes the caller's list by removing nulls and the template itself. The remaining
        /// objects become the template's members, and the template (possibly null) is returned.
        /// </summary>
        public static ObjectGroupTemplate QuickInstance(List<Spawn3D> objs)
        {
            objs.RemoveAll(test => test == null);
            objs.Remove(Instance);
            if (Instance != null)
            {
                Instance.UpdateMembers(objs);
            }
            return Instance;
        }

        /// <summary>
        /// Reads the template's transform and owner before Unpack moves it to the origin, then
        /// spawns a new group with the same members as user data. The place type comes from
        /// DataInfo, not from the spawn info. Returns null if the template is missing or holds
        /// fewer than two members.
        /// </summary>
        public static ObjectGroup Instantiate()
        {
            ObjectGroupTemplate temp = Instance;
            List<Spawn3D> objs = (temp != null) ? temp.Children : null;
            if ((objs == null) || (objs.Count < 2))
            {
                return null;
            }
            LogicObject owner = temp.GetOwner<LogicObject>();
            PlaceType eType = temp.DataInfo.PlaceType;
            Vector3 position = temp.GetSpawnInfo().GetPosition();
            Vector3 size = temp.GetSpawnInfo().GetSize();
            Quaternion rotation = temp.GetSpawnInfo().GetRotation();
            temp.Unpack();
            ObjectGroup objGroup = TSingleton<SpawnManager>.Instance().Spawn<ObjectGroup>(
                owner, "", size, position, rotation, Vector3.one, objs, eType);
            // 防止复合之后 保存出错
            objGroup.DataInfo.Name = temp.DataInfo.Name;
            objGroup.DataInfo.Guid = temp.DataInfo.Guid;
            objGroup.DataInfo.SpaceId = temp.DataInfo.SpaceId;
            objGroup.DataInfo.ShapeId = temp.DataInfo.ShapeId;
            objGroup.DataInfo.EnvironmentId = temp.DataInfo.EnvironmentId;
            objGroup.DataInfo.LightKindId = temp.DataInfo.LightKindId;
            return objGroup;
        }

        /// <summary>
        /// True only for objects attached to a real group; membership in the template does not
        /// count.
        /// </summary>
        public static bool IsObjectGroupItem(Spawn3D obj3D)
        {
            if (obj3D == null)
            {
                return false;
            }
            ObjectGroup parent = obj3D.GetAttached() as ObjectGroup;
            if (parent == Instance)
            {
                return false;
            }
            return (parent != null);
        }
    }
}
