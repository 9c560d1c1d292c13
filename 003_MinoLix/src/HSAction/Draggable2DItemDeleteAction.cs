/*
 * Mirrors the create action for removing a 2D item. Redo deletes the item and hides its edit view.
 * Undo recovers the item when it is a LogicObject, adds it back and clears the selected item.
 * DoAction records the step by calling Begin and End back to back.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using MinoLix.UIMgr;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    /// <summary>
    /// 2D区域中对Item的删除动作.包含墙内所有的对象.
    /// </summary>
    public class Draggable2DItemDeleteAction : ActionBase
    {
        private Draggable2DItem m_DragItem;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_DragItem = obj as Draggable2DItem;
        }

        public override bool Execute()
        {
            // The action only holds the item reference, so it reports success whenever the cast
            // succeeded, without checking the deletion itself.
            return (m_DragItem != null);
        }

        public override void Undo()
        {
            LogicObject logic = m_DragItem as LogicObject;
            if (logic != null)
                logic.Recover();
            TSingleton<WinDoorOperation>.Instance().AddDragItem(m_DragItem);
            TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().SelectedDragItem = null;
        }

        public override void Redo()
        {
            TSingleton<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(m_DragItem);
        }

        public static void DoAction(Draggable2DItem item)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<Draggable2DItemDeleteAction>(item);
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
        }
    }
}
