/*
 * Shows a floating name label and area label for one describable region. The constructor
 * instantiates the RoomInfoPanel prefab from Resources, looks up its "Name" and "Area" Text
 * children and applies the initial visibility. Refresh reads the region's current name, acreage
 * and metre position, converts the position to screen space through the supplied delegate and
 * places both labels there.
 */
using System;
using MinoLix.Draw2D;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.DescribeMgr
{
    /// <summary>
    /// 区域描述类
    /// </summary>
    public class AreaDescribe
    {
        const string strResourcesPath = "Prefab/UI/SubUI/";
        GameObject mRoot;
        IAreaDescribable mArea;
        Text mTextName;
        Text mTextAcreage;
        DelMeterToScreen mMeterToScreen;

        public AreaDescribe(IAreaDescribable area, bool bShowName, bool bShowPortion, DelMeterToScreen MeterToScreen)
        {
            mArea = area;
            mMeterToScreen = MeterToScreen;

            mRoot = UnityEngine.Object.Instantiate(Resources.Load(strResourcesPath + "RoomInfoPanel")) as GameObject;

            mTextName = mRoot.transform.Find("Name").GetComponent<Text>();
            ShowTextName(bShowName);

            mTextAcreage = mRoot.transform.Find("Area").GetComponent<Text>();
            ShowAcreage(bShowPortion);
        }

        public void Show(bool bShow)
        {
            mRoot.SetActive(bShow);
        }

        public void ShowTextName(bool bShow)
        {
            mTextName.gameObject.SetActive(bShow);
        }
        public void ShowAcreage(bool bShow)
        {
            mTextAcreage.gameObject.SetActive(bShow);
        }

        public void Refresh()
        {
            mTextName.text = mArea.GetAreaName();
            mTextAcreage.text = mArea.GetAreaAcreage() + "㎡";

            // Labels are placed relative to the panel root. For example, screen point (400, 300)
            // with the root at (100, 50) gives local (300, 250), so the name sits at (300, 266.8)
            // and the acreage at (300, 246).
            Vector2 pos = mMeterToScreen(mArea.GetMeterPos());

            Vector2 root = new Vector2(mRoot.transform.position.x, mRoot.transform.position.y);
            mTextName.transform.localPosition = pos - root + new Vector2(0, 16.8f);
            mTextAcreage.transform.localPosition = pos - root + new Vector2(0, -4.0f);
        }

        public void Destroy()
        {
            // Unity's overloaded comparison treats an already destroyed GameObject as null, so a
            // repeated Destroy call skips this.
            if (null != mRoot)
            {
                GameObject.DestroyImmediate(mRoot);
            }
        }
    }
}
