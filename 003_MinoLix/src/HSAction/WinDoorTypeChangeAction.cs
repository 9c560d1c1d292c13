/*
 * Replaces a window or door with a new item of another DragType and makes the swap undoable.
 * Execute asks WinDoorOperation for the replacement, removes the original, refreshes the
 * replacement from its drag info and selects it in the 2D model. Undo and Redo swap the two stored
 * objects: they delete one, Recover the other, add it back and select it. If the edit panel is
 * visible, they then refresh it.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;
using MinoLix.UIMgr;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class WinDoorTypeChangeAction : ActionBase
    {
        /// <summary>
        /// DragType.Max is the value until OnInstantiate reads the requested type from args[0].
        /// </summary>
        private DragType m_NewType = DragType.Max;

        private MinoLix.Game.WinDoor.WinDoorBase m_StartWinDoor;
        private MinoLix.Game.WinDoor.WinDoorBase m_EndWinDoor;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_StartWinDoor = obj as MinoLix.Game.WinDoor.WinDoorBase;
            m_NewType = (MinoLix.Game.WinDoor.DragType)args[0];
        }


        public override bool Execute()
        {
            ChangeType(m_NewType);
            return true;
        }

        public override void Undo()
        {
            // Both objects must exist; m_EndWinDoor is set only by Execute, so Undo does nothing
            // if no replacement was created.
            if (m_EndWinDoor != null && m_StartWinDoor != null)
            {
                TSingleton<WinDoorOperation>.Instance().DeleteDragItem(m_EndWinDoor);

                m_StartWinDoor.Recover();

                TSingleton<WinDoorOperation>.Instance().AddDragItem(m_StartWinDoor);

                TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().SelectedDragItem = m_StartWinDoor;

                UpdateWinDoorEditPanel();
            }

        }

        public override void Redo()
        {
            if (m_EndWinDoor != null && m_StartWinDoor != null)
            {
                TSingleton<WinDoorOperation>.Instance().DeleteDragItem(m_StartWinDoor);

                m_EndWinDoor.Recover();

                TSingleton<WinDoorOperation>.Instance().AddDragItem(m_EndWinDoor);

                TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().SelectedDragItem = m_EndWinDoor;

                UpdateWinDoorEditPanel();
            }
        }

        private void ChangeType(DragType eNewType)
        {
            // The replacement is kept in a field because Undo and Redo reuse this same instance
            // rather than creating another one.
            m_EndWinDoor = TSingleton<WinDoorOperation>.Instance().GetNewWinDoorByChangeType(m_StartWinDoor, eNewType);

            TSingleton<WinDoorOperation>.Instance().DeleteDragItem(m_StartWinDoor);

            m_EndWinDoor.UpdateWithDragInfo();

            TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().SelectedDragItem = m_EndWinDoor;
        }

        private void UpdateWinDoorEditPanel()
        {
            var win2DEditView = TSingleton<UIController>.Instance().GetView<WinDoorEditView>();

            if (win2DEditView.IsVisible())
            {
                win2DEditView.UpdateUIOnTypeChanged();
            }
        }
    }
}
