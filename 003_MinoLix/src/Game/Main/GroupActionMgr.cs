/*
 * Turns grouping and ungrouping of objects into undoable actions. Each method takes the
 * ActionManager for one editor, either 3D or 2D lights, and starts a pack or unpack action. It
 * then ends the action with a callback that refreshes that editor's undo/redo state.
 */
using MinoLix.Core;
using MinoLix.HSAction;
using MinoLix.LightsEdit;
using MinoLix.UIMgr;
using System.Collections.Generic;

namespace MinoLix.Game.Main
{
    class GroupActionMgr : TSingleton<GroupActionMgr>
	{
        #region 3d组合相关
        public bool Group(List<Spawn3D> objs)
		{
            ActionManager am = ActionManager.Get(ActionType.AMT_3D);
            ObjGroupPackAction m_Action = am.Begin<ObjGroupPackAction>(objs);
            // The main view must be an Edit3DView; otherwise the as cast gives null and reading
            // UpdateUndoRedo throws.
            am.End(((TSingleton<UIController>.Instance().StateMainView) as Edit3D.Edit3DView).UpdateUndoRedo);
            // True only when the pack action produced a group instance.
            return m_Action.Inst != null;
		}

        public void UnPack(ObjectGroup obj)
        {
            // A null group returns before Begin, so no action or undo step is recorded.
            if (obj == null)
                return;
            ActionManager am = ActionManager.Get(ActionType.AMT_3D);
            am.Begin<ObjGroupUnpackAction>(obj);
            am.End(((TSingleton<UIController>.Instance().StateMainView) as Edit3D.Edit3DView).UpdateUndoRedo);
        }
        #endregion

        #region 打组灯光 相关
        public void GroupHSLight(List<Spawn3D> objs)
		{
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            am.Begin<ObjGroupPackAction>(objs);
            am.End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
		}

        public void UnPackHSLight(ObjectGroup obj)
        {
            if (obj == null)
                return;
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            am.Begin<ObjGroupUnpackAction>(obj);
            am.End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }
        #endregion
	}
}
