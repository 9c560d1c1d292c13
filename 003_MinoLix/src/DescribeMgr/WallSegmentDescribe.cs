/*
 * Shows length labels for one wall segment in one of three modes: the wall's centre line, its
 * inner line taken from Wall.InterStart/InterEnd, or the line split around the window, door and
 * wall-hole drag points on the current floor. m_lstText holds one label panel per measured span,
 * with index 0 being the base panel. Divide mode clones the root object to add panels or destroys
 * extras so that the count matches the span count. OnRefresh recomputes positions for the current
 * mode, and OnShow places and activates the labels. m_bShowDivide records whether the extra labels
 * are shown, so that show and hide toggle them only on a change of state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Core;
using MinoLix.OM;
using System;
using MinoLix.Game.HouseManager;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;

namespace MinoLix.DescribeMgr
{
    public class WallSegmentDescribe : SegmentDescribe
    {

        public LogicObject OwnerObj
        {
            get
            {
                return m_OwerObj;
            }
            set
            {
                m_OwerObj = value;
            }
        }
        /// <summary>
        /// Set by ShowDivideTxts and cleared by HideDivideTxts; it also decides whether
        /// OnRefreshText writes a single length or one per divide span.
        /// </summary>
        protected bool m_bShowDivide;
        protected WallDesLineType m_wallDesLineType;
        /// <summary>
        /// Each entry is a "Panel" child of its own root object, and OnDestroy and AdjustDivideTxts
        /// destroy that parent rather than the panel.
        /// </summary>
        protected List<GameObject> m_lstText = new List<GameObject>();
        protected LogicObject m_OwerObj;
        //用于显示门窗并列区域
        protected List<Vector2> m_lstDivideVectors = new List<Vector2>();
        protected Vector2 m_vInterStart = Vector2.zero;
        protected Vector2 m_vInterEnd = Vector2.zero;

        public WallSegmentDescribe(LogicObject obj, Segment seg, Color32 col, WallDesLineType lineType = WallDesLineType.Center, float distance = 0.3f, DelMeterToScreen fucMeterToSceen = null)
            : base(obj, seg, col, distance, fucMeterToSceen)
        {
            m_wallDesLineType = lineType;
            // The base panel becomes label 0, which the centre and inner modes use.
            if (m_lstText.Count <= 0)
                m_lstText.Add(m_Panel);

            OwnerObj = obj;
            
        }
        public override void Reset(Vector2 vStart, Vector2 vEnd)
        {
            base.Reset(vStart, vEnd);

            // A zero-length segment gives a zero direction vector here.
            Vector2 _vDir = (vEnd - vStart).normalized;
            RotatePanel(_vDir);
        }
        public override void OnRefreshText()
        {
            if (m_bShowDivide == false)
            {
                // The length is the distance scaled by DefaultProperty.UNIT_RATIO and formatted
                // with UNIT_DECIMAL_DIGITS.
                m_lstText[0].GetComponentInChildren<Text>().text = (Vector2.Distance(m_vStart, m_vEnd) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            }
            else
            {
                for (int i = 0; i < m_lstDivideVectors.Count; i += 2)
                {
                    // Reset shifted these points outward by one shared offset, which leaves each
                    // pair's distance unchanged.
                    m_lstText[i / 2].GetComponentInChildren<Text>().text = (Vector2.Distance(m_lstDivideVectors[i], m_lstDivideVectors[i + 1]) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                }
            }
        }
        public override void OnHide()
        {
            base.OnHide();
            // Also clears m_bShowDivide, so the next divide-mode show reactivates every label.
            HideDivideTxts();
        }
        public override void OnRefresh()
        {
            switch (m_wallDesLineType)
            {
                case WallDesLineType.Center:
                    // Labels past index 0 are hidden but kept, so that switching back to divide
                    // mode can reuse them.
                    HideDivideTxts();
                    Reset(m_segment.GetStart().GetVector(), m_segment.GetEnd().GetVector());
                    break;
                case WallDesLineType.Inter:
                    HideDivideTxts();
                    // The inner mode applies only to Wall owners; for any other owner the previous
                    // start and end are kept.
                    MinoLix.Game.HouseManager.Wall wall = (OwnerObj) as MinoLix.Game.HouseManager.Wall;
                    if (wall != null)
                        Reset(wall.InterStart, wall.InterEnd);
                    break;
                case WallDesLineType.Divide:
                    RefreshDivideDescribe();
                    break;
            }
        }
        public override void OnShow()
        {
            if (m_wallDesLineType != WallDesLineType.Divide)
            {
                // MeterToScreen maps the midpoint to screen space, and subtracting the root
                // object's position makes it an offset relative to the panel's parent.
                Vector2 vPos = (m_vStart + m_vEnd) / 2;
                if (m_lstText[0] != null)
                {
                    // 显示到合适的位置
                    m_lstText[0].transform.localPosition = MeterToScreen(vPos) - new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);
                    m_lstText[0].SetActive(true);
                }
            }
            else
            {
                ShowDivideTxts();
            }
        }
        public override void OnDestroy()
        {
            // Destroys each label's root object: for the panel registered in SetSegment this is
            // m_goObj, and for the others it is a clone made by AdjustDivideTxts.
            for (int i = 0; i < m_lstText.Count; i++)
            {
                if (m_lstText[i] != null)
                {
                    GameObject rootGameObject = m_lstText[i].transform.parent.gameObject;
                    if (rootGameObject != null)
                        GameObject.DestroyImmediate(rootGameObject);
                }
            }
            m_lstText.Clear();
            base.OnDestroy();
        }
        public void SetSegment(Segment seg)
        {
            // Assigning the same segment again skips the refresh entirely.
            if (m_segment != null && m_segment.Equals(seg))
                return;

            m_segment = seg;
            if (null == m_goObj)
            {
                // Creates the display root from the SegmentDescribe prefab when none exists. Its
                // Panel becomes label 0 if the list is empty or if entry 0 compares equal to null,
                // as a destroyed Unity object does.
                m_goObj = GameObject.Instantiate(Resources.Load(strResourcesPath + "SegmentDescribe", typeof(GameObject))) as GameObject;
                m_Panel = m_goObj.transform.Find("Panel").gameObject;
                m_Text = m_Panel.GetComponentInChildren<Text>();
                m_InputField = m_Panel.GetComponentInChildren<InputField>();
                if (m_lstText.Count <= 0)
                    m_lstText.Add(m_Panel);
                else if (m_lstText[0] == null)
                    m_lstText[0] = m_Panel;
            }

            OnRefresh();
        }
        /// <summary>
        /// These mode switches only recompute the positions; labels are placed and activated when
        /// OnShow is called.
        /// </summary>
        public void OnShowInter()
        {
            m_wallDesLineType = WallDesLineType.Inter;
            OnRefresh();
        }
        public void OnShowCenter()
        {
            m_wallDesLineType = WallDesLineType.Center;
            OnRefresh();
        }
        public void OnShowDivide()
        {
            m_wallDesLineType = WallDesLineType.Divide;
            OnRefresh();
        }
        protected void RefreshDivideDescribe()
        {
            m_lstDivideVectors.Clear();
            Vector2 vStart = m_segment.GetStart().GetVector();
            Vector2 vEnd = m_segment.GetEnd().GetVector();
            Floor curFloor = TSingleton<House>.Instance().GetCurrentFloor();
            // Without a current floor the method returns with the list empty, and the existing
            // labels are left untouched.
            if (curFloor == null)
                return;

            Wall wall = OwnerObj as Wall;
            List<WinDoorBase> lstWinDoors = curFloor.GetWinDoors(wall);

            List<WallHole> wallHoles = curFloor.GetWallHoles(wall);

            // Example: a wall from (0,0) to (4,0) with a door dragged from (1,0) to (2,0) gives
            // [(0,0),(1,0),(2,0),(4,0)], so two spans of 1 and 2 metres get labels.
            m_lstDivideVectors.Add(vStart);
            for (int i = 0; i < lstWinDoors.Count; i++)
            {
                m_lstDivideVectors.Add(lstWinDoors[i].GetDragInfo().DragStart.Point);
                m_lstDivideVectors.Add(lstWinDoors[i].GetDragInfo().DragEnd.Point);
            }
            for(int i = 0; i < wallHoles.Count; i++)
            {
                m_lstDivideVectors.Add(wallHoles[i].GetDragInfo().DragStart.Point);
                m_lstDivideVectors.Add(wallHoles[i].GetDragInfo().DragEnd.Point);
            }
            m_lstDivideVectors.Add(vEnd);
            // Sorting by distance from the wall start orders the points along the wall, whichever
            // end each opening was dragged from.
            m_lstDivideVectors.Sort(
                (v1, v2) =>
                {
                    return Vector2.Distance(vStart, v1).CompareTo(Vector2.Distance(vStart, v2));
                }
            );
            if (m_lstDivideVectors.Count > 0)
            {
                // The labels must be adjusted first, because Reset indexes m_lstText[i / 2] for
                // every pair.
                AdjustDivideTxts();
                Reset(m_lstDivideVectors);
            }
        }
        protected void AdjustDivideTxts()
        {
            // One label per span: four points give two labels.
            int nCount = m_lstDivideVectors.Count / 2;
            if (m_lstText.Count < nCount)
            {
                if (m_goObj != null)
                {
                    int nTempCount = m_lstText.Count;
                    for (int i = 0; i < nCount - nTempCount; i++)
                    {
                        // Clones the whole root object, so each added label gets its own parent
                        // root.
                        GameObject go = GameObject.Instantiate(m_goObj) as GameObject;
                        m_lstText.Add(go.transform.Find("Panel").gameObject);
                    }
                }
            }
            else if (m_lstText.Count > nCount)
            {
                // Removes from the end so the indices of the kept labels don't shift; label 0 is
                // always kept, because there are at least two points and so at least one span.
                for (int i = m_lstText.Count - 1; i > nCount - 1; i--)
                {
                    GameObject.DestroyImmediate(m_lstText[i].transform.parent.gameObject);
                    m_lstText.RemoveAt(i);
                }
            }
        }
        protected void HideDivideTxts()
        {
            // Acts only after divide labels were shown. Label 0 stays active because the other
            // modes reuse it.
            if (!m_bShowDivide)
                return;

            if (m_lstText.Count > 1)
            {
                for (int i = 1; i < m_lstText.Count; i++)
                {
                    m_lstText[i].SetActive(false);
                }
            }
            m_bShowDivide = false;
        }
        protected void ShowDivideTxts()
        {
            if (!m_bShowDivide)
            {
                // Activation happens only on entering divide display, but the positions below are
                // updated on every call.
                for (int i = 0; i < m_lstText.Count; i++)
                {
                    m_lstText[i].SetActive(true);
                }
            }

            for (int i = 0; i < m_lstText.Count; i++)
            {
                // The pair points were already pushed outward by Reset, so each label sits at the
                // midpoint of the offset span.
                Vector2 vPos = (m_lstDivideVectors[2 * i] + m_lstDivideVectors[2 * i + 1]) / 2;
                m_lstText[i].transform.localPosition = MeterToScreen(vPos) - new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);
            }
            m_bShowDivide = true;
        }

        /// <summary>
        /// Same as ShowDivideTxts, except that the given converter replaces MeterToScreen.
        /// </summary>
        private void ShowDivideTxtsSpecific(DelMeterToScreen meterToScreen)
        {
            if(!m_bShowDivide)
            {
                for (int i=0;i<m_lstText.Count;i++)
                {
                    m_lstText[i].SetActive(true);
                }
            }

            for(int i=0;i<m_lstText.Count;i++)
            {
                Vector2 vPos = (m_lstDivideVectors[2*i]+m_lstDivideVectors[2*i+1])/2;
                m_lstText[i].transform.localPosition = meterToScreen.Invoke(vPos)-new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);

            }
            m_bShowDivide = true;
        }
        /// <summary>
        /// 重新设定门窗并列的描述
        /// </summary>
        protected void Reset(List<Vector2> lstVector)
        {
            // Moves every point by (m_fDis + m_fExtDis) along the negated segment normal, changing
            // the list in place, so m_lstDivideVectors holds the offset points afterwards.
            Vector2 vNor = m_segment.GetNormal() * -1;
            Vector2 vOut = vNor * (m_fDis + m_fExtDis);
            for (int i = 0; i < lstVector.Count; i++)
            {
                lstVector[i] = lstVector[i] + vOut;
            }
            // vOut is reused as the half-length of the end ticks, giving ticks 2 * m_fSide long
            // across the line.
            vOut = vNor * m_fSide;
            Vector2 vRotationDir = lstVector[lstVector.Count-1] - lstVector[0];
            float angle = Vector2.Angle(vRotationDir, Vector2.right);
            if (vRotationDir.y> 0)
            {
                if (vRotationDir.x >= 0)
                    angle = -angle;
                else
                    angle = 180 - angle;
            }
            else
            {
                if (vRotationDir.x < 0)
                    angle = -(180 - angle);
            }

            // The list is rebuilt for each span: a red line between the endpoints and green and
            // yellow ticks across its start and end.
            colorSegs.Clear();
            for (int i = 0; i < lstVector.Count; i += 2)
            {
                m_vStart = lstVector[i];
                // After the loop, m_vStart and m_vEnd hold the last span.
                m_vEnd = lstVector[i + 1];

                Text txt = m_lstText[i / 2].GetComponentInChildren<Text>();
                txt.text = (Vector2.Distance(m_vStart, m_vEnd) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                txt.transform.localRotation = new Quaternion(0, 0, 0, 0);


                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart, m_vEnd), Color.red));
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart + vOut, m_vStart - vOut), Color.green));
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vEnd + vOut, m_vEnd - vOut), Color.yellow));
            }
        }
    }
}
