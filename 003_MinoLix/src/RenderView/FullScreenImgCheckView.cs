/*
 * Shows screenshots full screen, one at a time. They are identified by guid and paired with a
 * download URL. Callers pass the list to InitGuidToUrlList and pick the first image with
 * InitStartPicGuid before the view is shown. ShowImg then loads the current image from a sprite
 * cache, from a local file recorded in the database, or by downloading it first. BeginImgScale
 * sets a target scale, and Tick eases the displayed size toward it through ImgScaleTick. Mouse and
 * key handlers drag, zoom, page through the list or close the view. The bottom button panel fades
 * out after one second unless the pointer is over it. CloseView destroys every cached sprite and
 * texture and empties the list.
 */
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Core;
using UnityEngine.EventSystems;

namespace MinoLix.RenderView
{
    public class FullScreenImgCheckView : ViewPresenter
    {
        [SerializeField]
        private Image m_BigImg;                     //大图
        [SerializeField]
        private GameObject m_ScrollRatePanel;       //信息文字的父物体
        [SerializeField]
        private Text m_txtScrollRate;               //缩放百分比
        [SerializeField]
        private RectTransform m_BackImgTrans;       //背景图
        [SerializeField]
        private GameObject m_BottomBtnsPanel;       //底部按钮面板
        [SerializeField]
        private RectTransform m_BottomBtnsPanelTrans;
        [SerializeField]
        private GameObject m_ZoomInBtn;             //放大按钮
        [SerializeField]
        private GameObject m_ZoomOutBtn;            //缩小按钮
        [SerializeField]
        private GameObject m_MoveLastBtn;           //上一张图片
        [SerializeField]
        private GameObject m_MoveNextBtn;           //下一张图片
        [SerializeField]
        private GameObject m_CloseBtn;              //关闭
        [SerializeField]
        private Text m_PageText;                    //图片浏览中的Index值/图片总数
        [SerializeField]
        private GameObject m_waitPrefab;            //加载等待预设



