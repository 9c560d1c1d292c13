/*
 * Records an area edit as a pair of document indices so the tiles undo stack can switch between
 * the two states. DoAction begins and immediately ends the action on the AMT_Tiles manager,
 * passing the edit view's UpdateUndoRedo as the end callback. Undo and Redo both close the current
 * area edit through OnDo before loading the stored start or end index into AreaOperation.
 */
using MinoLix.FloorTile;
using MinoLix.Game.AreaOpe;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class AreaXmlAction : ActionBase
    {
        private int m_StartDocIdx = -1;
        private int m_EndDocIdx = -1;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_StartDocIdx = (int)obj;
            m_EndDocIdx = (int)(args[0]);
        }

        public override bool Execute()
        {
            // If either index is below zero, including the -1 default, Execute reports failure.
            return (m_StartDocIdx >= 0 && m_EndDocIdx >= 0);
        }

        public override void Undo()
        {
            OnDo();
            Core.TSingleton<AreaOperation>.Instance().TempLoad(m_StartDocIdx);
        }

        public override void Redo()
        {
            OnDo();
            Core.TSingleton<AreaOperation>.Instance().TempLoad(m_EndDocIdx);
        }

        private void OnDo()
        {

            FloorTileEditView view = Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<FloorTileEditView>();

            FloorTileEditModel model = view.GetModel() as FloorTileEditModel;
            view.HideAreaSetting();

            model.ClearHover();

            Core.TSingleton<AreaOperation>.Instance().EndEdit();
        }

        public override void OnClear()
        {
            // Clearing the action hands only the end index to RemoveXml.
            Core.TSingleton<AreaOperation>.Instance().RemoveXml(m_EndDocIdx);
        }

        public static void DoAction(int startDocIdx,int endDocIdx)
        {
            ActionManager.Get(ActionType.AMT_Tiles).Begin<AreaXmlAction>(startDocIdx, endDocIdx);
            ActionManager.Get(ActionType.AMT_Tiles).End(Core.TSingleton<MinoLix.UIMgr.UIController>.Instance().GetView<FloorTileEditView>().UpdateUndoRedo);
        }
    }
}
