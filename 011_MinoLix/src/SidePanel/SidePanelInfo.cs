/*
 * Pairs a SidePanelItem with a Type and declares no behaviour.
 */
using System;
using UnityEngine;

namespace MinoLix.SidePanel
{
    public struct SidePanelInfo
    {
        public SidePanelItem m_SidePanelItem;
        public Type m_ViewType;
    }
}
