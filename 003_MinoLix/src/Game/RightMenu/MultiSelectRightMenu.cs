/*
 * Context menu for a multi-selection of 3D spawns, passed in userData as a List<Spawn3D>. Move and
 * rotate wrap the list in an ObjectGroup built by ObjectGroupTemplate.QuickInstance and show the
 * Axis3D gizmo on it. Delete runs one Spawn3DDeleteAction over the list through the 3D
 * ActionManager. Grouping goes through GroupActionMgr and logs a retry message when it fails.
 * Group-and-upload then opens the upload web view if the first selected object is a group.
 */
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.Main;
using MinoLix.HSAction;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System.Collections.Generic;

namespace MinoLix.Game.RightMenu
{
    class MultiSelectRightMenu : RightMenuContent
    {
        public MultiSelectRightMenu()
        {
            AddItem(null, "移动", OnMove);
            AddItem(null, "旋转", OnRotate);
            AddItem(null, "删除", OnDelete);
            AddItem(null, "打组", OnGroup);
            AddItem(null, "打组并上传", OnGroupAndUpload);
        }

        private void OnMove(RightMenuParamter data)
        {
            List<Spawn3D> lastSelectSpawn = data.userData as List<Spawn3D>;
            if (lastSelectSpawn != null)
            {
                // If QuickInstance returns null, no axis is shown.
                ObjectGroup group = ObjectGroupTemplate.QuickInstance(lastSelectSpawn);
                if (group != null)
                {
                    TSingleton<Axis3D>.Instance().ShowAxis(group, Axis3D.EAxisType.AT_Move);
                }
            }
        }

        void OnRotate(RightMenuParamter data)
        {
            List<Spawn3D> lastSelectSpawn = data.userData as List<Spawn3D>;
            if (lastSelectSpawn != null)
            {
                ObjectGroup group = ObjectGroupTemplate.QuickInstance(lastSelectSpawn);
                if (group != null)
                {
                    TSingleton<Axis3D>.Instance().ShowAxis(group, Axis3D.EAxisType.AT_Rotate);
                }
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            List<Spawn3D> lastSelectSpawn = data.userData as List<Spawn3D>;
            if (lastSelectSpawn != null)
            {
                // The whole list goes into a single Begin and End pair. End receives
                // UpdateUndoRedo of the current main view as its callback.
                ActionManager.Get(ActionType.AMT_3D).Begin<Spawn3DDeleteAction>(lastSelectSpawn);

                Edit3DView t0 = TSingleton<UIController>.Instance().StateMainView as Edit3DView;
                ActionManager.Get(ActionType.AMT_3D).End(t0.UpdateUndoRedo);
            }
        }

        private void OnGroup(RightMenuParamter data)
        {
            List<Spawn3D> lastSelectSpawn = data.userData as List<Spawn3D>;
            // Group reports success as a bool. On false, a black log message asks the user to try
            // again, and the selection is otherwise left to GroupActionMgr.
            if (!TSingleton<GroupActionMgr>.Instance().Group(lastSelectSpawn))
            {
                TSingleton<UIHelper>.Instance().LogMessage("打组失败，请重试", MessageColor.Black);
            }
        }

        private void OnGroupAndUpload(RightMenuParamter data)
        {
            // Grouping runs only while SelectionManager still reports several objects selected.
            if (TSingleton<SelectionManager>.Instance().HasMultiSelected)
            {
                List<Spawn3D> lastSelectSpawn = data.userData as List<Spawn3D>;
                if (!TSingleton<GroupActionMgr>.Instance().Group(lastSelectSpawn))
                {
                    TSingleton<UIHelper>.Instance().LogMessage("打组失败，请重试", MessageColor.Black);
                }
            }

            // Upload is decided separately from grouping. It opens whenever Selected0 is an
            // ObjectGroup, whether or not grouping ran or succeeded.
            if (TSingleton<SelectionManager>.Instance().Selected0 is ObjectGroup)
            {
                TSingleton<UIHelper>.Instance().ShowObjectGroupUploadWebView(true);
            }
        }
    }
}
