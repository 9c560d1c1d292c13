/*
 * Furniture objects are spawned from a saved type name, put on a render layer by their place type,
 * hidden on delete and shown again on recover, and written to or read from XML. SerializeOut
 * writes the transform, owner room and resource data. SerializeIn reads them back into the spawn
 * info and transform, deletes the object when any required resource field is missing or bad, and
 * then starts loading and asks SpawnManager to build the model asynchronously. GetDataInfo and
 * LoadMatRes move material part info out of the object and into its change-material dictionary.
 */
using System.Collections.Generic;
using System.Xml;
using MinoLix.DataMgr;
using PritaDex.Utility;
using UnityEngine;
using MinoLix.Main;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game.Main;

namespace MinoLix.Game
{
    [Selection(SelectMask.Furniture)]
    public class Furniture : MovableObject
    {
        /// <summary>
        /// Maps a saved type name to a spawned object. "Furniture" and "Cupboard" both give plain
        /// Furniture, and the two drop-ceiling names give DropCeilingFurniture. Any other name
        /// returns null, so callers must check the result. Every case spawns with PlaceType.Floor
        /// and a new, empty Resource.
        /// </summary>
        public static Furniture Create(string type)
        {
            switch(type)
            {
                case "Furniture":
                case "Cupboard":
                    return Spawn3D.Spawn<Furniture>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new DatabaseTableObj.Resource(), PlaceType.Floor);
                case "DropCeiling":
                case "DropCeilingFurniture":
                    return Spawn3D.Spawn<DropCeilingFurniture>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new DatabaseTableObj.Resource(), PlaceType.Floor);
            }

