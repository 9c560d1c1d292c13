/*
 * After the base undo brings the deleted objects back, each non-null entry is registered again
 * with LightsEditOperation through AddHSLightLayer.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class LightDeleteAction : Spawn3DDeleteAction
    {
        public override void Undo()
        {
            base.Undo();
            for (int i = 0; i < m_DeletedObjs.Count; ++i)
            {
                if (m_DeletedObjs[i] != null)
                {
                    MinoLix.Game.EmLight light = m_DeletedObjs[i] as MinoLix.Game.EmLight;
                    Core.TSingleton<MinoLix.LightsEdit.LightsEditOperation>.Instance().AddHSLightLayer(light);
                }
            }
        }
     }
}
