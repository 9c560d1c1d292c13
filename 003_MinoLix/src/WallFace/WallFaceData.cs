/*
 * Holds one wall face: its blocks, holes, area group and the outline built from them, in face
 * coordinates where x runs from 0 to Length and y runs down from 0. Height (the tallest block) and
 * Length (the segment length) are fixed at construction. The caller must assign HoleDatas before
 * InitAllPolygon, which lays out every block and hole and then unions the block rectangles into
 * OuterPolygon. SetAreaGroupByCopy drives WallFaceAreaMgr to fit a group copied from another face.
 */
using MinoLix.GPCWrapper;
using MinoLix.Game;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game.HouseManager;
using System.Linq;
using MinoLix.Core;

namespace MinoLix.WallFace
{
    /// <summary>
    /// 墙纸数据
    /// </summary>
    public class WallFaceData
    {
        /// <summary>
        /// 本面板（ProductPackage类型为墙纸或背景）中的所有门、窗、柱
        /// </summary>
        public List<WallFaceBlockData> BlockDatas;
        /// <summary>
        /// Not set by the constructor; it must be assigned before InitAllPolygon or the
        /// skirting-line methods run.
        /// </summary>
        public List<WallFaceHoleData> HoleDatas;
        public WallFaceAreaGroup AreaGroup;
        public Segment2D Seg2D;
        /// <summary>
        /// （模型静态数据）
        /// </summary>
        public float Height;
        /// <summary>
        /// 底边长度（模型静态数据）
        /// </summary>
        public float Length;

        /// <summary>
        /// Union of all block rectangles; it stays null until InitAllPolygon.
        /// </summary>
        public Polygon OuterPolygon;
        public Room OwnerRoom;

        public WallFaceData(Room room, List<WallFaceBlockData> datas, Segment2D seg)
        {
            this.OwnerRoom = room;
            this.BlockDatas = datas;
            this.Seg2D = seg;

            Height = this.GetMaxBlockHeight();
            Length = this.Seg2D.GetLength();
        }

        public void InitAreaGroup()
        {
            // Reuses the room's existing group for this segment when there is one, so areas
            // already placed on the wall are kept.
            this.AreaGroup = OwnerRoom.GetWallFaceAreaGroupBySegment2D(this.Seg2D);
            if (this.AreaGroup == null)
            {
                this.AreaGroup = new WallFaceAreaGroup(OwnerRoom);
                this.AreaGroup.BaseSeg = this.Seg2D.Copy();
            }
        }

        public void InitAllPolygon()
        {
            Vector2 vStart = this.Seg2D.Start;
            for (int i = 0; i < this.BlockDatas.Count; i++)
            {
                WallFaceBlockData blockData = this.BlockDatas[i];
                blockData.InitPolygon(vStart);
            }
            for (int i = 0; i < this.HoleDatas.Count; i++)
            {
                WallFaceHoleData holeData = this.HoleDatas[i];
                holeData.InitPolygon(this.Seg2D);
            }
            this.InitPolygon();
        }

        /// <summary>
        /// Keeps the skirting-line hole in line with the room: one is added when the room has
        /// skirting lines and none is flagged yet, and the first flagged hole is removed when the
        /// room has none.
        /// </summary>
        public void UpdateSkirtinglineHoleData()
        {
            if (this.OwnerRoom.HasSkirtingLines())
            {
                if (!this.HasSkirtinglineHoleData())
                {
                    WallFaceHoleData newHoleData = this.GetSkirtinglineHoleData();
                    newHoleData.InitPolygon(Seg2D);
                    this.HoleDatas.Add(newHoleData);
                }
            }
            else
            {
                this.RemoveSkirtinglineHoleData();
            }
        }

        private WallFaceHoleData GetSkirtinglineHoleData()
        {
            float height = TSingleton<SkirtingLineOperation>.Instance().SkirtingLineSize.y;
            // The IsSkirtingLine flag is how HasSkirtinglineHoleData and
            // RemoveSkirtinglineHoleData find this hole.
            return new WallFaceHoleData(this.Seg2D, 0, height) { IsSkirtingLine = true };
        }

