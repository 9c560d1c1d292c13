using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.GPCWrapper;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// Lays a tile pattern over a square patch and maps it onto a square of the screen, for the
    /// small preview image of the tile editors. The patch spans PREVIEW_TILES tiles.
    /// </summary>
    public class TilePreviewOpe : TSingleton<TilePreviewOpe>
    {
        private const int PREVIEW_TILES = 3;

        /// <summary>
        /// vCenter is the centre of the screen square and fWidth its side in pixels.
        /// </summary>
        public void InitData(TileData tileData, Vector2 vCenter, float fWidth)
        {
            float fSide = Mathf.Max(tileData.XScale, tileData.YScale) * PREVIEW_TILES;
            Build(tileData, vCenter, fWidth, fSide);
        }

        /// <summary>
        /// A wave line band is fInitWidth wide; the patch is made wide enough to show it whole.
        /// </summary>
        public void InitWavelineData(TileData tileData, Vector2 vCenter, float fWidth, float fInitWidth)
        {
            float fSide = Mathf.Max(Mathf.Max(tileData.XScale, tileData.YScale) * PREVIEW_TILES, fInitWidth);
            Build(tileData, vCenter, fWidth, fSide);
        }

        public DrawData[] GetDrawDatas()
        {
            return m_DrawDatas;
        }

        private void Build(TileData tileData, Vector2 vCenter, float fWidth, float fSide)
        {
            // The views ask every frame; the layout is only redone when something changed.
            string strKey = tileData.GetHashCode() + "|" + tileData.XScale + "|" + tileData.YScale + "|" + vCenter + "|" + fWidth + "|" + fSide;
            if (m_DrawDatas != null && strKey == m_strKey && tileData == m_TileData)
            {
                return;
            }
            m_TileData = tileData;
            m_strKey = strKey;
            m_DrawDatas = null;
            if (fSide <= 0f || fWidth <= 0f)
            {
                return;
            }

            List<Vector2> lstZone = new List<Vector2>
            {
                new Vector2(0f, 0f), new Vector2(0f, fSide), new Vector2(fSide, fSide), new Vector2(fSide, 0f)
            };
            TileMgr tileMgr = TSingleton<TileMgr>.Instance();
            TileZone zone = tileMgr.CreateTileZone(lstZone, tileData, new LayoutData());
            tileMgr.RebuildTileZoneStructure();
            if (zone == null || zone.Tiles == null)
            {
                return;
            }

            // Tile space has y negated; the screen square is centred on vCenter and the drawer
            // negates y again.
            float fPixel = fWidth / fSide;
            Vector2 vHalf = new Vector2(fSide, fSide) * 0.5f;
            List<DrawData> lstData = new List<DrawData>();
            for (int i = 0; i < zone.Tiles.Count; i++)
            {
                List<TileCompose> composes = zone.Tiles[i].TileComposes;
                for (int j = 0; j < composes.Count; j++)
                {
                    Tristrip strip = composes[j].GetDrawData();
                    for (int k = 0; k < strip.NofStrips; k++)
                    {
                        Vector2[] pts = strip.Strip[k].ToPoints();
                        for (int n = 0; n < pts.Length; n++)
                        {
                            Vector2 vMeter = new Vector2(pts[n].x, -pts[n].y) - vHalf;
                            Vector2 vScreen = vCenter + vMeter * fPixel;
                            pts[n] = new Vector2(vScreen.x, -vScreen.y);
                        }
                        Tristrip piece = new Tristrip(new VertexList[] { new VertexList(pts) });
                        lstData.Add(new DrawData
                        {
                            Tristrip = piece,
                            MatIdx = composes[j].MatIdx,
                            UVs = composes[j].TwoDUVs[k]
                        });
                    }
                }
            }
            m_DrawDatas = lstData.ToArray();
        }

        private DrawData[] m_DrawDatas;
        private TileData m_TileData;
        private string m_strKey;
    }
}
