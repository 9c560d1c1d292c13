/*
 * Swaps the materials of a set of object parts for materials built from database resources,
 * undoably. OnInstantiate takes the parts as obj and a same-length List<Resource> as the single
 * extra argument, and saves each part's current material; the three lists are read at matching
 * indexes. Execute and Redo apply a new EmMaterial from each resource, and Undo puts the saved
 * materials back.
 */
using MinoLix.Game;
using MinoLix.DatabaseTableObj;
using System.Collections.Generic;

namespace MinoLix.HSAction
{
    public class Spawn3DMatChangeAction : ActionBase
    {
        public override void OnInstantiate(object obj, params object[] args)
        {
            List<MinoLix.Game.Spawn3DMaterialChange> temp = obj as List<Game.Spawn3DMaterialChange>;
            if (temp != null)
            {
                m_ChangeParts.AddRange(temp);
            }
            // Exactly one extra argument is accepted; anything else throws ArgumentException.
            // Counts must match, e.g. 3 parts need 3 resources.
            if (args.Length == 1)
            {
                List<Resource> resInfos = args[0] as List<Resource>;
                if (resInfos == null)
                {
                    throw new System.ArgumentException("Obj3DMatChangeAction's second parameter must be a List<Resource>");
                }
                if (resInfos.Count != temp.Count)
                {
                    throw new System.ArgumentException("Obj3DMatChangeAction's two parameters must have same size");
                }
                m_NewResources.AddRange(resInfos);
            }
            else
            {
                throw new System.ArgumentException("Obj3DMatChangeAction need another parameter as List<Resource>");
            }

            // Each part must have an owner and a non-null current material; otherwise
            // m_OldMaterials comes up shorter than m_ChangeParts and the check below throws, so
            // after a successful call every index has a saved material.
            for (int index = 0; index < m_ChangeParts.Count; index++)
            {
                Game.EmMaterial mat = null;
                if (m_ChangeParts[index].Owner != null)
                {
                    mat = m_ChangeParts[index].GetMaterial();
                    if (mat != null)
                    {
                        m_OldMaterials.Add(mat);
                    }
                }
            }
            if (m_ChangeParts.Count != m_OldMaterials.Count)
            {
                throw new System.ArgumentException("Obj3DMatChangeAction null material found");
            }
        }

        public override bool Execute()
        {
            int result = 0;
            for (int i = 0; i < m_ChangeParts.Count; i++)
            {
                if (m_ChangeParts[i] != null 
                    && m_ChangeParts[i].Owner != null 
                    && m_NewResources[i] != null)
                {
                    // A fresh EmMaterial is built on every Execute, so Redo makes new material
                    // objects again.
                    if(m_ChangeParts[i].ChangeMaterial(new Game.EmMaterial(m_NewResources[i])))
                    {
                        result++;
                    }
                    
                }
            }

            // True if at least one part accepted its new material.
            return result > 0;
        }

        public override void Redo()
        {
            Execute();
        }

        public override void Undo()
        {
            // Restores by index, so m_OldMaterials[i] is the material part i had when the action
            // was created.
            for (int i = 0; i < m_ChangeParts.Count; i++)
            {
                if (m_ChangeParts[i] != null && m_ChangeParts[i].Owner != null 
                    && m_OldMaterials[i] != null)//do not check result
                {
                    m_ChangeParts[i].ChangeMaterial(m_OldMaterials[i]);
                }
            }
        }

        #region private data
        private List<MinoLix.Game.Spawn3DMaterialChange> m_ChangeParts = new List<MinoLix.Game.Spawn3DMaterialChange>();
        private List<MinoLix.DatabaseTableObj.Resource> m_NewResources = new List<MinoLix.DatabaseTableObj.Resource>();
        private List<MinoLix.Game.EmMaterial> m_OldMaterials = new List<MinoLix.Game.EmMaterial>();
        #endregion private data
    }
}
