/*
 * Holds the render view's light-applied mode and exposes it as a true or false flag.
 */
using MinoLix.Core;
using MinoLix.CameraMgr;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using MinoLix.Render;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;
using MinoLix.Game.HouseManager;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace MinoLix.RenderView
{
    public class RenderIn3DModel : UIModel
    {
        LightAppliedType m_LightAppliedType;
        /// <summary>
        /// Reads true only for Applied3dMaxVary. Writing false stores AppliedRenderServer, so any
        /// other stored mode reads as false.
        /// </summary>
        public bool IsVrayRender
        {
            get { return m_LightAppliedType == LightAppliedType.Applied3dMaxVary; }
            set
            {
                if (value)
                    m_LightAppliedType = LightAppliedType.Applied3dMaxVary;
                else
                    m_LightAppliedType = LightAppliedType.AppliedRenderServer;
            }
        }
    }
}
