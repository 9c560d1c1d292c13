/*
 * Exposes application-wide settings as static properties. Each one lazily reads its text from the
 * "DefaultProperty" section of ConfigFileMgr, caches it in a static field and, if it is writable,
 * writes changes back through UpdateValue. An empty string or a negative number in a cache field
 * means "not loaded", so a failed or empty read is retried on the next access. The unit-derived
 * properties all switch on UNIT. The resolution properties share one text format, "W*H" or
 * "FullScreen", which GetResolution turns into a Vector2.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.Manager.ConfigMgr;
using System;
using MinoLix.Setting;
using MinoLix.Utility;

namespace MinoLix.Game
{
    public static partial class DefaultProperty
    {
        // A new straight, L, U or 3U stair: 0.9 m wide treads, 0.25 m deep (the width of
        // LinearStair's default size and the tread its step-count comment divides by).
        public const float DEFAULT_STEP_LENGTH = 0.9f;
        public const float DEFAULT_STEP_WIDTH = 0.25f;

        /// <summary>
        /// Raw unit text from the config, expected to be "mm" or "m"; empty means not yet read.
        /// </summary>
        static string s_strUnit = string.Empty;
        public static Unit UNIT
        {
            get
            {
                if (string.IsNullOrEmpty(s_strUnit))
                {
                    s_strUnit = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "UNIT");
                }
                if (!string.IsNullOrEmpty(s_strUnit))
                {
                    if (s_strUnit == "mm")
                        return Unit.mm;
                    else if (s_strUnit == "m")
                        return Unit.m;
                }
                // Text other than "mm" or "m" stays cached, so every later read skips the config,
                // logs this error again and falls back to mm.
                Debug.LogError("[DefaultProperty.UNIT] failed to get value.");
                return Unit.mm;
            }
            set
            {
                // Unit.ToString yields the member name, so Unit.m is stored as "m", which the
                // getter matches on the next read.
                s_strUnit = value.ToString();
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "UNIT", s_strUnit);
            }
        }

        /// <summary>
        /// Zero or less means not yet loaded.
        /// </summary>
        static int n_defaultFov = 0;
        public static int DEFAULT_FOV
        {
            get //default 124
            {
                if (n_defaultFov <= 0)
                {
                    // A failed TryParse leaves 0 in the field, which is then replaced by 124 and
                    // cached, so the error is logged once. A configured value of 0 or below parses
                    // but keeps the field at or under zero, so the config is read and parsed again
                    // on every access.
                    if (!int.TryParse(TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "DEFAULTFOV"), out n_defaultFov))
                    {
                        n_defaultFov = 124;
                        Debug.LogError("[DefaultProperty.DEFAULTFOV] failed to get value.");
                    }
                }

                return n_defaultFov;
            }
            set
            {
                // Storing 0 or less also writes it to the config, so each later read re-parses and
                // returns that value without caching it.
                n_defaultFov = value;
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "DEFAULTFOV", n_defaultFov.ToString());
            }
        }

        /// <summary>
        /// 1 for metres and 1000 for millimetres; for example, 2.5 multiplied by this in mm mode
        /// gives 2500. The default branch is never taken, because UNIT only returns m or mm.
        /// </summary>
        public static int UNIT_RATIO
        {
            get
            {
                switch (UNIT)
                {
                    case Unit.m:
                        return 1;
                    case Unit.mm:
                        return 1000;
                    default:
                        return 1;
                }

            }
        }
        /// <summary>
        /// In metre mode this is 0.001, so 2500 × 0.001 = 2.5; in millimetre mode it is 1000, so
        /// 2.5 × 1000 = 2500. The default branch is never reached, because UNIT only yields m or
        /// mm.
        /// </summary>
        public static float UNIT_CHANGE_RATIO
        {
            get
            {
                switch (UNIT)
                {
                    case Unit.m:
                        return 0.001f;
                    case Unit.mm:
                        return 1000;
                    default:
                        return 1;
                }
            }
        }
        /// <summary>
        /// Numeric format strings for ToString: "f3" renders 1.5 as "1.500" in metre mode, and "f0"
        /// renders 1500.4 as "1500" in millimetre mode.
        /// </summary>
        public static string UNIT_DECIMAL_DIGITS
        {
            get
            {
                switch (UNIT)
                {
                    case Unit.m:
                        return "f3";
                    case Unit.mm:
                        return "f0";
                    default:
                        return "f0";
                }
            }
        }

        //分辨率
        static string s_strResolution = string.Empty;
        /// <summary>
        /// Raw resolution text in the "W*H" or "FullScreen" form; it is private, so callers go
        /// through VCURRENT_RESOLUTION.
        /// </summary>
        private static string CURRENT_RESOLUTION
        {
            get
            {
                if (string.IsNullOrEmpty(s_strResolution))
                {
                    s_strResolution = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "CURRENT_RESOLUTION");
                }
                return s_strResolution;
            }
            set
            {
                s_strResolution = value;
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "CURRENT_RESOLUTION", s_strResolution);
            }
        }
        public static Vector2 VCURRENT_RESOLUTION
        {
            get
            {
                // An unreadable or missing value comes back as Vector2.zero, and full screen comes
                // back as (-1, -1).
                return GetResolution(CURRENT_RESOLUTION);
            }
            set
            {
                // A negative x is the full-screen marker that GetResolution produces, so (-1, -1)
                // read back is stored again as "FullScreen".
                if (value.x < 0)
                {
                    CURRENT_RESOLUTION = "FullScreen";
                    return;
                }

                // The casts truncate, so (1280.7, 720.2) is stored as "1280*720".
                CURRENT_RESOLUTION = string.Format("{0}*{1}", (int)value.x, (int)value.y);
            }
        }
        /// <summary>
        /// Turns "FullScreen" into (-1, -1) and "1920*1080" into (1920, 1080); any other text gives
        /// Vector2.zero.
        /// </summary>
        private static Vector2 GetResolution(string resolution)
        {
            Vector2 res = Vector2.zero;
            try
            {
                if (resolution == "FullScreen")
                {
                    res = new Vector2(-1, -1);
                    return res;
                }
                // "*"[0] is the char '*', which selects the char overload of Split.
                string[] arr_res = resolution.Split("*"[0]);
                int rx = int.Parse(arr_res[0]);
                int ry = int.Parse(arr_res[1]);
                res = new Vector2(rx, ry);
                
            }
            catch
            {
                // A missing second part, non-numeric text or a null string all throw and end up
                // here, giving zero, which RESOLUTION_LIST treats as invalid.
                res = Vector2.zero;
            }

            return res;

        }

        /// <summary>
        /// Comma-separated list text such as "1280*720,1600*900"; once non-empty, it stops
        /// RESOLUTION_LIST from reading the config again.
        /// </summary>
        static string s_strResolutionList = string.Empty;
        private static List<Vector2> lst_vResolution;
        public static List<Vector2> RESOLUTION_LIST
        {
            get
            {
                // A fresh list is built on each call, but it is only used when the text is loaded
                // for the first time.
                List<Vector2> lst_res=new List<Vector2>();
                if (string.IsNullOrEmpty(s_strResolutionList))
                {
                    s_strResolutionList = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "RESOLUTIONVALLIST");
                    var scrSize = PcWindowsSetting.GetScreenSize();
                    // ","[0] is the char ',', so each comma-separated entry is parsed on its own.
                    foreach (string s in s_strResolutionList.Split(","[0]))
                    {
                        Vector2 v = GetResolution(s);
                        // Keeps only sizes strictly smaller than the screen on both axes; on a
                        // 1920×1080 screen, "1600*900" is kept but "1920*1080" is dropped. A
                        // "FullScreen" entry parses to (-1, -1), which passes both checks and is
                        // kept.
                        if (v != Vector2.zero && v.x < scrSize.x && v.y < scrSize.y)
                            lst_res.Add(v);
                    }

                    // If no entry survives, the cached list keeps its old value, which is null on
                    // first use. Because the text is now cached, later calls return that value
                    // without reading the config again.
                    if (lst_res.Count > 0)
                        lst_vResolution = lst_res;
                }
                return lst_vResolution;
            }
        }
        //自动保存时间间隔
        static string s_strAutoSaveInterval = string.Empty;
        public static float AUTOSAVEINTERVAL
        {
            get
            {
                if (string.IsNullOrEmpty(s_strAutoSaveInterval))
                {
                    s_strAutoSaveInterval = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "AUTOSAVEINTERVAL");
                }
                if (!string.IsNullOrEmpty(s_strAutoSaveInterval))
                {
                    // The cached text is parsed on every read, so text that is not a number makes
                    // float.Parse throw here instead of logging.
                    return float.Parse(s_strAutoSaveInterval);
                }
                // Reached only when the config value is empty, so the read is retried and this
                // error is logged on each call.
                Debug.LogError("[DefaultProperty.AUTOSAVEINTERVAL] failed to get value.");
                return 0;
            }
            set
            {
                s_strAutoSaveInterval = value.ToString();
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "AUTOSAVEINTERVAL", s_strAutoSaveInterval);
            }
        }
        //是否开启自动保存功能
        static string s_strIsOpenAutoSave = string.Empty;
        public static bool ISOPENAUTOSAVE
        {
            get
            {
                if (string.IsNullOrEmpty(s_strIsOpenAutoSave))
                {
                    s_strIsOpenAutoSave = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ISOPENAUTOSAVE");
                }
                // Only the exact text "1" means enabled; "0", "true" or a missing value all read
                // as false.
                if (s_strIsOpenAutoSave == "1")
                {
                    return true;
                }
                return false;
            }
            set
            {
                s_strIsOpenAutoSave = value ? "1" : "0";
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "ISOPENAUTOSAVE", s_strIsOpenAutoSave);
            }
        }

        //忽略层冲突
        static string s_strIgnoreLayerCollision = string.Empty;
        /// <summary>
        /// Same "1"/"0" storage as ISOPENAUTOSAVE: the setter writes exactly these two strings, and
        /// only "1" reads back as true.
        /// </summary>
        public static bool IGNORELAYERCOLLISION
        {
            get
            {
                if (string.IsNullOrEmpty(s_strIgnoreLayerCollision))
                {
                    s_strIgnoreLayerCollision = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "IGNORELAYERCOLLISION");
                }
                if (s_strIgnoreLayerCollision == "1")
                {
                    return true;
                }
                return false;
            }
            set
            {
                s_strIgnoreLayerCollision = value ? "1" : "0";
                TSingleton<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "IGNORELAYERCOLLISION", s_strIgnoreLayerCollision);
            }
        }
        /// <summary>
        /// 墙间的厚度值
        /// </summary>
        static float s_fLayer_Thickness = -1;
        /// <summary>
        /// A negative cache means not loaded. On failure it is reset to -1 and returned as -1, so
        /// the next read tries the config again and logs again. A configured negative value is
        /// indistinguishable from unloaded and is re-fetched every time.
        /// </summary>
        public static float LAYER_THICKNESS
        {
            get
            {
                if (s_fLayer_Thickness < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "LAYER_THICKNESS", out s_fLayer_Thickness))
                    {
                        Debug.LogError("[DefaultProperty.LAYER_THICKNESS] failed to get value.");
                        s_fLayer_Thickness = -1;
                    }
                }
                return s_fLayer_Thickness;
            }
        }
        /// <summary>
        /// 配筋顶点在y轴上的小值
        /// </summary>
        static float s_fMin_Brush_Height = -1;
        /// <summary>
        /// Same load-on-negative rule as LAYER_THICKNESS, including a return of -1 after a failed
        /// read.
        /// </summary>
        public static float MIN_BRUSH_HEIGHT
        {
            get
            {
                if (s_fMin_Brush_Height < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_BRUSH_HEIGHT", out s_fMin_Brush_Height))
                    {
                        Debug.LogError("[DefaultProperty.MIN_BRUSH_HEIGHT] failed to get value.");
                        s_fMin_Brush_Height = -1;
                    }
                }
                return s_fMin_Brush_Height;
            }
        }
        #region 地板
        /// <summary>
        /// 地板默认厚度
        /// </summary>
        static float s_fMinFloorHeight = -1;
        /// <summary>
        /// Same load-on-negative rule; -1 returned here signals that the config value could not be
        /// read.
        /// </summary>
        public static float MIN_FLOOR_HEIGHT
        {
            get
            {
                if (s_fMinFloorHeight < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_FLOOR_HEIGHT", out s_fMinFloorHeight))
                    {
                        Debug.LogError("[DefaultProperty.MIN_FLOOR_HEIGHT] failed to get value.");
                        s_fMinFloorHeight = -1;
                    }
                }
                return s_fMinFloorHeight;
            }
        }

        static float s_fFloorTransparent = -1f;
        public static float NORMAL_FLOOR_TRANS
        {
            get
            {
                // The threshold sits just below zero so that a configured 0 counts as loaded and
                // is not fetched again.
                if (s_fFloorTransparent < -0.0001f)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "NORMAL_FLOOR_TRANS", out s_fFloorTransparent))
                    {
                        Debug.LogError("[DefaultProperty.MIN_FLOOR_TRANSPARENT] failed to get value.");
                        // Unlike the other float settings, a failed read falls back to 1 and is
                        // cached, so the error is logged only once.
                        s_fFloorTransparent = 1;
                    }
                }
                return s_fFloorTransparent;
            }
        }
        
        static float s_fPlottingScale = -1;
        /// <summary>
        /// Returns -1 and retries on the next read when the config value cannot be read, like the
        /// other negative-sentinel settings.
        /// </summary>
        public static float PLOTTING_SCALE
        {
            get
            {
                if (s_fPlottingScale < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "PLOTTING_SCALE", out s_fPlottingScale))
                    {
                        Debug.LogError("[DefaultProperty.PLOTTING_SCALE] failed to get value.");
                        s_fPlottingScale = -1;
                    }
                }
                return s_fPlottingScale;
            }
        }
        #endregion 地板

        /// <summary>
        /// 配筋顶点在y轴上的默认大值
        /// </summary>
        static float s_fMaxFloorHeight = -1;
        /// <summary>
        /// Same load-on-negative rule: -1 means unread, and a failed read leaves -1 so the config
        /// is queried again next time.
        /// </summary>
        public static float MAX_FLOOR_HEIGHT
        {
            get
            {
                if (s_fMaxFloorHeight < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_FLOOR_HEIGHT", out s_fMaxFloorHeight))
                    {
                        Debug.LogError("[DefaultProperty.MAX_FLOOR_HEIGHT] failed to get value.");
                        s_fMaxFloorHeight = -1;
                    }
                }
                return s_fMaxFloorHeight;
            }
        }
        #region 墙
        /// <summary>
        /// 墙最小长度
        /// </summary>
        static float s_fMin_Wall_Length = -1;
        /// <summary>
        /// Same load-on-negative rule; a failed read returns -1 and the next access queries the
        /// config again.
        /// </summary>
        public static float MIN_WALL_LENGTH
        {
            get
            {
                if (s_fMin_Wall_Length < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_WALL_LENGTH", out s_fMin_Wall_Length))
                    {
                        Debug.LogError("[DefaultProperty.MIN_WALL_LENGTH] failed to get value.");
                        s_fMin_Wall_Length = -1;
                    }
                }
                return s_fMin_Wall_Length;
            }
        }

        /// <summary>
        /// 墙最小厚度
        /// </summary>
        static float s_fMin_Wall_Thickness = -1;
        /// <summary>
        /// Same load-on-negative rule as MIN_WALL_LENGTH.
        /// </summary>
        public static float MIN_WALL_THICKNESS
        {
            get
            {
                if (s_fMin_Wall_Thickness < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_WALL_THICKNESS", out s_fMin_Wall_Thickness))
                    {
                        Debug.LogError("[DefaultProperty.MIN_WALL_THICKNESS] failed to get value.");
                        s_fMin_Wall_Thickness = -1;
                    }
                }
                return s_fMin_Wall_Thickness;
            }
        }
        /// <summary>
        /// 墙最大厚度
        /// </summary>
        static float s_fMax_Wall_Thickness = -1;
        /// <summary>
        /// Same load-on-negative rule; nothing here checks it against MIN_WALL_THICKNESS.
        /// </summary>
        public static float MAX_WALL_THICKNESS
        {
            get
            {
                if (s_fMax_Wall_Thickness < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_WALL_THICKNESS", out s_fMax_Wall_Thickness))
                    {
                        Debug.LogError("[DefaultProperty.MAX_WALL_THICKNESS] failed to get value.");
                        s_fMax_Wall_Thickness = -1;
                    }
                }
                return s_fMax_Wall_Thickness;
            }
        }
        /// <summary>
        /// 墙体默认厚度
        /// </summary>
        static float s_fWallThickness = -1;
        /// <summary>
        /// Same load-on-negative rule; nothing here keeps it between MIN_WALL_THICKNESS and
        /// MAX_WALL_THICKNESS.
        /// </summary>
        public static float WALL_THICKNESS
        {
            get
            {
                if (s_fWallThickness < 0)
                {
                    if (!TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "WALL_THICKNESS", out s_fWallThickness))
                    {
                        Debug.LogError("[DefaultProperty.WALL_THICKNESS] failed to get value.");
                        s_fWallThickness = -1;
                    }
                }
                return s_fWallThickness;
            }
        }
        #endregion
    }
}
