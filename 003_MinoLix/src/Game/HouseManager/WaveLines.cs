/*
 * Holds the wave line strips of a floor tile region as a list of Areas, split by Area.IsCorner
 * into corner pieces and straight strips, along with a pave style and a shared TileData. The scale
 * setters push texture scale onto those areas. Material changes recolour one group and then
 * refresh TileData.MatData through GetMatData. SerializeIn reads the strips and either copies
 * TileData from a stored pack or, when it has only a style id, fills TileData later in a coroutine
 * run on the SystemManager component. SerializeOut saves TileData under a new pack id each time.
 * TileArea holds an instance and uses GetAreas to cut out or join the strips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.DatabaseTableObj;
using MinoLix.FloorTile;
using MinoLix.Game.AreaOpe;
using MinoLix.TileSpace;

namespace MinoLix.Game.HouseManager
{ 
    public class WaveLines : ICoroutineHelper
    {
        /// <summary>
        /// Live list returned by GetAreas; Exist is true exactly when it holds an area.
        /// </summary>
        private List<Area> m_WaveLines = new List<Area>();
        private PaveStyle m_PaveStyle = PaveStyle.wujiaozhuan;
        private TileData m_tileData = new TileData();
        private TileStyleInfo m_StyleInfo = new TileStyleInfo();
        /// <summary>
        /// Empty until a pack id is read in SerializeIn or generated in SerializeOut.
        /// </summary>
        private string m_TileDataPackGuid = "";

        public string TileDataPackGuid { get { return this.m_TileDataPackGuid; } set { this.m_TileDataPackGuid = value; } }
        public TileStyleInfo StyleInfo
        {
            get { return this.m_StyleInfo; }
            set { this.m_StyleInfo = value; }
        }
        public TileData TileData
        {
            get
            {
                return this.m_tileData;
            }
            set
            {
                this.m_tileData = value;
            }
        }
        /// <summary>
        /// Setting it stores the value and sets VScale on straight strips only; corner pieces are
        /// left alone.
        /// </summary>
        public float XScale
        {
            get { return this.TileData.XScale; }
            set
            {
                this.TileData.XScale = value;
                List<Area> noCorners = GetNoCornerAreas();
                // Reduces to 1 / value: with InitLength 600 and value 2 it is (600 / 2) / 600 =
                // 0.5.
                float vscale = ((this.TileData.InitLength / value)*1.0f / ((this.TileData.InitLength*1.0f)));
                for (int i = 0; i < noCorners.Count; i++)
                {
                    noCorners[i].VScale = vscale;
                }
            }
        }
        /// <summary>
        /// Setting it also resets VScale on the corner pieces, which the XScale setter never sets.
        /// </summary>
        public float YScale
        {
            get { return this.TileData.YScale; }
            set
            {
                this.TileData.YScale = value;
                List<Area> noCorners = GetNoCornerAreas();
                for (int i = 0; i < noCorners.Count; i++)
                {
                    // Straight strips get UScale = 1 / value, e.g. scale 2 gives 0.5; corner
                    // pieces below use 1 / value on both axes.
                    noCorners[i].UScale = 1.0f / value;
                }

                List<Area> areas = GetCornerAreas();
                for (int i = 0; i < areas.Count; i++)
                {
                    areas[i].UScale = 1.0f / value;
                    areas[i].VScale = 1.0f / value;
                }
            }
        }
        public bool Exist
        {
            get { return m_WaveLines.Count > 0; }
        }

        /// <summary>
        /// Returns the internal list itself, so callers see later additions and clearing.
        /// </summary>
        public List<Area> GetAreas()
        {
            return m_WaveLines;
        }

        /// <summary>
        /// Sum of the strip areas, or 0 when there are none.
        /// </summary>
        public float GetAcreage()
        {
            if (m_WaveLines == null || m_WaveLines.Count == 0)
            {
                return 0;
            }
            float areacount = 0;
            for (int i = 0; i < m_WaveLines.Count; i++)
            {
                areacount += m_WaveLines[i].GetAcreage();
            }
            return areacount;
        }

        /// <summary>
        /// Both filters return new lists in the original order, so the first entry of each is the
        /// one GetMatData reads.
        /// </summary>
        public List<Area> GetCornerAreas()
        {
            List<Area> cornerAreas = new List<Area>();
            for (int i = 0; i < m_WaveLines.Count; i++)
            {
                if (m_WaveLines[i].IsCorner)
                {
                    cornerAreas.Add(m_WaveLines[i]);
                }
            }
            return cornerAreas;
        }

        public List<Area> GetNoCornerAreas()
        {
            List<Area> noCornerAreas = new List<Area>();
            for (int i = 0; i < m_WaveLines.Count; i++)
            {
                if (!m_WaveLines[i].IsCorner)
                {
                    noCornerAreas.Add(m_WaveLines[i]);
                }
            }
            return noCornerAreas;
        }

        public void ChangeCornerAreasMaterial(string matGuid)
        {
            List<Area> cornerAreas = GetCornerAreas();
            for (int i = 0; i < cornerAreas.Count; i++)
            {
                cornerAreas[i].ChangeMaterial(new EmMaterial(matGuid));
            }
            GetMatData();
        }

        /// <summary>
        /// Same as the corner version but for straight strips. Both rebuild MatData so that
        /// GetMatIdList reflects the change.
        /// </summary>
        public void ChangeNoCornerAreasMaterial(string matGuid)
        {
            List<Area> noCornerAreas = GetNoCornerAreas();
            for (int i = 0; i < noCornerAreas.Count; i++)
            {
                noCornerAreas[i].ChangeMaterial(new EmMaterial(matGuid));
            }
            GetMatData();
        }

        /// <summary>
        /// The owner is not set here; SerializeIn sets it before adding.
        /// </summary>
        public void AddWaveLine(Area area)
        {
            m_WaveLines.Add(area);
        }
 

        /// <summary>
        /// Deletes each area and empties the list, so Exist becomes false and PaveStyle then reads
        /// as wujiaozhuan.
        /// </summary>
        public void DeleteMe()
        {
            for (int i = 0; i < m_WaveLines.Count; i++)
            {
                m_WaveLines[i].DeleteMe();
            }
            m_WaveLines.Clear();
        }

        /// <summary>
        /// With no strips the getter reports wujiaozhuan whatever was stored, so an empty set is
        /// saved with that style.
        /// </summary>
        public PaveStyle PaveStyle
        {
            get
            {
                if (Exist)
                {
                    return m_PaveStyle;
                }
                return PaveStyle.wujiaozhuan;
            }
            set { m_PaveStyle = value; }
        }

        /// <summary>
        /// 修改面宽的贴图
        /// </summary>
        /// <param name="lstMatId"></param>
        public void ChangeMaterial(List<string> lstMatId )
        {
            // lstMatId is read by position. In wujiaozhuan only entry 0 is used, for straight
            // strips; otherwise entry 0 goes to corners and entry 1 to straight strips. Each group
            // is changed only when its first area does not already use that asset id.
            List<Area> noCornerAreas = GetNoCornerAreas();
            List<Area> cornerAreas = GetCornerAreas();

            if (m_PaveStyle == PaveStyle.wujiaozhuan)
            {
                if (!noCornerAreas[0].AreaMaterial.AssetID.Equals(lstMatId[0]))
                {
                    for (int i = 0; i < noCornerAreas.Count; i++)
                    {
                        noCornerAreas[i].ChangeMaterial(new EmMaterial(lstMatId[0]));
                    }
                }
            }
            else
            {
                if (cornerAreas.Count > 0 && !cornerAreas[0].AreaMaterial.AssetID.Equals(lstMatId[0]))
                {
                    for (int i = 0; i < cornerAreas.Count; i++)
                    {
                        cornerAreas[i].ChangeMaterial(new EmMaterial(lstMatId[0]));
                    }
                }
                if (!noCornerAreas[0].AreaMaterial.AssetID.Equals(lstMatId[1]))
                {
                    for (int i = 0; i < noCornerAreas.Count; i++)
                    {
                        noCornerAreas[i].ChangeMaterial(new EmMaterial(lstMatId[1]));
                    }
                }
            }
            // MatData is rebuilt after either path so it matches the new materials.
            GetMatData();
        }

        /// <summary>
        /// 获取面宽的材质信息
        /// </summary>
        /// <returns></returns>
        public MatData GetMatData()
        {
            // MatInfos is rebuilt from the first area of each group, since the material methods
            // apply one material per group. That gives one entry in wujiaozhuan and up to two in
            // youjiaozhuan, corner first. Any other style leaves MatData as it was.
            List<Area> noCornerAreas = GetNoCornerAreas();

            if (m_PaveStyle == PaveStyle.wujiaozhuan)
            {
                var matInfos = new List<MatData.MatInfo>();

                matInfos.Add(new MatData.MatInfo()
                {
                    Guid = noCornerAreas[0].AreaMaterial.AssetID,
                    Material = noCornerAreas[0].AreaMaterial
                });

                TileData.MatData.MatInfos = matInfos;
            }
            else if (m_PaveStyle == PaveStyle.youjiaozhuan)
            {
                List<Area> cornerAreas = GetCornerAreas();
                var matInfos = new List<MatData.MatInfo>();
                if (cornerAreas.Count > 0)
                {
                    matInfos.Add(new MatData.MatInfo()
                    {
                        Guid = cornerAreas[0].AreaMaterial.AssetID,
                        Material = cornerAreas[0].AreaMaterial
                    });
                }
                if (noCornerAreas.Count > 0)
                {
                    matInfos.Add(new MatData.MatInfo()
                    {
                        Guid = noCornerAreas[0].AreaMaterial.AssetID,
                        Material = noCornerAreas[0].AreaMaterial
                    });
                }
                TileData.MatData.MatInfos = matInfos;
            }
            return TileData.MatData;
        }

        public List<string> GetMatIdList()
        {
            List<string> guid = new List<string>();

            // MatData is built on demand when it has no material yet; entries with an empty Guid
            // are skipped.
            if (TileData != null)
            {
                if (!TileData.MatData.HasMat)
                {
                    GetMatData();
                }
                List<MatData.MatInfo> matinfos = TileData.MatData.MatInfos;
                for (int i = 0; i < matinfos.Count; i++)
                {
                    if (!string.IsNullOrEmpty(matinfos[i].Guid))
                    {
                        guid.Add(matinfos[i].Guid);
                    }
                }
            }
            return guid;
        }


        /// <summary>
        /// Owner becomes the owner of every loaded strip; TileArea passes its InnerArea.
        /// </summary>
        public bool SerializeIn(System.Xml.XmlDocument doc, System.Xml.XmlNode waveRoot, Area Owner)
        {
            string paveStyle = XmlWrapper.GetNodeValue(waveRoot, "PaveStyle");
            // A blank PaveStyle keeps the current value, and Enum.Parse throws on a name the enum
            // lacks.
            if (string.IsNullOrEmpty(paveStyle))
            {
                Debug.LogWarning("[Area.SerializeIn] Invalid PaveStyle!"); //Very old file version
            }
            else
            {
                PaveStyle = (PaveStyle)Enum.Parse(typeof(PaveStyle), paveStyle);
            }

            // Strips are added before the pack check below, so on a false return they are already
            // in the list for the caller to delete.
            var wavelineNodes = waveRoot.SelectNodes("WaveLine");
            if (wavelineNodes != null && wavelineNodes.Count > 0)
            {
                foreach (System.Xml.XmlNode node in wavelineNodes)
                {
                    Area wlArea = new Area();
                    wlArea.SerializeIn(doc, node);
                    wlArea.SetOwner(Owner);
                    this.AddWaveLine(wlArea);
                }
            }

            // A pack id takes priority, and its TileData is copied so edits here do not change the
            // stored pack. A missing pack makes the method return false.
            var tileDataPackGuid = XmlWrapper.GetNodeValue(waveRoot, "TileDataPackGuid");
            if (!string.IsNullOrEmpty(tileDataPackGuid))
            {
                this.TileDataPackGuid = tileDataPackGuid;
                var tileDataPack = TSingleton<TileDataManager>.Instance().GetTileDataPack(this.TileDataPackGuid);
                if (tileDataPack == null)
                {
                    return false;
                }
                this.TileData = tileDataPack.TileData.Copy();
            }
            else
            {
                // Without a pack id, a style id starts asynchronous setup of TileData, so TileData
                // may still be the default when this returns true.
                var styleId = XmlWrapper.GetNodeValue(waveRoot, "TileInfoId");
                if (!string.IsNullOrEmpty(styleId))
                {
                    this.StyleInfo.Guid = styleId;
                    this.StartCoroutine(TSingleton<AreaOperation>.Instance().InitializeWaveLineTileData(this, this.StyleInfo));
                }
            }

            return true;
        }

        public void SerializeOut(System.Xml.XmlDocument doc, System.Xml.XmlNode waveRoot)
        {
            XmlWrapper.CreateNode(doc, waveRoot, "PaveStyle", this.PaveStyle.ToString());
            // Each save makes a new pack id and registers a copy of TileData under it, which
            // SerializeIn later looks up. The copy keeps later edits out of the saved pack.
            if (this.TileData != null)
            {
                this.TileDataPackGuid = System.Guid.NewGuid().ToString();
                XmlWrapper.CreateNode(doc, waveRoot, "TileDataPackGuid", this.TileDataPackGuid);
                TSingleton<TileDataManager>.Instance().AddSaveTileDataPack(this.TileDataPackGuid, new TileDataPack()
                {
                    TileData = this.TileData.Copy(),
                    LayoutData = new LayoutData(),
                });
            }

            // One WaveLine node per strip, in list order, matching the nodes SerializeIn reads.
            for (int i = 0; i < m_WaveLines.Count; i++)
            {
                var wave = doc.CreateNode(System.Xml.XmlNodeType.Element, "WaveLine", null);
                m_WaveLines[i].SerializeOut(doc, wave);
                waveRoot.AppendChild(wave);
            }
        }

        /// <summary>
        /// Coroutines are handed to the SystemManager singleton component, so they run on it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return TSingletonComponent<SystemManager>.Instance().StartCoroutine(routine);
        }

    }
}
