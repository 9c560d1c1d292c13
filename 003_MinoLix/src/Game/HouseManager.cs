/*
 * Defines a spawned pillar object and the data record that describes it. HandrailPillar holds a
 * HandrailPillarInfo, either passed to its constructor or assigned to the public field later. When
 * its mesh is ready, it runs the base setup and then puts m_GameObject on the "Pillar" layer.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public class HandrailPillar : Spawn3D
    {
        public HandrailPillarInfo m_Info;
        public Vector3 OriginPos = Vector3.zero;

        public HandrailPillar() { }

        public HandrailPillar(HandrailPillarInfo info) { m_Info = info; }
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);
            SetLayer(m_GameObject, LayerMask.NameToLayer("Pillar"));
        }
    }
    public class HandrailPillarInfo
    {
        public enum PillarType { normal, mainpillar, connercenter, spiralshort, normallinknextstair, linknextstair }

        public HandrailPillarInfo(Vector3 pos) { HandrailPos = pos; }

        /// <summary>
        /// Copies all six members of the record. Vector3 is a struct, so the new record can be
        /// edited without changing the one it was copied from.
        /// </summary>
        public HandrailPillarInfo(HandrailPillarInfo baseinfo)
        {
            HandrailPos = baseinfo.HandrailPos;
            HandrailRotate = baseinfo.HandrailRotate;
            Scale = baseinfo.Scale;
            PasteWallOrDiscard = baseinfo.PasteWallOrDiscard;
            fDelta = baseinfo.fDelta;
            NowPillarType = baseinfo.NowPillarType;
        }

        public Vector3 HandrailPos { get; set; }
        public Vector3 HandrailRotate { get; set; }
        public Vector3 Scale = Vector3.one;
        public bool PasteWallOrDiscard;
        public float fDelta = 0.5f;
        public PillarType NowPillarType;
    }
}
