/*
 * Turns a drop-ceiling polygon into CSG brush data. The result covers the ceiling body, an
 * optional inner edge band, an optional recessed lamp strip, and cut-outs for holes.
 * CreateBrushDatas walks each contour of a copy of the inner polygon at the ceiling height of the
 * owning floor. For each contour it emits add and subtract brushes through CreateFaceBrush, which
 * lifts 2D points to 3D and attaches the UV settings. UV rotation comes from Angle, the UV origin
 * from UvBase, and scale from UScale and VScale. Materials per polygon flag are stored in
 * pCeilingData by ChangeMaterialPure.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.GPCWrapper;
using MinoLix.Tool;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinoLix.DropCeilings
{
    public class SimpleDropCeiling: BaseArea
    {
        /// <summary>
        /// Minimum lamp width and height for the lamp side and lamp brushes to be built. Also the
        /// thickness of the indent brushes.
        /// </summary>
        const float s_BspMinThickness = 0.003f;
        /// <summary>
        /// Inset of the lamp outline from the lamp strip's inner edge, and the amount the lamp
        /// brushes are shallower than the ceiling.
        /// </summary>
        const float s_lampStripThickness = 0.013f;

        /// <summary>
        /// Cached UV origin. A zero vector means not yet computed; CreateBrushDatas resets it so
        /// each build recomputes it.
        /// </summary>
        Vector2 uvBase = Vector2.zero;
        Quaternion m_uvRotateQua = Quaternion.identity;
        float m_uScale = 1.0f;
        float m_vScale = 1.0f;

        public CeilingData pCeilingData { get; set; } = new CeilingData();
        List<Vector2> m_lampStripPoly;
        float m_uOffset;
        float m_vOffset;

        float m_angle;

        public float LampStripThickness { get { return s_lampStripThickness; } }
        public float BspMinThickness { get { return s_BspMinThickness; } }

        public void InitData(Polygon poly)
        {
            m_InnerPoly = poly;
        }

        public Vector2 UvBase
        {
            get
            {
                // Computed lazily from the first point of a non-hole contour plus the offsets,
                // e.g. (2,3) with UOffset 0.5 gives (2.5,3). With several outer contours the last
                // one wins, because the loop does not stop at the first.
                if (CGMath.IsZeroVector2(uvBase) && m_InnerPoly!=null)
                {
                    for (int i = 0; i < m_InnerPoly.NofContours; i++)
                    {
                        if (!m_InnerPoly.ContourIsHole[i])
                        {
                            Vector2[] contour = m_InnerPoly.GetContour(i);
                            uvBase = contour.Length>0?contour[0]:Vector2.zero;
                            uvBase = new Vector2(uvBase.x + UOffset, uvBase.y + VOffset);
                        }
                    }
                }
                return uvBase;
            }
        }

        public float Angle
        {
            get
            {
                return m_angle;
            }
            set
            {
                m_angle = value;
                // Only values above 360 wrap, e.g. 450 becomes 90; negative values and exactly 360
                // are kept. The UV rotation is a turn about the Y axis.
                if(m_angle > 360)
                {
                    m_angle = m_angle % 360;
                }
                UvRotateQua = Quaternion.AngleAxis(Angle,Vector3.up);
            }
        }

        public Quaternion UvRotateQua
        {
            get
            {
                return m_uvRotateQua;
            }
            set
            {
                m_uvRotateQua = value;
            }
        }

        public float UScale
        {
            get{ return m_uScale; }
            set { m_uScale = value; }
        }

        public float VScale
        {
            get { return m_vScale; }
            set { m_vScale = value; }
        }

        public List<Vector2> LampStripPoly
        {
            get
            {
                // Returns null whenever the ceiling has no lamp strip, even if a polygon was
                // stored by an earlier build.
                if (!pCeilingData.LampStripData.HasValue)
                {
                    return null;
                }
                return m_lampStripPoly;
            }
            private set { m_lampStripPoly = value; }
        }

        public float UOffset
        {
            get{ return m_uOffset; }
            set { m_uOffset = value; }
        }

        public float VOffset
        {
            get{ return m_vOffset; }
            set { m_vOffset = value; }
        }

        public SimpleDropCeiling(Room owner)
        {
            m_Owner = owner;
        }

        public List<BrushData> CreateBrushDatas()
        {
            List<BrushData> brushDataList = new List<BrushData>();
            uvBase = Vector2.zero;
            try
            {
                //是否有效?
                if (m_InnerPoly == null)
                {
                    return brushDataList;
                }
                // Works on a copy because AntiClockPolygon rewrites the contours in place.
                Polygon poly = m_InnerPoly.Copy();

                Floor floor = GetTopOwner() as Floor;
                if(floor == null)
                {
                    // Without a floor owner, the current floor of the House singleton supplies the
                    // height.
                    Debug.LogWarning("dropceiling owner is null, that save xml is old,use currentfloor");
                    floor = Core.TSingleton<House>.Instance().GetCurrentFloor();
                }
                
                // Every brush starts at the ceiling plane, i.e. floor start height plus floor
                // height.
                float fStartHeight = floor.GetStartHeight() + floor.GetHeight();

                // Removes near-duplicate points from each contour and reverses any contour that
                // IsPolygonInClockOrder reports as not clockwise.
                AntiClockPolygon(poly);

                List<BrushData> eraseBrushDataList = new List<BrushData>();
                for (int i = 0; i < poly.NofContours; i++)
                {
                    BrushData brushData = null;
                    List<List<Vector2>> convexPolyList = new List<List<Vector2>>();
                    List<List<Vector2>> lampoutline = null;
                    List<Vector2> contour = null;
                    contour = poly.Contour[i].ToPoints().ToList();
                    contour = CGMath.MergeCollinearPoints(contour, 0.001f);
                    if (!poly.ContourIsHole[i])
                    {
                        List<Vector2> result = null;
                        //是否有内边框?
                        if (pCeilingData.EdgeData != null && pCeilingData.EdgeData.HasValue)
                        {
                            CeilingEdgeData edgeData = pCeilingData.EdgeData.Value;
                            // Insets the contour by the edge width. The ring between contour and
                            // inset is split into quadrilaterals, each emitted as a covered-edge
                            // add brush.
                            result = CGMath.PolygonExtension(contour,-edgeData.Width,0.0001f);
                            convexPolyList = CGMath.SplitRingStripToQuadrangle(contour, result);
                            for (int j = 0; j < convexPolyList.Count; j++)
                            {
                                convexPolyList[j] = CGMath.MergeCollinearPoints(convexPolyList[j], 0.001f);
                                brushData = CreateFaceBrush(convexPolyList[j], BrushFlag.SC_CoveredEdge, true, fStartHeight, pCeilingData.Thickness, string.Format("{0}_Add_{1}_{2}",m_strName, i, j));
                                brushDataList.Add(brushData);
                            }
                        }

                        // With an edge band the body is decomposed from the inset polygon;
                        // otherwise it uses the whole contour.
                        if(result!=null)
                        {
                            CGMath.Polygon2Convex(result, ref convexPolyList);
                        }
                        else
                        {
                            CGMath.Polygon2Convex(contour, ref convexPolyList);
                        }

                        //吸顶块
                        for (int j = 0; j < convexPolyList.Count; j++)
                        {
                            convexPolyList[j] = CGMath.MergeCollinearPoints(convexPolyList[j], 0.001f);
                            brushData = CreateFaceBrush(convexPolyList[j], BrushFlag.SC_Body, true, fStartHeight, pCeilingData.Thickness, string.Format("{0}_Add_{1}_{2}", m_strName, i, j));
                            brushDataList.Add(brushData);
                        }

                        if (pCeilingData.LampStripData.HasValue)
                        {
                            CeilingLampStripData lampData = pCeilingData.LampStripData.Value;
                            //灯带用来刷圆柱体的poly
                            List<Vector2> linePoly = CGMath.PolygonExtension(contour, -lampData.Width, 0.0001f);
                            //灯带底的poly
                            List<Vector2> lampPoly = CGMath.PolygonExtension(contour, -(lampData.Width - lampData.LampWidth),0.0001f);
                            // Three insets of the same contour: line polygon by Width, lamp
                            // polygon by Width minus LampWidth, outline by Width minus 0.013. E.g.
                            // Width 0.2 and LampWidth 0.16 give insets of 0.2, 0.04 and 0.187.
                            List<Vector2> lampOutlinePoly = CGMath.PolygonExtension(contour, -lampData.Width + LampStripThickness, 0.0001f);

                            linePoly = CGMath.MergeCollinearPoints(linePoly, 0.001f);
                            lampPoly = CGMath.MergeCollinearPoints(lampPoly, 0.001f);
                            lampOutlinePoly = CGMath.MergeCollinearPoints(lampOutlinePoly, 0.001f);
                            //生成橡皮擦块
                            CGMath.Polygon2Convex(linePoly, ref convexPolyList);
                            
                            for (int j = 0; j < convexPolyList.Count; j++)
                            {
                                convexPolyList[j] = CGMath.MergeCollinearPoints(convexPolyList[j], 0.001f);
                                // Subtract brushes over the line polygon cut through the full
                                // ceiling thickness.
                                brushData = CreateFaceBrush(convexPolyList[j], BrushFlag.SC_Delete, false, fStartHeight, pCeilingData.Thickness, string.Format("{0}_Delete_{1}_{2}", m_strName, i, j));
                                brushDataList.Add(brushData);
                            }

                            lampoutline = convexPolyList;
                            //灯带侧面
                            if(lampData.LampHeight >= s_BspMinThickness && lampData.LampWidth >= s_BspMinThickness)
                            {
                                CGMath.Polygon2Convex(lampPoly, ref convexPolyList);
                                for (int j = 0; j < convexPolyList.Count; j++)
                                {
                                    convexPolyList[j] = CGMath.MergeCollinearPoints(convexPolyList[j], 0.001f);
                                    // Lamp side pieces cut to the ceiling thickness minus the lamp
                                    // height.
                                    brushData = CreateFaceBrush(convexPolyList[j], BrushFlag.SC_LampSide, false, fStartHeight, pCeilingData.Thickness - lampData.LampHeight, string.Format("{0}_Delete_{1}_{2}", m_strName, i, j));
                                    brushDataList.Add(brushData);
                                }

                                lampoutline = convexPolyList;

                                // The ring between the lamp polygon and the outline becomes lamp
                                // brushes, 0.013 shallower than the ceiling.
                                List<List<Vector2>> linePolyList = CGMath.SplitRingStripToQuadrangle(lampPoly, lampOutlinePoly);
                                for (int j = 0; j < linePolyList.Count; j++)
                                {
                                    linePolyList[j] = CGMath.MergeCollinearPoints(linePolyList[j], 0.001f);
                                    brushData = CreateFaceBrush(linePolyList[j], BrushFlag.SC_Lamp, false, fStartHeight, pCeilingData.Thickness - LampStripThickness, string.Format("{0}_Delete_{1}_{2}", m_strName, i, j));
                                    brushDataList.Add(brushData);
                                }
                                //设置pivot用于计算灯的位置
                                LampStripPoly = new List<Vector2>();
                                // A copy of the outline is kept for LampStripPoly.
                                LampStripPoly.AddRange(lampOutlinePoly);
                            }

                            // Thin 0.003 add brushes cover whichever pieces lampoutline last
                            // received: the lamp polygon's pieces when side brushes were built,
                            // otherwise the line polygon's.
                            if (lampoutline != null && lampoutline.Count > 0)
                            {
                                //创建轮廓
                                for (int j = 0; j < lampoutline.Count; j++)
                                {
                                    lampoutline[j] = CGMath.MergeCollinearPoints(lampoutline[j], 0.001f);
                                    brushData = CreateFaceBrush(lampoutline[j], BrushFlag.SC_Indent, true, fStartHeight, s_BspMinThickness, string.Format("{0}_Add_{1}_{2}", m_strName, i, j));
                                    brushDataList.Add(brushData);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Hole contours become full-thickness subtract brushes in a separate list,
                        // appended after all other brushes.
                        CGMath.Polygon2Convex(contour, ref convexPolyList);
                        for (int j = 0; j < convexPolyList.Count; j++)
                        {
                            convexPolyList[j] = CGMath.MergeCollinearPoints(convexPolyList[j], 0.001f);
                            brushData = CreateFaceBrush(convexPolyList[j], BrushFlag.SC_Delete, false, fStartHeight, pCeilingData.Thickness, string.Format("{0}_Delete_{1}_{2}", m_strName, i, j));
                            eraseBrushDataList.Add(brushData);
                        }
                    }
                }
                brushDataList.AddRange(eraseBrushDataList);
                return brushDataList;
            }
            catch (Exception ex)
            {
                // Any exception is logged and an empty list returned, discarding brushes built so
                // far.
                MinoLix.Core.IO.StaticLogger.Error("SimpleDropceiling Update brush...Exception : " + ex.ToString(),true);
            }
            return new List<BrushData>();
        }

        public override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty())
            {
                Debug.LogWarning("[SimpleDropCeiling] change material failed");
                return;
            }

            // The material is keyed by the hit polygon's flag, or by a PolygonFlags value passed
            // directly; any other data is logged and ignored.
            HitPolygonInfo pHitPoly = data as HitPolygonInfo;
            if (pHitPoly != null)
            {
                pCeilingData.PolyMaterials[pHitPoly.PolyFlag] = mat;
                return;
            }

            if(data is MinoLix.Game.selroRex.PolygonFlags)
            {
                pCeilingData.PolyMaterials[(MinoLix.Game.selroRex.PolygonFlags)data] = mat;
                return;
            }
            Debug.LogWarning("[SimpleDropCeiling] try to change dropceiling failed! data isn't FlagPolygon or PolygonFlags.");
        }

        void AntiClockPolygon(MinoLix.GPCWrapper.Polygon polygon)
        {
            for(int i =0; i < polygon.NofContours; i++)
            {
                List<Vector2> points = new List<Vector2>(polygon.GetContour(i));
                // Points within 0.001 are merged before the orientation test, so duplicates do not
                // affect it.
                CGMath.MergeSamePoints(ref points, 0.001f);
                polygon.Contour[i] = new MinoLix.GPCWrapper.VertexList(points);
                if(!CGMath.IsPolygonInClockOrder(polygon.GetContour(i).ToList()))
                {
                    polygon.Contour[i].arrVertex.Reverse();
                }
            }
        }

        BrushData CreateFaceBrush(List<Vector2> convexPoly, BrushFlag eFlag, bool bAdd,float fStartHeight,
            float fThickness,string name)
        {
            Vector3[] cornerPoints = new Vector3[convexPoly.Count];
            for (int i = 0; i < convexPoly.Count; i++)
            {
                // Each 2D corner is lifted to 3D at fStartHeight through CGMath.Vector2ToVector3.
                cornerPoints[i] = CGMath.Vector2ToVector3(convexPoly[i], fStartHeight);
            }
            return new BrushData()
            {
                m_objOwner = this,
                m_eFlag = eFlag,
                m_eCsgMode = bAdd ? alteNex.selroRex.BrushType.CSG_ADD : alteNex.selroRex.BrushType.CSG_SUBTRACT,
                m_FacePoints = cornerPoints.ToList(),
                m_fThickness = -fThickness,
                name = name,
                m_Material = DefaultProperty.DROPCEILING_MATERIAL,
                m_bUseUV = true,
                m_vV = UvRotateQua * Vector3.forward,
                m_vBase = CGMath.Vector2ToVector3(UvBase, 0.0f),
                m_uvScale = new Vector2(UScale, VScale),
            };
        }

        /// <summary>
        /// Walks every edge, closing from the last point back to the first, and spawns one
        /// decoration per edge, e.g. 3 points give 3 pieces.
        /// </summary>
        void AttachDecorate(List<Vector2> poly, float height, string assetPath)
        {
            if(poly == null)
            {
                return;
            }
            Vector3 start = CGMath.Vector2ToVector3(poly[0], height);
            for (int i = 0; i < poly.Count; i++)
            {
                Vector3 end;
                Vector2 forward;
                if (poly.Count != i + 1)
                {
                    end = CGMath.Vector2ToVector3(poly[i + 1], height);
                    // Unit vector pointing from the next point back to the current one.
                    forward = CGMath.VectorNormal(poly[i] - poly[i + 1]);
                }
                else
                {
                    end = CGMath.Vector2ToVector3(poly[0], height);
                    forward = CGMath.VectorNormal(poly[i] - poly[0]);
                }
                AttachDecorate(start, end, forward, assetPath);
                start = end;
            }
        }


        void AttachDecorate(Vector3 start, Vector3 end, Vector2 forward, string assetPath)
        {
            // A 1 x 0.12 x 0.018 piece stretched along x by the edge length and raised by half its
            // height, 0.06, above the edge midpoint.
            Vector3 size = new Vector3(1, 0.12f, 0.018f);
            Vector3 position = (start + end) * 0.5f;
            position = new Vector3(position.x, position.y + size.y * 0.5f, position.z);
            float s = Vector3.Distance(start, end);
            Vector3 scale = new Vector3(s, 1, 1);
            var skirtingline = Game.Spawn3D.Spawn<SkirtingLine>(null, assetPath,
                size, position, Quaternion.identity, scale, null, PlaceType.Unmovable);
            if (skirtingline != null)
            {
                // Faces along the negated vector, i.e. from the edge's start toward its end.
                skirtingline.GetTransform().forward = CGMath.Vector2ToVector3(-forward, 0.0f);
            }
        }
    }
}
