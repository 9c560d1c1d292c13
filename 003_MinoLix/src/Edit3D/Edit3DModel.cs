/*
 * Holds view-state flags for the 3D editor: whether the view menu is open, whether its state
 * changed, whether the camera is drawn, and a pending camera-switch request. Only OpenOrder takes
 * a lock; the other properties read and write their fields directly.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.UIMgr;

namespace MinoLix.Edit3D
{
    public class Edit3DModel : UIModel
    {
        /// <summary>
        /// Lock object used only by the OpenOrder getter and setter.
        /// </summary>
        private object m_objSync = new object();

        //是否打开视角菜单
        private bool m_bOpenOrder = false;

        //视角菜单状态是否改变
        private bool m_IsChangeMenuList = false;

        private bool m_bDrawCamera = true;

        //控制相机切换使用
        private bool m_bIsCameraSwitch = false;

        //是否打开视角菜单
        public bool OpenOrder
        {
            get
            {
                lock (m_objSync)
                {
                    return m_bOpenOrder;
                }
            }
            set
            {
                lock (m_objSync)
                {
                    m_bOpenOrder = value;
                }
            }
        }
        //视角菜单状态是否改变
        public bool IsChangeMenuList
        {
            get
            {
                return m_IsChangeMenuList;
            }
            set
            {
                m_IsChangeMenuList = value;
            }
        }
        //相机切换
        public bool IsCameraSwitch
        {
            get
            {
                // Reading consumes the flag. After it is set true, the first read returns true and
                // resets it, so later reads return false until it is set again.
                if (m_bIsCameraSwitch)
                {
                    m_bIsCameraSwitch = false;
                    return true;

                }
                return false;
            }
            set
            {
                m_bIsCameraSwitch = value;
            }
        }

        public bool IsDrawCamera
        {
            get
            {
                return m_bDrawCamera;
            }

            set
            {
                m_bDrawCamera = value;
            }
        }

    }

}
