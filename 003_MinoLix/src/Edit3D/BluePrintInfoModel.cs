/*
 * Empty UI model type deriving from UIModel, with no members of its own.
 */
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Edit3D
{
    class BluePrintInfoModel : UIModel
    {

    }
}
