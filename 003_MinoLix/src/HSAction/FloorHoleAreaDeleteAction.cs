/*
 * Makes deletion of a floor-hole area undoable. OnInstantiate copies the layer before Execute
 * deletes the area, and the index returned by DeleteArea is kept. Undo uses that index to restore
 * a layer built from the copy and reinsert the area at its old position. Redo simply runs Execute
 * again.
 */
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.FloorTile;
using MinoLix.Game.FloorHoleOpe;
using MinoLix.Game.HouseManager;
using MinoLix.HSAction;


namespace MinoLix.HSAction
{
    public class FloorHoleAreaDeleteAction : ActionBase
    {
        private int m_index;

        private FloorHoleArea m_Area;

        private CppOperationLayer m_Layer;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Area = obj as FloorHoleArea;
            m_Layer = new CppOperationLayer(m_Area.Layer);
        }

        public override bool Execute()
        {
            // Execute performs the deletion itself and stores the index that Undo later passes to
            // RecoverArea.
            m_index = Core.TSingleton<FloorHoleAreaOperation>.Instance().DeleteArea(m_Area);
            return m_Area != null;
        }

        public override void Undo()
        {
            m_Area.Layer = new CppOperationLayer(m_Layer);

            Core.TSingleton<FloorHoleAreaOperation>.Instance().RecoverArea(m_Area, m_index);
        }

        public override void Redo()
        {
            Execute();
        }

        public override void OnClear()
        {
            m_Layer.Destory();
            m_Layer = null;
        }

        public static void DoAction(FloorHoleArea area)
        {
            ActionManager.Get(ActionType.AMT_Tiles).Begin<FloorHoleAreaDeleteAction>(area);
            ActionManager.Get(ActionType.AMT_Tiles).End(Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<FloorTileEditView>().UpdateUndoRedo);
        }
    }
}
