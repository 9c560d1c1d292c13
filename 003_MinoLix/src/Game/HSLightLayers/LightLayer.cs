/*
 * Keeps an ordered list of lights in which a higher index is a higher layer, and reorders single
 * lights within it. Each Move method finds the light, takes it out with List.Remove and reinserts
 * it at a neighbouring or end index. Each does nothing when the light is absent, and the one-step
 * moves also do nothing when the light is already at that end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.HSLightLayers
{
    class LightLayer
    {
        /// <summary>
        /// Index 0 is the bottom layer and the last index is the top. AddLight refuses duplicates,
        /// but the list constructor copies its input as it is.
        /// </summary>
        private List<EmLight> m_Lights = new List<EmLight>();

        public LightLayer()
        {

        }

        public LightLayer(List<EmLight> lights)
        {
            m_Lights.Clear();

            m_Lights.AddRange(lights);
        }

        public void ClearLayer()
        {
            m_Lights.Clear();
        }

        private void AddLights(List<EmLight> lights)
        {
            m_Lights.AddRange(lights);
        }

        /// <summary>
        /// Returns the backing list itself, so any change a caller makes to it changes this layer's
        /// order.
        /// </summary>
        public List<EmLight> GetLights()
        {
            return m_Lights;
        }

        public void AddLight(EmLight light)
        {
            if(!m_Lights.Contains(light))
            {
                m_Lights.Add(light);
            }
        }

        public void RemoveLight(EmLight light)
        {
            if(m_Lights.Contains(light))
            {
                m_Lights.Remove(light);
            }
        }

        /// <summary>
        /// 上移一层
        /// </summary>
        /// <param name="light"></param>
        public void MoveUpLayer(EmLight light)
        {
            if(m_Lights.Contains(light))
            {
                int index = m_Lights.IndexOf(light);

                if(index != m_Lights.Count - 1)
                {
                    // After Remove the later entries shift down by one, so inserting at index + 1
                    // puts the light just past its old upper neighbour: moving A in [A,B,C] gives
                    // [B,A,C].
                    m_Lights.Remove(light);

                    m_Lights.Insert((index + 1), light);
                }
            }
        }

        /// <summary>
        /// 移到最上层
        /// </summary>
        /// <param name="light"></param>
        public void MoveTopLayer(EmLight light)
        {
            if (m_Lights.Contains(light))
            {
                // Taken before Remove. Once the light is out the list is one shorter, so this
                // index equals the new count and Insert appends the light as the top entry.
                int index = m_Lights.Count - 1;

                m_Lights.Remove(light);

                m_Lights.Insert(index, light);
            }
        }

        /// <summary>
        /// 下移一层
        /// </summary>
        /// <param name="light"></param>
        public void MoveDownLayer(EmLight light)
        {
            if(m_Lights.Contains(light))
            {
                int index = m_Lights.IndexOf(light);

                if (index != 0)
                {
                    m_Lights.Remove(light);

                    // The same shift as in MoveUpLayer, mirrored: moving C in [A,B,C] removes it
                    // and inserts it at 1, giving [A,C,B].
                    m_Lights.Insert((index - 1), light);
                }
            }
        }

        /// <summary>
        /// 移到最下层
        /// </summary>
        /// <param name="light"></param>
        public void MoveBottomLayer(EmLight light)
        {
            if (m_Lights.Contains(light))
            {
                m_Lights.Remove(light);

                m_Lights.Insert(0, light);
            }
        }
    }
}
