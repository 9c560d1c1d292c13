/*
 * Context menu for a 3D ObjectGroup with move, rotate, delete, ungroup and upload commands, each
 * reading the group from userData. Move and rotate show the Axis3D gizmo on the group. Delete
 * wraps the group in a one-element list for an ObjGroupDeleteAction run through the 3D
 * ActionManager. Ungroup hands the group to GroupActionMgr, and upload opens the object group
 * upload web view.
 */
using MinoLix.Core;
using MinoLix.Edit3D;
using MinoLix.Game.Main;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System.Collections.Generic;

namespace MinoLix.Game.RightMenu
{
    class ObjectGroupRightMenu : RightMenuContent
    {
        public ObjectGroupRightMenu()
        {
            AddItem(null, "移动", OnMove);
            AddItem(null, "旋转", OnRotate);
            AddItem(null, "删除", OnDelete);
            AddItem(null, "解组", OnUnPack);
            AddItem(null, "上传", OnUpload);
        }

        private void OnMove(RightMenuParamter data)
        {
            ObjectGroup objGroup = data.userData as ObjectGroup;
            if (objGroup != null)
            {
                TSingleton<Axis3D>.Instance().ShowAxis(objGroup, Axis3D.EAxisType.AT_Move);
            }
        }

        private void OnRotate(RightMenuParamter data)
        {
            ObjectGroup objGroup = data.userData as ObjectGroup;
            if (objGroup != null)
            {
                TSingleton<Axis3D>.Instance().ShowAxis(objGroup, Axis3D.EAxisType.AT_Rotate);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            ObjectGroup objGroup = data.userData as ObjectGroup;
            if (objGroup != null)
            {
                // Begin and End bracket the delete. End receives UpdateUndoRedo of the current
                // main view, cast to Edit3DView, as its callback.
                ActionManager p0 = ActionManager.Get(ActionType.AMT_3D);
                List<ObjectGroup> olist = new List<ObjectGroup> { objGroup };
                p0.Begin<ObjGroupDeleteAction>(olist);

                Edit3DView t0 = TSingleton<UIController>.Instance().StateMainView as Edit3DView;
                ActionManager.Get(ActionType.AMT_3D).End(t0.UpdateUndoRedo);
            }
        }

        private void OnUnPack(RightMenuParamter data)
        {
            ObjectGroup objGroup = data.userData as ObjectGroup;
            // The group goes to the generic UnPack, not the light-specific UnPackHSLight used by
            // the lights menu.
            TSingleton<GroupActionMgr>.Instance().UnPack(objGroup);
        }

        private void OnUpload(RightMenuParamter data)
        {
            ObjectGroup obj = data.userData as ObjectGroup;
            if (null == obj)
                return;
            // Only a flag is passed, not the group. The group's role here is just to gate the
            // call, so a non-group payload opens nothing.
            TSingleton<UIHelper>.Instance().ShowObjectGroupUploadWebView(true);
        }
    }
}
