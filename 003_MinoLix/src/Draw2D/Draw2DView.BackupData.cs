/*
 * Declares, inside the Draw2DView partial class, a small holder for a pixel scale and a center
 * point.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UI;
using MinoLix.UIMgr;
using MinoLix.Utility;
using PritaDex.Utility;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HouseManager = MinoLix.Game.HouseManager;
using WinDoor = MinoLix.Game.WinDoor;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        public class BackupData
        {
            /// <summary>
            /// Starts at a scale of 1 and a zero center until a caller sets other values.
            /// </summary>
            public float m_fPixelScale = 1.0f;
            public Vector2 m_vCenter = Vector2.zero;
        }

    }
}
