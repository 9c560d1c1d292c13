/*
 * Manages a fixed pool of three camera flags for the render top view: it creates them, places
 * them, shows, hides and selects them. Flags are never removed from the list; adding and deleting
 * only toggle IsAvtive and IsShow on existing slots. InitCameraFlag must run before AddCameraFlag,
 * which reads flag 0's height. Selection changes recolor flags and tell RenderCameraSettingView,
 * which loads the flag's height into its slider. Slot changes go to RenderIn3DView by index.
 */
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.RenderView
{
    internal class RenderCameraFlagMgr : MinoLix.Core.TSingleton<RenderCameraFlagMgr>
    {
        /// <summary>
        /// Filled with exactly three flags on the first InitCameraFlag and reused afterwards, so
        /// indexes 0 to 2 stay stable for the view and the panorama buttons.
        /// </summary>
        List<CameraFlag> m_cameraFlags = new List<CameraFlag>();
        public Color m_SelectedColor = new Color(0.314f, 0.745f, 1f, 1f);
        public Color m_AddRenderColor = new Color32(94, 255, 73, 255);
        /// <summary>
        /// Height added to the floor's start height for a new flag's Y; for a floor starting at 3
        /// the flag sits at 13.
        /// </summary>
        float m_flagInitHeight = 10;
        CameraFlag m_SelectedFlag;
        /// <summary>
        /// Default camera height of a flag, restored on Exit and on delete.
        /// </summary>
        const float m_camrInitHeight = 1.4f;

        RenderIn3DView m_view;
        /// <summary>
        /// Looked up on first use and cached.
        /// </summary>
        RenderIn3DView View
        {
            get
            {
                if (m_view == null) m_view = MinoLix.Core.TSingleton<UIController>.Instance().GetView<RenderIn3DView>();
                return m_view;
            }
        }

        /// <summary>
        /// Returns a new list, so callers can't add or remove slots, though the flags themselves
        /// are shared.
        /// </summary>
        public List<CameraFlag> GetCameraFlags()
        {
            List<CameraFlag> flags = new List<CameraFlag>();
            flags.AddRange(m_cameraFlags);
            return flags;
        }

        public CameraFlag GetSelectedFlag()
        {
            return m_SelectedFlag;
        }

        /// <summary>
        /// First flag with CanMove set, or null if there is none.
        /// </summary>
        public CameraFlag GetCanMoveFlag()
        {
            for(int i=0;i<m_cameraFlags.Count;i++)
            {
                if (m_cameraFlags[i].CanMove) return m_cameraFlags[i];
            }
            return null;
        }

        /// <summary>
        /// The clicked object is a child of the billboard, so its parent is what gets matched; if
        /// no billboard matches, the selection is left as it was.
        /// </summary>
        public void SelectdFlagObj(GameObject obj)
        {
            GameObject billBoard = obj.transform.parent.gameObject;
            for(int i=0;i<m_cameraFlags.Count;i++)
            {
                if (m_cameraFlags[i].GetBillBoard().Equals(billBoard))
                {
                    SelectFlag(m_cameraFlags[i]);
                    return;
                }
            }
        }

        public void SelectFlag(int index)
        {
            SelectFlag(m_cameraFlags[index]);
        }

        /// <summary>
        /// Re-selecting the current flag returns early so the settings view isn't notified again.
        /// Otherwise the previous flag goes back to white before the new one is highlighted.
        /// </summary>
        void SelectFlag(CameraFlag flag)
        {
            if (m_SelectedFlag != null)
            {
                if (flag.Equals(m_SelectedFlag)) return;
                m_SelectedFlag.SetColor(Color.white);
            }
            m_SelectedFlag = flag;
            m_SelectedFlag.SetColor(m_SelectedColor);
            MinoLix.Core.TSingleton<UIController>.Instance().GetView<RenderCameraSettingView>().OnSelectCameraFlag(m_SelectedFlag);
        }

        /// <summary>
        /// After clearing, the first active flag gets selected; if none is active the selection
        /// stays null.
        /// </summary>
        public void ResetSelected()
        {
            if (m_SelectedFlag !=null)
            {
                m_SelectedFlag.SetColor(Color.white);
                m_SelectedFlag = null;
            }
            for(int i=0;i<m_cameraFlags.Count;i++)
            {
                if (m_cameraFlags[i].IsAvtive)
                {
                    SelectFlag(m_cameraFlags[i]);
                    return;
                }
            }
        }

        public void AddCameraFlag(Vector3 vPos)
        {
            if (GetActiveCount() > 3) return;
            // Keeps every flag at flag 0's height, so only X and Z come from the caller.
            vPos = new Vector3(vPos.x, m_cameraFlags[0].Position.y, vPos.z);
            // Reuses the first inactive slot; if all slots are active nothing is added.
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                if (!m_cameraFlags[i].IsAvtive)
                {
                    m_cameraFlags[i].IsAvtive = true;
                    m_cameraFlags[i].IsShow = true;
                    m_cameraFlags[i].Position = vPos;
                    View.OnAddCameraFlag(i);
                    SelectFlag(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Clearing m_bHasInit lets the next InitCameraFlag reposition flag 0 and hide the others.
        /// </summary>
        public void Exit()
        {
            HideAllCameraFlag();
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                m_cameraFlags[i].CameraHeight = m_camrInitHeight;
                m_cameraFlags[i].CanMove = false;
            }
            m_bHasInit = false;
        }

        /// <summary>
        /// Only IsAvtive is cleared, and IsShow is kept so ShowAllCameraFlag can bring back exactly
        /// the flags that were shown.
        /// </summary>
        public void HideAllCameraFlag()
        {
            for(int i=0;i<m_cameraFlags.Count;i++)
            {
                m_cameraFlags[i].IsAvtive = false;
            }
        }

        public void ShowAllCameraFlag()
        {
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                if (m_cameraFlags[i].IsShow && !m_cameraFlags[i].IsAvtive)
                {
                    m_cameraFlags[i].IsAvtive = true;
                }
            }
        }

        public void DeleteCameraFlag(GameObject obj)
        {
            for(int i=0;i<m_cameraFlags.Count;i++)
            {
                // Compared with obj directly, unlike SelectdFlagObj, which matches the parent.
                if (m_cameraFlags[i].GetBillBoard().Equals(obj)) 
                {
                    m_cameraFlags[i].IsAvtive = false;
                    m_cameraFlags[i].IsShow = false;
                    m_cameraFlags[i].CameraHeight = m_camrInitHeight;
                    View.OnDeleteCameraFlag(i);
                    break;
                }
            }
            // Moves the selection to the first flag that is still active.
            ResetSelected();
        }

        public int GetActiveCount()
        {
            int count = 0;
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                if (m_cameraFlags[i].IsAvtive) count++;
            }
            return count;
        }

        private bool m_bHasInit = false;
        public void InitCameraFlag()
        {
            if (m_bHasInit) return;
            m_bHasInit = true;

            var floor = MinoLix.Core.TSingleton<House>.Instance().GetCurrentFloor();
            Rect rect = floor.GetBiggestBound();
            // Centre of the floor's largest bound rectangle, raised m_flagInitHeight above the
            // floor's start.
            Vector3 vPos = CGMath.Vector2ToVector3(rect.center, m_flagInitHeight + floor.GetStartHeight());
            if (m_cameraFlags.Count <= 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    CameraFlag flag = new CameraFlag(vPos, floor);
                    flag.SetIndex(i);
                    flag.CameraHeight = m_camrInitHeight;
                    m_cameraFlags.Add(flag);
                }
            }
            else
            {
                // On later calls only flag 0 is moved; the other flags keep their positions but
                // are hidden below.
                m_cameraFlags[0].Position = vPos;
            }
            m_cameraFlags[0].IsShow = true;
            m_cameraFlags[0].IsAvtive = true;
            for (int i = 1; i < m_cameraFlags.Count; i++)
            {
                m_cameraFlags[i].IsShow = false;
                m_cameraFlags[i].IsAvtive = false;
                View.OnDeleteCameraFlag(i);
            }
            // Flag 0 is now the only active flag, so it becomes selected.
            ResetSelected();
        }

        /// <summary>
        /// Forces a full re-run of InitCameraFlag, which would otherwise return at once.
        /// </summary>
        public void SwitchCameraFlag()
        {
            m_bHasInit = false;
            InitCameraFlag();
        }
    }
}
