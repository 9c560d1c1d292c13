/*
 * Holds the parameters of the U3TypeStair builder in one struct that is exchanged through the base
 * builder's generic data calls. The setters write single fields of m_Attribute, InitData fills the
 * whole struct from model data, ApplyData passes it along with the brush data, and RegisterCached
 * exposes each field through a getter/setter pair on the base class's cachedDatas list. Every one
 * of these paths works on the same m_Attribute instance field.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace alteNex.selroRex
{
    public class U3TypeStairBuilder : Builder
    {
        /// <summary>
        /// Each setter changes only m_Attribute; the new value goes out with the next ApplyData
        /// call.
        /// </summary>
        public void SetStepLength(float value) { m_Attribute.StepLength = value; }
        public void SetStepHeight(float value) { m_Attribute.StepHeight = value; }
        public void SetStepWidth(float value) { m_Attribute.StepWidth = value; }
        public void SetStepTotalLength(float value) { m_Attribute.StepTotalLength = value; }
        public void SetNumSteps(int value) { m_Attribute.NumSteps = value; }
        public void SetFirstRotateNum(int value) { m_Attribute.FirstRotateNum = value; }
        public void SetSecondRotateNum(int value) { m_Attribute.SecondRotateNum = value; }
        public void SetFirstPlatIndex(int value) { m_Attribute.FirstPlatIndex = value; }
        public void SetSecondPlatIndex(int value) { m_Attribute.SecondPlatIndex = value; }
        public void SetTurnBack(bool value) { m_Attribute.TurnBack = value; }
        public void SetRightAngle(bool value) { m_Attribute.RightAngle = value; }
        public void SetSideGround(bool value) { m_Attribute.SideGround = value; }
        public void SetSlopedCeiling(bool value) { m_Attribute.SlopedCeiling = value; }

        /// <summary>
        /// Passes BuilderType.U3TypeStair, whose value is 10, to the base builder.
        /// </summary>
        public U3TypeStairBuilder() : base(BuilderType.U3TypeStair) { }
        private AttributeData m_Attribute;

        /// <summary>
        /// The field order and types form the layout handed across through IntPtr data, so adding,
        /// removing or reordering fields changes what the other side reads; C# structs use
        /// sequential layout by default.
        /// </summary>
        public struct AttributeData
        {
            public float StepLength;
            public float StepHeight;
            public float StepWidth;
            public float StepTotalLength;
            public int NumSteps;
            public int FirstRotateNum;
            public int SecondRotateNum;
            public int FirstPlatIndex;
            public int SecondPlatIndex;
            /// <summary>
            /// Each bool is marshalled as a single byte instead of the default four-byte Win32
            /// BOOL.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool TurnBack;
            [MarshalAs(UnmanagedType.I1)]
            public bool RightAngle;
            [MarshalAs(UnmanagedType.I1)]
            public bool SideGround;
            [MarshalAs(UnmanagedType.I1)]
            public bool SlopedCeiling;
        }

        public override bool ApplyData(IntPtr modelData, IntPtr brushData)
        {
            // m_Attribute is a struct passed by value, so the base method works on a copy and
            // cannot change this builder's settings.
            return ApplyData<AttributeData>(modelData, brushData, m_Attribute);
        }

        public override void InitData(IntPtr modelData)
        {
            // Passed by ref so the base method can fill this builder's own struct from the model
            // data.
            InitData<AttributeData>(modelData, ref m_Attribute);
        }

        public override void RegisterCached()
        {
            // Cleared first so that calling RegisterCached again does not duplicate entries;
            // thirteen entries follow, in the struct's field order.
            cachedDatas.Clear();
            // The lambdas capture this builder, so each getter reads and each setter writes the
            // live m_Attribute field rather than a snapshot taken at registration.
            cachedDatas.Add(new CachedData<float>
            (
                getter: () => { return m_Attribute.StepLength; },
                setter: (value) => { m_Attribute.StepLength = value; },
                equals: CachedData.DefaultEquals<float>()
            ));
            cachedDatas.Add(new CachedData<float>
            (
                getter: () => { return m_Attribute.StepHeight; },
                setter: (value) => { m_Attribute.StepHeight = value; },
                equals: CachedData.DefaultEquals<float>()
            ));
            cachedDatas.Add(new CachedData<float>
            (
                getter: () => { return m_Attribute.StepWidth; },
                setter: (value) => { m_Attribute.StepWidth = value; },
                equals: CachedData.DefaultEquals<float>()
            ));
            cachedDatas.Add(new CachedData<float>
            (
                getter: () => { return m_Attribute.StepTotalLength; },
                setter: (value) => { m_Attribute.StepTotalLength = value; },
                equals: CachedData.DefaultEquals<float>()
            ));
            cachedDatas.Add(new CachedData<int>
            (
                getter: () => { return m_Attribute.NumSteps; },
                setter: (value) => { m_Attribute.NumSteps = value; },
                equals: CachedData.DefaultEquals<int>()
            ));
            cachedDatas.Add(new CachedData<int>
            (
                getter: () => { return m_Attribute.FirstRotateNum; },
                setter: (value) => { m_Attribute.FirstRotateNum = value; },
                equals: CachedData.DefaultEquals<int>()
            ));
            cachedDatas.Add(new CachedData<int>
            (
                getter: () => { return m_Attribute.SecondRotateNum; },
                setter: (value) => { m_Attribute.SecondRotateNum = value; },
                equals: CachedData.DefaultEquals<int>()
            ));
            cachedDatas.Add(new CachedData<int>
            (
                getter: () => { return m_Attribute.FirstPlatIndex; },
                setter: (value) => { m_Attribute.FirstPlatIndex = value; },
                equals: CachedData.DefaultEquals<int>()
            ));
            cachedDatas.Add(new CachedData<int>
            (
                getter: () => { return m_Attribute.SecondPlatIndex; },
                setter: (value) => { m_Attribute.SecondPlatIndex = value; },
                equals: CachedData.DefaultEquals<int>()
            ));
            cachedDatas.Add(new CachedData<bool>
            (
                getter: () => { return m_Attribute.TurnBack; },
                setter: (value) => { m_Attribute.TurnBack = value; },
                equals: CachedData.DefaultEquals<bool>()
            ));
            cachedDatas.Add(new CachedData<bool>
            (
                getter: () => { return m_Attribute.RightAngle; },
                setter: (value) => { m_Attribute.RightAngle = value; },
                equals: CachedData.DefaultEquals<bool>()
            ));
            cachedDatas.Add(new CachedData<bool>
            (
                getter: () => { return m_Attribute.SideGround; },
                setter: (value) => { m_Attribute.SideGround = value; },
                equals: CachedData.DefaultEquals<bool>()
            ));
            // Last entry; a new AttributeData field needs its own entry here, as well as a setter,
            // for it to be cached.
            cachedDatas.Add(new CachedData<bool>
            (
                getter: () => { return m_Attribute.SlopedCeiling; },
                setter: (value) => { m_Attribute.SlopedCeiling = value; },
                equals: CachedData.DefaultEquals<bool>()
            ));
        }
    }
}
