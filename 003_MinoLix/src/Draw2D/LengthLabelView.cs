/*
 * Keeps a list of LengthLabel instances parented under this view, all sharing one meter-to-screen
 * delegate and prefab path. SetVector, SetVectorByIndex and AddVector create labels as needed.
 * Showing the view refreshes every label, and hiding it destroys them all, so the labels have to
 * be set again after each hide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.UIMgr;

using MinoLix.Tool;

using UnityEngine.SceneManagement;
using MinoLix.Network;
using MinoLix.HUD;
using MinoLix.Render;

namespace MinoLix.Draw2D
{
    public class LengthLabelView : ViewPresenter
    {
        protected string m_strLengthLabelPath = "Prefab/Models/LengthLabelPanel";

        protected List<LengthLabel> m_lstLengthLabel = new List<LengthLabel>();

        protected DelMeterToScreen m_delMeterToScreen;
        public DelMeterToScreen MeterToScreen { get { return m_delMeterToScreen; } }

        public void Init(DelMeterToScreen delMeterToScreen, string prefabPath)
        {
            m_delMeterToScreen = delMeterToScreen;

            // A null or empty path falls back to the default prefab.
            if (string.IsNullOrEmpty(prefabPath))
            {
                m_strLengthLabelPath = "Prefab/Models/LengthLabelPanel";
            }
            else
            {
                m_strLengthLabelPath = prefabPath;
            }
        }

        protected override void OnShow()
        {
            base.OnShow();

            RefreshAllLengthLabel();

        }

        protected override void OnHide()
        {
            base.OnHide();

            ClearAllLengthLabel();

        }

        /// <summary>
        /// Each label takes the path and delegate current at creation. A later Init does not update
        /// labels that already exist.
        /// </summary>
        protected void CreateOneLabel(float fDis = 30)
        {
            var label = new LengthLabel(fDis);
            label.Init(m_strLengthLabelPath, this.transform, m_delMeterToScreen);

            m_lstLengthLabel.Add(label);
        }

        /// <summary>
        /// Always writes label 0; fDis is used only if that label has to be created.
        /// </summary>
        public void SetVector(Vector2 vStart, Vector2 vEnd, float fDis = 30.0f)
        {
            if (m_lstLengthLabel.Count <= 0)
            {
                CreateOneLabel(fDis);
            }

            m_lstLengthLabel[0].SetVector(vStart, vEnd);
        }

        public void SetVectorByIndex(int index, Vector2 vStart, Vector2 vEnd, float fDis = 30.0f)
        {
            // Grows the list up to index: with one label and index 3, three labels are created.
            // Existing labels keep their original offset.
            if (m_lstLengthLabel.Count < index+1)
            {
                int nMissing = index + 1 - m_lstLengthLabel.Count;
                for (int i = 0; i < nMissing; i++)
                {
                    CreateOneLabel(fDis);
                }
            }

            m_lstLengthLabel[index].SetVector(vStart, vEnd);
        }


        /// <summary>
        /// Always appends a new label, even when the list already has an identical segment.
        /// </summary>
        public void AddVector(Vector2 vStart, Vector2 vEnd, float fDis = 30.0f)
        {
            CreateOneLabel(fDis);

            m_lstLengthLabel[m_lstLengthLabel.Count - 1].SetVector(vStart, vEnd);
        }

        public void RefreshAllLengthLabel()
        {
            for (int i = 0; i < m_lstLengthLabel.Count; i++)
            {
                m_lstLengthLabel[i].Refresh();
            }
        }

        protected void ClearAllLengthLabel()
        {
            for (int i = m_lstLengthLabel.Count - 1; i >= 0; i--)
            {
                m_lstLengthLabel[i].OnDestory();
            }
            m_lstLengthLabel.Clear();
        }

    }

}