            return null;
        }

        public override void OnInstantiated()
        {
            base.OnInstantiated();

            Vector3 size = m_SpawnInfo.GetSize();
            // A zero size skips loading here; SerializeIn calls StartLoading itself once it has
            // read a size.
            if(size != Vector3.zero)
                StartLoading(size, m_SpawnInfo.GetPlaceType());
        }

        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);

            // Shadows are turned off and refreshed as soon as the mesh exists, if the furniture
            // shadow type is hidden in ShadowManager.
            if(!TSingleton<ShadowManager>.Instance().IsShowShadow(ShadowType.Furniture))
            {
                EnableShadow(false);
                UpdateShadow();
            }

            PlaceType ePlaceType = m_SpawnInfo.GetPlaceType();
            // Any place type other than Ceiling, Floor or Wall leaves the layer at 0.
            int nLayer = 0;
            switch(ePlaceType)
            {
                case PlaceType.Ceiling:
                    nLayer = LayerMask.NameToLayer("CeilingFurniture");
                    break;
                case PlaceType.Floor:
                    nLayer = LayerMask.NameToLayer("FloorFurniture");
                    break;
                case PlaceType.Wall:
                    nLayer = LayerMask.NameToLayer("WallFurniture");
                    break;
            }
            SetLayer(m_GameObject, nLayer);
        }

        public override void DeleteMe()
        {
            // The GameObject is deselected and deactivated rather than destroyed, so Recover can
            // reactivate the same object.
            base.DeleteMe();
            SelectMe(false);
            if(m_GameObject != null)
                m_GameObject.SetActive(false);

            StaticLogger.Info("Delete " + GetName() + "...", true);
        }

        public override void Recover()
        {
            base.Recover();
            if(m_GameObject != null)
                m_GameObject.SetActive(true);
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            string type = StaticFuncs.GetPureTypeName(GetType());

            // CupboardItem objects write nothing, not even the type attribute.
            if(type == "CupboardItem")
                return;

            {
                HouseManager.Room roomOwner = GetOwner<HouseManager.Room>();
                // The owner falls back to "" when there is no Room owner, so the owner node is
                // always written.
                string strOwnerName = (roomOwner != null) ? roomOwner.GetName() : "";

                XmlWrapper.CreateAttribute(doc, parent, "type", type);
                XmlWrapper.CreateAttribute(doc, parent, "name", m_strName);
                if(Parent != null)
                    XmlWrapper.CreateAttribute(doc, parent, "parentName", Parent.GetName());
                XmlWrapper.CreateNode(doc, parent, "owner", strOwnerName);
                XmlWrapper.CreateVector3Node(doc, parent, "Location", GetPosition());
                XmlWrapper.CreateRotationNode(doc, parent, "Rotation", GetRotation());
                XmlWrapper.CreateVector3Node(doc, parent, "Scale", GetScale());
            }

            // The Resource block is written only when the user data is a Resource. SerializeIn
            // returns false without it.
            DatabaseTableObj.Resource res = m_SpawnInfo.GetUserData() as DatabaseTableObj.Resource;

            if(res != null)
            {
                XmlNode resNode = XmlWrapper.CreateSubNode(doc, parent, "Resource");

                XmlWrapper.CreateNode(doc, resNode, "AssetID", res.Guid);
                XmlWrapper.CreateNode(doc, resNode, "Name", res.Name);
                XmlWrapper.CreateVector3Node(doc, resNode, "Size", res.GetSize());
                // PlaceType is stored as its enum integer. SerializeIn reads it with GetInt and
                // casts it back.
                XmlWrapper.CreateNode(doc, resNode, "PlaceType", ((int)GetSpawnInfo().GetPlaceType()).ToString());


                MaterialSerializeOut(doc, resNode);
            }

            XmlWrapper.CreateNode(doc, parent, "Business", "");
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // The resource is checked before anything is read, so an object without one is deleted
            // before its transform changes.
            DatabaseTableObj.Resource res = m_SpawnInfo.GetUserData() as DatabaseTableObj.Resource;

            if(res == null)
            {
                DeleteMe();
                return false;
            }

            {
                Vector3 loc = Vector3.zero;
                XmlWrapper.GetVector3(parent, "Location", out loc);
                m_SpawnInfo.SetPosition(loc);

                Quaternion rot = Quaternion.identity;
                XmlWrapper.GetRotation(parent, "Rotation", out rot);
                m_SpawnInfo.SetRotation(rot);

                Vector3 scale = Vector3.one;
                XmlWrapper.GetVector3(parent, "Scale", out scale);
                m_SpawnInfo.SetScale(scale);

                // The values go to both the spawn info and the live transform. Position is set in
                // world space, while rotation and scale are set locally.
                m_GameObject.transform.position = loc;
                m_GameObject.transform.localRotation = rot;
                m_GameObject.transform.localScale = scale;
            }

            XmlNode resNode = parent.SelectSingleNode("Resource");
            // By this point the transform has already been applied, yet a missing Resource node
            // still deletes the object and returns false.
            if(resNode == null)
            {
                Debug.LogWarning("[Furniture.SerializeIn] Resource node not found!");
                DeleteMe();
                return false;
            }


            // Name is read without a check, unlike Size, PlaceType and AssetID, which each abort
            // the load when they fail.
            res.Name = XmlWrapper.GetNodeValue(resNode, "Name");

            Vector3 sizeValue = Vector3.zero;
            if(!XmlWrapper.GetVector3(resNode, "Size", out sizeValue))
            {
                Debug.LogWarning("[Furniture.SerializeIn] Invalid size!");
                DeleteMe();
                return false;
            }

            // The size is copied into the resource's X, Y and Z as well as into the spawn info
            // that StartLoading reads below.
            res.X = sizeValue.x;
            res.Y = sizeValue.y;
            res.Z = sizeValue.z;
            m_SpawnInfo.SetSize(sizeValue);

            int placeIndex = 0;
            if(!XmlWrapper.GetInt(resNode, "PlaceType", out placeIndex))
            {
                Debug.LogWarning("[Furniture.SerializeIn] Invalid PlaceType!");
                DeleteMe();
                return false;
            }
            m_SpawnInfo.SetPlaceType((PlaceType)placeIndex);
            // The same integer also goes into res.Position. It is cast to PlaceType without a
            // range check.
            res.Position = placeIndex;


            string guidStr = XmlWrapper.GetNodeValue(resNode, "AssetID");
            if(string.IsNullOrEmpty(guidStr))
            {
                Debug.LogWarning("[Furniture.SerializeIn] Invalid guid!");
                DeleteMe();
                return false;
            }

            res.Guid = guidStr;

            // Materials are read only after every required field has passed. Loading and the async
            // model build then use the filled-in resource.
            MaterialSerializeIn(resNode);

            StartLoading(m_SpawnInfo.GetSize(), m_SpawnInfo.GetPlaceType());
            TSingleton<SpawnManager>.Instance().StartToInitModelAsync(this, res, null);
            return true;
        }

        public override int CanHitLayers()
        {
            return HitCheck.DragCheckLayers;
        }

        public SingleDetailInfo GetDataInfo()
        {
            // Any exception is logged and null is returned. For example, user data that is not a
            // Resource makes dataMgr null, and reading Guid then throws.
            try
            {
                var dataMgr = GetSpawnInfo().GetUserData() as DatabaseTableObj.Resource;
                SingleDetailInfo dataInfo = new SingleDetailInfo();
                dataInfo.m_GUID = dataMgr.Guid;
                // "f3" formats each component to three decimals, so (1, 2.5, 0) becomes "(1.000,
                // 2.500, 0.000)".
                dataInfo.m_strRelativePosition = GetTransform().localPosition.ToString("f3");
                dataInfo.m_strRelativeRotation = GetTransform().localRotation.ToString("f3");
                dataInfo.m_strRelativeScale = GetTransform().localScale.ToString("f3");

                var lstMats = GetMatPartsInfoList();
                dataInfo.m_lstMats = lstMats;
                // The material count is stored as text alongside the list itself.
                dataInfo.m_lstMatCount = lstMats.Count.ToString();

                return dataInfo;
            }
            catch (System.Exception ex)
            {
                Debug.LogError("[Furnitures Data] Exception: " + ex.Message + "\ncallstack: " + ex.StackTrace);
            }

            return null;
        }

        public void LoadMatRes(SingleDetailInfo singleInfo)
        {
            // An empty material list returns at once and leaves m_dictChangeMaterialInfo
            // unchanged.
            if(singleInfo.m_lstMats.Count == 0)
                return;

            List<MatPartInfo> lstMatPart = singleInfo.m_lstMats;

            if(lstMatPart != null)
            {
                for(int i = 0; i < lstMatPart.Count; ++i)
                {
                    MatPartInfo matInfo = lstMatPart[i];

                    EmMaterial emMat = new EmMaterial(matInfo.AssetId, matInfo.Name, matInfo.Bussiness);
                    int id = System.Convert.ToInt32(matInfo.ID);
                    int subID = System.Convert.ToInt32(matInfo.SubID);
                    string partName = matInfo.PartName;

                    // Entries with a negative id or subID are only logged and skipped. Valid ones
                    // are added keyed by id, with no GameObject yet.
                    if(id >= 0 && subID >= 0)
                        m_dictChangeMaterialInfo.Add(id, new Spawn3DMaterialInfo(null, emMat, partName, subID, this));
                    else
                        Debug.LogWarning("[Object3D.MaterialSerializeIn] Invalid change material info: " + m_strName);
                }
            }
        }
    }
}
