/*
 * Records an undoable change to the attributes of a group of lights. OnInstantiate takes a list of
 * EmLight from obj and saves each light's starting values, and OnEnd saves the ending values into
 * matching lists. Execute compares the saved starting values with the lights' current values to
 * decide whether anything changed. Undo writes the starting values back to the same light objects,
 * and Redo writes the ending values. Every list is indexed in the same order as m_lstLights.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    /// <summary>
    /// Records color, intensity, width, height and range for a set of lights, in parallel lists
    /// indexed by light.
    /// </summary>
    class LightAttributeSetAction : ActionBase
    {
        /// <summary>
        /// Lights are held by reference, so undo and redo change the live objects, and index i in
        /// every Init and End list refers to m_lstLights[i].
        /// </summary>
        List<MinoLix.Game.EmLight> m_lstLights = new List<MinoLix.Game.EmLight>();
        List<Color> m_lstInitLightColor = new List<Color>();
        List<float> m_lstInitIntensity = new List<float>();
        List<float> m_lstInitWidth = new List<float>();
        List<float> m_lstInitLength = new List<float>();
        List<float> m_lstInitRange = new List<float>();

        /// <summary>
        /// These End lists are filled only by OnEnd, and Redo reads them by the same index as the
        /// lights.
        /// </summary>
        List<Color> m_lstEndLightColor = new List<Color>();
        List<float> m_lstEndIntensity = new List<float>();
        List<float> m_lstEndWidth = new List<float>();
        List<float> m_lstEndLength = new List<float>();
        List<float> m_lstEndRange = new List<float>();


        public override void OnInstantiate(object obj, params object[] args)
        {
            List<MinoLix.Game.EmLight> objs = obj as List<MinoLix.Game.EmLight>;

            // A null or empty list leaves the action with no lights, so Execute returns false.
            if (objs != null && objs.Count > 0)
            {
                // AddRange copies the references into this list, so later changes to the caller's
                // list do not change which lights are tracked.
                m_lstLights.AddRange(objs);
                for (int i = 0; i < m_lstLights.Count; i++)
                {
                    m_lstInitLightColor.Add(m_lstLights[i].GetColor());
                    m_lstInitIntensity.Add(m_lstLights[i].GetIntensity());
                    m_lstInitWidth.Add(m_lstLights[i].GetWidth());
                    // The Length list stores GetHeight.
                    m_lstInitLength.Add(m_lstLights[i].GetHeight());
                    m_lstInitRange.Add(m_lstLights[i].GetRange());
                }
            }

        }

        public override void OnEnd()
        {
            // End values are read in the same light order as the start values, so index i lines up
            // across both sets.
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                m_lstEndLightColor.Add(m_lstLights[i].GetColor());
                m_lstEndIntensity.Add(m_lstLights[i].GetIntensity());
                m_lstEndWidth.Add(m_lstLights[i].GetWidth());
                m_lstEndLength.Add(m_lstLights[i].GetHeight());
                m_lstEndRange.Add(m_lstLights[i].GetRange());
            }
        }

        /// <summary>
        /// The action counts as a change if any tracked attribute moved by more than 0.001. Width
        /// and height are compared only for Area lights, and range only for Point and Spot lights.
        /// </summary>
        public override bool Execute()
        {
            // Each check compares a starting value with the light's current value, not with the
            // End lists, and returns at the first light that differs. For example, an intensity
            // change from 1.0 to 1.0005 differs by 0.0005, which is inside the 0.001 tolerance, so
            // it does not count as a change on its own.
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                // Colors are compared exactly, with no tolerance.
                if (m_lstInitLightColor[i] != m_lstLights[i].GetColor())
                {
                    return true;
                }
            }

            for (int i = 0; i < m_lstLights.Count; i++)
            {
                if (!MinoLix.CGMath.IsZeroFloat(m_lstInitIntensity[i] - m_lstLights[i].GetIntensity(), 0.001f))
                {
                    return true;
                }
            }

            for (int i = 0; i < m_lstLights.Count; i++)
            {
                // Width and height are checked only for Area lights, so a size change on any other
                // type does not mark the action as changed.
                if (m_lstLights[i].GetLightType() == LightType.Area && !MinoLix.CGMath.IsZeroFloat(m_lstInitWidth[i] - m_lstLights[i].GetWidth(), 0.001f))
                {
                    return true;
                }
            }

            for (int i = 0; i < m_lstLights.Count; i++)
            {
                if (m_lstLights[i].GetLightType() == LightType.Area && !MinoLix.CGMath.IsZeroFloat(m_lstInitLength[i] - m_lstLights[i].GetHeight(), 0.001f))
                {
                    return true;
                }
            }

            for (int i = 0; i < m_lstLights.Count; i++)
            {
                // Range counts only for Point and Spot lights, and every other light type is
                // skipped in this check.
                if (m_lstLights[i].GetLightType() == LightType.Point || m_lstLights[i].GetLightType() == LightType.Spot)
                {
                    if (!MinoLix.CGMath.IsZeroFloat(m_lstInitRange[i] - m_lstLights[i].GetRange(), 0.001f))
                        return true;
                }
            }

            // This is reached only when every light matches its snapshot within the tolerances,
            // which includes the case of an empty light list.
            return false;

        }

        public override void Undo()
        {
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                // Only the attributes that apply to the light type are restored. Color and
                // intensity are restored for every light.
                switch (m_lstLights[i].LightType)
                {
                    case LightType.Area:
                        m_lstLights[i].SetHeight(m_lstInitLength[i]);
                        m_lstLights[i].SetWidth(m_lstInitWidth[i]);
                        break;
                    case LightType.Spot:
                        m_lstLights[i].SetRange(m_lstInitRange[i]);
                        break;
                    case LightType.Point:
                        m_lstLights[i].SetRange(m_lstInitRange[i]);
                        break;
                }
                m_lstLights[i].SetColor(m_lstInitLightColor[i]);
                m_lstLights[i].SetIntensity(m_lstInitIntensity[i]);
            }
        }

        public override void Redo()
        {
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                // Redo mirrors Undo but reads the End lists: width and height for Area, range for
                // Spot and Point.
                switch (m_lstLights[i].LightType)
                {
                    case LightType.Area:
                        m_lstLights[i].SetHeight(m_lstEndLength[i]);
                        m_lstLights[i].SetWidth(m_lstEndWidth[i]);
                        break;
                    case LightType.Spot:
                        m_lstLights[i].SetRange(m_lstEndRange[i]);
                        break;
                    case LightType.Point:
                        m_lstLights[i].SetRange(m_lstEndRange[i]);
                        break;
                }
                // As in Undo, color and intensity are set for every light after the values for its
                // type.
                m_lstLights[i].SetColor(m_lstEndLightColor[i]);
                m_lstLights[i].SetIntensity(m_lstEndIntensity[i]);
            }
        }
    }
}
