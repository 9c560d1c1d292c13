/*
 * Moves one or more placed objects as an undoable step. OnInstantiate collects the objects and
 * records their positions and, except for multi-select moves, what each is attached to. OnEnd
 * records the same values after the move. Execute reports whether anything moved, and Undo and
 * Redo put back the start or end state. All lists are indexed in step with m_lstObjMoving, so
 * OnEnd must run once before Redo.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.HSAction;


namespace MinoLix.HSAction
{
    public class Spawn3DMoveAction : ActionBase
    {
        /// <summary>
        /// The objects being moved, shared with subclasses that index their own per-object lists
        /// the same way.
        /// </summary>
        protected List<Spawn3D> m_lstObjMoving = new List<Spawn3D>();
        private List<Vector3> m_vLstInitPos = new List<Vector3>();
        private List<Vector3> m_vLstEndPos = new List<Vector3>();

        /// <summary>
        /// Attachments are recorded only when bIsMultiSelect is false and stay empty otherwise.
        /// </summary>
        private List<Spawn3D> m_InitAttachOn = new List<Spawn3D>();
        private List<Spawn3D> m_EndAttachOn = new List<Spawn3D>();
        /// <summary>
        /// 是否是多选操作
        /// </summary>
        private bool bIsMultiSelect = false;

        public override void OnInstantiate(object obj, params object[] args)
        {
            // A group template counts as multi-select and contributes its children. Any type not
            // listed here leaves the list empty, so Execute returns false and Undo and Redo do
            // nothing.
            if (obj is ObjectGroupTemplate)
            {
                bIsMultiSelect = true;
                m_lstObjMoving.AddRange((obj as ObjectGroupTemplate).Children);
            }
            else if (obj is List<Spawn3D>)
            {
                m_lstObjMoving.AddRange(obj as List<Spawn3D>);
            }
            else if (obj is Spawn3D)
            {
                m_lstObjMoving.Add(obj as Spawn3D);
            }
            else if (obj is ObjectGroup)
            {
                m_lstObjMoving.Add(obj as ObjectGroup);
            }

            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_vLstInitPos.Add(m_lstObjMoving[i].GetPosition());
            }

            if (!bIsMultiSelect)
            {
                for (int i = 0; i < m_lstObjMoving.Count; i++)
                {
                    m_InitAttachOn.Add(m_lstObjMoving[i].GetAttached());
                }
            }
        }

        public override void OnEnd()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_vLstEndPos.Add(m_lstObjMoving[i].GetPosition());
            }

            if (!bIsMultiSelect)
            {
                for (int i = 0; i < m_lstObjMoving.Count; i++)
                {
                    m_EndAttachOn.Add(m_lstObjMoving[i].GetAttached());
                }
            }
        }
        public override bool Execute()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                // An object counts as moved when its offset from its start position is not zero
                // within 0.0001; the first moved object ends the check.
                if (!CGMath.IsZeroVector(m_lstObjMoving[i].GetPosition() - m_vLstInitPos[i], 0.0001f))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Undo()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_lstObjMoving[i].SetPosition(m_vLstInitPos[i]);
            }

            // Single-object and list moves re-attach each object to what it was on at the start;
            // multi-select moves clear the selection instead.
            if (!bIsMultiSelect)
            {
                for (int i = 0; i < m_lstObjMoving.Count; i++)
                {
                    m_lstObjMoving[i].TryAttach(m_InitAttachOn[i]);
                }
            }
            else
            {
                TSingleton<SelectionManager>.Instance().Clear();
            }
        }
        public override void Redo()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_lstObjMoving[i].SetPosition(m_vLstEndPos[i]);
            }

            if (!bIsMultiSelect)
            {
                for (int i = 0; i < m_lstObjMoving.Count; i++)
                {
                    m_lstObjMoving[i].TryAttach(m_EndAttachOn[i]);
                }
            }
            else
            {
                TSingleton<SelectionManager>.Instance().Clear();
            }
        }
    }
}
