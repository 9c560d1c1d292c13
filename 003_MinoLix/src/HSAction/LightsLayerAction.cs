/*
 * Makes a change in the order of a shared list of lights undoable. The live list is kept by
 * reference and copied both at start and in OnEnd. Undo and Redo refill that same list in place
 * from one of the two copies.
 */
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    class LightsLayerAction : ActionBase
    {
        protected List<EmLight> m_InitLstObj = new List<EmLight>();
        protected List<EmLight> m_lstObj;
        protected List<EmLight> m_EndLstObj = new List<EmLight>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            List<EmLight> lsObj = obj as List<EmLight>;
            m_lstObj = lsObj;
            if (lsObj != null && lsObj.Count > 0)
            {
                m_InitLstObj.AddRange(lsObj);
            }
        }

        public override void OnEnd()
        {
            if (m_lstObj != null)
            {
                m_EndLstObj.AddRange(m_lstObj);
            }
        }

        /// <summary>
        /// Reports a change when any index of the starting copy now holds a different light by
        /// reference. Swapping two lights returns true; the same order returns false.
        /// </summary>
        public override bool Execute()
        {
            for (int i = 0; i < m_InitLstObj.Count; i++)
            {
                if (m_InitLstObj[i] != m_lstObj[i])
                {
                    return true;
                }
            }
            return false;
        }

        public override void Undo()
        {
            m_lstObj.Clear();
            m_lstObj.AddRange(m_InitLstObj);
        }
        public override void Redo()
        {
            m_lstObj.Clear();
            m_lstObj.AddRange(m_EndLstObj);
        }
    }
}
