/*
 * Holds shared setting actions: an event that fires when the display unit changes, a call that
 * pushes the stored default FOV to the roam camera, and a timed auto-save. AutoSaveTick compares
 * real time with m_LastTime, which ResetAutoSaveTime sets. Once AUTOSAVEINTERVAL minutes have
 * passed and the house has unsaved changes, it starts a save coroutine. It picks 2D or 3D save
 * options from the active state.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;
using UnityEngine;

// 配置功能Operation
namespace MinoLix.Setting
{
    public delegate void DelUpdateUnit();

    public class SettingOperation : TSingleton<SettingOperation>
    {
        /// <summary>
        /// Raised by UpdateUnit after SettingView stores a new DefaultProperty.UNIT; the null check
        /// lets UpdateUnit run with no subscribers.
        /// </summary>
        public event DelUpdateUnit UpdateUnitEvent;

        // 更新显示单位
        public void UpdateUnit()
        {
            if (UpdateUnitEvent != null)
            {
                UpdateUnitEvent();
            }
        }

        public void UpdateCameraFov()
        {
            // Applies the committed DEFAULT_FOV, not the settings slider's live value.
            CameraMgr.CameraManager.Instance().UpdateRoamCameraFOV(DefaultProperty.DEFAULT_FOV);
        }

        /// <summary>
        /// Starts at 0, so without ResetAutoSaveTime the first save comes once real time since
        /// startup passes the interval.
        /// </summary>
        float m_LastTime;

        public void ResetAutoSaveTime()
        {
            m_LastTime = Time.realtimeSinceStartup;
        }

        // 自动保存
        public void AutoSaveTick()
        {
            // AUTOSAVEINTERVAL is in minutes. For example, 5 gives 300 seconds after m_LastTime.
            if (DefaultProperty.ISOPENAUTOSAVE
                && Time.realtimeSinceStartup > m_LastTime + DefaultProperty.AUTOSAVEINTERVAL * 60)
            {
                // The timestamp is reset before the dirty check, so a clean house also waits a
                // full interval before the next try.
                m_LastTime = Time.realtimeSinceStartup;
                if (!House.Instance().IsDirty())
                {
                    return;
                }
                BaseState state = StateManager.Instance().GetCurState();
                // In 2D drawing, a save starts only when the current floor has content.
                if (state is Draw2DState)
                {
                    if (!House.Instance().GetCurrentFloor().IsEmpty())
                    {
                        string outFilePath = UserHelper.Instance().GenerateAutoSaveFilePath();
                        SavingOptions savingOptions = new SavingOptions(typeof(Draw2DState), HouseType.e_2DType,
                            outFilePath);
                        SystemManager.Instance().StartCoroutine(SaveState.AutoSave(savingOptions));
                        Debug.Log("自动保存...");
                    }
                }
                else if (state is ThreeDState || state is LightsEditState)
                {
                    // The lights edit state is saved with the same 3D options as the 3D state.
                    string outFilePath = UserHelper.Instance().GenerateAutoSaveFilePath();
                    SavingOptions savingOptions = new SavingOptions(typeof(ThreeDState),HouseType.e_3DType,
                        outFilePath);
                    SystemManager.Instance().StartCoroutine(SaveState.AutoSave(savingOptions));
                    Debug.Log("自动保存...");
                }
            }
        }

        /// <summary>
        /// Runs the same save choice as AutoSaveTick, but skips the interval check, leaves
        /// m_LastTime alone and has no LightsEditState branch.
        /// </summary>
        [Console]
        static void TestAutoSave()
        {
            if (!House.Instance().IsDirty())
            {
                return;
            }
            BaseState state = StateManager.Instance().GetCurState();
            if (state is Draw2DState)
            {
                if (!House.Instance().GetCurrentFloor().IsEmpty())
                {
                    string outFilePath = UserHelper.Instance().GenerateAutoSaveFilePath();
                    SavingOptions savingOptions = new SavingOptions(typeof(Draw2DState), HouseType.e_2DType,
                        outFilePath);
                    SystemManager.Instance().StartCoroutine(SaveState.AutoSave(savingOptions));
                    Debug.Log("自动保存...");
                }
            }
            else if (state is ThreeDState)
            {
                string outFilePath = UserHelper.Instance().GenerateAutoSaveFilePath();
                SavingOptions savingOptions = new SavingOptions(typeof(ThreeDState), HouseType.e_3DType,
                    outFilePath);
                SystemManager.Instance().StartCoroutine(SaveState.AutoSave(savingOptions));
                Debug.Log("自动保存...");
            }
        }
    }
}
