/*
 * Records a change to a floor-hole area's layer between Begin and End so the tiles undo stack can
 * swap the old and new layers back in. Begin snapshots the area's layer and, when a stair owns the
 * area, that stair's handrail NeedRecreate flag. End records the layer after the edit and
 * refreshes the edit view's undo/redo state, while Discard ends the action with true instead. Undo
 * and Redo each assign a new CppOperationLayer built from the stored snapshot, then refresh the
 * area's draggable items.
 */
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.FloorTile;
using MinoLix.Game.FloorHoleOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Stair;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class FloorHoleAreaChangeAction : ActionBase
    {
        private FloorHoleArea m_Area;

        private CppOperationLayer m_OldLayer;
        private CppOperationLayer m_NewLayer;

        private StairBase mOwnerStair = null;

        private bool mOldDirty = false;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Area = obj as FloorHoleArea;

            m_OldLayer = new CppOperationLayer(m_Area.Layer);

            if (m_Area.GetOwner<StairBase>() != null)
            {
                mOwnerStair = m_Area.GetOwner<StairBase>();
                mOldDirty = mOwnerStair.Handrail.NeedRecreate;
            }
        }

        public override bool Execute()
        {
            if (m_Area != null)
            {
                if (mOwnerStair != null)
                {
                    // The handrail is flagged for recreation when the action executes; Undo puts
                    // back the flag value captured at the start, and Redo leaves it as it is.
                    mOwnerStair.Handrail.NeedRecreate = true;
                }

                return true;
            }

            return false;
        }

        public override void OnEnd()
        {
            m_NewLayer = new CppOperationLayer(m_Area.Layer);
        }

        public override void Undo()
        {
            if (mOwnerStair != null)
            {
                mOwnerStair.Handrail.NeedRecreate = mOldDirty;
            }
            // A new layer is built from the snapshot on every restore, so the snapshot itself is
            // never assigned to the area and can be reused.
            m_Area.Layer = (new CppOperationLayer(m_OldLayer));

            Core.TSingleton<FloorHoleAreaOperation>.Instance().UpdateDraggableItems(m_Area);
        }

        public override void Redo()
        {
            m_Area.Layer = (new CppOperationLayer(m_NewLayer));

            Core.TSingleton<FloorHoleAreaOperation>.Instance().UpdateDraggableItems(m_Area);
        }

        public override void OnClear()
        {
            m_OldLayer.Destory();
            m_NewLayer.Destory();

            m_OldLayer = null;
            m_NewLayer = null;
        }

        public static void Begin(FloorHoleArea area)
        {
            ActionManager.Get(ActionType.AMT_Tiles).Begin<FloorHoleAreaChangeAction>(area);
        }

        public static void End()
        {
            ActionManager.Get(ActionType.AMT_Tiles).End(Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<FloorTileEditView>().UpdateUndoRedo);
        }

        public static void Discard()
        {
            ActionManager.Get(ActionType.AMT_Tiles).End(true);
        }
    }
}
