/*
 * Runs software occlusion culling for the house scene through an OcclusionCullingOpera instance.
 * CalcOccludersForWallsAndFloors tessellates wall and floor/ceiling meshes in a background job.
 * Once Tick sees that job finish, it rebuilds the occluder set for the current camera mode from
 * those meshes plus eligible windows and doors. It then feeds the camera in and hides or restores
 * each occludee by the returned visibility array. Objects enter through AddObject3D and are kept
 * in step by observer events that refresh, delete, recover or drop them, and CollectObj3dFor360
 * reuses the same machinery to gather everything seen from one point in six directions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Core.IO;
using MinoLix.Game.HouseManager;
using MinoLix.Render.OcclusionCulling;
using MinoLix.Game.WinDoor;
using MinoLix.Tool;
using MinoLix.Utility;
using MinoLix.Game.selroRex;
using MinoLix.Core;
using MinoLix.CameraMgr;
using System.Collections;

namespace MinoLix.Game
{
    /// <summary>
    /// Init must run before Tick or the other members that use the operator, since only Init and
    /// Destroy check it for null.
    /// </summary>
    public class OccCullingMgr : TSingleton<OccCullingMgr>, IObserver
    {
        /// <summary>
        /// Occludees in registration order; entry i is read as index i of the visibility array from
        /// GetModelVisible, so each append or removal here goes with a matching AddOccludee or
        /// DeleteOccludee call on the operator.
        /// </summary>
        List<Spawn3D> m_lstOccludees = new List<Spawn3D>();
        /// <summary>
        /// Occludees removed by a delete event, held so a recover event can register them again;
        /// destroyed objects are not kept.
        /// </summary>
        List<Spawn3D> m_lstdelOccludees = new List<Spawn3D>();

        /// <summary>
        /// Wall meshes followed by floor/ceiling meshes; an object's position here is the id its
        /// tessellation job was submitted with, and the index lists passed to
        /// AddCompleteMeshTessModel refer to these positions.
        /// </summary>
        List<GameObject> m_lstWallAndFloor = new List<GameObject>();
        /// <summary>
        /// Windows and doors accepted as occluders; this list survives occluder rebuilds and is the
        /// pool each rebuild draws from.
        /// </summary>
        List<Spawn3D> m_lstOthOccluders = new List<Spawn3D>();
        /// <summary>
        /// Occluders pushed into the operator since the last rebuild, checked so none is added
        /// twice.
        /// </summary>
        List<Spawn3D> m_lstAddedOccluders = new List<Spawn3D>();

        /// <summary>
        /// Set by MarkOccluderDirty and by each tessellation request; consumed by Tick only once
        /// tessellation is done.
        /// </summary>
        bool m_markOccluderDirty;
        /// <summary>
        /// Starts true so Tick's rebuild isn't held back before any tessellation has been
        /// requested.
        /// </summary>
        bool m_bMeshTessComplete = true;
        /// <summary>
        /// Camera mode the current occluder set was built for; because it starts as SurroundCamera,
        /// the first surround rebuild depends on the dirty flag rather than a mode change.
        /// </summary>
        CameraState m_preCameraState = CameraState.SurroundCamera;

        private OcclusionCullingOpera m_occOpera;

        /// <summary>
        /// Static so the static console command WriteBmp can set it; cleared after one dump.
        /// </summary>
        static bool m_bWriteBmp = false;

        /// <summary>
        /// Creates the operator only once. A VCURRENT_RESOLUTION of (-1,-1) selects the screen size
        /// minus task bar and caption heights, e.g. a 1920x1080 screen with a 40-pixel task bar and
        /// 30-pixel caption gives 1920x1010.
        /// </summary>
        public void Init()
        {
            if (m_occOpera == null)
            {
                m_occOpera = new OcclusionCullingOpera();

                Vector2 resolution = DefaultProperty.VCURRENT_RESOLUTION;
                if (resolution == new Vector2(-1,-1))
                {
                    Vector2 vScreenSize = PcWindowsSetting.GetScreenSize();
                    int taskMenuHeight = PcWindowsSetting.GetTaskMenuHeight();
                    int captionHeight = PcWindowsSetting.GetCaptionHeight();
                    int fullHeight = (int)vScreenSize.y - taskMenuHeight - captionHeight;
                    resolution = new Vector2(vScreenSize.x, fullHeight);
                }

                m_occOpera.Init((int)resolution.x, (int)resolution.y);
            }
        }

        public void Tick()
        {
            // Finishes a pending tessellation: the job is freed and the waiting-view entry pushed
            // by CalcOccludersForWallsAndFloors is popped, keeping push and pop paired.
            if (!m_bMeshTessComplete && m_occOpera.MeshTessJobExist() && m_occOpera.IsAllJobDone())
            {
                m_bMeshTessComplete = true;
                m_occOpera.DestroyMeshTessJob();
                TSingleton<WaitingViewMgr>.Instance().PopWaitingStack();
            }

            CameraState curcameraState = TSingleton<CameraManager>.Instance().GetCurrentCameraState();
            if (curcameraState == CameraState.SurroundCamera || curcameraState == CameraState.FPCamera)
            {
                Model model = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
                // Occluders are rebuilt only when tessellated meshes are ready and the wall model
                // isn't waiting to be built, and then only on a camera-mode change or a dirty
                // mark; a mode change seen while tessellation runs is applied once it finishes,
                // because the remembered mode isn't updated until then.
                if (m_bMeshTessComplete && !model.isToBuild)
                {
                    if (curcameraState != m_preCameraState || m_markOccluderDirty)
                    {
                        m_markOccluderDirty = false;
                        UpdateOccluders(curcameraState);

                        m_preCameraState = curcameraState;
                    }
                }

                var camera = TSingleton<CameraManager>.Instance().GetCamera();
                if (camera != null)
                {
                    m_occOpera.Update(camera);
                }

                // Culling is applied every frame in these two modes, after the operator has
                // processed the current camera.
                CullingObj3D();

                if (m_bWriteBmp)
                {
                    m_bWriteBmp = false;
                    m_occOpera.WriteBmp(TSingleton<UserHelper>.Instance().GetCacheDirectory());
                }
            }
            else if (curcameraState == CameraState.DollHouseCamera)
            {
                // Entering dollhouse mode restores every occludee once, since no culling is
                // applied there; switching back later counts as a mode change and triggers a
                // rebuild. Other camera modes leave everything as it is.
                if (m_preCameraState != curcameraState)
                {
                    foreach (var occludee in m_lstOccludees)
                    {
                        occludee.RecoverCulling();
                    }

                    m_preCameraState = curcameraState;
                }
            }
        }

        /// <summary>
        /// Draws each occludee and registered window/door occluder as a wire box in its own space;
        /// lights use position and normalized rotation at unit scale instead of the spawn
        /// transform, as in AddOccludee.
        /// </summary>
        public void DrawGizmos()
        {
            Gizmos.color = Color.green;

            Vector3 minPt = Vector3.zero, maxPt = Vector3.zero;
            for (int i = 0; i < m_lstOccludees.Count; i++)
            {
                CGMath.MinMaxPoints(m_lstOccludees[i].GetLocalBoundPoints(), ref minPt, ref maxPt);
                Bounds localBounds = new Bounds((minPt + maxPt) * 0.5f, minPt - maxPt);


                if (m_lstOccludees[i] is EmLight)
                {
                    Quaternion rot = m_lstOccludees[i].GetRotation();
                    CGMath.NormalizeQuaternion(ref rot);
                    Gizmos.matrix = Matrix4x4.TRS(m_lstOccludees[i].GetPosition(), rot, new Vector3(1, 1, 1));
                }
                else
                {
                    Gizmos.matrix = m_lstOccludees[i].GetSpawnInfo().GetTransformMatrix();
                }

                Gizmos.DrawWireCube(localBounds.center, localBounds.size);
            }


            Vector3 oMinPt = Vector3.zero, oMaxPt = Vector3.zero;
            for (int i = 0; i < m_lstOthOccluders.Count; i++)
            {
                CGMath.MinMaxPoints(m_lstOthOccluders[i].GetLocalBoundPoints(), ref oMinPt, ref oMaxPt);
                Bounds localBounds = new Bounds((oMinPt + oMaxPt) * 0.5f, oMinPt - oMaxPt);


                if (m_lstOthOccluders[i] is EmLight)
                {
                    Quaternion rot = m_lstOthOccluders[i].GetRotation();
                    CGMath.NormalizeQuaternion(ref rot);
                    Gizmos.matrix = Matrix4x4.TRS(m_lstOthOccluders[i].GetPosition(), rot, new Vector3(1, 1, 1));
                }
                else
                {
                    Gizmos.matrix = m_lstOthOccluders[i].GetSpawnInfo().GetTransformMatrix();
                }

                Gizmos.DrawWireCube(localBounds.center, localBounds.size);
            }
        }

        public void MarkOccluderDirty()
        {
            m_markOccluderDirty = true;
        }

        private void UpdateOccluders(CameraState state)
        {
            // The added list is cleared along with the operator's occluders so the Contains checks
            // in AddCompleteMeshTessModel start from an empty set.
            m_lstAddedOccluders.Clear();

            m_occOpera.DeleteAllOccluders();

            AddCompleteMeshTessModel(state);
        }

        private void AddCompleteMeshTessModel(CameraState state)
        {
            // Surround view with all floors shown: every tessellated mesh except outer walls and
            // the top floor's outer-ceiling and ceiling-side meshes, plus every registered
            // window/door with a root. Single floor: only that floor's wall meshes minus outer
            // walls, plus that floor's windows/doors that are registered occluders.
            if (state == CameraState.SurroundCamera)
            {
                Model model = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
                Model floor = ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling);
                List<GameObject> outerWallObjs = model.GetFlagMeshObjects(PolygonFlags.OuterWall);
                List<int> indices = new List<int>();
                List<GameObject> activeFloorObjs;

                if (TSingleton<House>.Instance().IsShowAllFloor)
                {
                    activeFloorObjs = floor.GetMeshObjectsByFloor(TSingleton<House>.Instance().GetTopFloor(), PolygonFlags.OuterCeiling);
                    activeFloorObjs.AddRange(floor.GetMeshObjectsByFloor(TSingleton<House>.Instance().GetTopFloor(), PolygonFlags.Ceiling_Side));
                    
                    // Indices are positions in m_lstWallAndFloor, i.e. tessellation job ids; e.g.
                    // with [outer wall, inner wall, top outer ceiling, floor] the result is [1,
                    // 3].
                    for (int i = 0; i< m_lstWallAndFloor.Count; i++)
                    {
                        GameObject obj = m_lstWallAndFloor[i];
                        if (!outerWallObjs.Contains(obj) && !activeFloorObjs.Contains(obj))
                            indices.Add(i);
                    }

                    m_occOpera.AddCompleteMeshTessModel(false, indices);

                    for (int j = 0; j < m_lstOthOccluders.Count; j++)
                    {
                        Spawn3D occluder = m_lstOthOccluders[j];
                        if (!m_lstAddedOccluders.Contains(occluder))
                        {
                            if (occluder.GetRoot() != null)
                            {
                                AddOccluder(occluder);
                                m_lstAddedOccluders.Add(occluder);
                            }
                        }
                    }
                }
                else
                {
                    Floor floorData = TSingleton<House>.Instance().GetCurrentFloor();
                    floorData.GetWinDoors();
                    List<GameObject> floorObjs = model.GetMeshObjectsByFloor(floorData);

                    List<GameObject> visibleObjs = new List<GameObject>();
                    for (int i = 0; i < floorObjs.Count; i++)
                    {
                        if (!outerWallObjs.Contains(floorObjs[i]))
                        {
                            visibleObjs.Add(floorObjs[i]);
                        }
                    }

                    for (int i = 0; i < visibleObjs.Count; i++)
                    {
                        GameObject obj = visibleObjs[i];

                        // IndexOf gives the mesh's job id; meshes not tessellated in the last pass
                        // are skipped.
                        if (m_lstWallAndFloor.Contains(obj))
                        {
                            indices.Add(m_lstWallAndFloor.IndexOf(obj));
                        }
                    }

                    m_occOpera.AddCompleteMeshTessModel(false, indices);

                    var lstFloorWinDoor = floorData.GetWinDoors();
                    for (int j = 0; j < lstFloorWinDoor.Count; j++)
                    {
                        Spawn3D occluder = lstFloorWinDoor[j];
                        if (!m_lstAddedOccluders.Contains(occluder) && m_lstOthOccluders.Contains(occluder))
                        {
                            if (occluder.GetRoot() != null)
                            {
                                AddOccluder(occluder);
                                m_lstAddedOccluders.Add(occluder);
                            }
                        }
                    }
                }
            }
            else if (state == CameraState.FPCamera)
            {
                // First-person view passes true with no index list, together with every registered
                // window/door that has a root.
                m_occOpera.AddCompleteMeshTessModel(true);

                for (int j = 0; j < m_lstOthOccluders.Count; j++)
                {
                    Spawn3D occluder = m_lstOthOccluders[j];
                    if (!m_lstAddedOccluders.Contains(occluder))
                    {
                        if (occluder.GetRoot() != null)
                        {
                            AddOccluder(occluder);
                            m_lstAddedOccluders.Add(occluder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new background tessellation of all wall and floor/ceiling meshes. A job still
        /// pending is destroyed first and its waiting entry popped, so one job and one waiting
        /// entry are outstanding at a time; the dirty flag makes Tick rebuild occluders once this
        /// job completes.
        /// </summary>
        public void CalcOccludersForWallsAndFloors()
        {
            if (!m_bMeshTessComplete)
            {
                m_occOpera.DestroyMeshTessJob();
                TSingleton<WaitingViewMgr>.Instance().PopWaitingStack();
            }

            TSingleton<WaitingViewMgr>.Instance().PushWaitingStack();
            m_bMeshTessComplete = false;

            m_markOccluderDirty = true;

            m_occOpera.CreateMeshTessJob();

            // The list is rebuilt in the same order the meshes are submitted, so index i names the
            // same mesh here and in the job.
            m_lstWallAndFloor.Clear();
            Model wall = ModelFactory.GetModel(ModelType.HouseBsp_Wall);
            m_lstWallAndFloor.AddRange(wall.GetAllMeshObjects(true));

            Model floor = ModelFactory.GetModel(ModelType.HouseBsp_FloorCeiling);
            m_lstWallAndFloor.AddRange(floor.GetAllMeshObjects(true));

            for (int i = 0; i < m_lstWallAndFloor.Count; i++)
            {
                GameObject obj = m_lstWallAndFloor[i];

                Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
                // Each mesh goes in with its vertices, triangles and local-to-world matrix, plus
                // the centre and extents of its mesh-space bounds.
                m_occOpera.AddMeshTessJob(i, mesh.vertices, mesh.triangles, obj.transform.localToWorldMatrix,
                    mesh.bounds.center, mesh.bounds.extents);
            }
        }

        /// <summary>
        /// Registers a window/door as an occluder once, pushing it to the operator at once so it
        /// counts before the next rebuild.
        /// </summary>
        private void SetWillAddToOccluder(Spawn3D obj)
        {
            if (!m_lstOthOccluders.Contains(obj))
            {
                m_lstOthOccluders.Add(obj);
                AddOccluder(obj);
                m_lstAddedOccluders.Add(obj);
                obj.AddObserver(this);
            }
        }

        /// <summary>
        /// Skips objects without a root and lights; lights can still be registered as occludees.
        /// </summary>
        private void AddOccluder(Spawn3D obj)
        {
            if (obj.GetRoot() == null)
            {
                StaticLogger.Warning("AddOccluder obj : " + obj.GetName() + " root is NULL !!!!!!");
                return;
            }

            List<Vector3> bounds = obj.GetLocalBoundPoints();
            if (obj is EmLight)
            {
                return;
            }

            Matrix4x4 localToWorldMatrix = obj.GetSpawnInfo().GetTransformMatrix();

            Vector3 minPoint = Vector3.zero, maxPoint = Vector3.zero;
            CGMath.MinMaxPoints(bounds, ref minPoint, ref maxPoint);
            Bounds localBounds = new Bounds((minPoint + maxPoint) * 0.5f, minPoint - maxPoint);

            // Twelve triangles, two per face of the bounding box, which assumes the eight bound
            // points have corners 0–3 on one face and 4–7 on the opposite face, with corner k
            // joined to k+4.
            List<int> indices = new List<int>();
            indices.Add(0);
            indices.Add(2);
            indices.Add(1);

            indices.Add(0);
            indices.Add(3);
            indices.Add(2);

            indices.Add(0);
            indices.Add(4);
            indices.Add(3);

            indices.Add(3);
            indices.Add(4);
            indices.Add(7);

            indices.Add(0);
            indices.Add(1);
            indices.Add(4);

            indices.Add(1);
            indices.Add(5);
            indices.Add(4);

            indices.Add(2);
            indices.Add(3);
            indices.Add(7);

            indices.Add(7);
            indices.Add(6);
            indices.Add(2);

            indices.Add(4);
            indices.Add(5);
            indices.Add(7);

            indices.Add(5);
            indices.Add(6);
            indices.Add(7);

            indices.Add(1);
            indices.Add(2);
            indices.Add(5);

            indices.Add(2);
            indices.Add(6);
            indices.Add(5);

            m_occOpera.AddOccluder(obj.GetRoot(), bounds.ToArray(), indices.ToArray(), localToWorldMatrix, localBounds.center, localBounds.extents);
            obj.AddObserver(this);
        }

        /// <summary>
        /// Doors and windows (drag types up to the third window kind, FrenchWindow) become
        /// occluders unless a material uses premultiplied alpha, which counts as see-through; wall
        /// holes and rails are neither.
        /// Every other object becomes an occludee.
        /// </summary>
        public IEnumerator AddObject3D(Spawn3D obj)
        {
            // The body runs only as the returned enumerator is advanced, so the caller has to
            // iterate it, for example through StartCoroutine.
            if (obj is WinDoorBase)
            {
                DragType type = (obj as WinDoorBase).GetDragInfo().m_eType;
                if (type <= DragType.FrenchWindow)
                {
                    Renderer[] renderers = obj.GetRoot().GetComponentsInChildren<Renderer>();
                    bool bAddOccluder = true;
                    for (int renderCount = 0; renderCount < renderers.Length; renderCount++)
                    {
                        Material[] mats = renderers[renderCount].materials;

                        foreach (var mat in mats)
                        {
                            // A single premultiplied-alpha material disqualifies the whole object
                            // and ends the coroutine.
                            if (mat.IsKeywordEnabled("_ALPHAPREMULTIPLY_ON"))
                            {
                                bAddOccluder = false;

                                if (m_lstOthOccluders.Contains(obj))
                                {
                                    m_lstOthOccluders.Remove(obj);
                                }

                                // If it was already pushed into the operator, all occluders are
                                // rebuilt for the current camera so it drops out of the culling
                                // set.
                                if (m_lstAddedOccluders.Contains(obj))
                                {
                                    m_lstAddedOccluders.Remove(obj);
                                    UpdateOccluders(TSingleton<CameraManager>.Instance().GetCurrentCameraState());
                                }
                                yield break;
                            }
                        }
                    }

                    if (bAddOccluder)
                    {
                        SetWillAddToOccluder(obj);
                    }
                }
            }
            else
            {
                AddOccludee(obj);
            }

            yield return 0;
        }

        /// <summary>
        /// Submits the eight bound points with the same box triangulation as AddOccluder, appends
        /// to m_lstOccludees unless bRecover is true, and subscribes to the object's events.
        /// </summary>
        private void AddOccludee(Spawn3D obj, bool bRecover = false)
        {
            if (obj.GetRoot() == null)
            {
                StaticLogger.Warning("AddOccludee obj : " + obj.GetName() + " root is NULL !!!!!!");
                return;
            }

            List<Vector3> bounds = obj.GetLocalBoundPoints();

            Matrix4x4 localToWorldMatrix;
            // Lights use position and normalized rotation at unit scale instead of their spawn
            // transform.
            if (obj is EmLight)
            {
                Quaternion rot = obj.GetRotation();
                CGMath.NormalizeQuaternion(ref rot);
                localToWorldMatrix = Matrix4x4.TRS(obj.GetPosition(), rot, new Vector3(1, 1, 1));
            }
            else
            {
                localToWorldMatrix = obj.GetSpawnInfo().GetTransformMatrix();
            }

            Vector3 minPoint = Vector3.zero, maxPoint = Vector3.zero;
            CGMath.MinMaxPoints(bounds, ref minPoint, ref maxPoint);
            Bounds localBounds = new Bounds((minPoint + maxPoint) * 0.5f, minPoint - maxPoint);

            List<int> indices = new List<int>();
            indices.Add(0);
            indices.Add(2);
            indices.Add(1);

            indices.Add(0);
            indices.Add(3);
            indices.Add(2);

            indices.Add(0);
            indices.Add(4);
            indices.Add(3);

            indices.Add(3);
            indices.Add(4);
            indices.Add(7);

            indices.Add(0);
            indices.Add(1);
            indices.Add(4);

            indices.Add(1);
            indices.Add(5);
            indices.Add(4);

            indices.Add(2);
            indices.Add(3);
            indices.Add(7);

            indices.Add(7);
            indices.Add(6);
            indices.Add(2);

            indices.Add(4);
            indices.Add(5);
            indices.Add(7);

            indices.Add(5);
            indices.Add(6);
            indices.Add(7);

            indices.Add(1);
            indices.Add(2);
            indices.Add(5);

            indices.Add(2);
            indices.Add(6);
            indices.Add(5);

            m_occOpera.AddOccludee(obj.GetRoot(), bounds.ToArray(), indices.ToArray(), localToWorldMatrix, localBounds.center, localBounds.extents);

            if (!bRecover)
                m_lstOccludees.Add(obj);
            obj.AddObserver(this);
        }

        /// <summary>
        /// Refreshes an existing occludee's bound points and transform, keyed by its root object;
        /// no triangles are resent.
        /// </summary>
        public void UpdateOccludee(Spawn3D obj)
        {
            if (obj.GetRoot() == null)
            {
                StaticLogger.Warning("AddOccludee obj : " + obj.GetName() + " root is NULL !!!!!!");
                return;
            }

            List<Vector3> bounds = obj.GetLocalBoundPoints();

            Matrix4x4 localToWorldMatrix;
            if (obj is EmLight)
            {
                Quaternion rot = obj.GetRotation();
                CGMath.NormalizeQuaternion(ref rot);
                localToWorldMatrix = Matrix4x4.TRS(obj.GetPosition(), rot, new Vector3(1, 1, 1));
            }
            else
            {
                localToWorldMatrix = obj.GetSpawnInfo().GetTransformMatrix();
            }

            Vector3 minPoint = Vector3.zero, maxPoint = Vector3.zero;
            CGMath.MinMaxPoints(bounds, ref minPoint, ref maxPoint);
            Bounds localBounds = new Bounds((minPoint + maxPoint) * 0.5f, minPoint - maxPoint);

            m_occOpera.UpdateOccludee(obj.GetRoot(), bounds.ToArray(), localToWorldMatrix, localBounds.center, localBounds.extents);
        }

        /// <summary>
        /// Only objects removed by a delete event return; they are appended, so they take the last
        /// slot in the visibility array.
        /// </summary>
        public void RecoverOccludee(Spawn3D obj)
        {
            if (m_lstdelOccludees.Contains(obj))
            {
                m_lstdelOccludees.Remove(obj);
                AddOccludee(obj);
            }
        }

        /// <summary>
        /// Does nothing for objects that aren't occludees; bDestroy keeps the object out of the
        /// recoverable list.
        /// </summary>
        private void DeleteOccludee(Spawn3D obj, bool bDestroy = false)
        {
            if (m_lstOccludees.Contains(obj))
            {
                m_occOpera.DeleteOccludee(obj.GetRoot());
                m_lstOccludees.Remove(obj);
                if (!bDestroy)
                    m_lstdelOccludees.Add(obj);
            }
        }

        public void UpdateResolution(int width, int height)
        {
            m_occOpera.ChangeResolution(width, height);
        }
        
        /// <summary>
        /// Clears only the occludee lists before freeing the operator; occluder and mesh lists are
        /// left as they are.
        /// </summary>
        public void Destroy()
        {
            if (m_occOpera != null)
            {
                m_lstOccludees.Clear();
                m_lstdelOccludees.Clear();

                m_occOpera.Destroy();
            }
        }
        
        /// <summary>
        /// Hides or restores each occludee by the visibility entry at its own list index.
        /// </summary>
        private void CullingObj3D()
        {
            var visible = m_occOpera.GetModelVisible();

            for (int i = 0; i < m_lstOccludees.Count; i++)
            {
                if (visible[i])
                {
                    m_lstOccludees[i].RecoverCulling();
                }
                else
                {
                    m_lstOccludees[i].CullingMe();
                }
            }
        }

        /// <summary>
        /// Selection events are ignored. Delete keeps the object recoverable, destroy drops it and
        /// unsubscribes, recover re-registers it. After that a light is refreshed only on size,
        /// range, angle, move or rotate events, while any other sender is refreshed on every event
        /// that reaches that point, including those three.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            Spawn3D obj3d = sender as Spawn3D;

            if (e is Spawn3DSelected || e is Spawn3DUnselected)
            {
                return;
            }
            else if (e is ObjDeleteEvent)
            {
                if (m_lstOthOccluders.Contains(obj3d))
                {
                    m_lstOthOccluders.Remove(obj3d);
                }

                DeleteOccludee(obj3d);
            }
            else if (e is ObjDestroyEvent)
            {
                if (m_lstOthOccluders.Contains(obj3d))
                {
                    m_lstOthOccluders.Remove(obj3d);
                }

                DeleteOccludee(obj3d, true);
                m_lstdelOccludees.Remove(obj3d);
                obj3d.RemoveObserver(this);
            }
            else if (e is ObjRecoverEvent)
            {
                RecoverOccludee(obj3d);
            }

            if (sender is EmLight)
            {
                if (e is LightWidth || e is LightLength || e is LightHeight
                || e is LightRange || e is LightAngle || e is Spawn3DMoved || e is Spawn3DRotated)
                {
                    UpdateOccludee(obj3d);
                }
            }
            else
            {
                UpdateOccludee(obj3d);
            }
        }

        /// <summary>
        /// Renders six axis-aligned views (±x, ±z, ±y) from cameraPos at the screen aspect ratio,
        /// waiting frames for each to finish, and ORs their visibility arrays. It forces the
        /// first-person occluder set, so a later Tick in surround mode sees a mode change and
        /// rebuilds.
        /// </summary>
        public IEnumerator CollectObj3dFor360(Vector3 cameraPos, float fov, float nearClip, float farClip, List<Spawn3D> lstObj, List<EmLight> lstLight)
        {
            var occOpera = m_occOpera;
            GameObject tempObj = new GameObject();
            tempObj.transform.position = cameraPos;
            bool[] visible = null;

            if (m_preCameraState != CameraState.FPCamera)
            {
                UpdateOccluders(CameraState.FPCamera);
                m_preCameraState = CameraState.FPCamera;
            }

            tempObj.transform.LookAt(cameraPos + Vector3.right);
            occOpera.Update(fov, (float)Screen.width / Screen.height, nearClip, farClip, tempObj.transform.localToWorldMatrix);

            while (!occOpera.IsAllTaskFinished())
            {
                yield return null;
            }

            CompareVisible(ref visible);

            tempObj.transform.LookAt(cameraPos - Vector3.right);
            occOpera.Update(fov, (float)Screen.width / Screen.height, nearClip, farClip, tempObj.transform.localToWorldMatrix);

            while (!occOpera.IsAllTaskFinished())
            {
                yield return null;
            }

            CompareVisible(ref visible);

            tempObj.transform.LookAt(cameraPos + Vector3.forward);
            occOpera.Update(fov, (float)Screen.width / Screen.height, nearClip, farClip, tempObj.transform.localToWorldMatrix);

            while (!occOpera.IsAllTaskFinished())
            {
                yield return null;
            }

            CompareVisible(ref visible);

            tempObj.transform.LookAt(cameraPos - Vector3.forward);
            occOpera.Update(fov, (float)Screen.width / Screen.height, nearClip, farClip, tempObj.transform.localToWorldMatrix);

            while (!occOpera.IsAllTaskFinished())
            {
                yield return null;
            }

            CompareVisible(ref visible);

            tempObj.transform.LookAt(cameraPos + Vector3.up);
            occOpera.Update(fov, (float)Screen.width / Screen.height, nearClip, farClip, tempObj.transform.localToWorldMatrix);

            while (!occOpera.IsAllTaskFinished())
            {
                yield return null;
            }

            CompareVisible(ref visible);

            tempObj.transform.LookAt(cameraPos - Vector3.up);
            occOpera.Update(fov, (float)Screen.width / Screen.height, nearClip, farClip, tempObj.transform.localToWorldMatrix);

            while (!occOpera.IsAllTaskFinished())
            {
                yield return null;
            }

            CompareVisible(ref visible);

            UnityEngine.Object.DestroyImmediate(tempObj);

            // Occludees whose parent is a window or door are kept even when unseen, and deleted
            // objects are skipped. Results are appended, lights to lstLight and the rest to
            // lstObj, without clearing either list.
            for (int i = 0; i < m_lstOccludees.Count; i++)
            {
                if (visible[i] || m_lstOccludees[i].Parent is WinDoorBase)
                {
                    Spawn3D obj = m_lstOccludees[i];
                    if (!obj.IsDeleted())
                    {
                        if (obj is EmLight)
                        {
                            lstLight.Add(obj as EmLight);
                        }
                        else
                        {
                            lstObj.Add(obj);
                        }
                    }
                }
            }

            StaticLogger.Info("360 collect obj3D count : " + lstObj.Count + " \n collect light count : " + lstLight.Count);
        }

        /// <summary>
        /// The first call adopts the operator's array itself; later calls OR into it element by
        /// element, e.g. [T,F,F] then [F,F,T] gives [T,F,T].
        /// </summary>
        private void CompareVisible(ref bool[] visible)
        {
            var cur = m_occOpera.GetModelVisible();

            if (visible == null)
            {
                visible = cur;
                return;
            }

            for (int i = 0; i < cur.Length; i++)
            {
                visible[i] |= cur[i];
            }
        }

        /// <summary>
        /// Console command that requests one visibility bitmap dump into the cache directory on the
        /// next Tick in surround or first-person mode.
        /// </summary>
        [Console]
        public static void WriteBmp()
        {
            m_bWriteBmp = true;
        }

    }
}
