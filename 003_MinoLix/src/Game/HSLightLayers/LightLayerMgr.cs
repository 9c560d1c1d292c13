/*
 * Holds the current floor's lights in three shared layers: area lights, spot and point lights, and
 * a fixed layer. InitLightLayer builds the layers from the floor returned by the House singleton,
 * with the fixed layer starting empty. The Add and Remove methods each forward one light to the
 * matching layer. Until InitLightLayer runs, or after a property sets a layer to null, those
 * forwarding calls do nothing.
 */
using System.Collections.Generic;
using MinoLix.Core;
using UnityEngine;
using MinoLix.Game;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game.HSLightLayers
{
    class LightLayerMgr : TSingleton<LightLayerMgr>
    {
        /// <summary>
        /// Each layer stays null until InitLightLayer or a property setter assigns it.
        /// </summary>
        LightLayer m_AreaLightLayer = null;
        LightLayer m_SpotAndPointLightLayer = null;
        LightLayer m_FixedLightLayer = null;
        public LightLayer AreaLightLayer
        {
            get { return m_AreaLightLayer; }
            set{ m_AreaLightLayer = value; }
        }
        public LightLayer SpotAndPointLightLayer
        {
            get { return m_SpotAndPointLightLayer; }
            set { m_SpotAndPointLightLayer = value; }
        }

        public LightLayer FixedLightLayer
        {
            get { return m_FixedLightLayer; }
            set { m_FixedLightLayer = value; }
        }

        /// <summary>
        /// Every call discards the previous layer objects and rebuilds them from the floor's
        /// current light lists, so lights added to the old layers are kept only if the floor lists
        /// return them again.
        /// </summary>
        public void InitLightLayer()
        {
            Floor curFloor = TSingleton<House>.Instance().GetCurrentFloor();

            List<EmLight> airaLights = curFloor.GetAllAreaLights(false);
            m_AreaLightLayer = new LightLayer(airaLights);

            List<EmLight> spotAndPointLights = curFloor.GetAllSpotAndPointLights(false);
            m_SpotAndPointLightLayer = new LightLayer(spotAndPointLights);

            m_FixedLightLayer = new LightLayer();

        }

        public void AddAreaLightLayer(EmLight light)
        {
            // A null layer makes this a silent no-op rather than an error.
            if (m_AreaLightLayer != null)
            {
                m_AreaLightLayer.AddLight(light);
            }
        }

        public void AddSpotAndPointLightLayer(EmLight light)
        {
            if (m_SpotAndPointLightLayer != null)
            {
                m_SpotAndPointLightLayer.AddLight(light);
            }
        }
        public void AddFixedLightLayer(EmLight light)
        {
            if (m_FixedLightLayer != null)
            {
                m_FixedLightLayer.AddLight(light);
            }
        }

        public void RemoveAreaLightLayer(EmLight light)
        {
            if (m_AreaLightLayer != null)
            {
                m_AreaLightLayer.RemoveLight(light);
            }
        }

        public void RemoveSpotAndPointLightLayer(EmLight light)
        {
            if (m_SpotAndPointLightLayer != null)
            {
                m_SpotAndPointLightLayer.RemoveLight(light);
            }
        }
    }
}
