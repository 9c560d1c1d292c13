/*
 * Runs the toolbar for the 3D drop-ceiling preview and keeps its undo/redo buttons in step with
 * the AMT_3D action manager. It moves between the preview states, the drop-ceiling edit state and
 * OverlookState. Two flags link hide and show: m_bIsGotoDrawMode marks that the view is hiding to
 * go to edit mode, so the 3D history is not cleared then. m_bIsOperateCurrentState records that
 * undoable 3D actions existed at that switch, so the next OnShow keeps them. On exit with pending
 * changes, a Yes/No/Cancel box either saves, or undoes every 3D action and restores saved data,
 * before going to OverlookState.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.Game.RightMenu;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.HSAction;
using MinoLix.DatabaseTableObj;
using MinoLix.DropCeilings;
using MinoLix.Network;

namespace MinoLix.Edit3D
{
    public class DropCeilingPreview3DView : ViewPresenter
    {
        /// <summary>
        /// Hovering this button opens m_ShowListPanel as an alert sub-panel.
        /// </summary>
        [SerializeField]
        private GameObject m_BtnShowList = null;

        [SerializeField]
        private GameObject m_ShowListPanel = null;

        [SerializeField]
        private GameObject m_BtnUndo = null;

        [SerializeField]
        private GameObject m_BtnRedo = null;

        [SerializeField]
        private GameObject m_BtnDrawMode = null;

        [SerializeField]
        private GameObject m_BtnExit = null;

        /// <summary>
        /// Read through isOn by OnClickShowFurnitures; SetShow can replace this reference after
        /// setup.
        /// </summary>
        [SerializeField]
        private Toggle m_TglShowFurnitures = null;

        [SerializeField]
        private Toggle m_TglShowDecorativeLights = null;

        // 转换为结构视图模式标识符
        private bool m_bIsGotoDrawMode = false;

        // 当前状态下操作标识符
        private bool m_bIsOperateCurrentState = false;

        #region ViewPresenter

        /// <summary>
        /// Registers every pointer handler once; the undo and redo buttons get both a click handler
        /// and hover handlers that show and hide an image tip.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_BtnShowList).onEnter = OnEnterBtnShowList;
            
            UIEventListener.Get(m_BtnUndo).onClick = OnClickUndo;
            UIEventListener.Get(m_BtnRedo).onClick = OnClickRedo;
            UIEventListener.Get(m_BtnDrawMode).onClick = OnClickBtnDrawMode;
            UIEventListener.Get(m_BtnExit).onClick = OnClickBtnExit;

            UIEventListener.Get(m_TglShowFurnitures.gameObject).onClick = OnClickShowFurnitures;
            UIEventListener.Get(m_TglShowDecorativeLights.gameObject).onClick = OnClickShowDecorativeLights;

            UIEventListener.Get(m_BtnUndo).onEnter = ShowTipsOnEnter;
            UIEventListener.Get(m_BtnUndo).onExit = HideTipsOnExit;
            UIEventListener.Get(m_BtnRedo).onEnter = ShowTipsOnEnter;
            UIEventListener.Get(m_BtnRedo).onExit = HideTipsOnExit;
        }

        protected override void OnShow()
        {
            base.OnShow();

            // 工具条
            TSingleton<UIHelper>.Instance().ShowDropCeilPreviewWebView(true);

            // Cleared on every show so a later hide is treated as leaving the preview unless
            // OnClickBtnDrawMode sets it again.
            m_bIsGotoDrawMode = false;
            // The 3D history is kept only when coming back from edit mode with actions pending;
            // otherwise it is cleared, and UpdateUndoRedo disables both buttons.
            if (!m_bIsOperateCurrentState)
            {
                ActionManager.Get(ActionType.AMT_3D).Clear(UpdateUndoRedo);
            }
        }

        protected override void OnHide()
        {
            base.OnHide();

            TSingleton<UIHelper>.Instance().ShowDropCeilPreviewWebView(false);

            // When hiding to enter edit mode, both the history and m_bIsOperateCurrentState are
            // kept; on any other hide the history is dropped without a button refresh and the flag
            // is reset.
            if (!m_bIsGotoDrawMode)
            {
                ActionManager.Get(ActionType.AMT_3D).Clear(null);
                m_bIsOperateCurrentState = false;
            }
        }

        public override void OnResolutionChanged(float width, float height)
        {
            base.OnResolutionChanged(width, height);

            // Only the top-view state reacts to a resolution change, by re-fitting itself to the
            // house.
            BaseState state = TSingleton<StateManager>.Instance().GetCurState();
            if (state is DropCeilingPreviewTopViewState)
            {
                (state as DropCeilingPreviewTopViewState).AdjustToHouse();
            }
        }

        #endregion

        /// <summary>
        /// 鼠标进入按钮，显示设施列表
        /// </summary>
        /// <param name="obj"></param>
        private void OnEnterBtnShowList(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.DropPreviewShow, m_ShowListPanel);
        }

        /// <summary>
        /// 点击保存方案
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickDoSave(GameObject obj)
        {
            // Saving is delegated to DropCeilingEditView, then the drop-ceiling dirty mark is
            // cleared; within this class only the Yes branch of OnConfirmExit calls it.
            TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().OnClickDoSave(null);
            TSingleton<DropCeilOpera>.Instance().MarkDirty(false);
        }

        /// <summary>
        /// 点击撤销
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickUndo(GameObject obj)
        {
            Undo();
        }

        /// <summary>
        /// 点击恢复
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickRedo(GameObject obj)
        {
            Redo();
        }

        /// <summary>
        /// 点击按钮返回结构视图
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickBtnDrawMode(GameObject obj)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();

            // Set before the state change so the coming OnHide keeps the 3D history.
            m_bIsGotoDrawMode = true;
            // The flag is only ever raised here, never lowered, so a true value from an earlier
            // visit survives a switch with an empty history.
            if (ActionManager.Get(ActionType.AMT_3D).UndoCount > 0)
            {
                m_bIsOperateCurrentState = true;
            }

            // 显示吊顶信息及外框矩形信息
            TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().GotoEditView();

            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DropCeilingEditState), null);
        }

        /// <summary>
        /// 点击按钮参考视图
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickBtnExit(GameObject obj)
        {
            TSingleton<RightMenuImplement>.Instance().HideMenu();

            // 检查当前状态是否有改变及是否有操作，退出询问是否保存
            ActionManager actMgr = ActionManager.Get(ActionType.AMT_3D);
            // The save prompt appears if the drop-ceiling data is marked dirty or at least one 3D
            // action can be undone; with neither, the view exits at once.
            if (TSingleton<DropCeilOpera>.Instance().IsDirty() || actMgr.UndoCount > 0)
            {
                // OnConfirmExit receives the clicked button; a cancel click matches no case there,
                // so the box just closes and the view stays.
                TSingleton<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MinoLix.MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExit, true);
            }
            else // 没有发生改变直接退出
            {
                Exit();
            }
        }

        /// <summary>
        /// 点击开启家具显示
        /// </summary>
        /// <param name="obj"></param>
        public void OnClickShowFurnitures(GameObject obj)
        {
            // The toggle's current isOn value is passed straight to Edit3DView; the obj argument
            // is ignored, so this can be called with null.
            bool IsClose = m_TglShowFurnitures.isOn;
            TSingleton<UIController>.Instance().GetView<Edit3DView>().ShowFurnitures(IsClose);
        }

        /// <summary>
        /// 点击开启光源显示
        /// </summary>
        /// <param name="obj"></param>
        public void OnClickShowDecorativeLights(GameObject obj)
        {
            bool IsClose = m_TglShowDecorativeLights.isOn;
            TSingleton<UIController>.Instance().GetView<Edit3DView>().ShowDecorativeLighting(IsClose);
        }

        /// <summary>
        /// 离开结构视图不需保存的确认
        /// </summary>
        /// <param name="obj"></param>
        private void OnConfirmExit(GameObject obj)
        {
            // The box is hidden first for every button; the choice is read from the clicked
            // GameObject's name, and any name other than YesBtn or NoBtn does nothing more.
            TSingleton<UIHelper>.Instance().HideMessageBox();

            string selectBtn = obj.name;
            switch (selectBtn)
            {
                case "YesBtn":
                    // Yes: save, drop only the 2D drop-ceiling undo list, then leave.
                    OnClickDoSave(null);
                    // 只清除2D视图结构视图Undo列表
                    ActionManager.Get(ActionType.AMT_DropCeiling2D).ClearUndoList();
                    Exit();
                    break;
                case "NoBtn":
                    {
                        // No: mark the drop-ceiling data clean, restore the saved data, flag the
                        // house dirty and for rebuild, and roll back every 3D action before
                        // leaving.
                        TSingleton<DropCeilOpera>.Instance().MarkDirty(false);
                        TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().RecoverSaveData();

                        TSingleton<House>.Instance().MarkDirty(true);
                        TSingleton<House>.Instance().MarkRecreate();

                        // 结构视图Undo/Redo依次全部执行
                        ActionRecover();
                        Exit();
                    }
                    break;
            }
        }

        /// <summary>
        /// 参考视图退出需要删除结构视图增加内容
        /// </summary>
        private void Exit()
        {
            // Leaving clears the drop-ceiling info, hover and selection on the edit model,
            // switches to OverlookState and re-enables the main bar buttons.
            TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().ClearDropCeilsRelatedInfo();

            DropCeilingEditModel model = TSingleton<UIController>.Instance().GetModel<DropCeilingEditView, DropCeilingEditModel>();
            model.ClearHover();
            model.ClearSelected();

            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(OverlookState), null);

            TSingleton<UIController>.Instance().GetView<MainBar.MainBarView>().DisableBtnOrActiveBtn(true);
        }

        /// <summary>
        /// 退出当前状态是清除剩余Undo操作
        /// </summary>
        public void ActionRecover()
        {
            ActionManager actMgr = ActionManager.Get(ActionType.AMT_3D);
            // Undoes one action per pass until none remain, so changes are reversed newest first;
            // with 3 actions, Undo runs 3 times, and then ActionClear empties the redo side and
            // resets the flag.
            while (actMgr.UndoCount > 0)
                actMgr.Undo(UpdateUndoRedo);

            ActionClear();
        }

        /// <summary>
        /// 清除Undo/Redo
        /// </summary>
        public void ActionClear()
        {
            // Empties both stacks; the callback leaves both buttons disabled.
            ActionManager.Get(ActionType.AMT_3D).Clear(UpdateUndoRedo);
            m_bIsOperateCurrentState = false;
        }

        /// <summary>
        /// 结构视图执行Undo操作
        /// </summary>
        /// <returns></returns>
        public bool IsOperate()
        {
            // True once edit mode was entered with undoable 3D actions, until ActionClear or a
            // non-edit hide resets it.
            return m_bIsOperateCurrentState;
        }

        /// <summary>
        /// 切换状态后设置下方工具条显示
        /// </summary>
        public void ResetShowListing()
        {
            // Furniture is hidden and lights are shown; both handlers are then called directly,
            // because they read isOn and ignore their argument, to push the values to Edit3DView.
            m_TglShowFurnitures.isOn = false;
            m_TglShowDecorativeLights.isOn = true;
            OnClickShowFurnitures(null);
            OnClickShowDecorativeLights(null);
        }

        /// <summary>
        /// 拖转视图
        /// </summary>
        public void SwitchToPerspective()
        {
            BaseState state = TSingleton<StateManager>.Instance().GetCurState();
            // Skips the switch when already roaming; the argument passed equals House.InitCamera.
            if (!(state is DropCeilingPreviewRoamState))
            {
                if (TSingleton<House>.Instance().InitCamera)
                {
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DropCeilingPreviewRoamState), true);
                }
                else
                {
                    TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DropCeilingPreviewRoamState), false);
                }
            }
        }

        /// <summary>
        /// 俯视图
        /// </summary>
        public void SwitchToOverLook()
        {
            BaseState state = TSingleton<StateManager>.Instance().GetCurState();
            // Always switches to the overlook state; the argument is true when coming from another
            // state and false when overlook is already current.
            if (!(state is DropCeilingPreviewOverLookState))
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DropCeilingPreviewOverLookState), true);
            }
            else
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DropCeilingPreviewOverLookState), false);
            }
        }

        /// <summary>
        /// 顶视图
        /// </summary>
        public void SwitchToTopView()
        {
            BaseState state = TSingleton<StateManager>.Instance().GetCurState();
            // Both branches pass true, so the top-view state is entered with true whether or not
            // it is current.
            if (!(state is DropCeilingPreviewTopViewState))
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DropCeilingPreviewTopViewState), true);
            }
            else
            {
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(DropCeilingPreviewTopViewState), true);
            }
        }

        #region Undo/Redo/Exit

        /// <summary>
        /// 撤销
        /// </summary>
        void Undo() 
        { 
            // Guards on the stack count; each Undo or Redo passes UpdateUndoRedo so the buttons
            // refresh afterwards.
            if (ActionManager.Get(ActionType.AMT_3D).UndoCount > 0)
                ActionManager.Get(ActionType.AMT_3D).Undo(UpdateUndoRedo); 
        }
        /// <summary>
        /// 恢复
        /// </summary>
        void Redo() 
        { 
            if (ActionManager.Get(ActionType.AMT_3D).RedoCount > 0) 
                ActionManager.Get(ActionType.AMT_3D).Redo(UpdateUndoRedo);
        }
        /// <summary>
        /// 更新undo redo按钮状态
        /// </summary>
        public void UpdateUndoRedo()
        {
            var actMgr = ActionManager.Get(ActionType.AMT_3D);
            // Each button is enabled exactly when its stack is non-empty.
            m_BtnUndo.GetComponent<UnityEngine.UI.Button>().interactable = actMgr.UndoCount > 0;
            m_BtnRedo.GetComponent<UnityEngine.UI.Button>().interactable = actMgr.RedoCount > 0;
        }
        #endregion

        #region 快捷键

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Z and Y return true whatever the modifier; they only act with Ctrl or Command held.
            switch (key)
            {
                case KeyCode.Z:
                    if (eKeyStat == PressedKey.CTRL || eKeyStat == PressedKey.COMMAND)
                    {
                        Undo();
                    }
                    return true;
                case KeyCode.Y:
                    if (eKeyStat == PressedKey.CTRL || eKeyStat == PressedKey.COMMAND)
                    {
                        Redo();
                    }
                    return true;
                case KeyCode.Delete:
                    // Delete acts on the primary selection only; Escape clears the whole
                    // selection.
                    ObjDelete(TSingleton<SelectionManager>.Instance().Selected0);
                    return true;
                case KeyCode.Escape:
                    TSingleton<SelectionManager>.Instance().Clear();
                    return true;
                default:
                    return false;
            }
        }

        public void ObjDelete(Game.Spawn3D obj)
        {
            // Only Furniture is deleted; a null or other Spawn3D fails the type test and nothing
            // happens.
            if (obj is Furniture)
            {
                var actMgr = ActionManager.Get(ActionType.AMT_3D);
                List<Spawn3D> deletes = new List<Spawn3D>();
                deletes.Add(obj);

                // The object is wrapped in a one-item list for Spawn3DDeleteAction, and Begin and
                // End are paired so the delete becomes one undoable step and the buttons refresh.
                actMgr.Begin<Spawn3DDeleteAction>(deletes);

                ActionManager.Get(ActionType.AMT_3D).End(UpdateUndoRedo);
            }
        }

        /// <summary>
        /// 设置设施用于判断是否需要显示
        /// </summary>
        /// <param name="tgl"></param>
        public void SetShow(Toggle[] tgl)
        {
            // Expects at least two toggles: index 0 is furniture and index 1 is decorative lights.
            m_TglShowFurnitures = tgl[0];
            m_TglShowDecorativeLights = tgl[1];
        }

        private void ShowTipsOnEnter(GameObject obj)
        {
            ShowTips(obj);
        }

        private void HideTipsOnExit(GameObject obj)
        {
            HideTips(obj);
        }

        private void ShowTips(GameObject obj)
        {
            // Requires a child named Image; its sprite is shown at that child's world position.
            Transform childTransform = obj.transform.Find("Image");

            TSingleton<UIHelper>.Instance().ShowAlertImgView(true, childTransform.GetComponent<Image>().sprite, (Vector2)childTransform.position);
        }

        private void HideTips(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        #endregion
    }
}
