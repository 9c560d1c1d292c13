/*
 * Records an undoable material change on one hit polygon. OnInstantiate remembers the polygon's
 * current material as the undo value and takes the new one either as a ready material or as a
 * Resource. Execute turns a Resource into a material on its first run. Redo and Undo then reapply
 * the new or the old material.
 */
using System;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class BspMatChangeAction : ActionBase
    {
        private HitPolygonInfo m_Polygon;
        private EmMaterial m_OldMaterial;
        private EmMaterial m_NewMaterial;
        private Resource m_NewResource;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Polygon = obj as HitPolygonInfo;
            if (m_Polygon != null)
            {
                m_OldMaterial = m_Polygon.EmMaterial;
            }
            // With no extra arguments neither new value is set, so Execute returns false.
            if (args.Length > 0)
            {
                if (args[0] is EmMaterial)
                {
                    this.m_NewMaterial = args[0] as EmMaterial;
                }
                else if (args[0] is Resource)
                {
                    m_NewResource = args[0] as Resource;
                }
                else
                {
                    throw new ArgumentException("BspMatChangeAction can only accept HSMaterial or Resource instance for the new material.");
                }
            }
        }
        private void ChangeNewMaterial()
        {
            this.m_Polygon.ChangeMaterial(m_NewMaterial);
        }

        public override bool Execute()
        {
            // The material is built only once; later Redo calls reuse this same instance because
            // m_NewMaterial is no longer null.
            if (m_NewMaterial == null && m_NewResource != null)
            {
                m_NewMaterial = new EmMaterial(m_NewResource);
            }

            if (m_Polygon != null && m_NewMaterial != null)
            {
                ChangeNewMaterial();
                return true;
            }
            return false;
        }

        public override void Redo()
        {
            if (m_Polygon != null)
            {
                ChangeNewMaterial();
            }
        }

        public override void Undo()
        {
            if (m_Polygon != null)
            {
                m_Polygon.ChangeMaterial(m_OldMaterial);
            }
        }
    }
}
