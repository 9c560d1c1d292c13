/*
 * Right-click menu for furniture in the drop-ceiling 3D preview, with move, scale, copy and delete
 * items. Every handler acts only when userData is a Furniture. Move, scale and copy first hide the
 * assist axis from MoveObjAxisManager. Move and scale then show the Axis3D gizmo in the matching
 * mode. Copy records a Spawn3DCopyAction in the 3D action manager, and delete hands the object to
 * the preview view.
 */
using UnityEngine.Events;
using MinoLix.Core;
using MinoLix.RenderView;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Edit3D;
using MinoLix.HSAction;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 吊顶3D视图的右键菜单
    /// </summary>
    class DropCeilingPreviewRightMenu : RightMenuContent
    {

        public DropCeilingPreviewRightMenu()
        {
            AddItem(null, "移动", OnMove);
            AddItem(null, "缩放", OnScale);
            AddItem(null, "复制", OnCopy);
            AddItem(null, "删除", OnDelete);
        }

        private void OnMove(RightMenuParamter data)
        {
            var _data = data.userData as Furniture;
            if (_data != null)
            {
                TSingleton<MoveObjAxisManager>.Instance().HideAssisAxis();
                // The gizmo is attached directly to the furniture; only the axis type differs from
                // OnScale.
                TSingleton<Axis3D>.Instance().ShowAxis(_data, Axis3D.EAxisType.AT_Move);
            }
        }

        private void OnScale(RightMenuParamter data)
        {
            var _data = data.userData as Furniture;
            if (_data != null)
            {
                TSingleton<MoveObjAxisManager>.Instance().HideAssisAxis();
                TSingleton<Axis3D>.Instance().ShowAxis(_data, Axis3D.EAxisType.AT_Scale);
            }
        }

        private void OnCopy(RightMenuParamter data)
        {
            var _data = data.userData as Furniture;
            if (_data != null)
            {
                TSingleton<MoveObjAxisManager>.Instance().HideAssisAxis();
                // Begin and End bracket the copy as one action. End's callback is UpdateUndoRedo
                // on the current main view, which must therefore be a DropCeilingPreview3DView.
                ActionManager _Action = ActionManager.Get(ActionType.AMT_3D);
                _Action.Begin<Spawn3DCopyAction>(_data);
                _Action.End((TSingleton<UIMgr.UIController>.Instance().StateMainView as DropCeilingPreview3DView).UpdateUndoRedo);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            var _data = data.userData as Furniture;
            if (_data != null)
            {
                // Deletion is done by the preview view's ObjDelete, not by this menu.
                TSingleton<UIController>.Instance().GetView<DropCeilingPreview3DView>().ObjDelete(_data);
            }
        }
    }
}
