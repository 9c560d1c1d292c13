/*
 * Lets the user crop a loaded image by dragging a dashed rectangle, then passes the result on to
 * an import state. On show, the image at the set path loads asynchronously; the callback fits it
 * into the panel and seeds three point arrays from the image's world corners. Mouse handlers pick
 * a corner or side handle, and UpdateDragRectangle moves that handle while keeping the corners and
 * side midpoints consistent. OnRenderUI draws the outline and the handles each frame. The manual
 * or auto button records the choice in the shared ImportImageModel, maps the dragged rectangle
 * back to texture pixels, crops the texture, overwrites the file at the path with the JPG result
 * and switches state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.State;
using System.Linq;
using System.IO;
using MinoLix.UIMgr;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.CursorMgr;
using MinoLix.Game.States;
using MinoLix.Core.IO;

namespace MinoLix.ImportImage
{
    public class HouseImgAreaSelectView : ViewPresenter
    {
        [SerializeField]
        private GameObject m_CloseBtn;
        [SerializeField]
        private GameObject m_ManualBtn;
        [SerializeField]
        private GameObject m_AutoBtn;
        [SerializeField]
        private RectTransform m_ImgPanelTrans;
        [SerializeField]
        private RawImage m_HouseImg;
        private string m_ImgPath;
        private Texture2D m_Texture;
        Vector2 m_vImgPanelSize = Vector2.one;
        /// <summary>
        /// Corners of the displayed image as captured after loading, in GetWorldCorners order
        /// (bottom-left, top-left, top-right, bottom-right); entries 0 and 2 act as the min and max
        /// bounds for every drag.
        /// </summary>
        Vector2[] m_OriginCornerPoints = new Vector2[4];
        /// <summary>
        /// Current crop corners in the same order; they start equal to the origin corners, so the
        /// first crop covers the whole image.
        /// </summary>
        Vector2[] m_DragCornerPoints = new Vector2[4];
        /// <summary>
        /// Entry i is the midpoint of corners i and i+1, so 0 is the left side, 1 the top, 2 the
        /// right and 3 the bottom.
        /// </summary>
        Vector2[] m_DragSideCenterPoints = new Vector2[4];
        /// <summary>
        /// Offset from the cursor to the grabbed handle's centre, recorded on each hit test, so a
        /// drag follows the cursor's motion instead of snapping the handle centre onto the cursor.
        /// </summary>
        Vector2 m_vMouseDelta = Vector2.zero;
        enum DragMode
        {
            None,
            Corner,
            Side
        }
        Color m_DashLineColor = new Color(0, 0.705f, 0.235f);
        /// <summary>
        /// Handles are squares 12 units a side, centred on each corner and midpoint.
        /// </summary>
        const float m_fDragRectHalfLength = 6;
        /// <summary>
        /// Smallest allowed gap, in world units, between opposite edges of the crop rectangle on
        /// either axis.
        /// </summary>
        const float m_fMinClipImgWidth = 50;
        /// <summary>
        /// Indexes whichever array m_DragMode selects: corners for Corner, side midpoints for Side.
        /// </summary>
        int m_DragPointIndex;
        DragMode m_DragMode;
        /// <summary>
        /// Must be called before the view is shown, since OnShow loads from this path.
        /// </summary>
        public void SetImgPath(string path)
        {
            m_ImgPath = path;
        }
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_CloseBtn).onClick = OnClickCloseBtn;
            UIEventListener.Get(m_ManualBtn).onClick = OnClickManualBtn;
            UIEventListener.Get(m_AutoBtn).onClick = OnClickAutoBtn;
        }
        protected override void OnShow()
        {
            base.OnShow();
            LoadImg();
        }
        protected override void OnHide()
        {
            base.OnHide();
            // With the texture cleared, OnRenderUI draws nothing until a new image loads.
            m_ImgPath = null;
            m_Texture = null;
            m_HouseImg.texture = null;
        }
        public override void OnRenderUI()
        {
            // The point arrays hold zeros until the load callback assigns a texture, so nothing is
            // drawn before then.
            if (m_HouseImg.texture != null)
            {
                DrawClipDashLines();
                DrawDragableRectangles();
                DrawHighlightDragingRectangle();
            }
        }
        public override bool OnLButtonDown(Vector3 pos)
        {
            // Corners are tested before sides, so where a corner handle and a side handle overlap,
            // the corner wins.
            if (IsHoverOnRectangle(m_DragCornerPoints, pos, out m_DragPointIndex))
            {
                m_DragMode = DragMode.Corner;
            }
            else if (IsHoverOnRectangle(m_DragSideCenterPoints, pos, out m_DragPointIndex))
            {
                m_DragMode = DragMode.Side;
            }
            else
            {
                m_DragMode = DragMode.None;
            }
            return true;
        }
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_DragMode != DragMode.None)
            {
                UpdateDragRectangle(pos);
            }
            return true;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            // Ends any drag; mouse moves do nothing until the next press lands on a handle.
            m_DragPointIndex = 0;
            m_DragMode = DragMode.None;
            return true;
        }
        private void UpdateDragRectangle(Vector2 vMousePos)
        {
            Vector2 vDragPos = vMousePos + m_vMouseDelta;
            // Origin corner 0 is bottom-left and 2 is top-right, so the next four lines keep the
            // dragged point inside the displayed image.
            Vector2 vMinOriginPoint = m_OriginCornerPoints[0];
            Vector2 vMaxOriginPoint = m_OriginCornerPoints[2];
            vDragPos.x = vDragPos.x < vMinOriginPoint.x ? vMinOriginPoint.x : vDragPos.x;
            vDragPos.x = vDragPos.x > vMaxOriginPoint.x ? vMaxOriginPoint.x : vDragPos.x;
            vDragPos.y = vDragPos.y < vMinOriginPoint.y ? vMinOriginPoint.y : vDragPos.y;
            vDragPos.y = vDragPos.y > vMaxOriginPoint.y ? vMaxOriginPoint.y : vDragPos.y;
            if (m_DragMode == DragMode.Corner)
            {
                // Bottom-left (0) and top-right (2) are diagonal, and each stays at least
                // m_fMinClipImgWidth below-left or above-right of the other. Example: with
                // top-right at (500,400), dragging bottom-left to (480,100) clamps x to 450.
                if (m_DragPointIndex == 0 || m_DragPointIndex == 2)
                {
                    if (m_DragPointIndex == 0)
                    {
                        Vector2 vDiagonalPoint = m_DragCornerPoints[2];
                        vDragPos.x = vDragPos.x > vDiagonalPoint.x - m_fMinClipImgWidth ? vDiagonalPoint.x - m_fMinClipImgWidth : vDragPos.x;
                        vDragPos.y = vDragPos.y > vDiagonalPoint.y - m_fMinClipImgWidth ? vDiagonalPoint.y - m_fMinClipImgWidth : vDragPos.y;
                    }
                    else
                    {
                        Vector2 vDiagonalPoint = m_DragCornerPoints[0];
                        vDragPos.x = vDragPos.x < vDiagonalPoint.x + m_fMinClipImgWidth ? vDiagonalPoint.x + m_fMinClipImgWidth : vDragPos.x;
                        vDragPos.y = vDragPos.y < vDiagonalPoint.y + m_fMinClipImgWidth ? vDiagonalPoint.y + m_fMinClipImgWidth : vDragPos.y;
                    }
                    m_DragCornerPoints[m_DragPointIndex] = vDragPos;
                    // For corner 0, corner 1 shares its x and corner 3 (4-0-1) shares its y; for
                    // corner 2, corner 3 shares its x and corner 1 (4-2-1) shares its y. Rewriting
                    // both keeps the shape an axis-aligned rectangle.
                    int iAdjacentIndex = m_DragPointIndex + 1;
                    int iVerticalAdjacentIndex = m_DragCornerPoints.Length - m_DragPointIndex - 1;
                    Vector2 vAdjacentPoint = m_DragCornerPoints[iAdjacentIndex];
                    Vector2 vVerticalAdjacentPoint = m_DragCornerPoints[iVerticalAdjacentIndex];
                    vAdjacentPoint.x = vDragPos.x;
                    vVerticalAdjacentPoint.y = vDragPos.y;
                    m_DragCornerPoints[iAdjacentIndex] = vAdjacentPoint;
                    m_DragCornerPoints[iVerticalAdjacentIndex] = vVerticalAdjacentPoint;
                }
                else if (m_DragPointIndex == 1 || m_DragPointIndex == 3)
                {
                    // Top-left (1) must stay left of and above bottom-right (3) by the minimum
                    // gap, and bottom-right must stay right of and below top-left.
                    if (m_DragPointIndex == 1)
                    {
                        Vector2 vDiagonalPoint = m_DragCornerPoints[3];
                        vDragPos.x = vDragPos.x > vDiagonalPoint.x - m_fMinClipImgWidth ? vDiagonalPoint.x - m_fMinClipImgWidth : vDragPos.x;
                        vDragPos.y = vDragPos.y < vDiagonalPoint.y + m_fMinClipImgWidth ? vDiagonalPoint.y + m_fMinClipImgWidth : vDragPos.y;
                    }
                    else
                    {
                        Vector2 vDiagonalPoint = m_DragCornerPoints[1];
                        vDragPos.x = vDragPos.x < vDiagonalPoint.x + m_fMinClipImgWidth ? vDiagonalPoint.x + m_fMinClipImgWidth : vDragPos.x;
                        vDragPos.y = vDragPos.y > vDiagonalPoint.y - m_fMinClipImgWidth ? vDiagonalPoint.y - m_fMinClipImgWidth : vDragPos.y;
                    }
                    m_DragCornerPoints[m_DragPointIndex] = vDragPos;
                    // For corner 1, corner 2 shares its y and corner 0 its x; for corner 3, corner
                    // 0 (by wrapping) shares its y and corner 2 its x.
                    int iAdjacentIndex = (m_DragPointIndex + 1) % m_DragCornerPoints.Length;
                    int iVerticalAdjacentIndex = m_DragPointIndex - 1;
                    Vector2 vAdjacentPoint = m_DragCornerPoints[iAdjacentIndex];
                    Vector2 vVerticalAdjacentPoint = m_DragCornerPoints[iVerticalAdjacentIndex];
                    vAdjacentPoint.y = vDragPos.y;
                    vVerticalAdjacentPoint.x = vDragPos.x;
                    m_DragCornerPoints[iAdjacentIndex] = vAdjacentPoint;
                    m_DragCornerPoints[iVerticalAdjacentIndex] = vVerticalAdjacentPoint;
                }
                // A corner drag moves two sides, so every midpoint is rebuilt.
                for (int i = 0; i < m_DragCornerPoints.Length; ++i)
                {
                    Vector2 prev = m_DragCornerPoints[i];
                    Vector2 next = m_DragCornerPoints[(i + 1) % 4];
                    m_DragSideCenterPoints[i] = (prev + next) * 0.5f;
                }
            }
            else if (m_DragMode == DragMode.Side)
            {
                // Each side is bounded by the midpoint of the opposite side: left (0) stays
                // m_fMinClipImgWidth left of the right side, top (1) stays that far above the
                // bottom, and so on. Only the axis the side moves along is clamped.
                if (m_DragPointIndex == 0)
                {
                    Vector2 vSideCenter = m_DragSideCenterPoints[2];
                    vDragPos.x = vDragPos.x > vSideCenter.x - m_fMinClipImgWidth ? vSideCenter.x - m_fMinClipImgWidth : vDragPos.x;
                }
                else if (m_DragPointIndex == 1)
                {
                    Vector2 vSideCenter = m_DragSideCenterPoints[3];
                    vDragPos.y = vDragPos.y < vSideCenter.y + m_fMinClipImgWidth ? vSideCenter.y + m_fMinClipImgWidth : vDragPos.y;
                }
                else if (m_DragPointIndex == 2)
                {
                    Vector2 vSideCenter = m_DragSideCenterPoints[0];
                    vDragPos.x = vDragPos.x < vSideCenter.x + m_fMinClipImgWidth ? vSideCenter.x + m_fMinClipImgWidth : vDragPos.x;
                }
                else if (m_DragPointIndex == 3)
                {
                    Vector2 vSideCenter = m_DragSideCenterPoints[1];
                    vDragPos.y = vDragPos.y > vSideCenter.y - m_fMinClipImgWidth ? vSideCenter.y - m_fMinClipImgWidth : vDragPos.y;
                }
                // Side i runs between corners i and i+1, so those two corners move with it; the
                // bottom side (3), for example, moves corners 3 and 0.
                int iVerticalIndex1 = (m_DragPointIndex + 1) % m_DragCornerPoints.Length;
                int iVerticalIndex2 = m_DragPointIndex;
                Vector2 vSideCenterPoint = m_DragSideCenterPoints[m_DragPointIndex];
                Vector2 vVerticalPoint1 = m_DragCornerPoints[iVerticalIndex1];
                Vector2 vVerticalPoint2 = m_DragCornerPoints[iVerticalIndex2];
                if (m_DragPointIndex == 0 || m_DragPointIndex == 2)
                {
                    vVerticalPoint1.x = vDragPos.x;
                    vVerticalPoint2.x = vDragPos.x;
                    // The dragged midpoint keeps its other coordinate, so it stays centred on its
                    // side.
                    vSideCenterPoint.x = vDragPos.x;
                }
                else if (m_DragPointIndex == 1 || m_DragPointIndex == 3)
                {
                    vVerticalPoint1.y = vDragPos.y;
                    vVerticalPoint2.y = vDragPos.y;
                    vSideCenterPoint.y = vDragPos.y;
                }
                m_DragSideCenterPoints[m_DragPointIndex] = vSideCenterPoint;
                m_DragCornerPoints[iVerticalIndex1] = vVerticalPoint1;
                m_DragCornerPoints[iVerticalIndex2] = vVerticalPoint2;
                // The dragged midpoint was set directly; the others are recomputed because the two
                // sides next to it changed length.
                for (int i = 0; i < m_DragCornerPoints.Length; ++i)
                {
                    if (i == m_DragPointIndex)
                    {
                        continue;
                    }
                    Vector2 prev = m_DragCornerPoints[i];
                    Vector2 next = m_DragCornerPoints[(i + 1) % 4];
                    m_DragSideCenterPoints[i] = (prev + next) * 0.5f;
                }
            }
        }
        /// <summary>
        /// Must run after InitImg has sized the image, because it reads the world corners of the
        /// image's RectTransform. It also resets any earlier crop to the full image.
        /// </summary>
        private void InitImgDragPoints()
        {
            Vector3[] worldCorners = new Vector3[4];
            m_HouseImg.GetComponent<RectTransform>().GetWorldCorners(worldCorners);
            for (int i = 0; i < 4; ++i)
            {
                Vector2 current = worldCorners[i];
                Vector2 next = worldCorners[(i + 1) % 4];
                m_OriginCornerPoints[i] = current;
                m_DragCornerPoints[i] = current;
                m_DragSideCenterPoints[i] = (current + next) * 0.5f;
            }
        }
        private void DrawClipDashLines()
        {
            // Draws a dashed edge from each corner to the next, wrapping from corner 3 back to
            // corner 0.
            for (int i = 0; i < m_DragCornerPoints.Length; ++i)
            {
                Vector2 current = m_DragCornerPoints[i];
                Vector2 next = m_DragCornerPoints[(i + 1) % m_DragCornerPoints.Length];
                GLDraw.DrawDashLine2D(current, next, m_DashLineColor, 10);
            }
        }
        private void DrawDragableRectangles()
        {
            for (int i = 0; i < m_DragCornerPoints.Length; ++i)
            {
                DrawDragableRectangle(m_DragCornerPoints[i]);
            }
            for (int i = 0; i < m_DragSideCenterPoints.Length; ++i)
            {
                DrawDragableRectangle(m_DragSideCenterPoints[i]);
            }
        }
        private void DrawDragableRectangle(Vector2 vCenterPos)
        {
            Vector2[] arrPoints = GetRectanglePoints(vCenterPos);
            for (int i = 0; i < arrPoints.Length; ++i)
            {
                Vector2 current = arrPoints[i];
                Vector2 next = arrPoints[(i + 1) % arrPoints.Length];
                GLDraw.DrawLine2D(current, next, m_DashLineColor);
            }
        }
        /// <summary>
        /// When idle, this hit-tests the live cursor every frame, which overwrites m_DragPointIndex
        /// and m_vMouseDelta; the next press recomputes both. During a drag, the grabbed handle
        /// stays highlighted even if the cursor leaves it. The cursor shape follows whether any
        /// handle is highlighted.
        /// </summary>
        private void DrawHighlightDragingRectangle()
        {
            Vector2[] arrPoints = new Vector2[0];
            if (m_DragMode == DragMode.None)
            {
                Vector2 vMousePos = Input.mousePosition;
                if (IsHoverOnRectangle(m_DragCornerPoints, vMousePos, out m_DragPointIndex))
                {
                    arrPoints = GetRectanglePoints(m_DragCornerPoints[m_DragPointIndex]);
                }
                else if (IsHoverOnRectangle(m_DragSideCenterPoints, vMousePos, out m_DragPointIndex))
                {
                    arrPoints = GetRectanglePoints(m_DragSideCenterPoints[m_DragPointIndex]);
                }
            }
            else if (m_DragMode == DragMode.Corner)
            {
                arrPoints = GetRectanglePoints(m_DragCornerPoints[m_DragPointIndex]);
            }
            else
            {
                arrPoints = GetRectanglePoints(m_DragSideCenterPoints[m_DragPointIndex]);
            }
            // An empty array means no handle is under the cursor.
            if (arrPoints.Length == 4)
            {
                GLDraw.DrawQuad2D(arrPoints[0], arrPoints[1], arrPoints[2], arrPoints[3], m_DashLineColor);
                TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Drag, CursorTexturePos.Center);
            }
            else
            {
                TSingleton<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
            }
        }
        /// <summary>
        /// Returns the corners in the order bottom-left, top-left, top-right, bottom-right, which
        /// forms a closed polygon for both drawing and hit tests.
        /// </summary>
        private Vector2[] GetRectanglePoints(Vector2 vCenter)
        {
            return new Vector2[] {
                new Vector2(vCenter.x - m_fDragRectHalfLength, vCenter.y - m_fDragRectHalfLength),
                new Vector2(vCenter.x - m_fDragRectHalfLength, vCenter.y + m_fDragRectHalfLength),
                new Vector2(vCenter.x + m_fDragRectHalfLength, vCenter.y + m_fDragRectHalfLength),
                new Vector2(vCenter.x + m_fDragRectHalfLength, vCenter.y - m_fDragRectHalfLength)
            };
        }
        /// <summary>
        /// Returns the first point, in array order, whose handle square contains vPos. On a miss,
        /// index is 0 and the stored offset is left unchanged.
        /// </summary>
        private bool IsHoverOnRectangle(Vector2[] points, Vector2 vPos, out int index)
        {
            index = 0;
            for (int i = 0; i < points.Length; ++i)
            {
                Vector2[] arrRectPoints = GetRectanglePoints(points[i]);
                if (CGMath.IsPointInPolygonByScanline(vPos, arrRectPoints.ToList()))
                {
                    index = i;
                    m_vMouseDelta = points[i] - vPos;
                    return true;
                }
            }
            return false;
        }
        private void LoadImg()
        {
            // An empty or missing path loads nothing, so the view stays blank.
            if (!string.IsNullOrEmpty(m_ImgPath) && File.Exists(m_ImgPath))
            {
                TSingleton<LoadImg>.Instance().ReloadTexture(m_ImgPath, OnImgLoaded, null);
            }
        }
        /// <summary>
        /// Callback for the asynchronous load. The image size and drag points are set up only on
        /// success; on failure, a message is logged and the texture field is cleared.
        /// </summary>
        private void OnImgLoaded(string filePath, Texture2D texture, object obj)
        {
            if (texture != null)
            {
                m_Texture = texture;
                InitImg();
                InitImgDragPoints();
            }
            else
            {
                m_Texture = null;
                TSingleton<UIHelper>.Instance().LogMessage("导入户型图失败", MessageColor.Black);
            }
        }
        /// <summary>
        /// Fits the texture inside the panel, keeping its aspect ratio, by applying the smaller of
        /// the two scale factors. Example: an 800x600 panel and a 1600x800 texture give scales 0.5
        /// and 0.75, so the height becomes 800*0.5 = 400 and the image shows at 800x400.
        /// </summary>
        private void InitImg()
        {
            Vector2 size = m_ImgPanelTrans.rect.size;
            float fWScale = size.x / m_Texture.width;
            float fHScale = size.y / m_Texture.height;
            if (fWScale > fHScale)
            {
                size.x = m_Texture.width * fHScale;
            }
            else
            {
                size.y = m_Texture.height * fWScale;
            }
            m_HouseImg.texture = m_Texture;
            m_HouseImg.GetComponent<RectTransform>().sizeDelta = size;
        }

        private void OnClickCloseBtn(GameObject obj)
        {
            CloseView();
        }
        private void CloseView()
        {
            TSingleton<UIHelper>.Instance().ShowHouseImgAreaSelectView(false, "");
        }
        private void OnClickManualBtn(GameObject obj)
        {
            // The manual and auto buttons differ only in the flag they write to the shared model
            // before cropping and switching state.
            ImportImageModel importImageModel = TSingleton<UIController>.Instance().GetModel<ImportImageView, ImportImageModel>();
            importImageModel.IsAutoCreateHouse = false;
            GoToImageImportView();
            // The view closes even when no texture has loaded, in which case no crop or state
            // change happens.
            CloseView();
        }
        private void OnClickAutoBtn(GameObject obj)
        {
            ImportImageModel importImageModel = TSingleton<UIController>.Instance().GetModel<ImportImageView, ImportImageModel>();
            importImageModel.IsAutoCreateHouse = true;
            GoToImageImportView();
            CloseView();
        }
        private void GoToImageImportView()
        {
            if (m_Texture != null)
            {
                // Cropping first replaces m_Texture with the clipped copy, so the model receives
                // the cropped image, and the file at m_ImgPath now holds the cropped JPG.
                ClipImage(m_Texture, m_ImgPath);
                ImportImageModel importImageModel = TSingleton<UIController>.Instance().GetModel<ImportImageView, ImportImageModel>();
                importImageModel.SetTexture(m_ImgPath, m_Texture);
                TSingleton<StateManager>.Instance().GotoStateAsync(typeof(ImportImageState), null);
            }
        }
        /// <summary>
        /// Maps the crop rectangle from world units to texture pixels by scaling each offset from
        /// the image's bottom-left corner by texture size over displayed size. Example: an image
        /// spanning x 100..500 (400 units) on an 800-pixel-wide texture, with the crop at x
        /// 200..400, gives fXMin = 100*800/400 = 200 and fWidth = 200*800/400 = 400. Both axes are
        /// measured from the bottom, matching the bottom-left origin of GetPixels.
        /// </summary>
        private void ClipImage(Texture2D tex, string savePath)
        {
            Vector2 vLImgPos1 = m_OriginCornerPoints[0];
            Vector2 vLImgPos2 = m_OriginCornerPoints[2];
            Vector2 vRImgPos1 = m_DragCornerPoints[0];
            Vector2 vRImgPos2 = m_DragCornerPoints[2];
            float fTWidth = m_Texture.width;
            float fTHeight = m_Texture.height;
            float fLWidth = vLImgPos2.x - vLImgPos1.x;
            float fLHeight = vLImgPos2.y - vLImgPos1.y;
            float fXMin = (vRImgPos1.x - vLImgPos1.x) * fTWidth / fLWidth;
            float fYMin = (vRImgPos1.y - vLImgPos1.y) * fTHeight / fLHeight;
            float fWidth = (vRImgPos2.x - vRImgPos1.x) * fTWidth / fLWidth;
            float fHeight = (vRImgPos2.y - vRImgPos1.y) * fTHeight / fLHeight;
            // Truncating to int can drop up to one pixel at each edge. newTex takes the same
            // format as the source.
            Texture2D newTex = new Texture2D((int)fWidth, (int)fHeight, m_Texture.format, false);
            newTex.SetPixels(m_Texture.GetPixels((int)fXMin, (int)fYMin, (int)fWidth, (int)fHeight));
            newTex.Apply();
            // The file at savePath is replaced by the JPG crop whatever its earlier format was.
            FileHelper.DeleteFile(savePath);
            byte[] bytes = newTex.EncodeToJPG();
            File.WriteAllBytes(savePath, bytes);
            // The uncropped source is destroyed at once, and the field takes the cropped copy.
            GameObject.DestroyImmediate(m_Texture);
            m_Texture = newTex;
        }
    }
}
