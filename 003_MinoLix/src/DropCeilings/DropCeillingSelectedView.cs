/*
 * Declares a drop-ceiling view presenter that adds no members of its own.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.DropCeilings;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.GPCWrapper;
using MinoLix.UIMgr;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.DropCeilings
{
    class DropCeillingSelectedView :ViewPresenter
    {
        
    }
}
