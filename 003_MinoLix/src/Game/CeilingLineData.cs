/*
 * Holds one molding piece's layout: its kind, world position, scale (z carries a straight's
 * length) and facing direction, which defaults to up.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public class CeilingLineData
    {
        public CeilingLineType LineType { get; set; }

        Vector3 m_Pos = Vector3.zero;
        public Vector3 Pos { get { return m_Pos; } set { m_Pos = value; } }

        Vector3 m_Scale = Vector3.one;
        public Vector3 Scale { get { return m_Scale; } set { m_Scale = value; } }

        Vector3 m_Direction = Vector3.up;
        public Vector3 Direction { get { return m_Direction; } set { m_Direction = value; } }
    }
}
