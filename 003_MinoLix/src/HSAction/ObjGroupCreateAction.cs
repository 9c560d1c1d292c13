/*
 * Rebuilds a stored object group at a given position and rotation from its JSON description.
 * OnInstantiate takes the owner and the resource, position and rotation. Execute parses the
 * description, looks up each member's Resource row by Guid, spawns each member as Furniture placed
 * relative to the group transform, hands the list to the shared ObjectGroupTemplate and takes a
 * group instance from it. Undo and Redo delete and recover that same instance rather than
 * rebuilding it.
 */
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.HSAction
{
    public class ObjGroupCreateAction : ActionBase
    {
        protected Game.ObjectGroup m_Instance = null;
        protected MinoLix.LogicObject m_Owner = null;
        protected Vector3 m_vPosition = Vector3.zero;
        protected Quaternion m_qRotation = Quaternion.identity;
        protected ObjGroupResource m_ResInfo = null;

        public Game.ObjectGroup Inst{get { return m_Instance;}}

        /// <summary>
        /// All three extras must be present (args.Length of at least 3), with args[0] the resource,
        /// args[1] the Vector3 and args[2] the Quaternion; with fewer, m_ResInfo stays null and
        /// Execute returns false.
        /// </summary>
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Owner = obj as LogicObject;
            if (args.Length > 2)
            {
                m_ResInfo = args[0] as ObjGroupResource;
                m_vPosition = (Vector3)args[1];
                m_qRotation = (Quaternion)args[2];
            }
        }

        public override bool Execute()
        {
            if (null == m_ResInfo)
            {
                return false;
            }

            Game.ObjGroupDataInfo datainfoFromDB = Game.ObjGroupDataInfo.FromJsonString(m_ResInfo.ObjGroupDescription, m_ResInfo.Guid);
            // A description that fails to parse or lists fewer than two members creates nothing.
            if(datainfoFromDB == null || datainfoFromDB.SingleInfos.Count < 2)
            {
                return false;
            }

            //instantiate single objects and add to template
            System.Collections.Generic.List<Spawn3D> list = new System.Collections.Generic.List<Spawn3D>();
            string strResTable = TableBase.GetTableName<Resource>();
            for (int i = 0;i<datainfoFromDB.SingleInfos.Count;i++)
            {
                Game.Main.SingleDetailInfo detail = datainfoFromDB.SingleInfos[i];

                System.Collections.Generic.Dictionary<string, object> queryresDict = new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"Guid", detail.m_GUID },
                };

                Resource resource = TSingleton<DatabaseOption.DatabaseHelper>.Instance().SelectDataOne<Resource>(strResTable, queryresDict);

                // Member transforms are stored relative to the group, so the offset is rotated by
                // the group rotation before the group position is added: with m_qRotation 90°
                // about Y, a relative position (1,0,0) becomes (0,0,-1), and with m_vPosition
                // (2,0,0) the member lands at (2,0,-1); scale is used as stored.
                Quaternion realRot = detail.GetRelativeRotation() * m_qRotation;
                Vector3 realPos = m_qRotation * detail.GetRelativePosition() + m_vPosition;
                Vector3 realScale = detail.GetRelativeScale();
                Furniture newInstance = Spawn3D.Spawn<Furniture>(m_Owner, resource.GetAssetPathByLevel(), resource.GetSize(), realPos, realRot, realScale, resource.DeepCopy(), (PlaceType)resource.Position);
                newInstance.LoadMatRes(detail);
                list.Add(newInstance);
            }
            //send furniture list to template
            Game.ObjectGroupTemplate.QuickInstance(list);
            //instantiate a instance from template
            m_Instance = Game.ObjectGroupTemplate.Instantiate();
            // The template is filled before Instantiate is called, and the new group then takes
            // its Guid and Name from the parsed description.
            if (m_Instance != null)
            {
                m_Instance.DataInfo.Guid = datainfoFromDB.Guid;
                m_Instance.DataInfo.Name = datainfoFromDB.Name;
            }
            return m_Instance != null;
        }

        public override void Undo()
        {
            if (m_Instance != null)
            {
                m_Instance.DeleteMe();
            }
        }

        public override void Redo()
        {
            if (m_Instance != null)
            {
                m_Instance.Recover();
            }
        }
    }
}
