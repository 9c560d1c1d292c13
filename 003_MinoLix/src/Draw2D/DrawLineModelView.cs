/*
 * Runs the wall-line options panel. PostInit wires the controls once. Each OnShow syncs the unit
 * label and the AdsorbSwitchOnCreate toggle from OpVertexManager, rebuilds the thickness list from
 * Draw2DModel, and reapplies the selected thickness. Thickness and line-mode choices are written
 * to OpVertexManager and the shared Draw2DModel.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.OM;
using MinoLix.UI;
using MinoLix.UIMgr;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
    public class DrawLineModelView : ViewPresenter
    {
        /// <summary>
        /// Stored in Draw2DModel.DragDrawLineModel by ChangeLineModel, which picks the value from
        /// the selected option's text, not from its index.
        /// </summary>
        public enum DrawLineSchema
        {
            DrawLineInner,
            DrawLineCenter
        }

        [SerializeField]
        private Dropdown m_LineModel = null;
        [SerializeField]
        private Dropdown m_WallThickness = null;
        [SerializeField]
        private Text m_Unit = null;
        [SerializeField]
        private GameObject m_toggleAdj = null;

        /// <summary>
        /// Listeners are attached once here; OnShow also calls ChangeWallThickness directly.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            m_LineModel.onValueChanged.AddListener(ChangeLineModel);
            m_WallThickness.onValueChanged.AddListener(ChangeWallThickness);
            UIEventListener.Get(m_toggleAdj).onClick = OnClickMouseAdjTgl;
        }

        protected override void OnShow()
        {
            base.OnShow();
            m_Unit.text = DefaultProperty.UNIT.ToString();
            m_toggleAdj.GetComponent<Toggle>().isOn = TSingleton<OpVertexManager>.Instance().AdsorbSwitchOnCreate;

            // The list must be rebuilt before the next call reads the option text. That call
            // applies the stored thickness even if assigning the dropdown value raised no change
            // event.
            InitWallThicknessDropDown();
            ChangeWallThickness(m_WallThickness.value);
        }

        private void OnClickMouseAdjTgl(GameObject go)
        {
            TSingleton<OpVertexManager>.Instance().AdsorbSwitchOnCreate = m_toggleAdj.GetComponent<Toggle>().isOn;
        }

        private void ChangeLineModel(int index)
        {
            // Text matching neither label leaves the mode unchanged, but the operation is still
            // restarted below.
            switch (m_LineModel.options[index].text)
            {
                case "墙内线":
                    this.m_Model.Cast<Draw2DModel>().DragDrawLineModel = DrawLineSchema.DrawLineInner;
                    break;
                case "墙中线":
                    this.m_Model.Cast<Draw2DModel>().DragDrawLineModel = DrawLineSchema.DrawLineCenter;
                    break;
                default:
                    break;
            }
            TSingleton<UIController>.Instance().GetView<Draw2DView>().BeginOperation();
        }

        private void ChangeWallThickness(int index)
        {
            float result;
            if (GetFloat(m_WallThickness.options[index].text, out result))
            {
                // Displayed values were multiplied by UNIT_RATIO, and dividing undoes that: with a
                // ratio of 10, the option 2.4 gives 0.24.
                float thickness = result / DefaultProperty.UNIT_RATIO;
                TSingleton<OpVertexManager>.Instance().NewWallThickness = thickness;
                // Saving the index lets InitWallThicknessDropDown reselect it the next time the
                // panel is shown.
                TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().WallThicknessIndex = index;
            }
        }

        public bool GetFloat(string val, out float result)
        {
            result = 0.0f;

            if (string.IsNullOrEmpty(val))
                return false;

            // Parses with the current culture, as does the ToString that built the options.
            return float.TryParse(val, out result);
        }

        protected void InitWallThicknessDropDown()
        {
            Draw2DModel model = TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>();

            List<string> lstThicknessValue = new List<string>();
            List<float> lstThickness = model.LstWallExtents;
            for (int i = 0; i < lstThickness.Count; ++i)
            {
                float thickness = lstThickness[i];
                lstThicknessValue.Add((thickness * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS));
            }

            m_WallThickness.ClearOptions();
            m_WallThickness.AddOptions(lstThicknessValue);

            m_WallThickness.value = model.WallThicknessIndex;
        }
    }
}
