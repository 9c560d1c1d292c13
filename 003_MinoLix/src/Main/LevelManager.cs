/*
 * Singleton that switches the outdoor sky between day, night and hidden. LoadOutDoor maps a type
 * to a streaming-asset path, reuses a sky already cached for that type, or starts an async load
 * through ResourceManager. That load finishes in OutdoorLoaded after InstantiateAssetManager takes
 * the item, and each type keeps the first object cached for it. ShowLevel sets visibility through
 * a coroutine that waits until a sky object exists, so a change made before a load completes takes
 * effect when the sky arrives. m_IsLoadingSkyBox allows one load at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.DatabaseTableObj;
using MinoLix.ResManager;
using MinoLix.Core.IO;

namespace MinoLix.Main
{
    class LevelManager : TSingleton<LevelManager>
    {
        /// <summary>
        /// Stream asset path of the current sky; empty when none is in use.
        /// </summary>
        string m_CurrentSkyName = "";
        private GameObject m_objSky;
        /// <summary>
        /// When true, ShowLevel hides the sky whatever visibility is requested.
        /// </summary>
        private bool m_bForceHideOutDoorSky = false;
        public string GetOutdoorName()
        {
            return m_CurrentSkyName;
        }

        public bool ForceHideOutDoorSky
        {
            get { return m_bForceHideOutDoorSky; }
            set { m_bForceHideOutDoorSky = value; }
        }

        bool m_bVisible = true;
        bool m_bShowSun = true;
        bool m_IsLoadingSkyBox = false;
        Coroutine m_SkyBoxCoroutine;
        OutDoorType m_loadOutDoorType = OutDoorType.Hide;
        Dictionary<OutDoorType, GameObject> m_dicObjSky = new Dictionary<OutDoorType, GameObject>();
        public void LoadOutDoor(OutDoorType type)
        {
            string streamAssetPath = "";
            switch(type)
            {
                case OutDoorType.Day:
                    streamAssetPath = PathHelper.GetStreamAssetPath(DefaultProperty.DAY_SKY_PATH);
                    break;
                case OutDoorType.Night:
                    streamAssetPath = PathHelper.GetStreamAssetPath(DefaultProperty.NIGHT_SKY_PATH);
                    break;
                case OutDoorType.Hide:
                    ShowLevel(false, true);
                    return;
                default:
                    break;
            }
            // Types other than Day and Night leave the path empty and change nothing; Hide has
            // already returned above.
            if (!string.IsNullOrEmpty(streamAssetPath))
            {
                // The previous sky is hidden and dropped first, so m_objSky stays null while a
                // load is pending.
                if(m_objSky != null)
                {
                    m_objSky.SetActive(false);
                    m_objSky = null;
                    m_CurrentSkyName = "";
                }
                GameObject skyBox = GetSkyObject(type);
                if(skyBox != null)
                {
                    m_objSky = skyBox;
                    m_objSky.SetActive(m_bVisible);
                    m_CurrentSkyName = streamAssetPath;
                    return;
                }
                else
                {
                    // A request made while a load is pending is dropped; since m_objSky was
                    // cleared above, the pending load becomes the current sky when it completes.
                    if(!m_IsLoadingSkyBox)
                    {
                        m_IsLoadingSkyBox = true;
                        // Remembered so OutdoorLoaded caches the result under the requested type.
                        m_loadOutDoorType = type;
                        Resource outDoorRes = new Resource();
                        outDoorRes.SetCurtomPath(streamAssetPath);
                        TSingleton<ResourceManager>.Instance().LoadAssetAsync<ICoroutineHelper>(outDoorRes, OnOutdoorLoaded);
                    }
                }
            }
        }

        public GameObject GetSkyObject()
        {
            return m_objSky;
        }

        public void ShowLevel(bool bVisible, bool bShowSun = true)
        {
            // e.g. ShowLevel(true) while ForceHideOutDoorSky is set gives m_bVisible false.
            m_bVisible = bVisible && !m_bForceHideOutDoorSky;
            m_bShowSun = bShowSun;
            // Stopping the previous coroutine keeps an older call that is still waiting from
            // overriding this one when the sky arrives.
            if(null != m_SkyBoxCoroutine)
                TSingletonComponent<SystemManager>.Instance().StopCoroutine(m_SkyBoxCoroutine);
            m_SkyBoxCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(PrivateShowLevel(m_bVisible));
        }

        IEnumerator PrivateShowLevel(bool bVisible)
        {
            // Waits one frame at a time; the visibility argument is fixed when the coroutine
            // starts.
            while (null == m_objSky)
                yield return null;
            m_objSky.SetActive(bVisible);
        }

        // 如果类型为天和显示太阳，则显示太阳  否则不显示太阳
         void UpdateSunVisibility()
        {
            // A case-sensitive match on the stored path decides whether the sun shows.
            if (m_CurrentSkyName.Contains("day") && m_bShowSun)
            {
                TSingletonComponent<GlobalObjectHelper>.Instance().m_Sun.SetActive(true);
            }
            else
            {
                TSingletonComponent<GlobalObjectHelper>.Instance().m_Sun.SetActive(false);
            }
        }
 
        void OnOutdoorLoaded(Resource res, object userData, bool bSuccess)
        {
            if (!bSuccess)
            {
                // Clearing the flag lets a later LoadOutDoor try again.
                m_IsLoadingSkyBox = false;
                return;
            }

            // Instantiation is handed to InstantiateAssetManager, with OutdoorLoaded as the
            // callback.
            TSingletonComponent<InstantiateAssetManager>.Instance().AddItem(new InstantiateItem(res, userData, OutdoorLoaded));
        }

        void OutdoorLoaded(Resource res, object userData)
        {
            var path = res.GetAssetPathByLevel();
            Object tmp = TSingleton<ResourceManager>.Instance().GetModelObject(path, null);
            m_IsLoadingSkyBox = false;
            GameObject loaded = tmp as GameObject;
            if (tmp != null)
            {
                // A cached sky picked while this one loaded stays shown; this one is only cached.
                if (loaded != null && m_objSky != null && m_objSky != loaded)
                {
                    loaded.SetActive(false);
                    Collider lc = loaded.GetComponent<Collider>();
                    if (lc != null)
                    {
                        lc.enabled = false;
                    }
                    AddSkyObject(m_loadOutDoorType, loaded);
                    return;
                }
                // Here m_objSky is null or already this object; the loaded sky becomes current
                // with the visibility last set by ShowLevel, and its collider is disabled.
                m_objSky = loaded;
                if (m_objSky != null)
                {
                    m_CurrentSkyName = path;
                    m_objSky.SetActive(m_bVisible);
                    Collider c = m_objSky.GetComponent<Collider>();
                    if (c != null)
                    {
                        c.enabled = false;
                    }
                    AddSkyObject(m_loadOutDoorType, m_objSky);
                    m_IsLoadingSkyBox = false;
                }
            }
        }

        GameObject GetSkyObject(OutDoorType type)
        {
            if(m_dicObjSky.ContainsKey(type))
            {
                return m_dicObjSky[type];
            }
            return null;
        }

        void AddSkyObject(OutDoorType type, GameObject obj)
        {
            // The first object stored for a type wins; later ones are not cached.
            if(!m_dicObjSky.ContainsKey(type))
            {
                m_dicObjSky.Add(type, obj);
            }
        }
    }

}
