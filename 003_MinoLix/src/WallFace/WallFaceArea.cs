/*
 * Manages one tiled patch of wall surface: its outline polygon with holes, the tile and layout
 * settings, and the TileZone and scene object built from them. Tile data is applied by clearing
 * the old zone, creating a new one from the outline, cutting the holes out of it and handing it to
 * TileMgr. Material changes load asynchronously, and the callbacks trigger that refresh. The scene
 * object is built separately and then turned upright against the base segment. On save, the
 * polygon is written to XML, while the tile data goes to TileDataManager under a fresh guid that
 * is read back on load.
 */
using System;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.GPCWrapper;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using MinoLix.DataMgr;
using MinoLix.Core;
using MinoLix.TileSpace;
using MinoLix.Game;
using System.Collections;
using MinoLix.Game.States;
using MinoLix.Game.State;




namespace MinoLix.WallFace
{
	/// <summary>
	/// Flat 2D tile layout on the wall plane, tied to the wall by BaseSeg; m_InnerPoly (from
	/// BaseArea) holds the outline and holes used for tiling and saving.
	/// </summary>
	public class WallFaceArea : BaseArea
	{
		public Segment2D BaseSeg
		{
			get;
			private set;
		}


		public TileData TileData
		{
			get;
			set;
		}

		public TileZone TileZone
		{
			get;
			set;
		}

		public LayoutData LayoutData
		{
			get;
			set;
		} = new LayoutData();

		/// <summary>
		/// Counts async material loads that have finished. The zone is refreshed only once this
		/// reaches the number of MatInfos with a loadable guid, then it resets to 0.
		/// </summary>
		int m_AutoChangeMatCnt = 0;//Automatically changed the material of the counter

		public WallFaceArea(Segment2D baseSeg)
		{
			BaseSeg = baseSeg;
			 
		}

