/*
 * Right-click menu for a drop ceiling with delete, section editing and conversion between the
 * with-lamp-strip and without-lamp-strip kinds. Show reads IsAttachLamp from the DropCeiling in
 * userData. With a lamp strip, the section and convert-to-no-lamp items show; without one, only
 * convert-to-lamp shows. Delete is never toggled. Each conversion runs between Begin and End on
 * the AMT_DropCeiling2D action manager, refreshes the thickness label and marks DropCeilOpera
 * dirty.
 */
using UnityEngine.Events;
using MinoLix.Core;
using MinoLix.RenderView;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.Edit3D;
using MinoLix.Game.Stair;
using MinoLix.HSAction;
using MinoLix.Tool;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 吊顶的右键菜单
    /// </summary>
    class DropCeilingRightMenu : RightMenuContent
    {
        /// <summary>
        /// Labelled as section and wired to OnSetLamp; visible only while IsAttachLamp is true.
        /// </summary>
        RightMenuItem m_LampMenuItem;
        //转换为有灯带吊顶
        RightMenuItem m_HaveLampTape;
        //转换为无灯带吊顶
        RightMenuItem m_NoLampTape;


        public DropCeilingRightMenu()
        {
            AddItem(null, "删除", OnDelete);
            m_LampMenuItem = AddItem(null, "剖面", OnSetLamp);
            m_HaveLampTape = AddItem(null, "转换为有灯带吊顶", ChangeToHaveLamp);
            m_NoLampTape = AddItem(null, "转换为无灯带吊顶", ChangeToNoLamp);
        }

        public override void Show(RightMenuParamter value)
        {
            base.Show(value);
            var _data = value.userData as DropCeilings.DropCeiling;
            // Section and convert-to-no-lamp follow IsAttachLamp, and convert-to-lamp follows its
            // inverse, so the two convert items are never shown together.
            m_LampMenuItem.GetItemObj().SetActive(_data.IsAttachLamp);
            m_HaveLampTape.GetItemObj().SetActive(!_data.IsAttachLamp);
            m_NoLampTape.GetItemObj().SetActive(_data.IsAttachLamp);
        }
        private void OnSetLamp(RightMenuParamter data)
        {
            if (data.userData is DropCeilings.DropCeiling dropCeiling)
            {
                // The settings view is initialised with the ceiling's data before
                // ShowCeilingLampEditView displays it.
                TSingleton<UIController>.Instance().GetView<DropCeilings.SimpleCeilingSettingView>().Init(dropCeiling.Data);
                TSingleton<UIHelper>.Instance().ShowCeilingLampEditView(true);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            if (data.userData is DropCeilings.DropCeiling dropCeiling)
            {
                TSingleton<DropCeilOpera>.Instance().DeleteDropCeiling(dropCeiling);
            }
        }

        void ChangeToHaveLamp(RightMenuParamter data)
        {
            if (data.userData is DropCeilings.DropCeiling _data)
            {
                // Begin takes the attached room before IsAttachLamp changes, so the recorded
                // action starts from the old state.
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(_data.AttachRoom);
                _data.IsAttachLamp = true;
                // The thickness is multiplied by 1000 before it reaches the describe; for example,
                // a Thickness of 0.08 is set as 80.
                TSingleton<DescribeMgr.DropCeilDescribrMgr>.Instance().GetDescribe(_data).SetThickness(_data.Data.Thickness*1000);
                TSingleton<DropCeilOpera>.Instance().MarkDirty(true);
                // End gets the edit view's UpdateUndoRedoBtn as its callback, so the undo/redo
                // buttons refresh once the change is recorded.
                ActionManager.Get(ActionType.AMT_DropCeiling2D).End(TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>().UpdateUndoRedoBtn);
            }
        }

        void ChangeToNoLamp(RightMenuParamter data)
        {
            if (data.userData is DropCeilings.DropCeiling _data)
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(_data.AttachRoom);
                // Same sequence as ChangeToHaveLamp, with the flag cleared instead of set.
                _data.IsAttachLamp = false;
                TSingleton<DescribeMgr.DropCeilDescribrMgr>.Instance().GetDescribe(_data).SetThickness(_data.Data.Thickness*1000);
                TSingleton<DropCeilOpera>.Instance().MarkDirty(true);
                ActionManager.Get(ActionType.AMT_DropCeiling2D).End(TSingleton<UIController>.Instance().GetView<DropCeilings.DropCeilingEditView>().UpdateUndoRedoBtn);
            }
        }
    }
}
