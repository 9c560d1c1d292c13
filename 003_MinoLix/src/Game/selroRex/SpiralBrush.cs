/*
 * Drives the spiral-stair builder from a StairSpiralBase model and, for stele spirals, adds a
 * central column. ApplyStairData copies radius, sweep angle, step size and count and a direction
 * flag into the brush fields, rotates and places the transform, and for stele stairs calls
 * GenerateColumn. OnBuilderCreated then pushes the fields to the builder. OnPolygonCreated maps
 * face names to fixed smoothing groups and materials and looks up material names on m_SpiralStair,
 * which only ApplyStairData sets. GenerateColumn finds the column model by the stair's index and
 * configures a solid CylinderBrush sized from this stair.
 */
using MinoLix.Core;
using UnityEngine;
using MinoLix.Game.Stair;

namespace MinoLix.Game.selroRex
{
    public class SpiralBrush : StairBrush
    {
        protected float m_InnerRadius = 1f;
        protected float m_StepWidth = 2.0f;

        protected float m_StepHeight = 0.2f;
        protected float m_StepThickness = 0.4f;
        protected float m_TotalRadian = 360f;
        /// <summary>
        /// ApplyStairData does not overwrite this or m_SlopedFloor, so both keep their defaults or
        /// property values.
        /// </summary>
        protected int m_NumStepsPer360 = 14;

        protected int m_NumSteps = 14;


        protected bool m_SlopedCeiling = false;
        protected bool m_SlopedFloor = false;


        protected bool m_CounterClockwise = false;

        protected StairSpiralBase m_SpiralStair;

        public float InnerRadius { get => m_InnerRadius; set => m_InnerRadius = value; }
        public float StepWidth { get => m_StepWidth; set => m_StepWidth = value; }
        public float StepHeight { get => m_StepHeight; set => m_StepHeight = value; }
        public float StepThickness { get => m_StepThickness; set => m_StepThickness = value; }
        public float TotalRadian { get => m_TotalRadian; set => m_TotalRadian = value; }
        public int NumStepsPer360 { get => m_NumStepsPer360; set => m_NumStepsPer360 = value; }
        public int NumSteps { get => m_NumSteps; set => m_NumSteps = value; }
        public bool SlopedCeiling { get => m_SlopedCeiling; set => m_SlopedCeiling = value; }
        public bool SlopedFloor { get => m_SlopedFloor; set => m_SlopedFloor = value; }
        public bool CounterClockwise { get => m_CounterClockwise; set => m_CounterClockwise = value; }


        protected override void Init()
        {
            builderType = alteNex.selroRex.BuilderType.SpiralStair;
        }

        protected override bool OnBuilderCreated()
        {
            alteNex.selroRex.SpiralStairBuilder builder = GetBuilder<alteNex.selroRex.SpiralStairBuilder>();

            if (builder == null)
            {
                return false;
            }

            builder.SetInnerRadius(m_InnerRadius);
            builder.SetStepWidth(m_StepWidth);
            builder.SetStepHeight(m_StepHeight);
            builder.SetStepThickness(m_StepThickness);
            builder.SetTotalRadian(m_TotalRadian);
            builder.SetNumStepsPer360(m_NumStepsPer360);
            builder.SetNumSteps(m_NumSteps);
            builder.SetSlopedCeiling(m_SlopedCeiling);
            builder.SetSlopedFloor(m_SlopedFloor);
            builder.SetCounterClockwise(m_CounterClockwise);

            return true;
        }

        /// <summary>
        /// Unlike the linear and L-type brushes, smoothing groups here are fixed per face type (1
        /// to 5), so all faces of one kind shade together. Names matching none of the tests share
        /// material 4 and the back flag, but get their own group 5.
        /// </summary>
        public override bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            if (itemName.Contains("top"))
            {
                smoothingMask = 1;
                materialId = 1;
                polyFlags = 60u;
            }
            else if (itemName.Contains("front"))
            {
                smoothingMask = 2;
                materialId = 2;
                polyFlags = 61u;
            }
            else if (itemName.Contains("inner") || itemName.Contains("outer"))
            {
                smoothingMask = 3;
                materialId = 3;

                polyFlags = 62u;

            }
            else if (itemName.Contains("back"))
            {
                smoothingMask = 4;
                materialId = 4;
                polyFlags = 63u;

            }
            else
            {
                smoothingMask = 5;
                materialId = 4;
                polyFlags = 63u;

            }
            uvMode = 0;
            materialName = m_SpiralStair.GetMatHashCode((PolygonFlags)polyFlags);

