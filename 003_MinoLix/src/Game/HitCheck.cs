/*
 * Turns a ray into a typed hit result and provides the layer masks that callers pass to it.
 * HSRaycast tests the first physics hit against three kinds of target in a fixed order: an actor's
 * 3D spawn, a custom mesh, and then a BSP polygon found through a PolygonMapping. A polygon hit is
 * wrapped in HitPolygonInfo, which can later swap that polygon's material and mark the house
 * dirty. The default and drag masks are intersected with the current camera's culling mask.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Game.selroRex;
using System;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// Holds one polygon hit. Plane is built from the hit normal and the hit point, so it passes
    /// through the exact hit location.
    /// </summary>
    public class HitPolygonInfo
    {
        public HitPolygonInfo(int matId, Vector3 vNormal, Vector3 vHitPoint, PolygonInfo polyInfo, Model bspModel)
        {
            MatId = matId;
            BspModel = bspModel;
            PolyInfo = polyInfo;
            Normal = vNormal;
            HitPoint = vHitPoint;
            Plane = new Plane(vNormal, vHitPoint);
        }
        public Plane Plane { get; private set; }
        public int MatId { get; private set; }
        public Model BspModel { get; private set; }
        public PolygonInfo PolyInfo { get; private set; }
        public Vector3 Normal { get; private set; }
        public Vector3 HitPoint { get; private set; }

        /// <summary>
        /// These accessors read through PolyInfo on every call, so they return the polygon's
        /// current owner, material and flags rather than the values at hit time.
        /// </summary>
        public LogicObject ObjRelated
        {
            get { return PolyInfo.GetObjOwner(); }
        }

        public EmMaterial EmMaterial
        {
            get { return PolyInfo.EmMaterial; }
        }

        public PolygonFlags PolyFlag
        {
            get { return PolyInfo.Flag; }
        }

        public BrushFlag BrushFlag
        {
            get { return PolyInfo.OwnerBrush.Data.m_eFlag; }
        }

        /// <summary>
        /// Does nothing when either the new material or the owning logic object is null. Otherwise
        /// the BSP model changes the slot identified by MatId, and the callback forwards the change
        /// to the owner. The house is marked dirty right after the request is issued.
        /// </summary>
        public void ChangeMaterial(EmMaterial EmMat)
        {
            LogicObject obj = ObjRelated;
            if (EmMat == null || obj == null)
            {
                return;
            }

            BspModel.ChangeMaterialById(MatId, EmMat, () =>
            {
                obj.ChangeMaterialPure(EmMat, this);
            });
            TSingleton<House>.Instance().MarkDirty(true);
        }
    }

    static class HitCheck
    {
        /// <summary>
        /// Raycast hit logic object and polygon
        /// </summary>
        /// <param name="ray">射线</param>
        /// <param name="hitResult">射线碰撞信息</param>
        /// <param name="maskLayer">the layer mask</param>
        /// <returns>true if something be hit，otherwise false</returns>
        public static bool HSRaycast(Ray ray, out HitResult hitResult, int maskLayer = -1)
        {
            // hitResult is created up front so it is never null, even when false is returned. On
            // the assist-gizmo path, HitInfo is already filled in.
            hitResult = new HitResult();

            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, 10000f, maskLayer))
            {
                hitResult.HitInfo = hitInfo;

                if (hitInfo.transform.name.Equals("AssistCircle") || hitInfo.transform.name.Equals("AssistArrow"))
                {
                    return false;
                }

                //check hit model object
                MonoActor modelMono = hitInfo.collider.gameObject.GetComponentInParent<MonoActor>();
                // An actor hit takes priority over everything else. If the actor has no 3D object,
                // the search falls through to the mesh check and then the polygon check.
                if (modelMono != null)
                {
                    Spawn3D model = modelMono.GetObject3D();
                    if (model != null)
                    {
                        hitResult.HitObject3D = model;
                        hitResult.MaterialIndex = model.GetHitMaterialIndex(hitInfo);
                        return true;
                    }
                }

                //check hit CustomMesh
                CustomMesh custMesh = hitInfo.collider.gameObject.GetComponentInParent<CustomMesh>();
                if (custMesh != null)
                {
                    hitResult.HitCustomMesh = custMesh;
                    return true;
                }

                // Polygons are only looked for when the hit transform has a parent. Its name must
                // parse as an integer, which serves as both the polygon index and the MatId used
                // later for material swaps; int.Parse throws on any other name.
                if (hitInfo.transform.parent != null)
                {
                    //check hit logic object
                    PolygonMapping logicObj = hitInfo.transform.GetComponentInParent<PolygonMapping>();
                    if (logicObj != null)
                    {
                        int index = int.Parse(hitInfo.transform.name);
                        PolygonInfo polyinfo = logicObj.GetPolygonInfo(index);
                        Model bspModel = logicObj.transform.GetComponentInParent<Model>();
                        hitResult.HitPolygon = new HitPolygonInfo(index, hitInfo.normal, hitInfo.point, polyinfo, bspModel);
                        return true;
                    }
                }
            }

            return false;
        }

        public static int DefaultCheckedLayers
        {
            get
            {
                Camera mainCamera = CameraManager.Instance().GetCamera();
                // Removes Obstacle, Ignore Raycast and Boundary, then keeps only the layers the
                // main camera draws.
                return ~(1 << LayerMask.NameToLayer("Obstacle")
                | 1 << LayerMask.NameToLayer("Ignore Raycast")
                | 1 << LayerMask.NameToLayer("Boundary"))
                & mainCamera.cullingMask;
            }
        }

        public static int DragCheckLayers
        {
            get
            {
                Camera mainCamera = CameraManager.Instance().GetCamera();
                // Applies the same exclusions plus SkirtingLine and BillBoard, but WinDoor is ORed
                // in after the negation, so its bit is set whatever the exclusion list holds. The
                // camera's culling mask is still applied last.
                return (~(1 << LayerMask.NameToLayer("Obstacle")
                    | 1 << LayerMask.NameToLayer("Ignore Raycast")
                    | 1 << LayerMask.NameToLayer("Boundary")
                    | 1 << LayerMask.NameToLayer("SkirtingLine")
                    | 1 << LayerMask.NameToLayer("BillBoard"))
                   | 1 << LayerMask.NameToLayer("WinDoor"))
                   & mainCamera.cullingMask;
            }
        }

        public static int BSPCheckedLayers
        {
            // Unlike the two masks above, these fixed masks ignore the camera's culling mask.
            get { return 1 << LayerMask.NameToLayer("BSP"); }
        }

        public static int OuterWinDoorCheckedLayers
        {
            get { return (1 << LayerMask.NameToLayer("BSP") | 1 << LayerMask.NameToLayer("Boundary")); }
        }

        public static int OnlyDefaultCheckedLayer
        {
            get { return 1 << LayerMask.NameToLayer("Default"); }
        }
    }
}
