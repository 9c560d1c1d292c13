/*
 * Context menu for a selected 3D object. The constructor adds transform, copy, delete,
 * material-reset and info items; the copy item holds a sub-menu with a plain copy and X and Z
 * mirror copies. Each handler casts the parameter's userData to Furniture and acts only if the
 * cast succeeds, except the info handler, which logs a message instead. Move, scale and rotate
 * hide the assist axis and show the 3D axis in the matching mode. Copy, mirror, delete and
 * material reset each run one Begin/End action on the 3D action manager, with the edit view's
 * UpdateUndoRedo passed to End.
 */
namespace MinoLix.Game.RightMenu
{
    using MinoLix.Core;
    using MinoLix.Tool;
    using System;
    using UnityEngine;

    internal class Spawn3DRightMenu : RightMenuContent
    {
        public Spawn3DRightMenu()
        {
            base.AddItem(null, "移动", OnMove, null);
            base.AddItem(null, "缩放", OnScale, null);
            base.AddItem(null, "旋转", OnRotate, null);
            // This parent item has no callback; it only groups the three copy variants below into
            // its sub-menu.
            RightMenuItem parent = base.AddItem(null, "复制", null, null);
            base.AddItem(null, "普通复制", OnCopy, parent);
            base.AddItem(null, "X轴镜像", OnScaleX, parent);
            base.AddItem(null, "Z轴镜像", OnScaleZ, parent);
            base.AddItem(null, "删除", OnDelete, null);
            base.AddItem(null, "清空材质", OnResetMaterial, null);
            base.AddItem(null, "资源信息", OnShowInfo, null);
        }

        private void OnMove(RightMenuParamter data)
        {
            // The variable is typed Spawn3D, but the cast is to Furniture, so Spawn3D objects that
            // are not Furniture are ignored.
            Spawn3D userData = data.userData as Furniture;
            if (userData != null)
            {
                MinoLix.Core.TSingleton<MoveObjAxisManager>.Instance().HideAssisAxis();
                MinoLix.Core.TSingleton<Axis3D>.Instance().ShowAxis(userData, Axis3D.EAxisType.AT_Move);
            }
        }

        private void OnScale(RightMenuParamter data)
        {
            Spawn3D userData = data.userData as Furniture;
            if (userData != null)
            {
                MinoLix.Core.TSingleton<MoveObjAxisManager>.Instance().HideAssisAxis();
                MinoLix.Core.TSingleton<Axis3D>.Instance().ShowAxis(userData, Axis3D.EAxisType.AT_Scale);
            }
        }

        private void OnRotate(RightMenuParamter data)
        {
            Spawn3D userData = data.userData as Furniture;
            if (userData != null)
            {
                MinoLix.Core.TSingleton<MoveObjAxisManager>.Instance().HideAssisAxis();
                MinoLix.Core.TSingleton<Axis3D>.Instance().ShowAxis(userData, Axis3D.EAxisType.AT_Rotate);
            }
        }

        private void OnCopy(RightMenuParamter data)
        {
            Furniture userData = data.userData as Furniture;
            if (userData != null)
            {
                MinoLix.Core.TSingleton<MoveObjAxisManager>.Instance().HideAssisAxis();
                HSAction.ActionManager actionManager = HSAction.ActionManager.Get(ActionType.AMT_3D);
                actionManager.Begin<HSAction.Spawn3DCopyAction>(userData);
                // StateMainView is cast with as to the 3D edit view to obtain UpdateUndoRedo, so
                // these handlers expect that view to be the current main view.
                actionManager.End((TSingleton<MinoLix.UIMgr.UIController>.Instance().StateMainView as MinoLix.Edit3D.Edit3DView).UpdateUndoRedo);

            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            Furniture userData = data.userData as Furniture;
            if (userData != null)
            {
                HSAction.ActionManager actionManager = HSAction.ActionManager.Get(ActionType.AMT_3D);
                // The delete action takes a list, so the single object is wrapped in a one-element
                // list.
                System.Collections.Generic.List<Spawn3D> objs = new System.Collections.Generic.List<Spawn3D>(1);
                objs.Add(userData);
                actionManager.Begin<HSAction.Spawn3DDeleteAction>(objs);
                HSAction.ActionManager.Get(ActionType.AMT_3D).End((TSingleton<UIMgr.UIController>.Instance().StateMainView as Edit3D.Edit3DView).UpdateUndoRedo);
            }
        }

        private void OnShowInfo(RightMenuParamter data)
        {
            Furniture spawn = data.userData as Furniture;
            if (spawn == null)
            {
                TSingleton<UIHelper>.Instance().LogMessage("选中物体为空！", HUD.MessageColor.Black);
            }
            else
            {
                // Resource data comes from the spawn info's user data. A missing resource or an
                // empty Guid logs a message instead of opening the info panel.
                DatabaseTableObj.Resource resource = spawn.GetSpawnInfo().GetUserData() as DatabaseTableObj.Resource;
                if (resource == null || string.IsNullOrEmpty(resource.Guid))
                {
                    TSingleton<UIHelper>.Instance().LogMessage("选中物体无法查询到资源属性！", HUD.MessageColor.Black);
                }
                else
                {
                    MinoLix.UIMgr.UIController instance = TSingleton<UIMgr.UIController>.Instance();
                    instance.GetView<MinoLix.WebPage.GoodsWebView>().ShowResourceInfoPanel(resource.Guid);
                }
            }
        }

        private void OnResetMaterial(RightMenuParamter data)
        {
            Furniture userData = data.userData as Furniture;
            if (userData != null)
            {
                HSAction.ActionManager actionManager = HSAction.ActionManager.Get(ActionType.AMT_3D);
                actionManager.Begin<HSAction.Spawn3DMatResetAction>(userData);
                actionManager.End((TSingleton<MinoLix.UIMgr.UIController>.Instance().StateMainView as MinoLix.Edit3D.Edit3DView).UpdateUndoRedo);
            }
        }

        /// <summary>
        /// OnScaleX and OnScaleZ run the same copy action as OnCopy, with a mirror type as an extra
        /// argument. Unlike OnCopy, they do not hide the assist axis first.
        /// </summary>
        private void OnScaleX(RightMenuParamter data)
        {
            Furniture userData = data.userData as Furniture;
            if (userData != null)
            {
                HSAction.ActionManager actionManager = HSAction.ActionManager.Get(ActionType.AMT_3D);
                actionManager.Begin<HSAction.Spawn3DCopyAction>(userData, HSAction.Spawn3DCopyAction.MirrorType.Mirror_X);
                actionManager.End((TSingleton<MinoLix.UIMgr.UIController>.Instance().StateMainView as MinoLix.Edit3D.Edit3DView).UpdateUndoRedo);
            }
        }

        private void OnScaleZ(RightMenuParamter data)
        {
            Furniture userData = data.userData as Furniture;
            if (userData != null)
            {
                HSAction.ActionManager actionManager = HSAction.ActionManager.Get(ActionType.AMT_3D);
                actionManager.Begin<HSAction.Spawn3DCopyAction>(userData, HSAction.Spawn3DCopyAction.MirrorType.Mirror_Z);
                actionManager.End((TSingleton<MinoLix.UIMgr.UIController>.Instance().StateMainView as MinoLix.Edit3D.Edit3DView).UpdateUndoRedo);
            }
        }
    }
}
