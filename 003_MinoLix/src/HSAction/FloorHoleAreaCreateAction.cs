/*
 * Makes the creation of a floor-hole area undoable. DoAction begins and ends the action at once,
 * after the area exists, capturing a copy of its layer. Undo deletes the area and keeps the index
 * DeleteArea returns; Redo reassigns a layer built from the snapshot and reinserts the area at
 * that index.
 */
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.FloorTile;
using MinoLix.Game.FloorHoleOpe;
using MinoLix.Game.HouseManager;
using MinoLix.HSAction;


namespace MinoLix.HSAction
{
    public class FloorHoleAreaCreateAction : ActionBase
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
            return m_Area != null;
        }

        public override void Undo()
        {
            // m_index is set only here, so Redo depends on an earlier Undo having stored the
            // position.
            m_index = Core.TSingleton<FloorHoleAreaOperation>.Instance().DeleteArea(m_Area);
        }

        public override void Redo()
        {
            m_Area.Layer = new CppOperationLayer(m_Layer);

            Core.TSingleton<FloorHoleAreaOperation>.Instance().RecoverArea(m_Area, m_index);
        }

        public override void OnClear()
        {
            m_Layer.Destory();
            m_Layer = null;
        }

        public static void DoAction(FloorHoleArea area)
        {
            ActionManager.Get(ActionType.AMT_Tiles).Begin<FloorHoleAreaCreateAction>(area);
            ActionManager.Get(ActionType.AMT_Tiles).End(Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<FloorTileEditView>().UpdateUndoRedo);
        }
    }
}
