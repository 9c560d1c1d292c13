/*
 * Drags a placed 3D object with the mouse and keeps it seated on floors, walls and ceilings.
 * OnMoveBegin casts a ray from the cursor, stores the hit and the offset between the grab point
 * and the object's position. OnMoving repeats the raycast each time it is called and works out a
 * target position. It then picks a floor, wall, ceiling or group adjust routine from the object's
 * placement type, and applies the resulting position and rotation. The adjust routines and the
 * floor wall-snapping helpers share m_HitResult, m_LastHitResult, m_vOriginalOffset and
 * m_LastMoveOn, so the calls must run as OnMoveBegin, then OnMoving repeatedly, then OnMoveEnd,
 * which attaches the object to the last support recorded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MinoLix;
using MinoLix.Core;
using MinoLix.Game.States;
using MinoLix.Game.selroRex;
using MinoLix.GPCWrapper;
using MinoLix.Game.HouseManager;
using MinoLix.CameraMgr;
using MinoLix.DropCeilings;
using MinoLix.Game.AreaOpe;

namespace MinoLix.Game
{
	/// <summary>
	/// Draggable spawned object; instances that are ObjectGroup skip wall snapping and always use
	/// the group adjust routine.
	/// </summary>
	public class MovableObject : Spawn3D
	{
		/// <summary>
		/// Vector from the cursor's surface hit to the object's position, taken when the drag
		/// starts so the object does not jump under the cursor; cleared to zero whenever dragging
		/// along the same plane cannot continue.
		/// </summary>
		protected Vector3 m_vOriginalOffset = Vector3.zero;

		/// <summary>
		/// Hit from the most recent raycast, overwritten by OnMoveBegin and by every OnMoving call
		/// that hits something.
		/// </summary>
		protected HitResult m_HitResult;

		/// <summary>
		/// Object the mover currently rests on; seeded from GetAttached at drag start, set by the
		/// adjust routines (null for structural surfaces such as wall polygons) and handed to
		/// TryAttach in OnMoveEnd.
		/// </summary>
		protected Spawn3D m_LastMoveOn;

		/// <summary>
		/// Previous hit, compared with m_HitResult in CanMoveOnPlane to tell whether the cursor is
		/// still on the same surface.
		/// </summary>
		protected HitResult m_LastHitResult;

		/// <summary>
		/// Returns false when the cursor ray hits nothing in CanHitLayers, so the drag only starts
		/// over a hittable surface; the ray is rebuilt from the mouse rather than taken from
		/// initRay.
		/// </summary>
		public override bool OnMoveBegin(Ray initRay, Vector3 vHit)
		{
            // Change notifications stay off for the whole drag and are switched back on in
            // OnMoveEnd.
            IsNotifyAction = false;

            m_LastMoveOn = this.GetAttached();
			
			Ray mouseRay = MinoLix.Core.TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay( Input.mousePosition);

			if (HitCheck.HSRaycast(mouseRay, out m_HitResult, CanHitLayers()))
			{
				m_LastHitResult = m_HitResult;
				m_vOriginalOffset = Vector3.zero;
				// Wall objects measure the offset from the ray hit because OnMoving adds it back
				// to each new ray hit; other types use the caller's vHit, e.g. position (2,1,0)
				// and vHit (1.5,0,0) give offset (0.5,1,0).
				if (GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
				{
                    m_vOriginalOffset = this.GetPosition() - m_HitResult.HitInfo.point;
				}
				else
				{
                    m_vOriginalOffset = this.GetPosition() - vHit ;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only when this call actually moved the object.
		/// </summary>
		public override bool OnMoving()
		{
			// Nothing happens while the mouse delta is within 1 of zero (as CGMath.IsZeroVector
			// judges it) or while Ctrl is held.
			if (CGMath.IsZeroVector( MinoLix.Core.TSingleton<InputController>.Instance().GetMouseMoveDelta(), 1f) ||
				MinoLix.Core.TSingleton<InputController>.Instance().OnCtrlKeyState)
			{
				return false;
			}

			Ray mouseRay = MinoLix.Core.TSingleton<CameraManager>.Instance().GetCamera().ScreenPointToRay( Input.mousePosition);
			if (HitCheck.HSRaycast(mouseRay, out m_HitResult, CanHitLayers()))
			{
				// Tops of walls are remembered as the last hit but never moved onto.
				if (m_HitResult.HitPolygon != null && m_HitResult.HitPolygon.PolyFlag == PolygonFlags.Wall_Top)
				{
					m_LastHitResult = m_HitResult;
					return false;
				}

				Vector3 vPos = m_HitResult.HitInfo.point;
				PlaceType type = GetSpawnInfo().GetPlaceType();
				if (type == PlaceType.Wall)
				{
					vPos = m_HitResult.HitInfo.point + m_vOriginalOffset;
				}
				else
				{
					bool canRecalculateOffset = false;
					// While the cursor stays on the same surface and that surface's reported
					// normal matches the ray's hit normal, the ray is intersected with a plane
					// through the grab point (position minus offset), and the offset is added
					// back, so the grabbed spot stays under the cursor.
					if( CanMoveOnPlane())
					{
						Vector3 vNormal = Vector3.zero;
						if (GetHitResultNormal(m_HitResult, out vNormal))
						{
							Vector3 hitNormal = m_HitResult.HitInfo.normal;
							if (CGMath.IsZeroVector(vNormal - hitNormal))
							{
								Vector3 pt = GetPosition() - m_vOriginalOffset;
								Vector3 v = Vector3.zero;
								// A positive return is taken as a usable intersection written into
								// v.
								if (CGMath.LinePlaneIntersect(mouseRay.origin, mouseRay.direction, new Plane(vNormal, pt), ref v) > 0)
								{
									vPos = v + m_vOriginalOffset;
									canRecalculateOffset = true;
								}
							}
						}
					}

					// Once cleared, the offset stays zero for the rest of the drag unless the
					// wall-snap branch below recomputes it.
					if (!canRecalculateOffset)
					{
						m_vOriginalOffset = Vector3.zero;
					}
				}

				m_LastHitResult = m_HitResult;
					
				// Moves of 0.001 or less are ignored, so tiny jitters do not reset position or
				// rotation.
				if (Vector3.Distance(vPos, GetPosition()) <= 0.001f)
				{
					return false;
				}
				
				//房配件贴墙吸对齐
				if (!(this is ObjectGroup) && TestAdjoinFloorObjToWall(m_HitResult, vPos))
				{
					// The snap test has already set the position, so the offset is rebuilt from it
					// and the support is cleared; the type-specific adjust routines are skipped
					// for this frame.
					m_vOriginalOffset = this.GetPosition() - m_HitResult.HitInfo.point;
					m_LastMoveOn = null;
					return true;
				}

				// bRet stays true for place types that match none of the branches, so such objects
				// move to vPos without adjustment.
				bool bRet = true;

				Quaternion newRot = GetRotation();

				// Holding Alt forces the group routine for any object, which also bypasses the
				// floor, wall and ceiling rules.
				if (this is ObjectGroup || MinoLix.Core.TSingleton<InputController>.Instance().OnAltKeyState)
				{
					bRet = AdjustObjectGroupLocation(m_HitResult, ref vPos, ref newRot);
				}
				else if ((type == PlaceType.Floor ||  
						type == PlaceType.FloorLand ) ||
						  type == PlaceType.AreaFloor)
				{
					bRet = AdjustFloorLocation(m_HitResult, ref vPos, ref newRot);
				}
				else if (type == PlaceType.Wall)
				{
					bRet = AdjustWallLocation(m_HitResult, ref vPos, ref newRot, mouseRay);
				}
				else if (type == PlaceType.Ceiling || 
						type == PlaceType.DropCeiling || 
						type == PlaceType.SimpleDropCeiling)
				{
					bRet = AdjustCeilingLocation(m_HitResult, ref vPos, ref newRot);
				}
	
				// When an adjust routine rejects the hit, the object stays where it was and
				// OnMoving returns false.
				if (bRet)
				{
					this.SetPosition(vPos);
					this.SetRotation(newRot);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The first kind of hit present in both results decides: same 3D object, same polygon
		/// flag, or same custom mesh. Polygons are compared only by flag, so two different floor
		/// polygons count as one surface.
		/// </summary>
		protected bool CanMoveOnPlane()
		{ 
			bool bRet = false;
			if( m_LastHitResult.HitObject3D != null && m_HitResult.HitObject3D != null)
			{
				bRet = m_LastHitResult.HitObject3D == m_HitResult.HitObject3D;
			}
			else
			{
				if( m_LastHitResult.HitPolygon != null && m_HitResult.HitPolygon != null)
				{
					bRet = m_LastHitResult.HitPolygon.PolyFlag == m_HitResult.HitPolygon.PolyFlag;
				}
				else
				{
					if( m_LastHitResult.HitCustomMesh != null && m_HitResult.HitCustomMesh != null)
					{
						bRet = m_LastHitResult.HitCustomMesh == m_HitResult.HitCustomMesh;
					}
				}
			}
			return bRet;
		}

		/// <summary>
		/// Polygons give their stored normal and fail if it is zero. Objects give a normal by
		/// placement type: up for floors, down for ceilings and drop ceilings, and the root's world
		/// forward for walls. Custom meshes give their own normal; any other hit fails.
		/// </summary>
		protected bool GetHitResultNormal(HitResult result, out Vector3 vNormal)
		{
			vNormal = Vector3.zero;
			if ( result.HitPolygon != null)
			{
				vNormal = result.HitPolygon.Normal;
				return vNormal != Vector3.zero;
			}

			if( result.HitObject3D!=null)
			{
				PlaceType type = result.HitObject3D.GetSpawnInfo().GetPlaceType();
				if (type == PlaceType.Floor)
				{
					vNormal = Vector3.up;
					return true;
				}
				else if (type == PlaceType.Ceiling || type == PlaceType.DropCeiling)
				{
					vNormal = Vector3.down;
					return true;
				}
				else if (type == PlaceType.Wall)
				{
					GameObject go = result.HitObject3D.GetRoot();
					if (go == null)
					{
						return false;
					}
					// MultiplyVector ignores translation and normalized removes scale, leaving a
					// unit facing direction.
					vNormal = go.transform.localToWorldMatrix.MultiplyVector(Vector3.forward).normalized;
					return true;
				}
			}
			else if( result.HitCustomMesh != null)
			{
				vNormal = result.HitCustomMesh.GetNormal();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Position and rotation are set again after notifications are re-enabled, so the final
		/// pose is reported. Attachment is skipped when the support is this object or is itself
		/// attached to this object; a null support is still passed to TryAttach.
		/// </summary>
		public override void OnMoveEnd()
		{
            IsNotifyAction = true;
			this.SetPosition(GetPosition ());
			this.SetRotation(this.GetRotation());

            if (m_LastMoveOn == null || m_LastMoveOn.GetAttached() != this)
            {
                if (m_LastMoveOn != this)
                {
                    TryAttach(m_LastMoveOn);
                }
            }
        }


		/// <summary>
		/// In the two top-view states the height is pinned to the spawn info's stored y, so
		/// dragging in plan moves only horizontally; it never rejects a hit.
		/// </summary>
		protected bool AdjustObjectGroupLocation(HitResult hit  , ref Vector3 vPos, ref Quaternion qRot)
		{
			if( ( MinoLix.Core.TSingleton<MinoLix.Game.State.StateManager>.Instance().GetCurState() is TopViewState) ||
				(MinoLix.Core.TSingleton<MinoLix.Game.State.StateManager>.Instance().GetCurState() is DropCeilingPreviewTopViewState))
			{
				float floorY = this.GetSpawnInfo().GetPosition().y;
				vPos.y = floorY;
			}
			return true;
		}

		/// <summary>
		/// Returns true when a polygon, 3D object or custom mesh was hit and handled, false
		/// otherwise. For wall polygons the object turns to the wall normal and is pushed out until
		/// its back sits on the wall.
		/// </summary>
		protected bool AdjustFloorLocation(HitResult hit, ref Vector3 vPos, ref Quaternion qRot)
		{
			if (hit.HitObject3D == null)
			{
				if (hit.HitPolygon != null)
				{
					if (hit.HitPolygon.PolyFlag == PolygonFlags.Wall || hit.HitPolygon.PolyFlag == PolygonFlags.OuterWall)
					{
						Vector3 normal = hit.HitPolygon.Normal;
						RotateToVector(normal, ref qRot);
						Vector3 size = GetSpawnInfo().GetSize();
						float offset1 = hit.HitPolygon.Plane.GetDistanceToPoint(vPos);
						float offset2 = size.z * Mathf.Abs(GetAbsScale().z) * 0.5f;
						// offset1 is the point's signed distance from the wall plane and offset2
						// is half the scaled depth, e.g. depth 0.6 and a point on the plane give a
						// 0.3 push along the normal.
						Vector3 d = normal * (offset2 - offset1);
						vPos = vPos + d;

						Wall wall = hit.HitPolygon.ObjRelated as Wall;
						if (hit.HitPolygon.PolyFlag == PolygonFlags.Wall || hit.HitPolygon.PolyFlag == PolygonFlags.OuterWall)
						{
							Floor floor = hit.HitPolygon.ObjRelated.GetOwner<Floor>();
							// The height drops to the wall's floor level and, if the object
							// belongs to a room, is raised by that room's area.
							vPos.y = floor.GetStartHeight();

                            if (this.GetOwner<HouseManager.Room>() != null)
                            {
                                vPos = TSingleton<AreaOperation>.Instance().RaiseByArea(this.GetOwner<HouseManager.Room>(), vPos);
                            }
						}
						else
						{
							vPos.y = wall.GetOwner<Floor>().GetStartHeight();
						}

						// The result is ignored here; when it snaps, the helper itself sets the
						// rotation and position.
						TestAdjoinFloorObjToWall(hit, vPos);
					}
					else if (hit.HitPolygon.PolyFlag == PolygonFlags.Ceiling || hit.HitPolygon.PolyFlag == PolygonFlags.Wall_Top)
					{
						// Hits on a ceiling or wall top put the object on the start height of the
						// floor that owns that polygon.
						LogicObject obj = hit.HitPolygon.ObjRelated.GetTopOwner();
						if (obj is Floor)
						{
							vPos.y = (obj as Floor).GetStartHeight();
						}
					}
					else
					{
						// Area sides and outer ceilings are accepted with vPos and the support
						// left as they are.
						if( hit.HitPolygon.PolyFlag == PolygonFlags.Area_Side || hit.HitPolygon.PolyFlag == PolygonFlags.OuterCeiling)
						{
							return true;
						}

						LogicObject hitObj = hit.HitPolygon.ObjRelated;
						Floor floor = (hitObj is Floor) ? (hitObj as Floor) : (hitObj.GetTopOwner() as Floor);
						if (floor != null)
						{
							vPos.y = floor.GetStartHeight();
						}

						// Areas lift the object by their thickness, e.g. floor start 3.0 plus
						// Thinkness 0.1 gives 3.1.
						if (hitObj is Area)
						{
							Area area = hitObj as Area;
							vPos.y += area.Thinkness;
						}
					}

					m_LastMoveOn = null;
					return true;
				}
			}
			else
			{
				// Only upward-facing hits change the height. A ceiling object below drops the
				// height to the current floor; any other object becomes the support, and its
				// surface height is used.
				if (Vector3.Dot(hit.HitInfo.normal, Vector3.up) > 0.0f)
				{
					PlaceType type = hit.HitObject3D.GetSpawnInfo().GetPlaceType();
					if (type == PlaceType.Ceiling || type == PlaceType.DropCeiling)
					{
						Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
						vPos.y = floor.GetStartHeight();
					}
					else
					{
						vPos.y = hit.HitInfo.point.y;
						m_LastMoveOn = hit.HitObject3D;
					}
				}
				return true;
			}

			// Reached only when neither a 3D object nor a polygon was hit.
			if (hit.HitCustomMesh != null)
			{
				if( hit.HitCustomMesh.Owner is Area)
				{
					vPos.y = hit.HitInfo.point.y;
				}
				else if( hit.HitCustomMesh.Owner is WallFace.WallFaceArea)
				{
					// Wall face areas use the same flush-to-wall rule as wall polygons, but they
					// use the current floor's height.
					WallFace.WallFaceArea area = hit.HitCustomMesh.Owner as WallFace.WallFaceArea;
					Vector3 normal = area.GetNormal();
					RotateToVector(normal, ref qRot);
					Vector3 size = GetSpawnInfo().GetSize();
					float offset1 = area.GetFacePlane().GetDistanceToPoint(vPos);
					float offset2 = size.z * Mathf.Abs(GetAbsScale().z) * 0.5f;
					Vector3 d = normal * (offset2 - offset1);
					vPos = vPos + d;

					Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
					vPos.y = floor.GetStartHeight();
					vPos = TSingleton<AreaOperation>.Instance().RaiseByArea(this.GetOwner<HouseManager.Room>(), vPos);

					TestAdjoinFloorObjToWall(hit, vPos);
				}
				m_LastMoveOn = null;
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Places ceiling objects at floor start plus floor height minus any drop ceiling
		/// thickness, e.g. 0 + 2.8 - 0.2 gives 2.6. Returns false for hits it does not handle.
		/// </summary>
		protected bool AdjustCeilingLocation(HitResult hit, ref Vector3 vPos, ref Quaternion qRot)
		{
			if (hit.HitObject3D == null)
			{
				if (hit.HitPolygon != null)
				{
					PolygonFlags flag = hit.HitPolygon.PolyFlag;
					if( flag == PolygonFlags.Ceiling || flag == PolygonFlags.Floor || flag == PolygonFlags.Area_Top  || DropCeiling.CanMoveInDropCeiling(flag))
					{
						m_LastMoveOn = null;
						float offset = 0;
						LogicObject hitObj = hit.HitPolygon.ObjRelated;
						Floor floor = null;
						if (hitObj is Room)
						{
							floor = (hitObj as Room).GetOwner<Floor>();
						}
						else if (hitObj is Area)
						{
							TileArea areaTile = TSingleton<AreaOperation>.Instance().GetTile(hitObj as Area);
							Room areaRoom = (areaTile != null) ? areaTile.GetOwner<Room>() : null;
							if (areaRoom != null)
							{
								floor = areaRoom.GetOwner<Floor>();
							}
						}
                        else if (hitObj is DropCeiling || hitObj is SimpleDropCeiling)
						{
							floor = TSingleton<House>.Instance().GetCurrentFloor();
							DropCeiling dropCeiling = hitObj as DropCeiling;
							if( dropCeiling != null)
                                offset = dropCeiling.Thickness;
                            else
                            {
                                SimpleDropCeiling e = hitObj as SimpleDropCeiling;
                                // Indent polygons of a simple drop ceiling use BspMinThickness;
                                // all other polygons use the ceiling data's thickness.
                                if (flag != PolygonFlags.SC_Indent)
                                    offset = e.pCeilingData.Thickness;
                                else
                                    offset = e.BspMinThickness;
                            }
						}
						else
						{
							floor = TSingleton<House>.Instance().GetCurrentFloor();
						}

						if (floor != null)
						{
							vPos.y = floor.GetStartHeight() + floor.GetHeight() - offset;   //高度需减去吊顶的厚度
						}
						return true;
					}
					else if (hit.HitPolygon.PolyFlag == PolygonFlags.Wall_Top)
					{
						LogicObject obj = hit.HitPolygon.ObjRelated;
						if (obj!=null)
						{
							Floor floor = obj.GetOwner<Floor>();
							if( floor!=null)
							{
								vPos.y = floor.GetStartHeight() + floor.GetHeight();
							}
						}
						return true;
					}
					return false;
				}
			}
			else
			{
				// Hitting the current support again keeps vPos unchanged.
				if( m_LastMoveOn == hit.HitObject3D)
				{
					return true;
				}
					
				PlaceType type = hit.HitObject3D.GetSpawnInfo().GetPlaceType();
				if (type == PlaceType.Ceiling)
				{
					m_LastMoveOn = hit.HitObject3D;
					vPos.y = hit.HitInfo.point.y;
				}
				else if( type == PlaceType.DropCeiling)
				{
                    // An object that is itself a drop ceiling is refused on another drop ceiling.
                    if (this.GetSpawnInfo().GetPlaceType() == PlaceType.DropCeiling)    //type == PlaceType.DropCeiling 不能移动到主吊顶
                        return false;

					// Only a normal facing exactly downward makes the drop ceiling the support;
					// other faces keep vPos and still return true.
					if (Vector3.Dot(hit.HitInfo.normal, Vector3.down).Equals(1.0f))
					{
						m_LastMoveOn = hit.HitObject3D;
						vPos.y = hit.HitInfo.point.y;
					}
				}
				else 
				{
					// Any other object snaps the height to the ceiling of its room's floor, or to
					// the current floor's ceiling when it has no room.
					Room room = hit.HitObject3D.GetOwner<Room>();
					if (room != null)
					{
						Floor floor = room.GetOwner<Floor>();
						vPos.y = floor.GetStartHeight() + floor.GetHeight();
					}
					else
					{
						Floor floor = TSingleton<House>.Instance().GetCurrentFloor();
						vPos.y = floor.GetStartHeight() + floor.GetHeight();
					}
				}
				return true;
			}
			
			// Custom area meshes place the object at the ceiling of the room that owns the area's
			// tile.
			if( hit.HitCustomMesh != null && hit.HitCustomMesh.Owner is Area)
			{
				TileArea tile = TSingleton<AreaOperation>.Instance().GetTile( hit.HitCustomMesh.Owner as Area);
				if (tile!=null)
				{
					Room room = tile.GetOwner<Room>();
					if (room != null)
					{
						Floor floor = room.GetOwner<Floor>();
						vPos.y = floor.GetStartHeight() + floor.GetHeight();
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Wall polygons turn the object to the wall normal and move it onto the wall plane
		/// (offset2 is zero). The height is then clamped and the object is kept within the wall
		/// segment.
		/// </summary>
		protected bool AdjustWallLocation(HitResult hit, ref Vector3 vPos, ref Quaternion qRot, Ray ray)
		{
			if (hit.HitObject3D == null )
			{
				if (hit.HitPolygon != null)
				{
					if (hit.HitPolygon.PolyFlag == PolygonFlags.Wall || hit.HitPolygon.PolyFlag == PolygonFlags.OuterWall)
					{
						Vector3 normal = hit.HitPolygon.Normal;
						RotateToVector(normal, ref qRot);
						float offset1 = hit.HitPolygon.Plane.GetDistanceToPoint(vPos);
						float offset2 =  0;
						vPos = vPos + normal * (offset2 - offset1);
						Wall wall = hit.HitPolygon.ObjRelated as Wall;
						Floor floor = wall.GetOwner<Floor>(); 
                        float fHight = this.GetSpawnInfo().GetSize().y * this.GetSpawnInfo().GetAbsScale().y;
                        // The object's bottom is y minus its scaled height, e.g. floor start 0,
                        // height 0.5 and y 0.3 put the bottom below the floor, so y becomes 0.5; y
                        // is also capped at the wall top.
                        if (vPos.y - fHight  < floor.GetStartHeight())
                        {
                            vPos.y = floor.GetStartHeight() + fHight;
                        }
                        else if (vPos.y > floor.GetStartHeight() + wall.Height)
                        {
                            vPos.y = floor.GetStartHeight() + wall.Height;
                        }
						Segment2D seg = wall.GetSegment2D(CGMath.Vector3ToVector2(normal)); 
						AdjoinWallObjToWall(seg, ref vPos);	
						m_LastMoveOn = null;
						return true;
                    }
                    else
                    {
						//特殊园洞,墙洞对齐
						if (hit.HitPolygon.BrushFlag == BrushFlag.WallHole || hit.HitPolygon.PolyFlag == PolygonFlags.Flue)
						{
							RotateToVector(hit.HitPolygon.Normal, ref qRot);
							float offset1 = hit.HitPolygon.Plane.GetDistanceToPoint(vPos);
							float offset2 = 0;
							Vector3 distance = hit.HitPolygon.Normal.normalized * (offset2 - offset1);
							if (hit.HitPolygon.BrushFlag == BrushFlag.WallHole)
							{
								distance = -distance;
							}
							vPos = vPos + distance;

							m_LastMoveOn = null;
							return true;
						}
					}
					return false;
				}
			}
			else
			{
				if( hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.DoorAndWindow)
				{
					// Doors and windows turn the object to whichever face of the owning wall the
					// ray direction selects, and become the support.
					Wall wall = hit.HitObject3D.GetOwner<Wall>();
					if (wall != null)
					{
						Vector3 normal = wall.GetFaceNormal(ray.direction.normalized);
						RotateToVector(normal, ref qRot);
					}
					m_LastMoveOn = hit.HitObject3D;
				}
				else if( hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
				{
					if( hit.HitObject3D == null || null == hit.HitObject3D.GetRoot())
                        return false;
                    // A wall-type object becomes the support only when hit on its front, where the
                    // hit normal has a positive dot with the root's forward.
                    float angle = Vector3.Dot(hit.HitObject3D.GetRoot().transform.localToWorldMatrix.MultiplyVector(Vector3.forward).normalized, hit.HitInfo.normal);
                    if( angle > 0.0001f)
					{
						m_LastMoveOn = hit.HitObject3D;
					}
				}
				return true;
			}

			if (hit.HitCustomMesh != null)
			{
				if (hit.HitCustomMesh.Owner is WallFace.WallFaceArea)
				{
					WallFace.WallFaceArea area = hit.HitCustomMesh.Owner as WallFace.WallFaceArea;
					// Wall face areas turn the object, keep it inside the base segment, then move
					// it onto the face plane.
					RotateToVector(area.GetNormal(), ref qRot);

					AdjoinWallObjToWall( area.BaseSeg , ref vPos);

					float offset1 = area.GetFacePlane().GetDistanceToPoint(vPos);
					float offset2 = 0;
					vPos = vPos + area.GetNormal().normalized * (offset2 - offset1);


					m_LastMoveOn = null;
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// RotateTowards with a 360-degree limit always reaches the aim, so qRot ends as
		/// LookRotation(target); the incoming qRot is discarded.
		/// </summary>
		protected void RotateToVector(Vector3 target, ref Quaternion qRot)
		{
			Quaternion cur = Quaternion.LookRotation(GetRoot().transform.forward);
			Quaternion aim = Quaternion.LookRotation(target);
			qRot = Quaternion.RotateTowards(cur, aim, 360);
		}

		/// <summary>
		/// Snaps a floor object against the room's floor-outline edges that its footprint crosses.
		/// It needs Alt released, a Floor place type, a polygon or custom-mesh hit, and an owning
		/// room with a floor polygon. It collects up to two crossed edges, snaps to the first, and
		/// also to the second when both form a right-angled corner.
		/// </summary>
		protected bool TestAdjoinFloorObjToWall(HitResult hit , Vector3 vNewPosition)
		{
			if (TSingleton<InputController>.Instance().OnAltKeyState)      //按住Alt键不自动对齐
				return false;

			if (GetSpawnInfo().GetPlaceType() != PlaceType.Floor) 
            { 
                return false; 
            }
			
			if (hit.HitPolygon == null && hit.HitCustomMesh == null)
			{
                return false;
			}

			Room room = this.GetOwner<Room>();
			if (room == null)
			{
				return false;
			}

			Polygon floor = room.FloorPolygon;
			if (floor == null)
			{
				return false;
			}

			Vector2 vPos = CGMath.Vector3ToVector2(vNewPosition);
			List<Vector2> BoundPt = GetFloorObjBoundBox(vPos);
			if (BoundPt.Count != 4)
			{
				return false;
			}
			bool parallel = false;

			bool done = false;
			List< Segment2D > avaliableSegs = new List<Segment2D>();
			for( int i =0 ; i <floor.NofContours ; ++i)
			{
				bool isHole = floor.ContourIsHole[i];
				List<Vector2> floorPts = floor.GetContour(i).ToList();
				for (int j = 0; j < floorPts.Count; j++)
				{
					Segment2D seg = null;
					if (isHole)
					{
						// Hole contours are walked in reverse order, which flips the direction of
						// their edges and so the side their normals report.
						seg = new Segment2D(floorPts[(j + 1) % floorPts.Count], floorPts[j]);
					}
					else
					{
						seg = new Segment2D(floorPts[j], floorPts[(j + 1) % floorPts.Count]);
					}

					for( int k =0 ;k < BoundPt.Count ;++k)
					{
						Vector2 v = Vector2.zero;
						// A result of 0 is what this loop counts as the footprint edge crossing
						// the outline edge; one crossing is enough to take the edge.
						if (CGMath.SegmentsIntersection(seg.Start, seg.End, BoundPt[k], BoundPt[(k + 1) % BoundPt.Count], ref v) == 0)
						{
							if (!parallel)
							{
								Vector3 n1 = GetTransform().forward;
								Vector3 n2 = CGMath.Vector2ToVector3(seg.GetNormal(), 0.0f);
								// If the object's forward already equals the normal of any crossed
								// edge, rotation is left alone later.
								if (CGMath.IsZeroFloat(Vector3.Dot(n1, n2) - 1.0f))
								{
									parallel = true;
								}
							}

							avaliableSegs.Add(seg);
							break;
						}
					}
					
					// Scanning stops once two edges are found.
					if (avaliableSegs.Count >= 2)
					{
						done = true;
						break;
					}
				}

				if (done)
				{
					break;
				}
			}

			if (avaliableSegs.Count > 0 && avaliableSegs.Count <=2)
			{
				Segment2D seg = avaliableSegs[0];
				if (!parallel)
				{
					Quaternion q = Quaternion.identity;
					Vector3 d = CGMath.Vector2ToVector3(seg.GetNormal(), 0.0f);
					RotateToVector(d, ref q);
					this.SetRotation(q);
				}
				AdjoinFloorObjToWall(ref vNewPosition, seg);

				if (avaliableSegs.Count == 2)
				{
					// The second edge is used only when it joins the first at a shared endpoint
					// and is perpendicular to it.
					if ( CGMath.IsZeroVector2(seg.Start - avaliableSegs[1].End)  || 
						CGMath.IsZeroVector2(seg.End - avaliableSegs[1].Start) )
					{
						Vector2 v0 = seg.Direction();
						Vector2 v1 = avaliableSegs[1].Direction();
						if (CGMath.IsZeroFloat(Vector2.Dot(v0, v1)))
						{
							AdjoinFloorObjToWall(ref vNewPosition, avaliableSegs[1]);
						}
					}
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Projects the position onto the segment's line and checks whether both side edges, half
		/// the scaled width along the object's right, lie on the segment. If one does not, the
		/// object slides to the nearer end, e.g. segment x 0..4, width 1, projection 3.8 gives x
		/// 3.5. When it already fits, vPos is left unchanged rather than set to the projection.
		/// </summary>
		protected void AdjoinWallObjToWall(Segment2D seg, ref Vector3 vPos)
		{
			if (seg == null) { return; }
			Vector2 segDir = seg.Direction();
			Vector2 transVec = CGMath.Vector3ToVector2(vPos);
			transVec = CGMath.ProjectPointToLine(seg.Start, segDir, transVec);

			Vector2 distanceNoraml = CGMath.Vector3ToVector2(GetTransform().right).normalized;
			float x = GetSpawnInfo().GetSize().x;
			float scale = GetSpawnInfo().GetAbsScale().x;
			float offset = x * scale * 0.5f;
			Vector2 edge0 = transVec - distanceNoraml * offset;
			Vector2 edge1 = transVec + distanceNoraml * offset;
			if (!CGMath.IsPointOnSegmentByDistance(seg.Start, seg.End, edge0) ||
				!CGMath.IsPointOnSegmentByDistance(seg.Start, seg.End, edge1))
			{
				if (Vector2.Distance(transVec, seg.End) > Vector2.Distance(transVec, seg.Start))
				{
					transVec = seg.Start + segDir * offset;
				}
				else
				{
					transVec = seg.End - segDir * offset;
				}

				vPos = CGMath.Vector2ToVector3(transVec, vPos.y);
			}
		}

		/// <summary>
		/// Maps a polygon or custom-mesh hit to a room through a room polygon or an area's owner;
		/// any other hit gives null.
		/// </summary>
		protected Room GetHitRoom(HitResult hit)
		{
			Room room = null;
			if( hit.HitPolygon != null)
			{
				LogicObject obj  = hit.HitPolygon.ObjRelated;
				if( obj is Room)
				{
					room = obj as Room;
				}
				else if( obj is Area)
				{
					room = TSingleton<AreaOperation>.Instance().GetAreaOwnerRoom(obj as Area);
				}
			}
			else if( hit.HitCustomMesh != null)
			{
				Area area = hit.HitCustomMesh.Owner as Area;	
				if( area != null)
				{
					room = TSingleton<AreaOperation>.Instance().GetAreaOwnerRoom(area);
				}
			}
			return room;
		}
		
		/// <summary>
		/// Pushes the object against one wall edge. When forward is perpendicular to the edge
		/// normal it uses half the scaled width, and when it is parallel or opposite it uses half
		/// the scaled depth, e.g. depth 0.6 gives 0.3. Any other angle does nothing, and so does a
		/// projection that falls outside the edge. It keeps the current height and calls
		/// SetPosition directly.
		/// </summary>
		protected void AdjoinFloorObjToWall(ref Vector3 vNewPosition, Segment2D wallSeg)
		{
			Vector3 normal = CGMath.Vector2ToVector3(wallSeg.GetNormal(),0.0f);
			float offset = 0.0f;

			bool bAssign = false;
			float f = Vector3.Dot(GetTransform().forward, normal);
			
			Vector3 size = GetSpawnInfo().GetSize();
			Vector3 scale = GetSpawnInfo().GetAbsScale();
			if ( CGMath.IsZeroFloat( f ))
			{
				offset = size.x * scale.x * 0.5f;
				bAssign = true;
			}
			else if ( CGMath.IsZeroFloat(Mathf.Abs(f) -1.0f))
			{
				offset = size.z * scale.z * 0.5f;
				bAssign = true;
			}

			if (bAssign)
			{
				Vector2 vNPos = CGMath.Vector3ToVector2(vNewPosition);
				Vector2 projectPos = CGMath.ProjectPointToLine(wallSeg.Start, wallSeg.Direction(), vNPos);
				if (!CGMath.IsPointOnSegmentByDistance(wallSeg.Start, wallSeg.End, projectPos))
				{
					return;
				}
				Vector3 vPos = CGMath.Vector2ToVector3(projectPos, this.GetPosition().y);
				vNewPosition = vPos + normal * offset;
				this.SetPosition( vNewPosition);
			}
		}

		//对齐时得到房间配件boundbox 四个点值
		protected List<Vector2> GetFloorObjBoundBox(Vector2 vNewPosition)
		{
			// Returns an empty list when the forward vector has no horizontal part, which makes
			// the wall snap give up; otherwise the corners come in the order front+right,
			// front-right, back+right, back-right, each half the scaled size from the centre.
			List<Vector2> boundPt = new List<Vector2>();
			Vector2 forward = CGMath.Vector3ToVector2(GetTransform().forward).normalized;
			if (CGMath.IsZeroVector2(forward))
			{
				return boundPt;
			}
			
			Vector3 size = GetSpawnInfo().GetSize();
			size.Scale(GetSpawnInfo().GetAbsScale());
			size.Scale(new Vector3(0.5f, 0.5f, 0.5f));

			Vector2 right = CGMath.VectorNormal(forward);
			Vector2 boundPt1 = vNewPosition + forward * size.z + right * size.x;
			Vector2 boundPt2 = vNewPosition + forward * size.z - right * size.x;
			Vector2 boundPt3 = vNewPosition - forward * size.z + right * size.x;
			Vector2 boundPt4 = vNewPosition - forward * size.z - right * size.x;
			boundPt.Add(boundPt1);
			boundPt.Add(boundPt2);
			boundPt.Add(boundPt3);
			boundPt.Add(boundPt4);

			return boundPt;
		}
	}
}