		/// <summary>
		/// Both TileData and LayoutData are needed by TileMgr.CreateTileZone; RefreshTileZone and
		/// SerializeOutTileDataPack both check this first.
		/// </summary>
		public bool CanCreateTileZone
		{
			get
			{
				if (TileData != null&& LayoutData!=null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Set by SerializeIn when loading outside temp XML. It is consumed once in
		/// ChangeTileMaterialPure, so the scene object is built after all materials finish loading.
		/// </summary>
		public bool AutoCreateObjInLoadHpack
		{
			get;set;
		}

		public AreaAlignment Alignment
		{
			get
			{
				return LayoutData.Alignment;
			}
			set
			{
				LayoutData.Alignment = value;
			}
		}

		public float RotateAngle
		{
			get
			{
				return LayoutData.RotationAngle;
			}
			set
			{
				LayoutData.RotationAngle = value;
			}

		}
		/// <summary>
		/// Reads TileData directly, so TileData must be set; GetFacePlane uses it as the offset of
		/// the face from the wall line.
		/// </summary>
		public float Thickness
		{
			get
			{
				return TileData.SideData.Height;
			}
			set
			{
				TileData.SideData.Height = value;
			}
		}

		public Color GapColor
		{
			get
			{
				return TileData.GapData.Color;
			}
			set
			{
				TileData.GapData.Color = value;
			}
		}

		public float GapWidth
		{
			get
			{
				return TileData.GapData.Width;
			}
			set
			{
				TileData.GapData.Width = value;
			}
		}

		public Vector2 Offset
		{
			get
			{
				return LayoutData.Offset;
			}
			set
			{
				LayoutData.Offset = value;
			}

		}

		public float UScale
		{
			get
			{
				return TileData.XScale;
			}
			set
			{
				TileData.XScale = value;
			}
		}

		public float VScale
		{
			get
			{
				return TileData.YScale;
			}
			set
			{
				TileData.YScale = value;
			}
		}
		/// <summary>
		/// Stores a copy, so later edits to the caller's polygon do not reach this area. Every
		/// contour is forced counter-clockwise.
		/// </summary>
		public void SetInnerPolygon(MinoLix.GPCWrapper.Polygon polygon)
		{
			// Any contour that IsPolygonInClockOrder reports as not clockwise is reversed and
			// written back, so every stored contour passes that test.
			m_InnerPoly = polygon.Copy();

			for (int i = 0; i < m_InnerPoly.NofContours; i++)
			{
				List<Vector2> contour = m_InnerPoly.Contour[i].ToPoints().ToList();
				if (!CGMath.IsPolygonInClockOrder(contour))//Keep hole contour is counter-clockwise
				{
					contour.Reverse();
					m_InnerPoly.Contour[i] = new VertexList(contour.ToArray());
				}
			}
		}

		/// <summary>
		/// Reverses the caller's list in place when it is clockwise.
		/// </summary>
		public void AddHoleContour(List<Vector2> holeContour)
		{
			// The same orientation test as SetInnerPolygon; m_InnerPoly must already exist, and
			// the contour is stored flagged as a hole.
			if (!CGMath.IsPolygonInClockOrder(holeContour))//Keep hole contour is counter-clockwise
			{
				holeContour.Reverse();
			}
			m_InnerPoly.AddContour(new VertexList(holeContour.ToArray()), true);
		}

		public Vector3 GetNormal()
		{
			return CGMath.Vector2ToVector3(BaseSeg.GetNormal());
		}

		

		/// <summary>
		/// Deletes through BaseArea first, then clears the tiles so no TileZone outlives the area.
		/// </summary>
		public override void DeleteMe()
		{
			base.DeleteMe();
			ClearTileZone();
		}

		public List<string> GetMatGuids()
		{
			List<string> res = new List<string>();
			if (TileZone != null)
			{
				res = TileData.MatData.GetGuids();
			}
			return res;
		}

		public void CreateTileZone()
		{
			TileZone = TSingleton<TileMgr>.Instance().CreateTileZone(GetInnerPoints(), TileData, LayoutData);
		}
		/// <summary>
		/// The old zone is cleared even when the new one cannot be built, so missing data leaves
		/// the area untiled rather than stale. Holes are clipped on the new zone before TileMgr
		/// takes it and rebuilds its structure.
		/// </summary>
		public void RefreshTileZone()
		{
			ClearTileZone();
			if (CanCreateTileZone)
			{
				CreateTileZone();
				ClipTileZoneHole();
				TSingleton<TileMgr>.Instance().SetTileZone(TileZone);
				TSingleton<TileMgr>.Instance().RebuildTileZoneStructure();
			}
		}

		public void CopyTileZone(TileData tileData,LayoutData layoutData)
		{
			TileData = tileData;
			LayoutData = layoutData;
			// Triggers async loads for any missing material; each completed load refreshes the
			// zone again through its callback.
			if (!IsTileDataMaterialsVaild())
			{
				InitTileDataMats();
			}
			RefreshTileZone();
		}

		/// <summary>
		/// The clip dictionary is rebuilt on every refresh, so holes removed since the last refresh
		/// no longer cut tiles. Each hole contour becomes its own polygon subtracted with GPC_DIFF;
		/// with a single contour nothing is clipped.
		/// </summary>
		void ClipTileZoneHole()
		{
			TileZone.LayoutData.DicClipPolygon = new Dictionary<Polygon, GpcOperation>();
			if (m_InnerPoly.NofContours>1)
			{
				for (int i = 0; i < m_InnerPoly.NofContours; i++)
				{
					if (m_InnerPoly.ContourIsHole[i])
					{
						var ps = m_InnerPoly.GetContour(i);
						Polygon clipPoly = new Polygon();
						clipPoly.AddContour(new VertexList(ps));
						TileZone.LayoutData.DicClipPolygon.Add(clipPoly, GpcOperation.GPC_DIFF);
					}
				}
			}


		}
		public void RequestRebuildTileZoneObj()
		{
			if (TileZone!=null)
			{
				StartCoroutine(OnRebuildTileZoneObj());
			}
			
		}

		/// <summary>
		/// Polls once per frame until materials are ready, for at most 3 seconds of summed frame
		/// time (about 180 frames at 60 fps); if they never load, it ends without building
		/// anything.
		/// </summary>
		IEnumerator OnRebuildTileZoneObj()
		{
			float limitTime = 3.0f;
			float timer = 0;
			while (timer<limitTime)
			{
				timer += Time.deltaTime;
				if (IsTileDataMaterialsVaild())
				{
					RebuildTileZoneObj();
					yield break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// An empty MatInfos list counts as valid. A single null or empty material makes the whole
		/// set invalid.
		/// </summary>
		public bool IsTileDataMaterialsVaild()
		{
			bool bVaild = true;
			var matInfos = TileData.MatData.MatInfos;
			for (int i = 0; i < matInfos.Count; i++)
			{
				var matInfo = matInfos[i];
				if (matInfo.Material == null || matInfo.Material.IsEmpty())
				{
					bVaild = false;
					break;
				}
			}
			return bVaild;
		}

		/// <summary>
		/// The wall placement and shadow change only happen when TileMgr actually produced a scene
		/// object.
		/// </summary>
		public void RebuildTileZoneObj()
		{
			TSingleton<TileMgr>.Instance().SetTileZone(TileZone);
			TSingleton<TileMgr>.Instance().RebuildTileZoneU3DObj(this);
			if (TileZone.U3DObject!=null)
			{
				TurnTileZoneObjToWall();
				TileZone.CastShadow(false);
			}
		}

		void CloseCollider()
		{
			var colliders = TileZone.U3DObject.GetComponentsInChildren<MeshCollider>();
			foreach (var c in colliders)
			{
				c.enabled = false;
			}
		}

		/// <summary>
		/// Moves the built object to BaseSeg.Start at the floor's start height (0 when the top
		/// owner is not a Floor). It then rotates the flat layout so its X axis follows the
		/// segment, and rotates it -90° about that axis to stand it on the wall.
		/// </summary>
		void TurnTileZoneObjToWall()
		{
			float height = 0;

			var floor = this.GetTopOwner() as Floor;
			if (floor != null)
			{
				height = floor.GetStartHeight();
			}
			Vector3 targetPos = CGMath.Vector2ToVector3(BaseSeg.Start, height);
			Vector3 objPos = TileZone.U3DObject.transform.localPosition;
			TileZone.U3DObject.transform.position = targetPos;

			Vector3 targetForward = CGMath.Vector2ToVector3(BaseSeg.Direction()).normalized;

			Quaternion qua1 = Quaternion.FromToRotation(Vector3.right, targetForward);
			Quaternion qua2 = Quaternion.AngleAxis(-90, targetForward);

			Matrix4x4 mat1 = new Matrix4x4();
			mat1.SetTRS(Vector3.zero, qua1, Vector3.one);

			Matrix4x4 mat2 = new Matrix4x4();
			mat2.SetTRS(Vector3.zero, qua2, Vector3.one);

			// The object's original local offset is rotated in the same order as the object
			// itself, qua1 first and then qua2, so it stays in the same place relative to the
			// tiles after turning.
			objPos = mat2.MultiplyPoint(mat1.MultiplyPoint(objPos));
			TileZone.U3DObject.transform.rotation = qua2 * qua1 * TileZone.U3DObject.transform.rotation;
			TileZone.U3DObject.transform.position = TileZone.U3DObject.transform.position + objPos;
		}

		/// <summary>
		/// index must be a valid position in MatInfos. The MatInfo is updated right away, but the
		/// zone is only rebuilt from the load callback once every pending load has finished.
		/// </summary>
		public bool ChangeTileMaterial(EmMaterial mat, int index)
		{
			if (mat == null)
			{
				Debug.LogError("[Area.ChangeMaterial] can't change material. because of mat or tilezone is null");
				return false;
			}

			MatData.MatInfo matInfo = TileData.MatData.MatInfos[index];
			matInfo.Guid = mat.AssetID;
			matInfo.Material = mat;

			TSingleton<MaterialManager>.Instance().AsyncLoadMaterial(mat, this,ChangeTileMaterialPure,index);
		
			return true;
		}

		/// <summary>
		/// Only loadable materials count toward the threshold. For example, with guid lengths 36,
		/// 36 and 0, the threshold is 2, so the second successful load refreshes the zone and
		/// resets the counter. A load that comes back empty returns before counting, so the refresh
		/// waits.
		/// </summary>
		protected void ChangeTileMaterialPure(EmMaterial mat, object data)
		{
			if (mat.IsEmpty())
			{
				Debug.LogError("[Area.ChangeMaterial] can't change tilezone's material, because of material is empty or default!");
				return;
			}

			m_AutoChangeMatCnt++;
			if (m_AutoChangeMatCnt>=TileData.MatData.MatInfos.Count(m => m.Guid.Length >= 5))
			{
				RefreshTileZone();
				if (AutoCreateObjInLoadHpack)
				{
					RequestRebuildTileZoneObj();
					AutoCreateObjInLoadHpack = false;
				}
				m_AutoChangeMatCnt = 0;
			}		
		}
		//Turn off the original tileZone when changing the map during the editing state
		public bool ChangeTileDataMaterial(EmMaterial mat, int index)
		{
			if (mat == null || TileZone == null)
			{
				Debug.LogError("[Area.ChangeMaterial] can't change material. because of mat or tilezone is null");
				return false;
			}

			MatData.MatInfo matInfo = TileData.MatData.MatInfos[index];
			MatData.MatInfo newMatInfo = new MatData.MatInfo()
			{
				Material = matInfo.Material,
				Guid = mat.AssetID,
			};
			TileData.MatData.MatInfos[index] = newMatInfo;
			TSingleton<MaterialManager>.Instance().AsyncLoadMaterial(mat, this, ChangeTileDataMaterialPure, index);

			return true;
		}

		/// <summary>
		/// data is the index passed to AsyncLoadMaterial. Unlike ChangeTileMaterialPure, every
		/// successful load refreshes the zone immediately, with no counter.
		/// </summary>
		protected void ChangeTileDataMaterialPure(EmMaterial mat, object data)
		{
			if (mat.IsEmpty())
			{
				Debug.LogError("[Area.ChangeMaterial] can't change tilezone's material, because of material is empty or default!");
				return;
			}
			int index = (int)data;
			MatData.MatInfo matInfo = TileData.MatData.MatInfos[index];
			matInfo.Guid = mat.AssetID;
			matInfo.Material = mat;

			RefreshTileZone();
		}

		public void ClearTileZone()
		{
			if (TileZone != null)
			{
				TileZone.ClearTiles();
				TileZone = null;
			}
		} 

		/// <summary>
		/// In the wall-face tool state, materials go through ChangeTileDataMaterial, which
		/// refreshes on each load and needs an existing zone. Otherwise they go through
		/// ChangeTileMaterial, which refreshes once all loads are done. Entries whose guid is
		/// shorter than 5 characters are skipped.
		/// </summary>
		public void InitTileDataMats()
		{
			var curState = TSingleton<StateManager>.Instance().GetCurState();
			bool bChangeEditStateMat = (curState as WallFaceToolEnterState)==null? false:true;

			var matInfos = TileData.MatData.MatInfos;
			for (int i = 0; i < matInfos.Count; i++)
			{
				if (matInfos[i].Guid.Length >= 5)
				{
					var mat = new EmMaterial(matInfos[i].Guid);
					if (bChangeEditStateMat)
					{
						ChangeTileDataMaterial(mat,i);
					}
					else
					{
						ChangeTileMaterial(mat, i);
					}
				}
			}
		}

		
		public override void SerializeOut(XmlDocument doc, XmlNode parent)
		{
			XmlNode newroomNode = doc.CreateNode(XmlNodeType.Element, "WallFaceArea", null);
			parent.AppendChild(newroomNode);

			SerializeOutPolygon(doc, newroomNode);
			SerializeOutTileDataPack(doc,newroomNode);
		}	
		/// <summary>
		/// Polygon data is always read; tile data is skipped for 2D houses, which leaves TileData
		/// null and the area without a zone.
		/// </summary>
		public override bool SerializeIn(XmlDocument doc, XmlNode areaNode)
		{
			if (!TSingleton<WallFaceOperation>.Instance().IsTempXml)//Want to rebuiled ztone in hpaint
			{
				AutoCreateObjInLoadHpack = true;
			}

			SerializeInPolygon(doc, areaNode);
			if (TSingleton<House>.Instance().GetHouseType() != HouseType.e_2DType)
			{
				SerializeInTileDataPack(doc, areaNode);
			}

			return true;
		}

		/// <summary>
		/// Only the guid is written into the XML. Copies of the tile and layout data are handed to
		/// TileDataManager under that guid, and each save generates a new guid.
		/// </summary>
		void SerializeOutTileDataPack(XmlDocument doc, XmlNode parent)
		{
			if (CanCreateTileZone)
			{
				string guid = System.Guid.NewGuid().ToString();
				XmlWrapper.CreateNode(doc, parent, "TileDataPackGuid", guid);
				TileDataPack tildDataPack = new TileDataPack()
				{
					TileData = TileData.Copy(),
					LayoutData = LayoutData.Copy(),
				};
				TSingleton<TileDataManager>.Instance().AddSaveTileDataPack(guid, tildDataPack);
			}
		}

		/// <summary>
		/// Non-hole contours are written under OuterPoly and hole contours under HolePoly, each as
		/// a VertexList of point nodes in stored order.
		/// </summary>
		void SerializeOutPolygon(XmlDocument doc, XmlNode parent)
		{
			XmlNode polyNode = doc.CreateNode(XmlNodeType.Element, "Polygon", null);
			parent.AppendChild(polyNode);

			XmlNode outerPolyNode = doc.CreateNode(XmlNodeType.Element, "OuterPoly", null);
			polyNode.AppendChild(outerPolyNode);

			XmlNode holePolyNode = doc.CreateNode(XmlNodeType.Element, "HolePoly", null);
			polyNode.AppendChild(holePolyNode);

			for (int i = 0; i < m_InnerPoly.NofContours; i++)
			{
				bool bHole = m_InnerPoly.ContourIsHole[i];
				XmlNode vertexListNode = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
				if (bHole)
				{
					holePolyNode.AppendChild(vertexListNode);
				}
				else
				{
					outerPolyNode.AppendChild(vertexListNode);
				}
				Vector2[] pts = m_InnerPoly.GetContour(i);
				for (int j = 0; j < pts.Length; j++)
				{
					XmlWrapper.CreateVector2Node(doc, vertexListNode, "point", pts[j]);
				}
			}
		}
		void SerializeInTileDataPack(XmlDocument doc, XmlNode parent)
		{
			string guid = XmlWrapper.GetNodeValue(parent, "TileDataPackGuid");
			if (!string.IsNullOrEmpty(guid))
			{
				TileDataPack tildDataPack = TSingleton<TileDataManager>.Instance().GetTileDataPack(guid);
				if (tildDataPack != null)
				{
					TileData = tildDataPack.TileData.Copy();
					LayoutData = tildDataPack.LayoutData.Copy();
					InitTileDataParamsDataType();
					// When all materials are already loaded, the zone is built immediately.
					// Otherwise the material loads are started, and the refresh (and, via
					// AutoCreateObjInLoadHpack, the object build) happens in their callbacks.
					if (IsTileDataMaterialsVaild())
					{
						RefreshTileZone();
						if (!TSingleton<WallFaceOperation>.Instance().IsTempXml)//Tempxml does not create tilezoneobj, unity scene object is destroyed
						{
							RebuildTileZoneObj();
						}
					}
					else
					{
						InitTileDataMats();
					}
				}

			}
		}

		void SerializeInPolygon(XmlDocument doc, XmlNode parent)
		{
			XmlNode polyNode = parent.SelectSingleNode("Polygon");
			List<Vector2> outerPts = new List<Vector2>();
			// Only the first VertexList under OuterPoly is read; it becomes contour 0, and every
			// HolePoly VertexList is added after it as a hole.
			XmlNodeList pointChildNodes = polyNode.SelectSingleNode("OuterPoly").
				SelectSingleNode("VertexList").SelectNodes("point");
			for (int i = 0; i < pointChildNodes.Count; i++)
			{
				Vector2 tmp = Vector2.zero;
				XmlWrapper.GetVector2(pointChildNodes[i], out tmp);
				outerPts.Add(tmp);
			}
			m_InnerPoly = new Polygon();
			m_InnerPoly.AddContour(new VertexList(outerPts.ToArray()));

			XmlNodeList holeVertexListNode = polyNode.SelectSingleNode("HolePoly").SelectNodes("VertexList");
			if (holeVertexListNode !=null)
			{
				for (int i = 0; i < holeVertexListNode.Count; i++)
				{
					List<Vector2> holePts = new List<Vector2>();
					pointChildNodes = holeVertexListNode[i].SelectNodes("point");
					for (int j = 0; j < pointChildNodes.Count; j++)
					{
						Vector2 tmp = Vector2.zero;
						XmlWrapper.GetVector2(pointChildNodes[j], out tmp);
						holePts.Add(tmp);
					}
					m_InnerPoly.AddContour(new VertexList(holePts.ToArray()),true);
				}
			}
		}

		/// <summary>
		/// Gives tile parameters a default type when the saved data has none.
		/// </summary>
		void InitTileDataParamsDataType()
		{
			if (string.IsNullOrEmpty(TileData.TileParamsData.Type))
			{
				TileData.TileParamsData.Type = "lianxuzhipu";
			}
		}

		/// <summary>
		/// The plane faces along the wall normal and passes through the base start pushed out by
		/// Thickness, the outer face of the tiles.
		/// </summary>
		public UnityEngine.Plane GetFacePlane()
		{
			var normal = GetNormal();
			var point = CGMath.Vector2ToVector3(BaseSeg.Start) + normal * (float)Thickness;

			return new UnityEngine.Plane(normal, point);
		}

		/// <summary>
		/// Does nothing without a zone; it logs when a zone exists but its scene object has not
		/// been built.
		/// </summary>
		public void SetTileZoneVisiable(bool bVisiable)
		{
			if (TileZone!=null)
			{
				if (TileZone.U3DObject!=null)
				{
					TileZone.U3DObject.SetActive(bVisiable);
				}
				else
				{
					Debug.LogError("WallFaceArea object is null!");
				}
			}
		}

	}
}
