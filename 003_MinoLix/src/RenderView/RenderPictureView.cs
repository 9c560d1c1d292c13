/*
 * Shows a rendered picture read from a local file. The path must be set with SetPicturePath before
 * the view is shown, because OnShow starts a coroutine that loads the file and assigns it as the
 * image sprite. Mouse scroll zooms the image evenly within a scale range of 0.5 to 3. Closing
 * hides the view and turns minimap camera drawing back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Core;
using MinoLix.Tool;
using MinoLix.Edit3D;
using MinoLix.Network;
using MinoLix.Game;



namespace MinoLix.RenderView
{
    /// <summary>
    /// 渲染图片查看视图.
    /// </summary>
    public class RenderPictureView : ViewPresenter
    {       
        [SerializeField]
        GameObject m_panelPic = null;
        [SerializeField]
        GameObject m_btnClose = null;

        private string m_PicturePath;
        private Image m_Image;
        private RectTransform m_rectImg;

        private object m_AsyncObj = new object();
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnClose).onClick = OnClickClose;
            m_Image = m_panelPic.GetComponent<Image>();
            m_rectImg = m_panelPic.GetComponent<RectTransform>();
        }

        protected override void OnShow()
        {
            base.OnShow();
            Enter();
        }
        private void OnClickClose(GameObject obj)
        {
            UIHelper.Instance().ShowRenderPictureView(false);
            UIController.Instance().GetView<MiniMapView>().SetDrawCamera(true);
        }


        private void Enter()
        {
            StartCoroutine(LoadImg(m_PicturePath, m_Image));
        }



        private IEnumerator LoadImg(String file, Image img)
        {
            lock (m_AsyncObj)
            {
                UriLoader www = new UriLoader("file://" + file);
                yield return www;
                if (www != null && String.IsNullOrEmpty(www.error))
                {
                    Texture2D newTexure = www.texture;
                    img.sprite = Sprite.Create(newTexure, new Rect(0, 0, newTexure.width, newTexure.height), new Vector2(0.5f, 0.5f));
                }
            }

            
        }

        public void SetPicturePath(string path)
        {
            m_PicturePath = path;
        }

        /// <summary>
        /// With times at 1, one step adds delta to the scale. It grows only while x is below 3, or
        /// when delta is not positive, and is then clamped to 0.5 to 3. Example: 2.8 plus 0.5 gives
        /// 3.3, which is clamped to 3. It always returns true, so the scroll is consumed.
        /// </summary>
        public override bool OnMouseScroll(float delta)
        {
            int times = 1;
            float offsetValue = delta / times;
            for (int i = 0; i < times; i++)
            {
                if (m_rectImg.localScale.x < 3.0f || delta <= 0)
                {
                    float size = m_rectImg.localScale.x;
                    m_rectImg.localScale = new Vector3(size + offsetValue, size + offsetValue, size + offsetValue);
                }
                if (m_rectImg.localScale.x < 0.5)
                {
                    m_rectImg.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    return true;
                }
                else if (m_rectImg.localScale.x > 3.0f)
                {
                    m_rectImg.localScale = new Vector3(3.0f, 3.0f, 3.0f);
                    return true;
                }
            }
            return true;
        }
    }
}
