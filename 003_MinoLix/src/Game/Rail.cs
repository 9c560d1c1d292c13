/*
 * Places a rail model along a wall and keeps it in step with its 2D drag data, the Drag2DInfo
 * stored as the spawn info's user data. Instantiation registers the rail with the wall's floor.
 * Mesh setup caches the head, two end posts and body. Init then derives segment endpoints,
 * position, rotation and scale from the drag info. Horizontal scale above 1 adds cloned posts and
 * bodies through the RailOperation singleton, and vertical scale stretches the parts and lifts the
 * head. The rail also builds a difference brush that cuts its footprint out of the wall, asks the
 * house to rebuild after changes, and reads or writes its placement as XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.Core;
using MinoLix.UI;
using MinoLix.Render;
using MinoLix.Game.WinDoor;
using MinoLix.DataMgr;
using MinoLix.Core.IO;
using MinoLix.Game.HouseManager;
using MinoLix.CPPOPERATIONLAYER;

namespace MinoLix.Game
{
    public class Rail : Spawn3D, Draggable2DItem
    {
        public override void OnInstantiated()
        {
            base.OnInstantiated();
            if (m_GameObject != null)
            {
                // The root goes on the SkirtingLineCheck layer, while OnMeshInited moves the mesh
                // parts onto the Obstacle layer.
                m_GameObject.layer = LayerMask.NameToLayer("SkirtingLineCheck");
            }

            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                // Registers the rail with the owning wall's floor; this is skipped when the owner
                // is not a wall.
                wall.GetOwner<Floor>().AddRail(this);
            }

            // When the owner is not a wall, UpdateWithDragInfo returns without doing anything.
            UpdateWithDragInfo();
        }

        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);

            Transform trans = obj.transform;
            // Each of the four parts is looked up by a fixed child name, and all four must exist
            // before the parts can be scaled one by one.
            Transform head = trans.Find("langan_shang");
            Transform propLeft = trans.Find("langan_zhu1");
            Transform propRight = trans.Find("langan_zhu2");
            Transform body = trans.Find("langan_zhong");

            // 模型结构不完整时做容错处理
            if (null == body || null == head || null == propLeft || null == propRight)
            {
                // Returns before caching any part, so the guards in SetScaleX and SetScaleY see
                // null parts and do nothing.
                m_bValid = false;
                return;
            }

            m_objHead = head.gameObject;
            m_objPropLeft = propLeft.gameObject;
            m_objPropRight = propRight.gameObject;
            m_objBody = body.gameObject;

            Mesh headMesh = m_objHead.transform.GetComponent<MeshFilter>().mesh;
            Mesh propMesh = m_objPropLeft.transform.GetComponent<MeshFilter>().mesh;
            Mesh bodyMesh = m_objBody.transform.GetComponent<MeshFilter>().mesh;

            // These cached heights are read by SetScaleY to place the body and head vertically;
            // the left post's mesh stands for both posts.
            m_BodyHeight = bodyMesh.bounds.size.y;
            m_LeftRailHeight = propMesh.bounds.size.y;
            m_HeadRailHeight = headMesh.bounds.size.y;

            int obstacleLayer = LayerMask.NameToLayer("Obstacle");
            m_objHead.layer = obstacleLayer;
            m_objPropLeft.layer = obstacleLayer;
            m_objPropRight.layer = obstacleLayer;
            m_objBody.layer = obstacleLayer;

            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                // Init runs only after the parts are cached, so its scale steps can reach them.
                Init(wall);
            }
        }

        public Drag2DInfo GetDragInfo()
        {
            // Returns null when the user data is missing or is not a Drag2DInfo.
            return m_SpawnInfo.GetUserData() as Drag2DInfo;
        }

        public void UpdateWithDragInfo()
        {
            Drag2DInfo info = GetDragInfo();

            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall == null)
            {
                return;
            }

            Floor floor = wall.GetOwner<Floor>();
            // When the drag has moved the rail onto another segment, ownership switches to that
            // segment's wall first, so placement is computed against the new wall.
            if (info.AttachedSeg != null && info.AttachedSeg != wall.Segment)
            {
                SetOwner(floor.GetWall(info.AttachedSeg));
                // The owner is read again because SetOwner has just replaced it.
                wall = LogicObject.Cast<Wall>(m_Owner);
            }

            Init(wall);
            Notify(new Draggable2DItemDragged());
        }


    public BrushData GetBrushData()
        {
            // Returns the brush last built by CreateWallHoleBrushData, or null if none has been
            // built yet.
            return m_WallHole;
        }

        public float GetRatio(){
            return m_fRatio;
        }

        public void SetRatio(float val){
            m_fRatio = val;
        }
      
        public Vector2 GetBelongEnd(){
            return m_vBelongEnd;
        }


       public Vector2 GetBelongStart(){
             return m_vBelongStart;
        }

        public float GetUpWallHeight() {
            return m_fUpWallHeight;
        }

        protected void Init(Wall wall)
        {
            Drag2DInfo info = GetDragInfo();

            // Belong info must come first, because it writes the spawn position and scale that the
            // three steps below apply to the object.
            InitBelongInfo(info);

            if (m_GameObject != null)
            {
                InitPosition();
                InitRotation();
                InitScale();
            }

            // Requests a house rebuild so the wall hole follows the new placement.
            TSingleton<House>.Instance().MarkRecreate();
        }

        /// <summary>
        /// Builds a difference-mode brush: a vertical quad in front of the wall, as wide as the
        /// drag item and m_fUpWallHeight tall, extruded back through the wall. Returns null with an
        /// error log when the owner is not a wall or there is no drag info.
        /// </summary>
        public BrushData CreateWallHoleBrushData()
        {
            // info
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall == null)
            {
                Debug.LogError(String.Format("Rail InitWallHole: {0} m_Owner as wall == null", GetName()));
                return null;
            }

            Drag2DInfo info = GetDragInfo();
            if (info == null)
            {
                Debug.LogError(String.Format("Rail InitWallHole: {0} draginfo == null", GetName()));
                return null;
            }

            Floor floor = wall.GetOwner<Floor>();
            CppOperationLayer layer = floor.OpLayer;
            // base data
            float fWidthDelta = info.GetWidth() * 0.5f;
            // Curved walls raise and deepen the hole by a fifth of the item's x size, so an x size
            // of 0.5 gives 0.1; straight walls use 0.01.
            float fHeightDelta = wall.IsCircleCurve()? info.m_vSize.x * 0.2f : 0.01f;    // 弧线踢脚线开洞高度
            float fBaseHeight = floor.GetStartHeight() + info.GetBaseHeight();
            // On curved walls the reference point is the stored start point from the drag info,
            // not the segment start.
            Vector3 vwallPoint = CGMath.Vector2ToVector3(wall.IsCircleCurve()? info.m_StartPoint : layer.GetSegmentStartPoint(wall.Segment), fBaseHeight);
            // The wall direction is the negated perpendicular of the item normal, and the hole's
            // width is spread along it.
            Vector3 vWallDir = CGMath.Vector2ToVector3(-CGMath.VectorNormal(info.m_DragItemNormal), 0.0f);


            // Projects the rail's world position onto the wall line at base height, then raises it
            // by the height offset.
            Vector3 vDstPos = CGMath.ProjectPointToLine(   // get the position on wall by the obstacle pos
                vwallPoint,
                vWallDir,
                m_GameObject.transform.position) + Vector3.up * fHeightDelta;

            // get the hole four points
            Vector3 vWidthDelta = vWallDir * fWidthDelta;

            // Pushes the quad out along the normal by half the wall thickness plus the offset, so
            // a thickness of 0.2 with an offset of 0.01 gives 0.11.
            Vector3 vFaceDirDelta = CGMath.Vector2ToVector3(info.m_DragItemNormal, 0.0f) * (wall.Thickness * 0.5f + fHeightDelta);


            Vector3 vHeightDelta = Vector3.up * m_fUpWallHeight;

            // p0 and p1 are the bottom corners at the two ends of the width, and p2 and p3 sit
            // above them; the order p0, p2, p3, p1 walks around the quad's edge.
            Vector3 p0 = vDstPos - vWidthDelta + vFaceDirDelta ;
            Vector3 p1 = vDstPos + vWidthDelta + vFaceDirDelta;
            Vector3 p2 = p0 + vHeightDelta ;
            Vector3 p3 = p1 + vHeightDelta ;

            // The brush is created once and reused, keeping its name, owner and flag; only its
            // thickness and points are refreshed on each call.
            if (m_WallHole == null)
            {
                m_WallHole = new BrushData();
                m_WallHole.m_eCsgMode = global::alteNex.selroRex.BrushType.T_DIFFERENCE;
                m_WallHole.m_Material = DefaultProperty.WALL_MATERIAL;
                m_WallHole.name = "hole_" + m_GameObject.name;
                m_WallHole.m_objOwner = this;
                m_WallHole.m_eFlag = BrushFlag.WallHole;
            }

            // zero体积布尔操作会使布尔运算失败！
            m_WallHole.m_fThickness = -wall.Thickness-fHeightDelta*2.0f; // 弧线踢脚线开洞深度
            m_WallHole.m_FacePoints = new List<Vector3>() { p0, p2, p3, p1 } ;

            return m_WallHole;
        }

        public override void DeleteMe()
        {
            base.DeleteMe();
            // A rebuild is requested only if a hole brush was ever built.
            if (m_WallHole != null)
            {
                TSingleton<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
            }
        }

        /// <summary>
        /// Caches the attached segment's endpoints and writes the spawn position at floor start
        /// height plus base height. It also copies the spawn scale and derives m_fRatio. Without an
        /// attached segment, both endpoints are zero.
        /// </summary>
        protected void InitBelongInfo(Drag2DInfo info)
        {
            if (info != null)
            {
                Wall wall = GetOwner<Wall>();
                Floor floor = wall.GetOwner<Floor>();

                if (info.AttachedSeg != null)
                {
                    m_vBelongStart = floor.OpLayer.GetSegmentStartPoint(info.AttachedSeg);
                    m_vBelongEnd = floor.OpLayer.GetSegmentEndPoint(info.AttachedSeg);
                }
                else
                {
                    m_vBelongStart = Vector2.zero;
                    m_vBelongEnd = Vector2.zero;
                }

                
                Vector3 v3Pos = CGMath.Vector2ToVector3(info.GetvPos(),
                    floor.GetStartHeight() + info.GetBaseHeight());
                m_SpawnInfo.SetPosition(v3Pos);
                m_SpawnInfo.SetScale(info.GetScale());
                // Ratio is the distance from the start over the segment length; with a start of
                // (0,0), an end of (4,0) and a position of (1,0) it is 0.25.
                m_fRatio = Vector2.Distance(info.GetvPos(), m_vBelongStart) / Vector2.Distance(m_vBelongStart, m_vBelongEnd);
            }
            else
            {
                m_vBelongStart = Vector2.zero;
                m_vBelongEnd = Vector2.zero;
            }
        }

        // 只是调整位置，不会修改任何其他数据
        public void UpdatePosition()
        {
            // Unlike UpdateWithDragInfo, this does not change owner, rotation or scale and does
            // not request a rebuild.
            Drag2DInfo info = GetDragInfo();
            Floor floor = GetOwner<Wall>().GetOwner<Floor>();
            Vector3 v3Pos = CGMath.Vector2ToVector3(info.GetvPos(),
                floor.GetStartHeight() + info.GetBaseHeight());
            m_SpawnInfo.SetPosition(v3Pos);

            InitPosition();

            Notify(new Draggable2DItemDragged());
        }

        // 设置Position（仅当前值）到自己身上
        protected void InitPosition()
        {
            if (m_GameObject != null)
            {
                // Translates by the world-space difference, which lands the object exactly on the
                // stored position.
                m_GameObject.transform.Translate(m_SpawnInfo.GetPosition() - m_GameObject.transform.position, Space.World);
            }
        }

        protected void InitRotation()
        {
            // set rotation
            Vector3 dstDir = CGMath.Vector2ToVector3(GetDragInfo().m_DragItemNormal, 0.0f) + m_GameObject.transform.position;
            // Looking at a point one normal away at the same height turns the forward axis toward
            // the drag normal; the resulting rotation is stored for serialisation.
            m_GameObject.transform.LookAt(dstDir);
            m_SpawnInfo.SetRotation(m_GameObject.transform.rotation);
        }

        protected void InitScale()
        {
            // fix: 缩放厚度！
            Vector3 v = m_SpawnInfo.GetScale();
            // The root takes only the z scale, while x and y are applied part by part so the head
            // and posts keep their thickness.
            m_GameObject.transform.localScale = new Vector3(1f, 1f, v.z);                  
            SetScaleX(v.x);
            SetScaleY(v.y);
        }

        public void SetGroundHeight(float fValue)
        {
            // The base height is stored in the drag info first, so later Init calls keep it; the
            // move and rebuild happen only when the owner is a wall.
            GetDragInfo().SetBaseHeight(fValue);
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                Floor floor = wall.GetOwner<Floor>();
                Vector3 v3Pos = CGMath.Vector2ToVector3(GetDragInfo().GetvPos(),
                    floor.GetStartHeight() + fValue);
                m_SpawnInfo.SetPosition(v3Pos);
                InitPosition();
                TSingleton<House>.Instance().MarkRecreate();
            }
        }

        public void SetUpWallHeight(float fValue)
        {
            // The value is kept even without a wall owner and takes effect at the next
            // CreateWallHoleBrushData.
            m_fUpWallHeight = fValue;
            if (LogicObject.Cast<Wall>(m_Owner) != null)
            {
                Notify(new RailWallHeightChanged());
                TSingleton<House>.Instance().MarkRecreate();
            }
        }

        public override void SetScale(UnityEngine.Vector3 vScale)
        {
            m_SpawnInfo.SetScale(vScale);
            // Scale flows from the spawn info to the drag info, then through Init into SetScaleX
            // and SetScaleY.
            OnScaleChanged();
        }

        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();
            Drag2DInfo info = GetDragInfo();
            if (info != null)
            {
                info.m_vScale = m_SpawnInfo.GetScale();
                info.UpdateDrawData();
                UpdateWithDragInfo();
            }
        }

        // set x only
        protected void SetScaleX(float fScaleX)
        {
            // Does nothing until OnMeshInited has cached all four parts.
            if (!m_objHead || !m_objPropLeft || !m_objBody || !m_objPropRight)
            {
                return  ;
            }

            // adjust head
            m_objHead.transform.localScale = new Vector3(fScaleX, 1, 1);

            // adjust prop left & right
            float realWidth = m_SpawnInfo.GetSize().x * fScaleX;
            Vector3 propPos = m_objPropLeft.transform.localPosition;

            Vector3 bodyScale = m_objBody.transform.localScale;
            Vector3 bodyPos = m_objBody.transform.localPosition;

            // The end posts sit 0.1 inside each end of the scaled width, so a size x of 1.2 at
            // scale 1 puts them at ±0.5.
            propPos.x = realWidth * 0.5f - 0.1f;
            m_objPropRight.transform.localPosition = propPos;

            propPos.x = -propPos.x;
            m_objPropLeft.transform.localPosition = propPos;

            //默认需要调整的宽度为小于等于一
            if (fScaleX <= 1.0f)
            {
                //道轨道数设置为0
                TSingleton<RailOperation>.Instance().AdjustRailObjList(ref m_lstBody, 0, null);
                // Destroys any earlier clones, so only the original body stays between the posts.
                TSingleton<RailOperation>.Instance().AdjustRailObjList(ref m_lstProp, 0, null);

                // adjust body(/tiliqiao)
                float bodyWidth = realWidth - 0.24f;      
                // The single body spans the width less 0.24, so a width of 1.2 gives 0.96 divided
                // by the standard body width.
                float deltaX = bodyWidth / DefaultProperty.RAIL_BODY_WIDTH;

                bodyScale.x = deltaX;
                m_objBody.transform.localScale = bodyScale;

                bodyPos.x = 0.0f;
                m_objBody.transform.localPosition = bodyPos;
            }
            //如果大于一（开始扩展道的个数）
            else if (fScaleX > 1.0f)
            {

                //道的个数，至少都有一个
                int nCount = (int)((fScaleX - 1.0f) / DefaultProperty.RAIL_ADDDELTA_X);
                // Truncation means a scale of 1 plus 2.5 steps of RAIL_ADDDELTA_X gives 2, which
                // becomes 3 extra posts and 3 extra bodies.
                nCount += 1;
                // Clones are copied from the left post and the body and are moved into place
                // below.
                TSingleton<RailOperation>.Instance().AdjustRailObjList(ref m_lstProp, nCount, m_objPropLeft);

                TSingleton<RailOperation>.Instance().AdjustRailObjList(ref m_lstBody, nCount, m_objBody);

                //道轨身的长度  
                float bodyWidth = (realWidth - 0.2f) / (m_lstProp.Count + 1);
                // bodyWidth is the post spacing: the width less 0.2, split into one more gap than
                // there are extra posts, so a width of 3.2 with 3 extra posts gives 0.75. Each
                // body is that spacing less 0.1.
                float deltaX = (bodyWidth - 0.1f) / DefaultProperty.RAIL_BODY_WIDTH;

                bodyScale.x = deltaX;
                m_objBody.transform.localScale = bodyScale;

                // The original body fills the first gap, centred half a spacing to the right of
                // the left post.
                bodyPos.x = m_objPropLeft.transform.localPosition.x + bodyWidth * 0.5f;
                m_objBody.transform.localPosition = bodyPos;


                //所有的Prop和Body尺寸都是一样的,都是已经设置好的一个模型标准大小的
                //为这些模型设置具体的放置的位置
                for (int i = 0; i < m_lstProp.Count; i++)
                {
                    // Extra post i sits i+1 spacings from the left post, and its body is centred
                    // half a spacing to its right, so the last body ends at the right post.
                    float x = m_objPropLeft.transform.localPosition.x + bodyWidth * (i + 1);
                    propPos.x = x;
                    m_lstProp[i].transform.localPosition = propPos;


                    m_lstBody[i].transform.localScale = bodyScale;
                    bodyPos.x = m_lstProp[i].transform.localPosition.x + bodyWidth * 0.5f;
                    m_lstBody[i].transform.localPosition = bodyPos;
                }
            }
        }

        // set y only
        protected void SetScaleY(float fScaleY)
        {
            if (!m_objHead || !m_objPropLeft || !m_objBody || !m_objPropRight)
                return;

            // adjust prop
            Vector3 propScale = m_objPropLeft.transform.localScale;
            // deltaY is measured against the previous y scale of the left post.
            float deltaY = fScaleY - propScale.y;
            propScale.y = fScaleY;
            m_objPropLeft.transform.localScale = propScale;
            m_objPropRight.transform.localScale = propScale;

            // adjust body
            Vector3 bodyScale = m_objBody.transform.localScale;
            bodyScale.y = fScaleY;
            m_objBody.transform.localScale = bodyScale;

            // adjust head
            Vector3 headPos = m_objHead.transform.localPosition;
            headPos.y += deltaY * DefaultProperty.RAIL_PROP_HEIGHT;
            m_objHead.transform.localPosition = headPos;

            // Body y is half the post-minus-body mesh height times the y scale; post 1, body 0.6
            // and scale 1.2 give 0.24.
            m_objBody.transform.localPosition = new Vector3(m_objBody.transform.localPosition.x, ((m_LeftRailHeight - m_BodyHeight) / 2) * m_SpawnInfo.GetScale().y, m_objBody.transform.localPosition.z);
            // The head centre sits on top of the scaled post plus half its own height; post 1,
            // head 0.1 and scale 1.2 give 1.25.
            m_objHead.transform.localPosition = new Vector3(m_objHead.transform.localPosition.x, m_SpawnInfo.GetScale().y * m_LeftRailHeight + m_HeadRailHeight / 2, m_objHead.transform.localPosition.z);
            // SetScaleX resizes both lists to the same count, so index i is valid in m_lstBody as
            // well.
            for (int i = 0; i < m_lstProp.Count; i++)
            {
                m_lstProp[i].transform.localScale = propScale;
                m_lstBody[i].transform.localScale = bodyScale;
                m_lstBody[i].transform.localPosition = new Vector3(m_lstBody[i].transform.localPosition.x, ((m_LeftRailHeight - m_BodyHeight) / 2) * m_SpawnInfo.GetScale().y, m_lstBody[i].transform.localPosition.z);
            }
        }

        /// <summary>
        /// Resolves the segment and wall, then requires location, up-wall height, rotation and
        /// scale, while the normal and curve start point are optional. It then re-places the rail
        /// and reloads its model. A missing required field logs a warning, deletes the rail and
        /// returns false.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            Drag2DInfo info = GetDragInfo();
            if (info == null)
            {
                Debug.LogWarning("[Rail.SerializeIn] No drag rail info found!");
                DeleteMe();
                return false;
            }

            // The segment is looked up on the house's current floor.
            Floor floor = TSingleton<House>.Instance().GetCurrentFloor();

            // init owner, find owner's segment/group
            CppSegment segment = SerializeInSegment(floor, parent);
            if (segment == null)
            {
                Debug.LogWarning("[Rail.SerializeIn] segment not found!");
                DeleteMe();
                return false;
            }

            // set owner
            Wall wall = floor.GetWall(segment);
            SetOwner(wall);

            // base pos
            Vector3 vBasePos = Vector3.zero;
            if (!XmlWrapper.GetVector3(parent, "Location", out vBasePos))
            {
                Debug.LogWarning("[Rail.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }

            // Base height is stored relative to the floor, so a location y of 3.1 on a floor
            // starting at 3.0 gives 0.1.
            info.m_fBaseHeight = vBasePos.y - floor.GetStartHeight();

            //set UpWallHeight
            float fUpWallHeight = 0;
            if (!XmlWrapper.GetFloat(parent, "UpWallHeight", out fUpWallHeight))
            {
                Debug.LogWarning("[Rail.SerializeIn] Invalid UpWallHeight!");
                DeleteMe();
                return false;
            }
            // Set after SetOwner, so the wall check inside it passes and the change notice is
            // sent.
            SetUpWallHeight(fUpWallHeight);

            // rotation
            Quaternion rotation = Quaternion.identity;
            if (!XmlWrapper.GetRotation(parent, "Rotation", out rotation))
            {
                Debug.LogWarning("[Rail.SerializeIn] Invalid rotation!");
                DeleteMe();
                return false;
            }

            // relative scale
            Vector3 vScale = Vector3.one;
            if (!XmlWrapper.GetVector3(parent, "Scale", out vScale))
            {
                Debug.LogWarning("[Rail.SerializeIn] Invalid scale!");
                DeleteMe();
                return false;
            }

            info.m_vScale = vScale;

            // normal
            Vector2 vNormal = Vector2.zero;
            // A missing or near-zero normal falls back to the reverse of the wall normal.
            if (XmlWrapper.GetVector2(parent, "Normal", out vNormal))
            {
                if (!CGMath.IsZeroVector2(vNormal, 0.001f))
                {
                    info.m_DragItemNormal = vNormal;
                }
                else
                {
                    info.m_DragItemNormal = -wall.GetNormal();
                }
            }
            else
            {
                info.m_DragItemNormal = -wall.GetNormal();
            }

            Vector2 vStartPoint = Vector2.zero;
            if (XmlWrapper.GetVector2(parent, "CurverStartPoint", out vStartPoint))
            {
                info.m_StartPoint = vStartPoint;
            }

            // Location, rotation and scale go to both the spawn info and the object before
            // AttachSegment and UpdateWithDragInfo recompute placement from the drag info.
            m_SpawnInfo.SetLocationInfo(vBasePos, rotation, vScale);
            m_GameObject.transform.position = vBasePos;
            m_GameObject.transform.localRotation = rotation;
            m_GameObject.transform.localScale = vScale;

            info.AttachSegment(floor.OpLayer, segment, CGMath.Vector3ToVector2(vBasePos));

            UpdateWithDragInfo();

            // resource path
            string strResPath = PathHelper.GetStreamAssetPath(info.m_strResPath);
            // The model is reloaded from the stored resource path and size once placement is done.
            TSingleton<SpawnManager>.Instance().ReplaceModel(this, strResPath, info.m_vSize, info);

            return true;
        }

        /// <summary>
        /// Newer saves store a segment ID; older ones store start and end integers under RP, which
        /// the floor converts to a segment.
        /// </summary>
        protected CppSegment SerializeInSegment(Floor floor, XmlNode parent)
        {
            CppSegment segment = null;
            if (TSingleton<House>.Instance().IsNewLayerVersion())
            {
                int segId;
                XmlWrapper.GetInt(parent, "SegmentId", out segId);
                segment = floor.OpLayer.GetSegmentByID(segId);
            }
            else
            {
                // old segment
                XmlNode rp = parent.SelectSingleNode("RP");
                string strStart = XmlWrapper.GetNodeValue(rp, "Start");
                string strEnd = XmlWrapper.GetNodeValue(rp, "End");

                // A start or end value that is not an integer makes int.Parse throw.
                segment = floor.ConvertToNewSegment(int.Parse(strStart), int.Parse(strEnd));
            }

            return segment;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            Drag2DInfo info = GetDragInfo();
            // Writes the fields SerializeIn reads, always as a segment ID, plus type and name
            // attributes.
            XmlWrapper.CreateAttribute(doc, parent, "type", info.m_eType.ToString());
            XmlWrapper.CreateAttribute(doc, parent, "name", ((object)m_strName).ToString());

            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            XmlWrapper.CreateNode(doc, parent, "SegmentId", wall.Segment.GetID().ToString());

            // Location is written as the absolute world position, which SerializeIn turns back
            // into a floor-relative base height.
            XmlWrapper.CreateVector3Node(doc, parent, "Location", m_SpawnInfo.GetPosition());
            XmlWrapper.CreateNode(doc, parent, "UpWallHeight", GetUpWallHeight().ToString());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", m_SpawnInfo.GetRotation());
            XmlWrapper.CreateVector3Node(doc, parent, "Scale", m_SpawnInfo.GetScale());
            XmlWrapper.CreateVector2Node(doc, parent, "Normal", info.m_DragItemNormal);
            XmlWrapper.CreateVector2Node(doc, parent, "CurverStartPoint", info.m_StartPoint);

        }

        /// <summary>
        /// Extra posts and bodies cloned when x scale exceeds 1; SetScaleX keeps both lists the
        /// same length.
        /// </summary>
        protected List<GameObject> m_lstProp = new List<GameObject>();
        protected List<GameObject> m_lstBody = new List<GameObject>();

        // head
        protected GameObject m_objHead;

        // prop
        protected GameObject m_objPropLeft;
        protected GameObject m_objPropRight;

        // body
        protected GameObject m_objBody;

        //hole对象
        protected BrushData m_WallHole;
        /// <summary>
        /// Fraction of the segment length from its start to the rail's 2D position, set in
        /// InitBelongInfo.
        /// </summary>
        protected float m_fRatio;
        //applink 记录父链接
        protected Vector2 m_vBelongStart = Vector2.zero;
        protected Vector2 m_vBelongEnd = Vector2.zero;

        /// <summary>
        /// Height of the wall hole above its base, 2.3 until set or loaded.
        /// </summary>
        protected float m_fUpWallHeight = 2.3f;
        /// <summary>
        /// Mesh heights cached in OnMeshInited for the vertical layout in SetScaleY.
        /// </summary>
        private float m_BodyHeight;

        private float m_LeftRailHeight;

        private float m_HeadRailHeight;
    }

    class RailOperation : MinoLix.Core.TSingleton<RailOperation>
    {


        /// <summary>
        /// Grows the list by cloning baseObj, or shrinks it from the end, until it holds needCount
        /// objects.
        /// </summary>
        public void AdjustRailObjList(ref List<GameObject> objList, int needCount, GameObject baseObj)
        {

            if (objList.Count < needCount)
            {
                // Growing needs a template, so with a null baseObj a short list stays as it is.
                if (baseObj != null)
                {
                    int oldCount = objList.Count;
                    for (int i = 0, fi = needCount - oldCount; i < fi; ++i)
                    {
                        GameObject newObj = GameObject.Instantiate(baseObj) as GameObject;
                        // Clones share the template's parent and local rotation and go on the
                        // Obstacle layer.
                        newObj.transform.parent = baseObj.transform.parent;
                        newObj.transform.localRotation = baseObj.transform.localRotation;
                        newObj.name = baseObj.name + "(clone)";
                        newObj.layer = LayerMask.NameToLayer("Obstacle");
                        objList.Add(newObj);
                    }
                }
            }
            else if (objList.Count > needCount)
            {
                // Removes from the back so the indices stay valid, and DestroyImmediate removes
                // each object at once.
                for (int i = objList.Count - 1, fi = needCount - 1; i > fi; --i)
                {
                    GameObject.DestroyImmediate(objList[i]);
                    objList.RemoveAt(i);
                }
            }
        }
    }
}
