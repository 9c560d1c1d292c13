/*
 * Holds one placed tile built from polygon pieces (TileCompose) and gap strips (TileGap), keeping
 * their geometry, placement and Unity objects in step. Shapes live in local coordinates;
 * SetPosition derives one offset, V2Pos minus V2Center, and pushes it to every piece and gap so
 * their world shapes follow. ClipInPolygon trims the world shapes against a boundary, and Build3D
 * turns the remaining local shapes into meshes under one parent object, placed so that the same
 * offset applies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using MinoLix.GPCWrapper;

namespace MinoLix.TileSpace
{
    // 瓷片区域
    public class Tile
    {
        /// <summary>
        /// Build3D and Clone3D map this plane position to Unity (x, 0, y).
        /// </summary>
        public UnityEngine.Vector2 V2Pos { get; private set; }

        /// <summary>
        /// SetPosition uses it as the reference point for offsets and Rotate as the rotation
        /// center, while GetBoundBox reads it as half extents.
        /// </summary>
        public UnityEngine.Vector2 V2Center { get; set; }

        private List<Vector2> m_BoundBox = null;
        private MatData m_matData;

        public UnityEngine.GameObject U3DObject
        {
            get;
            set;
        }

        public List<TileCompose> TileComposes
        {
            get;
            set;
        }

        public List<TileGap> TileGaps
        {
            get;
            set;
        }

        public Color GapColor
        {
            get;
            set;
        }

        public bool IsDirty
        {
            get;
            set;
        }

        public MatData MatData
        {
            get
            {
                return m_matData;
            }
            set
            {
                m_matData = value;
            }
        }

        /// <summary>
        /// Builds a rectangle around V2Pos, grown by fExt on each side. With a non-zero angle the
        /// center is first mapped through TransferOfAxis, and the corners are mapped back with the
        /// negated angle. The first result is cached and returned on later calls whatever their
        /// arguments. Example, angle 0, V2Pos (0,0), V2Center (1,2), fExt 0.1: x spans -1.1 to 1.1
        /// and y spans -2.1 to 2.1.
        /// </summary>
        public List<Vector2> GetBoundBox(float fCoorRotAngle, float fExt = 0.1f)
        {
            if (m_BoundBox == null)
            {
                m_BoundBox = new List<Vector2>();
                Vector2 fBoundBoxCenter = this.V2Pos;
                if (fCoorRotAngle != 0.0f)
                {
                    List<Vector2> tempList = new List<Vector2>();
                    tempList.Add(fBoundBoxCenter);
                    fBoundBoxCenter = CGMath.TransferOfAxis(tempList, fCoorRotAngle)[0];
                }
                Vector2 halfSize = this.V2Center;
                Vector2 leftBot = new Vector2(fBoundBoxCenter.x - halfSize.x - fExt, fBoundBoxCenter.y + halfSize.y + fExt);
                Vector2 rightBot = new Vector2(fBoundBoxCenter.x + halfSize.x + fExt, leftBot.y);
                Vector2 leftTop = new Vector2(leftBot.x, fBoundBoxCenter.y - halfSize.y - fExt);
                Vector2 rightTop = new Vector2(rightBot.x, leftTop.y);
                List<Vector2> tempPolygon = new List<Vector2> { leftBot, rightBot, rightTop, leftTop };
                if (fCoorRotAngle != 0.0f)
                    tempPolygon = CGMath.TransferOfAxis(tempPolygon, -fCoorRotAngle);
                m_BoundBox = tempPolygon;
            }
            return m_BoundBox;
        }

        /// <summary>
        /// Position, center, material data and gap color carry over as they are, while pieces and
        /// gaps are copied through their own Copy. The Unity object and the cached bound box are
        /// not carried over.
        /// </summary>
        public Tile Copy()
        {
            Tile tile = new Tile();
            tile.V2Pos = this.V2Pos;
            tile.V2Center = this.V2Center;
            tile.MatData = this.MatData;
            tile.GapColor = this.GapColor;
            if (TileComposes != null)
            {
                tile.TileComposes = new List<TileCompose>();
                for (int i = 0; i < TileComposes.Count; i++)
                 {
                    tile.TileComposes.Add(TileComposes[i].Copy());
                }
            }

            if (TileGaps != null)
            {
                tile.TileGaps = new List<TileGap>();
                for (int i = 0; i < TileGaps.Count; i++)
                {
                    tile.TileGaps.Add(TileGaps[i].Copy());
                }
            }
            return tile;
        }

        /// <summary>
        /// Trims pieces and gaps to the boundary with the given GPC operation, intersection by
        /// default, working on world shapes. Returns false and empties the gap list if no piece
        /// survives. Both lists must be non-null.
        /// </summary>
        public Boolean ClipInPolygon(List<Vector2> polygonVertices, GpcOperation clipOpe = GpcOperation.GPC_INT)
        {
            Polygon clippedPoly = null;
            Polygon polygonToClip = new Polygon();
            polygonToClip.AddContour(new VertexList(polygonVertices.ToArray()), false);
            for (int i = 0; i < TileComposes.Count; i++)
            {
                Polygon buildNewPolygon = new Polygon();
                clippedPoly = TileComposes[i].WorldPoly.Copy();
                clippedPoly = clippedPoly.Clip(clipOpe, polygonToClip);

                if (clippedPoly.Contour == null || clippedPoly.Contour.Length == 0 || clippedPoly.NofNoHoleContour == 0)
                {
                    // After the removal, i is stepped back so the piece that moved into slot i is
                    // not skipped.
                    TileComposes[i].DeleteMe();
                    TileComposes.RemoveAt(i);
                    i--;
                    continue;
                }
                int nCount = clippedPoly.NofNoHoleContour;
                for (int j = 0; j < nCount; j++)
                {
                    // The first outer contour stays on this piece, and each further one becomes an
                    // appended copy, which this loop reaches and clips again later. Each part
                    // receives every hole of the clip result.
                    if (j == 0)
                    {
                        buildNewPolygon.AddContour(new VertexList(clippedPoly.GetContourNotHole(j)), false);
                        int nHoleCount = clippedPoly.NofHoleContour;
                        if (nHoleCount != 0)
                        {
                            for (int k = 0; k < nHoleCount; k++)
                            {
                                buildNewPolygon.AddContour(new VertexList(clippedPoly.GetContourHole(k)), true);
                            }
                        }
                        TileComposes[i].WorldPoly = buildNewPolygon;
                    }
                    else
                    {
                        Polygon buildPolygon = new Polygon();
                        // 需要重新拷贝已渲染的对象
                        TileCompose newTiCom = TileComposes[i].Copy();
                        buildPolygon.AddContour(new VertexList(clippedPoly.GetContourNotHole(j)), false);
                        int nHoleCount = clippedPoly.NofHoleContour;
                        if (nHoleCount != 0)
                        {
                            for (int k = 0; k < nHoleCount; k++)
                            {
                                buildPolygon.AddContour(new VertexList(clippedPoly.GetContourHole(k)), true);
                            }
                        }
                        newTiCom.WorldPoly = buildPolygon;
                        TileComposes.Add(newTiCom);
                    }
                }
            }

            if (TileComposes.Count == 0)
            {
                TileGaps.Clear();
                return false;
            }

            for (int i = 0; i < TileGaps.Count; i++)
            {
                clippedPoly = new Polygon();
                // This is a fresh copy, so clearing it below leaves the gap unchanged until
                // UpdateW2LVertexs stores it.
                List<Vector2> tilegapWorldVertexs = TileGaps[i].WorldVertexs;
                clippedPoly.AddContour(new VertexList(tilegapWorldVertexs.ToArray()), false);
                clippedPoly = clippedPoly.Clip(clipOpe, polygonToClip);

                if (clippedPoly.Contour == null || clippedPoly.Contour.Length == 0)
                {
                    TileGaps[i].DeleteMe();
                    TileGaps.RemoveAt(i);
                    i--;
                    continue;
                }
                tilegapWorldVertexs.Clear();
                tilegapWorldVertexs.AddRange(clippedPoly.GetContourNotHole(0));

                // 这里如果第一个contour有洞(第一个contour是外轮廓), 那么会挖去外轮廓变为空洞
                // 所以对于多个轮廓，需要把p.ContourIsHole只为false的轮廓取出
                if (clippedPoly.NofNoHoleContour > 1)
                {
                    for (int k = 1; k < clippedPoly.NofContours; k++)
                    {
                        if (!clippedPoly.ContourIsHole[k])
                        {
                            // The copy is made before the original is updated, so split parts keep
                            // its offset and material.
                            TileGap newComp = TileGaps[i].Copy();
                            List<Vector2> newTilegapWoldV = new List<Vector2>();
                            newTilegapWoldV.AddRange(clippedPoly.GetContour(k));
                            newComp.UpdateW2LVertexs(newTilegapWoldV);
                            TileGaps.Add(newComp);
                        }
                    }
                }
                TileGaps[i].UpdateW2LVertexs(tilegapWorldVertexs);
            }
            return true;
        }

        /// <summary>
        /// Sets every offset to vPos minus V2Center, replacing the old one. Example: V2Center (1,1)
        /// and vPos (5,3) give offset (4,2), which puts local (1,1) at world (5,3).
        /// </summary>
        public void SetPosition(Vector2 vPos)
        {
            V2Pos = vPos;
            Vector2 vDirec = vPos - V2Center;
            if (TileComposes != null)
            {
                for (int i = 0; i < TileComposes.Count; i++)
                {
                    TileComposes[i].SetOffset(vDirec);
                }
            }

            if (TileGaps != null)
            {
                for (int i = 0; i < TileGaps.Count; i++)
                {
                    TileGaps[i].SetL2WOffset(vDirec);
                }
            }
        }

        /// <summary>
        /// Afterwards both lists are null, so methods that index them without a null check cannot
        /// run on this tile.
        /// </summary>
        public void DeleteMe()
        {
            if (TileComposes != null)
            {
                for (int i = 0; i < TileComposes.Count; i++)
                {
                    TileComposes[i].DeleteMe();
                }
            }
            if (TileGaps != null)
            {
                for (int i = 0; i < TileGaps.Count; i++)
                {
                    TileGaps[i].DeleteMe();
                }
            }
            GameObject.DestroyImmediate(U3DObject);

            TileComposes = null;
            TileGaps = null;
        }

        /// <summary>
        /// pId only names the shared gap material, and an empty one is replaced by a new GUID.
        /// </summary>
        public GameObject Build3D(string pId)
        {
            if(string.IsNullOrEmpty(pId))
            {
                pId = System.Guid.NewGuid().ToString();
            }

            U3DObject = new GameObject();
            U3DObject.name = "Tile";
            // The order matters: SetParent keeps each child's world origin, so its local position
            // becomes minus V2Center. Moving the parent to V2Pos below then shifts the children by
            // V2Pos minus V2Center, which is the SetPosition offset. Example: center (1,1) and pos
            // (5,3) put the children at (4,0,2).
            U3DObject.transform.position = new Vector3(V2Center.x, 0, V2Center.y);
            if (TileComposes != null)
            {
                for (int i = 0; i < TileComposes.Count; i++)
                {
                   // Requires MatData to be set and MatIdx to fall within its MatInfos.
                   TileComposes[i].Mat = this.MatData.MatInfos[TileComposes[i].MatIdx].Material.material;
                   GameObject rendererOb = TileComposes[i].Build3D(Guid.NewGuid().ToString());
                   rendererOb.transform.SetParent(U3DObject.transform);
                }
            }
            if (TileGaps != null)
            {
                // One instantiated material, tinted GapColor, is shared by all gaps of this tile.
                Material GapMat = GameObject.Instantiate(MinoLix.Game.DefaultProperty.GAP_MATERIAL.material);
                GapMat.name = "GapMaterial-" + pId;
                GapMat.color = GapColor;
                for (int i = 0; i < TileGaps.Count; i++)
                {
                    TileGaps[i].Mat = GapMat;
                    GameObject rendererOb = TileGaps[i].Build3D(Guid.NewGuid().ToString());
                    rendererOb.transform.SetParent(U3DObject.transform);
                }
            }
            U3DObject.transform.position = new Vector3(V2Pos.x, 0, V2Pos.y);
            return U3DObject;
        }

        /// <summary>
        /// Only the tile's own object is replaced, by a clone placed at V2Pos; pieces and gaps keep
        /// their object references.
        /// </summary>
        public GameObject Clone3D(GameObject template)
        {
            U3DObject = GameObject.Instantiate(template);
            U3DObject.transform.position = new Vector3(V2Pos.x, 0, V2Pos.y);
            return U3DObject;
        }

        /// <summary>
        /// Rotates each piece and gap about V2Center through their local shapes, and world shapes
        /// follow from their current offsets.
        /// </summary>
        public void Rotate(float angle)
        {
            if(TileComposes != null)
            {
                for(int i = 0; i < TileComposes.Count; i++)
                {
                    TileComposes[i].Rotate(angle, V2Center);
                }
            }

            if (TileGaps != null)
            {
                for (int i = 0; i < TileGaps.Count; i++)
                {
                    TileGaps[i].Rotate(angle, V2Center);
                }
            }
        }

        /// <summary>
        /// Offsets are recomputed from V2Center, not accumulated.
        /// </summary>
        public void PostionAmend(Vector2 vector)
        {
            V2Pos += vector;
            this.SetPosition(V2Pos);
        }
    }
}
