/*
 * Runs the rectangle-drawing options panel with the same wall-thickness and AdsorbSwitchOnCreate
 * handling as the line panel, minus the line-mode selector. Its thickness list and selected index
 * come from the Draw2DModel obtained through Draw2DView. Both panels write the same
 * WallThicknessIndex, so a choice made in one is reselected in the other.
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
    public class DrawRectModelView : ViewPresenter
    {
        [SerializeField]
        private Dropdown m_WallThickness = null;
        [SerializeField]
        private GameObject m_toggleAdj = null;
        [SerializeField]
        private Text m_Unit = null;

        protected override void PostInit()
        {
            base.PostInit();

            m_WallThickness.onValueChanged.AddListener(ChangeWallThickness);
            UIEventListener.Get(m_toggleAdj).onClick = OnClickMouseAdjTgl;
        }

        protected override void OnShow()
        {
            base.OnShow();
            m_Unit.text = DefaultProperty.UNIT.ToString();
            m_toggleAdj.GetComponent<Toggle>().isOn = TSingleton<OpVertexManager>.Instance().AdsorbSwitchOnCreate;

            // Options must exist before the next call reads the selected text. That call applies
            // the thickness even when setting the value raised no change event.
            InitWallThicknessDropDown();
            ChangeWallThickness(m_WallThickness.value);
        }

        private void OnClickMouseAdjTgl(GameObject go)
        {
            // Copies the toggle's state after the click to the manager, which OnShow reads back.
            TSingleton<OpVertexManager>.Instance().AdsorbSwitchOnCreate = m_toggleAdj.GetComponent<Toggle>().isOn;
        }

        private void ChangeWallThickness(int index)
        {
            float result;
            if (GetFloat(m_WallThickness.options[index].text, out result))
            {
                // Reverses the UNIT_RATIO scaling applied when the options were built. An entry
                // that fails to parse leaves both the thickness and the saved index untouched.
                float thickness = result / DefaultProperty.UNIT_RATIO;

                TSingleton<OpVertexManager>.Instance().NewWallThickness = thickness;
                TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().WallThicknessIndex = index;
            }
        }

        public bool GetFloat(string val, out float result)
        {
            result = 0.0f;

            if (string.IsNullOrEmpty(val))
                return false;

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

            // Restores the index last saved by either panel's ChangeWallThickness.
            m_WallThickness.value = model.WallThicknessIndex;
        }
    }
}
