/*
 * Extends the move action so that a drag also records and restores rotations. Rotations are
 * recorded after the base records positions, in the same index order as m_lstObjMoving. Undo and
 * Redo set rotations before the base resets positions.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Game;

namespace MinoLix.HSAction
{
    class Spawn3DDragAction : Spawn3DMoveAction
    {
        private List<Quaternion> m_InitRot = new List<Quaternion>();
        private List<Quaternion> m_EndRot = new List<Quaternion>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            base.OnInstantiate(obj, args);
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_InitRot.Add(m_lstObjMoving[i].GetRotation());
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_EndRot.Add(m_lstObjMoving[i].GetRotation());
            }
        }

        public override bool Execute()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                // A dot product below 0.9999 means the orientation turned by more than about 1.6
                // degrees. When no rotation changed, the base position check decides.
                if (Quaternion.Dot(m_lstObjMoving[i].GetRotation(), m_InitRot[i]) < 0.9999f)
                {
                    return true;
                }
            }
            return base.Execute();
        }

        public override void Undo()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_lstObjMoving[i].SetRotation(m_InitRot[i]);
            }
            base.Undo();
        }
        public override void Redo()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_lstObjMoving[i].SetRotation(m_EndRot[i]);
            }
            base.Redo();
        }
    }
}
