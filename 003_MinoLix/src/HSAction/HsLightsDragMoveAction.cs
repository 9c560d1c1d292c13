/*
 * Extends the generic 3D move action so that dragging lights also undoes and redoes their width
 * and height. After the base class records the moving objects, each EmLight's size is stored, and
 * OnEnd stores it again after the drag. Undo and Redo let the base class restore positions first,
 * then apply the matching size list.
 */
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.HSAction
{
    class HsLightsDragMoveAction : Spawn3DMoveAction

    {

        List<Vector2> m_vLstInitSize = new List<Vector2>();
        List<Vector2> m_vLstEndSize = new List<Vector2>();
        public override void OnInstantiate(object obj, params object[] args)
        {
            base.OnInstantiate(obj, args);
            // Sizes are stored in the order of m_lstObjMoving, so index i in both size lists
            // refers to the same light.
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                MinoLix.Game.EmLight emLight = m_lstObjMoving[i] as MinoLix.Game.EmLight;
                m_vLstInitSize.Add(new Vector2(emLight.GetWidth(), emLight.GetHeight()));
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                MinoLix.Game.EmLight emLight = m_lstObjMoving[i] as MinoLix.Game.EmLight;
                m_vLstEndSize.Add(new Vector2(emLight.GetWidth(), emLight.GetHeight()));
            }
        }

        public override void Undo()
        {
            base.Undo();
           
            for (int i =0; i < m_lstObjMoving.Count; i++)
            {
                MinoLix.Game.EmLight emLight = m_lstObjMoving[i] as MinoLix.Game.EmLight;
                emLight.SetWidth(m_vLstInitSize[i].x);
                emLight.SetHeight(m_vLstInitSize[i].y);
            }
        }
        public override void Redo()
        {
            base.Redo();
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                MinoLix.Game.EmLight emLight = m_lstObjMoving[i] as MinoLix.Game.EmLight;
                emLight.SetWidth(m_vLstEndSize[i].x);
                emLight.SetHeight(m_vLstEndSize[i].y);
            }

        }

    }
}
