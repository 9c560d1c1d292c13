/*
 * Turns pointer drags in the top-view camera into edits of lights, light groups, multi-selections
 * and the sun, and supplies geometry for the 2D rotation handle and for rectangle selection. Each
 * Begin method stores the gap between the target's projected screen position and the pointer, and
 * sets a mode flag. Update is then called with each new pointer position, adds the stored gap back
 * and maps the result to world space. The matching End method clears the flag and usually the
 * target reference. The camera-based modes work only while CameraManager's current camera is a
 * TopViewCamera, and several modes share one offset field, so starting one overwrites another's
 * offset.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.CameraMgr;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game.HSLights2D
{
    public class Lights2DOperation : TSingleton<Lights2DOperation>
    {

        /// <summary>
        /// Screen position the rotation handle is dragged to. Both the light handle mode and the
        /// group handle mode use it.
        /// </summary>
        private Vector3 m_HandlePos = Vector3.zero;
        private Vector2 m_UIHandlePos = Vector2.zero;
        private Vector2 m_SunDirPos = Vector2.zero;
        private Vector3 m_CurrSunPos = Vector3.zero;

        private Quaternion m_CurrRotation = Quaternion.identity;

        private Vector2 m_vRoomCenter = Vector2.zero;

        //当前选择的灯光
        private EmLight m_CurrentLight;
        //选择的灯光组
        private ObjectGroup m_objectGroup;
        //选择的物体列表
        private List<Spawn3D> m_LstObj;

        /// <summary>
        /// Screen offset from the pointer to the dragged object, taken at Begin time. The single
        /// light mode and the object group mode share it.
        /// </summary>
        private Vector3 m_vDPos = Vector3.zero;
        /// <summary>
        /// Offset from the pointer to the handle's projected position. The light handle mode and
        /// the group handle mode share it.
        /// </summary>
        private Vector3 m_vDHandlePos = Vector3.zero;
        /// <summary>
        /// Offset from the pointer to the sun's projected position.
        /// </summary>
        private Vector3 m_vDSunPos = Vector3.zero;
        /// <summary>
        /// Offset from the pointer to the UI handle head, kept in 2D UI coordinates.
        /// </summary>
        private Vector2 m_vDUIHandlePos = Vector3.zero;

        /// <summary>
        /// Previous pointer position of an area light control drag. UpdateAreaLightWidthAndLengh
        /// replaces it after each step, so each call sees only the newest movement.
        /// </summary>
        private Vector3 m_vCtrlStartPos = Vector3.zero;

        /// <summary>
        /// Which area light point is being dragged. It stays -1 until BeginAreaLightCtrlOperation
        /// sets it.
        /// </summary>
        private int m_AreaLightPointIndex = -1;
        /// <summary>
        /// Screen position of the dragged control point, as passed to BeginAreaLightCtrlOperation.
        /// </summary>
        private Vector3 m_vCtrlPos = Vector3.zero;

        /// <summary>
        /// Set this before BeginHandleOperation or UpdateUIHandleRotation, which read the light
        /// without a null check.
        /// </summary>
        public EmLight CurrentLight
        {
            get { return m_CurrentLight; }
            set { m_CurrentLight = value; }
        }

        public ObjectGroup LightGroup
        {
            set { m_objectGroup = value; }
            get { return m_objectGroup; }
        }

        #region ----------数据

        //是否在操作中
        private bool m_bIsOperation;
        //是否在区域灯控制器灯操作中
        private bool m_bIsAreaCtrlOpertion;
        //是否在灯组操作中
        private bool m_bIsObjectGroupOperation;
        //是否在多选操作中
        private bool m_bIsMultiSelectOperation;
        //是否在框选操作中
        private bool m_bIsRectSelect;
        //是否在Handle操作中
        private bool m_bIsHandleOperation;
        //是否在UIHandle操作中
        private bool m_bIsUIHandleOperation;
        //是否在组Handle操作中
        private bool m_bIsGroupHandleOperation;
        //是否在Sun操作中
        private bool m_bIsSunOperation;

        //对齐
        private AdsorbData m_AdsorbData;
        private bool m_IsPressAdsorbData;

        //多选对象的屏幕偏移
        private List<Vector3> m_vlstDPos;

        //points of light
        private List<Vector2> m_listPoints;

        #endregion ------------------

        #region ----------操作状态

        /// <summary>
        /// 是否在框选操作中
        /// </summary>
        public bool IsRectSelect
        {
            get { return m_bIsRectSelect; }
        }

        /// <summary>
        /// 是否在操作中
        /// </summary>
        public bool IsOperation
        {
            get { return m_bIsOperation; }
        }

        /// <summary>
        /// 是否在灯组操作中
        /// </summary>
        public bool IsObjectGroupOperation
        {
            get { return m_bIsObjectGroupOperation; }
        }

        /// <summary>
        /// 是否在区域灯控制器灯操作中
        /// </summary>
        public bool IsAreaLightCtrlOperation
        {
            get { return m_bIsAreaCtrlOpertion; }
        }

        /// <summary>
        /// 是否在多选操作中
        /// </summary>
        public bool IsMultiSelectOperation
        {
            get { return m_bIsMultiSelectOperation; }
        }

        /// <summary>
        /// 是否在手柄操作中
        /// </summary>
        public bool IsHandleOperation
        {
            get { return m_bIsHandleOperation; }
        }

        /// <summary>
        /// 是否在UIHandle操作中
        /// </summary>
        public bool IsUIHandleOperation
        {
            get { return m_bIsUIHandleOperation; }
        }

        public bool IsGroupHandleOperation
        {
            get { return m_bIsGroupHandleOperation; }
        }

        /// <summary>
        /// 是否在太阳操作中
        /// </summary>
        public bool IsSunOperation
        {
            get { return m_bIsSunOperation; }
        }
        public Vector3 HandlePos
        {
            get { return m_HandlePos; }
        }

        public Vector2 UIHandlePos
        {
            get { return m_UIHandlePos; }
        }

        public Vector2 SunDirPos
        {
            get { return m_SunDirPos; }
        }

        public Vector3 CurrSunPos
        {
            get { return m_CurrSunPos; }
        }

        public Quaternion CurrRotation
        {
            set { m_CurrRotation = value; }
            get { return m_CurrRotation; }
        }

        public Vector2 RoomCenter
        {
            set { m_vRoomCenter = value; }
            get { return m_vRoomCenter; }
        }

        /// <summary>
        /// Snapping result of the latest Update. IsPress tells whether it holds a snap target and
        /// guide positions.
        /// </summary>
        public AdsorbData CurrentAdsorbData
        {
            get { return m_AdsorbData; }
        }

        public bool IsPressAdsorbData
        {
            get { return m_IsPressAdsorbData; }
        }

        #endregion --------------

        #region ----------操作

        /// <summary>
        /// Sets the local flag and tells SelectionManager; EndRectSelect undoes both.
        /// </summary>
        public void BeginRectSelect()
        {
            m_bIsRectSelect = true;

            SelectionManager.Instance().SetRectSelecte(true);
        }

        /// <summary>
        /// 开始操作
        /// </summary>
        /// <param name="light">灯光</param>
        /// <param name="vPos">屏幕坐标</param>
        public void BeginOperation(EmLight light, Vector3 vPos)
        {
            // The light is stored even when no top-view camera exists, but then the flag stays
            // false and Update will not move it.
            m_CurrentLight = light;

            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                m_bIsOperation = true;

                // Update adds this offset to later pointer positions, so the light keeps its
                // distance from the cursor instead of jumping under it. Example: a light at screen
                // (300,200) and a pointer at (310,195) give an offset of (-10,5) in x and y.
                m_vDPos = camera.WorldToScreenPoint(m_CurrentLight.GetPosition()) - vPos;
            }
        }

        public void BeginAreaLightCtrlOperation(EmLight light, Vector3 vPos, int index, Vector3 point)
        {
            m_CurrentLight = light;

            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                m_bIsAreaCtrlOpertion = true;

                // Unlike the other modes, this one keeps absolute screen positions rather than an
                // offset.
                m_vCtrlStartPos = vPos;
                m_AreaLightPointIndex = index;
                m_vCtrlPos = point;
            }
        }

        /// <summary>
        /// 开始对灯组操作
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="vPos"></param>
        public void BeginObjectGroupOperation(ObjectGroup obj, Vector3 vPos)
        {
            m_objectGroup = obj;

            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                m_bIsObjectGroupOperation = true;

                // Same offset scheme as BeginOperation, measured from the group's position.
                m_vDPos = camera.WorldToScreenPoint(m_objectGroup.GetPosition()) - vPos;
            }
        }

        /// <summary>
        /// 开始对多选对象操作
        /// </summary>
        /// <param name="lstObj"></param>
        /// <param name="vPos"></param>
        public void BeginMultiSelectOperation(List<Spawn3D> lstObj, Vector3 vPos)
        {
            m_LstObj = lstObj;

            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                // Holds one offset per object in the same order as lstObj, which Update indexes in
                // parallel. The list passed in is held by reference.
                m_vlstDPos = new List<Vector3>();

                m_bIsMultiSelectOperation = true;
                
                for(int i = 0; i < lstObj.Count; i++)
                {
                    m_vlstDPos.Add(camera.WorldToScreenPoint(lstObj[i].GetPosition()) - vPos);
                }
            }
        }

        /// <summary>
        /// 开始太阳操作
        /// </summary>
        /// <param name="vPos">屏幕坐标</param>
        /// <param name="roomCenter">房间中心</param>
        public void BeginSunOperation(Vector3 vPos, Vector2 roomCenter)
        {
            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                m_bIsSunOperation = true;

                m_vRoomCenter = roomCenter;

                m_vDSunPos = camera.WorldToScreenPoint(House.Instance().UnrealSun.Postion) - vPos;

                // Offset plus pointer cancels back to the sun's own screen position, so the drag
                // starts where the sun is drawn.
                m_CurrSunPos = m_vDSunPos + vPos;
            }
        }

        /// <summary>
        /// 开始灯操作Handle
        /// </summary>
        /// <param name="vPos">屏幕坐标</param>
        public void BeginHandleOperation(Vector3 vPos)
        {
            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                // m_CurrentLight must already be set, either through BeginOperation or through
                // CurrentLight.
                m_vDHandlePos = camera.WorldToScreenPoint(m_CurrentLight.GetHandle3DPos()) - vPos;

                m_HandlePos = vPos + m_vDHandlePos;

                m_bIsHandleOperation = true;
            }
        }

        public void BeginGroupHandleOperation(Vector3 vPos)
        {
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                // m_objectGroup must already be set, either through BeginObjectGroupOperation or
                // through LightGroup.
                m_vDHandlePos = camera.WorldToScreenPoint(m_objectGroup.GetHandle3DPos()) - vPos;

                m_HandlePos = vPos + m_vDHandlePos;

                m_bIsGroupHandleOperation = true;
            }
        }

        public void BeginUIHandleOperation(Vector2 vPos, Vector2 centerPos, Vector3[] points, EmLight light)
        {
            m_CurrentLight = light;

            // Works purely in UI coordinates and needs no camera, so the flag is set without
            // condition.
            m_bIsUIHandleOperation = true;

            m_vDUIHandlePos = GetHandleHeadCenterPoint(centerPos, points) - vPos;

            m_UIHandlePos = vPos + m_vDUIHandlePos;
        }

        public void EndRectSelect()
        {
            m_bIsRectSelect = false;

            SelectionManager.Instance().SetRectSelecte(false);
        }

        public void EndOperatoin()
        {
            m_bIsOperation = false;

            // Clearing the light also stops handle and area control updates in Update, because
            // those are nested under the same null check.
            m_CurrentLight = null;

            m_AdsorbData.IsPress = false;
        }

        public void EndAreaLightCtrlOperatoin()
        {
            m_bIsAreaCtrlOpertion = false;

            m_CurrentLight = null;
        }

        public void EndObjectGroupOperatoin()
        {
            m_bIsObjectGroupOperation = false;

            m_objectGroup = null;

            m_AdsorbData.IsPress = false;
        }

        public void EndMultiSelectOperatoin()
        {
            m_bIsMultiSelectOperation = false;

            m_LstObj = null;
        }

        public void EndSunOperation()
        {
            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                // The sun position is written back to the house only here; during the drag only
                // m_CurrSunPos moves.
                var floor = House.Instance().GetCurrentFloor();

                // Converts the last dragged screen position back to world space.
                var vTargetRot = camera.ScreenToWorldPoint(m_CurrSunPos);

                // Skips the write when the sun moved less than the 0.001 tolerance passed to
                // CGMath.IsZeroVector.
                if (!CGMath.IsZeroVector(House.Instance().UnrealSun.Postion - vTargetRot, 0.001f))
                {
                    House.Instance().UnrealSun.Postion = vTargetRot;

                    // Re-aims the sun at the current floor's bound centre, lifted to 3D by
                    // CGMath.Vector2ToVector3 with 0, and keeps the sun's existing AngleX.
                    House.Instance().UnrealSun.SetSun(House.Instance().UnrealSun.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center, 0f));
                }

                // This is cleared only when a top-view camera exists, so without one
                // IsSunOperation stays true.
                m_bIsSunOperation = false;
            }
        }

        public void EndHandleOperatoin()
        {
            m_bIsHandleOperation = false;

            m_CurrentLight = null;
        }

        public void EndGroupHandleOperation()
        {
            m_bIsGroupHandleOperation = false;

            m_objectGroup = null;
        }

        public void EndUIHandleOperatoin()
        {
            m_bIsUIHandleOperation = false;
        }

        public void UpateUIHandle(Vector2 vPos, Vector2 vCenter)
        {
            // The head follows the pointer only while BeginUIHandleOperation's flag is set.
            if (m_bIsUIHandleOperation)
            {
                m_UIHandlePos = vPos + m_vDUIHandlePos;
            }
        }

        /// <summary>
        /// Called for each pointer position. The target branches exclude each other: a non-null
        /// m_CurrentLight wins over m_LstObj, which wins over m_objectGroup, so a light reference
        /// left set blocks multi-select and group moves. The sun branch runs regardless of them.
        /// </summary>
        public void Update(Vector3 vPos)
        {
            Camera camera = GetCameraOfTopViwe();

            // Cleared on every call, so the snapping data reports only a snap found in this call.
            m_AdsorbData.IsPress = false;

            if (null != camera)
            {
                if (null != m_CurrentLight)
                {
                    if (m_bIsOperation)
                    {
                        Vector3 vTargetPos = camera.ScreenToWorldPoint((vPos + m_vDPos));

                        // Lights that do not snap keep their height; only their horizontal
                        // position follows the pointer.
                        vTargetPos.y = m_CurrentLight.GetPosition().y;

                        // Spot and point lights snap to other spot and point lights. Other light
                        // types move freely.
                        if (m_CurrentLight.GetLightType() == LightType.Spot || m_CurrentLight.GetLightType() == LightType.Point)
                        {
                            List<Vector3> lstVector3 = new List<Vector3>();

                            Vector3 vTargetAbsPos;

                            bool bIsHasTargetPos = HasTargetPos(vPos + m_vDPos, m_CurrentLight, lstVector3, out vTargetAbsPos);

                            m_AdsorbData = new AdsorbData();

                            m_AdsorbData.IsPress = bIsHasTargetPos;
                            if (bIsHasTargetPos)
                            {
                                m_AdsorbData.NearlyPositions = lstVector3;
                                m_AdsorbData.TargetPosition = vTargetAbsPos;
                            }
                            // vTargetAbsPos is the screen point after snapping. It equals pointer
                            // plus offset when nothing lined up.
                            m_CurrentLight.SetPosition(camera.ScreenToWorldPoint(vTargetAbsPos));
                        }
                        else
                        {
                            m_CurrentLight.SetPosition(vTargetPos);
                        }
                    }

                    if (m_bIsHandleOperation)
                    {
                        m_HandlePos = vPos + m_vDHandlePos;

                        // Each call turns the light by at most one step toward the handle.
                        UpdateRotation();
                    }

                    if (m_bIsAreaCtrlOpertion)
                    {
                        // Resizes from the movement since the previous call.
                        UpdateAreaLightWidthAndLengh(vPos);
                    }
                }
                else if (null != m_LstObj)
                {
                    if (m_bIsMultiSelectOperation)
                    {
                        for (int i = 0; i < m_LstObj.Count; i++)
                        {
                            // Each object keeps its own Begin-time offset, so the whole selection
                            // moves together.
                            m_LstObj[i].SetPosition(camera.ScreenToWorldPoint((vPos + m_vlstDPos[i])));
                        }
                    }
                }
                else if (null != m_objectGroup)
                {
                    if (m_bIsGroupHandleOperation)
                    {
                        m_HandlePos = vPos + m_vDHandlePos;

                        UpdateGroupRotation();
                    }

                    if (m_bIsObjectGroupOperation)
                    {
                        m_objectGroup.SetPosition(camera.ScreenToWorldPoint((vPos + m_vDPos)));
                    }
                }

                if (m_bIsSunOperation)
                {
                    // Only the on-screen sun marker moves here; EndSunOperation converts and
                    // commits it.
                    m_CurrSunPos = vPos + m_vDSunPos;
                }
            }
        }

        /// <summary>
        /// Snaps a screen point to the other spot and point lights on the current floor. A
        /// coordinate is replaced by another light's projected x or y when CGMath.IsZeroFloat
        /// accepts their difference with tolerance 10. nearlyPos receives the screen positions of
        /// the matching lights, and the return value tells whether any coordinate snapped.
        /// </summary>
        private bool HasTargetPos(Vector3 vPos, EmLight light, List<Vector3> nearlyPos, out Vector3 targetAbsPos)
        {
            bool bIsHasTargetPos = false;

            nearlyPos.Clear();

            Camera camera = GetCameraOfTopViwe();

            Vector3 XPos = Vector3.zero;
            Vector3 YPos = Vector3.zero;

            float xRight = vPos.x;
            float yRight = vPos.y;
            float zRight = vPos.z;

            if (null != camera)
            {
                List<EmLight> lights = House.Instance().GetCurrentFloor().GetAllSpotAndPointLights(false);
                if (lights.Count > 2)
                {
                    bool bIsGotTarget1 = false;
                    bool bIsGotTarget2 = false;

                    // Removes the dragged light so it cannot snap to itself.
                    lights.Remove(light);

                    // Every match overwrites XPos and xRight, so when several lights line up, the
                    // last in list order wins.
                    for (int i = 0; i < lights.Count; i++)
                    {
                        Vector3 vLightScreenPos = camera.WorldToScreenPoint(lights[i].GetPosition());

                        if (CGMath.IsZeroFloat((vPos.x - vLightScreenPos.x), 10))
                        {
                            XPos = vLightScreenPos;

                            // Example: a dragged point at x 403 and a light at screen x 398 give
                            // xRight 398, so the result lines up vertically with that light.
                            xRight = vLightScreenPos.x;

                            bIsHasTargetPos = true;

                            bIsGotTarget1 = true;
                        }
                    }
                    if (bIsGotTarget1)
                    {
                        nearlyPos.Add(XPos);
                    }

                    for (int i = 0; i < lights.Count; i++)
                    {
                        Vector3 vLightScreenPos = camera.WorldToScreenPoint(lights[i].GetPosition());

                        // The same pass on y, which can snap independently of x and so can add a
                        // second guide position.
                        if (CGMath.IsZeroFloat((vPos.y - vLightScreenPos.y), 10))
                        {
                            YPos = vLightScreenPos;

                            yRight = vLightScreenPos.y;

                            bIsHasTargetPos = true;

                            bIsGotTarget2 = true;
                        }
                    }
                    if (bIsGotTarget2)
                    {
                        nearlyPos.Add(YPos);
                    }
                }
                else if(lights.Count == 2)
                {
                    //显示单个吸附线
                    for (int i = 0; i < lights.Count; i++)
                    {
                        // With two lights only the other one is tested. An x match takes
                        // precedence over a y match, and both record the light in XPos.
                        if (light != lights[i])
                        {
                            Vector3 vLightScreenPos = camera.WorldToScreenPoint(lights[i].GetPosition());
                            if (CGMath.IsZeroFloat((vPos.x - vLightScreenPos.x), 10))
                            {
                                XPos = vLightScreenPos;

                                xRight = vLightScreenPos.x;

                                bIsHasTargetPos = true;
                            }
                            else if (CGMath.IsZeroFloat((vPos.y - vLightScreenPos.y), 10))
                            {
                                XPos = vLightScreenPos;

                                yRight = vLightScreenPos.y;

                                bIsHasTargetPos = true;
                            }
                        }
                    }
                    nearlyPos.Add(XPos);
                }
            }
            // Coordinates with no match keep the input values, including z.
            targetAbsPos = new Vector3(xRight, yRight, zRight);

            return bIsHasTargetPos;
        }

        /// <summary>
        /// 更新灯光旋转角度
        /// </summary>
        private void UpdateRotation()
        {
            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                Vector3 fromScreen = camera.WorldToScreenPoint(m_CurrentLight.GetPosition());
                Vector3 toPos = camera.WorldToScreenPoint(m_CurrentLight.GetHandle3DPos()) - fromScreen;
                Vector3 targetPos = m_HandlePos - fromScreen;
                // Steps only when the handle lags the pointer by more than 5 degrees. The cast
                // truncates, so 5.9 degrees does not count.
                if ((int)Vector3.Angle(toPos, targetPos) > 5)
                {
                    int angleY = (int)Mathf.Round(m_CurrentLight.GetRotation().eulerAngles.y);
                    // Snaps the yaw to multiples of 5; the yaw is at least 0, so the remainder is
                    // too. Example: yaw 37 gives remainder 2, so a positive CGMath.VectorCross
                    // sets 37 - 7 = 30 and any other result sets 37 + 3 = 40. A yaw of 35 gives 30
                    // or 40.
                    int yyy = angleY % 5;
                    if (CGMath.VectorCross(toPos, targetPos) > 0)
                    {
                        int tmp = angleY - (5 + yyy);
                        // Roll is reset to 0 here, while the group version keeps it.
                        m_CurrentLight.SetRotation(Quaternion.Euler(m_CurrentLight.GetRotation().eulerAngles.x, tmp, 0));
                    }
                    else
                    {
                        int tmp = angleY + (5 - yyy);
                        m_CurrentLight.SetRotation(Quaternion.Euler(m_CurrentLight.GetRotation().eulerAngles.x, tmp, 0));
                    }
                }
            }
        }

        /// <summary>
        /// 更新灯组旋转角度
        /// </summary>
        private void UpdateGroupRotation()
        {
            Camera camera = GetCameraOfTopViwe();

            if (null != camera)
            {
                Vector3 fromScreen = camera.WorldToScreenPoint(m_objectGroup.GetPosition());
                Vector3 toPos = camera.WorldToScreenPoint(m_objectGroup.GetHandle3DPos()) - fromScreen;
                Vector3 targetPos = m_HandlePos - fromScreen;

                if ((int)Vector3.Angle(toPos, targetPos) > 5)
                {
                    // Same 5-degree stepping as UpdateRotation, applied to the group and keeping
                    // its x and z angles.
                    int angleY = (int)Mathf.Round(m_objectGroup.GetRotation().eulerAngles.y);

                    int yyy = angleY % 5;

                    if (CGMath.VectorCross(toPos, targetPos) > 0)
                    {
                        int tmp = angleY - (5 + yyy);

                        m_objectGroup.SetRotation(Quaternion.Euler(m_objectGroup.GetRotation().eulerAngles.x, tmp, m_objectGroup.GetRotation().eulerAngles.z));
                    }
                    else
                    {
                        int tmp = angleY + (5 - yyy);

                        m_objectGroup.SetRotation(Quaternion.Euler(m_objectGroup.GetRotation().eulerAngles.x, tmp, m_objectGroup.GetRotation().eulerAngles.z));
                    }
                }
            }
        }

        /// <summary>
        /// Turns the UI arrow object 2 degrees about z per call. The direction comes from the sign
        /// of CGMath.VectorCross between the arrow's head direction and the offset from the head
        /// centre to the handle position. The light's pitch becomes 360 minus the new z angle, and
        /// its yaw is kept. Example: z 30 becomes 28 or 32, giving pitch 332 or 328.
        /// </summary>
        public void UpdateUIHandleRotation(Vector2 vCenter, Vector3[] points, GameObject obj)
        {
            m_vDUIHandlePos = GetHandleHeadCenterPoint((Vector2)obj.transform.position, points) - vCenter;

            //箭头指向的UI中心位置
            m_UIHandlePos = vCenter + m_vDUIHandlePos;

            Vector2 vTargetPos = GetHandleHeadCenterPoint(vCenter, points);
            Vector3 vCenterDir = points[1] - points[2];

            Vector2 direction = (vCenterDir).normalized;

            Vector2 vToPos = m_UIHandlePos - vTargetPos;
            int angleY = (int)Mathf.Round(obj.transform.eulerAngles.z);

            if (CGMath.VectorCross(direction, vToPos) > 0)
            {
                int tmp = angleY - 2;

                m_CurrentLight.SetRotation(Quaternion.Euler(360 - tmp, m_CurrentLight.GetRotation().eulerAngles.y, 0));
                obj.transform.rotation = Quaternion.Euler(0, 0, tmp);
            }
            else
            {
                int tmp = angleY + 2;

                m_CurrentLight.SetRotation(Quaternion.Euler(360 - tmp, m_CurrentLight.GetRotation().eulerAngles.y, 0));
                obj.transform.rotation = Quaternion.Euler(0, 0, tmp);
            }
        }

        /// <summary>
        /// 更新灯光的宽度和长度
        /// </summary>
        /// <param name="vPos"></param>
        private void UpdateAreaLightWidthAndLengh(Vector3 vPos)
        {
            Camera camera = GetCameraOfTopViwe();

            // The camera is not null-checked here; Update calls this only after confirming a
            // top-view camera.
            Vector3 vTargetPos = camera.ScreenToWorldPoint(vPos);

            Vector3 vStartPos = camera.ScreenToWorldPoint(m_vCtrlStartPos);

            Vector3 vPosition = m_CurrentLight.GetPosition();

            Vector3 vDir = vTargetPos - vStartPos;

            Vector3 vTargetControlPos = camera.ScreenToWorldPoint(m_vCtrlPos);

            // Passes the previous and current pointer positions in world space, so ChangeAreaLight
            // receives the movement since the last call, plus the dragged point's index and world
            // position.
            m_CurrentLight.ChangeAreaLight(vTargetPos, vStartPos, m_AreaLightPointIndex, vTargetControlPos);

            m_vCtrlStartPos = vPos;
        }

        /// <summary>
        /// Logs and returns null when the current camera is not a TopViewCamera or has no Camera.
        /// The camera-based Begin methods then leave their flags unset.
        /// </summary>
        private Camera GetCameraOfTopViwe()
        {
            TopViewCamera objTopViewCamera = CameraManager.Instance().Current as TopViewCamera;
            if (null != objTopViewCamera)
            {
                Camera camera = objTopViewCamera.GetCamera();

                if (null != camera)
                {
                    return camera;
                }
                else
                {
                    Debug.Log("The Camera of TopViewCamera is Null");
                    return null;
                }
            }
            else
            {
                Debug.Log("The TopViewCamera is Null");
                return null;
            }
        }

        #endregion ------------------

        #region ----------Handle操作

        public void DrawArrow(Vector2 vCenter, float angle, Vector3[] points)
        {
            // The head sits 1.5 times (points[1] - points[2]) from vCenter. The dashed line starts
            // 0.5 times that vector from vCenter and ends at the head, where a blue circle of
            // radius 10 is drawn.
            Vector2 vTarget = GetHandleHeadCenterPoint(vCenter, points);
            Vector2 vHeadDir = points[2] - points[1];
            Vector2 centerPos = vTarget;
            Vector2 oldPos = vCenter - vHeadDir * 0.5f;

            GLDraw.DrawDashLine2D(oldPos, centerPos, Color.blue, 4);
            GLDraw.DrawCircle2D(centerPos, 10, Color.blue);
        }

        /// <summary>
        /// 是否鼠标移上UIHandle
        /// </summary>
        /// <returns></returns>
        public bool IsHoverUIHandle(Vector2 vPos, Vector2 vCenter, Vector3[] points)
        {
            // Builds a Quad2D from the head centre and the four 15-unit diamond offsets, then
            // tests the pointer with CGMath's scanline point-in-polygon check.
            List<Vector2> lstVector2 = GetHandleHeadPoints();

            Quad2D quad = new Quad2D(GetHandleHeadCenterPoint(vCenter, points), lstVector2[0], lstVector2[1], lstVector2[2], lstVector2[3]);
            if (CGMath.IsPointInPolygonByScanline(vPos, quad.GetVertices()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取handle箭头的中心点
        /// </summary>
        /// <param name="vCenter"></param>
        /// <returns></returns>
        public Vector2 GetHandleHeadCenterPoints(Vector2 vCenter)
        {
            Vector2 vResult = Vector2.zero;

            // Returns vCenter unchanged while m_listPoints is null; otherwise moves it 50 units
            // along m_listPoints[3] - m_listPoints[2].
            if (null != m_listPoints)
            {
                Vector2 vDistance = m_listPoints[3] - m_listPoints[2];
                vResult = vDistance.normalized * 50;
            }

            return vCenter + vResult;
        }

        /// <summary>
        /// 获取handle箭头的中心点
        /// </summary>
        /// <param name="vCenter"></param>
        /// <returns></returns>
        public Vector2 GetHandleHeadCenterPoint(Vector2 vCenter, Vector3[] points)
        {
            Vector2 vTargetPos = Vector2.zero;

            Vector3 vHeadDir = (points[1] - points[0]).normalized * 50;
            vHeadDir = points[2] - points[1];
            // The result is vCenter minus 1.5 times (points[2] - points[1]), so points needs at
            // least three entries. Example: points[1] (0,0), points[2] (10,0) and centre (100,100)
            // give (85,100).
            vTargetPos = vCenter - (Vector2)vHeadDir * 1.5f;

            return vTargetPos;
        }

        public List<Vector2> GetHandleHeadPoints()
        {
            // Offsets of a 15 by 15 diamond around the origin in the order top, bottom, left,
            // right. IsHoverUIHandle passes them to Quad2D by index in this order.
            float width = 15;
            float height = 15;
            Vector2 topVector2 = new Vector2(0, height * 0.5f);
            Vector2 bottomVector2 = new Vector2(0, -height * 0.5f);

            Vector2 leftVector2 = new Vector2(-width * 0.5f, 0);
            Vector2 rightVector2 = new Vector2(width * 0.5f, 0);

            List<Vector2> lstVector2 = new List<Vector2>();
            lstVector2.Add(topVector2);
            lstVector2.Add(bottomVector2);
            lstVector2.Add(leftVector2);
            lstVector2.Add(rightVector2);

            return lstVector2;
        }

        #endregion ------------------

        #region ----------多选操作

        /// <summary>
        /// 多选操作
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="lstLight"></param>
        public void MultipleSelectOperation(Rect rect, out List<EmLight> lstLight)
        {
            // Walks the screen projection of each light's points from GetLightPoint. The first
            // point inside rect of a light outside any object group makes sure the light is
            // selected, adds it to lstLight and ends that light's scan. Every point checked before
            // such a hit goes through the else branch, which calls SelectionManager.Select on
            // lights already selected and drops them from lstLight. This includes every point of a
            // light that never hits.
            lstLight = new List<EmLight>();

            Camera camera = GetCameraOfTopViwe();

            List<EmLight> lights = House.Instance().GetCurrentFloor().GetAllLights(false);
            for (int j = 0; j < lights.Count; j++)
            {
                List<Vector3> listPos = GetLightPoint(lights[j]);

                for (int i = 0; i < listPos.Count; i++)
                {
                    Vector3 point = camera.WorldToScreenPoint(listPos[i]);

                    // Lights in an object group are never collected, even when they are inside the
                    // rectangle.
                    if (rect.Contains(point) && !ObjectGroupTemplate.IsObjectGroupItem(lights[j]))
                    {
                        if (!lights[j].IsSelected)
                        {
                            SelectionManager.Instance().Select(lights[j]);
                        }

                        lstLight.Add(lights[j]);
                        break;
                    }
                    else
                    {
                        if (lights[j].IsSelected)
                        {
                            SelectionManager.Instance().Select(lights[j]);
                        }

                        if (lstLight.Contains(lights[j]))
                        {
                            lstLight.Remove(lights[j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Area lights add each corner and the midpoint of the edge to the next corner; with 4
        /// corners the list holds 1 + 8 = 9 points. Other light types give only their position.
        /// </summary>
        private List<Vector3> GetLightPoint(EmLight light)
        {
            List<Vector3> lstVector3 = new List<Vector3>();

            lstVector3.Add(light.GetPosition());

            switch (light.GetLightType())
            {
                case LightType.Point:

                    break;

                case LightType.Directional:

                    break;

                case LightType.Spot:

                    break;

                case LightType.Area:
                    Vector3[] points = light.GetAreaLightPoints();

                    for (int i = 0; i < points.Length; i++)
                    {
                        // Wraps the last corner back to the first, so the closing edge also gets a
                        // midpoint.
                        int ii = (i + 1) % points.Length;

                        lstVector3.Add(points[i]);
                        lstVector3.Add((points[i] + points[ii]) * 0.5f);
                    }
                    break;
            }

            return lstVector3;
        }

        /// <summary>
        /// 获取矩形
        /// </summary>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        /// <returns></returns>
        public Rect GetRectData(Vector2 firstPoint, Vector2 secondPoint)
        {
            //获取一个包围矩形，矩形的顶点顺序为，o1，o2，o3，o4
            Vector2[] vertices = new Vector2[4];
            // Taking min and max of these corners per axis makes drag direction irrelevant:
            // (200,50) and (100,150) give min (100,50) and max (200,150).
            vertices[0] = firstPoint;
            vertices[1] = new Vector2(firstPoint.x, secondPoint.y);
            vertices[2] = secondPoint;
            vertices[3] = new Vector2(secondPoint.x, firstPoint.y);

            Rect rect = new Rect();
            // The first vertex replaces these ±100000000 seeds, so they never reach the result.
            Vector2 min = new Vector2(100000000, 100000000);
            Vector2 max = -min;

            for (int i = 0; i < vertices.Length; ++i)
            {
                min.x = Mathf.Min(min.x, vertices[i].x);
                min.y = Mathf.Min(min.y, vertices[i].y);

                max.x = Mathf.Max(max.x, vertices[i].x);
                max.y = Mathf.Max(max.y, vertices[i].y);
            }
            rect.min = min;
            rect.max = max;
            return rect;
        }

        public Vector2[] GetRectPoints(Rect rect)
        {
            Vector2 min = rect.min;
            Vector2 max = rect.max;
            Vector2[] vertices = new Vector2[4];

            vertices[0] = min;
            // Vertices are stored in order min, (max.x,min.y), (min.x,max.y), max: the order of
            // a triangle strip.
            vertices[2] = new Vector2(min.x, max.y);

            vertices[3] = max;
            vertices[1] = new Vector2(max.x, min.y);

            return vertices;
        }

        #endregion ----

        #region ---------绘制操作

        public List<Vector2> GetQuadPoints(float angle)
        {
            List<Vector2> lstVector2 = new List<Vector2>();

            // A diamond 30 wide and 40 tall around the origin, in the order top, bottom, left,
            // right, which CGMath.RotateVectors turns by angle about the origin.
            Vector2 topVector2 = new Vector2(0, 20);
            Vector2 bottomVector2 = new Vector2(0, -20);

            Vector2 leftVector2 = new Vector2(-15, 0);
            Vector2 rightVector2 = new Vector2(15, 0);

            lstVector2.Add(topVector2);
            lstVector2.Add(bottomVector2);
            lstVector2.Add(leftVector2);
            lstVector2.Add(rightVector2);

            return CGMath.RotateVectors(lstVector2, Vector2.zero, angle);
        }

        #endregion ----


    }
}