            return true;
        }

        public override void ApplyStairData(StairBase stairBase)
        {
            if (stairBase is StairSpiralBase)
            {
                StairSpiralBase myStairBase = stairBase as StairSpiralBase;
                m_SpiralStair = myStairBase;

                m_InnerRadius = myStairBase.GetRadius();
                m_TotalRadian = myStairBase.GetTotalAngle();
                m_StepWidth = myStairBase.GetSpiStepLength();

                m_StepHeight = myStairBase.GetStepHeight();
                // Thickness is twice the step height: 0.2 gives 0.4, which matches the field
                // defaults.
                m_StepThickness = m_StepHeight / 0.5f;
                m_NumSteps = myStairBase.GetStepNum();
                // Always enables the sloped ceiling, whatever value was set before.
                m_SlopedCeiling = true;
                // The builder's counter-clockwise flag is the opposite of the stair's turn-left
                // flag.
                m_CounterClockwise = !myStairBase.GetIsTurnLeft();

                // A fixed +90 degrees followed by the stair angle, both about the stair's 3D
                // position and both added to the current rotation.
                transform.RotateAround(myStairBase.Get3DPos(), Vector3.up, 90f);
                transform.RotateAround(myStairBase.Get3DPos(), Vector3.up, myStairBase.GetAngle());
                // The brush is placed at the stair's 2D position, lifted to the owning floor's
                // start height.
                transform.position = CGMath.Vector2ToVector3(stairBase.Get2DPos(), myStairBase.GetOwner<MinoLix.Game.HouseManager.Floor>().GetStartHeight());

                // Only stele stairs get a central column; m_InnerRadius and m_NumSteps are already
                // set at this point, and GenerateColumn uses them.
                if (myStairBase.GetBStele())
                {
                    GenerateColumn();
                }
            }
        }

        /// <summary>
        /// Requires the parent's Model name to be ModelType.StairBsp followed by an integer;
        /// int.Parse throws otherwise. The same integer selects the column model named
        /// ModelType.SpiralColumn plus that number. The stair is used as a SteleSpiStair, whose
        /// Column is created once and reused on later calls.
        /// </summary>
        private void GenerateColumn()
        {
            int stairidx = int.Parse(transform.parent.GetComponent<MinoLix.Game.selroRex.Model>().name.Substring(ModelType.StairBsp.Length));
            MinoLix.Game.selroRex.Model columnmodel = MinoLix.Game.selroRex.ModelFactory.GetModel(ModelType.SpiralColumn + stairidx);
            SteleSpiStair stairbase = m_SpiralStair as SteleSpiStair;

            if (stairbase.AttachColumn == null)
            {
                stairbase.AttachColumn = new Column();
                // The new column is owned by the stair, so later calls find it through
                // AttachColumn instead of creating another.
                stairbase.AttachColumn.SetOwner(stairbase);
            }


            CylinderBrush columnbrush = MinoLix.Game.selroRex.ModelFactory.AddStairBrush<CylinderBrush>(columnmodel, stairbase.AttachColumn.GetBrushData());
            // The height spans all steps plus the house's floor spacing. Example: 14 steps of 0.2
            // give 2.8 plus FloorSpecing.
            columnbrush.Z = m_NumSteps * m_StepHeight + TSingleton<MinoLix.Game.HouseManager.House>.Instance().FloorSpecing;
            // The column fills the stair's inner radius. Setting the inner radius equal to the
            // outer one and Hollow to false gives a solid cylinder with 32 sides.
            columnbrush.OuterRadius = m_InnerRadius;
            columnbrush.InnerRadius = columnbrush.OuterRadius;
            columnbrush.Sides = 32;
            columnbrush.AlignToSide = true;
            columnbrush.Hollow = false;
            columnbrush.Prism = false;



            Vector3 pos = transform.position;
            // The column is raised by half its height above the stair's position; for example, Z =
            // 3.0 gives y + 1.5.
            columnbrush.transform.position = new Vector3(pos.x, pos.y + columnbrush.Z * 0.5f, pos.z);
        }


    }
}
