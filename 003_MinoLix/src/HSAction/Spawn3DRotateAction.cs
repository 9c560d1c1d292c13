/*
 * Records the rotation and position of each object in a rotation, either a single Spawn3D or every
 * child of a multi-select template, and lets the rotation be undone and redone. OnInstantiate must
 * run before the rotation to capture the start state, and OnEnd after it to capture the end state.
 * Execute reports a change only when some rotation differs from its start. Undo and Redo write
 * back the stored rotation and, where it drifted, the position, then clear the selection for a
 * multi-select.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    /// <summary>
    /// Undo action for rotating objects. Positions are recorded as well, since rotating about a
    /// shared pivot also moves members of a multi-select.
    /// </summary>
    public class Spawn3DRotateAction : ActionBase
    {

        private List<Spawn3D> m_lstObjMoving = new List<Spawn3D>();
        private List<Quaternion> m_vLstInitRot = new List<Quaternion>();
        private List<Quaternion> m_vLstEndRot = new List<Quaternion>();


        private List<Vector3> m_vLstInitPos = new List<Vector3>();
        private List<Vector3> m_vLstEndPos = new List<Vector3>();
        /// <summary>
        /// 是否是多选消息
        /// </summary>
        private bool bIsMultiSelect = false;

        public override void OnInstantiate(object obj, params object[] args)
        {
            // An obj that is not a Spawn3D leaves every list empty, so Execute returns false and
            // Undo and Redo do nothing.
            Spawn3D spawn = obj as Spawn3D;
            if (spawn != null)
            {
                if (spawn is ObjectGroupTemplate)
                {
                    // Holds the template's own Children list, not a copy; if the selection changes
                    // before OnEnd, the indexes can fall out of step.
                    m_lstObjMoving = (spawn as ObjectGroupTemplate).Children;
                    bIsMultiSelect = true;
                }
                else
                {
                    m_lstObjMoving.Add(spawn);
                }

                // The rotation and position lists run parallel to m_lstObjMoving: entry i of each
                // belongs to object i.
                for (int i = 0; i < m_lstObjMoving.Count; i++)
                {
                    Spawn3D spawnObj = m_lstObjMoving[i];
                    m_vLstInitRot.Add(spawnObj.GetRotation());
                    m_vLstInitPos.Add(spawnObj.GetPosition());
                }
            }
        }

        public override void OnEnd()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                Spawn3D spawnObj = m_lstObjMoving[i];
                m_vLstEndRot.Add(spawnObj.GetRotation());
                m_vLstEndPos.Add(spawnObj.GetPosition());
            }
        }

        public override bool Execute()
        {
            if (m_lstObjMoving.Count > 0)
            {
                for (int i = 0; i < m_lstObjMoving.Count; i++)
                {
                    // Equal unit quaternions give a dot product of 1. For example, a 10° turn
                    // about Y gives cos 5° ≈ 0.9962, which is 0.0038 below 1 and beyond the 0.0001
                    // tolerance, so it counts as a change. A pure move does not count.
                    if (!CGMath.IsZeroFloat(Quaternion.Dot(m_lstObjMoving[i].GetRotation(), m_vLstInitRot[i]) - 1, 0.0001f))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void Undo()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                Spawn3D spawnObj = m_lstObjMoving[i];
                spawnObj.SetRotation(m_vLstInitRot[i]);
                // The position is reset only if it actually drifted, so an object that only turned
                // is not moved again.
                if (!CGMath.IsZeroVector(spawnObj.GetPosition() - m_vLstInitPos[i], 0.0001f))
                {
                    spawnObj.SetPosition(m_vLstInitPos[i]);
                }
            }
            // The selection is cleared only for a multi-select; a single object keeps its
            // selection.
            if (bIsMultiSelect)
            {
                TSingleton<SelectionManager>.Instance().Clear();
            }
        }
        public override void Redo()
        {
            // Redo reads the end lists filled in OnEnd, so OnEnd must have run first, or indexing
            // them throws.
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                Spawn3D spawnObj = m_lstObjMoving[i];
                spawnObj.SetRotation(m_vLstEndRot[i]);
                if (!CGMath.IsZeroVector(spawnObj.GetPosition() - m_vLstEndPos[i], 0.0001f))
                {
                    spawnObj.SetPosition(m_vLstEndPos[i]);
                }
            }

            if (bIsMultiSelect)
            {
                TSingleton<SelectionManager>.Instance().Clear();
            }
        }
    }
}
