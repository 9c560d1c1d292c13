/*
 * Declares an empty action type derived from ActionBase.
 */
using MinoLix.HSAction;

namespace Assets.Scripts.Game.Action
{
    class LightScaleAction:ActionBase
    {
    }
}
