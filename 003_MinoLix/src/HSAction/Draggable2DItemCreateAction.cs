/*
 * Wraps the creation of a 2D draggable item as an undoable step in the 2D action manager. DoAction
 * opens and closes the action in one go and passes the 2D view's undo/redo refresh as the end
 * callback. Undo removes the item, and Redo puts it back.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;
using MinoLix.UIMgr;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    class Draggable2DItemCreateAction : ActionBase
    {
        private Draggable2DItem m_DragItem;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_DragItem = obj as Draggable2DItem;
        }

        public override bool Execute()
        {
            return (m_DragItem != null);
        }

        public override void Undo()
        {
            TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(m_DragItem);
        }

        public override void Redo()
        {
            // Only items that are also LogicObjects are recovered before being re-added; the
            // selection is cleared afterwards.
            LogicObject logic = m_DragItem as LogicObject;
            if (logic != null)
                logic.Recover();
            TSingleton<WinDoorOperation>.Instance().AddDragItem(m_DragItem);
            TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().SelectedDragItem = null;
        }

        public static void DoAction(Draggable2DItem item)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<Draggable2DItemCreateAction>(item);
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
        }

    }
}
