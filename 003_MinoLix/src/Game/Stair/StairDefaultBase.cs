/*
 * Holds the settings of a stair laid out along a straight path: a hollow flag, total path, step
 * length and width, platform step fields, and five texture rect sizes and centers. Setters that
 * change step geometry store the value, rerun InitStepNumber and then Notify a
 * StairPropertyChanged, so listeners see the new step count. The texture size setters refresh
 * through UpdateStairBaseInfo(true) instead. Copy, SerializeIn and SerializeOut all handle the
 * same set of fields, with the two texture blocks optional on load. CalculateLines turns the
 * rotated outline points into a closed ring of two-point segments.
 */
namespace MinoLix.Game.Stair
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.Xml;
    using MinoLix.DataMgr;
    using MinoLix.Game.HouseManager;
    using MinoLix.Game.selroRex;
    using MinoLix;
    using MinoLix.Core;
    using System;

    /// <summary>
    /// Stair which step length not impact total path
    /// </summary>
    public class StairDefaultBase : StairBase
    {
        /// <summary>
        /// is the stair has hole bettewn two line stair
        /// </summary>

        protected bool m_bHollow;
        /// <summary>
        /// the whole distance of the stair center line
        /// </summary>
        protected float m_fTotalPath;
        /// <summary>
        /// the length of stair step
        /// </summary>
        protected float m_fStepLength;
        /// <summary>
        /// the width of stair step
        /// </summary>
        protected float m_fStepWidth;
        /// <summary>
        /// The step number of platform stair            
        /// </summary>
        protected int m_platformStep;
        /// <summary>
        /// The step number of platform stair
        /// </summary>
        protected int m_platformStepNum;

        // sizes and centers used to assign the texture uv
        protected Vector2 m_vSizeFirst;  // first rect size
        protected Vector2 m_vSizeSecond;	// second rect size
        protected Vector2 m_vSizeThird;  // thrid rect size
        protected Vector2 m_vSizeFourth;  // fourth rect size
        protected Vector2 m_vSizeFifth;  // fifth rect size

        protected Vector2 m_vCenterFirst;  // the center of first platform's uv
        protected Vector2 m_vCenterSecond;	// the center of second platform's uv
        protected Vector2 m_vCenterThird;   // the center of third platform's uv
        protected Vector2 m_vCenterFourth;  // the center of fourth platform's uv
        protected Vector2 m_vCenterFifth;   // the center of fifth platform's uv

        #region for draw line segment

        /// <summary>
        /// Each UV list starts as the four unit-square corners in the order (0,0), (0,1), (1,1),
        /// (1,0).
        /// </summary>
        protected List<Vector2> lstUvsFirst = new List<Vector2>() { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
        protected List<Vector2> lstUvsSecond = new List<Vector2>() { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
        protected List<Vector2> lstUvsThird = new List<Vector2>() { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
        protected List<Vector2> lstUvsFourth = new List<Vector2>() { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
        protected List<Vector2> lstUvsFifth = new List<Vector2>() { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
        protected List<List<Vector2>> vertexs = new List<List<Vector2>>();

        #endregion

        /// <summary>
        /// Construct
        /// </summary>
        public StairDefaultBase(Floor floor)
            : base(floor)
        {
            // New stairs start hollow, with default step length and width. m_fTotalPath,
            // m_platformStep and m_platformStepNum keep the C# default of zero until they are set
            // or loaded.
            m_bHollow = true;
            m_fStepLength = DefaultProperty.DEFAULT_STEP_LENGTH;
            m_fStepWidth = DefaultProperty.DEFAULT_STEP_WIDTH;
            m_vSizeFirst = Vector2.zero;
            m_vSizeSecond = Vector2.zero;
            m_vSizeThird = Vector2.zero;
            m_vSizeFourth = Vector2.zero;
            m_vSizeFifth = Vector2.zero;
            m_vCenterFirst = Vector2.zero;
            m_vCenterSecond = Vector2.zero;
            m_vCenterThird = Vector2.zero;
            m_vCenterFourth = Vector2.zero;
            m_vCenterFifth = Vector2.zero;
        }

        /// <summary>
        /// deep copy the stair from another
        /// </summary>
        public override void Copy(StairBase stair)
        {
            // The base state is copied first, then this class's own fields.
            base.Copy(stair);

            // The argument must be a StairDefaultBase or a subclass of it. For any other type the
            // as-cast yields null, and the field reads below would throw NullReferenceException.
            StairDefaultBase stairBase = stair as StairDefaultBase;

            this.m_bHollow = stairBase.m_bHollow;
            this.m_fTotalPath = stairBase.m_fTotalPath;
            this.m_fStepLength = stairBase.m_fStepLength;
            this.m_fStepWidth = stairBase.m_fStepWidth;
            this.m_platformStep = stairBase.m_platformStep;
            this.m_platformStepNum = stairBase.m_platformStepNum;

            // Vector2 is a struct, so these assignments copy values and the two stairs share no
            // texture state afterwards.
            m_vSizeFirst = stairBase.m_vSizeFirst;
            m_vSizeSecond = stairBase.m_vSizeSecond;
            m_vSizeThird = stairBase.m_vSizeThird;
            m_vSizeFourth = stairBase.m_vSizeFourth;
            m_vSizeFifth = stairBase.m_vSizeFifth;

            m_vCenterFirst = stairBase.m_vCenterFirst;
            m_vCenterSecond = stairBase.m_vCenterSecond;
            m_vCenterThird = stairBase.m_vCenterThird;
            m_vCenterFourth = stairBase.m_vCenterFourth;
            m_vCenterFifth = stairBase.m_vCenterFifth;
        }

        public virtual void InitPlatformStep()
        {
            // The platform goes at half the step count, rounded up: 15 steps gives 7.5 and so 8,
            // while 14 gives 7. The float cast matters here. Without it, 15 / 2 would already be
            // truncated to 7 before Ceiling runs.
            m_platformStep = (int)Math.Ceiling((float)m_stepNum / 2);
        }

        public float GetTotalPath()
        {
            return m_fTotalPath;
        }

        public virtual void SetTotalPath(float fValue)
        {
            // InitStepNumber runs before Notify, so observers of StairPropertyChanged read a step
            // count that already matches the new path.
            m_fTotalPath = fValue;
            InitStepNumber();

            Notify(new StairPropertyChanged());
        }

        public bool GetIsHollow()
        {
            return m_bHollow;
        }

        // mark for property changed or stair state changed
        public void SetIshollow(bool bState)
        {
            m_bHollow = bState;
            // Changing the hollow flag does not touch the step count, so it skips InitStepNumber.
            // Instead it asks the House singleton to mark itself for recreation.
            TSingleton<House>.Instance().MarkRecreate();

            Notify(new StairPropertyChanged());
        }

        public float GetStepLength()
        {
            return m_fStepLength;
        }

        public virtual void SetStepLength(float fValue)
        {
            // As with total path, the step count is recomputed before listeners are told.
            m_fStepLength = fValue;
            InitStepNumber();

            Notify(new StairPropertyChanged());
        }

        public float GetStepWidth()
        {
            return m_fStepWidth;
        }

        public void SetStepWidth(float fValue)
        {
            // Step width also feeds InitStepNumber, the same as step length.
            m_fStepWidth = fValue;
            InitStepNumber();
            Notify(new StairPropertyChanged());
        }

        public int GetPlatformStep()
        {
            return m_platformStep;
        }

        public virtual void SetPlatformStep(int value)
        {
            // Unlike SetPlatformStepNum, this setter does not rerun InitStepNumber. Only a
            // notification follows.
            m_platformStep = value;
            Notify(new StairPropertyChanged());
        }

        public int GetPlatformStepNum()
        {
            return m_platformStepNum;
        }

        public virtual void SetPlatformStepNum(int value)
        {
            // The value is stored first so that InitStepNumber can see it.
            m_platformStepNum = value;
            InitStepNumber();
            Notify(new StairPropertyChanged());
        }

        #region for draw uv texture

        public virtual Vector2 GetFirstSize()
        {
            return m_vSizeFirst;
        }

        public virtual void SetFirstSize(Vector2 vRect)
        {
            // The texture size setters send no StairPropertyChanged. They only rebuild the base
            // info through UpdateStairBaseInfo(true).
            m_vSizeFirst = vRect;
            UpdateStairBaseInfo(true);
        }

        public virtual Vector2 GetSecondSize()
        {
            return m_vSizeSecond;
        }

        public virtual void SetSecondSize(Vector2 vRect)
        {
            m_vSizeSecond = vRect;
            UpdateStairBaseInfo(true);
        }

        public virtual Vector2 GetThirdSize()
        {
            return m_vSizeThird;
        }

        public virtual void SetThirdSize(Vector2 vRect)
        {
            m_vSizeThird = vRect;
            UpdateStairBaseInfo(true);
        }

        public virtual Vector2 GetFourthSize()
        {
            return m_vSizeFourth;
        }

        public virtual void SetFourthSize(Vector2 vRect)
        {
            m_vSizeFourth = vRect;
            UpdateStairBaseInfo(true);
        }

        public virtual Vector2 GetFifthSize()
        {
            return m_vSizeFifth;
        }

        public virtual void SetFifthSize(Vector2 vRect)
        {
            m_vSizeFifth = vRect;
            UpdateStairBaseInfo(true);
        }

        protected virtual List<Vector2> CalcBoundsPoints()
        {
            // The outline points are turned by m_fAngle about m_vPos. Reversing them flips the
            // winding order of the ring.
            List<Vector2> LocalPoints = CGMath.RotateVectors(m_vPoints, m_vPos, m_fAngle);
            LocalPoints.Reverse();  // make sure right-hand coordinate
            return LocalPoints;
        }

        /// <summary>
        /// Calculate stair base line segments
        /// </summary>
        protected override List<List<Vector2>> CalculateLines()
        {
            // A new local list is built on every call, so each caller gets its own segments.
            List<List<Vector2>> vertexs = new List<List<Vector2>>();
            List<Vector2> LocalPoints = CalcBoundsPoints();

            for (int i = 0; i < LocalPoints.Count; i++)
            {
                List<Vector2> lst = new List<Vector2>();
                lst.Add(LocalPoints[i]);
                // The modulo wraps the last point back to the first, which closes the outline.
                // Four points give the segments 0-1, 1-2, 2-3 and 3-0. An empty point list gives
                // no segments.
                lst.Add(LocalPoints[(i + 1) % LocalPoints.Count]);
                vertexs.Add(lst);
            }
            return vertexs;
        }
        #endregion

        #region ISerializedable members

        /// <summary>
        /// Load from Xml
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // If the base load fails, false is returned before any field of this class is touched.
            if (!base.SerializeIn(doc, parent))
            {
                return false;
            }
            // BHollow is required. If it is missing or empty, the stair deletes itself and the
            // load fails. bool.Parse accepts only True or False in any letter case, and throws
            // FormatException on any other text.
            string value = XmlWrapper.GetNodeValue(parent, "BHollow");
            if (string.IsNullOrEmpty(value))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid BHollow!");
                DeleteMe();
                return false;
            }
            m_bHollow = bool.Parse(value);

            float fValue = 0f;
            // Every required field below fails the same way: it logs a warning, calls DeleteMe and
            // returns false. Fields already assigned earlier in the load stay changed.
            if (!XmlWrapper.GetFloat(parent, "TotalPath", out fValue))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid TotalPath!");
                DeleteMe();
                return false;
            }
            m_fTotalPath = fValue;

            float fValue1 = 0f;
            if (!XmlWrapper.GetFloat(parent, "StepLength", out fValue1))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid StepLength!");
                DeleteMe();
                return false;
            }
            m_fStepLength = fValue1;

            float fValue2 = 0f;
            if (!XmlWrapper.GetFloat(parent, "StepWidth", out fValue2))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid StepWidth!");
                DeleteMe();
                return false;
            }
            m_fStepWidth = fValue2;

            int intValue1 = 0;
            // The two platform fields are read as integers, using the same node names that
            // SerializeOut writes.
            if (!XmlWrapper.GetInt(parent, "PlatStep", out intValue1))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid PlatStep!");
                DeleteMe();
                return false;
            }
            m_platformStep = intValue1;

            int intValue2 = 0;
            if (!XmlWrapper.GetInt(parent, "PlatStepNum", out intValue2))
            {
                Debug.LogWarning("[Stair.SerializeIn] Invalid PlatStepNum!");
                DeleteMe();
                return false;
            }
            m_platformStepNum = intValue2;

            // TexCenter is optional. When it is absent, the centers keep their current values,
            // which are zero on a newly built stair.
            if (parent.SelectSingleNode("TexCenter") != null)
            {
                XmlNode centerNode = parent.SelectSingleNode("TexCenter");
                XmlWrapper.GetVector2(centerNode, "firstCenter", out m_vCenterFirst);
                XmlWrapper.GetVector2(centerNode, "secondCenter", out m_vCenterSecond);
                XmlWrapper.GetVector2(centerNode, "thirdCenter", out m_vCenterThird);
                XmlWrapper.GetVector2(centerNode, "fourthCenter", out m_vCenterFourth);
                XmlWrapper.GetVector2(centerNode, "fifthCenter", out m_vCenterFifth);
            }
            if (parent.SelectSingleNode("TexSize") != null)
            {
                XmlNode sizeNode = parent.SelectSingleNode("TexSize");
                XmlWrapper.GetVector2(sizeNode, "firstSize", out m_vSizeFirst);
                XmlWrapper.GetVector2(sizeNode, "secondSize", out m_vSizeSecond);
                XmlWrapper.GetVector2(sizeNode, "thirdSize", out m_vSizeThird);
                XmlWrapper.GetVector2(sizeNode, "fourthSize", out m_vSizeFourth);
                XmlWrapper.GetVector2(sizeNode, "fifthSize", out m_vSizeFifth);
            }

            // Loaded values are assigned directly, with no InitStepNumber call and no Notify,
            // unlike the setters.
            return true;

        }

        /// <summary>
        /// Save to Xml
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            base.SerializeOut(doc, parent);

            // The node names written here mirror the ones SerializeIn reads, so a saved stair
            // loads back through the same keys.
            XmlWrapper.CreateNode(doc, parent, "BHollow", m_bHollow.ToString());
            XmlWrapper.CreateNode(doc, parent, "TotalPath", m_fTotalPath.ToString());
            XmlWrapper.CreateNode(doc, parent, "StepLength", m_fStepLength.ToString());
            XmlWrapper.CreateNode(doc, parent, "StepWidth", m_fStepWidth.ToString());
            XmlWrapper.CreateNode(doc, parent, "PlatStep", m_platformStep.ToString());
            XmlWrapper.CreateNode(doc, parent, "PlatStepNum", m_platformStepNum.ToString());

            // Both texture blocks are always written, even though loading accepts files that lack
            // them.
            XmlNode centerNode = XmlWrapper.CreateSubNode(doc, parent, "TexCenter");
            XmlWrapper.CreateVector2Node(doc, centerNode, "firstCenter", m_vCenterFirst);
            XmlWrapper.CreateVector2Node(doc, centerNode, "secondCenter", m_vCenterSecond);
            XmlWrapper.CreateVector2Node(doc, centerNode, "thirdCenter", m_vCenterThird);
            XmlWrapper.CreateVector2Node(doc, centerNode, "fourthCenter", m_vCenterFourth);
            XmlWrapper.CreateVector2Node(doc, centerNode, "fifthCenter", m_vCenterFifth);

            XmlNode sizeNode = XmlWrapper.CreateSubNode(doc, parent, "TexSize");
            XmlWrapper.CreateVector2Node(doc, sizeNode, "firstSize", m_vSizeFirst);
            XmlWrapper.CreateVector2Node(doc, sizeNode, "secondSize", m_vSizeSecond);
            XmlWrapper.CreateVector2Node(doc, sizeNode, "thirdSize", m_vSizeThird);
            XmlWrapper.CreateVector2Node(doc, sizeNode, "fourthSize", m_vSizeFourth);
            XmlWrapper.CreateVector2Node(doc, sizeNode, "fifthSize", m_vSizeFifth);

        }
        #endregion
    }
}