        /// <summary>
        /// Private copy made by InitGuidToUrlList, so clearing it in CloseView leaves the caller's
        /// list untouched.
        /// </summary>
        private List<KeyValuePair<string, string>> m_lstGuidToUrl = new List<KeyValuePair<string, string>>();    //屏幕截图guid到Url
        /// <summary>
        /// Filled by LoadImg. Paging back to an image already loaded reuses its sprite with no file
        /// read.
        /// </summary>
        private Dictionary<string, Sprite> m_dicGuidToSprite = new Dictionary<string, Sprite>();    //屏幕截图guid到Sprite
        private Vector2 m_vDefaultPivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_vLeftClickPos = Vector2.zero;
        /// <summary>
        /// Seconds between repeated zoom steps while a zoom button is held.
        /// </summary>
        private float m_fZoomInterval = 0.2f;
        /// <summary>
        /// Scale the image is easing toward. m_fCurScale is the scale currently applied to
        /// sizeDelta, relative to m_vImgInitSize.
        /// </summary>
        private float m_fTargetScale = 1;
        private float m_fCurScale = 1f;
        /// <summary>
        /// Native sprite size, set in SetImgSprite. Every zoom multiplies this by m_fCurScale.
        /// </summary>
        private Vector2 m_vImgInitSize = Vector2.zero;
        /// <summary>
        /// Offset from the pointer to the image position, taken at press time, so a drag keeps the
        /// grab point under the pointer.
        /// </summary>
        private Vector3 m_vImgPosDelta = Vector2.zero;
        private RectTransform m_BigImgRectTrans;
        private int m_curImgIndex;      //m_lstGuidToUrl当前图片的索引
        private float m_fLeftClickTime;         //左键点击的计时
        private bool m_bOnDownZoomInBtn = false;        //是否按住放大按钮
        private bool m_bOnDownZoomOutBtn = false;       //是否按住缩小按钮
        private float m_fZoomLastInvokeTime;    //距离上次调用逐帧缩放方法的时间
        /// <summary>
        /// Time since the latest BeginImgScale. ImgScaleTick uses it to speed up the easing.
        /// </summary>
        private float m_fZoomTimer = 0;
        private bool m_bOnHideBottomPanel = false;      //是否处于在隐藏底部顺序淡出的中
        private Coroutine m_OnHideBottomPanelCor;       //隐藏底部面板延时的协程
        private bool m_bLeftPressOnImg;     //是否按住大图片
        private bool m_bOnScroll;            //是否处于缩放状态
        protected override void PostInit()
        {
            base.PostInit();

            //加减按钮
            UIEventListener.Get(m_ZoomInBtn).onClick = OnClickZoomInBtn;
            UIEventListener.Get(m_ZoomInBtn).onDown = OnDownZoomInBtn;
            UIEventListener.Get(m_ZoomInBtn).onUp = OnUpZoomInBtn;

            UIEventListener.Get(m_ZoomOutBtn).onClick = OnClickZoomOutBtn;
            UIEventListener.Get(m_ZoomOutBtn).onDown = OnDownZoomOutBtn;
            UIEventListener.Get(m_ZoomOutBtn).onUp = OnUpZoomOutBtn;

            //上下图片按钮
            UIEventListener.Get(m_MoveLastBtn).onClick = OnClickLastBtn;
            UIEventListener.Get(m_MoveNextBtn).onClick = OnClickNextBtn;

            //关闭按钮
            UIEventListener.Get(m_CloseBtn).onClick = OnClickCloseBtn;

            //获取大图的RectTransform
            m_BigImgRectTrans = m_BigImg.GetComponent<RectTransform>();
        }
        protected override void OnShow()
        {
            base.OnShow();
            EventSystem.current.SetSelectedGameObject(null);
            ShowImg();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            //按住缩放按钮
            if (m_bOnDownZoomInBtn || m_bOnDownZoomOutBtn)
            {
                // OnDown sets the last-invoke time to the press time, so the first repeat comes
                // 0.2 s after the press and a quick click gives only the click's single step.
                if (Time.time - m_fZoomLastInvokeTime > m_fZoomInterval)
                {
                    // Repeat steps pass ±0.2. BeginImgScale squares this to 0.4, then clamps it to
                    // 0.3, so a held button zooms harder per step than a click.
                    float delta = m_bOnDownZoomInBtn ? 0.2f : -0.2f;
                    BeginImgScale(delta, false);
                    m_fZoomLastInvokeTime = Time.time;
                }
            }

            //是否正在缩放
            if (m_bOnScroll)
            {
                ImgScaleTick();
            }

            //如果没有隐藏底部面板，且底部面板显示，且鼠标不在底部面板中
            if (!m_bOnHideBottomPanel && m_BottomBtnsPanel.activeInHierarchy && !ScreenPointTest(m_BottomBtnsPanelTrans, Input.mousePosition))
            {
                //隐藏底部按钮面板
                m_OnHideBottomPanelCor = StartCoroutine(HideBottomBtnsPanel(1f));
            }
            //如果鼠标进入底部面板
            if (ScreenPointTest(m_BottomBtnsPanelTrans, Input.mousePosition))
            {
                //停止隐藏动画、设置alpha值为默认值、显示面板
                if (m_OnHideBottomPanelCor != null)
                { StopCoroutine(m_OnHideBottomPanelCor); }
                // While the pointer is over the panel, any fade is stopped and full opacity is
                // restored on every frame.
                Image[] imgs = m_BottomBtnsPanel.GetComponentsInChildren<Image>();
                Text[] txts = m_BottomBtnsPanel.GetComponentsInChildren<Text>();
                SetImgsAlpha(imgs, 1);
                SetTextAlpha(txts, 1);
                m_bOnHideBottomPanel = false;
                m_BottomBtnsPanel.SetActive(true);
            }

        }

        #region 上下左右键单击按钮回调
        private void OnClickLastBtn(GameObject obj)
        {
            ShowLastImg();
        }

        private void OnClickNextBtn(GameObject obj)
        {
            ShowNextImg();
        }

        private void OnClickZoomInBtn(GameObject obj)
        {
            // A click arrives after the button's down and up events. Clearing the flag again makes
            // sure the hold repeat has stopped.
            m_bOnDownZoomInBtn = false;
            BeginImgScale(0.1f, false);
        }
        private void OnDownZoomInBtn(GameObject obj)
        {
            m_bOnDownZoomInBtn = true;
            m_fZoomLastInvokeTime = Time.time;
        }
        private void OnUpZoomInBtn(GameObject obj)
        {
            m_bOnDownZoomInBtn = false;
        }

        private void OnClickZoomOutBtn(GameObject obj)
        {
            m_bOnDownZoomOutBtn = false;
            BeginImgScale(-0.1f, false);
        }

        private void OnDownZoomOutBtn(GameObject obj)
        {
            m_bOnDownZoomOutBtn = true;
            m_fZoomLastInvokeTime = Time.time;
        }

