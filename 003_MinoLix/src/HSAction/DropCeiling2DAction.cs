/*
 * Snapshots a room's drop-ceiling layer, plus each ceiling's lamp flag and thickness, once when
 * the action starts and once when it ends, so undo and redo can rebuild the ceilings.
 * OnInstantiate takes the before snapshot from the Room passed as obj, and OnEnd takes the after
 * snapshot. Undo and Redo follow one path: clear the ceilings, install a copy of the stored layer,
 * remove the room's ceiling from CeilingManager, and regenerate drop ceilings. Finally they write
 * thickness and lamp flags back onto the regenerated ceilings, matched by ring GUID.
 */
using MinoLix.DropCeilings;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    /// <summary>
    /// 2d地坪吊顶的action
    /// </summary>
    class DropCeiling2DAction : ActionBase
    {
        private OperationLayer m_OldLayer;
        private OperationLayer m_NewLayer;
        /// <summary>
        /// The old and new lists are parallel: index i of the lamp and thickness lists belongs to
        /// ceiling i, and the index SameDropCeiling returns is used to read all three.
        /// </summary>
        private List<DropCeiling> m_OldListDropCeiling;
        private List<DropCeiling> m_NewListDropCeiling;
        private List<bool> m_OldListDropCeilingLamp;
        private List<bool> m_NewListDropCeilingLamp;
        private List<float> m_OldListDropCeilDesData;
        private List<float> m_NewListDropCeilDesData;
        private Room m_Room;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Room = obj as Room;

            m_OldLayer = OperationLayer.DeepCopyTo(m_Room.GetDropCeilsLayer());
            m_OldListDropCeiling = new List<DropCeiling>();
            m_OldListDropCeilingLamp = new List<bool>();
            m_OldListDropCeilDesData = new List<float>();
            List<DropCeiling> tempOldDropCeils = m_Room.GetDropCeils();
            for (int i = 0; i < tempOldDropCeils.Count; i++)
            {
                // Lamp flag and thickness are stored apart from the copied ceiling because Undo
                // and Redo apply them to freshly created ceilings, not to these copies.
                m_OldListDropCeiling.Add(DropCeiling.CopyDropCeiling(tempOldDropCeils[i]));
                m_OldListDropCeilingLamp.Add(tempOldDropCeils[i].IsAttachLamp);
                m_OldListDropCeilDesData.Add(tempOldDropCeils[i].Data.Thickness);
            }
        }

        public override bool Execute()
        {
            return m_Room != null;
        }

        public override void OnEnd()
        {
            // Redo relies on OnEnd having run, since m_NewLayer and the new lists stay null until
            // then.
            m_NewLayer = OperationLayer.DeepCopyTo(m_Room.GetDropCeilsLayer());
            m_NewListDropCeiling = new List<DropCeiling>();
            m_NewListDropCeilingLamp = new List<bool>();
            m_NewListDropCeilDesData = new List<float>();

            List<DropCeiling> tempNewDropCeils = m_Room.GetDropCeils();
            for (int i = 0; i < tempNewDropCeils.Count; i++)
            {
                m_NewListDropCeiling.Add(DropCeiling.CopyDropCeiling(tempNewDropCeils[i]));
                m_NewListDropCeilingLamp.Add(tempNewDropCeils[i].IsAttachLamp);
                m_NewListDropCeilDesData.Add(tempNewDropCeils[i].Data.Thickness);
            }
        }

        /// <summary>
        /// 回到操作之前
        /// </summary>
        public override void Undo()
        {
            m_Room.ClearDropCeils();
            // Extent, point radius and tolerance are set on the stored layer before it is copied,
            // so the installed copy carries these values.
            m_OldLayer.SetDefaultExtent(0.01f);
            m_OldLayer.SetPointRadius(0.12f);
            m_OldLayer.PointTolerance = 0.03f;
            // The room receives the result of DeepCopyTo rather than m_OldLayer itself, which
            // leaves the snapshot available for repeated undos.
            m_Room.SetDropCeilsLayer(OperationLayer.DeepCopyTo(m_OldLayer));
            m_Room.GetDropCeilsLayer().PostChanged(null);
            Core.TSingleton<CeilingManager>.Instance().RemoveCeilingAtRoom(m_Room);
            m_Room.CreateDropCeiling();
            List<DropCeiling> tempDropCeils = m_Room.GetDropCeils();
            // Attributes are restored only when regeneration yields as many ceilings as the
            // snapshot. For example, a snapshot of 3 against 2 regenerated ceilings restores
            // nothing, and the new ceilings keep the values CreateDropCeiling gave them.
            if (tempDropCeils.Count == m_OldListDropCeiling.Count)
            {
                for (int i = 0; i < tempDropCeils.Count; i++)
                {
                    // Matching by ring GUID rather than by position makes list order irrelevant; a
                    // ceiling with no match (-1) is left as created.
                    int idx = SameDropCeiling(tempDropCeils[i], m_OldListDropCeiling);
                    if (idx >= 0)
                    {
                        tempDropCeils[i].Data.Thickness = m_OldListDropCeilDesData[idx];
                        tempDropCeils[i].IsAttachLamp = m_OldListDropCeilingLamp[idx];
                    }
                }
            }
        }

        /// <summary>
        /// 重置到操作
        /// </summary>
        public override void Redo()
        {
            m_Room.ClearDropCeils();
            m_NewLayer.SetDefaultExtent(0.01f);
            m_NewLayer.SetPointRadius(0.12f);
            m_NewLayer.PointTolerance = 0.03f;
            m_Room.SetDropCeilsLayer(OperationLayer.DeepCopyTo(m_NewLayer));
            m_Room.GetDropCeilsLayer().PostChanged(null);
            Core.TSingleton<CeilingManager>.Instance().RemoveCeilingAtRoom(m_Room);
            m_Room.CreateDropCeiling();
            List<DropCeiling> tempDropCeils = m_Room.GetDropCeils();
            if (tempDropCeils.Count == m_NewListDropCeiling.Count)
            {
                for (int i = 0; i < tempDropCeils.Count; i++)
                {
                    int idx = SameDropCeiling(tempDropCeils[i], m_NewListDropCeiling);
                    if (idx >= 0)
                    {
                        tempDropCeils[i].Data.Thickness = m_NewListDropCeilDesData[idx];
                        tempDropCeils[i].IsAttachLamp = m_NewListDropCeilingLamp[idx];
                    }
                }
            }
        }


        /// <summary>
        /// Linear search that returns the first index whose ring GUID equals drop's ring GUID, or
        /// -1 when nothing matches or the list is empty.
        /// </summary>
        private int SameDropCeiling(DropCeiling drop, List<DropCeiling> dropCeils)
        {
            for (int i = 0; i < dropCeils.Count; i++)
            {
                if (dropCeils[i].GetRing().GetGuid().Equals(drop.GetRing().GetGuid()))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// debug用途
        /// </summary>
        /// <param name="layer"></param>
        private void DebugLayer(OperationLayer layer)
        {
            // Logs each segment's endpoints, each vertex and each closed ring's vertices, tagged
            // with their loop index.
            List<Segment> tempSegmentList = layer.GetLayerSegmentList();
            for (int i = 0; i < tempSegmentList.Count; i++)
            {
                Debug.Log("Segment start" + i + tempSegmentList[i].GetStart().GetVector());
                Debug.Log("Segment End" + i + tempSegmentList[i].GetEnd().GetVector());
            }
            List<OperationVertex> tempOperationVertexList = layer.GetLayerVertexList();
            for (int i = 0; i < tempOperationVertexList.Count; i++)
            {
                Debug.Log("OperationVertex" + i + tempOperationVertexList[i].GetVector());
            }

            List<Ring> tempRingList = layer.GetLayerClosedRingList();
            for (int i = 0; i < tempRingList.Count; i++)
            {
                List<OperationVertex> tempvertexs = tempRingList[i].GetVertexArray();
                for (int j = 0; j < tempvertexs.Count; j++)
                {
                    Debug.Log("Ring" + i + tempvertexs[j].GetVector());
                }
            }
            Debug.Log("Segment After::::::::::::::::::::::::::::::::::");
        }
    }
}