        private bool HasSkirtinglineHoleData()
        {
            for (int i = 0; i < HoleDatas.Count; i++)
            {
                if (HoleDatas[i].IsSkirtingLine)
                {
                    return true;
                }
            }
            return false;
        }

        private void RemoveSkirtinglineHoleData()
        {
            int nIdx = -1;
            for (int i = 0; i < HoleDatas.Count; i++)
            {
                if (HoleDatas[i].IsSkirtingLine)
                {
                    nIdx = i;
                    break;
                }
            }
            if (nIdx >= 0)
            {
                HoleDatas.RemoveAt(nIdx);
            }
        }

        private void InitPolygon()
        {
            // Starts empty and unions each block in; with no blocks the outline stays empty.
            this.OuterPolygon = new Polygon();
            for (int i = 0; i < this.BlockDatas.Count; i++)
            {
                WallFaceBlockData blockData = this.BlockDatas[i];
                this.OuterPolygon = GpcWrapper.Clip(GpcOperation.GPC_UNION, blockData.Polygon, this.OuterPolygon);
            }
        }


        /// <summary>
        /// 获取面积
        /// </summary>
        /// <returns></returns>
        public float GetAcreage()
        {
            return this.Height * this.Length;
        }

        private float GetMaxBlockHeight()
        {
            float fMaxValue = 0;
            for (int i = 0; i < this.BlockDatas.Count; i++)
            {
                float fHeight = this.BlockDatas[i].Height;
                if (fHeight > fMaxValue)
                {
                    fMaxValue = fHeight;
                }
            }
            return fMaxValue;
        }

        public List<Vector2> GetOuterPoints()
        {
            // Only the first outer contour is returned, so separate block groups beyond it are
            // left out.
            return this.OuterPolygon.GetContourNotHole(0).ToList();
        }

        /// <summary>
        /// 获取墙纸中心点
        /// </summary>
        /// <returns></returns>
        public Vector2 GetCenter()
        {
            Vector2 vCenter = Vector2.zero;
            if (this.Seg2D != null)
            {
                // y runs below 0 in face coordinates, hence the negative half height. Example:
                // Length 4 and Height 2.8 give (2, -1.4).
                vCenter = new Vector2(this.Length * 0.5f, -this.Height * 0.5f);
            }
            return vCenter;
        }

        public void SetAreaGroupByCopy(float fOldFaceLength, WallFaceAreaGroup areaGroup)
        {
            // Replaces this face's group with one copied from a face of length fOldFaceLength.
            // Hole contours are cleared and bands re-stretched to this face's Length first. Areas
            // are then stretched in x only, by Length / fOldFaceLength (e.g. 3 / 4 = 0.75), and
            // ClipAreas re-fits them to this face's outline and holes.
            this.AreaGroup.DeleteMe();
            this.AreaGroup = areaGroup;
            float fScale = this.Length / fOldFaceLength;
            Vector2 vScale = new Vector2(fScale, 1);

            TSingleton<WallFaceAreaMgr>.Instance().InitWallFaceData(this);
            TSingleton<WallFaceAreaMgr>.Instance().ClearAreaHoleContours();
            List<WallFaceArea> areas = this.AreaGroup.GetWallFaceAreas();
            for (int i = 0; i < areas.Count; i++)
            {
                areas[i].GetPolygon().Scale(vScale);
            }
            TSingleton<WallFaceAreaMgr>.Instance().ClipAreas();
            TSingleton<WallFaceAreaMgr>.Instance().ClearWallFaceData();
            // The group is registered with the room only when IsVaild is true.
            if (areaGroup.IsVaild)             
            {
                this.AreaGroup.SetOwner(OwnerRoom);
                this.OwnerRoom.AddWallFaceAreaGroup(this.AreaGroup);
            }
        }
    }
}
