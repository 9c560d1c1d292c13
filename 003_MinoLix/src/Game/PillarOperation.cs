/*
 * Drives interactive adding, copying and moving of pillars on the house's current floor. Begin or
 * BeginCopy starts an operation by either picking the pillar under the cursor or spawning a new
 * one, which becomes the dragged instance. Update then follows the cursor: it moves that pillar,
 * rebuilds its 2D outline quad and re-marks every flue and pillar on the floor as valid or
 * overlapping. EndOperation closes the operation: a confirmed Add records a create action and a
 * confirmed Move ends the move action, while a cancelled Add deletes the spawned pillar. The
 * operation type, the in-operation flag, the dragged pillar and the cursor offset carry state
 * between these calls, so Begin must come before Update and EndOperation.
 */
namespace MinoLix.Game
{
    #region using
    using UnityEngine;
    using System.Collections.Generic;
    using MinoLix.Core;
    using MinoLix.Game.HouseManager;
    using MinoLix.HSAction;
    using MinoLix.Core.IO;
    #endregion

    /// <summary>
    /// 立柱操作
    /// </summary>
    internal class PillarOperation : TSingleton<PillarOperation>
    {
        #region Methods
        /// <summary>
        /// 结束操作
        /// </summary>
        /// <param name="bDispose">销毁标当前志</param>
        public void EndOperation(bool bDispose, bool isMouseMove = false)
        {
            // True confirms the operation and false cancels it. Only an Add is undone on cancel,
            // by deleting the spawned pillar; BeginCopy also sets Add, so a cancelled copy is
            // removed the same way.
            if (bDispose == true)
            {
                if (EStructure2DOperation.Add == m_eType)
                {
                    PillarCreateAction.DoAction(m_DragInstance);
                }
                else if (m_eType == EStructure2DOperation.Move)
                {
                    PillarMoveAction.End();
                }
            }
            else
            {
                if (m_eType == EStructure2DOperation.Add)
                {
                    DeletePillar(m_DragInstance);
                }
            }
            // The flag is cleared on every path, but the dragged pillar is kept after a confirmed
            // Add or Move; only ClearSelected or DeletePillar drop it.
            m_bInOperation = false;
        }
        //  更新
        public void Update(Vector2 vPos)
        {
            // When a Move began away from any pillar there is no dragged instance, and Update does
            // nothing.
            if (m_DragInstance != null)
            {
                // The stored grab offset keeps the pillar from jumping to the cursor: a pillar at
                // (2,3) grabbed at (1.5,3) gives an offset of (0.5,0), so a cursor at (4,4) places
                // it at (4.5,4).
                UpdateDrawData(vPos + m_vDPos); //更新绘画资料
                m_DragInstance.SetPos(vPos + m_vDPos); //设置位置 
                m_DragInstance.IsValid = IsValidLogicobj(m_DragInstance); //是否为有效（不与墙，柱等重叠）
                //根据点击，更新排烟道的值
                Floor floor = House.Instance().GetCurrentFloor();
                List<Flue> lstFlue = floor.GetFlues();
                // Other objects are re-checked because moving this pillar can make them start or
                // stop overlapping. Each check scans every object, so the cost grows with the
                // square of the object count.
                for (int i = 0; i < lstFlue.Count; i++)
                {
                    lstFlue[i].IsValid = IsValidLogicobj(lstFlue[i]);
                }
                //根据点击，更新立柱的值
                List<Pillar> lstPillar = floor.GetPillars();
                for (int i = 0; i < lstPillar.Count; i++)
                {
                    lstPillar[i].IsValid = IsValidLogicobj(lstPillar[i]);
                }
            }
        }

        #region 是否正在操作中
        /// <summary>
        /// 是否正在操作中
        /// </summary>
        /// <returns>是否正在操作中</returns>
        public bool IsOperating()
        {
            return m_bInOperation;
        }
        #endregion

        #region 是否拖拽物体
        /// <summary>
        /// 是否拖拽物体
        /// </summary>
        /// <returns>是否拖拽物体</returns>
        public bool IsDragginItem()
        {
            return m_DragInstance != null;
        }

        #endregion

