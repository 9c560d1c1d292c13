/*
 * Deletes a list of object groups as one undoable step. OnInstantiate copies the given groups into
 * m_DeletedObjs, Execute deselects and deletes each, Undo recovers them and Redo deletes them
 * again, so the same group objects are reused across steps.
 */
using MinoLix.Core;
using MinoLix.Game;
using System.Collections.Generic;

namespace MinoLix.HSAction
{
    public class ObjGroupDeleteAction : ActionBase
    {
        protected System.Collections.Generic.List<Game.ObjectGroup> m_DeletedObjs = new System.Collections.Generic.List<Game.ObjectGroup>();

        /// <summary>
        /// Subscribers run after Undo and after Redo, not after Execute.
        /// </summary>
        public event System.Action m_ActionCall = null;

        public override void OnInstantiate(object obj, params object[] args)
        {
            List<ObjectGroup> deletedGroups = obj as List<ObjectGroup>;
            if(deletedGroups != null && deletedGroups.Count > 0)
            {
                m_DeletedObjs.AddRange(deletedGroups);
            }
        }

        public override bool Execute()
        {
            int result = 0;
            for(int i = 0;i< m_DeletedObjs.Count; i++)
            {
                if(m_DeletedObjs[i] != null)
                {
                    m_DeletedObjs[i].SelectMe(false);
                    m_DeletedObjs[i].DeleteMe();
                    result++;
                }
            }
            // Succeeds when at least one non-null group was deleted; an empty or all-null list
            // returns false.
            return result > 0;
        }

        public override void Undo()
        {
            for(int i= 0;i<m_DeletedObjs.Count;i++)
            {
                if (m_DeletedObjs[i] != null)
                {
                    m_DeletedObjs[i].Recover();
                }
            }

            if (m_ActionCall != null)
            {
                m_ActionCall();
            }
        }

        public override void Redo()
        {
            // Redo clears the whole selection instead of deselecting each group.
            TSingleton<SelectionManager>.Instance().Clear();
            for (int i = 0; i < m_DeletedObjs.Count; i++)
            {
                if (m_DeletedObjs[i] != null)
                {
                    m_DeletedObjs[i].DeleteMe();
                }
            }
            if (m_ActionCall != null)
            {
                m_ActionCall();
            }
        }
    }
}
