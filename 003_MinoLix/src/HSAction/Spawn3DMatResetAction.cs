/*
 * Undoable reset of every part material change on a 3D object. OnInstantiate records the changed
 * parts and, index for index, the current material of each part. Execute and Redo call
 * ResetMaterial, and Undo puts each recorded material back on its part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Game;
using MinoLix.UI;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    class Spawn3DMatResetAction : ActionBase
    {
        Spawn3D m_obj3D;
        List<Spawn3DMaterialChange> m_ChangeParts = new List<Spawn3DMaterialChange>();
        /// <summary>
        /// Runs parallel to m_ChangeParts: entry i holds the material that part i had before the
        /// reset, or null.
        /// </summary>
        List<EmMaterial> m_OldMaterials = new List<EmMaterial>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_obj3D = obj as Spawn3D;
            if (m_obj3D == null) 
            {
                return;
            }

            // 获取所有已被换材的部件信息
            m_ChangeParts = m_obj3D.GetObject3DMaterialChange();

            // 更换前记录这些部件的材质
            for (int i = 0; i < m_ChangeParts.Count; i++)
            {
                var part = m_ChangeParts[i];
                EmMaterial mat = null;
                // A part with no owner records null, and Undo skips it.
                if (part.Owner != null)
                {
                    mat = part.Owner.GetPartMaterial(part.Index);
                }
                m_OldMaterials.Add(mat);
            }
        }

        public override bool Execute()
        {
            return m_obj3D != null && m_obj3D.ResetMaterial();
        }

        public override void Undo()
        {
            for (int i = 0; i < m_ChangeParts.Count; i++)
            {
                // Entries with a null part or a null material are skipped, so those parts stay
                // reset.
                if (m_ChangeParts[i] != null && m_OldMaterials[i] != null)
                {
                    m_ChangeParts[i].ChangeMaterial(m_OldMaterials[i]);
                }
            }
        }

        public override void Redo()
        {
            Execute();
        }
    }
}
