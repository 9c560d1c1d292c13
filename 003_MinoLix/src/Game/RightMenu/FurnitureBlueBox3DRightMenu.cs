/*
 * Context menu for a furniture spawn or an object group in the 3D editor, with move, reload and
 * delete commands. Each handler branches on whether userData is an ObjectGroup or a single
 * Spawn3D. Any other payload starts no move, load or delete. Reload asks SpawnManager to start an
 * async model load using the Resource stored as user data in the spawn's info. Delete runs through
 * the 3D ActionManager between Begin and End, with the Edit3DView undo/redo update as End's
 * callback.
 */
using MinoLix.Core;
using MinoLix.DatabaseTableObj;
using MinoLix.Edit3D;
using MinoLix.HSAction;
using MinoLix.UIMgr;

namespace MinoLix.Game.RightMenu
{
    public class FurnitureBlueBox3DRightMenu : RightMenuContent
    {
        public FurnitureBlueBox3DRightMenu()
        {
            AddItem(null, "移动", OnMove);
            AddItem(null, "重新加载", OnResetLoad);
            AddItem(null, "删除", OnDelete);
        }

        private void OnMove(RightMenuParamter data)
        {
            if (data.userData is ObjectGroup)
            {
                ObjectGroup group = data.userData as ObjectGroup;
                TSingleton<Axis3D>.Instance().ShowAxis(group, Axis3D.EAxisType.AT_Move);
            }
            else if (data.userData is Spawn3D)
            {
                Spawn3D blue = data.userData as Spawn3D;
                // For a single spawn, the helper axis from MoveObjAxisManager is hidden before the
                // Axis3D move gizmo is shown; the group branch does not hide it.
                TSingleton<MoveObjAxisManager>.Instance().HideAssisAxis();
                TSingleton<Axis3D>.Instance().ShowAxis(blue, Axis3D.EAxisType.AT_Move);
            }
        }

        private void OnResetLoad(RightMenuParamter data)
        {
            if (data.userData is ObjectGroup)
            {
                ObjectGroup group = data.userData as ObjectGroup;
                System.Collections.Generic.List<Spawn3D> children = group.Children;

                for (int i = 0; i < children.Count; i++)
                {
                    // Only children whose mesh is not yet initialised are reloaded. For example, a
                    // group of 5 children with 2 uninitialised meshes starts 2 loads.
                    if (!children[i].IsMeshInited)
                    {
                        Resource resource = children[i].GetSpawnInfo().GetUserData() as Resource;
                        var sos = TSingleton<SpawnManager>.Instance();
                        sos.StartToInitModelAsync(children[i], resource, null);
                    }
                }
            }
            else if (data.userData is Spawn3D)
            {
                Spawn3D blue = data.userData as Spawn3D;
                Resource resource = blue.GetSpawnInfo().GetUserData() as Resource;
                var sop = TSingleton<SpawnManager>.Instance();
                // Unlike the group branch, a single spawn is reloaded without checking
                // IsMeshInited.
                sop.StartToInitModelAsync(blue, resource, null);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            if (data.userData is ObjectGroup)
            {
                ObjectGroup objGroup = data.userData as ObjectGroup;

                // Both branches wrap the target in a one-element list, because the delete actions
                // take lists.
                ActionManager p0 = ActionManager.Get(ActionType.AMT_3D);
                System.Collections.Generic.List<ObjectGroup> olist = new System.Collections.Generic.List<ObjectGroup> { objGroup };
                p0.Begin<ObjGroupDeleteAction>(olist);
            }
            else if (data.userData is Spawn3D)
            {
                Spawn3D spawn3D = data.userData as Spawn3D;
                ActionManager p0 = ActionManager.Get(ActionType.AMT_3D);
                System.Collections.Generic.List<Spawn3D> slist = new System.Collections.Generic.List<Spawn3D> { spawn3D };
                p0.Begin<Spawn3DDeleteAction>(slist);
            }

            // End is called after either branch, with UpdateUndoRedo of the current main view as
            // its callback.
            Edit3DView t0 = TSingleton<UIController>.Instance().StateMainView as Edit3DView;
            ActionManager.Get(ActionType.AMT_3D).End(t0.UpdateUndoRedo);
        }
    }

}
