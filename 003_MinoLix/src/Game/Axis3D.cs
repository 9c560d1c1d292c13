/*
 * Draws and drives a 3D transform gizmo with move, scale and rotate modes for one selected target
 * at a time. ShowAxis picks the target and the mode. The target is either a Spawn3D or a plain
 * GameObject, and the GameObject only supports moving. Each frame, Tick casts a mouse ray to
 * decide which axis handle is hovered, and OnRender draws the handles for the current mode with
 * the hovered one in yellow. A left press on a hovered handle opens an undo action and starts a
 * drag; the mouse-move handlers turn raw mouse deltas into translation, rotation or scale along
 * that axis, and the left release closes the action. Space cycles modes, and an unselect or delete
 * notice from the observed Spawn3D hides the gizmo.
 */
using System;
using System.Collections.Generic;
using MinoLix.HSAction;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MinoLix.Game
{
/// <summary>
/// Singleton that takes input through IEventProcessor and selection or delete notices through
/// IObserver; every field below describes the one target currently shown.
/// </summary>
public class Axis3D : Core.TSingleton<Axis3D>,IEventProcessor, IObserver
{
    /// <summary>
    /// Gizmo mode. AT_Null is the value before ShowAxis; it matches no case in OnRender or Tick, so
    /// nothing is drawn or hit-tested.
    /// </summary>
    public enum EAxisType
    {
        AT_Null = 0,
        AT_Move,
        AT_Scale,
        AT_Rotate,
    }
    
    /// <summary>
    /// Which handle the mouse is over. X, Y and Z map to the red, green and blue handles, and None
    /// means a left press starts no drag.
    /// </summary>
    public enum EHoverType
    {
        None = 0,
        X,
        Y,
        Z,
    }

    /// <summary>
    /// Written by Tick and reset by ChangeMode. The draw methods and the Is...Enable checks read it
    /// during a drag.
    /// </summary>
    private EHoverType m_eHoverAxis = EHoverType.None;
    private EAxisType m_AxisType = EAxisType.AT_Null;
    /// <summary>
    /// True from a left press on a hovered handle until the left release; while it is true, Tick
    /// leaves m_eHoverAxis untouched.
    /// </summary>
    private bool m_bDragAxis = false;
    /// <summary>
    /// Gate for input handling, Tick and drawing. Either ShowAxis overload sets it and HideAxis
    /// clears it.
    /// </summary>
    private bool m_bShowAxis = false;
    /// <summary>
    /// Transform of whichever target ShowAxis was last given; while null, OnRender and Tick do
    /// nothing.
    /// </summary>
    private Transform m_Transform;
    /// <summary>
    /// Magnitude and sign of the target scale, captured in ShowAxis. Scale drags work on magnitudes
    /// and then reapply these signs, so a mirrored axis stays mirrored.
    /// </summary>
    private Vector3 m_vOriginAbsScale = Vector3.one;
    private Vector3 m_vOriginSignScale = Vector3.one;
    /// <summary>
    /// Per-axis relative change of the dragged scale against m_vOriginAbsScale. For example, origin
    /// x 2 and dragged x 2.5 give 0.25. It lengthens the drawn and hit-tested scale arms and is
    /// reset only by ShowAxis or the setter.
    /// </summary>
    private Vector3 m_vDScaleInOnceDrag = Vector3.zero;
    public Vector3 ScaleInOnceDrag
    {
        get { return m_vDScaleInOnceDrag; }
        set { m_vDScaleInOnceDrag = value; }
    }
    /// <summary>
    /// Only one of these two targets drives a drag: m_obj3D for OnMouseMove and the undo actions,
    /// m_gameObj for OnGameObjectMouseMove.
    /// </summary>
    private Spawn3D m_obj3D;
    private GameObject m_gameObj;
    private const float LINE_THICKNESS = 0.07f;
    /// <summary>
    /// Lower bound that ClampScale applies to each scale magnitude.
    /// </summary>
    private const float m_fMinScale = 0.05f;
    /// <summary>
    /// Callback handed to ActionManager.End when a drag on a Spawn3D finishes.
    /// </summary>
    public Action UpdateUndoRedo;

    /// <summary>
    /// Advances the mode on Space. Area lights and non-light objects cycle Move, Scale, Rotate;
    /// other light types toggle only between Move and Rotate, and a state not listed in a switch is
    /// left as it is. Hover is cleared so a stale axis cannot start a drag in the new mode.
    /// </summary>
    private void ChangeMode()
    {
        m_eHoverAxis = EHoverType.None;
        var light = m_obj3D as EmLight;
        if (light != null)
        {
            if (light.GetLightType()==LightType.Area)
            { // area light control
                switch (m_AxisType)
                {
                    case EAxisType.AT_Move:
                    {
                        m_AxisType = EAxisType.AT_Scale;
                        break;
                    }
                    case EAxisType.AT_Scale:
                    {
                        m_AxisType = EAxisType.AT_Rotate;
                        break;
                    }
                    case EAxisType.AT_Rotate:
                    {
                        m_AxisType = EAxisType.AT_Move;
                        break;
                    }
                }
            }
            else
            { // other light types
                switch (m_AxisType)
                {
                    case EAxisType.AT_Move:
                        {
                            m_AxisType = EAxisType.AT_Rotate;
                            break;
                        }
                    case EAxisType.AT_Rotate:
                        {
                            m_AxisType = EAxisType.AT_Move;
                            break;
                        }
                }
            }
        }
        else
        { // other objects' control
            switch (m_AxisType)
            {
                case EAxisType.AT_Move:
                    {
                        m_AxisType = EAxisType.AT_Scale;
                        break;
                    }
                case EAxisType.AT_Scale:
                    {
                        m_AxisType = EAxisType.AT_Rotate;
                        break;
                    }
                case EAxisType.AT_Rotate:
                    {
                        m_AxisType = EAxisType.AT_Move;
                        break;
                    }
            }
        }
    }

    private bool IsMoveState()
    {
        return m_AxisType == EAxisType.AT_Move;
    }
    private bool IsScaleState()
    {
        return m_AxisType == EAxisType.AT_Scale;
    }
    private bool IsRotateState()
    {
        return m_AxisType == EAxisType.AT_Rotate;
    }

    /// <summary>
    /// Hit test for the green ring. It intersects the ray with the plane through the object normal
    /// to its up axis, and accepts a hit point whose distance from the centre is within
    /// CGMath.IsZeroFloat tolerance of 0.5, the radius DrawRotate uses. A return of 0 from
    /// LinePlaneIntersect is also accepted as a hit.
    /// </summary>
    private bool IsHoverOnRotateYGreen(Ray ray)
    {
        Plane rotYPlane = new Plane(m_Transform.up, m_Transform.position);
        Vector3 vRotYGreenCenterInter = Vector3.zero;
        int iRotYGreenRet = CGMath.LinePlaneIntersect(ray.origin, ray.direction, rotYPlane, ref vRotYGreenCenterInter);
        if (iRotYGreenRet > 0)
        {
            if (CGMath.IsZeroFloat(CGMath.VectorSize(vRotYGreenCenterInter - m_Transform.position) - 0.5f))
            {
                return true;
            }
        }
        else if (iRotYGreenRet == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same ring test in the plane normal to the object's right axis, with one extra rule. A hit
    /// point whose direction from the centre has a negative dot with the object's up axis is
    /// rejected, so only one half of the ring counts, as with the half circle drawn for X.
    /// </summary>
    private bool IsHoverOnRotateXRed(Ray ray)
    {
        Plane rotXPlane = new Plane(m_Transform.right, m_Transform.position);
        Vector3 vRotXRedCenterInter = Vector3.zero;
        int iRotXRedRet = CGMath.LinePlaneIntersect(ray.origin, ray.direction, rotXPlane, ref vRotXRedCenterInter);
        if (iRotXRedRet > 0)
        {
            Vector3 vToTarget = vRotXRedCenterInter - m_Transform.position;
            if (CGMath.IsZeroFloat(CGMath.VectorSize(vToTarget) - 0.5f))
            {
                if (Vector3.Dot(vToTarget.normalized, m_Transform.up) < 0)
                {
                    return false;
                }
                return true;
            }
        }
        else if (iRotXRedRet == 0)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// As the red ring test, but in the plane normal to the object's forward axis; the half-ring
    /// rule still uses the up axis.
    /// </summary>
    private bool IsHoverOnRotateZBlue(Ray ray)
    {
        Plane rotZPlane = new Plane(m_Transform.forward, m_Transform.position);
        Vector3 vRotYBlueCenterInter = Vector3.zero;
        int iRotYBlueRet = CGMath.LinePlaneIntersect(ray.origin, ray.direction, rotZPlane, ref vRotYBlueCenterInter);
        if (iRotYBlueRet > 0)
        {
            Vector3 vToTarget = vRotYBlueCenterInter - m_Transform.position;
            if (CGMath.IsZeroFloat(CGMath.VectorSize(vToTarget) - 0.5f))
            {
                if (Vector3.Dot(vToTarget.normalized, m_Transform.up) < 0)
                {
                    return false;
                }
                return true;
            }
        }
        else if (iRotYBlueRet == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Move handles lie along world axes, as DrawMove draws them, not along the object's local
    /// axes. When LineLineIntersection returns 0, the point it gives must lie within 0.01 of the
    /// segment from the object out to 1.2 units, which spans the 1 unit shaft plus the cone up to
    /// 1.2.
    /// </summary>
    private bool IsHoverOnMoveAxisX(Ray ray)
    {
        Vector3 vMoveXIntersection = Vector3.zero;
        int iMoveXRet = CGMath.LineLineIntersection(ray.origin, ray.direction, m_Transform.position, Vector3.right,
                        ref vMoveXIntersection);
        if (iMoveXRet == 0)
        {
            return CGMath.IsPointOnSegment(m_Transform.position, m_Transform.position + Vector3.right * 1.2f,
                vMoveXIntersection, 0.01f);
        }
        return false;
    }

    private bool IsHoverOnMoveAxisY(Ray ray)
    {
        Vector3 vMoveYIntersection = Vector3.zero;
        int iMoveYRet = CGMath.LineLineIntersection(ray.origin, ray.direction, m_Transform.position, Vector3.up,
                        ref vMoveYIntersection);
        if (iMoveYRet == 0)
        {
            return CGMath.IsPointOnSegment(m_Transform.position, m_Transform.position + Vector3.up * 1.2f,
                vMoveYIntersection, 0.01f);
        }
        return false;
    }

    private bool IsHoverOnMoveAxisZ(Ray ray)
    {
        Vector3 vMoveZIntersection = Vector3.zero;
        int iMoveZRet = CGMath.LineLineIntersection(ray.origin, ray.direction, m_Transform.position, Vector3.forward,
                        ref vMoveZIntersection);
        if (iMoveZRet == 0)
        {
            return CGMath.IsPointOnSegment(m_Transform.position, m_Transform.position + Vector3.forward * 1.2f,
                vMoveZIntersection, 0.01f);
        }
        return false;
    }

    /// <summary>
    /// Scale handles follow the object's local right axis, and their hit length grows with the drag
    /// ratio. With m_vDScaleInOnceDrag.x at 0.25, the segment runs 1.45 units: the drawn 1.25 arm
    /// plus 0.2.
    /// </summary>
    private bool IsHoverOnScaleAxisX(Ray ray)
    {
        Vector3 vScaleXIntersection = Vector3.zero;
        int iScaleXRet = CGMath.LineLineIntersection(ray.origin, ray.direction, m_Transform.position, m_Transform.right,
                            ref vScaleXIntersection);
        if (iScaleXRet == 0)
        {
            return CGMath.IsPointOnSegment(m_Transform.position, m_Transform.position + m_Transform.right.normalized * (1.2f + m_vDScaleInOnceDrag.x),
                vScaleXIntersection, 0.01f);
        }
        return false;
    }

    private bool IsHoverOnScaleAxisY(Ray ray)
    {
        Vector3 vScaleYIntersection = Vector3.zero;
        int iScaleYRet = CGMath.LineLineIntersection(ray.origin, ray.direction, m_Transform.position, m_Transform.up,
                            ref vScaleYIntersection);
        if (iScaleYRet == 0)
        {
            return CGMath.IsPointOnSegment(m_Transform.position, m_Transform.position + m_Transform.up.normalized * (1.2f + m_vDScaleInOnceDrag.y),
                vScaleYIntersection, 0.01f);
        }
        return false;
    }

    private bool IsHoverOnScaleAxisZ(Ray ray)
    {
        Vector3 vScaleZIntersection = Vector3.zero;
        int iScaleZRet = CGMath.LineLineIntersection(ray.origin, ray.direction, m_Transform.position, m_Transform.forward,
                            ref vScaleZIntersection);
        if (iScaleZRet == 0)
        {
            return CGMath.IsPointOnSegment(m_Transform.position, m_Transform.position + m_Transform.forward.normalized * (1.2f + m_vDScaleInOnceDrag.z),
                vScaleZIntersection, 0.01f);
        }
        return false;
    }

    /// <summary>
    /// These nine checks combine hovered axis and mode, so at most one is true at a time;
    /// OnMouseMove picks its branch from them.
    /// </summary>
    private bool IsRotateYEnable()
    {
        return m_eHoverAxis == EHoverType.Y && m_AxisType == EAxisType.AT_Rotate;
    }
    private bool IsRotateXEnable()
    {
        return m_eHoverAxis == EHoverType.X && m_AxisType == EAxisType.AT_Rotate;
    }
    private bool IsRotateZEnable()
    {
        return m_eHoverAxis == EHoverType.Z && m_AxisType == EAxisType.AT_Rotate;
    }

    private bool IsMoveXEnable()
    {
        return m_eHoverAxis == EHoverType.X && m_AxisType == EAxisType.AT_Move;
    }
    private bool IsMoveYEnable()
    {
        return m_eHoverAxis == EHoverType.Y && m_AxisType == EAxisType.AT_Move;
    }
    private bool IsMoveZEnable()
    {
        return m_eHoverAxis == EHoverType.Z && m_AxisType == EAxisType.AT_Move;
    }

    private bool IsScaleXEnable()
    {
        return m_eHoverAxis == EHoverType.X && m_AxisType == EAxisType.AT_Scale;
    }
    private bool IsScaleYEnable()
    {
        return m_eHoverAxis == EHoverType.Y && m_AxisType == EAxisType.AT_Scale;
    }
    private bool IsScaleZEnable()
    {
        return m_eHoverAxis == EHoverType.Z && m_AxisType == EAxisType.AT_Scale;
    }

    /// <summary>
    /// Move arrows: a 1 unit shaft and a cone from 1 to 1.2 units along each world axis. Their size
    /// and direction do not change with the object's rotation or scale.
    /// </summary>
    private void DrawMove()
    {
        Vector3 vWorldPos = m_Transform.position;

        Vector3 vRightInWorld = Vector3.right;
        Vector3 vUpInWorld = Vector3.up;
        Vector3 vForwardInWorld = Vector3.forward;

        Color lineColorForX = m_eHoverAxis == EHoverType.X ? Color.yellow : Color.red;
        GLDraw.DrawThickLine3D(vWorldPos, vWorldPos + vRightInWorld, lineColorForX, 32, LINE_THICKNESS);
        GLDraw.DrawCircleCone(vWorldPos + vRightInWorld, vWorldPos + vRightInWorld * 1.2f, LINE_THICKNESS, lineColorForX, 100);

        Color lineColorForY = m_eHoverAxis == EHoverType.Y ? Color.yellow : Color.green;

        GLDraw.DrawThickLine3D(vWorldPos, vWorldPos + vUpInWorld, lineColorForY, 32, LINE_THICKNESS);
        GLDraw.DrawCircleCone(vWorldPos + vUpInWorld, vWorldPos + vUpInWorld * 1.2f, LINE_THICKNESS, lineColorForY, 100);

        Color lineColorForZ = m_eHoverAxis == EHoverType.Z ? Color.yellow : Color.blue;

        GLDraw.DrawThickLine3D(vWorldPos, vWorldPos + vForwardInWorld, lineColorForZ, 32, LINE_THICKNESS);
        GLDraw.DrawCircleCone(vWorldPos + vForwardInWorld, vWorldPos + vForwardInWorld * 1.2f, LINE_THICKNESS, lineColorForZ, 100);       
    }

    /// <summary>
    /// Scale arms follow the object's axes through localToWorldMatrix, normalised so the object's
    /// own scale does not stretch them. X and Z fall back to Transform.right and forward when that
    /// scale component is not positive. Each arm is 1 unit plus the drag ratio long, with a cube at
    /// its tip; a ratio of -0.5 draws a half-length arm.
    /// </summary>
    private void DrawScale()
    {
        Vector3 vWorldPos = m_Transform.position;

        Vector3 vRightInWorld = m_Transform.localScale.x > 0 ? 
            m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(1.0f, 0.0f, 0.0f)).normalized : m_Transform.right.normalized;

        Vector3 vUpInWorld = m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(0.0f, 1.0f, 0.0f)).normalized;

        Vector3 vForwardInWorld = m_Transform.localScale.z > 0 ? 
            m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(0.0f, 0.0f, 1.0f)).normalized : m_Transform.forward.normalized;

        Color lineColorForX = m_eHoverAxis == EHoverType.X ? Color.yellow : Color.red;
        Vector3 vAddRight = vRightInWorld * (1.0f + m_vDScaleInOnceDrag.x) + vWorldPos;
        GLDraw.DrawThickLine3D(vWorldPos, vAddRight, lineColorForX, 32, LINE_THICKNESS);
        GLDraw.DrawCube(vAddRight, vUpInWorld, vRightInWorld, LINE_THICKNESS, lineColorForX);

        Color lineColorForY = m_eHoverAxis == EHoverType.Y ? Color.yellow : Color.green;
        Vector3 vAddUp = vUpInWorld * (1.0f + m_vDScaleInOnceDrag.y) + vWorldPos;
        GLDraw.DrawThickLine3D(vWorldPos, vAddUp, lineColorForY, 32, LINE_THICKNESS);
        GLDraw.DrawCube(vAddUp, vUpInWorld, vRightInWorld, LINE_THICKNESS, lineColorForY);

        Color lineColorForZ = m_eHoverAxis == EHoverType.Z ? Color.yellow : Color.blue;
        Vector3 vAddForward = vForwardInWorld * (1.0f + m_vDScaleInOnceDrag.z) + vWorldPos;
        GLDraw.DrawThickLine3D(vWorldPos, vAddForward, lineColorForZ, 32, LINE_THICKNESS);
        GLDraw.DrawCube(vAddForward, vUpInWorld, vForwardInWorld, LINE_THICKNESS, lineColorForZ);      
    }

    /// <summary>
    /// Rotation rings of radius 0.5 around the object's local axes. Y is a full circle in the
    /// right-forward plane, X and Z are half circles, and all use the same radius the hover tests
    /// check.
    /// </summary>
    private void DrawRotate()
    {
        Vector3 vWorldPos = m_Transform.position;

        Vector3 vRightInWorld = m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(1.0f, 0.0f, 0.0f)).normalized;
        Vector3 vUpInWorld = m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(0.0f, 1.0f, 0.0f)).normalized;
        Vector3 vForwardInWorld = m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(0.0f, 0.0f, 1.0f)).normalized;

        Color yColor = m_eHoverAxis == EHoverType.Y ? Color.yellow : Color.green;
        GLDraw.DrawCircle3D(vWorldPos, vRightInWorld, vForwardInWorld, 0.5f, 100, yColor);

        Color xColor = m_eHoverAxis == EHoverType.X ? Color.yellow : Color.red;
        GLDraw.DrawHalfCircle3D(vWorldPos, vForwardInWorld, vUpInWorld, 0.5f, 100, xColor, false);

        Color zColor = m_eHoverAxis == EHoverType.Z ? Color.yellow : Color.blue;
        GLDraw.DrawHalfCircle3D(vWorldPos, vRightInWorld, vUpInWorld, 0.5f, 100, zColor, false);
    }

    /// <summary>
    /// Selects a Spawn3D as the target. Lights report their scale through GetScaleForAxis instead
    /// of GetScale. The signs and magnitudes of that value become the baseline for every later
    /// scale drag, and the drag ratio restarts at zero. Registering as an observer lets OnNotify
    /// hide the gizmo when the object is unselected or deleted.
    /// </summary>
    public void ShowAxis(Spawn3D obj3D, EAxisType AxisType)
    {
        if (obj3D == null)
        {
            return;
        }

        m_obj3D = obj3D;
        m_Transform = m_obj3D.GetTransform();
        m_AxisType = AxisType;
        m_bShowAxis = true;

        var light = m_obj3D as EmLight;
        Vector3 vOriginScale = light != null ? light.GetScaleForAxis() : m_obj3D.GetScale();
        m_vOriginSignScale = GetSignVector(vOriginScale);
        m_vOriginAbsScale = GetAbsVector(vOriginScale);
        m_vDScaleInOnceDrag = Vector3.zero;

        obj3D.AddObserver(this);
    }

    /// <summary>
    /// Selects a plain GameObject. Only the move branches of OnGameObjectMouseMove act on it, and
    /// no observer or undo action is set up for it.
    /// </summary>
    public void ShowAxis(GameObject obj, EAxisType AxisType)
    {
        if (null == obj)
        {
            return;
        }

        m_gameObj = obj;
        m_Transform = obj.transform;
        m_AxisType = AxisType;
        m_bShowAxis = true;
    }

    /// <summary>
    /// Stops drawing, hit testing and input handling, and unsubscribes from the Spawn3D. The target
    /// references stay set, so GetCurrentAxisObj still returns the last object.
    /// </summary>
    public void HideAxis()
    {
        m_bShowAxis = false;
        if (m_obj3D != null)
        {
            m_obj3D.RemoveObserver(this);
        }
    }

    public Spawn3D GetCurrentAxisObj()
    {
        return m_obj3D;
    }

    /// <summary>
    /// Draws the handles for the current mode. It draws nothing before a target is shown or after
    /// HideAxis.
    /// </summary>
    public void OnRender()
    {
        if (m_Transform == null || !m_bShowAxis)
        {
            return;
        }

        switch (m_AxisType)
        {
            case EAxisType.AT_Move:
                {
                    DrawMove();
                    break;
                }
            case EAxisType.AT_Rotate:
                {
                    DrawRotate();
                    break;
                }
            case EAxisType.AT_Scale:
                {
                    DrawScale();
                    break;
                }
        }
    }

    /// <summary>
    /// The undo action is opened before any mouse move changes the object, so each drag is
    /// bracketed by one Begin in AddAction and one End in EndDrag.
    /// </summary>
    private void BeginDrag()
    {
        m_bDragAxis = true;
        AddAction();
    }

    /// <summary>
    /// Closes the action opened by AddAction. It picks the ActionManager with the same light test
    /// AddAction uses, so End reaches the manager Begin used. For a GameObject target, only the
    /// drag flag is cleared.
    /// </summary>
    private void EndDrag()
    {
        if (m_obj3D != null)
        {
            m_bDragAxis = false;
            ObjectGroup group = m_obj3D as ObjectGroup;
            if (m_obj3D is EmLight || (group != null && group.ChildrenCount > 0 && group.Children[0] is EmLight))
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(UpdateUndoRedo);
            }
            else
            {
                ActionManager.Get(ActionType.AMT_3D).End(UpdateUndoRedo);
            }
        }
        else if (m_gameObj != null)
        {
            m_bDragAxis = false;
        }
    }

    /// <summary>
    /// Raises each component below 0.05 to 0.05. Inputs are magnitudes after the drag delta and can
    /// fall below zero; for example, (-0.3, 1, 3) becomes (0.05, 1, 3).
    /// </summary>
    private Vector3 ClampScale(Vector3 vScale)
    {
        Vector3 vOut = vScale;

        if (vScale.x < m_fMinScale)
        {
            vOut.x = m_fMinScale;
        }

        if (vScale.y < m_fMinScale)
        {
            vOut.y = m_fMinScale;
        }

        if (vScale.z < m_fMinScale)
        {
            vOut.z = m_fMinScale;
        }

        return vOut;
    }

    /// <summary>
    /// Starts a drag only when Tick has marked a handle as hovered; returning true consumes the
    /// click.
    /// </summary>
    public bool OnLButtonDown(Vector3 pos)
    {
        if (!m_bShowAxis)
        {
            return false;
        }

        if (m_eHoverAxis != EHoverType.None)
        {
            BeginDrag();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calls EndDrag on every release while shown, and reports whether a drag was running, so a
    /// plain click is not consumed.
    /// </summary>
    public bool OnLButtonUp(Vector3 pos)
    {
        if (!m_bShowAxis)
        {
            return false;
        }

        bool bRet = m_bDragAxis;
        EndDrag();
        return bRet;
    }

    public bool OnRButtonDown(Vector3 pos)
    {
        return false;
    }

    public bool OnRButtonUp(Vector3 pos)
    {
        return false;
    }

    /// <summary>
    /// Applies one frame of drag to the Spawn3D target from Unity's Mouse X and Mouse Y axes. Move
    /// and scale ask getX, getY or getZ which screen direction the chosen axis runs along, and with
    /// which sign, then take the matching mouse delta. The method returns true whenever a drag is
    /// active, even if the delta is zero.
    /// </summary>
    public bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
    {
        if (m_bDragAxis)
        {
            float fDeltaX = Input.GetAxis("Mouse X");
            float fDeltaY = Input.GetAxis("Mouse Y");

            // Rotation uses whichever mouse delta is larger in size; X 0.3 and Y -0.6 give -0.6.
            float fHoverDelta = Mathf.Abs(fDeltaX) > Mathf.Abs(fDeltaY) ?
                fDeltaX : fDeltaY;

            EHoverType eHoverAxis = EHoverType.None;

            var light = m_obj3D as EmLight;
            var isLight = light != null;
            // Scale starts each frame from the object's current magnitude, so successive deltas
            // accumulate through the object itself.
            Vector3 vInitAbsScale = GetAbsVector(isLight ? light.GetScaleForAxis() : m_obj3D.GetScale());

            Vector3 vRotAxis = Vector3.zero;
            float fRotDegree = 0.0f;
            Vector3 vPosOff = Vector3.zero;
            
            if (IsRotateYEnable())
            {
                vRotAxis = m_obj3D.GetTransform().up;
                // Five degrees per mouse unit with the sign flipped: a delta of 0.4 gives -2
                // degrees about the object's own axis.
                fRotDegree = -fHoverDelta * 5.0f;
            }
            else if (IsRotateXEnable())
            {
                vRotAxis = m_obj3D.GetTransform().right;
                fRotDegree = -fHoverDelta * 5.0f;
            }
            else if (IsRotateZEnable())
            {
                vRotAxis = m_obj3D.GetTransform().forward;
                fRotDegree = -fHoverDelta * 5.0f;
            }
            else if (IsMoveXEnable())
            {
                // World X move, 0.25 units per mouse unit along whichever screen direction world X
                // projects onto. If getX returns 0 (axis seen end-on), no offset is made.
                float fSign = 0;
                if (getX(m_obj3D.GetTransform(), out fSign, false) == 1)
                {
                    vPosOff = new Vector3(fDeltaX * 0.25f * fSign, 0, 0);
                }
                else if(getX(m_obj3D.GetTransform(), out fSign, false) == 2)
                {
                    vPosOff = new Vector3(fDeltaY * 0.25f * fSign, 0, 0);
                }
            }
            else if (IsMoveYEnable())
            {
                float fSign = 0;
                if (getY(m_obj3D.GetTransform(), out fSign, false) == 1)
                {
                    vPosOff = new Vector3(0, fDeltaX * 0.25f * fSign, 0);
                }
                else if (getY(m_obj3D.GetTransform(), out fSign, false) == 2)
                {
                    vPosOff = new Vector3(0, fDeltaY * 0.25f * fSign, 0);
                }
            }
            else if (IsMoveZEnable())
            {
                float fSign = 0;
                if (getZ(m_obj3D.GetTransform(), out fSign, false) == 1)
                {
                    vPosOff = new Vector3(0, 0, fDeltaX * 0.25f * fSign);
                }
                else if (getZ(m_obj3D.GetTransform(), out fSign, false) == 2)
                {
                    vPosOff = new Vector3(0, 0, fDeltaY * 0.25f * fSign);
                }
            }
            else if (IsScaleXEnable())
            {
                eHoverAxis = EHoverType.X;
                float fSign = 0;

                // Scale step per mouse unit is 1.0 for lights and 0.1 for other objects. isSelf is
                // true here, so the object's local axis decides the screen direction.
                float fAxisValue = isLight ? 1.0f : 0.1f;
                if (getX(m_obj3D.GetTransform(), out fSign, true) == 1)
                {
                    vInitAbsScale.x += fDeltaX * fAxisValue * fSign;
                }
                else if (getX(m_obj3D.GetTransform(), out fSign, true) == 2)
                { 
                    vInitAbsScale.x += fDeltaY * fAxisValue * fSign;
                }
            }
            else if (IsScaleYEnable())
            {
                eHoverAxis = EHoverType.Y;
                float fSign = 0;

                float fAxisValue = isLight ? 1.0f : 0.1f;
                if (getY(m_obj3D.GetTransform(), out fSign, true) == 1)
                {
                    vInitAbsScale.y += fDeltaX * fAxisValue * fSign;
                }
                else if (getY(m_obj3D.GetTransform(), out fSign, true) == 2)
                { 
                    vInitAbsScale.y += fDeltaY * fAxisValue * fSign;
                }
            }
            else if (IsScaleZEnable())
            {
                eHoverAxis = EHoverType.Z;
                float fSign = 0;

                float fAxisValue = isLight ? 1.0f : 0.1f;
                if (getZ(m_obj3D.GetTransform(), out fSign, true) == 1)
                {
                    vInitAbsScale.z += fDeltaX * fAxisValue * fSign;
                }
                else if (getZ(m_obj3D.GetTransform(), out fSign, true) == 2)
                { 
                    vInitAbsScale.z += fDeltaY * fAxisValue * fSign;
                }
            }

            // Applied on every drag frame; in rotate and scale modes vPosOff stays zero, so the
            // position is unchanged.
            m_obj3D.SetPosition(m_obj3D.GetPosition() + vPosOff);

            if (IsRotateXEnable() || IsRotateYEnable() || IsRotateZEnable())
            {
                // Point lights are never rotated. Every other target, including other light types,
                // is.
                if (!(m_obj3D is EmLight) || !((m_obj3D as EmLight).IsPointLight()))
                {
                    m_obj3D.SetRotation(fRotDegree, vRotAxis);
                }
            }

            if (IsScaleXEnable() || IsScaleYEnable() || IsScaleZEnable())
            {
                // Ratios are relative to the scale captured in ShowAxis. Origin y 4 and new y 3
                // give -0.25, which shortens the drawn Y arm to 0.75.
                vInitAbsScale = ClampScale(vInitAbsScale);
                float fDx = (vInitAbsScale.x - m_vOriginAbsScale.x) / m_vOriginAbsScale.x;
                float fDy = (vInitAbsScale.y - m_vOriginAbsScale.y) / m_vOriginAbsScale.y;
                float fDz = (vInitAbsScale.z - m_vOriginAbsScale.z) / m_vOriginAbsScale.z;
                m_vDScaleInOnceDrag = new Vector3(fDx, fDy, fDz);

                if (light != null)
                {
                    switch (light.GetLightType())
                    {
                        case LightType.Area:
                            // Area lights keep z at 1 and spot lights keep x and y at 1, so only
                            // the listed components of the dragged value reach the light. Any
                            // other light type gets no scale call here.
                            light.SetScaleForAxis(new Vector3(vInitAbsScale.x, vInitAbsScale.y, 1.0f), eHoverAxis);
                            break;
                        case LightType.Point:
                            light.SetScaleForAxis(new Vector3(vInitAbsScale.x, vInitAbsScale.y, vInitAbsScale.z), eHoverAxis);
                            break;
                        case LightType.Spot:
                            light.SetScaleForAxis(new Vector3(1.0f, 1.0f, vInitAbsScale.z), eHoverAxis);
                            break;
                    }
                }
                else
                {
                    // Non-light objects get the clamped magnitudes multiplied by the original
                    // signs; origin x -2 dragged to magnitude 2.5 is set as -2.5.
                    m_obj3D.DetachAll();
                    m_obj3D.SetScale(new Vector3(vInitAbsScale.x * m_vOriginSignScale.x, vInitAbsScale.y * m_vOriginSignScale.y, vInitAbsScale.z * m_vOriginSignScale.z));
                }
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drag handler for a GameObject target. It mirrors the move branches of OnMouseMove with the
    /// same 0.25 step and world axes, and has no rotate or scale handling.
    /// </summary>
    public bool OnGameObjectMouseMove()
    {
        if (m_bDragAxis)
        {
            float fDeltaX = Input.GetAxis("Mouse X");
            float fDeltaY = Input.GetAxis("Mouse Y");
            Vector3 vPosDelta = Vector3.zero;

            if (IsMoveXEnable())
            {
                float fSign = 0;
                if (getX(m_gameObj.transform, out fSign, false) == 1)
                {
                    vPosDelta = new Vector3(fDeltaX * 0.25f * fSign, 0, 0);
                }
                else if (getX(m_gameObj.transform, out fSign, false) == 2)
                {
                    vPosDelta = new Vector3(fDeltaY * 0.25f * fSign, 0, 0);
                }
            }
            else if (IsMoveYEnable())
            {
                float fSign = 0;
                if (getY(m_gameObj.transform, out fSign, false) == 1)
                {
                    vPosDelta = new Vector3(0, fDeltaX * 0.25f * fSign, 0);
                }
                else if (getY(m_gameObj.transform, out fSign, false) == 2)
                {
                    vPosDelta = new Vector3(0, fDeltaY * 0.25f * fSign, 0);
                }
            }
            else if (IsMoveZEnable())
            {
                float fSign = 0;
                if (getZ(m_gameObj.transform, out fSign, false) == 1)
                {
                    vPosDelta = new Vector3(0, 0, fDeltaX * 0.25f * fSign);
                }
                else if (getZ(m_gameObj.transform, out fSign, false) == 2)
                {
                    vPosDelta = new Vector3(0, 0, fDeltaY * 0.25f * fSign);
                }
            }

            // The delta is computed along world axes and added directly to the world position.
            m_gameObj.transform.position += vPosDelta;
            return true;
        }
        return false;
    }
    public bool OnMButtonDown(Vector3 pos)
    {
        return false;
    }
    public bool OnMButtonUp(Vector3 pos)
    {
        return false;
    }
    public bool OnMouseScroll(float delta)
    {
        return false;
    }

    public bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
    {
        return false;
    }

    /// <summary>
    /// Space with eKeyStat 0 cycles the mode. ObjectGroup targets keep their mode, and the key is
    /// then not consumed.
    /// </summary>
    public bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
    {
        if (!m_bShowAxis) { return false; }

        if (eKeyStat == 0)
        {
            if (key == KeyCode.Space)
            {
                if (!(m_obj3D is ObjectGroup))
                {
                    ChangeMode();
                    return true;
                }
            }
        }

        return false;
    }

    public bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
    {
        return false;
    }

    /// <summary>
    /// Per-frame hover detection from the mouse ray. It returns early while dragging, so the handle
    /// chosen at press time stays fixed for the whole drag. In rotate mode the Y ring is tested
    /// before Z and X, so Y wins where rings overlap; scale and move are tested in X, Y, Z order.
    /// </summary>
    public void Tick(float deltaTime)
    {
        if (!m_bShowAxis || m_bDragAxis || m_Transform == null)
        {
            return;
        }

        // Cleared first, so moving off every handle leaves None.
        m_eHoverAxis = EHoverType.None;
        var pCamera = Core.TSingleton<CameraMgr.CameraManager>.Instance().GetCamera();

        // A missing camera throws rather than skipping the frame.
        if (null == pCamera)
            throw new Exception("[Axis3D.Tick] Camera is missing...");

        Ray ray = pCamera.ScreenPointToRay(Input.mousePosition);

        if (IsRotateState())
        {
            if (IsHoverOnRotateYGreen(ray))
            {
                m_eHoverAxis = EHoverType.Y;
            }
            else if (IsHoverOnRotateZBlue(ray))
            {
                m_eHoverAxis = EHoverType.Z;
            }

            else if (IsHoverOnRotateXRed(ray))
            {
                m_eHoverAxis = EHoverType.X;
            }
        }
        else if (IsScaleState())
        {
            if (IsHoverOnScaleAxisX(ray))
            {
                m_eHoverAxis = EHoverType.X;
            }
            else if (IsHoverOnScaleAxisY(ray))
            {
                m_eHoverAxis = EHoverType.Y;
            }
            else if (IsHoverOnScaleAxisZ(ray))
            {
                m_eHoverAxis = EHoverType.Z;
            }
        }
        else if (IsMoveState())
        {
            if (IsHoverOnMoveAxisX(ray))
            {
                m_eHoverAxis = EHoverType.X;
            }
            else if (IsHoverOnMoveAxisY(ray))
            {
                m_eHoverAxis = EHoverType.Y;
            }
            else if (IsHoverOnMoveAxisZ(ray))
            {
                m_eHoverAxis = EHoverType.Z;
            }
        }
    }

    /// <summary>
    /// Projects the object's position, and that position plus the Z axis, to screen; the axis is
    /// world Z, or the object's forward when isSelf. It returns 1 when the projected segment runs
    /// mostly horizontally, 2 when vertically, and 0 when it is under 0.001 on both. fSign is +1
    /// when the axis points right or up on screen. For example, screen points (100,100) and
    /// (160,120) give deltas 60 and 20, so it returns 1 with fSign +1.
    /// </summary>
    private int getZ(Transform thisTrans, out float fSign, bool isSelf)
    {
        Vector3 vecZ = isSelf ? thisTrans.forward : Vector3.forward;

        var pCamera = Core.TSingleton<CameraMgr.CameraManager>.Instance().GetCamera();

        Vector3 vPos0 = pCamera.WorldToScreenPoint(thisTrans.position);
        Vector3 vPos1 = pCamera.WorldToScreenPoint(thisTrans.position + vecZ);
        float fDeltaX = Mathf.Abs(vPos0.x - vPos1.x);
        float fDeltaY = Mathf.Abs(vPos0.y - vPos1.y);

        if (CGMath.IsZeroFloat(fDeltaX, 0.001f) && CGMath.IsZeroFloat(fDeltaY, 0.001f))
        {
            fSign = 0f;
            return 0;
        }
        if (Mathf.Abs(vPos0.x - vPos1.x) >= Mathf.Abs(vPos0.y - vPos1.y))
        {
            fSign = -Mathf.Sign(vPos0.x - vPos1.x);
            return 1;
        }
        else
        {
            fSign = -Mathf.Sign(vPos0.y - vPos1.y);
            return 2;
        }
    }

    /// <summary>
    /// Same projection test for the X axis: world right, or the object's right when isSelf. A tie
    /// between the two deltas counts as horizontal.
    /// </summary>
    private int getX(Transform thisTrans, out float fSign, bool isSelf)
    {
        Vector3 vecX = isSelf ? thisTrans.right : Vector3.right;

        var pCamera = Core.TSingleton<CameraMgr.CameraManager>.Instance().GetCamera();

        Vector3 vPos0 = pCamera.WorldToScreenPoint(thisTrans.position);
        Vector3 vPos1 = pCamera.WorldToScreenPoint(thisTrans.position + vecX);
        float fDeltaX = Mathf.Abs(vPos0.x - vPos1.x);
        float fDeltaY = Mathf.Abs(vPos0.y - vPos1.y);

        if (CGMath.IsZeroFloat(fDeltaX, 0.001f) && CGMath.IsZeroFloat(fDeltaY, 0.001f))
        {
            fSign = 0f;
            return 0;
        }
        if (fDeltaX >= fDeltaY)
        {
            fSign = -Mathf.Sign(vPos0.x - vPos1.x);
            return 1;
        }
        else
        {
            fSign = -Mathf.Sign(vPos0.y - vPos1.y);
            return 2;
        }
    }
    /// <summary>
    /// Same projection test for the Y axis: world up, or the object's up when isSelf.
    /// </summary>
    private int getY(Transform thisTrans, out float fSign, bool isSelf)
    {
        Vector3 vecY = isSelf ? thisTrans.up : Vector3.up;

        var pCamera = Core.TSingleton<CameraMgr.CameraManager>.Instance().GetCamera();

        Vector3 vPos0 = pCamera.WorldToScreenPoint(thisTrans.position);
        Vector3 vPos1 = pCamera.WorldToScreenPoint(thisTrans.position + vecY);
        float fDeltaX = Mathf.Abs(vPos0.x - vPos1.x);
        float fDeltaY = Mathf.Abs(vPos0.y - vPos1.y);
        
        if (CGMath.IsZeroFloat(fDeltaX, 0.001f) && CGMath.IsZeroFloat(fDeltaY, 0.001f))
        {
            fSign = 0f;
            return 0;
        }
        if (fDeltaX >= fDeltaY)
        {
            fSign = -Mathf.Sign(vPos0.x - vPos1.x);
            return 1;
        }
        else
        {
            fSign = -Mathf.Sign(vPos0.y - vPos1.y);
            return 2;
        }
    }

    /// <summary>
    /// Opens the undo action for a drag on the ActionManager chosen by target kind. Lights, and
    /// groups whose first child is a light, use AMT_Light2D; anything else uses AMT_3D. The action
    /// type follows the mode, and nothing is opened for a GameObject target or in AT_Null.
    /// </summary>
    private void AddAction()
    {
        if (m_obj3D == null)
        {
            return;
        }

        ObjectGroup group = m_obj3D as ObjectGroup;
        var isGroupContainsLight =
            group != null && group.ChildrenCount > 0 && group.Children[0] is EmLight;
        
        if (m_obj3D is EmLight || isGroupContainsLight)
        { // light
            ActionManager action = ActionManager.Get(ActionType.AMT_Light2D);
            switch (m_AxisType)
            {
                case EAxisType.AT_Move:
                    {
                        action.Begin<Spawn3DMoveAction>(m_obj3D);
                        break;
                    }

                case EAxisType.AT_Rotate:
                    {
                        action.Begin<Spawn3DRotateAction>(m_obj3D);
                        break;
                    }

                case EAxisType.AT_Scale:
                    {
                        // A light records itself; a group whose first child is a light records
                        // the lights among its members.
                        var light = m_obj3D as EmLight;
                        var lights = light != null ? new List<EmLight> {light} : group.Children.FindAll(c => c is EmLight).ConvertAll(c => (EmLight)c);
                        // Scale on a light target records a LightAttributeSetAction over a list of
                        // lights, not a Spawn3DScaleAction.
                        action.Begin<LightAttributeSetAction>(lights);
                        break;
                    }
            }
        }
        else
        { // others
            ActionManager action = ActionManager.Get(ActionType.AMT_3D);
            switch (m_AxisType)
            {
                case EAxisType.AT_Move:
                    {
                        action.Begin<Spawn3DMoveAction>(m_obj3D);
                    }
                    break;

                case EAxisType.AT_Rotate:
                    {
                        action.Begin<Spawn3DRotateAction>(m_obj3D);
                    }
                    break;

                case EAxisType.AT_Scale:
                    {
                        action.Begin<Spawn3DScaleAction>(m_obj3D);
                    }
                    break;
            }
        }

    }

    /// <summary>
    /// Hides the gizmo when the shown Spawn3D reports being unselected or deleted; notices from
    /// other senders are ignored.
    /// </summary>
    public void OnNotify(object sender, ObservedEvent e)
    {
        Spawn3D spawn3d = sender as Spawn3D;
        if (spawn3d != null && spawn3d == m_obj3D)
        {
            if (e is Spawn3DUnselected || e is ObjDeleteEvent)
            {
                HideAxis();
            }
        }
        
    }

    /// <summary>
    /// Magnitudes serve as the baseline in ShowAxis and as the working scale during drags.
    /// </summary>
    private Vector3 GetAbsVector(Vector3 vSrc)
    {
        return new Vector3(Mathf.Abs(vSrc.x), Mathf.Abs(vSrc.y), Mathf.Abs(vSrc.z));
    }

    /// <summary>
    /// Zero counts as positive, so a zero component keeps sign +1.
    /// </summary>
    private Vector3 GetSignVector(Vector3 vSrc)
    {
        int fSignX = vSrc.x >= 0 ? 1 : -1;
        int fSignY = vSrc.y >= 0 ? 1 : -1;
        int fSignZ = vSrc.z >= 0 ? 1 : -1;
        return new Vector3(fSignX, fSignY, fSignZ);
    }

    /// <summary>
    /// Draws no UI for the gizmo.
    /// </summary>
    public void OnRenderUI()
    {
    }
}
}
