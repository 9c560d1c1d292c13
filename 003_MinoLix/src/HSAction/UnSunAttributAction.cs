/*
 * Records a sun edit for undo. OnInstantiate snapshots colour, intensity and AngleX before the
 * user changes them, and OnEnd snapshots them afterwards. Execute compares the start snapshot with
 * the sun's current values to decide whether the edit is kept. Undo writes the start values back
 * and Redo writes the end values, both only when the object given was an UnrealSun.
 */
using MinoLix.Game;
using UnityEngine;
using MinoLix.Tool;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    /// <summary>
    /// Undoable edit of sun colour, intensity and AngleX, with values captured at start and at
    /// OnEnd.
    /// </summary>
    public class UnSunAttributAction : ActionBase
    {
        UnrealSun m_Sun = null;
        Color m_InitLightColor  = Color.white;
        float m_InitIntensity   = 1.0f;
        /// <summary>
        /// The end values stay white, 1 and 0 until OnEnd runs, so a Redo before OnEnd applies
        /// these defaults.
        /// </summary>
        Color m_EndLightColor = Color.white;
        float m_EndIntensity    = 1.0f;

        float m_InitAngleX = 0.0f;
        float m_EndAngleX = 0.0f;

        public override void OnInstantiate (object obj, params object[] args)
        {

            // An obj of another type leaves m_Sun null, and OnEnd, Undo and Redo then do nothing.
            m_Sun = obj as UnrealSun;
            if (m_Sun != null)
            {
                m_InitLightColor = m_Sun.SunColor;
                m_InitIntensity  = m_Sun.Intensity;

                m_InitAngleX = m_Sun.AngleX;
            }
        }

        public override void OnEnd ()
        {
            if (m_Sun != null)
            {
                m_EndLightColor = m_Sun.SunColor;
                m_EndIntensity  = m_Sun.Intensity;

                m_EndAngleX = m_Sun.AngleX;
            }
        }
        public override bool Execute ()
        {
            // Recorded only if intensity or angle moved by more than 0.001 or the colour changed
            // at all.
            if (!CGMath.IsZeroFloat( m_InitIntensity - m_Sun.Intensity, 0.001f) || 
                m_InitLightColor != m_Sun.SunColor || 
                !CGMath.IsZeroFloat(m_InitAngleX - m_Sun.AngleX, 0.001f))
            {
                return true;
            }

            return false;
        }

        public override void Undo ()
        {
            if (m_Sun != null)
            {
                m_Sun.SunColor = m_InitLightColor;
                m_Sun.Intensity = m_InitIntensity;

                m_Sun.AngleX = m_InitAngleX;
            }
        }

        public override void Redo ()
        {
            if (m_Sun != null)
            {
                m_Sun.SunColor = m_EndLightColor;
                m_Sun.Intensity = m_EndIntensity;

                m_Sun.AngleX = m_EndAngleX;
            }
        }
    }
}
