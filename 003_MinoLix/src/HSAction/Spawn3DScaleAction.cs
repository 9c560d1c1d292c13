/*
 * Records a scale change of one spawned object made by dragging the transform axis. OnInstantiate
 * saves the object's scale and the axis's ScaleInOnceDrag value before the drag, OnEnd saves both
 * after it, and Undo and Redo write back the saved pair.
 */
using MinoLix.Core;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.HSAction
{
    public class Spawn3DScaleAction : ActionBase
    {
        Vector3 m_InitScale = Vector3.one;
        Vector3 m_EndScale = Vector3.one;
        /// <summary>
        /// Axis drag values before and after, kept with the scales so the axis matches after undo
        /// or redo.
        /// </summary>
        Vector3 m_OldScaleInOnceDrag = Vector3.one;
        Vector3 m_NewScaleInOnceDrag = Vector3.one;

        Game.Spawn3D m_objScaling = null;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_objScaling = obj as Game.Spawn3D;
            if (m_objScaling != null)
            {
                m_InitScale = m_objScaling.GetScale();
                m_OldScaleInOnceDrag = TSingleton<Game.Axis3D>.Instance().ScaleInOnceDrag;
            }
        }

        public override void OnEnd()
        {
            if (m_objScaling != null)
            {
                m_EndScale = m_objScaling.GetScale();
                m_NewScaleInOnceDrag = TSingleton<Game.Axis3D>.Instance().ScaleInOnceDrag;
            }
        }

        public override bool Execute()
        {
            // Reports a change only when the current scale differs from the scale at the start,
            // e.g. (1,1,1) to (1,1.5,1) counts, an unchanged scale does not.
            return m_objScaling != null && !CGMath.IsZeroVector(m_objScaling.GetScale() - m_InitScale);
        }

        public override void Undo()
        {
            if (m_objScaling != null)
            {
                m_objScaling.SetScale(m_InitScale);
                // The axis value is restored only while the axis is on this object.
                if (TSingleton<Game.Axis3D>.Instance().GetCurrentAxisObj() == m_objScaling)
                    TSingleton<Game.Axis3D>.Instance().ScaleInOnceDrag = m_OldScaleInOnceDrag;
            }
        }

        public override void Redo()
        {
            if (m_objScaling != null)
            {
                m_objScaling.SetScale(m_EndScale);
                if (TSingleton<Game.Axis3D>.Instance().GetCurrentAxisObj() == m_objScaling)
                    TSingleton<Game.Axis3D>.Instance().ScaleInOnceDrag = m_NewScaleInOnceDrag;
            }
        }
    }

}