        private void OnUpZoomOutBtn(GameObject obj)
        {
            m_bOnDownZoomOutBtn = false;
        }

        private void OnClickCloseBtn(GameObject obj)
        {
            CloseView();
        }
        #endregion  上下左右键单击按钮回调

        public void InitGuidToUrlList(List<KeyValuePair<string, string>> lstGuidToUrl)
        {
            // Copies the list so that CloseView's Clear never changes the caller's list.
            m_lstGuidToUrl = new List<KeyValuePair<string, string>>(lstGuidToUrl);
        }
        public void InitStartPicGuid(string guid)//开始显示的图片的Guid
        {
            // If no entry matches the guid, m_curImgIndex keeps its old value. That is 0 after
            // CloseView.
            for (int i = 0; i < m_lstGuidToUrl.Count; i++)
            {
                if (m_lstGuidToUrl[i].Key == guid)
                {
                    m_curImgIndex = i;
                    break;
                }
            }
        }

        private void UpdatePageText()
        {
            // Shown 1-based, for example "3 / 10" for index 2 in a list of ten.
            m_PageText.text = (m_curImgIndex + 1).ToString() + " / " + m_lstGuidToUrl.Count.ToString();
        }
        /// <summary>
        /// 显示上一张图片
        /// </summary>
        private void ShowLastImg()
        {
            int index = m_curImgIndex - 1;
            // Wraps from the first image to the last. ShowNextImg wraps the other way.
            if (index < 0)
            {
                //如果到头，则从尾部开始
                index = m_lstGuidToUrl.Count - 1;
            }
            m_curImgIndex = index;
            ShowImg();
        }
        /// <summary>
        /// 显示下一张图片
        /// </summary>
        private void ShowNextImg()
        {
            int index = m_curImgIndex + 1;
            if (index > m_lstGuidToUrl.Count - 1)
            {
                //如果到尾，则从头部开始
                index = 0;
            }
            m_curImgIndex = index;
            ShowImg();
        }
        private void ShowImg()
        {

            // The image is hidden and the wait indicator shown until SetImgSprite displays a
            // sprite and removes the indicator.
            m_BigImg.gameObject.SetActive(false);
            TSingleton<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, m_BackImgTrans);

            // Guards the index. With an empty list or an index past the end, nothing is loaded and
            // the image stays hidden.
            if (m_lstGuidToUrl.Count >= m_curImgIndex + 1 && m_lstGuidToUrl.Count > 0)
            {
                string guid;
                var ary = m_lstGuidToUrl[m_curImgIndex];
                guid = ary.Key;
                //字典中存在，则直接从字典中取
                if (m_dicGuidToSprite.ContainsKey(guid) && m_dicGuidToSprite[guid] != null)
                {
                    SetImgSprite(m_dicGuidToSprite[guid]);
                    return;
                }

                //从数据库中获取路径
                ScreenShotInfo info = new ScreenShotInfo();
                Dictionary<string, object> dicSeleteContidion = new Dictionary<string, object>();
                dicSeleteContidion.Add("Guid", guid);
                // Looks up the screenshot's database row by its Guid column to find a local file
                // path.
                ScreenShotInfo shotInfo = DatabaseHelper.Instance().SelectDataOne<ScreenShotInfo>(info.GetTableName(), dicSeleteContidion);

                //数据库中存在，则重新加载图片
                if (shotInfo != null && File.Exists(shotInfo.File))
                {
                    StartCoroutine(LoadImg(guid, shotInfo.File));
                    return;
                }

                //数据库中不存在，则下载
                ary = m_lstGuidToUrl[m_curImgIndex];
                var url = ary.Value;
                // The download is saved under a new random file name in the user's screenshot
                // folder, and that guid and path are passed to ScreenShotDataOne before the
                // download begins.
                string imgPath = UserHelper.Instance().GetScreenShotPath(System.Guid.NewGuid() + ".jpg");
                info.Guid = guid;
                info.File = imgPath;
                DatabaseHelper.Instance().ScreenShotDataOne(info);
                StartCoroutine(DownloadImg(guid, url, imgPath));
            }
        }

        /// <summary>
        /// 移动图片
        /// </summary>
        /// <param name="vPos"></param>
        private void MoveImg(Vector3 vPos)
        {
            m_BigImgRectTrans.position = vPos + m_vImgPosDelta;
        }


