/*
 * Keeps one menu instance per content type and tracks which one is open. InitMenus must run before
 * ShowMenu, because ShowMenu only looks up registered instances. ShowMenu hides any open menu,
 * optionally replaces the title, and shows the requested menu. It then records that menu as
 * current, so HideMenu or the next ShowMenu can close it.
 */
namespace MinoLix.Game.RightMenu
{
    using MinoLix.Core;
    using PritaDex.Utility;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    internal class RightMenuImplement : TSingleton<RightMenuImplement>
    {
        private Dictionary<ERightContentType, RightMenuContent> m_RightMenus = new Dictionary<ERightContentType, RightMenuContent>();
        private RightMenuContent m_CurrentMenu;

        /// <summary>
        /// A second registration of the same type throws instead of replacing the first instance.
        /// The new() constraint lets Activator create the menu, and the menu's constructor builds
        /// its items.
        /// </summary>
        private void Register<T>(ERightContentType type, string strTitle = "") where T: RightMenuContent, new()
        {
            if (m_RightMenus.ContainsKey(type))
            {
                throw new Exception("[RightMenuImplement.Register] can not initialize two same type menus");
            }
            T instance = Activator.CreateInstance<T>();
            instance.SetTitle(strTitle);
            m_RightMenus[type] = instance;
        }

        public void InitMenus()
        {
            // Every content type is registered once, so a second call to InitMenus throws on this
            // first Register.
            Register<CommonDeleteMenu>(ERightContentType.Common, "");
            Register<WallRightMenu>(ERightContentType.Wall2D, "墙");
            Register<Spawn3DRightMenu>(ERightContentType.Object3D, "");
            Register<PanoramaCameraFlagRightMenu>(ERightContentType.CameraFlag, "全景相机");
            Register<FloorTileRightMenu>(ERightContentType.FloorTile, "");
            Register<FloorHoleAreaRightMenu>(ERightContentType.FloorHole, "");
            Register<FloorHoleAreaSideRightMenu>(ERightContentType.FloorHoleSide, "");
            Register<WallFaceRightMenu>(ERightContentType.WallFace, "");
            Register<DropCeilingRightMenu>(ERightContentType.DropCeiling, "");
            Register<WallFaceAreaRightMenu>(ERightContentType.WallFaceArea, "");
            Register<WinDoor3DRightMenu>(ERightContentType.WinDoor3D, "");
            Register<Windoor2DRightMenu>(ERightContentType.WinDoor2D, "");
            Register<MultiSelectRightMenu>(ERightContentType.MultiMenu, "");
            Register<Light2DRightMenu>(ERightContentType.Light2D, "");
            Register<ObjectGroupRightMenu>(ERightContentType.ObjectGroup, "");
            Register<CeilingRightMenu>(ERightContentType.Ceiling, "");
            Register<DropCeilingPreviewRightMenu>(ERightContentType.DropCeilingPreview3D, "");
            Register<FurnitureBlueBox3DRightMenu>(ERightContentType.FurnitureBlueBox3D, "");
            Register<FloorBlueBox3DRightMenu>(ERightContentType.FloorBlueBox3D, "");
            Register<VirtualStairRightMenu>(ERightContentType.VirtualStair, "");
        }

        public void ShowMenu(ERightContentType type, RightMenuParamter value, string title = null)
        {
            // Closing the previous menu first keeps at most one menu shown at a time.
            if (m_CurrentMenu != null)
            {
                m_CurrentMenu.Hide();
                m_CurrentMenu = null;
            }
            RightMenuContent menu = null;
            // An unregistered type leaves menu null, so nothing is shown and m_CurrentMenu ends up
            // null.
            m_RightMenus.TryGetValue(type, out menu);
            if (menu != null)
            {
                // A null or empty title keeps the title the instance already has. That may be one
                // set by an earlier ShowMenu, since each type shares a single instance.
                if (!string.IsNullOrEmpty(title))
                {
                    menu.SetTitle(title);
                }
                menu.Show(value);
            }
            m_CurrentMenu = menu;
        }

        public void HideMenu()
        {
            if (m_CurrentMenu != null)
            {
                m_CurrentMenu.Hide();
                m_CurrentMenu = null;
            }
        }

        public Vector3 MousePosOnShow { get; set; }
    }
}
