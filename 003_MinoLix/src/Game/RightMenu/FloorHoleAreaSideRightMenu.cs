/*
 * Context menu for one side segment of a floor hole area, with break, convert-to-curve and
 * convert-to-line commands that all go to the FloorHoleAreaOperation singleton. The caller passes
 * an object array in userData. Element 0 is the clicked CppSegmentLine, and for breaking, element
 * 1 is the 2D click position. Show toggles the two conversion items so that only the conversion
 * which changes the segment's current shape is visible.
 */
using MinoLix.Core;
using MinoLix.Game.FloorHoleOpe;
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
    class FloorHoleAreaSideRightMenu : RightMenuContent
    {
        /// <summary>
        /// Kept so Show can hide or reveal it for each segment. After Show finds a segment, exactly
        /// one of this item and mTurnToLineMenuItem is active.
        /// </summary>
        RightMenuItem mTurnToCurveMenuItem;
        RightMenuItem mTurnToLineMenuItem;

        public FloorHoleAreaSideRightMenu()
        {
            // The break item is never toggled here, so no field keeps it.
            AddItem(null, "打断", OnBreak);
            mTurnToCurveMenuItem = AddItem(null, "转弧线", OnTurnToCurve);
            mTurnToLineMenuItem = AddItem(null, "转直线", OnTurnToLine);
        }

        public override void Show(RightMenuParamter value)
        {
            base.Show(value);

            object[] objs = value.userData as object[];
            if (objs.Length > 0)
            {
                HouseManager.CppSegmentLine segment = objs[0] as HouseManager.CppSegmentLine;
                // A segment counts as curved only when its Segment is a CppCircleCurve, and any
                // other type is treated as straight. A curve therefore offers conversion to a
                // line, and a line offers conversion to a curve.
                bool isCurve = segment.Segment is CPPOPERATIONLAYER.CppCircleCurve;
                mTurnToCurveMenuItem.GetItemObj().SetActive(!isCurve);
                mTurnToLineMenuItem.GetItemObj().SetActive(isCurve);
            }
        }

        void OnBreak(RightMenuParamter value)
        {
            object[] objs = value.userData as object[];
            // Breaking needs exactly two entries, the segment and the click point; with one entry
            // nothing happens. SplitSegmentWithPoint receives only the position, not the segment.
            if (2 == objs.Length)
            {
                Vector2 position = (Vector2)objs[1];
                TSingleton<FloorHoleAreaOperation>.Instance().SplitSegmentWithPoint(position);
            }
        }

        void OnTurnToCurve(RightMenuParamter value)
        {
            object[] objs = value.userData as object[];

            if (objs.Length > 0)
            {
                HouseManager.CppSegmentLine segment = objs[0] as HouseManager.CppSegmentLine;
                TSingleton<FloorHoleAreaOperation>.Instance().TurnLineToCurve(segment);
            }
        }

        void OnTurnToLine(RightMenuParamter value)
        {
            object[] objs = value.userData as object[];

            if (objs.Length > 0)
            {
                HouseManager.CppSegmentLine segment = objs[0] as HouseManager.CppSegmentLine;
                TSingleton<FloorHoleAreaOperation>.Instance().TurnCurveToLine(segment);
            }
        }
    }
}
