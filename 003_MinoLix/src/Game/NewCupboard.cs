/*
 * A Furniture subclass whose Copy spawns another NewCupboard for the same owner. The new cupboard
 * gets the asset path, size, position, rotation, scale and place type stored in this instance's
 * spawn info; ForceDestroy only defers to the base.
 */
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.Game
{
    public class NewCupboard : Furniture
    {

        public override void ForceDestroy()
        {
            base.ForceDestroy();
        }

        public void Copy()
        {
            Spawn3D.Spawn<NewCupboard>(m_Owner, 
                                       m_SpawnInfo.GetAssetPath(),
                                       m_SpawnInfo.GetSize(), 
                                       m_SpawnInfo.GetPosition(),
                                       m_SpawnInfo.GetRotation(),
                                       m_SpawnInfo.GetScale(), null,
                                       m_SpawnInfo.GetPlaceType());
        }
    }
}
