/*
 * Transitional state that converts a house between the 2D drawing view and the 3D views. Enter
 * picks the direction from the previous state's type and throws for any other origin. TryGotoState
 * then either saves the dirty house through SaveState, naming the target state in the save
 * options, or switches directly when nothing changed. Exit hides the 2D drawing UI when heading
 * into a 3D state, and otherwise runs ThreeDState's shared 3D teardown.
 */
using System;
using UnityEngine;
using MinoLix.CameraMgr;
using PritaDex.Utility;
using MinoLix.Core.IO;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Render;
using MinoLix.Game.UIComponent;
using MinoLix.SidePanel;
using MinoLix.Utility;
using MinoLix.Core;
using MinoLix.Game.State;

namespace MinoLix.Game.States
{
    class DimensionSwitchState : BaseState
    {

        public DimensionSwitchState()
        {

        }
        public override void Enter(BaseState PreState, object UserData)
        {
            Debug.Log("DimensionSwitchState Exit PreSate ==" + PreState.GetType());

            // Draw2DState goes to OverlookState, and any ThreeDState subtype goes back to
            // Draw2DState.
            if (PreState is Draw2DState)
            {
                Process2DTo3D();
            }
            else if (PreState is ThreeDState)
            {
                // The concrete 3D subtype is passed on so the save records exactly which state the
                // conversion started from.
                Process3DTo2D(PreState.GetType());
            }
            else
            {
                throw new System.InvalidOperationException("[DimensionSwitchState.Enter] DimensionSwitchState can only be entered from Draw2DState or ThreeDState");
            }
        }
        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            // ThreeDState checks also match its subclasses. Every other next state takes the 3D
            // exit path.
            if (NextState is ThreeDState)
            {
                TSingleton<UIHelper>.Instance().ShowDraw2D(false);
            }
            else
            {
                ThreeDState.Exit3D(NextState);
            }
        }


        protected void Process2DTo3D()
        {
            TryGotoState(typeof(Draw2DState), typeof(OverlookState), HouseType.e_2DType);
        }


        protected void Process3DTo2D(System.Type PreStateType)
        {
            TryGotoState(PreStateType, typeof(Draw2DState), HouseType.e_3DType);
        }

        protected void TryGotoState(System.Type FromStateType, System.Type ToStateType, HouseType eType)
        {
            // A dirty house is saved before changing dimension. The save options carry the target
            // state, so this method does not switch state itself in that branch.
            if (TSingleton<House>.Instance().IsDirty())
            {
                // If no cache path is produced, neither a save nor a state change happens, and the
                // app stays in this state.
                string filePath = TSingleton<UserHelper>.Instance().GenerateCacheFilePath();

                if (!string.IsNullOrEmpty(filePath))
                {
                    FileHelper.DeleteFile(filePath);
                    // The false flag and null argument are passed through to SavingOptions
                    // unchanged. preStateType is set separately because the constructor does not
                    // take it.
                    SavingOptions option = new SavingOptions(ToStateType, eType, filePath, false, null);
                    option.preStateType = FromStateType;
                    SaveState.DoSave(option);
                }
            }
            else
            {
                // A clean house needs no save, so the switch is immediate with no user data.
                TSingleton<StateManager>.Instance().GotoState(ToStateType, null);
            }
        }

    }
}
