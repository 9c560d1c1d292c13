/*
 * Wraps a Spawn3D object around a SatirHandrailLinkInfo, which Info() returns as is, and moves the
 * mesh object onto the "Pillar" layer once the base mesh setup has run.
 */
using MinoLix.Core.IO;
using UnityEngine;

namespace MinoLix.Game.selroRex
{
    public class SatirHandrailLink : Spawn3D
    {
        public SatirHandrailLinkInfo LinkInfo;

        public SatirHandrailLink() { }

        public SatirHandrailLinkInfo Info()
        {
            return LinkInfo;
        }

        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);
            SetLayer(m_GameObject, LayerMask.NameToLayer("Pillar"));
        }
    }
}
