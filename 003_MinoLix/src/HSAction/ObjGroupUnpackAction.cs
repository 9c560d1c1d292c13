/*
 * Dissolves an object group into its members as an undoable step. The member list is captured in
 * OnInstantiate, before Execute unpacks the group, so Undo can recover the deleted group and hand
 * it the same members; Redo repeats the unpack and delete.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.Tool;

namespace MinoLix.HSAction
{
    public class ObjGroupUnpackAction:ActionBase
    {
        ObjectGroup m_objGroup = null;
        System.Collections.Generic.List<Spawn3D> m_UnpackedObjs = new System.Collections.Generic.List<Spawn3D>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_objGroup = obj as ObjectGroup;
            if(m_objGroup != null)
            {
                // Taken before any unpack so the members are still known when Undo regroups them.
                m_UnpackedObjs.AddRange(m_objGroup.Children);
            }
        }

        public override bool Execute()
        {
            if(m_objGroup == null)
            {
                return false;
            }

            TSingleton<Axis3D>.Instance().HideAxis();

            // Deselect, then unpack so the members survive DeleteMe of the group.
            m_objGroup.SelectMe(false);
            m_objGroup.Unpack();
            m_objGroup.DeleteMe();
            TSingleton<UIHelper>.Instance().LogMessage("已解组！", MessageColor.Black);
            return true;
        }

        public override void Undo()
        {
            if(m_objGroup != null)
            {
                m_objGroup.Recover();
                m_objGroup.UpdateMembers(m_UnpackedObjs);
                TSingleton<UIHelper>.Instance().LogMessage("已打组！", MessageColor.Black);
            }
        }

        public override void Redo()
        {
            if(m_objGroup != null)
            {
                TSingleton<SelectionManager>.Instance().Clear();
                m_objGroup.Unpack();
                m_objGroup.DeleteMe();
                TSingleton<UIHelper>.Instance().LogMessage("已解组！", MessageColor.Black);
            }
        }
    }
}
