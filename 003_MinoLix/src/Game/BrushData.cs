/*
 * Plain data for one brush: its material, CSG mode, face points, thickness, base point, UV scale
 * and rotation, owner and flag. It has no methods, so callers read and write the public fields
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using alteNex.selroRex;


namespace MinoLix.Game
{
    using GameObject = UnityEngine.GameObject;
    using VInt = List<int>;
    using PritaDex.Utility;

    public class BrushData
    {
        public string name = "";
        public EmMaterial m_Material;
        /// <summary>
        /// Subtractive unless the creator sets another mode.
        /// </summary>
        public BrushType m_eCsgMode = BrushType.Subtractive;
        public List<Vector3> m_FacePoints = new List<Vector3>();
        public float m_fThickness = 1.0f;
        public Vector3 m_vV = Vector3.zero;
        public Vector3 m_vBase = Vector3.zero;
        public Vector2 m_uvScale = new Vector2(1.0f, 1.0f);
        public LogicObject m_objOwner;
        public BrushFlag m_eFlag;
        public bool m_bUseUV;
        public Quaternion m_uvQua;
    }
}