        #region 获取图片
        //获取图片
        public Texture2D GetImage()
        {
            // The texture is fetched from the defaults on first use and cached; the hover and
            // error images below work the same way.
            if (m_Image == null)
            {
                m_Image = DefaultProperty.NORMAL_PILLAR_TEXTURE;
            }
            return m_Image;
        }
        //获取悬浮图片
        public Texture2D GetHoverImage()
        {
            if (m_HoverImage == null)
            {
                m_HoverImage = DefaultProperty.HOVER_PILLAR_TEXTURE;
            }
            return m_HoverImage;
        }
        //获取错误图片
        public Texture2D GetErrorImage()
        {
            if (m_ErrorImage == null)
            {
                m_ErrorImage = DefaultProperty.ERROR_PILLAR_TEXTURE;
            }
            return m_ErrorImage;
        }
        #endregion

        //请除选择 
        public void ClearSelected()
        {
            // Only the reference is dropped; the pillar stays on the floor and the operation flag
            // is left unchanged.
            m_DragInstance = null;
        }
        #region 获取当前立柱
        //获取当前立柱
        public Pillar GetCurrentPillar()
        {
            return m_DragInstance;
        }
        #endregion
        #region 获取当前操作类型
        //获取当前操作类型
        public EStructure2DOperation GetCurrentType()
        {
            return m_eType;
        }
        #endregion

        #region 获取绘图数据
        //获取绘图数据
        public Quad2D GetDrawQuad()
        {
            return m_DrawData;
        }
        #endregion
        #region 创建立柱
        //创建立柱
        public Pillar CreateEmptyPillar(Floor owner)
        {
            // The result has an empty asset path and default size, and sits at the origin. Unlike
            // NewPillar, it does not call AddPillar on the floor.
            Pillar pillar = Spawn3D.Spawn<Pillar>(owner, "", DefaultProperty.PILLAR_SIZE, 
                Vector3.zero, Quaternion.identity, Vector3.one, null, PlaceType.Unmovable);
            return pillar;
        }
        #endregion
        //删除立柱
        public void DeletePillar(Pillar pillar)
        {
            // Clearing the reference first stops Update and GetCurrentPillar from handing out a
            // deleted pillar.
            if (pillar == m_DragInstance)
            {
                m_DragInstance = null;
            }
            // Removal goes through the owning floor, so the pillar must have a Floor owner.
            pillar.GetOwner<Floor>().DeletePillar(pillar);
        }

