/*
 * Light creation as an undoable step: undo clears the light selection before the base removes the
 * object, and redo adds the restored light back to the top view's list.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.LightsEdit;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    class LightsCreateAction : Spawn3DCreateAction
    {
        public override void Undo()
        {
            TSingleton<LightsEditOperation>.Instance().SelectLight(null);
            base.Undo();
        }

        public override void Redo()
        {
            base.Redo();
            TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AddLightToList(m_Instance as EmLight);
        }
    }
}
