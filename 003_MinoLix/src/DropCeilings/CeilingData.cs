/*
 * Holds the per-ceiling settings that DropCeiling reads and writes: a thickness that defaults to
 * 0.3, an optional edge width, an optional lamp strip, and one material per polygon flag. The edge
 * and lamp strip are nullable structs, so null means the feature is absent. Because they are
 * structs, a caller must assign a whole new value to change one of their fields. LampTroughData
 * carries one generated quad per lamp strip edge.
 */
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Game.selroRex;

namespace MinoLix.DropCeilings
{
    public class CeilingData
    {
        public float Thickness
        {
            get
            {
                return m_thickness;
            }
            set
            {
                m_thickness = value;
            }
        }
        private CeilingEdgeData? m_edgeData;
        public CeilingEdgeData? EdgeData
        {
            get
            {
                return m_edgeData;
            }
            set
            {
                m_edgeData = value;
            }
        }
        private CeilingLampStripData? m_lampStripData;
        public CeilingLampStripData? LampStripData
        {
            get { return m_lampStripData; }
            set
            {
                m_lampStripData = value;
            }
        }
        private Dictionary<PolygonFlags, EmMaterial> m_polyMats = new Dictionary<PolygonFlags, EmMaterial>();
        public Dictionary<PolygonFlags, EmMaterial> PolyMaterials
        {
            get { return m_polyMats; }
            // Only the class itself can replace the dictionary; callers add or overwrite entries
            // in place, one material per flag.
            private set { m_polyMats = value; }
        }
        private float m_thickness = 0.3f;
    }
    public struct CeilingEdgeData
    {
        public float Width { get; set; }
    }
    public struct CeilingLampStripData
    {
        public float Width { get; set; }
        public float LampWidth { get; set; }
        public float LampHeight { get; set; }
    }
    /// <summary>
    /// Points form a counter-clockwise quad in plan; LightHeight is in metres and LightTroughHeight in
    /// millimetres.
    /// </summary>
    public struct LampTroughData
    {
        public UnityEngine.Vector2[] Points { get; set; }
        public float LightHeight { get; set; }
        public UnityEngine.Vector3 Normal { get; set; }

        public float LightTroughHeight { get; set; }
    }
}
