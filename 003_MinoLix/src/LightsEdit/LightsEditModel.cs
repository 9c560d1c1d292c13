/*
 * Declares a UI model class that adds nothing to its UIModel base.
 */
using UnityEngine;
using MinoLix;
using LitJson;
using MinoLix.UIMgr;

namespace MinoLix.LightsEdit
{
    class LightsEditModel : UIModel
    {
        public LightsEditModel() : base()
        {

        }
    }
}
