using UnityEngine;
using MinoLix;
using LitJson;
using MinoLix.RenderObjects;
using MinoLix.UIMgr;
using MinoLix.Operation;
using MinoLix.Globals;

namespace MinoLix.LightsEdit
{
    /// <summary>
    /// Holds no state of its own; all data comes from UIModel.
    /// </summary>
    class LightsEditModel : UIModel
    {
        public LightsEditModel() : base()
        {

        }
    }
}
