/*
 * Right-click menu for panorama camera flags with add, delete and move items. Show hides items by
 * matching each item's text. With no flag under the cursor (null userData), only add stays. With
 * more than two active flags, add is hidden. With exactly one active flag, delete is hidden. Add
 * converts the click position to world space through the current camera. Delete and move expect
 * userData to be the flag's GameObject.
 */
using UnityEngine.Events;
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.RenderView;
using UnityEngine;
using MinoLix.UIMgr;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 全景相机标志的右键菜单
    /// </summary>
    public class PanoramaCameraFlagRightMenu : RightMenuContent
    {

        public PanoramaCameraFlagRightMenu()
        {
            AddItem(null, "增加", OnAdd);
            AddItem(null, "删除", OnDelete);
            AddItem(null, "移动", OnMove);
        }

        public override void Show(RightMenuParamter value)
        {
            base.Show(value);

            if (null == value.userData)
            {
                // Items are found by their label text, so these strings must match the ones given
                // to AddItem in the constructor.
                for (int i = 0; i < m_MenuItems.Count; ++i)
                {
                    if (m_MenuItems[i].GetContent() == "删除")
                    {
                        RightMenuItem item = m_MenuItems[i];
                        item.GetItemObj().SetActive(false);
                    }
                    else if (m_MenuItems[i].GetContent() == "移动")
                    {
                        RightMenuItem item = m_MenuItems[i];
                        item.GetItemObj().SetActive(false);
                    }
                }

                return;
            }

            // Worked cases: 3 active flags hide add; 2 leave all three items visible; 1 hides
            // delete.
            int nActiveCount = TSingleton<RenderCameraFlagMgr>.Instance().GetActiveCount();
            if (nActiveCount > 2)
            {
                for (int i = 0; i < m_MenuItems.Count; ++i)
                {
                    if (m_MenuItems[i].GetContent() == "增加")
                    {
                        RightMenuItem item = m_MenuItems[i];
                        item.GetItemObj().SetActive(false);
                    }
                }

                return;
            }

            if (1 == nActiveCount)
            {
                for (int i = 0; i < m_MenuItems.Count; ++i)
                {
                    if (m_MenuItems[i].GetContent() == "删除")
                    {
                        RightMenuItem item = m_MenuItems[i];
                        item.GetItemObj().SetActive(false);
                    }
                }
            }
        }
        private void OnMove(RightMenuParamter data)
        {
            TSingleton<Axis3D>.Instance().ShowAxis((GameObject)data.userData, Axis3D.EAxisType.AT_Move);
        }

        private void OnAdd(RightMenuParamter data)
        {
            // mousePos2D goes through the CameraManager camera's ScreenToWorldPoint, and the flag
            // is added at that world point.
            Vector3 worldMousePos = TSingleton<CameraManager>.Instance().GetCamera().ScreenToWorldPoint(data.mousePos2D);
            TSingleton<RenderCameraFlagMgr>.Instance().AddCameraFlag(worldMousePos);
        }

        private void OnDelete(RightMenuParamter data)
        {
            TSingleton<RenderCameraFlagMgr>.Instance().DeleteCameraFlag((GameObject)data.userData);
            // After deletion, RenderIn3DView refreshes its disable-camera-flag button so it
            // reflects the new flag set.
            TSingleton<UIController>.Instance().GetView<RenderIn3DView>().RefreshDisableCameraFlagButton();
        }


    }
}