        /// <summary>
        /// 开始图片缩放
        /// </summary>
        /// <param name="delta"></param>
        /// <param name="bZoomByMousePos"></param>
        private void BeginImgScale(float delta, bool bZoomByMousePos)
        {
            // The step is squared, keeping its sign, and multiplied by 10. A 0.1 click stays 0.1,
            // while a 0.05 scroll step becomes 0.025.
            delta = delta * Mathf.Abs(delta) * 10;

            //每次缩放变化范围在在[-0.3,0.3]之间
            delta = Mathf.Clamp(delta, -0.3f, 0.3f);

            //进行放大后的逻辑层缩放、并限制在[0.1,20]的范围
            delta *= (Mathf.Abs(m_fCurScale - 0.5f) + 1) / 2;
            m_fTargetScale += delta;
            m_fTargetScale = Mathf.Clamp(m_fTargetScale, 0.1f, 20f);


            //当大图当前缩放为1时，则强制吸附
            if (CGMath.IsZeroFloat(m_fTargetScale - 1, 0.05f))
            {
                m_fTargetScale = 1;
            }

            //根据鼠标位置调整缩放中心
            var vScreenPos = (Vector2)Input.mousePosition;
            // Mouse-centred zoom applies only to scroll input over the image. Buttons and other
            // cases zoom around the centre.
            if (bZoomByMousePos && ScreenPointTest(m_BigImgRectTrans, vScreenPos))
            {
                Vector2 vSize = m_BigImgRectTrans.sizeDelta;
                Vector2 vPivot = m_BigImgRectTrans.pivot;

                //鼠标位置相对于图片中心点的偏移
                Vector2 vDelta = vScreenPos - (Vector2)m_BigImgRectTrans.position;
                // Moves the pivot to the pointer. With size 1000 wide, pivot 0.5 and the pointer
                // 200 px right of the pivot, the new pivot x is 0.7.
                Vector2 vNewPivot = vPivot + new Vector2(vDelta.x / vSize.x, vDelta.y / vSize.y);
                SetImgPivot(vNewPivot);
            }
            else
            {
                SetImgPivot(m_vDefaultPivot);
            }
            // Resetting the timer restarts the easing from slow for each new step.
            m_fZoomTimer = 0;
            m_bOnScroll = true;
            m_ScrollRatePanel.SetActive(true);
        }
        /// <summary>
        /// 设置图片锚点，并通过计算偏移量保证图片Rect的左下角对齐不变
        /// </summary>
        /// <param name="vNewPivot"></param>
        private void SetImgPivot(Vector2 vNewPivot)
        {
            // Changing the pivot alone would move the rect. The position is shifted by the pivot
            // change times the size to cancel that out. For example, a 0.2 change on a 1000-wide
            // rect shifts it 200 across.
            Vector2 vOldPivot = m_BigImgRectTrans.pivot;
            Vector2 vDeltaPivot = vNewPivot - vOldPivot;
            Vector2 vSize = m_BigImgRectTrans.sizeDelta;

            m_BigImgRectTrans.pivot = vNewPivot;
            m_BigImgRectTrans.position += new Vector3(vDeltaPivot.x * vSize.x, vDeltaPivot.y * vSize.y);
        }
        /// <summary>
        /// 缩放判断
        /// </summary>
        private void ImgScaleTick()
        {
            // Finishes when the current scale is within 0.001 of the target. The scale readout is
            // then hidden.
            if (!CGMath.IsZeroFloat(m_fTargetScale - m_fCurScale, 0.001f))
            {
                m_fZoomTimer += Time.deltaTime;
                // The fraction of the remaining gap closed each frame grows with time. At 0.15 s
                // the fraction is 0.1, so a gap of 1 closes by 0.1 that frame.
                float fRate = m_fZoomTimer / 1.5f;
                m_fCurScale += (m_fTargetScale - m_fCurScale) * fRate;
                m_BigImgRectTrans.sizeDelta = m_vImgInitSize * m_fCurScale;
                UpdateScrollRateText();
            }
            else
            {
                m_ScrollRatePanel.SetActive(false);
                m_bOnScroll = false;
            }
        }
        /// <summary>
        /// 更新缩放中的信息展示文字
        /// </summary>
        private void UpdateScrollRateText()
        {
            float curRate = m_fCurScale * 100;
            m_txtScrollRate.text = curRate.ToString("f0") + "%";
        }
        /// <summary>
        /// 设置图片Sprite
        /// </summary>
        private void SetImgSprite(Sprite sp)
        {
            // The pivot is reset to the centre before the new sprite is sized, so an earlier
            // mouse-centred zoom doesn't offset it.
            m_BigImgRectTrans.pivot = m_vDefaultPivot;  //初始设置为中心
            m_BigImg.sprite = sp;
            m_BigImg.SetNativeSize();
            m_vImgInitSize = m_BigImgRectTrans.sizeDelta; //记录原始图片大小
            Vector2 vCanvasSize = m_Canvas.GetComponent<RectTransform>().sizeDelta;
            Vector2 vViewSize = m_vImgInitSize;
            // Fits the image inside the canvas without enlarging it. A 3840x1080 image on a
            // 1920x1080 canvas gives min(0.5, 1) = 0.5, so it shows at 1920x540 with scale 0.5.
            float fRateX = vCanvasSize.x / vViewSize.x;
            float fRateY = vCanvasSize.y / vViewSize.y;
            float fRate = Mathf.Min(fRateX, fRateY);
            if (fRate < 1)
            {
                vViewSize *= fRate;
                m_fCurScale = fRate;
            }
            else
            {
                m_fCurScale = 1f;
            }

            m_BigImgRectTrans.sizeDelta = vViewSize;//重置大图为合适的大小
            m_BigImgRectTrans.anchoredPosition = Vector2.zero;  //把图片放到界面中心
            // The target is set equal to the current scale, so no easing runs right after an image
            // loads.
            m_fTargetScale = m_fCurScale;
            m_BigImg.gameObject.SetActive(true);
            OnSetImgSprite();
            // The final false argument ends the wait indicator started in ShowImg.
            TSingleton<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, m_BackImgTrans, false);
        }
        private void OnSetImgSprite()
        {
            // Stops the pending bottom panel fade, leaving in-flight loads running, before
            // starting fresh fades.
            if (m_OnHideBottomPanelCor != null)
            { StopCoroutine(m_OnHideBottomPanelCor); }
            m_BottomBtnsPanel.SetActive(true);
            // Each new image shows the bottom panel again and starts a fresh one-second fade.
            m_OnHideBottomPanelCor = StartCoroutine(HideBottomBtnsPanel(1f));
            UpdateScrollRateText();
            m_ScrollRatePanel.SetActive(true);
            // Shows the scale readout briefly, for 0.3 s, with each new image.
            StartCoroutine(HideScrollRatePanel(0.3f));
            UpdatePageText();
        }
        /// <summary>
        /// 关闭当前查看大图
        /// </summary>
        private void CloseView()
        {
            //销毁所有图片
            foreach (var item in m_dicGuidToSprite)
            {
                // The sprites and their textures were created at runtime, so they are destroyed
                // here when the view closes.
                if (item.Value != null)
                { DestroyImmediate(item.Value.texture); }
                DestroyImmediate(item.Value);
            }
            // After the cache is cleared, a later showing reloads each image from disk or the
            // network.
            m_dicGuidToSprite.Clear();
            //清除当前浏览列表
            m_lstGuidToUrl.Clear();
            //查看图片下标归零
            m_curImgIndex = 0;
            //关闭
            TSingleton<UIHelper>.Instance().ShowFullScreenImgCheckView(false);
        }

        /// <summary>
        /// 顺序隐藏底部面板
        /// </summary>
        /// <param name="delayTime">总耗费时间</param>
        private IEnumerator HideBottomBtnsPanel(float delayTime)
        {
            //开启顺序淡出动画
            m_bOnHideBottomPanel = true;
            // Opacity falls in a straight line from 1 to 0. With delayTime 1, it is 0.75 after
            // 0.25 s.
            float fTimer = 0;
            Image[] imgs = m_BottomBtnsPanel.GetComponentsInChildren<Image>();
            Text[] txts = m_BottomBtnsPanel.GetComponentsInChildren<Text>();
            while (fTimer < delayTime)
            {
                fTimer += Time.deltaTime;
                float alpha = 1f - fTimer / delayTime;
                SetImgsAlpha(imgs, alpha);
                SetTextAlpha(txts, alpha);

                yield return 0;
            }

            //设置面板为false，关闭动画
            m_bOnHideBottomPanel = false;
            // Once the panel is inactive, Tick's condition that starts a fade no longer holds, so
            // no new fade begins.
            m_BottomBtnsPanel.SetActive(false);
        }
        /// <summary>
        /// 顺序影藏信息面板
        /// </summary>
        /// <param name="delayTime"></param>
        /// <returns></returns>
        private IEnumerator HideScrollRatePanel(float delayTime)
        {
            float fTimer = 0;
            while (fTimer < delayTime)
            {
                fTimer += Time.deltaTime;
                yield return 0;
            }
            // Hides the scale readout after the delay, whatever ImgScaleTick is doing.
            m_ScrollRatePanel.SetActive(false);
        }
        /// <summary>
        /// 设置Image的透明度
        /// </summary>
        /// <param name="imgs"></param>
        /// <param name="alpha"></param>
        private void SetImgsAlpha(Image[] imgs, float alpha)
        {

            for (int i = 0; i < imgs.Length; i++)
            {
                var color = imgs[i].color;
                color.a = alpha;
                imgs[i].color = color;
            }
        }
        /// <summary>
        /// 设置Text的透明度
        /// </summary>
        /// <param name="txts"></param>
        /// <param name="alpha"></param>
        private void SetTextAlpha(Text[] txts, float alpha)
        {

            for (int i = 0; i < txts.Length; i++)
            {
                var color = txts[i].color;
                color.a = alpha;
                txts[i].color = color;
            }
        }
        /// <summary>
        /// 下载Url图片
        /// </summary>
        /// <param name="imgUrl"></param>
        /// <param name="imgPath"></param>
        private IEnumerator DownloadImg(string guid, string imgUrl, string imgPath)
        {


            var ie = ImageDownload.ImgDownload(imgUrl, imgPath, 30000, null);
            // Waits for the download before deciding. If the download fails, no load starts and
            // the wait indicator stays.
            yield return new AsyncNetOp(ie);
            if (ie.IsDownloadSuccess)
            {
                // The image is loaded from the file just saved, which also puts it in the sprite
                // cache.
                StartCoroutine(LoadImg(guid, imgPath));
            }
        }

        /// <summary>
        /// 加载图片
        /// </summary>
        /// <param name="imgPath">图片路径</param>
        private IEnumerator LoadImg(string guid, string imgPath)
        {
            var www = new UriLoader("file://" + imgPath);
            yield return www;

            if (www != null && string.IsNullOrEmpty(www.error))
            {
                var tex = www.texture;
                // The sprite covers the whole texture with a centred pivot.
                Sprite spNew = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                m_dicGuidToSprite[guid] = spNew;
                // The user may have paged on while this image loaded. It is cached either way, but
                // only shown if it is still the current image.
                if (m_lstGuidToUrl.Count > m_curImgIndex && m_lstGuidToUrl[m_curImgIndex].Key == guid)
                {
                    SetImgSprite(spNew);
                }
            }

        }

        #region 鼠标事件

        public override bool OnLButtonDown(Vector3 pos)
        {
            //判断是否按住图片
            if (ScreenPointTest(m_BigImgRectTrans, pos))
            {
                m_bLeftPressOnImg = true;
                // Saves where the pointer is on the image so OnMouseMove can keep that grab point
                // under the pointer.
                m_vImgPosDelta = m_BigImgRectTrans.position - pos;
            }
            m_vLeftClickPos = pos;
            m_fLeftClickTime = Time.time;
            return true;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLeftPressOnImg = false;
            //左键单击退出
            if (CGMath.IsZeroVector2((Vector2)pos - m_vLeftClickPos, 0.5f) && Time.time - m_fLeftClickTime < 0.3f)
            {
                CloseView();
            }
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            //判断是否按住图片，如果按住则移动图片
            if (m_bLeftPressOnImg && m_BigImg.gameObject.activeInHierarchy)
            {
                // Drags only while the press began on the image and the image is visible, so a
                // press on the background doesn't move it.
                MoveImg(pos);
            }
            return true;
        }
        public override bool OnMouseScroll(float delta)
        {
            //鼠标滚轮缩放
            if (m_BigImg.gameObject.activeInHierarchy)
            {
                // The raw scroll delta goes through BeginImgScale with mouse-centred zoom on.
                BeginImgScale(delta, true);
            }
            return true;
        }

        #endregion 鼠标事件

        #region 快捷键

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            switch (key)
            {
                // Left and Right arrows page with wrap-around, like the buttons. Escape closes the
                // view.
                case KeyCode.LeftArrow:
                    ShowLastImg();
                    break;
                case KeyCode.RightArrow:
                    ShowNextImg();
                    break;
                case KeyCode.Escape:
                    CloseView();
                    break;
            }
            return true;
        }

        #endregion 快捷键
    }
}
