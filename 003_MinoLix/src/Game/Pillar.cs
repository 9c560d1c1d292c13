/*
 * Models a pillar built from a loaded model whose child objects are split by name into header,
 * body and footer parts. OnMeshInited sorts the children and measures each part's mesh bounds.
 * SetScale stretches the body on all axes while header and footer keep their own height, and
 * UpdatePillarPosition then stacks footer, body and header from the measured heights. The size
 * setters turn a target width, length or height into scale factors, and SerializeIn and
 * SerializeOut keep the pillar in XML.
 */
namespace MinoLix.Game
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using UnityEngine;

    using MinoLix;
    using MinoLix.DatabaseTableObj;
    using MinoLix.DataMgr;
    using MinoLix.Core;
    using MinoLix.Game;
    using MinoLix.Game.HouseManager;

    /// <summary>
    /// Observer message sent by SetScale; it carries no data.
    /// </summary>
    public class PillarPropertyChanged : ObservedEvent
    {
        public PillarPropertyChanged() { }
    }

    public class Pillar : Spawn3D
    {
        /// <summary>
        /// Despite its name, this flag is what IsValid returns. It defaults to true and
        /// OnMeshInited clears it when a part is missing.
        /// </summary>
        private bool m_bInvalid = true;
        protected Resource m_Resource = null;
        public Resource ResInfo
        {
            get { return m_Resource; }
            set { m_Resource = value; }
        }
        /// <summary>
        /// Child objects by role, filled by OnMeshInited and used by SetScale and
        /// UpdatePillarPosition.
        /// </summary>
        protected List<GameObject> m_lstObjHeader = new List<GameObject>();
        protected List<GameObject> m_lstObjBody = new List<GameObject>();
        protected List<GameObject> m_lstObjFooter = new List<GameObject>();

        /// <summary>
        /// Unscaled union of each role's shared mesh bounds; only the y extents are used, as part
        /// heights.
        /// </summary>
        protected Bounds m_HeaderBound;
        protected Bounds m_BodyBound;
        protected Bounds m_FooterBound;
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);

            m_lstObjHeader.Clear();
            m_lstObjBody.Clear();
            m_lstObjFooter.Clear();
            // A fresh Bounds is a zero-size box at the origin, so Encapsulate always includes the
            // origin: a body mesh spanning y 0.5 to 2.5 gives a height of 2.5, not 2.0.
            m_HeaderBound = new Bounds();
            m_BodyBound = new Bounds();
            m_FooterBound = new Bounds();

            int nCount = obj.transform.childCount;
            for (int i = 0; i < nCount; i++)
            {
                GameObject childObj = obj.transform.GetChild(i).gameObject;

                childObj.layer = LayerMask.NameToLayer("Pillar");

                // Matching is by substring and the header test runs first, so a child named
                // "header_body" counts as a header. Children that match no role are only moved to
                // the layer.
                if (childObj.name.Contains("header"))
                {
                    m_lstObjHeader.Add(childObj);
                    MeshFilter mf = childObj.GetComponent<MeshFilter>();
                    if (mf != null)
                    {
                        if (mf.sharedMesh != null)
                            m_HeaderBound.Encapsulate(mf.sharedMesh.bounds);
                    }
                }
                else if (childObj.name.Contains("body"))
                {
                    m_lstObjBody.Add(childObj);
                    MeshFilter mf = childObj.GetComponent<MeshFilter>();
                    if (mf != null)
                    {
                        if (mf.sharedMesh != null)
                            m_BodyBound.Encapsulate(mf.sharedMesh.bounds);
                    }
                }
                else if (childObj.name.Contains("footer"))
                {
                    m_lstObjFooter.Add(childObj);
                    MeshFilter mf = childObj.GetComponent<MeshFilter>();
                    if (mf != null)
                    {
                        if (mf.sharedMesh != null)
                            m_FooterBound.Encapsulate(mf.sharedMesh.bounds);
                    }
                }
            }

            // A Vector3 in the user data is a target size; otherwise the stored scale is applied.
            object o = m_SpawnInfo.GetUserData();
            if (o is Vector3)
            {
                Vector3 size = (Vector3)o;
                SetSize(size);
            }
            else
            {
                SetScale(m_SpawnInfo.GetScale());
            }

            // If any part is missing, the pillar is marked invalid and the explicit stacking call
            // below is skipped.
            if (m_lstObjHeader.Count < 1
                || m_lstObjBody.Count < 1
                || m_lstObjFooter.Count < 1)
            {
                m_bValid = false;
                m_bInvalid = false;
                return;
            }
            UpdatePillarPosition();
        }

        /// <summary>
        /// A missing Location or Scale deletes the pillar and returns false. A non-empty AssetID
        /// loads the model asynchronously by id; otherwise Path, or the default pillar path when
        /// Path is empty, is resolved under streaming assets.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            ResInfo = new Resource();
            Vector3 loc = Vector3.zero;
            if (!XmlWrapper.GetVector3(parent, "Location", out loc))
            {
                Debug.LogWarning("[Pillar.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            // The stored height is replaced by the owning floor's start height.
            loc.y = GetOwner<Floor>().GetStartHeight();
            SetPosition(loc);

            Vector3 scale = Vector3.one;
            if (!XmlWrapper.GetVector3(parent, "Scale", out scale))
            {
                Debug.LogWarning("[Pillar.SerializeIn] Invalid scale!");
                DeleteMe();
                return false;
            }
            SetScale(scale);

            XmlNode matElm = parent.SelectSingleNode("Resource");
            MaterialSerializeIn(matElm);

            Vector3 size = DefaultProperty.PILLAR_SIZE;
            if (!XmlWrapper.GetVector3(parent, "Size", out size))
            {
                // Reassigned because an out argument is always written, including when the read
                // fails.
                size = DefaultProperty.PILLAR_SIZE;
            }

            ResInfo.X = size.x;
            ResInfo.Y = size.y;
            ResInfo.Z = size.z;
            string assetid = XmlWrapper.GetNodeValue(parent, "AssetID");
            if (!string.IsNullOrEmpty(assetid))
            {
                ResInfo.Guid = assetid;
                StartLoading(size, GetSpawnInfo().GetPlaceType());
                GetSpawnInfo().SetSize(size);
                TSingleton<SpawnManager>.Instance().StartToInitModelAsync(this, ResInfo);
            }
            else
            {
                string path = XmlWrapper.GetNodeValue(parent, "Path");
                if (string.IsNullOrEmpty(path))
                {
                    path = MinoLix.Core.IO.PathHelper.GetStreamAssetPath(DefaultProperty.PILLAR_PATH);
                }
                else
                {
                    path = MinoLix.Core.IO.PathHelper.GetStreamAssetPath(path);
                }

                TSingleton<SpawnManager>.Instance().ReplaceModel(this, path, size);
            }
            return true;
        }

        /// <summary>
        /// Writes what SerializeIn reads plus the name and owner floor name, which is empty without
        /// a floor; Path is written only when there is no asset id.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName.ToString());

            string wallFaceName = this.GetOwner<Floor>() != null ? this.GetOwner<Floor>().GetName() : "";
            XmlWrapper.CreateNode(doc, parent, "owner", wallFaceName);

            XmlWrapper.CreateVector3Node(doc, parent, "Location", GetPosition());

            XmlWrapper.CreateVector3Node(doc, parent, "Scale", GetScale());

            XmlNode matElm = XmlWrapper.CreateSubNode(doc, parent, "Resource");
            MaterialSerializeOut(doc, matElm);

            string guid = "";
            if (m_Resource != null)
            {
                guid = ResInfo.Guid;
            }
            XmlWrapper.CreateNode(doc, parent, "AssetID", guid);
            XmlWrapper.CreateVector3Node(doc, parent, "Size", m_SpawnInfo.GetSize());
            if (string.IsNullOrEmpty(guid))
            {
                string path = m_SpawnInfo.GetAssetPath();
                // Shortens the path to begin at its last "Pillar" folder:
                // C:\G\StreamingAssets\Pillar\a.fbx becomes Pillar\a.fbx. The index comes from the
                // directory part and is applied to the full path, which starts with the same text;
                // at 0 or -1 the path is kept.
                int nWallIndex = System.IO.Path.GetDirectoryName(path).LastIndexOf("Pillar");
                if (nWallIndex > 0)
                {
                    path = path.Substring(nWallIndex);
                }
                XmlWrapper.CreateNode(doc, parent, "Path", path);
            }
        }

        #region 2D
        /// <summary>
        /// Plan-view test against a rectangle around the center, with offsets for real length (z)
        /// and width (x). The comparisons treat entries 0 and 1 as the top and bottom edges and 2
        /// and 3 as left and right; points on an edge are hits.
        /// </summary>
        public bool HitTest2D(Vector2 vPos)
        {
            Vector2 vCenter = Get2DPos();
            List<Vector2> quad2dSize = TSingleton<PillarOperation>.Instance().GetQuad2DSize(m_SpawnInfo.GetRealSize().z, m_SpawnInfo.GetRealSize().x);
            if (vPos.y > (vCenter + quad2dSize[0]).y ||
                vPos.y < (vCenter + quad2dSize[1]).y ||
                vPos.x < (vCenter + quad2dSize[2]).x ||
                vPos.x > (vCenter + quad2dSize[3]).x)
            {
                return false;
            }

            return true;
        }

        public Vector2 Get2DPos()
        {
            return CGMath.Vector3ToVector2(this.GetSpawnInfo().GetPosition());
        }

        #endregion

        /// <summary>
        /// Unscaled body mesh height, or 2.561 when the body has no measurable bounds.
        /// </summary>
        public float GetBodySizeY()
        {
            float height = m_BodyBound.extents.y * 2.0f;
            if (height < 0.0001f)
                return 2.561f;
            return height;
        }

        /// <summary>
        /// Unscaled header plus footer height. Without bounds it is the base height minus the body
        /// height: 2.8 with the 2.561 default gives 0.239.
        /// </summary>
        public float GetOtherSizeY()
        {
            float height = (m_HeaderBound.extents.y + m_FooterBound.extents.y) * 2.0f;
            if (height < 0.0001f)
                height = GetSpawnInfo().GetSize().y - GetBodySizeY();
            return height;
        }

        public bool IsValid
        {
            get { return m_bInvalid; }
            set { m_bInvalid = value; }
        }

        /// <summary>
        /// The body starts at the footer height and the header sits above the scaled body. Footer
        /// extents 0.1 and body extents 1.0 at scale.y 1.3 place the body at 0.2 and the header at
        /// 0.2 + 2.6 = 2.8.
        /// </summary>
        private void UpdatePillarPosition()
        {
            Vector3 vScale = m_SpawnInfo.GetScale();

            float offsetOfLocalPos = m_FooterBound.extents.y * 2.0f;

            for (int i = 0; i < m_lstObjBody.Count; i++)
            {
                m_lstObjBody[i].transform.localPosition = new Vector3(0.0f, offsetOfLocalPos, 0.0f);
            }

            float offset = offsetOfLocalPos + m_BodyBound.extents.y * 2.0f * vScale.y;

            for (int i = 0; i < m_lstObjHeader.Count; i++)
            {
                m_lstObjHeader[i].transform.localPosition = new Vector3(0.0f, offset, 0.0f);
            }
        }
        #region Size
        /// <summary>
        /// Only the body stretches, so scale.y = (target - cap height) / body height: target 3.0
        /// with 0.4 and 2.0 gives 1.3. GetHeight reverses it: 2.0 * 1.3 + 0.4 = 3.0.
        /// </summary>
        public void SetHeight(float value)
        {
            float rate = (value - GetOtherSizeY()) / GetBodySizeY();
            Vector3 vScale = GetScale();
            vScale.y = rate;
            SetScale(vScale);
        }

        public float GetHeight()
        {
            Vector3 scale = GetScale();
            return GetBodySizeY() * scale.y + GetOtherSizeY();
        }

        /// <summary>
        /// Scale z is target over base length, so a base of 0.4 with a target of 0.6 gives 1.5;
        /// SetWidth does the same on x.
        /// </summary>
        public void SetLength(float value)
        {
            float oldLength = m_SpawnInfo.GetSize().z;
            float rate = value / oldLength;
            Vector3 vScale = GetScale();
            vScale.z = rate;
            SetScale(vScale);
        }

        public float GetLength()
        {
            return m_SpawnInfo.GetSize().z * GetScale().z;
        }

        public void SetWidth(float value)
        {
            float oldWidth = m_SpawnInfo.GetSize().x;
            float rate = value / oldWidth;
            Vector3 vScale = GetScale();
            vScale.x = rate;
            SetScale(vScale);
        }

        public float GetWidth()
        {
            return m_SpawnInfo.GetSize().x * GetScale().x;
        }

        /// <summary>
        /// Sets all three axes in one SetScale call, so observers get one notification; y follows
        /// the SetHeight formula.
        /// </summary>
        public void SetSize(Vector3 size)
        {
            Vector3 vScale = GetScale();
            float oz = m_SpawnInfo.GetSize().z;
            float rate = size.z / oz;
            vScale.z = rate;

            float ox = m_SpawnInfo.GetSize().x;
            rate = size.x / ox;
            vScale.x = rate;

            rate = (size.y - GetOtherSizeY()) / GetBodySizeY();
            vScale.y = rate;
            SetScale(vScale);
        }
        #endregion
        /// <summary>
        /// Body parts take the full scale, while header and footer take only x and z, so a height
        /// change leaves their height as it is. Restacking runs before observers are notified.
        /// </summary>
        public override void SetScale(Vector3 vScale)
        {
            m_SpawnInfo.SetScale(vScale);
            int nNum = 0;
            nNum = m_lstObjBody.Count;
            for (int i = 0; i < nNum; i++)
            {
                Vector3 oldScale = m_lstObjBody[i].transform.localScale;
                m_lstObjBody[i].transform.localScale = vScale;
            }
            nNum = m_lstObjHeader.Count;
            for (int i = 0; i < nNum; i++)
            {
                Vector3 oldScale = m_lstObjHeader[i].transform.localScale;
                m_lstObjHeader[i].transform.localScale = new Vector3(vScale.x, oldScale.y, vScale.z);
            }
            nNum = m_lstObjFooter.Count;
            for (int i = 0; i < nNum; i++)
            {
                Vector3 oldScale = m_lstObjFooter[i].transform.localScale;
                m_lstObjFooter[i].transform.localScale = new Vector3(vScale.x, oldScale.y, vScale.z);
            }

            OnScaleChanged();
            Notify(new PillarPropertyChanged());
        }

        /// <summary>
        /// Moves the pillar in plan view and keeps its current height.
        /// </summary>
        public void SetPos(Vector2 vPos)
        {
            float y = GetPosition().y;
            Vector3 pos = CGMath.Vector2ToVector3(vPos, y);
            SetPosition(pos);
        }

        public override Vector3 GetScale()
        {
            return m_SpawnInfo.GetScale();
        }

        protected override void OnScaleChanged()
        {
            UpdatePillarPosition();
        }
    }
}
