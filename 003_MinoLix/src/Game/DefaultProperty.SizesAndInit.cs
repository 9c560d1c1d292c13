/*
 * Serves program-wide defaults read lazily from the "DefaultProperty" configuration through the
 * ConfigFileMgr singleton, and sets up startup state and the house's default surface materials.
 * Most getters cache their value in a static field, and a sentinel (zero vector, identity
 * rotation, negative number, null or empty string) marks it as not yet loaded. Init is the startup
 * entry: it registers UI textures, starts the logo load, pushes collision layers, and on a first
 * run calls InitApp, which probes the hardware and persists a render model and mesh level.
 * SerializeIn stores the default material names both in static fields and on the House singleton,
 * and SerializeOut and GetDefaultMaterial read those names back.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.DataMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using UnityEngine;

#endregion
namespace MinoLix.Game
{
    public static partial class DefaultProperty
    {
        /// <summary>
        /// Every Vector3 getter here follows one pattern: the first read asks ConfigFileMgr for a
        /// key in the "DefaultProperty" section, the result is cached in its static field, and
        /// later reads return the cache.
        /// </summary>
        public static Vector3 CEILING_LINESIZE
        {
            get
            {
                // Vector3.zero is the "not loaded" mark, so a value configured as (0,0,0) can't be
                // told apart from an unloaded one and the config lookup runs again on every read.
                if (s_CeilingLineSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "CEILING_LINESIZE", out s_CeilingLineSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        // On a failed lookup the field is put back to zero, so the getter returns
                        // zero and the next read tries the config again.
                        s_CeilingLineSize = Vector3.zero;
                    }
                return s_CeilingLineSize;
            }
        }
        /// <summary>
        /// Same lazy pattern as CEILING_LINESIZE, keyed by "CEILING_CONCAVESIZE".
        /// </summary>
        public static Vector3 CEILING_CONCAVESIZE
        {
            get
            {
                if (s_CeilingConcaveSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "CEILING_CONCAVESIZE", out s_CeilingConcaveSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_CeilingConcaveSize = Vector3.zero;
                    }
                return s_CeilingConcaveSize;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "CEILING_CONVEXSIZE".
        /// </summary>
        public static Vector3 CEILING_CONVEXSIZE
        {
            get
            {
                if (s_CeilingConvexSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "CEILING_CONVEXSIZE", out s_CeilingConvexSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_CeilingConvexSize = Vector3.zero;
                    }
                return s_CeilingConvexSize;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "SINGLE_DOOR_SIZE"; a failed read leaves zero and retries on
        /// the next access.
        /// </summary>
        public static Vector3 SINGLE_DOOR_SIZE
        {
            get
            {
                if (s_vSingleDoorSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "SINGLE_DOOR_SIZE", out s_vSingleDoorSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_vSingleDoorSize = Vector3.zero;
                    }
                return s_vSingleDoorSize;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "DOUBLE_DOOR_SIZE".
        /// </summary>
        public static Vector3 DOUBLE_DOOR_SIZE
        {
            get
            {
                if (s_vDoubleDoorSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "DOUBLE_DOOR_SIZE", out s_vDoubleDoorSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_vDoubleDoorSize = Vector3.zero;
                    }
                return s_vDoubleDoorSize;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "MOVE_DOOR_SIZE".
        /// </summary>
        public static Vector3 MOVE_DOOR_SIZE
        {
            get
            {
                if (s_vMoveableDoorSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "MOVE_DOOR_SIZE", out s_vMoveableDoorSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_vMoveableDoorSize = Vector3.zero;
                    }
                return s_vMoveableDoorSize;
            }
        }
        /// <summary>
        /// Has its own key and cache field, separate from MOVE_DOOR_SIZE, so the two values load
        /// and fail on their own.
        /// </summary>
        public static Vector3 MOVE_DOOR_SIZE0
        {
            get
            {
                if (s_vMoveableDoorSize0 == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "MOVE_DOOR_SIZE0", out s_vMoveableDoorSize0))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_vMoveableDoorSize0 = Vector3.zero;
                    }
                return s_vMoveableDoorSize0;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "WINDOW_SIZE".
        /// </summary>
        public static Vector3 WINDOW_SIZE
        {
            get
            {
                if (s_vWindowSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "WINDOW_SIZE", out s_vWindowSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_vWindowSize = Vector3.zero;
                    }
                return s_vWindowSize;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "BAY_WINDOW_SIZE".
        /// </summary>
        public static Vector3 BAY_WINDOW_SIZE
        {
            get
            {
                if (s_vBayWindowSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "BAY_WINDOW_SIZE", out s_vBayWindowSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_vBayWindowSize = Vector3.zero;
                    }
                return s_vBayWindowSize;
            }
        }
        /// <summary>
        /// Has its own key and cache field, separate from BAY_WINDOW_SIZE.
        /// </summary>
        public static Vector3 BAY_WINDOW_SIZE0
        {
            get
            {
                if (s_vBayWindowSize0 == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "BAY_WINDOW_SIZE0", out s_vBayWindowSize0))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_vBayWindowSize0 = Vector3.zero;
                    }
                return s_vBayWindowSize0;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "FRENCH_WINDOW_SIZE".
        /// </summary>
        public static Vector3 FRENCH_WINDOW_SIZE
        {
            get
            {
                if (s_vFrenchWindowSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "FRENCH_WINDOW_SIZE", out s_vFrenchWindowSize))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                        s_vFrenchWindowSize = Vector3.zero;
                    }
                return s_vFrenchWindowSize;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "PILLAR_SIZE".
        /// </summary>
        public static Vector3 PILLAR_SIZE
        {
            get
            {
                if (s_vPillarSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "PILLAR_SIZE", out s_vPillarSize))
                    {
                        Debug.LogError("[DefaultProperty.PILLAR_SIZE] failed to get value.");
                        s_vPillarSize = Vector3.zero;
                    }
                return s_vPillarSize;
            }
        }
        /// <summary>
        /// Same lazy pattern, keyed by "RAIL_SIZE".
        /// </summary>
        public static Vector3 RAIL_SIZE
        {
            get
            {
                if (s_vRailSize == Vector3.zero)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetVector3("DefaultProperty", "DefaultProperty", "RAIL_SIZE", out s_vRailSize))
                    {
                        Debug.LogError("[DefaultProperty.RAIl_SIZE] failed to get value.");
                        s_vRailSize = Vector3.zero;
                    }
                return s_vRailSize;
            }
        }
        /// <summary>
        /// Uses Quaternion.identity as its "not loaded" mark, so a configured identity rotation is
        /// looked up again on each read. A failed read also yields identity.
        /// </summary>
        public static Quaternion LIGHT_DIRECTION
        {
            get
            {
                if (s_Light_Direction == Quaternion.identity)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetRotation("DefaultProperty", "DefaultProperty", "LIGHT_DIRECTION", out s_Light_Direction))
                    {
                        Debug.LogError("[DefaultProperty.LIGHT_DIRECTION] failed to get value.");
                        s_Light_Direction = Quaternion.identity;
                    }
                return s_Light_Direction;
            }
        }
        public static float WALL_SPOTLIGHT_GAP
        {
            get
            {
                // A negative value means "not loaded". A configured 0 is cached, but a configured
                // negative number keeps the getter re-querying on every read.
                if (s_fWall_Spotlight_Gap < 0.0f)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetFloatValue("DefaultProperty", "DefaultProperty", "WALL_SPOTLIGHT_GAP",
                                           out s_fWall_Spotlight_Gap))
                    {
                        Debug.LogError("[DefaultProperty.UNIT_RATIO] failed to get value.");
                        // Resetting to -1 makes the getter return -1 on failure and retry on the
                        // next read.
                        s_fWall_Spotlight_Gap = -1.0f;
                    }
                return s_fWall_Spotlight_Gap;
            }
        }

        /// <summary>
        /// String paths use null as the mark. Whatever GetValue returns is cached, so a null result
        /// leaves the field null and the lookup repeats on the next read.
        /// </summary>
        public static string HOUSE_BOUNDARY_PATH
        {
            get
            {
                if (s_strHouseBoundaryPath == null)
                {
                    s_strHouseBoundaryPath =
                        TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty",
                                                                      "HOUSE_BOUNDARY_PATH");
                }
                return s_strHouseBoundaryPath;
            }
        }
        public static string DAY_SKY_PATH
        {
            get
            {
                if (s_strDay_Sky_Path == null)
                {
                    s_strDay_Sky_Path = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty",
                                                                                      "DAY_SKY_PATH");
                }
                return s_strDay_Sky_Path;
            }
        }
        public static string NIGHT_SKY_PATH
        {
            get
            {
                if (s_strNight_Sky_Path == null)
                {
                    s_strNight_Sky_Path = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty",
                                                                                        "DefaultProperty", "NIGHT_SKY_PATH");
                }
                return s_strNight_Sky_Path;
            }
        }
        /// <summary>
        /// A negative id means "not loaded". A failed lookup returns -1 and retries on the next
        /// read.
        /// </summary>
        public static int DEFAULT_CATEGORYID
        {
            get
            {
                if (s_nDefault_CategoryId < 0)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetIntValue("DefaultProperty", "DefaultProperty", "DEFAULT_CATEGORYID", out s_nDefault_CategoryId))
                    {
                        Debug.LogError("[DefaultProperty.DEFAULT_CATEGORYID] failed to get value.");
                        s_nDefault_CategoryId = -1;
                    }
                return s_nDefault_CategoryId;
            }
        }
        /// <summary>
        /// Returns the comma-split entry for key from the "RenderInfo" section of the
        /// DefaultProperty config. All entries are parsed into s_renderInfo on the first call that
        /// finds the cache empty.
        /// </summary>
        public static object[] GetRenderInfo(string key)
        {
            // The whole section is cached at once, not key by key, so a missing key never triggers
            // a reload.
            if (s_renderInfo.Count == 0)
            {
                Dictionary<string, string> renderInfos = TSingleton<ConfigFileMgr>.Instance().GetValues("DefaultProperty", "RenderInfo");
                // With no section or no entries, nothing is cached, so every call returns null and
                // re-reads the config.
                if (renderInfos == null || renderInfos.Count <= 0)
                {
                    Debug.LogError("[DefaultProperty.Render_Size] failed to get values.");
                    return null;
                }
                foreach (var info in renderInfos)
                {
                    // Each value becomes an array of strings boxed as objects, e.g. "1,2,3" gives
                    // ["1","2","3"]. Callers must cast the elements themselves. Spaces around
                    // commas are kept.
                    object[] infos = info.Value.Split(',');
                    s_renderInfo.Add(info.Key, infos);
                }
            }
            // A key absent from the section returns null, not an empty array.
            if (s_renderInfo.ContainsKey(key))
            {
                return s_renderInfo[key];
            }
            return null;
        }
        /// <summary>
        /// Same negative-sentinel pattern as WALL_SPOTLIGHT_GAP, keyed by "OVERLOOK_ROTATE_SPEED".
        /// </summary>
        public static float OVERLOOK_ROTATE_SPEED
        {
            get
            {
                if (s_fOverLook_Rotate_Speed < 0.0f)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetFloatValue("DefaultProperty", "DefaultProperty", "OVERLOOK_ROTATE_SPEED", out s_fOverLook_Rotate_Speed))
                    {
                        Debug.LogError("[DefaultProperty.OVERLOOK_ROTATE_SPEED] failed to get value.");
                        s_fOverLook_Rotate_Speed = -1.0f;
                    }
                return s_fOverLook_Rotate_Speed;
            }
        }
        /// <summary>
        /// Same negative-sentinel pattern, keyed by "ROMA_ROTATE_SPEED".
        /// </summary>
        public static float ROMA_ROTATE_SPEED
        {
            get
            {
                if (s_fRoma_Rotate_Speed < 0.0f)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetFloatValue("DefaultProperty", "DefaultProperty", "ROMA_ROTATE_SPEED", out s_fRoma_Rotate_Speed))
                    {
                        Debug.LogError("[DefaultProperty.METER_TO_MILLIMETER] failed to get value.");
                        s_fRoma_Rotate_Speed = -1.0f;
                    }
                return s_fRoma_Rotate_Speed;
            }
        }
        /// <summary>
        /// Read as a float from the "ResourceLoadModel" section, not the "DefaultProperty" section,
        /// and it goes by the same negative-means-unloaded rule.
        /// </summary>
        public static float IS_LOAD_ASYNC
        {
            get
            {
                if (s_nIs_Load_Async < 0.0f)
                    if (!TSingleton<ConfigFileMgr>.Instance()
                            .GetFloatValue("DefaultProperty", "ResourceLoadModel", "IS_LOAD_ASYNC", out s_nIs_Load_Async))
                    {
                        Debug.LogError("[DefaultProperty.METER_TO_MILLIMETER] failed to get value.");
                        s_nIs_Load_Async = -1.0f;
                    }
                return s_nIs_Load_Async;
            }
        }
        /// <summary>
        /// Kept as a string from the "RealTimeSeting" section and parsed on every read. Both null
        /// and empty count as unloaded.
        /// </summary>
        public static int RENDERMODEL
        {
            get
            {
                if (string.IsNullOrEmpty(s_fRender_Model))
                {
                    s_fRender_Model =
                        TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "RealTimeSeting", "RENDERMODEL");
                }
                if (!string.IsNullOrEmpty(s_fRender_Model))
                {
                    // int.Parse throws on a value that isn't an integer, so a malformed config
                    // entry surfaces here as an exception rather than as -1.
                    return int.Parse(s_fRender_Model);
                }
                else
                {
                    Debug.LogError("[DefaultProperty.RENDERMODEL] failed to get value.");
                    // -1 is returned only when the config has no value for the key.
                    return -1;
                }
            }
            // Writing updates the cache and persists the number back to the config, so later reads
            // and later sessions see the new mode.
            set
            {
                s_fRender_Model = value.ToString();
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "RealTimeSeting", "RENDERMODEL", s_fRender_Model);
            }
        }
        /// <summary>
        /// -1 marks the state as unread. InitApp sets it to 1, and Init runs InitApp only while it
        /// reads 0.
        /// </summary>
        public static int AppInitState
        {
            get
            {
                if (s_appInit_State == -1)
                {
                    // The boolean result of GetIntValue is not checked. The field holds whatever
                    // the out parameter receives.
                    TSingleton<ConfigFileMgr>.Instance().GetIntValue("DefaultProperty", "AppInit",
                                                                     "State", out s_appInit_State);
                }
                return s_appInit_State;
            }
            // The setter persists the state through UpdateValue, so a completed first-run setup is
            // remembered across launches.
            set
            {
                s_appInit_State = value;
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "AppInit", "State", s_appInit_State.ToString());
            }
        }
        /// <summary>
        /// Read once from "RealTimeSeting"/"MeshLevel". After that only MeshLevelInit changes the
        /// cached value.
        /// </summary>
        public static int MeshLevel
        {
            get
            {
                if (s_fRender_MeshLevel == -1)
                {
                    TSingleton<ConfigFileMgr>.Instance().GetIntValue("DefaultProperty", "RealTimeSeting",
                                                                     "MeshLevel", out s_fRender_MeshLevel);
                }
                return s_fRender_MeshLevel;
            }
        }
        //mesh精度预设值
        public static int PresetMeshLevel
        {
            // On first read the preset copies MeshLevel, so both start equal.
            get
            {
                if (s_presetMeshLevel == -1)
                {
                    s_presetMeshLevel = MeshLevel;
                }
                return s_presetMeshLevel;
            }
            // Persists the new level to the config key that MeshLevel reads but leaves the
            // MeshLevel cache alone. Within one session MeshLevel keeps its old value while
            // PresetMeshLevel reports the new one.
            set
            {
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "RealTimeSeting", "MeshLevel", value.ToString());
                s_presetMeshLevel = value;
            }
        }
        /// <summary>
        /// Sets the live mesh level and persists it. Unlike the PresetMeshLevel setter, it updates
        /// the MeshLevel cache too.
        /// </summary>
        public static void MeshLevelInit(int level)
        {
            Debug.Log("[DefaultProperty] init mesh level :" + level);
            s_fRender_MeshLevel = level;
            TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "RealTimeSeting", "MeshLevel", s_fRender_MeshLevel.ToString());
        }
        /// <summary>
        /// Resolves the logo path once from config, then starts a texture load from the streaming
        /// assets folder. LOGO_TEXTURE stays null until the callback delivers a texture.
        /// </summary>
        public static void LoadLogoTex()
        {
            if (string.IsNullOrEmpty(s_strLogoTex))
            {
                s_strLogoTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty",
                    "DefaultProperty", "LOGO_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strLogoTex))
            {
                TSingleton<LoadImg>.Instance().LoadTexture(PathHelper.GetStreamAssetPath(s_strLogoTex), (path, textures, objs) =>
                {
                    // A null result from the loader leaves any earlier logo texture in place.
                    if (textures != null)
                    {
                        s_LogoTex = textures;
                    }
                }, s_LogoTex);
            }
 
 
        }
        /// <summary>
        /// Read-only view of the texture set by the LoadLogoTex callback. It may be null if the
        /// load hasn't finished or failed.
        /// </summary>
        public static Texture2D LOGO_TEXTURE
        {
            get { return s_LogoTex; }
        }
        /// <summary>
        /// Caches the raw string from the "ExceptionHandling" section and reports true only when it
        /// is exactly "1"; "true" or " 1" give false.
        /// </summary>
        public static bool OPEN_EXCEPTION_HANDLING
        {
            get
            {
                if (string.IsNullOrEmpty(s_strOpenExceptionHandling))
                {
                    s_strOpenExceptionHandling = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty",
                        "ExceptionHandling", "OpenExceptionHandling");
                }
                return s_strOpenExceptionHandling.Equals("1");
            }
        }
        /// <summary>
        /// Startup sequence: register UI textures, start the logo load, push the ignored collision
        /// layers, then run first-time hardware setup if the stored app state is 0.
        /// </summary>
        public static void Init()
        {
            // Each array element is read through its property at this moment, and
            // GLDraw.InitUITextures receives them in exactly this order.
            GLDraw.InitUITextures(new[]
                                      {
                                          NORMAL_SINGLE_DOOR_TEXTURE, HOVER_SINGLE_DOOR_TEXTURE,
                                          SELECTED_SINGLE_DOOR_TEXTURE, ERROR_SINGLE_DOOR_TEXTURE,
                                          NORMAL_DOUBLE_DOOR_TEXTURE, HOVER_DOUBLE_DOOR_TEXTURE,
                                          SELECTED_DOUBLE_DOOR_TEXTURE, ERROR_DOUBLE_DOOR_TEXTURE,
                                          NORMAL_MOVE_DOOR_TEXTURE, HOVER_MOVE_DOOR_TEXTURE, SELECTED_MOVE_DOOR_TEXTURE,
                                          ERROR_MOVE_DOOR_TEXTURE, NORMAL_WINDOW_TEXTURE, HOVER_WINDOW_TEXTURE,
                                          SELECTED_WINDOW_TEXTURE, ERROR_WINDOW_TEXTURE, NORMAL_BAY_WINDOW_TEXTURE,
                                          HOVER_BAY_WINDOW_TEXTURE, SELECTED_BAY_WINDOW_TEXTURE,
                                          ERROR_BAY_WINDOW_TEXTURE, NORMAL_FRENCH_WINDOW_TEXTURE,
                                          HOVER_FRENCH_WINDOW_TEXTURE, SELECTED_FRENCH_WINDOW_TEXTURE,
                                          ERROR_FRENCH_WINDOW_TEXTURE, NORMAL_PILLAR_TEXTURE, HOVER_PILLAR_TEXTURE,
                                          ERROR_PILLAR_TEXTURE, NORMAL_FLUE_TEXTURE, HOVER_FLUE_TEXTURE,
                                          ERROR_FLUE_TEXTURE, NORMAL_LINEARSTAIR_TEXTURE, ERROR_LINEARSTAIR_TEXTURE,
                                          HOVER_LINEARSTAIR_TEXTURE, VIRTUAL_LINEARSTAIR_TEXTURE,
                                          NORMAL_STELESPISTAIR_TEXTURE, HOVER_STELESPISTAIR_TEXTURE,
                                          ERROR_STELESPISTAIR_TEXTURE, VIRTUAL_STELESPISTAIR_TEXTURE,
                                          NORMAL_CAVITYSPISTAIR_TEXTURE, HOVER_CAVITYSPISTAIR_TEXTURE,
                                          ERROR_CAVITYSPISTAIR_TEXTURE, VIRTUAL_CAVITYSPISTAIR_TEXTURE,
                                          NORMAL_LSTYLESTAIR_TEXTURE, HOVER_LSTYLESTAIR_TEXTURE, ERROR_LSTYLESTAIR_TEXTURE,
                                          NORMAL_USTYLESTAIR_TEXTURE, HOVER_USTYLESTAIR_TEXTURE, ERROR_USTYLESTAIR_TEXTURE,
                                          NORMAL_THREETURNSTAIR_TEXTURE, HOVER_THREETURNSTAIR_TEXTURE,
                                          ERROR_THREETURNSTAIR_TEXTURE, NORMAL_RAILING_TEXTURE, HOVER_RAILING_TEXTURE,
                                          ERROR_RAILING_TEXTURE, NORMAL_WALLHOLE_TEXTURE, HOVER_WALLHOLE_TEXTURE,
                                          ERROR_WALLHOLE_TEXTURE, NORMAL_CROSSHAIR_TEXTURE, ERROR_CROSSHAIR_TEXTURE, UI_DIRECTORY_TEXTURE,
                                          NORMAL_LFIRST_TEXTURE, HOVER_LFIRST_TEXTURE, ERROR_LFIRST_TEXTURE,
                                          VIRTUAL_LFIRST_TEXTURE,
                                          NORMAL_LSECOND_TEXTURE, HOVER_LSECOND_TEXTURE, ERROR_LSECOND_TEXTURE,
                                          VIRTUAL_LSECOND_TEXTURE,
                                          NORMAL_LTHIRD_TEXTURE, HOVER_LTHIRD_TEXTURE, ERROR_LTHIRD_TEXTURE,
                                          VIRTUAL_LTHIRD_TEXTURE,
                                          NORMAL_UFIRST_TEXTURE,
                                          HOVER_UFIRST_TEXTURE, ERROR_UFIRST_TEXTURE, VIRTUAL_UFIRST_TEXTURE,
                                          NORMAL_USECOND_TEXTURE, HOVER_USECOND_TEXTURE, ERROR_USECOND_TEXTURE,
                                          VIRTUAL_USECOND_TEXTURE,
                                          NORMAL_UTHIRD_TEXTURE,
                                          HOVER_UTHIRD_TEXTURE, ERROR_UTHIRD_TEXTURE, VIRTUAL_UTHIRD_TEXTURE,
                                          NORMAL_THREEFIRST_TEXTURE, HOVER_THREEFIRST_TEXTURE, ERROR_THREEFIRST_TEXTURE,
                                          VIRTUAL_THREEFIRST_TEXTURE, NORMAL_THREESECOND_TEXTURE, HOVER_THREESECOND_TEXTURE,
                                          ERROR_THREESECOND_TEXTURE, VIRTUAL_THREESECOND_TEXTURE, NORMAL_THREETHIRD_TEXTURE,
                                          HOVER_THREETHIRD_TEXTURE, ERROR_THREETHIRD_TEXTURE, VIRTUAL_THREETHIRD_TEXTURE,
                                          NORMAL_THREEFOURTH_TEXTURE, HOVER_THREEFOURTH_TEXTURE, ERROR_THREEFOURTH_TEXTURE,
                                          VIRTUAL_THREEFOURTH_TEXTURE
                                      });
 
            // The logo load is only started here. Its texture may arrive after Init returns.
            LoadLogoTex();
            // push all ignorelayer to the systemsetting
            SystemSettings.OpenFurCollision(IGNORELAYERCOLLISION);
            // Only state 0 triggers setup. After InitApp stores 1, later launches skip it. Any
            // other value, including -1, skips it as well.
            if (AppInitState == 0)
            {
                InitApp();
            }
 
        }

        /// <summary>
        /// Picks a mesh level from the hardware on first run, sets render model 3, and marks the
        /// app as initialized. Level 2 requires the memory, CPU and NVIDIA GPU checks below;
        /// everything else gets level 1.
        /// </summary>
        private static void InitApp()
        {
            // Unity reports graphics and system memory in megabytes and processor frequency in
            // MHz, which the thresholds below assume.
            int gpuMem = SystemInfo.graphicsMemorySize;
            int ramMem = SystemInfo.systemMemorySize;
            int cpuFreq = SystemInfo.processorFrequency;
            int cpuCoreCount = SystemInfo.processorCount;
            string gpuDeviceName = SystemInfo.graphicsDeviceName;
            // Level 1 is the default and stays unless every check below passes.
            int level = 1;
            StringBuilder build = new StringBuilder();
            build.AppendLine("RAM: " + ramMem);
            build.AppendLine("GRAM: " + gpuMem);
            build.AppendLine("CPU Frequency : " + cpuFreq);
            build.AppendLine("CPU Core : " + cpuCoreCount);
            build.AppendLine("Graphics Device : " + gpuDeviceName);
            Debug.Log(build.ToString());
            // All four limits must hold, e.g. 2048 MB GPU, 8192 MB RAM, 3000 MHz and 4 cores pass,
            // while 1024 MB GPU fails and keeps level 1.
            if (gpuMem >= 1500 && ramMem >= 3200 && cpuFreq >= 1600 && cpuCoreCount >= 2)
            {
                string brand = "NVIDIA";
                // The brand test is case-sensitive, so a device name spelled "nvidia" does not
                // qualify.
                if (gpuDeviceName.Contains(brand))
                {
                    string[] parts = gpuDeviceName.Split(' ');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        // Matches the first token that begins with "GT" in any case, such as "GT"
                        // or "GTX". "GeForce" does not match, so "NVIDIA GeForce GTX 1060" stops
                        // at "GTX".
                        if (parts[i].StartsWith("GT", StringComparison.OrdinalIgnoreCase))
                        {
                            // A GT token at the end of the name has no model number after it and
                            // keeps level 1.
                            if (i + 1 >= parts.Length)
                            {
                                break;
                            }
                            string num = parts[i + 1];
                            // Numbers of four or more characters skip this test and qualify, e.g.
                            // "1060" gives level 2.
                            if (num.Length <= 3)
                            {
                                // A short number needs a first digit of at least 7 and a second of
                                // at least 5: "750" and "980" qualify, "660" and "730" don't, and
                                // a one-character number never does.
                                if (num.Length < 2 || num[0] < '7' || num[1] < '5')
                                {
                                    break;
                                }
                            }
                            // Only the first GT token is examined, because every path through it
                            // breaks out of the loop.
                            level = 2;
                            break;
                        }
                    }
                }
            }
            // Goes through the property setter, so render model 3 is persisted to config whatever
            // the level.
            RENDERMODEL = 3;
            // Only levels 1 and 2 can reach here, and each is both cached and persisted by
            // MeshLevelInit.
            switch (level)
            {
                case 1:
                    {
                        MeshLevelInit(1);
                        break;
                    }
                case 2:
                    {
                        MeshLevelInit(2);
                        break;
                    }
            }
            // Stored last, so if anything above throws, the state is not marked done and setup
            // runs again on the next Init.
            AppInitState = 1;
        }

        /// <summary>
        /// Finds which of the default floor, ceiling, wall or drop-ceiling materials has a Name
        /// ending with the given name, trying them in that order, and returns its Material. If none
        /// match, returns null.
        /// </summary>
        public static Material GetMaterial(string name)
        {
            // Everything up to and including the last '/' is dropped, so "Materials/Floor/wood"
            // becomes "wood".
            int index = name.LastIndexOf("/");
            if (index >= 0)
            {
                name = name.Substring(index + 1);
            }
            index = name.LastIndexOf(".");
            if (index >= 0)
            {
                name = name.Substring(index + 1);
            }

            // The first match wins, so a name that is the ending of two defaults always resolves
            // to the earlier one in this chain. An empty name matches the floor, since any string
            // ends with "".
            if (FLOOR_MATERIAL.Name.EndsWith(name))
            {
                return FLOOR_MATERIAL.material;
            }
            if (CEILING_MATERIAL.Name.EndsWith(name))
            {
                return CEILING_MATERIAL.material;
            }
            if (WALL_MATERIAL.Name.EndsWith(name))
            {
                return WALL_MATERIAL.material;
            }
            if (DROPCEILING_MATERIAL.Name.EndsWith(name))
            {
                return DROPCEILING_MATERIAL.material;
            }
            return null;
        }

        /// <summary>
        /// Caches materials loaded from Resources by name, so each name is loaded at most once per
        /// session.
        /// </summary>
        public static EmMaterial GetDefaultMaterialFromResource(string name)
        {
            // Keys are the exact name given, so "Floor/wood" and "floor/wood" get separate cache
            // entries.
            if (m_dicDefaultMaterials.ContainsKey(name)) return m_dicDefaultMaterials[name];
            // Resources.Load returns null when no material has that name. The wrapper is still
            // built and cached, so a failed name is not retried.
            var material = new EmMaterial(Resources.Load<Material>(name), "", name, "None");
            m_dicDefaultMaterials[name] = material;
            return material;
        }
 
        /// <summary>
        /// Writes a "Default" element under parent holding the floor height, wall thickness, and
        /// the four surface materials.
        /// </summary>
        public static void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlNode defaultNode = doc.CreateNode(XmlNodeType.Element, "Default", null);
            parent.AppendChild(defaultNode);
 
            // When the House has no material name for a surface, the built-in default is written.
            // Otherwise the material is loaded by the name SerializeIn stored in the matching
            // static field.
            var floorMaterial = string.IsNullOrEmpty(TSingleton<House>.Instance().FloorMaterial) ? FLOOR_MATERIAL : DefaultProperty.GetDefaultMaterialFromResource(m_strFloorMaterial);
            var ceilMaterial = string.IsNullOrEmpty(TSingleton<House>.Instance().CeilMaterial) ? CEILING_MATERIAL : GetDefaultMaterialFromResource(m_strCeilMaterial);
            var wallMaterial = string.IsNullOrEmpty(TSingleton<House>.Instance().WallMaterial) ? WALL_MATERIAL : GetDefaultMaterialFromResource(m_strWallMaterial);
            var dropMaterial = string.IsNullOrEmpty(TSingleton<House>.Instance().DropCeilingMaterial) ? DROPCEILING_MATERIAL : GetDefaultMaterialFromResource(m_strDropCeilingMaterial);
            // "f3" formats with three decimals, e.g. 2.8 is written as "2.800".
            XmlWrapper.CreateNode(doc, defaultNode, "FloorHeight", MIN_FLOOR_HEIGHT.ToString("f3"));
            XmlWrapper.CreateNode(doc, defaultNode, "WallThickness", WALL_THICKNESS.ToString("f3"));
            XmlWrapper.CreateMaterialNode(doc, defaultNode, "FloorMaterial", floorMaterial);
            XmlWrapper.CreateMaterialNode(doc, defaultNode, "CeilMaterial", ceilMaterial);
            XmlWrapper.CreateMaterialNode(doc, defaultNode, "WallMaterial", wallMaterial);
            XmlWrapper.CreateMaterialNode(doc, defaultNode, "DropCeilingMaterial", dropMaterial);
        }
 
        /// <summary>
        /// Reads the default material names back from a "Default" element. Each name goes into its
        /// static field and onto the House singleton, which is what SerializeOut and
        /// GetDefaultMaterial later consult.
        /// </summary>
        public static bool SerializeIn(XmlDocument doc, XmlNode defaultNode)
        {
            XmlNode node = defaultNode.SelectSingleNode("FloorMaterial");
            // Each child is optional. A missing one only logs a warning and leaves the previous
            // name in both places.
            if (node != null)
            {
                // The name comes from the node's "Name" value. Whatever GetNodeValue returns is
                // stored as is.
                m_strFloorMaterial = XmlWrapper.GetNodeValue(node, "Name");
                TSingleton<House>.Instance().FloorMaterial = m_strFloorMaterial;
            }
            else
            {
                Debug.LogWarning("默认材质：FloorMaterial 节点不存在");
            }
 
            node = defaultNode.SelectSingleNode("CeilMaterial");
            if (node != null)
            {
                m_strCeilMaterial = XmlWrapper.GetNodeValue(node, "Name");
                TSingleton<House>.Instance().CeilMaterial = m_strCeilMaterial;
            }
            else
            {
                Debug.LogWarning("默认材质：CeilMaterial 节点不存在");
            }
 
            node = defaultNode.SelectSingleNode("WallMaterial");
            if (node != null)
            {
                m_strWallMaterial = XmlWrapper.GetNodeValue(node, "Name");
                TSingleton<House>.Instance().WallMaterial = m_strWallMaterial;
            }
            else
            {
                Debug.LogWarning("默认材质：WallMaterial 节点不存在");
            }
            // Unlike the other surfaces, the area material name is read here but never written by
            // SerializeOut.
            node = defaultNode.SelectSingleNode("AreaMaterial");
            if (node != null)
            {
                m_strAreaMaterial = XmlWrapper.GetNodeValue(node, "Name");
                TSingleton<House>.Instance().AreaMaterial = m_strAreaMaterial;
            }
            else
            {
                Debug.LogWarning("默认材质：AreaMaterial 节点不存在");
            }
            node = defaultNode.SelectSingleNode("DropCeilingMaterial");
            if (node != null)
            {
                m_strDropCeilingMaterial = XmlWrapper.GetNodeValue(node, "Name");
                TSingleton<House>.Instance().DropCeilingMaterial = m_strDropCeilingMaterial;
            }
            else
            {
                Debug.LogWarning("默认材质：DropCeilingMaterial 节点不存在");
            }
            // Returns true in every case, missing nodes included, so callers cannot detect a
            // partial read from the result.
            return true;
        }

        static float s_fMin_Wall_Height = -1;
        /// <summary>
        /// Starts at -1, like the other numeric fields in this block.
        /// </summary>
        static float s_fSpecial_Wall_Height = -1; //墙最大扫描高度

        /////////////////////// 灯光相关 /////////////..........
        static float s_fDefault_Point_Light_Range = -1;
        static float s_fDefault_Spot_Light_Range = -1;
        static float s_fMin_Light_Range = -1;
        static float s_fMax_Light_Range = -1;

        static float s_fDefault_Point_Light_Intensity = -1;
        static float s_fDefault_Spot_Light_Intensity = -1;
        static float s_fDefault_Area_Light_Intensity = -1;
        static float s_fMin_Light_Intensity = -1;
        static float s_fMax_Light_Intensity = -1;

        //聚光灯锥形角
        static float s_fDefault_Spot_Light_SportAngle = -1;
        static float s_fMin_Light_SpotAngle = -1;
        static float s_fMax_Light_SpotAngle = -1;

        //面光灯宽高
        static float s_fDefault_Area_Light_Width = -1;
        static float s_fMin_Light_Width = -1;
        static float s_fMax_Light_Width = -1;

        static float s_fDefault_Area_Light_Heith = -1;
        static float s_fMin_Light_Height = -1;
        static float s_fMax_Light_Height = -1;

        static float s_fPixel_Per_Meter = -1;//像素每米


        /// <summary>
        /// Opaque warm white: red and green 250, blue 210, full alpha.
        /// </summary>
        public static Color32 DefaultLightColor = new Color32(250, 250, 210, 255);


        /// <summary>
        /// 获取默认透明Material
        /// </summary>
        static Material s_DefaultTransparentMaterial = null;
        /// <summary>
        /// Each Material field here is paired with a string field that starts as null.
        /// </summary>
        static string s_strDefaultTransparentMaterial = null;

        static Material s_FullTransparentMaterial = null;
        static string s_strFullTransparentMaterial = null;


        static Material s_DefaultMaterial = null;
        static string s_strDefaultMaterial = null;

        /// <summary>
        /// 获取默认地板Material
        /// </summary>
        static EmMaterial s_DefaultFloorMaterial = null;
        static string s_DefaultFloorName = null;

        /// <summary>
        /// 获取默认 吊顶地板Material
        /// </summary>
        static EmMaterial s_DefaultDropCeilingMaterial = null;
        static string s_DefaultDropCeilingName = null;

        /// <summary>
        /// 获取默认吊顶Material
        /// </summary>
        static EmMaterial s_DefaultCeilingMaterial = null;
        static string s_DefaultCeilingName = null;

        /// <summary>
        /// 获取默认墙Material
        /// </summary>
        static EmMaterial s_DefaultWallMaterial = null;
        static string s_DefaultWallName = null;

        /// <summary>
        /// 不存在屋顶时的材质
        /// </summary>
        static EmMaterial s_DefaultGapMaterial = null;
        static string s_DefaultGapName = null;

        /// <summary>
        /// 获取默认拖拽时的ui material 
        /// </summary>
        static Material s_DefaultDragUIMaterial = null;
        static string s_DefaultDragUIName = null;

        /// <summary>
        /// 屏幕截图材质球
        /// </summary>
        static Material s_ScreenShotMaterial = null;
        static string s_ScreenShotName = null;





        //------------------------------------前景的 model-----------------------------------
        /// <summary>
        /// UI稿中，单门模型的Texture - 未选中未覆盖
        /// </summary>
		static Texture2D s_NormalSingelDoorTex = null;
        static string s_strNormalSingelDoorTex = null;
            

        //-----------------------------------------------------------
        /// <summary>
        /// UI稿中，单门模型的Texture - 覆盖
        /// </summary>
        static Texture2D s_HoverSingleDoorTex = null;
        /// <summary>
        /// Starts with a resource path set here, while most other texture path fields in this block
        /// start as null.
        /// </summary>
        static string s_strHoverSingleDoorTex = @"Textures/UI/img_door_hover";


        //-----------------------------------------------------------
        /// <summary>
        /// UI稿中，单门模型的Texture - 选中
        /// </summary>
        static Texture2D s_SelectedSingleDoorTex = null;
        static string s_strSelectedSingleDoorTex = null;

        /// <summary>
        /// UI稿中，单门模型的Texture - 错误
        /// </summary>
        static Texture2D s_ErrorSingelDoorTex = null;
        static string s_strErrorSingelDoorTex = null;


        //--------------------------------------------------------------
        /// <summary>
        /// UI稿中，双门模型的Texture - 未选中未覆盖
        /// </summary>
		static Texture2D s_NormalDoubleDoorTex = null;
        static string s_strNormalDoubleDoorTex = null;

        /// <summary>
        /// UI稿中，双门模型的Texture - 覆盖
        /// </summary>
		static Texture2D s_HoverDoubleDoorTex = null;
        static string s_strHoverDoubleDoorTex = null;

        /// <summary>
        /// UI稿中，双门模型的Texture - 选中
        /// </summary>
		static Texture2D s_SelectedDoubleDoorTex = null;
        static string s_strSelectedDoubleDoorTex = null;

        /// <summary>
        /// UI稿中，双门模型的Texture - 错误
        /// </summary>
		static Texture2D s_ErrorDoubleDoorTex = null;
        static string s_strErrorDoubleDoorTex = null;



        //---------------------------------推拉门---------------------------------
        /// <summary>
        /// 推拉门修改模型后，推拉门的正常状态
        /// </summary>
		static Texture2D s_NormalMoveDoorTex = null;
        static string s_strNormalMoveDoorTex = null;

        /// <summary>
        /// 推拉门修改模型后，推拉门经过状态
        /// </summary>
		static Texture2D s_HoverMoveDoorTex = null;
        static string s_strHoverMoveDoorTex = null;

        /// <summary>
        /// 推拉门修改模型后，推拉门选中状态
        /// </summary>
		static Texture2D s_SelectedMoveDoorTex = null;
        static string s_strSelectedMoveDoorTex = null;


        /// <summary>
        /// 推拉门修改模型后，推拉门错误状态
        /// </summary>
		static Texture2D s_ErrorMoveDoorTex = null;
        static string s_strErrorMoveDoorTex = null;



        //------------------UI稿中，窗户的Texture---------------------------------

        /// <summary>
        /// UI稿中，窗户的Texture，正常状态
        /// </summary>
		static Texture2D s_NormalWindowTex = null;
        static string s_strNormalWindowTex = null;

        /// <summary>
        /// UI稿中，窗户的Texture，覆盖状态
        /// </summary>
		static Texture2D s_HoverWindowTex = null;
        static string s_strHoverWindowTex = null;

        /// <summary>
        /// UI稿中，窗户的Texture，选中状态
        /// </summary>
		static Texture2D s_SelectedWindowTex = null;
        /// <summary>
        /// Also starts with a resource path set here, unlike its sibling window texture paths.
        /// </summary>
        static string s_strSelectedWindowTex = @"Textures/UI/img_window_selected";

        /// <summary>
        /// UI稿中，窗户的Texture，错误状态
        /// </summary>
		static Texture2D s_ErrorWindowTex = null;
        static string s_strErrorWindowTex = null;






        //------------------标尺地板贴图-----------------------------
        //标尺地板贴图
        static Texture2D s_flootTexture = null;
        static string s_strflootTexture = null;




        //----------------------------------------UI稿中飘窗的模型 Texture---------------------------------
        /// <summary>
        /// UI稿中，飘窗的模型 Texture，正常状态
        /// </summary>
		static Texture2D s_NormalBayWindowTex = null;
        static string s_strNormalBayWindowTex = null;


        //------------------------------------------------------------------------------------------
        /// <summary>
        /// UI稿中，飘窗的模型 Texture，覆盖状态
        /// </summary>
        static Texture2D s_HoverBayWindowTex = null;
        static string s_strHoverBayWindowTex = null;

        /// <summary>
        /// UI稿中，飘窗的模型 Texture，选中状态
        /// </summary>
        static Texture2D s_SelectedBayWindowTex = null;
        static string s_strSelectedBayWindowTex = null;

        /// <summary>
        /// UI稿中，飘窗的模型 Texture，错误状态
        /// </summary>
		static Texture2D s_ErrorBayWindowTex = null;
        static string s_strErrorBayWindowTex = null;




        //----------------------------------------UI稿中，落地窗的模型 Texture---------------------------------
        /// <summary>
        /// UI稿中，落地窗的模型，正常状态
        /// </summary>
		static Texture2D s_NormalFrenchWindowTex = null;
        static string s_strNormalFrenchWindowTex = null;


        //---------------------------------------------------------------------------------------------------
        /// <summary>
        /// UI稿中，落地窗的模型，覆盖状态
        /// </summary>
		static Texture2D s_HoverFrenchWindowTex = null;
        static string s_strHoverFrenchWindowTex = null;

        /// <summary>
        /// UI稿中，落地窗的模型，选中状态
        /// </summary>
		static Texture2D s_SelectedFrenchWindowTex = null;
        static string s_strSelectedFrenchWindowTex = null;

        /// <summary>
        /// UI稿中，落地窗的模型，错误状态
        /// </summary>
		static Texture2D s_ErrorFrenchWindowTex = null;
        static string s_strErrorFrenchWindowTex = null;



        //------------UI稿 更换墙体门窗 中的 相机的 TargetTexture-------------------

        /// <summary>
        /// UI稿中，更换墙体门窗 中的 相机的 TargetTexture
        /// </summary>
		static Texture2D s_CameraTargetTexture = null;
        static string s_strCameraTargetTexture = null;

        //------------------------------------------------------------------

        //柱子
        /// <summary>
        /// UI稿中，柱子模型的Texture - 未选中未覆盖
        /// </summary>
        static Texture2D s_NormalPillarTex = null;
        static string s_strNormalPillarTex = null;


        /// <summary>
        /// UI稿中，柱子模型的Texture - 覆盖状态
        /// </summary>
        static Texture2D s_HoverPillarTex = null;
        static string s_strHoverPillarTex = null;

        /// <summary>
        /// UI稿中，柱子模型的Texture - 错误状态
        /// </summary>
        static Texture2D s_ErrorPillarTex = null;
        static string s_strErrorPillarTex = null;



        /// <summary>
        /// 墙洞的默认 Texture
        /// </summary>
        static Texture2D s_NormalWallHoleTex = null;
        static string s_strNormalWallHoleTex = null;


        static Texture2D s_NormalCrossHairTex = null;
        static string s_strNormalCrossHairTex = null;

        static Texture2D s_ErrorCrossHairTex = null;
        static string s_strErrorCrossHairTex = null;






        //------------------UI稿中，墙洞的模型的Texture-------------------

        /// <summary>
        /// UI稿中，墙洞的模型Texture，覆盖状态
        /// </summary>
		static Texture2D s_HoverWallHoleTex = null;
        static string s_strHoverWallHoleTex = null;

        /// <summary>
        /// UI稿中，墙洞的模型Texture，错误状态
        /// </summary>
		static Texture2D s_ErrorWallHoleTex = null;
        static string s_strErrorWallHoleTex = null;










        //-----------------------护栏 -------------------
        static Texture2D s_NormalRailingTex;
        static string s_strNormalRailingTex = null;


        static Texture2D s_HoverRailingTex;
        static string s_strHoverRailingTex = null;


        static Texture2D s_ErrorRailingTex;
        static string s_strErrorRailingTex = null;


        //---------UI稿中 UI 标识牌 相关-------------
        static Texture2D s_UIDirectoryTex = null;
        static string s_strUIDirectoryTex = null;





        //--------------------烟道 --------------
        static Texture2D s_NormalFlueTex = null;
        static string s_strNormalFlueTex = null;


        static Texture2D s_HoverFlueTex = null;
        static string s_strHoverFlueTex = null;

        static Texture2D s_ErrorFlueTex = null;
        static string s_strErrorFlueTex = null;


        //三种类型楼梯的 Texture 基本同上
        //先贴 直线楼梯 的 Texture,即：LinearStairs
        static Texture2D s_NormalLinearStairTex = null;
        static string s_strNormalLinearStairTex = null;


        static Texture2D s_HoverLinearStairTex = null;
        static string s_strHoverLinearStairTex = null;

        static Texture2D s_ErrorLinearStairTex = null;
        static string s_strErrorLinearStairTex = null;



        static Texture2D s_VirtualLinearStairTex = null;
        static string s_strVirtualLinearStairTex = null;




        //三种类型楼梯的 Texture 基本同上
        //先贴 箱柱旋转楼梯 的 Texture,即：RoundSteleSpiStair
        static Texture2D s_NormaSteleSpiStairTex = null;
        static string s_strNormalSteleSpiStairTex = null;


        static Texture2D s_HoverSteleSpiStairTex = null;
        static string s_strHoverSteleSpiStairTex = null;


        static Texture2D s_ErroSteleSpiStairTex = null;
        static string s_strErrorSteleSpiStairTex = null;



        static Texture2D s_VirtualSteleSpiStairTex = null;
        static string s_strVirtualSteleSpiStairTex = null;



        //先贴 空心旋转楼梯 的 Texture,即：RoundCavitySpiStair

        static Texture2D s_NormaCavitySpiStairTex = null;
        static string s_strNormalCavitySpiStairTex = null;


        static Texture2D s_HoverCavitySpiStairTex = null;
        static string s_strHoverCavitySpiStairTex = null;


        static Texture2D s_ErroCavitySpiStairTex = null;
        static string s_strErrorCavitySpiStairTex = null;



        static Texture2D s_VirtualCavitySpiStairTex = null;
        static string s_strVirtualCavitySpiStairTex = null;







        //----------------L型楼梯----------------
        static Texture2D s_NormalLStyleStairTex = null;
        static string s_strNormalLStyleStairTex = null;


        static Texture2D s_HoverLStyleStairTex = null;
        static string s_strHoverLStyleStairTex = null;


        static Texture2D s_ErrorLStyleStairTex = null;
        static string s_strErrorLStyleStairTex = null;


        //-------------L型楼梯第一段----------------
        static Texture2D s_NormalLFirstTex = null;
        static string s_strNormalLFirstTex = null;


        static Texture2D s_HoverLFirstTex = null;
        static string s_strHoverLFirstTex = null;

        static Texture2D s_ErrorLFirstTex = null;
        static string s_strErrorLFirstTex = null;

        static Texture2D s_VirtualLFirstTex = null;
        static string s_strVirtualLFirstTex = null;

        //-------------L型楼梯第二段----------------
        static Texture2D s_NormalLSecondTex = null;
        static string s_strNormalLSecondTex = null;


        static Texture2D s_HoverLSecondTex = null;
        static string s_strHoverLSecondTex = null;

        static Texture2D s_ErrorLSecondTex = null;
        static string s_strErrorLSecondTex = null;

        static Texture2D s_VirtualLSecondTex = null;
        static string s_strVirtualLSecondTex = null;



        static Texture2D s_NormalLThirdTex = null;
        static string s_strNormalLThirdTex = null;


        static Texture2D s_HoverLThirdTex = null;
        static string s_strHoverLThirdTex = null;

        static Texture2D s_ErrorLThirdTex = null;
        static string s_strErrorLThirdTex = null;

        static Texture2D s_VirtualLThirdTex = null;
        static string s_strVirtualLThirdTex = null;




        //-------------U型楼梯----------------
        static Texture2D s_NormalUStyleStairTex = null;
        static string s_strNormalUStyleStairTex = null;


        static Texture2D s_HoverUStyleStairTex = null;
        static string s_strHoverUStyleStairTex = null;


        static Texture2D s_ErrorUStyleStairTex = null;
        static string s_strErrorUStyleStairTex = null;



        static Texture2D s_NormalUFirstTex = null;
        static string s_strNormalUFirstTex = null;


        static Texture2D s_HoverUFirstTex = null;
        static string s_strHoverUFirstTex = null;

        static Texture2D s_ErrorUFirstTex = null;
        static string s_strErrorUFirstTex = null;

        static Texture2D s_VirtualUFirstTex = null;
        static string s_strVirtualUFirstTex = null;

        //-------------U型楼梯第二段----------------
        static Texture2D s_NormalUSecondTex = null;
        static string s_strNormalUSecondTex = null;


        static Texture2D s_HoverUSecondTex = null;
        static string s_strHoverUSecondTex = null;

        static Texture2D s_ErrorUSecondTex = null;
        static string s_strErrorUSecondTex = null;

        static Texture2D s_VirtualUSecondTex = null;
        static string s_strVirtualUSecondTex = null;



        static Texture2D s_NormalUThirdTex = null;
        static string s_strNormalUThirdTex = null;


        static Texture2D s_HoverUThirdTex = null;
        static string s_strHoverUThirdTex = null;

        static Texture2D s_ErrorUThirdTex = null;
        static string s_strErrorUThirdTex = null;

        /// <summary>
        /// Caches for the Vector3 size getters. Zero is the "not loaded" mark they test for.
        /// </summary>
        static Vector3 s_CeilingLineSize = Vector3.zero;

        static Vector3 s_CeilingConcaveSize = Vector3.zero;

        static Vector3 s_CeilingConvexSize = Vector3.zero;

        static Vector3 s_vSingleDoorSize = Vector3.zero;

        static Vector3 s_vDoubleDoorSize = Vector3.zero;

        static Vector3 s_vMoveableDoorSize = Vector3.zero;

        static Vector3 s_vMoveableDoorSize0 = Vector3.zero;

        static Vector3 s_vWindowSize = Vector3.zero;

        static Vector3 s_vBayWindowSize = Vector3.zero;

        static Vector3 s_vBayWindowSize0 = Vector3.zero;

        static Vector3 s_vFrenchWindowSize = Vector3.zero;

        static Vector3 s_vPillarSize = Vector3.zero;

        static Vector3 s_vRailSize = Vector3.zero;




        /// <summary>
        /// Cache for LIGHT_DIRECTION. Identity is its "not loaded" mark.
        /// </summary>
        static Quaternion s_Light_Direction = Quaternion.identity;

        /// <summary>
        /// Cache for WALL_SPOTLIGHT_GAP. Any negative value counts as not loaded.
        /// </summary>
        static float s_fWall_Spotlight_Gap = -1;




        /// <summary>
        /// Cache for HOUSE_BOUNDARY_PATH. Null means not yet read.
        /// </summary>
        static string s_strHouseBoundaryPath = null;





        static string s_strDay_Sky_Path = null;
        static string s_strNight_Sky_Path = null;

        /// <summary>
        /// Cache for DEFAULT_CATEGORYID. Negative means not loaded.
        /// </summary>
        static int s_nDefault_CategoryId = -1;

        /// <summary>
        /// Filled in one pass on the first successful GetRenderInfo call and never cleared.
        /// </summary>
        static Dictionary<string, object[]> s_renderInfo = new Dictionary<string, object[]>(); //防模糊水印显示值


       static float s_fOverLook_Rotate_Speed = -1; //俯视时旋转速度
       static float s_fRoma_Rotate_Speed = -1; //平游时旋转速度
       /// <summary>
       /// A float even though it acts as a flag. Negative means it has not been read from
       /// "ResourceLoadModel" yet.
       /// </summary>
       static float s_nIs_Load_Async = -1;//场景异步加载
       /// <summary>
       /// Starts empty, which RENDERMODEL treats the same as null: load from config on the next
       /// read.
       /// </summary>
       static string s_fRender_Model = "";//渲染默认值
       /// <summary>
       /// -1 means not read yet. AppInitState and InitApp move it to the stored value and then to
       /// 1.
       /// </summary>
       static int s_appInit_State = -1; //1 表示初始化
       static int s_fRender_MeshLevel = -1;
       /// <summary>
       /// -1 means the preset hasn't copied MeshLevel yet. Its setter and MeshLevelInit both
       /// persist to the same config key.
       /// </summary>
       static int s_presetMeshLevel = -1;

       /// <summary>
       /// Set only from the LoadLogoTex callback.
       /// </summary>
       static Texture2D s_LogoTex = null; //右上角Logo路径
       static string s_strLogoTex = null; //右上角Logo路径

       /// <summary>
       /// Empty means not read. OPEN_EXCEPTION_HANDLING fills it once and compares it with "1".
       /// </summary>
       static string s_strOpenExceptionHandling = "";

        /*默认材质相关*/
        static Dictionary<string, EmMaterial> m_dicDefaultMaterials = new Dictionary<string, EmMaterial>();
        /// <summary>
        /// These names are set by SerializeIn. A null or empty name makes SerializeOut write the
        /// built-in default and makes GetDefaultMaterial fall back to GetMaterial.
        /// </summary>
        static string m_strFloorMaterial = null;
        static string m_strCeilMaterial = null;
        static string m_strWallMaterial = null;
        static string m_strAreaMaterial = null;
        static string m_strDropCeilingMaterial = null;

        /// <summary>
        /// Maps a path or name to one of the default floor, ceiling or wall materials. The input is
        /// cut to the text after its last '/' and then before its last '.', so
        /// "Materials/Floor/wood.mat" and "wood.mat" both reduce to "wood", and "wood" stays "wood".
        /// A null name throws on the first LastIndexOf call.
        /// </summary>
        public static Material GetDefaultMaterial(string name)
        {
            int indexSo = name.LastIndexOf('/');

            if (indexSo >= 0)
            {
                name = name.Substring(indexSo + 1);
            }

            // The extension is dropped, so a name with one is matched by its name alone.
            indexSo = name.LastIndexOf(".");

            if (indexSo >= 0)
            {
                name = name.Substring(0, indexSo);
            }

            // The chain checks floor, then ceiling, then wall. An unset name at any step returns
            // GetMaterial's answer straight away, so later surfaces are never compared by their
            // stored names.
            if (!string.IsNullOrEmpty(m_strFloorMaterial))
            {
                // Matching is by suffix. With m_strFloorMaterial "Materials/Floor/wood", an input
                // of "wood.mat" reduces to "wood" and resolves to the floor material.
                if (m_strFloorMaterial.EndsWith(name))
                {
                    // Goes through the Resources cache, so repeated lookups of the same stored
                    // name reuse one loaded material.
                    return GetDefaultMaterialFromResource(m_strFloorMaterial).material;
                }
            }
            else
            {
                // GetMaterial gets the already shortened name and applies its own trimming and
                // four-way match to it.
                return GetMaterial(name);
            }

            if (!string.IsNullOrEmpty(m_strCeilMaterial))
            {
                if (m_strCeilMaterial.EndsWith(name))
                {
                    return GetDefaultMaterialFromResource(m_strCeilMaterial).material;
                }
            }
            else
            {
                return GetMaterial(name);
            }

            if (!string.IsNullOrEmpty(m_strWallMaterial))
            {
                if (m_strWallMaterial.EndsWith(name))
                {
                    return GetDefaultMaterialFromResource(m_strWallMaterial).material;
                }
            }
            else
            {
                return GetMaterial(name);
            }

            // Reached only when all three names are set and none ends with the input. Drop-ceiling
            // names are not checked on this path.
            return null;
        }
    }

    /// <summary>
    /// 吊顶
    /// </summary>
    [Selection(SelectMask.DropCeiling)]
    public class DropCeilingFurniture : Furniture
    {
        /// <summary>
        /// Adds nothing beyond the base behavior. The class's own role comes from its Furniture
        /// base and the DropCeiling selection mask on it.
        /// </summary>
        public override void OnMeshInited( GameObject obj)
        {
            base.OnMeshInited(obj); 
        }
    }
}
