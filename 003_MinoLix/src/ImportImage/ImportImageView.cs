/*
 * Lets the user set the scale of an imported floor-plan image by dragging a ruler across it and
 * typing the real length it covers, then applies the image and the resulting pixels per meter to
 * the current floor. OnShow fits the image into the render panel, places the ruler, and captures a
 * screenshot in which RenderCall draws the image. OnRender redraws that screenshot every frame,
 * adds a magnifier while a ruler handle is dragged, and paints a mask over the panel outside the
 * image. Each mouse move during a drag moves the ruler's start and end points, updates the ruler
 * transform and recomputes the model's pixels per meter. The OK path either only rebinds the
 * background (copy edit) or may clear the floor and start automatic house creation, then returns
 * to Draw2DState.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Main;
using MinoLix.Game.HouseManager;
using MinoLix.Draw2D;
using System.Linq;
using MinoLix.OM;
using System.Collections.Generic;
using MinoLix.GPCWrapper;
using MinoLix.CursorMgr;

namespace MinoLix.ImportImage
{
    public class ImportImageView : ViewPresenter
    {
        /// <summary>
        /// Which part of the ruler the current press grabbed. OnLButtonDown sets DragEnd,
        /// DragCenter or None. While it is not None, the close, OK and rotate buttons do nothing.
        /// </summary>
        private enum DragState
        {
            DragStart = 0,
            DragEnd = 1,
            DragCenter = 2,
            None = 3,
        }
        [SerializeField]
        public RectTransform m_panelRenderArea;
        [SerializeField]
        Button m_btnClose;
        [SerializeField]
        Button m_btnOK;
        [SerializeField]
        Image m_imgOK;
        [SerializeField]
        Text m_textLable;
        [SerializeField]
        InputField m_inputLength;
        [SerializeField]
        RectTransform m_RulerTrans;
        [SerializeField]
        RectTransform m_RulerDragEndTrans;
        [SerializeField]
        RectTransform m_RulerDragCenterTrans;
        [SerializeField]
        GameObject m_RotateRulerBtn;
        [SerializeField]
        Image[] m_RulerImgs;
        [SerializeField]
        GameObject m_imgTop;
        private DragState m_DragState = DragState.None;
        /// <summary>
        /// Ruler endpoints in the same space as the panel's world corners. The ruler transform sits
        /// at the start and is stretched to the end, and their distance drives the scale.
        /// </summary>
        private Vector2 m_vRulerStart = Vector2.zero;
        private Vector2 m_vRulerEnd = Vector2.zero;
        /// <summary>
        /// For an end drag, this holds the offset from the cursor to the end point. For a center
        /// drag, it holds the cursor position from the previous move.
        /// </summary>
        private Vector2 m_vDragDelta = Vector2.zero;
        /// <summary>
        /// Alpha given to the ruler images while dragging. It is set back to 1 on release.
        /// </summary>
        private float m_DragRulerAlpha = 0.5f;
        /// <summary>
        /// Offset of the magnifier box from the ruler point. x shifts the box's left edge and y
        /// sets the gap above or below the point.
        /// </summary>
        private Vector2 vBigImgOriOff = new Vector2(-80, 23);
        
        /// <summary>
        /// Fill color for the mask that covers the panel area outside the fitted image.
        /// </summary>
        public Color32 m_clrMaskColor = new Color32(229, 229, 229, 255);
        /// <summary>
        /// Makes the rotate button alternate between -90 and +90 degrees. It is reset on each show.
        /// </summary>
        private bool bHasClickRotateBtn = false;
        /// <summary>
        /// Texture pixels per screen unit of the fitted image, set by UpdateWidth. It turns the
        /// ruler's screen length into texture pixels.
        /// </summary>
        private float m_fTextureScale = 1.0f;
        /// <summary>
        /// Real length the ruler stands for: the entered value divided by
        /// DefaultProperty.UNIT_RATIO. It starts at 1.
        /// </summary>
        private float m_fLength = 1.0f;
        /// <summary>
        /// Built from the panel outline and the image rectangle. Its tristrips are what OnRender
        /// fills with m_clrMaskColor.
        /// </summary>
        private Polygon m_MaskPoly;
        private Tristrip m_MaskTristrip;
        /// <summary>
        /// Screen corners of the fitted image in the order bottom-left, top-left, top-right,
        /// bottom-right, which matches m_rectUVs.
        /// </summary>
        private List<Vector2> m_TexturePoints;
        private Vector2[] m_rectUVs = new Vector2[] {
            Vector2.zero, Vector2.up, Vector2.one, Vector2.right
        };
        /// <summary>
        /// Second argument to CGMath.LineExtension for the magnifier crosshair and border lines
        /// respectively.
        /// </summary>
        private float m_crossExten = 1.0f;
        private float m_borderExten = 2.0f;

        /// <summary>
        /// Set when a handle is pressed and cleared on release. The magnifier is drawn only while
        /// both this and m_bMouseInTexture are true.
        /// </summary>
        private bool m_bShowEnlargementMap = false;

        private bool m_bMouseInTexture = false;

        /// <summary>
        /// Screenshot captured in OnShow. OnRender draws it full screen every frame, and the
        /// magnifier samples from it.
        /// </summary>
        private Texture m_screenTexture = null;
        private Material m_material = null;

        /// <summary>
        /// Wires the close, OK and rotate buttons. The ruler handles are driven by the mouse
        /// overrides instead.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnClose.gameObject).onClick = OnClickClose;
            UIEventListener.Get(m_btnOK.gameObject).onClick = OnClickOK;
            UIEventListener.Get(m_RotateRulerBtn.gameObject).onClick = OnRotateRuler;
        }
        /// <summary>
        /// UpdateWidth must run first, because it sets m_TexturePoints and the ruler endpoints.
        /// UpdateRuler, UpdateScale and the screenshot's RenderCall all read those values.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            UpdateWidth();
            UpdateRuler();
            UpdateScale();
            m_material = DefaultProperty.SCREENSHOT_MATERIAL;
            m_screenTexture = GetSceenTex();
            m_material.SetTexture("_MainTex", m_screenTexture);
            m_material.SetColor("_Color", Color.white);
            // The end-edit handler is cleared before SetText and restored after it, so the initial
            // length is written with no handler attached.
            UIEventListener.AddInputOnEndEdit(m_inputLength.gameObject, null);
            m_inputLength.GetComponent<EmInputField>().SetText(m_fLength);
            UIEventListener.AddInputOnEndEdit(m_inputLength.gameObject, OnEndEdit);
            bHasClickRotateBtn = false;
            SetLableText();
        }
        /// <summary>
        /// Renders the screen once through ScreenShotTool with RenderCall registered, so the
        /// returned texture already contains the fitted image. Any exception yields null and a
        /// warning.
        /// </summary>
        private Texture GetSceenTex()
        {
            try
            {
                TSingleton<ScreenShotTool>.Instance().Init(Screen.width, Screen.height);
                TSingleton<ScreenShotTool>.Instance().AddRenderCall(RenderCall);
                TSingleton<ScreenShotTool>.Instance().StartRender();
                return TSingleton<ScreenShotTool>.Instance().GetRenderTexture();
            }
            catch 
            {
                Debug.LogWarning("GetScreenTex error!");
                return null;
            }
        }

        /// <summary>
        /// 渲染（底图进行裁切操作）
        /// </summary>
        private void RenderCall()
        {
            // Draws only once UpdateWidth has produced the four corners. The UVs map the whole
            // imported texture onto them, with UV (0,0) at the bottom-left corner.
            if (m_TexturePoints != null && m_TexturePoints.Count == 4)
            {
                Texture2D vTexture = m_Model.Cast<ImportImageModel>().GetTexture();
                var rectUVs = new Vector2[] {
                    Vector2.zero, Vector2.up, Vector2.one, Vector2.right
                };
                var material = TSingleton<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                material.SetTexture("_MainTex", vTexture);
                material.SetColor("_Color", new Color32(255, 255, 255, 255));
                GLDraw.DrawQuad2D(m_TexturePoints, rectUVs.ToList(), material, 1);
            }
        }
        
        public override void OnRender()
        {
            base.OnRender();
            // A full-screen quad of the screenshot is drawn first each frame, and everything after
            // it is drawn on top.
            GLDraw.DrawQuad2D(new Vector2[] {
                Vector2.zero, new Vector2(0, Screen.height), new Vector2(Screen.width , Screen.height ) , new Vector2(Screen.width, 0)
            }.ToList(), m_rectUVs.ToList(), m_material, 1);

            // The magnifier appears only during a handle drag while the cursor is inside the image
            // rectangle.
            if (m_bShowEnlargementMap && m_bMouseInTexture)
            {
                if (m_DragState == DragState.DragCenter || m_DragState == DragState.DragEnd)
                {
                    // A center drag magnifies the ruler's start point, and an end drag magnifies
                    // its end point.
                    Vector2 vRulerPos = Vector2.zero;
                    if (m_DragState == DragState.DragCenter)
                    {
                        vRulerPos = m_vRulerStart;
                    }
                    else if (m_DragState == DragState.DragEnd)
                    {
                        vRulerPos = m_vRulerEnd;
                    }
                    Vector2 leftBottom = m_TexturePoints[0];
                    Vector2 vRulerOffsetFromTexturePoints = vRulerPos - leftBottom;
                    float nRectangleWidth = 160;
                    float nRectangleHeight = 120;
                    // Nothing is magnified unless the point lies right of and above the image's
                    // bottom-left corner.
                    if (vRulerOffsetFromTexturePoints.x > 0 && vRulerOffsetFromTexturePoints.y > 0)
                    {
                        // The sampled region is 80 by 60 around the point (half-extents 40 and 30)
                        // and is shown in a 160 by 120 box, so the content appears at twice its
                        // size.
                        float nOffsetX = nRectangleWidth * 0.25f;
                        float nOffsetY = nRectangleHeight * 0.25f;
                        Vector2 leftTop = new Vector2(vRulerPos.x - nOffsetX, vRulerPos.y + nOffsetY);
                        Vector2 leftBottomPoint = new Vector2(vRulerPos.x - nOffsetX, vRulerPos.y - nOffsetY);
                        Vector2 rightTop = new Vector2(vRulerPos.x + nOffsetX, vRulerPos.y + nOffsetY);
                        Vector2 rightBottom = new Vector2(vRulerPos.x + nOffsetX, vRulerPos.y - nOffsetY);
                        Color32 col = new Color32(20, 150, 220, 255);
                        Color col2 = Color.green;
                        Vector2 ptLeftTop = Vector2.zero;
                        // Tries the placements in order and draws the first one whose box lies
                        // inside the image rectangle. At i == 3 it draws without the test, so at
                        // most one box is drawn per frame.
                        for (int i = 0;i < 4;i++)
                        {
                            switch(i)
                            {
                                case 0:
                                    // With vBigImgOriOff at (-80, 23) and a point at (500, 400),
                                    // case 0 gives a top-left of (420, 377): a box spanning x
                                    // 420..580 and y 257..377, centered 23 units below the point.
                                    // Case 1 puts its top at 543, so that box spans y 423..543
                                    // above the point.
                                    ptLeftTop = new Vector2(vRulerPos.x + vBigImgOriOff.x, vRulerPos.y - vBigImgOriOff.y);
                                    break;
                                case 1:
                                    ptLeftTop = new Vector2(vRulerPos.x + vBigImgOriOff.x, vRulerPos.y + vBigImgOriOff.y + nRectangleHeight);
                                    break;
                                case 2:
                                    ptLeftTop = new Vector2(vRulerPos.x - vBigImgOriOff.x - nRectangleWidth, vRulerPos.y - vBigImgOriOff.y);
                                    break;
                                case 3:
                                    ptLeftTop = new Vector2(vRulerPos.x - vBigImgOriOff.x - nRectangleWidth, vRulerPos.y + vBigImgOriOff.y + nRectangleHeight);
                                    break;
                            }
                            Vector2 top = new Vector2(ptLeftTop.x + (nRectangleWidth * 0.5f), ptLeftTop.y);
                            Vector2 bottom = new Vector2(ptLeftTop.x + (nRectangleWidth * 0.5f), ptLeftTop.y - nRectangleHeight);
                            Vector2 left = new Vector2(ptLeftTop.x, ptLeftTop.y - nRectangleHeight * 0.5f);
                            Vector2 right = new Vector2(ptLeftTop.x + nRectangleWidth, ptLeftTop.y - nRectangleHeight * 0.5f);
                            Vector2 ptLT = ptLeftTop;
                            Vector2 ptRT = new Vector2(ptLeftTop.x + nRectangleWidth, ptLeftTop.y);
                            Vector2 ptLB = new Vector2(ptLeftTop.x, ptLeftTop.y - nRectangleHeight);
                            Vector2 ptRB = new Vector2(ptRT.x, ptLB.y);
                            List<Vector2> arrTestValue = new List<Vector2>();
                            arrTestValue.Add(ptLT);
                            arrTestValue.Add(ptRT);
                            arrTestValue.Add(ptRB);
                            arrTestValue.Add(ptLB);
                            if (CGMath.IsPolygonInPolygon(arrTestValue, m_TexturePoints) || i == 3)
                            {
                                float nWidth = Screen.width;
                                float nHeight = Screen.height;
                                // The UVs are the sample corners divided by the screen size, since
                                // the screenshot covers the whole screen. For a point at (500,
                                // 400) on a 1000 by 800 screen, the sample's bottom-left (460,
                                // 370) becomes UV (0.46, 0.4625).
                                Vector2 crossLeftBottom = new Vector2(leftBottomPoint.x / nWidth, leftBottomPoint.y / nHeight);
                                Vector2 crossLeftTop = new Vector2(leftTop.x / nWidth, leftTop.y / nHeight);
                                Vector2 crossRightTop = new Vector2(rightTop.x / nWidth, rightTop.y / nHeight);
                                Vector2 crossRightBottom = new Vector2(rightBottom.x / nWidth, rightBottom.y / nHeight);
                                var material = TSingleton<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                                material.SetTexture("_MainTex", m_screenTexture);
                                material.SetColor("_Color", new Color32(255, 255, 255, 255));
                                List<Vector2> arrPoints = new List<Vector2>();
                                arrPoints.Add(ptLB);
                                arrPoints.Add(ptLT);
                                arrPoints.Add(ptRT);
                                arrPoints.Add(ptRB);
                                List<Vector2> arrRectUVs = new List<Vector2>();
                                arrRectUVs.Add(crossLeftBottom);
                                arrRectUVs.Add(crossLeftTop);
                                arrRectUVs.Add(crossRightTop);
                                arrRectUVs.Add(crossRightBottom);
                                GLDraw.DrawQuad2D(arrPoints, arrRectUVs, material, 1);
                                Vector2[] vExten = null;
                                // Draws a crosshair through the box center with m_crossExten, then
                                // the four border edges in green with m_borderExten.
                                vExten = CGMath.LineExtension(new Vector2[] { left, right }, m_crossExten, 0.001f);
                                GLDraw.DrawQuad2D(vExten[0], vExten[1], vExten[2], vExten[3], col);
                                vExten = CGMath.LineExtension(new Vector2[] { top, bottom }, m_crossExten, 0.001f);
                                GLDraw.DrawQuad2D(vExten[0], vExten[1], vExten[2], vExten[3], col);
                                vExten = CGMath.LineExtension(new Vector2[] { ptLT, ptLB }, m_borderExten, 0.001f);
                                GLDraw.DrawQuad2D(vExten[0], vExten[1], vExten[2], vExten[3], col2);
                                vExten = CGMath.LineExtension(new Vector2[] { ptRT, ptRB }, m_borderExten, 0.001f);
                                GLDraw.DrawQuad2D(vExten[0], vExten[1], vExten[2], vExten[3], col2);
                                vExten = CGMath.LineExtension(new Vector2[] { ptLT, ptRT }, m_borderExten, 0.001f);
                                GLDraw.DrawQuad2D(vExten[0], vExten[1], vExten[2], vExten[3], col2);
                                vExten = CGMath.LineExtension(new Vector2[] { ptLB, ptRB }, m_borderExten, 0.001f);
                                GLDraw.DrawQuad2D(vExten[0], vExten[1], vExten[2], vExten[3], col2);
                                // Stops after the first box that is drawn.
                                break;
                            }
                        }
                    }
                }
            }
            // Drawn after the magnifier, so the mask also covers any part of a fallback box that
            // falls inside the masked area.
            if (m_MaskTristrip != null)
            {
                for (int i = 0; i < m_MaskTristrip.NofStrips; ++i)
                {
                    GLDraw.DrawTritrip2D(m_MaskTristrip.Strip[i].ToPoints(), m_clrMaskColor);
                }
            }
        }
        /// <summary>
        /// Places the ruler at its start, sets its width to the start-to-end distance and rotates
        /// it toward the end. It then flips the OK images if the ruler points leftward.
        /// </summary>
        private void UpdateRuler()
        {
            m_RulerTrans.position = m_vRulerStart;
            float scale = Vector2.Distance(m_vRulerStart, m_vRulerEnd);
            Vector2 sizeDelta = m_RulerTrans.sizeDelta;
            sizeDelta.x = scale;
            m_RulerTrans.sizeDelta = sizeDelta;
            Vector2 vDir = (m_vRulerEnd - m_vRulerStart).normalized;
            // Vector2.Angle is unsigned (0..180), so the z of the cross product with +x supplies
            // the sign. An end at (0, 100) from the start gives +90, and (0, -100) gives -90.
            float sign = Vector3.Cross(Vector2.right, vDir).z >= 0 ? 1 : -1;
            float angle = sign * Vector2.Angle(Vector2.right, vDir);
            m_RulerTrans.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            UpdateOkBtnTopimg();
        }
        /// <summary>
        /// Hit-tests the end handle before the center handle. A press anywhere else leaves the
        /// state at None but still returns true.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            Vector2 vPos = pos;
            if (ScreenPointTest(m_RulerDragEndTrans, pos))
            {
                m_DragState = DragState.DragEnd;
                // Stores end minus cursor, so in MoveRuler cursor plus delta keeps the end where
                // it was at the press instead of jumping to the cursor.
                m_vDragDelta = m_vRulerEnd - vPos;
                m_bShowEnlargementMap = true;
            }
            else if (ScreenPointTest(m_RulerDragCenterTrans, pos))
            {
                m_DragState = DragState.DragCenter;
                // For a center drag, the delta starts as the press position. MoveRuler moves both
                // ends by each change and then stores the new position.
                m_vDragDelta = vPos;
                m_bShowEnlargementMap = true;
            }
            else
            {
                m_DragState = DragState.None;
            }
            if (m_DragState != DragState.None)
            {
                // During a drag, OK is hidden, the ruler is faded and the handles' hover cursor is
                // kept when the pointer leaves them. OnLButtonUp restores all three.
                m_btnOK.gameObject.SetActive(false);
                SetRulerAlpha(m_DragRulerAlpha);
                SetRulerHoverCursorRecoverOnExit(false);
            }

            // This only sets the flag. It was cleared on the previous release.
            if (CGMath.IsPointInPolygon(pos, m_TexturePoints, 0.001f))
            {
                m_bMouseInTexture = true;
            }
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // Restores only when a drag was in progress, and puts the cursor back to Normal.
            if (m_DragState != DragState.None)
            {
                m_DragState = DragState.None;
                m_bShowEnlargementMap = false;
                m_btnOK.gameObject.SetActive(true);
                SetRulerAlpha(1.0f);
                SetRulerHoverCursorRecoverOnExit(true);
                TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
            }

            // Cleared on every release, so the magnifier never carries over to the next press.
            m_bMouseInTexture = false;
            
            return true;
        }
        /// <summary>
        /// Acts only during a drag. It moves the ruler and tracks whether the cursor is inside the
        /// image for the magnifier.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_DragState != DragState.None)
            {
                MoveRuler(pos);
                if (CGMath.IsPointInPolygon(pos, m_TexturePoints, 0.001f))
                    m_bMouseInTexture = true;
                else
                    m_bMouseInTexture = false;
            }
            return true;
        }
        /// <summary>
        /// Each branch updates one or both endpoints, then the ruler transform and the pixels per
        /// meter are recomputed.
        /// </summary>
        private void MoveRuler(Vector2 vPos)
        {
            if (m_DragState == DragState.DragStart)
            {
                Vector2 vValue = vPos + m_vDragDelta;
                if (CGMath.IsZeroFloat(vValue.x - m_vRulerEnd.x, 5))
                {
                    vValue.x = m_vRulerEnd.x;
                }
                if (CGMath.IsZeroFloat(vValue.y - m_vRulerEnd.y, 5))
                {
                    vValue.y = m_vRulerEnd.y;
                }
                m_vRulerStart = vValue;
            }
            else if (m_DragState == DragState.DragEnd)
            {
                Vector2 vValue = vPos + m_vDragDelta;
                // The x or y copies the start's value when CGMath.IsZeroFloat accepts the
                // difference with argument 5, which locks the ruler horizontal or vertical. For
                // example, with a start at (100, 200), an end dragged to (300, 203) gets y 200 if
                // the check passes.
                if (CGMath.IsZeroFloat(vValue.x - m_vRulerStart.x, 5))
                {
                    vValue.x = m_vRulerStart.x;
                }
                if (CGMath.IsZeroFloat(vValue.y - m_vRulerStart.y, 5))
                {
                    vValue.y = m_vRulerStart.y;
                }
                m_vRulerEnd = vValue;
            }
            else if (m_DragState == DragState.DragCenter)
            {
                // If the last cursor position was (10, 10) and the cursor is now at (15, 12), both
                // ends move by (5, 2).
                Vector2 vDelta = vPos - m_vDragDelta;
                m_vRulerStart += vDelta;
                m_vRulerEnd += vDelta;
                m_vDragDelta = vPos;
            }
            UpdateRuler();
            UpdateScale();
        }
        /// <summary>
        /// Asks for confirmation. Yes goes back to Draw2DState without applying the image, and No
        /// only closes the dialog.
        /// </summary>
        private void OnClickClose(GameObject obj)
        {
            if (m_DragState != DragState.None)
            {
                return;
            }
            TipsInfo tipsInfo = new TipsInfo("提示", "是否放弃导入户型图？", null, null);
            tipsInfo.AddButton(new TipsButtonInfo("是", ReturnToDraw2DState));
            tipsInfo.AddButton(new TipsButtonInfo("否", null));
            TSingleton<UIHelper>.Instance().ShowTipsCavas(tipsInfo);
        }
        private void ReturnToDraw2DState()
        {
            TSingleton<StateManager>.Instance().GotoStateAsync(typeof(Draw2DState), null);
        }
        /// <summary>
        /// In copy edit, the background is rebound directly. Otherwise the choice depends on
        /// auto-create mode and on whether the current floor already has content.
        /// </summary>
        private void OnClickOK(GameObject obj)
        {
            if (m_DragState != DragState.None)
            {
                return;
            }
            // Copy edit only rebinds the background and scale. It keeps the floor's contents and
            // shows no prompt.
            if (TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().IsCopyingEdit == true)
            {
                UpdateCurrentFloorBackgroundImg();
                ReturnToDraw2DState();
                return;
            }
            // The floor's emptiness is read once, before any dialog opens.
            var vIsEmpty = TSingleton<House>.Instance().GetCurrentFloor().IsEmpty();
            if (m_Model.Cast<ImportImageModel>().IsAutoCreateHouse)
            {
                if (!vIsEmpty)
                {
                    ShowClearFloorMsgBoxOnAutoState();
                }
                else
                {
                    OnConfirmAutoCreateHouse();
                }
            }
            else
            {
                if (!vIsEmpty)
                {
                    ShowClearFloorMsgBoxOnManualState();
                }
                else
                {
                    OnDontClearFloor();
                }
            }
        }
        /// <summary>
        /// Returns false only when the copied image file is missing, after logging a message.
        /// Callers that check it stay in this view.
        /// </summary>
        private bool UpdateCurrentFloorBackgroundImg()
        {
            var vIsCopyEdit = TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().IsCopyingEdit;
            var vModel = m_Model.Cast<ImportImageModel>();

            var tempImgPath = vModel.GetTempImagePath();
            var vImgPath = tempImgPath;
            var vFloor = TSingleton<House>.Instance().GetCurrentFloor();
            if (!vIsCopyEdit)
            {
                // 拷贝一份背景照片给当前楼层
                vImgPath = House.GetDefaultFloorImagePath(vFloor.Name) + System.IO.Path.GetExtension(tempImgPath);                
                MinoLix.Core.IO.FileHelper.DeleteFile(vImgPath);
                MinoLix.Core.IO.FileHelper.CopyFile(tempImgPath, vImgPath, true);

                if (!System.IO.File.Exists(vImgPath))
                {
                    TSingleton<UIHelper>.Instance().LogMessage("图片导入出错，请重试！", HUD.MessageColor.Black);
                    return false;
                }
            }
            // The texture and pixels per meter come from the model, where UpdateScale stored the
            // latest value.
            vFloor.SetBackground(vImgPath, vModel.GetTexture(), vModel.GetPixelPerMeter());
            // A fresh import re-centers the background, while a copy edit keeps the floor's
            // existing background position.
            if (!vIsCopyEdit)
            {
                // 设置背景图中心为原点
                vFloor.SetBgCenterPos(Vector2.zero);
            }
            return true;
        }
        private void ShowClearFloorMsgBoxOnManualState()
        {
            // Yes clears the current floor through Draw2DView before applying the image. No
            // applies the image and keeps the existing drawing.
            TipsInfo tipsInfo = new TipsInfo("提示", "是否需要清空当前户型信息？", null, null);
            tipsInfo.AddButton(new TipsButtonInfo("是", OnConfirmClearFloor));
            tipsInfo.AddButton(new TipsButtonInfo("否", OnDontClearFloor));
            TSingleton<UIHelper>.Instance().ShowTipsCavas(tipsInfo);
        }
        private void OnConfirmClearFloor()
        {
            // The floor is cleared before the new background is set.
            TSingleton<UIController>.Instance().GetView<Draw2DView>().ClearCurrentFloor();
            UpdateCurrentFloorBackgroundImg();
            ReturnToDraw2DState();
        }
        private void OnDontClearFloor()
        {
            UpdateCurrentFloorBackgroundImg();
            ReturnToDraw2DState();
        }

        /// <summary>
        /// 自动创建状态---操作之前
        /// </summary>
        private void ShowClearFloorMsgBoxOnAutoState()
        {
            // Continue runs the auto-create path. Give up only closes the dialog and stays in this
            // view.
            TipsInfo tipsInfo = new TipsInfo("提示", "操作成功后将会清空当前户型信息，是否继续？", null, null);
            tipsInfo.AddButton(new TipsButtonInfo("继续", OnConfirmAutoCreateHouse));
            tipsInfo.AddButton(new TipsButtonInfo("放弃", null));
            TSingleton<UIHelper>.Instance().ShowTipsCavas(tipsInfo);
        }

        /// <summary>
        /// 自动创建状态---继续、退出
        /// </summary>
        private void OnConfirmAutoCreateHouse()
        {
            // If the image copy failed, this stops here, so no state change or creation request
            // happens.
            if (!UpdateCurrentFloorBackgroundImg())
            {
                return;
            }
            // The state change is requested before the creation coroutine is started.
            ReturnToDraw2DState();
            AutoCreateHouse();
        }

        /// <summary>
        /// 调用自动创建户型接口
        /// </summary>
        private void AutoCreateHouse()
        {
            var vModel = m_Model.Cast<ImportImageModel>();
            var vCurFloor =TSingleton<House>.Instance().GetCurrentFloor();
            // The path is read back from the floor, so it is the copy
            // UpdateCurrentFloorBackgroundImg made. The coroutine runs on the SystemManager
            // singleton component, not on this view.
            string vImgPath = vCurFloor.GetBackgroundImgPath();
            float vPixelPerMeter = vModel.GetPixelPerMeter();

            // 调用自动创建户型模块
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(AutoCreateHouseOperation.RunHouseDataRequest(vCurFloor, vImgPath, vPixelPerMeter));
        }
        /// <summary>
        /// Rotates the end point around the start by a quarter turn, alternating direction, so two
        /// clicks restore the original ruler.
        /// </summary>
        private void OnRotateRuler(GameObject obj)
        {
            if (m_DragState == DragState.None)
            {
                // With an offset of (100, 0), the first click uses -90 degrees: x = 100·cos −
                // 0·sin = 0 and y = 100·sin = -100, giving (0, -100). The next click uses +90 and
                // gives back (100, 0), up to float error.
                float vRotAngle = (bHasClickRotateBtn ? 90 : -90) * Mathf.Deg2Rad;
                Vector2 vOffset = m_vRulerEnd - m_vRulerStart;
                Vector2 vEnd = Vector2.zero;
                vEnd.x = vOffset.x * Mathf.Cos(vRotAngle) - vOffset.y * Mathf.Sin(vRotAngle);
                vEnd.y = vOffset.x * Mathf.Sin(vRotAngle) + vOffset.y * Mathf.Cos(vRotAngle);
                m_vRulerEnd = m_vRulerStart + vEnd;
                bHasClickRotateBtn = !bHasClickRotateBtn;
                UpdateRuler();
            }
        }
        /// <summary>
        /// Input that does not parse, or that is 0.1 or less, is ignored and the previous length is
        /// kept.
        /// </summary>
        private void OnEndEdit(string strValue)
        {
            float newValue = 0;
            if (float.TryParse(strValue, out newValue))
            {
                if (newValue > 0.1f)
                {
                    m_fLength = newValue / DefaultProperty.UNIT_RATIO;
                    UpdateScale();
                }
            }
        }
        /// <summary>
        /// Fits the image into the panel with its aspect ratio kept, builds the mask and places the
        /// ruler at a default spot.
        /// </summary>
        private void UpdateWidth()
        {
            // Without a model nothing is computed, and the earlier points stay as they were.
            if (m_Model == null)
            {
                return;
            }
            Vector3[] v = new Vector3[4];
            m_panelRenderArea.GetWorldCorners(v);
            Vector2[] ptPanels = new Vector2[4];
            for (int i = 0; i < 4; ++i)
            {
                ptPanels[i] = v[i];
            }
            m_MaskPoly = new Polygon();
            m_MaskPoly.AddContour(new VertexList(ptPanels), false);
            // The center is the average of the four panel corners.
            Vector2 center = (v[0] + v[1] + v[2] + v[3]);
            center /= 4.0f;
            Texture2D vTexture = m_Model.Cast<ImportImageModel>().GetTexture();
            float width = vTexture.width * 0.5f;
            float height = vTexture.height * 0.5f;
            float nRatioX = (float)vTexture.width / m_panelRenderArea.rect.width;
            float nRatioY = (float)vTexture.height / m_panelRenderArea.rect.height;
            // A 50-unit margin is taken off whichever side limits the fit.
            float leftWidth = 50;
            // If the panel is 1000 by 600 and the texture is 2000 by 800, the ratios are 2 and
            // 1.33, so the width limits the fit. The half-sizes are 475 and 190, and
            // m_fTextureScale becomes 2000 / 950 ≈ 2.105.
            if (nRatioX > nRatioY)
            {
                float retY = (float)vTexture.height * 1.0f / vTexture.width;
                width = (m_panelRenderArea.rect.width - leftWidth) * 0.5f;
                height = (m_panelRenderArea.rect.width - leftWidth) * retY * 0.5f;
                m_fTextureScale = (float)vTexture.width / width * 0.5f;
            }
            else
            {
                float retX = (float)vTexture.width * 1.0f / vTexture.height;
                width = (m_panelRenderArea.rect.height - leftWidth) * retX * 0.5f;
                height = (m_panelRenderArea.rect.height - leftWidth) * 0.5f;
                m_fTextureScale = (float)vTexture.height / height * 0.5f;
            }
            ptPanels[0] = new Vector2(center.x - width, center.y - height);
            ptPanels[1] = new Vector2(center.x - width, center.y + height);
            ptPanels[2] = new Vector2(center.x + width, center.y + height);
            ptPanels[3] = new Vector2(center.x + width, center.y - height);
            m_TexturePoints = ptPanels.ToList();
            // The image rectangle is added as a hole contour, so the tristrips fill only the panel
            // area outside the image.
            m_MaskPoly.AddContour(new VertexList(ptPanels), true);
            m_MaskTristrip = m_MaskPoly.ToTristrip();
            // The ruler starts 50 units in from the image's left edge and 40 units below its top,
            // running 100 units to the right.
            m_vRulerStart = new Vector2(center.x - width + 50, center.y + height - 40);
            m_vRulerEnd = new Vector2(center.x - width + 150, center.y + height - 40);
        }
        private void UpdateOkBtnTopimg()
        {
            // eulerAngles.z is reported in 0..360, so -90 reads as 270 and is not flipped. A ruler
            // at 180 is flipped.
            float rotZ = m_RulerTrans.rotation.eulerAngles.z;
            if (rotZ > 90 && rotZ < 270)
            {
                // Scaling by -1 on both axes turns the images half a turn, so they stay upright
                // while the ruler points left.
                m_imgOK.transform.localScale = new Vector3(-1, -1, 1);
                m_imgTop.transform.localScale = new Vector3(-1, -1, 1);
            }
            else
            {
                m_imgOK.transform.localScale = new Vector3(1, 1, 1);
                m_imgTop.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        /// <summary>
        /// Pixels per meter is the ruler length times m_fTextureScale divided by m_fLength. For a
        /// 100-unit ruler with scale 2.105 and length 1, this gives about 210.5; with length 2 it
        /// gives about 105.3.
        /// </summary>
        private void UpdateScale()
        {
            // The input field is rewritten from m_fLength on every call, including during drags.
            m_inputLength.GetComponent<EmInputField>().SetText(m_fLength);
            float scale = Vector2.Distance(m_vRulerStart, m_vRulerEnd);
            scale *= m_fTextureScale;
            if (m_Model != null)
            {
                m_Model.Cast<ImportImageModel>().SetPixelPerMeter(scale / m_fLength);
            }
        }
        private void SetRulerAlpha(float fAlpha)
        {
            // Only the alpha channel changes, and each image keeps its own color.
            for (int i = 0; i < m_RulerImgs.Length; i++)
            {
                var col = m_RulerImgs[i].color;
                col.a = fAlpha;
                m_RulerImgs[i].color = col;
            }
        }
        private void SetRulerHoverCursorRecoverOnExit(bool bRecover)
        {
            // Set to false when a drag starts and back to true on release, for both handles.
            m_RulerDragCenterTrans.GetComponent<EmHoverCursor>().RecoverOnExit = bRecover;
            m_RulerDragEndTrans.GetComponent<EmHoverCursor>().RecoverOnExit = bRecover;
        }
        private void SetLableText()
        {
            // The label shows the import title for a new import and the rescale title in copy
            // edit.
            bool isCopyEdit = TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().IsCopyingEdit;
            if (isCopyEdit == false)
            {
                m_textLable.text = "导入户型图";
            }
            else
            {
                m_textLable.text = "重设比例尺";
            }
        }
    }
}