        #region 私有方法
        //是否为有效
        private bool IsValidLogicobj(LogicObject logObj)
        {
            // A null object counts as valid.
            if (logObj != null)
            {
                Floor floor = House.Instance().GetCurrentFloor();
                // The combined list holds every flue and pillar on the current floor, including
                // logObj itself, which is skipped by reference below.
                List<LogicObject> lstLogObj = new List<LogicObject>();
                List<Flue> lstFlue = floor.GetFlues(); //获取排烟道
                List<Pillar> lstPillar = floor.GetPillars(); //获取立柱
                for (int i = 0; i < lstFlue.Count; i++)
                {
                    lstLogObj.Add(lstFlue[i]);
                }
                for (int i = 0; i < lstPillar.Count; i++)
                {
                    lstLogObj.Add(lstPillar[i]);
                }
                Vector2 pos2D = Vector2.zero;
                float xHalfExtents = 0;
                float zHalfExtents = 0;
                // An object that is neither a flue nor a pillar keeps zero extents at the origin,
                // so it is tested as a point.
                Flue flue = logObj as Flue;
                if (flue != null) //如果是排烟道
                {
                    Vector2 vSize  = flue.GetSize();
                    xHalfExtents = vSize.x * 0.5f;
                    zHalfExtents = vSize.y * 0.5f;
                    pos2D = flue.Get2DPos();
                }
                else
                {
                    Pillar pil = logObj as Pillar;
                    if (pil != null) //如果是立柱
                    {
                        // A pillar's footprint is taken from its real x and z size, matching the
                        // drawn outline.
                        Vector2 vSize = pil.GetSpawnInfo().GetRealSize().Vector3ToVector2();
                        xHalfExtents = vSize.x * 0.5f;
                        zHalfExtents = vSize.y * 0.5f;
                        pos2D = pil.Get2DPos();
                    }
                }

                // This is an axis-aligned box test: two boxes overlap only when their centre
                // distance is below the sum of the half extents on both axes. For example, two
                // 0.4-wide pillars at x=0 and x=0.3 overlap on x because 0.3 < 0.2+0.2; boxes that
                // exactly touch (distance 0.4) pass, because the comparison is strict.
                for (int i = 0; i < lstLogObj.Count; i++)
                {
                    if (logObj != lstLogObj[i]) //如果不是当前对象
                    {
                        Flue logObjFlue = lstLogObj[i] as Flue;
                        Vector2 otherPos2D = Vector2.zero;
                        Vector2 otherSize2D = Vector2.zero;
                        if (logObjFlue != null) //如果是排烟道
                        {
                            otherPos2D = logObjFlue.Get2DPos();
                            otherSize2D = logObjFlue.GetSize();
                        }
                        else
                        {
                            // Anything in the list that is not a flue is a pillar, since the list
                            // is built only from those two kinds.
                            Pillar otherPillar = lstLogObj[i] as Pillar;
                            otherPos2D = otherPillar.Get2DPos();
                            // Other pillars use the same real x and z footprint, so
                            // pillar-to-pillar checks stay symmetric.
                            otherSize2D = otherPillar.GetSpawnInfo().GetRealSize().Vector3ToVector2();
                        }
                        float otherXHalfExtents = otherSize2D.x * 0.5f;
                        float otherZHalfExtents = otherSize2D.y * 0.5f;
                        if (Mathf.Abs(pos2D.x - otherPos2D.x) < xHalfExtents + otherXHalfExtents &&
                            Mathf.Abs(pos2D.y - otherPos2D.y) < zHalfExtents + otherZHalfExtents)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        #region 选择立木
        //选择立木
        private bool SelectPillar(Vector2 vPos)
        {
            // The first pillar in floor order whose 2D hit test passes is chosen.
            List<Pillar> lstPillar = House.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < lstPillar.Count; i++)
            {
                if (lstPillar[i].HitTest2D(vPos) == true)
                {
                    m_DragInstance = lstPillar[i];
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region 新建立柱
        //新建柱子
        private void NewPillar(Vector2 vPos, Pillar pillar = null)
        {
            Floor owner = House.Instance().GetCurrentFloor();
            // A new pillar uses the default asset. A copy takes the source's asset path and size,
            // with its height replaced by the floor height.
            string assetPill = PathHelper.GetStreamAssetPath(DefaultProperty.PILLAR_PATH);
            Vector3 assetScale = DefaultProperty.PILLAR_SIZE;
            if (pillar != null) //如果是复制
            {
                assetPill = pillar.GetSpawnInfo().GetAssetPath();
                assetScale = pillar.GetSpawnInfo().GetSize();
                assetScale.y = owner.GetHeight();
            }
            // The pillar is spawned at the cursor, at the floor's start height.
            m_DragInstance = Spawn3D.Spawn<Pillar>(owner, assetPill, assetScale,
                MinoLix.CGMath.Vector2ToVector3(vPos, owner.GetStartHeight()),
                Quaternion.identity, Vector3.one, null, PlaceType.Unmovable);
            if (pillar != null)
            {
                m_DragInstance.SetScale(pillar.GetScale());
            }
            else
            {
                // The body is stretched so the whole pillar spans the floor: with a floor height
                // of 3.0, other parts of 0.2 and a body of 1.4, scaleY is (3.0-0.2)/1.4 = 2.0.
                float scaleY = (owner.GetHeight() - m_DragInstance.GetOtherSizeY()) / m_DragInstance.GetBodySizeY();
                Vector3 vScale = new Vector3(1, scaleY, 1);
                m_DragInstance.SetScale(vScale);
            }

            // The pillar is registered at once, so it takes part in validity checks and can be
            // deleted if the Add is cancelled.
            owner.AddPillar(m_DragInstance);
        }
        #endregion

        //更新绘图数据
        private void UpdateDrawData(Vector2 vPos)
        {
            if (m_DragInstance != null)
            {
                // The real z size sets the top and bottom points and the real x size sets the left
                // and right points.
                List<Vector2> lstPoints = GetQuad2DSize(m_DragInstance.GetSpawnInfo().GetRealSize().z, m_DragInstance.GetSpawnInfo().GetRealSize().x);
                // After the first call the same quad is reused and only its vertices change.
                if (m_DrawData != null)
                {
                    m_DrawData.UpdateVertices(vPos, lstPoints[0], lstPoints[1], lstPoints[2], lstPoints[3]);
                }
                else
                {
                    m_DrawData = new Quad2D(vPos, lstPoints[0], lstPoints[1], lstPoints[2], lstPoints[3]);
                }
            }
        }

        #region 获取2D尺寸
        /// <summary>
        /// 获取2D尺寸
        /// </summary>
        /// <param name="scaleZ">2D尺寸的长</param>
        /// <param name="scaleX">2D尺寸的宽</param>
        /// <returns>2D尺寸</returns>
        public List<Vector2> GetQuad2DSize(float scaleZ = 1.0f, float scaleX = 1.0f)
        {
            // The same list is cleared and refilled on every call, so a caller that keeps the
            // result must copy it. For scaleZ 0.6 and scaleX 0.4 it holds (0,0.3), (0,-0.3),
            // (-0.2,0) and (0.2,0), in top, bottom, left, right order.
            m_lstQuad2DSize.Clear();
            Vector2 uTop    = new Vector2(0, 0.5f);
            Vector2 uBottom = new Vector2(0, -0.5f);
            Vector2 uLeft   = new Vector2(-0.5f, 0);
            Vector2 uRight  = new Vector2(0.5f, 0);
            m_lstQuad2DSize.Add(uTop    * scaleZ);
            m_lstQuad2DSize.Add(uBottom * scaleZ);
            m_lstQuad2DSize.Add(uLeft   * scaleX);
            m_lstQuad2DSize.Add(uRight  * scaleX);
            return m_lstQuad2DSize;
        }
        #endregion
        /// <summary>
        /// 开始操作
        /// </summary>
        /// <param name="eType">2D操作的类型</param>
        /// <param name="vPos">位置</param>
        public void Begin(EStructure2DOperation eType, Vector2 vPos)
        {
            m_eType = eType;
            // The flag is set even when a Move hits no pillar.
            m_bInOperation = true;
            if (eType == EStructure2DOperation.Move) //如果为移动
            {
                //选择立柱
                if (SelectPillar(vPos)) //当前能选中立柱
                {
                    // The offset runs from the cursor to the pillar centre, and Update adds it
                    // back to each later cursor position.
                    m_vDPos = m_DragInstance.Get2DPos() - vPos;
                    UpdateDrawData(m_DragInstance.Get2DPos());
                    // The move action starts before any dragging and is matched by End in
                    // EndOperation.
                    PillarMoveAction.Begin(m_DragInstance);
                }
                
            }
            else if (eType == EStructure2DOperation.Add) //如果为添加
            {
                // A new pillar is centred on the cursor, so no offset is needed.
                m_vDPos = Vector2.zero;
                //创建新立柱
                NewPillar(vPos);
                UpdateDrawData(vPos);
            }
        }

        public void BeginCopy(Vector2 vPos , Pillar pillar)
        {
            m_eType = EStructure2DOperation.Add;
            m_bInOperation = true;
            m_vDPos = Vector2.zero;
            //创建新立柱
            NewPillar(vPos, pillar);
            UpdateDrawData(vPos);
            // A copy is registered as created like Add, only when EndOperation confirms it.
        }
        #endregion
        #endregion

        #region 变量
        /// <summary>
        /// Stays None until the first Begin or BeginCopy.
        /// </summary>
        private EStructure2DOperation m_eType = EStructure2DOperation.None;
        //是否在操作中
        protected bool m_bInOperation;
        //当前选择的对象
        protected Pillar m_DragInstance;
        /// <summary>
        /// The cursor-to-pillar offset. Its Vector3 initial value converts implicitly to a zero
        /// Vector2.
        /// </summary>
        private Vector2 m_vDPos = Vector3.zero;
        //绘图数据
        private Quad2D m_DrawData;
        //图片
        private Texture2D m_Image;
        //悬浮图片
        private Texture2D m_HoverImage;
        //错误图片
        private Texture2D m_ErrorImage;
        private List<Vector2> m_lstQuad2DSize = new List<Vector2>();
        #endregion
    }
}
