/*
 * Draws a length label for one 2D segment: a UI panel made from a prefab and placed beside the
 * segment, plus a dimension line with end ticks kept in ColorSegs as screen-space segments. Each
 * Update call first writes the length text, then moves the panel and rebuilds ColorSegs,
 * converting meters to screen points through the mMeterToScreen delegate. BeginEdit swaps the
 * label for an input field and EndEdit swaps it back; while IsInEdit is set the label text is left
 * alone. WallDescribe adapts this to walls using the line type read from DescribeManager: the
 * center line or the InterStart–InterEnd line, each with two extra 45° ticks, or a divide mode
 * that labels each stretch between the window, door and hole points on the wall with its own
 * cloned panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;

namespace MinoLix.DescribeMgr
{
    /// <summary>
    /// The constructor builds the UI at once, so each instance owns a live GameObject until Destroy
    /// is called.
    /// </summary>
    public class DescribeSegment2D
    {
        protected const string strResourcesPath = "Prefab/UI/";
        /// <summary>
        /// Loaded from Resources on the first GetResObject call, then shared by every instance,
        /// WallDescribe ones included.
        /// </summary>
        protected static UnityEngine.Object ResObject;
        /// <summary>
        /// Instantiated prefab; deactivating or destroying it also hides or destroys the panel and
        /// any panel cloned under it.
        /// </summary>
        protected GameObject mRoot;
        /// <summary>
        /// Child named Panel that holds the label; its localPosition is set relative to mRoot's
        /// position.
        /// </summary>
        protected GameObject mPanel;
        protected Text mText;
        protected InputField mInputField;

        public ISegmentDescribable Seg2D { get; private set; }
        /// <summary>
        /// Cleared and refilled on every update, so it only holds lines for the latest positions,
        /// already converted to screen coordinates.
        /// </summary>
        public List<ColorSegment2D> ColorSegs { get; private set; } = new List<ColorSegment2D>();
        protected DelMeterToScreen mMeterToScreen;

        protected Color mNormalColor = Color.cyan;
        /// <summary>
        /// Distance in meters the dimension line is moved off the segment along its normal.
        /// </summary>
        protected float mDis = 0.15f;
        /// <summary>
        /// Half length in meters of each end tick, which runs from +mSide to -mSide along the
        /// normal.
        /// </summary>
        protected float mSide = 0.07f;
        public bool IsInEdit = false;

        protected static UnityEngine.Object GetResObject()
        {
            if (ResObject == null) ResObject = Resources.Load("Prefab/UI/SegmentDescribe", typeof(GameObject));
            return ResObject;
        }

        public DescribeSegment2D(ISegmentDescribable seg2D, DelMeterToScreen MeterToScreen)
        {
            Seg2D = seg2D;
            mMeterToScreen = MeterToScreen;
            InitUIObjects();
        }

        private void InitUIObjects()
        {
            mRoot = UnityEngine.Object.Instantiate(GetResObject()) as GameObject;
            mPanel = mRoot.transform.Find("Panel").gameObject;
            mText = mPanel.GetComponentInChildren<Text>();
            mInputField = mPanel.GetComponentInChildren<InputField>();
            // Hidden until BeginEdit shows it.
            mInputField.gameObject.SetActive(false);
        }

        public virtual void Update()
        {
            // The text is set before the positions; the two steps read the segment independently.
            UpdateText();
            UpdatePositionAndColorSegDes();
        }

        protected virtual void UpdateText()
        {
            // The segment length in meters is scaled by UNIT_RATIO for display. While editing, the
            // input field keeps the typed value and the display text is left as it was.
            string text = (Vector2.Distance(Seg2D.GetSegStart(), Seg2D.GetSegEnd()) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            if (!IsInEdit) mText.text = text;
        }

        protected virtual void UpdatePositionAndColorSegDes()
        {
            Vector2 vStart = Seg2D.GetSegStart();
            Vector2 vEnd = Seg2D.GetSegEnd();
            Vector2 vNormal = Seg2D.GetSegNormal();

            // Example: normal (0,1), mDis 0.15, segment (0,0)–(2,0) gives a dimension line
            // (0,0.15)–(2,0.15) and a label centered on (1,0.15), before conversion to screen.
            Vector2 vOffer = vNormal * mDis;
            vStart += vOffer;
            vEnd += vOffer;
            Vector2 mid = (vStart + vEnd) * 0.5f;

            //Set text transform
            mPanel.transform.localPosition = mMeterToScreen(mid) - new Vector2(mRoot.transform.position.x, mRoot.transform.position.y);

            // vOffer is reused for the ticks, which cross each end of the dimension line
            // perpendicular to the segment.
            vOffer = vNormal * mSide;

            ColorSegs.Clear();
            //add segment color line

            var colorSeg1 = new ColorSegment2D(new Segment2D(mMeterToScreen(vStart), mMeterToScreen(vEnd)), mNormalColor);
            var colorSeg2 = new ColorSegment2D(new Segment2D(mMeterToScreen(vStart + vOffer), mMeterToScreen(vStart - vOffer)), mNormalColor);
            var colorSeg3 = new ColorSegment2D(new Segment2D(mMeterToScreen(vEnd + vOffer), mMeterToScreen(vEnd - vOffer)), mNormalColor);

            ColorSegs.Add(colorSeg1);
            ColorSegs.Add(colorSeg2);
            ColorSegs.Add(colorSeg3);
        }

        public virtual void Show(bool bShow)
        {
            mRoot.SetActive(bShow);
        }

        /// <summary>
        /// Seeds the input field with the shown text and registers the callback that receives the
        /// typed value when editing ends.
        /// </summary>
        public void BeginEdit(UIEventListener.InputOnEndEdit delOnEndEdit)
        {
            mPanel.GetComponent<Image>().color = Color.gray;
            mText.gameObject.SetActive(false);
            mInputField.gameObject.SetActive(true);
            mInputField.text = mText.text;
            UIEventListener.AddInputOnEndEdit(mInputField.gameObject, delOnEndEdit);
            IsInEdit = true;
        }

        public void EndEdit()
        {
            mPanel.GetComponent<Image>().color = Color.white;
            mInputField.gameObject.SetActive(false);
            // Passing null drops the callback BeginEdit registered.
            UIEventListener.AddInputOnEndEdit(mInputField.gameObject, null);
            mText.gameObject.SetActive(true);
            IsInEdit = false;
        }

        public void Destroy()
        {
            ColorSegs.Clear();
            // Panels WallDescribe cloned under mRoot go with it.
            UnityEngine.Object.Destroy(mRoot);
        }

    }

    public class WallDescribe : DescribeSegment2D
    {
        private Wall mWall;

        /// <summary>
        /// Both hold about 0.7071; they rotate the normal by 45° for the slanted ticks.
        /// </summary>
        private readonly float mSin = Mathf.Sin(45f * Mathf.Deg2Rad);
        private readonly float mCos = Mathf.Cos(45f * Mathf.Deg2Rad);

        /// <summary>
        /// Cloned label panels for divide mode, one per stretch of wall.
        /// </summary>
        protected List<GameObject> mLstTextPanel = new List<GameObject>();
        /// <summary>
        /// Points along the wall (start, opening ends, end), rebuilt and shifted off the wall on
        /// each refresh.
        /// </summary>
        protected List<Vector2> mLstDivideVectors = new List<Vector2>();

        public WallDescribe(Wall wall, DelMeterToScreen MeterToScreen) : base(wall, MeterToScreen)
        {
            mWall = wall;
            mNormalColor = Color.gray;
        }

        /// <summary>
        /// Hiding only deactivates mRoot, which hides every child; showing picks the main panel or
        /// the divide panels from the current line type.
        /// </summary>
        public override void Show(bool bShow)
        {
            base.Show(bShow);
            if (bShow)
            {
                if (DescribeManager.Instance().WallDesLineType == WallDesLineType.Divide)
                {
                    mPanel.SetActive(false);
                    ShowDivideTxts();
                    return;
                }
                else
                {
                    mPanel.SetActive(true);
                    HideDivideTxts();
                }
            }
        }

        public override void Update()
        {
            // Divide mode skips the base text and single-line update and draws the per-stretch
            // labels instead.
            if (DescribeManager.Instance().WallDesLineType == WallDesLineType.Divide)
            {
                RefreshDivideDescribe();
                return;
            }
            base.Update();
        }

        protected override void UpdateText()
        {
            Vector2 vStart = Vector2.zero;
            Vector2 vEnd = Vector2.zero;

            var type = DescribeManager.Instance().WallDesLineType;

            // Any line type other than Center or Inter leaves both points at zero, so the text
            // reads a length of 0.
            switch (type)
            {
                case WallDesLineType.Center:
                    {
                        vStart = mWall.GetSegStart();
                        vEnd = mWall.GetSegEnd();
                    }
                    break;
                case WallDesLineType.Inter:
                    {
                        vStart = mWall.InterStart;
                        vEnd = mWall.InterEnd;
                    }
                    break;
                default:
                    break;
            }

            string text = (Vector2.Distance(vStart, vEnd) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            if (!IsInEdit) mText.text = text;
        }

        protected override void UpdatePositionAndColorSegDes()
        {
            Vector2 vStart = Vector2.zero;
            Vector2 vEnd = Vector2.zero;
            Vector2 vOffer = Vector2.zero;
            Vector2 vNormal = Seg2D.GetSegNormal();

            var type = DescribeManager.Instance().WallDesLineType;
            switch (type)
            {
                case WallDesLineType.Center:
                    {
                        vStart = mWall.GetSegStart();
                        vEnd = mWall.GetSegEnd();
                        // Center measures the wall's own segment and pushes the line out by half
                        // the thickness plus mDis; Inter measures InterStart–InterEnd and pushes
                        // by the full thickness plus mDis.
                        vOffer = vNormal * (mWall.Thickness * 0.5f + mDis);
                    }
                    break;
                case WallDesLineType.Inter:
                    {
                        vStart = mWall.InterStart;
                        vEnd = mWall.InterEnd;
                        vOffer = vNormal * (mWall.Thickness + mDis);
                    }
                    break;
                default:
                    break;
            }

            vStart += vOffer;
            vEnd += vOffer;

            Vector2 mitPoint = (vStart + vEnd) * 0.5f;

            //Set text transform
            mPanel.transform.localPosition = mMeterToScreen(mitPoint) - new Vector2(mRoot.transform.position.x, mRoot.transform.position.y);

            vOffer = vNormal * mSide;

            ColorSegs.Clear();
            //add segment color line
            var colorSeg1 = new ColorSegment2D(new Segment2D(mMeterToScreen(vStart), mMeterToScreen(vEnd)), mNormalColor);
            var colorSeg2 = new ColorSegment2D(new Segment2D(mMeterToScreen(vStart + vOffer), mMeterToScreen(vStart - vOffer)), mNormalColor);
            var colorSeg3 = new ColorSegment2D(new Segment2D(mMeterToScreen(vEnd + vOffer), mMeterToScreen(vEnd - vOffer)), mNormalColor);

            ColorSegs.Add(colorSeg1);
            ColorSegs.Add(colorSeg2);
            ColorSegs.Add(colorSeg3);

            // A 2D rotation of the normal by +45°: a normal of (0,1) becomes about (-0.707,0.707),
            // scaled by mSide, so ticks 4 and 5 cross each end diagonally.
            vOffer = new Vector2(vNormal.x * mCos - vNormal.y * mSin,
                                    vNormal.x * mSin + vNormal.y * mCos) * mSide;

            var colorSeg4 = new ColorSegment2D(new Segment2D(mMeterToScreen(vStart + vOffer), mMeterToScreen(vStart - vOffer)), mNormalColor);
            var colorSeg5 = new ColorSegment2D(new Segment2D(mMeterToScreen(vEnd + vOffer), mMeterToScreen(vEnd - vOffer)), mNormalColor);
            ColorSegs.Add(colorSeg4);
            ColorSegs.Add(colorSeg5);
        }

        protected void ShowDivideTxts()
        {
            for (int i = 0; i < mLstTextPanel.Count; i++)
            {
                mLstTextPanel[i].SetActive(true);
            }
        }

        protected void HideDivideTxts()
        {
            for (int i = 0; i < mLstTextPanel.Count; i++)
            {
                mLstTextPanel[i].SetActive(false);
            }
        }

        /// <summary>
        /// Collects the wall ends and both drag points of every window, door and wall hole on the
        /// wall. Example: wall (0,0)–(4,0) with one door dragged from 1 to 2 gives points 0,1,2,4,
        /// so two stretches labelled 1 and 2.
        /// </summary>
        protected void RefreshDivideDescribe()
        {
            mLstDivideVectors.Clear();

            Vector2 vStart = mWall.GetSegStart();
            Vector2 vEnd = mWall.GetSegEnd();

            Floor floor = mWall.GetOwner<Floor>();
            var lstWinDoorOnWall = floor.GetWinDoors(mWall);
            var lstWallHoleOnWall = floor.GetWallHoles(mWall);

            mLstDivideVectors.Add(vStart);
            for (int i = 0; i < lstWinDoorOnWall.Count; i++)
            {
                mLstDivideVectors.Add(lstWinDoorOnWall[i].GetDragInfo().DragStart.Point);
                mLstDivideVectors.Add(lstWinDoorOnWall[i].GetDragInfo().DragEnd.Point);
            }
            for (int i = 0; i < lstWallHoleOnWall.Count; i++)
            {
                mLstDivideVectors.Add(lstWallHoleOnWall[i].GetDragInfo().DragStart.Point);
                mLstDivideVectors.Add(lstWallHoleOnWall[i].GetDragInfo().DragEnd.Point);
            }
            mLstDivideVectors.Add(vEnd);
            // Sorting by squared distance from the start orders the points along the wall, so
            // consecutive pairs become start→first opening, opening end→next opening start, and so
            // on to the end.
            mLstDivideVectors.Sort((v1, v2) =>
            {
                return (vStart - v1).sqrMagnitude.CompareTo((vStart - v2).sqrMagnitude);
            });

            if (mLstDivideVectors.Count > 0)
            {
                AdjustDivideTxts();
                UpdateDivideTexts();
            }
        }

        protected void AdjustDivideTxts()
        {
            // One label per pair of points; new labels are clones of mPanel, and surplus ones are
            // destroyed from the end of the list.
            int iNeedTxtNum = mLstDivideVectors.Count / 2;
            if (mLstTextPanel.Count < iNeedTxtNum)
            {
                int iBeforeAmend = mLstTextPanel.Count;
                for (int i = 0; i < iNeedTxtNum - iBeforeAmend; i++)
                {
                    // The clone starts with mPanel's current text and position; UpdateDivideTexts
                    // overwrites both.
                    GameObject newPanel = UnityEngine.Object.Instantiate(mPanel);
                    mLstTextPanel.Add(newPanel);
                    newPanel.transform.SetParent(mRoot.transform);
                    newPanel.SetActive(true);
                }
            }
            else if (mLstTextPanel.Count > iNeedTxtNum)
            {
                for (int i = mLstTextPanel.Count - 1; i > iNeedTxtNum - 1; i--)
                {
                    UnityEngine.Object.DestroyImmediate(mLstTextPanel[i]);
                    mLstTextPanel.RemoveAt(i);
                }
            }
        }

        protected void UpdateDivideTexts()
        {
            Vector2 normal = Seg2D.GetSegNormal();
            // Same offset as the Center line type; the stored points are shifted in place before
            // use.
            Vector2 offset = normal * (mWall.Thickness * 0.5f + mDis);

            for (int i = 0; i < mLstDivideVectors.Count; i++)
            {
                mLstDivideVectors[i] += offset;
            }
            offset = normal * mSide;

            ColorSegs.Clear();

            // Reading i + 1 relies on the even count built in RefreshDivideDescribe: two wall ends
            // plus two points per opening.
            for (int i = 0; i < mLstDivideVectors.Count; i += 2)
            {
                Vector2 start = mLstDivideVectors[i];
                Vector2 end = mLstDivideVectors[i + 1];
                Vector2 mid = (start + end) * 0.5f;

                // Pair i/2 uses panel i/2, which AdjustDivideTxts has just matched to the pair
                // count.
                GameObject panel = mLstTextPanel[i / 2];
                panel.transform.localPosition = mMeterToScreen(mid) - new Vector2(mRoot.transform.position.x, mRoot.transform.position.y);
                panel.GetComponentInChildren<Text>().text = (Vector2.Distance(start, end) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                ColorSegment2D colorSeg1 = new ColorSegment2D(new Segment2D(mMeterToScreen(start), mMeterToScreen(end)), mNormalColor);
                ColorSegment2D colorSeg2 = new ColorSegment2D(new Segment2D(mMeterToScreen(start + offset), mMeterToScreen(start - offset)), mNormalColor);
                ColorSegment2D colorSeg3 = new ColorSegment2D(new Segment2D(mMeterToScreen(end + offset), mMeterToScreen(end - offset)), mNormalColor);

                ColorSegs.Add(colorSeg1);
                ColorSegs.Add(colorSeg2);
                ColorSegs.Add(colorSeg3);
            }
        }

    }

}
