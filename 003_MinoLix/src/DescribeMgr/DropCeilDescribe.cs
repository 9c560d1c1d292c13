/*
 * Shows an editable thickness label for each drop ceiling on a UI canvas and keeps that label, the
 * ceiling's thickness and the undo history in step. Initialize must run first: it stores the
 * metre-to-screen converter and loads the canvas and the panel template that AddDescribe clones.
 * The manager keeps two maps keyed by ceiling: one for the describe object and one for its panel
 * objects. Each DropCeilingDescribe places its panel at the ceiling's rightmost, topmost contour
 * point. It turns text typed in millimetres into a checked thickness in metres. Clicking the field
 * begins a drop-ceiling undo action, and a changed thickness ends it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.OM;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.UIMgr;
using MinoLix.DropCeilings;
using MinoLix.HSAction;
using MinoLix.Core;
using MinoLix.GPCWrapper;

namespace MinoLix.DescribeMgr
{
    public class DropCeilDescribrMgr : TSingleton<DropCeilDescribrMgr>
    {
        #region delegate
        public delegate Vector2 DelMeterToScreen(Vector2 ptInOpLayer);
        public delegate void OnClickEditArea();
        #endregion

        #region public interface
        /// <summary>
        /// The canvas and template are created only once, so a later call replaces just the
        /// converter. AddDescribe reads m_goCanvas without a null check and would fail if
        /// Initialize had not run.
        /// </summary>
        public void Initialize(DelMeterToScreen delMeterToScreen)
        {
            m_delMeterToScreen = delMeterToScreen;
            if (m_goCanvas == null && m_goPanel == null)
            {
                m_goCanvas = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/UI/DropCeilingDescribe"));
                m_goPanel = m_goCanvas.transform.Find("InputPanel").gameObject;
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the same ceiling is added twice, so each ceiling can hold only
        /// one describe at a time. Each call clones the hidden template panel, parents it to the
        /// shared canvas and lets the describe bind its input field to it.
        /// </summary>
        public void AddDescribe(DropCeiling dropCeil, DropCeilingDescribe.OnClickEditArea onClickEditArea = null)
        {
            if (dropCeil == null)
                return;

            m_goCanvas.SetActive(true);
            DropCeilingDescribe dropCeilDes = new DropCeilingDescribe(dropCeil, MeterToScreen);
            m_Dic.Add(dropCeil, dropCeilDes);
            GameObject panel = GameObject.Instantiate<GameObject>(m_goPanel);
            if (m_dicListObj.ContainsKey(dropCeil))
            {
                m_dicListObj[dropCeil].Add(panel);
            }
            else
            {
                List<GameObject> lstPanel = new List<GameObject>();
                lstPanel.Add(panel);
                m_dicListObj.Add(dropCeil, lstPanel);
            }
            // Passing false keeps the clone's local layout from the template, without keeping its
            // world position.
            panel.transform.SetParent(m_goCanvas.transform, false);
            dropCeilDes.BindView(panel);
        }

        public DropCeilingDescribe GetDescribe(DropCeiling ceil)
        {
            DropCeilingDescribe describe = null;
            m_Dic.TryGetValue(ceil, out describe);
            return describe;
        }

        /// <summary>
        /// Destroys the ceiling's label, then releases wall-segment describes from the list that
        /// DescribeManager returns for this ceiling. A describe is released if it has no segment,
        /// or if its segment is a ring edge that only this ceiling uses.
        /// </summary>
        public void RemoveDescribe(Room room, DropCeiling dropCeil)
        {
            if (!m_Dic.ContainsKey(dropCeil) || room == null) return;

            m_Dic[dropCeil].Destroy();
            m_Dic.Remove(dropCeil);

            List<WallSegmentDescribe> lstDropCeilDropCeiliDesByCeil = MinoLix.Core.TSingleton<DescribeManager>.Instance().GetDropCeiliDescribeWithDropCeil(dropCeil);
            List<OperationVertex> lstOperationVer = dropCeil.GetRing().GetVertexArray();
            List<WallSegmentDescribe> lstDropCeiliDescriToRelease = new List<WallSegmentDescribe>();
            var dropCeilLayer = room.GetDropCeilsLayer();
            // Consecutive vertex pairs (i, i+1) are walked, so n vertices give n-1 candidate
            // edges.
            int ilstOpVerCount = lstOperationVer.Count - 1;
            List<Segment> lstDropCeilValid = new List<Segment>();

            for (int i = 0; i < ilstOpVerCount; i++)
            {
                Segment dropCeilSegment = dropCeilLayer.GetSegment(lstOperationVer[i], lstOperationVer[i + 1], false);
                if (dropCeilSegment == null) continue;
                // An edge shared with another ring keeps its describe, because it still measures
                // that other ring.
                if (dropCeilSegment.GetReleatedRingsCount() != 1) continue;
                lstDropCeilValid.Add(dropCeilSegment);
            }

            for (int i = 0; i < lstDropCeilDropCeiliDesByCeil.Count; i++)
            {
                Segment segmentInDescribeDropCeilSeg = lstDropCeilDropCeiliDesByCeil[i].GetSegment();
                if (segmentInDescribeDropCeilSeg == null)
                {
                    lstDropCeiliDescriToRelease.Add(lstDropCeilDropCeiliDesByCeil[i]);
                    continue;
                }

                for (int j = 0; j < lstDropCeilValid.Count; j++)
                {
                    Segment segmentInCeil = lstDropCeilValid[j];
                    if (segmentInDescribeDropCeilSeg.Equals(segmentInCeil))
                    {
                        lstDropCeiliDescriToRelease.Add(lstDropCeilDropCeiliDesByCeil[i]);
                        break;
                    }
                }
            }

            // Describes are gathered first and removed afterwards, so the list is never changed
            // while the matching loops walk it.
            for (int i = 0; i < lstDropCeiliDescriToRelease.Count; i++)
            {
                lstDropCeilDropCeiliDesByCeil.Remove(lstDropCeiliDescriToRelease[i]);
                lstDropCeiliDescriToRelease[i].OnDestroy();
            }
        }

        /// <summary>
        /// Destroys every panel GameObject and empties both maps, so a later AddDescribe for any
        /// ceiling starts fresh.
        /// </summary>
        public void Clear()
        {
            foreach (var lstPanel in m_dicListObj)
            {
                List<GameObject> panel = m_dicListObj[lstPanel.Key];
                for (int i = 0; i < panel.Count; i++)
                {
                    GameObject.Destroy(panel[i]);
                }
            }
            m_dicListObj.Clear();
            m_Dic.Clear();
        }

        public void Clear(DropCeiling dropCeiling)
        {
            for (int i = 0; i < m_Dic.Count; i++)
            {
                if (m_Dic.ContainsKey(dropCeiling))
                {
                    foreach (var lstPanel in m_dicListObj[dropCeiling])
                    {
                        GameObject.Destroy(lstPanel);
                    }
                    m_dicListObj.Remove(dropCeiling);
                }
                m_Dic.Remove(dropCeiling);
            }
        }

        /// <summary>
        /// A ceiling with no describe is ignored instead of raising a missing-key error.
        /// </summary>
        public void ShowDescribe(DropCeiling dropCeil, bool bShow)
        {
            if (!m_Dic.ContainsKey(dropCeil)) return;

            m_Dic[dropCeil].Show(bShow);
        }
        #endregion

        #region private

        #region

        /// <summary>
        /// Adapts the manager's delegate type to DropCeilingDescribe's own delegate type. The two
        /// types have the same signature but are separate types, so a method group is passed
        /// across.
        /// </summary>
        private Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            return m_delMeterToScreen(ptInOpLayer);
        }

        #endregion

        private GameObject m_goCanvas;
        private GameObject m_goPanel;
        private DelMeterToScreen m_delMeterToScreen;
        private Dictionary<DropCeiling, DropCeilingDescribe> m_Dic = new Dictionary<DropCeiling, DropCeilingDescribe>();
        private Dictionary<DropCeiling, List<GameObject>> m_dicListObj = new Dictionary<DropCeiling, List<GameObject>>();
        #endregion
    }

    /// <summary>
    /// Holds one ceiling's label. BindView connects it to its panel, ResetPosition places it, and
    /// the input-field events check typed values and write them back as Thickness.
    /// </summary>
    public class DropCeilingDescribe
    {
        static float m_fPrecision = 0.01f;
        public delegate Vector2 DelMeterToScreen(Vector2 ptInOpLayer);
        public delegate void OnClickEditArea();
        public static bool m_IsDirty = false;

        public DropCeilingDescribe(DropCeiling attach, DelMeterToScreen delMeterToScreen)
        {
            m_AttachDropCeil = attach;
            m_delMeterToScreen = delMeterToScreen;
        }

        /// <summary>
        /// Registers end-edit to check the value and click to begin the undo action. The field then
        /// shows the thickness in millimetres with no decimals, for example 0.12 m is shown as
        /// "120".
        /// </summary>
        public void BindView(GameObject panel)
        {
            m_goContentPanel = panel;
            Transform t_input = m_goContentPanel.transform.Find("InputField");
            m_inputField = t_input.gameObject.GetComponent<InputField>();
            UIEventListener.AddInputOnEndEdit(m_inputField.gameObject, OnValueChanged);
            UIEventListener.Get(m_inputField.gameObject).onClick = OnClickInputfile;

            float fValue = m_AttachDropCeil.Thickness * 1000;
            m_inputField.text = fValue.ToString("f0");
            ResetPosition();
        }

        /// <summary>
        /// CalculatePosition runs twice: first it picks one vertex per contour, then it picks the
        /// final anchor from those picks. That anchor is converted to screen pixels.
        /// </summary>
        public void ResetPosition()
        {
            VertexList[] lstVerLists = m_AttachDropCeil.GetPolygonCopy().Contour;
            List<Vertex> lstVer = new List<Vertex>();
            if (lstVerLists == null)
            {
                return;
            }
            for (int i = 0; i < lstVerLists.Length; i++)
            {
                lstVer.Add(CalculatePosition(lstVerLists[i].arrVertex));
            }
            Vector2 CenterPos = m_delMeterToScreen(CalculatePosition(lstVer).ToVector2());
            SetPosition(new Vector2(CenterPos.x, CenterPos.y));
        }
        /// <summary>
        /// Divides by the canvas scaleFactor to turn screen pixels into canvas units, then shifts
        /// by (-5, 5). For example, scaleFactor 2 and screen point (400, 300) give (200, 150) +
        /// (-5, 5) = (195, 155).
        /// </summary>
        public void SetPosition(Vector2 vPos)
        {
            float scareFactor = 1f / m_goContentPanel.GetComponentInParent<Canvas>().scaleFactor;
            (m_goContentPanel.transform as RectTransform).anchoredPosition = vPos * scareFactor + new Vector2(-1f, 1f) * 5;
        }

        /// <summary>
        /// The argument is in millimetres. The sign is dropped, so -300 and 300 both become 0.3 m.
        /// </summary>
        public void SetThickness(float fThickness)
        {
            // the unit of paramter is convert to meter;
            float fAnotherUnit =  Mathf.Abs(fThickness) / 1000;
            // The 0.0001 m tolerance keeps float noise from creating an undo step. Only a real
            // change ends the action begun in OnClickInputfile and marks the ceiling operation
            // dirty.
            bool bThickChanged = !CGMath.IsZeroFloat((fAnotherUnit - m_AttachDropCeil.Thickness), 0.0001f);
            m_AttachDropCeil.Thickness = fAnotherUnit;
            if (bThickChanged)
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).End(TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
                TSingleton<DropCeilOpera>.Instance().MarkDirty(true);
            }
            // The field is refilled from Thickness after the assignment, so it shows whatever
            // value the setter actually stored.
            m_inputField.text = (m_AttachDropCeil.Thickness * 1000).ToString("f0");
        }

        /// <summary>
        /// The position is recomputed before the panel is toggled, so a panel that is shown again
        /// follows any view change made while it was hidden.
        /// </summary>
        public void Show(bool bShow)
        {
            ResetPosition();
            m_goContentPanel.SetActive(bShow);
        }

        public void Destroy()
        {
            GameObject.Destroy(m_goContentPanel);
        }

        #region 内部事件

        /// <summary>
        /// Input is rejected if it does not parse, if it is more than 0.001 mm above the current
        /// floor height in mm, or if IsLessThanMin flags it. For example, with a 2.8 m floor, 2900
        /// exceeds 2800 and the old value is restored in the field.
        /// </summary>
        private void OnValueChanged(string value)
        {
            Floor currentFloor = TSingleton<House>.Instance().GetCurrentFloor();
            float fNewThickness;
            if (!float.TryParse(value, out fNewThickness) || fNewThickness - currentFloor.GetHeight() * 1000 > 0.001f || IsLessThanMin(fNewThickness))
            {
                fNewThickness = m_AttachDropCeil.Thickness * 1000f;
                m_inputField.text = fNewThickness.ToString("f0");
            }
            else
                SetThickness(fNewThickness);
        }

        /// <summary>
        /// Assigns the candidate value and checks whether the Thickness setter stored something
        /// different. The code treats a difference as the value being below the minimum. The old
        /// thickness is restored in both branches, so the check leaves the ceiling unchanged.
        /// </summary>
        private bool IsLessThanMin(float value)
        {
            float oldValue = m_AttachDropCeil.Thickness;
            float newValue = Mathf.Abs(value) / 1000;

            m_AttachDropCeil.Thickness = newValue;
            if (m_AttachDropCeil.Thickness != newValue)
            {
                m_AttachDropCeil.Thickness = oldValue;
                return true;
            }
            m_AttachDropCeil.Thickness = oldValue;
            return false;
        }

        /// <summary>
        /// Begins the drop-ceiling 2D action for the ceiling's room before any edit, so a later
        /// SetThickness has an action to end. It then selects this ceiling in the edit model if
        /// that model exists.
        /// </summary>
        private void OnClickInputfile(GameObject obj)
        {
            ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_AttachDropCeil.AttachRoom);
            DropCeilingEditModel model = TSingleton<UIController>.Instance().GetModel<DropCeilingEditView>() as DropCeilingEditModel;
            if (model == null) return;
            model.SetSelectedDropCeil(m_AttachDropCeil);
        }
        #endregion

        /// <summary>
        /// Although named MinX, dMinX tracks the largest X. Vertices within 0.01 of that X are
        /// gathered, and the one with the largest Y is returned. For example, from (0,0), (2,0),
        /// (2,3) and (1.995,5) the result is (1.995,5). An empty list returns the (-1e8, -1e8)
        /// sentinel.
        /// </summary>
        private Vertex CalculatePosition(List<Vertex> lstVer)
        {
            Vertex MaxYVertex = new Vertex(-100000000, -100000000);
            List<Vertex> MinX = new List<Vertex>();
            double dMinX = -100000000;

            for (int i = 0; i < lstVer.Count; i++)
            {
                if (lstVer[i].X > dMinX)
                {
                    dMinX = lstVer[i].X;
                }
            }
            //小于一定误差值的都放入到Y数组中
            for (int i = 0; i < lstVer.Count; i++)
            {
                if (Mathf.Abs((float)(lstVer[i].X - dMinX)) < m_fPrecision)
                {
                    MinX.Add(lstVer[i]);
                }
            }
            //找到Y 最大的返回
            double dbmaxY = -100000000;
            for (int i = 0; i < MinX.Count; i++)
            {
                if (dbmaxY < MinX[i].Y)
                {
                    MaxYVertex = MinX[i];
                    dbmaxY = MinX[i].Y;
                }
            }
            return MaxYVertex;
        }

        private DropCeiling m_AttachDropCeil;
        private DelMeterToScreen m_delMeterToScreen;
        private GameObject m_goContentPanel;
        private InputField m_inputField;
    }
}
