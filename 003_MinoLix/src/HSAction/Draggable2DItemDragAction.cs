/*
 * Records a window or door drag in the 2D view as one undoable step. Begin creates the action, and
 * its OnInstantiate snapshots the item's scale, position, base height and attached wall segment.
 * End triggers OnEnd, which takes the same snapshot after the drag. Execute compares the live
 * state with the start snapshot, and Undo and Redo each push one snapshot back into the drag info
 * and refresh the item. Begin must therefore be called before the item moves and End after it
 * stops.
 */
using MinoLix.Core;
using MinoLix.CPPOPERATIONLAYER;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.UIMgr;
using UnityEngine;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    /// <summary>
    /// 窗门拖拽动作
    /// </summary>
    class Draggable2DItemDragAction : ActionBase
    {
        private Draggable2DItem m_DragItem;
        private Drag2DInfo m_DragInfo;
        private Vector2 m_vStartPoint = Vector2.zero;
        private Vector2 m_vEndPoint = Vector2.zero;
        private Vector3 m_vStartScale = Vector3.one;
        private Vector3 m_vEndScale = Vector3.one;
        private CppSegment m_StartAttach;
        private CppSegment m_EndAttach;
        private float m_fStartBaseHeight;
        private float m_fEndBaseHeight;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_DragItem = obj as Draggable2DItem;
            // A null item or drag info leaves every start field at its default, and Execute, Undo
            // and Redo then do nothing.
            m_DragInfo = m_DragItem != null ? m_DragItem.GetDragInfo() : null;
            if (m_DragInfo != null)
            {
                m_vStartScale = m_DragInfo.GetScale();
                m_vStartPoint = m_DragInfo.GetvPos();
                m_fStartBaseHeight = m_DragInfo.GetBaseHeight();
                m_StartAttach = m_DragInfo.GetAttachSeg();
            }
        }


        public override void OnEnd()
        {
            if (m_DragInfo != null)
            {
                m_vEndScale = m_DragInfo.GetScale();
                m_vEndPoint = m_DragInfo.GetvPos();
                m_fEndBaseHeight = m_DragInfo.GetBaseHeight();
                m_EndAttach = m_DragInfo.GetAttachSeg();
            }
        }

        public override bool Execute()
        {
            if (m_DragInfo != null && m_StartAttach != null)
            {
                // The Vector2 difference widens to a Vector3 with zero z. Example: a position
                // shift of 0.00005 with unchanged scale and height stays within the 0.0001
                // tolerances, so Execute returns false and the drag counts as no change.
                Vector3 pos_offset = m_DragInfo.GetvPos() - m_vStartPoint;
                var scale_offset = m_DragInfo.GetScale() - m_vStartScale;
                var height_offset = m_DragInfo.GetBaseHeight() - m_fStartBaseHeight;
                return !CGMath.IsZeroVector(pos_offset, 0.0001f) || !CGMath.IsZeroVector(scale_offset, 0.0001f) || !CGMath.IsZeroFloat(height_offset, 0.0001f);//表示有改变.
            }
            return false;
        }

        public override void Undo()
        {
            if (m_DragInfo != null && m_StartAttach != null)
            {
                // All three stored values go into the drag info before UpdateWithDragInfo
                // refreshes the item from it.
                m_DragInfo.SetScale(m_vStartScale);
                m_DragInfo.SetBaseHeight(m_fStartBaseHeight);
                CppOperationLayer opLayer = TSingleton<House>.Instance().GetCurrentFloor().OpLayer;
                m_DragInfo.AttachSegmentPure(m_StartAttach, m_vStartPoint);
                m_DragItem.UpdateWithDragInfo();
                WinDoorBase winbase = m_DragItem as WinDoorBase;
                if (winbase != null)
                {
                    // The rotate-around state is flipped between X and Z rather than restored from
                    // a stored value, so each Undo or Redo toggles it once.
                    if (winbase.GetRotateAroundState() == WinDoorBase.RotateAroundState.State_X)
                        winbase.SetRotateAroundState(WinDoorBase.RotateAroundState.State_Z);
                    else
                        winbase.SetRotateAroundState(WinDoorBase.RotateAroundState.State_X);
                }
            }
        }

        public override void Redo()
        {
            // Redo depends on OnEnd having captured an end segment; without End, m_EndAttach stays
            // null and Redo does nothing.
            if (m_DragInfo != null && m_EndAttach != null)
            {
                m_DragInfo.SetScale(m_vEndScale);
                m_DragInfo.SetBaseHeight(m_fEndBaseHeight);
                CppOperationLayer opLayer = TSingleton<House>.Instance().GetCurrentFloor().OpLayer;

                m_DragInfo.AttachSegmentPure(m_EndAttach, m_vEndPoint);
                m_DragItem.UpdateWithDragInfo();
                WinDoorBase winbase = m_DragItem as WinDoorBase;
                if (winbase != null)
                {
                    if (winbase.GetRotateAroundState() == WinDoorBase.RotateAroundState.State_X)
                        winbase.SetRotateAroundState(WinDoorBase.RotateAroundState.State_Z);
                    else
                        winbase.SetRotateAroundState(WinDoorBase.RotateAroundState.State_X);
                }
            }
        }

        public static void Begin(Draggable2DItem item)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<Draggable2DItemDragAction>(item);
        }

        public static void End()
        {
            ActionManager.Get(ActionType.AMT_2D).End(TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
        }
    }
}
