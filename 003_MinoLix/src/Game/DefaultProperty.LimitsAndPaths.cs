/*
 * Lazily reads the default settings of the static partial DefaultProperty class from ConfigFileMgr
 * and keeps each one in a static field for the rest of the process. Texture properties read a
 * resource path from config, then load a Texture2D through Resources.Load. Float properties read a
 * number with GetFloatValue and use -1 to mean "not read yet". Path properties return the
 * configured string as it is. Each getter does its work on first access, so the value reflects the
 * configuration at that moment, and later accesses reuse the cache without asking config again.
 */
using UnityEngine;

using MinoLix.Core;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Game
{
    public static partial class DefaultProperty
    {
        #region Three浠ｆā鍨嬬┖閫忕殑鎻掑笇璐存潗澶氬緞

        //铏氱┖UThird璐磋,
        static string s_strVirtualUThirdTex = null;
        /// <summary>
        /// Paired with the path string above it: the string caches the config value and this field
        /// caches the loaded texture. Each one is filled separately, so a path can be cached while
        /// the texture is still null.
        /// </summary>
        static Texture2D s_VirtualUThirdTex = null;
        /// <summary>
        /// Returns the cached texture, or builds it in up to two steps: first fetch the resource
        /// path from config, then load the texture from that path. The result can be null when
        /// config has no usable path or when no Texture2D exists at that resource path, and callers
        /// must handle that.
        /// </summary>
        public static Texture2D VIRTUAL_UTHIRD_TEXTURE
        {
            get
            {
                // This is UnityEngine.Object's overloaded inequality, so a texture that has been
                // destroyed counts as null. In that case the getter loads it again through
                // Resources.Load using the cached path.
                if (s_VirtualUThirdTex != null)
                    return s_VirtualUThirdTex;
                // The path is fetched again only while it is null or empty. Once config has given
                // a non-empty path, that path is kept even if loading from it fails, so a later
                // change in config is not picked up.
                if (string.IsNullOrEmpty(s_strVirtualUThirdTex))
                    s_strVirtualUThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "VIRTUAL_UTHIRD_TEXTURE");
                // Keeps an empty path away from Resources.Load. If config gave nothing, the
                // texture stays null and the next access asks config again.
                if (!string.IsNullOrEmpty(s_strVirtualUThirdTex))
                    s_VirtualUThirdTex = Resources.Load<Texture2D>(s_strVirtualUThirdTex);
                // Example: the path is found but no asset exists there, so Resources.Load returns
                // null and null is returned here. Each later call repeats only the Resources.Load
                // step, because the path is already cached.
                return s_VirtualUThirdTex;
            }
        }
        //Normal璐磋
        static string s_strNormalThreeTurnStairTex = null;
        static Texture2D s_NormalThreeTurnStairTex = null;
        /// <summary>
        /// Same two-stage lazy load as VIRTUAL_UTHIRD_TEXTURE, looked up under
        /// NORMAL_THREETURNSTAIR_TEXTURE. The THREETURNSTAIR set has Normal, Hover and Error
        /// getters but no virtual one, while the FIRST to FOURTH sets below each have four.
        /// </summary>
        public static Texture2D NORMAL_THREETURNSTAIR_TEXTURE
        {
            get
            {
                if (s_NormalThreeTurnStairTex != null)
                    return s_NormalThreeTurnStairTex;
                if (string.IsNullOrEmpty(s_strNormalThreeTurnStairTex))
                    s_strNormalThreeTurnStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_THREETURNSTAIR_TEXTURE");
                if (!string.IsNullOrEmpty(s_strNormalThreeTurnStairTex))
                    s_NormalThreeTurnStairTex = Resources.Load<Texture2D>(s_strNormalThreeTurnStairTex);
                return s_NormalThreeTurnStairTex;
            }
        }
        //楂樹寒璐磋,
        static string s_strHoverThreeTurnStairTex = null;
        static Texture2D s_HoverThreeTurnStairTex = null;
        /// <summary>
        /// Hover variant of the THREETURNSTAIR texture. Its cache fields are separate from the
        /// Normal ones, so loading one never loads or refreshes the other.
        /// </summary>
        public static Texture2D HOVER_THREETURNSTAIR_TEXTURE
        {
            get
            {
                if (s_HoverThreeTurnStairTex != null)
                    return s_HoverThreeTurnStairTex;
                if (string.IsNullOrEmpty(s_strHoverThreeTurnStairTex))
                    s_strHoverThreeTurnStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_THREETURNSTAIR_TEXTURE");
                if (!string.IsNullOrEmpty(s_strHoverThreeTurnStairTex))
                    s_HoverThreeTurnStairTex = Resources.Load<Texture2D>(s_strHoverThreeTurnStairTex);
                return s_HoverThreeTurnStairTex;
            }
        }
        //閿欒璐磋,
        static string s_strErrorThreeTurnStairTex = null;
        static Texture2D s_ErrorThreeTurnStairTex = null;
        /// <summary>
        /// Error variant. As with its siblings, a missing asset gives null on every call; nothing
        /// falls back to the Normal texture.
        /// </summary>
        public static Texture2D ERROR_THREETURNSTAIR_TEXTURE
        {
            get
            {
                if (s_ErrorThreeTurnStairTex != null)
                    return s_ErrorThreeTurnStairTex;
                if (string.IsNullOrEmpty(s_strErrorThreeTurnStairTex))
                    s_strErrorThreeTurnStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_THREETURNSTAIR_TEXTURE");
                if (!string.IsNullOrEmpty(s_strErrorThreeTurnStairTex))
                    s_ErrorThreeTurnStairTex = Resources.Load<Texture2D>(s_strErrorThreeTurnStairTex);
                return s_ErrorThreeTurnStairTex;
            }
        }
        
        //鐢ㄤ簬澶氾紝光，Wall
        //Normal,
        static string s_strNormalThreeFirstTex = null;
        static Texture2D s_NormalThreeFirstTex = null;
        /// <summary>
        /// Opens the THREEFIRST set. This set and the SECOND, THIRD and FOURTH sets share one
        /// layout: a path string, a texture cache and a getter, with the config key spelled the
        /// same as the getter name.
        /// </summary>
        public static Texture2D NORMAL_THREEFIRST_TEXTURE
        {
            get
            {
                if (s_NormalThreeFirstTex != null)
                    return s_NormalThreeFirstTex;
                if (string.IsNullOrEmpty(s_strNormalThreeFirstTex))
                    s_strNormalThreeFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_THREEFIRST_TEXTURE");
                if (!string.IsNullOrEmpty(s_strNormalThreeFirstTex))
                    s_NormalThreeFirstTex = Resources.Load<Texture2D>(s_strNormalThreeFirstTex);
                return s_NormalThreeFirstTex;
            }
        }
        //Hover,
        static string s_strHoverThreeFirstTex = null;
        static Texture2D s_HoverThreeFirstTex = null;
        /// <summary>
        /// Hover texture of the THREEFIRST set, read under its own key and cached on its own. An
        /// empty key value leaves it null.
        /// </summary>
        public static Texture2D HOVER_THREEFIRST_TEXTURE
        {
            get
            {
                if (s_HoverThreeFirstTex != null)
                    return s_HoverThreeFirstTex;
                if (string.IsNullOrEmpty(s_strHoverThreeFirstTex))
                    s_strHoverThreeFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_THREEFIRST_TEXTURE");
                if (!string.IsNullOrEmpty(s_strHoverThreeFirstTex))
                    s_HoverThreeFirstTex = Resources.Load<Texture2D>(s_strHoverThreeFirstTex);
                return s_HoverThreeFirstTex;
            }
        }
        //error
        static string s_strErrorThreeFirstTex = null;
        static Texture2D s_ErrorThreeFirstTex = null;
        /// <summary>
        /// Error texture of the THREEFIRST set. The getter follows the same order as the others:
        /// texture cache, then path, then Resources.Load.
        /// </summary>
        public static Texture2D ERROR_THREEFIRST_TEXTURE
        {
            get
            {
                if (s_ErrorThreeFirstTex != null)
                    return s_ErrorThreeFirstTex;
                if (string.IsNullOrEmpty(s_strErrorThreeFirstTex))
                    s_strErrorThreeFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_THREEFIRST_TEXTURE");
                if (!string.IsNullOrEmpty(s_strErrorThreeFirstTex))
                    s_ErrorThreeFirstTex = Resources.Load<Texture2D>(s_strErrorThreeFirstTex);
                return s_ErrorThreeFirstTex;
            }
        }
        //铏氭嫙
        static string s_strVirtualThreeFirstTex = null;
        static Texture2D s_VirtualThreeFirstTex = null;
        /// <summary>
        /// Virtual texture of the THREEFIRST set. It is separate from VIRTUAL_UTHIRD_TEXTURE at the
        /// top of the region and is cached in a different field.
        /// </summary>
        public static Texture2D VIRTUAL_THREEFIRST_TEXTURE
        {
            get
            {
                if (s_VirtualThreeFirstTex != null)
                    return s_VirtualThreeFirstTex;
                if (string.IsNullOrEmpty(s_strVirtualThreeFirstTex))
                    s_strVirtualThreeFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "VIRTUAL_THREEFIRST_TEXTURE");
                if (!string.IsNullOrEmpty(s_strVirtualThreeFirstTex))
                    s_VirtualThreeFirstTex = Resources.Load<Texture2D>(s_strVirtualThreeFirstTex);
                return s_VirtualThreeFirstTex;
            }
        }

        //纭涓涓潗骞抽潰涓嶅悓Wall銆佸厜..
        //Normal 
        static string s_strNormalThreeSecondTex = null;
        static Texture2D s_NormalThreeSecondTex = null;
        /// <summary>
        /// Normal texture of the SECOND set. A new variant needs its own string field, texture
        /// field and getter, and the getter checks them in this same order so that the cached
        /// texture short-circuits the config read.
        /// </summary>
        public static Texture2D NORMAL_THREESECOND_TEXTURE
        {
            get
            {
                if (s_NormalThreeSecondTex != null)
                    return s_NormalThreeSecondTex;
                if (string.IsNullOrEmpty(s_strNormalThreeSecondTex))
                    s_strNormalThreeSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_THREESECOND_TEXTURE");
                if(!string.IsNullOrEmpty(s_strNormalThreeSecondTex))
                    s_NormalThreeSecondTex = Resources.Load<Texture2D>(s_strNormalThreeSecondTex);
                return s_NormalThreeSecondTex;
            }
        }
        //Hover
        static string s_strHoverThreeSecondTex = null;
        static Texture2D s_HoverThreeSecondTex = null;
        /// <summary>
        /// Hover texture of the SECOND set. It uses the same cache-then-path-then-load order as the
        /// Normal getter above.
        /// </summary>
        public static Texture2D HOVER_THREESECOND_TEXTURE
        {
            get
            {
                if (s_HoverThreeSecondTex != null)
                    return s_HoverThreeSecondTex;
                if (string.IsNullOrEmpty(s_strHoverThreeSecondTex))
                    s_strHoverThreeSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_THREESECOND_TEXTURE");
                if(!string.IsNullOrEmpty(s_strHoverThreeSecondTex))
                    s_HoverThreeSecondTex = Resources.Load<Texture2D>(s_strHoverThreeSecondTex);
                return s_HoverThreeSecondTex;
            }
        }
        //Error
        static string s_strErrorThreeSecondTex = null;
        static Texture2D s_ErrorThreeSecondTex = null;
        /// <summary>
        /// Error texture of the SECOND set. A null return means either config had no path or
        /// Resources.Load found no Texture2D at it.
        /// </summary>
        public static Texture2D ERROR_THREESECOND_TEXTURE
        {
            get
            {
                if (s_ErrorThreeSecondTex != null)
                    return s_ErrorThreeSecondTex;
                if (string.IsNullOrEmpty(s_strErrorThreeSecondTex))
                    s_strErrorThreeSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_THREESECOND_TEXTURE");
                if (!string.IsNullOrEmpty(s_strErrorThreeSecondTex))
                    s_ErrorThreeSecondTex = Resources.Load<Texture2D>(s_strErrorThreeSecondTex);
                return s_ErrorThreeSecondTex;
            }
        }
        //铏氭嫙
        static string s_strVirtualThreeSecondTex = null;
        static Texture2D s_VirtualThreeSecondTex = null;
        /// <summary>
        /// Virtual texture of the SECOND set. It completes the four variants for this position.
        /// </summary>
        public static Texture2D VIRTUAL_THREESECOND_TEXTURE
        {
            get
            {
                if (s_VirtualThreeSecondTex != null)
                    return s_VirtualThreeSecondTex;
                if (string.IsNullOrEmpty(s_strVirtualThreeSecondTex))
                    s_strVirtualThreeSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "VIRTUAL_THREESECOND_TEXTURE");
                if (!string.IsNullOrEmpty(s_strVirtualThreeSecondTex))
                    s_VirtualThreeSecondTex = Resources.Load<Texture2D>(s_strVirtualThreeSecondTex);
                return s_VirtualThreeSecondTex;
            }
        }


        //Normal, 
        static string s_strNormalThreeThirdTex = null;
        static Texture2D s_NormalThreeThirdTex = null;
        /// <summary>
        /// Normal texture of the THIRD set. The path string and the texture are cached
        /// independently here as well.
        /// </summary>
        public static Texture2D NORMAL_THREETHIRD_TEXTURE
        {
            get
            {
                if (s_NormalThreeThirdTex != null)
                    return s_NormalThreeThirdTex;
                if (string.IsNullOrEmpty(s_strNormalThreeThirdTex))
                    s_strNormalThreeThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_THREETHIRD_TEXTURE");
                if (!string.IsNullOrEmpty(s_strNormalThreeThirdTex))
                    s_NormalThreeThirdTex = Resources.Load<Texture2D>(s_strNormalThreeThirdTex);
                return s_NormalThreeThirdTex;
            }
        }
        //Hover
        static string s_strHoverThreeThirdTex = null;
        static Texture2D s_HoverThreeThirdTex = null;
        /// <summary>
        /// Hover texture of the THIRD set, looked up under HOVER_THREETHIRD_TEXTURE.
        /// </summary>
        public static Texture2D HOVER_THREETHIRD_TEXTURE
        {
            get
            {
                if (s_HoverThreeThirdTex != null)
                    return s_HoverThreeThirdTex;
                if (string.IsNullOrEmpty(s_strHoverThreeThirdTex))
                    s_strHoverThreeThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_THREETHIRD_TEXTURE");
                if (!string.IsNullOrEmpty(s_strHoverThreeThirdTex))
                    s_HoverThreeThirdTex = Resources.Load<Texture2D>(s_strHoverThreeThirdTex);
                return s_HoverThreeThirdTex;
            }
        }
        //error
        static string s_strErrorThreeThirdTex = null;
        static Texture2D s_ErrorThreeThirdTex = null;
        /// <summary>
        /// Error texture of the THIRD set. It is re-fetched from config only while its path is
        /// still null or empty.
        /// </summary>
        public static Texture2D ERROR_THREETHIRD_TEXTURE
        {
            get
            {
                if (s_ErrorThreeThirdTex != null)
                    return s_ErrorThreeThirdTex;
                if (string.IsNullOrEmpty(s_strErrorThreeThirdTex))
                    s_strErrorThreeThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_THREETHIRD_TEXTURE");
                if (!string.IsNullOrEmpty(s_strErrorThreeThirdTex))
                    s_ErrorThreeThirdTex = Resources.Load<Texture2D>(s_strErrorThreeThirdTex);
                return s_ErrorThreeThirdTex;
            }
        }
        //铏氭嫙
        static string s_strVirtualThreeThirdTex = null;
        static Texture2D s_VirtualThreeThirdTex = null;
        /// <summary>
        /// Virtual texture of the THIRD set. Like the others, it returns whatever is cached,
        /// including a null left by a failed load.
        /// </summary>
        public static Texture2D VIRTUAL_THREETHIRD_TEXTURE
        {
            get
            {
                if (s_VirtualThreeThirdTex != null)
                    return s_VirtualThreeThirdTex;
                if (string.IsNullOrEmpty(s_strVirtualThreeThirdTex))
                    s_strVirtualThreeThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "VIRTUAL_THREETHIRD_TEXTURE");
                if (!string.IsNullOrEmpty(s_strVirtualThreeThirdTex))
                    s_VirtualThreeThirdTex = Resources.Load<Texture2D>(s_strVirtualThreeThirdTex);
                return s_VirtualThreeThirdTex;
            }
        }
        //鍥涗釜浣嶇疆 
        //Normal
        static string s_strNormalThreeFourthTex = null;
        static Texture2D s_NormalThreeFourthTex = null;
        /// <summary>
        /// Normal texture of the FOURTH set, the last group of four variants.
        /// </summary>
        public static Texture2D NORMAL_THREEFOURTH_TEXTURE
        {
            get
            {
                if (s_NormalThreeFourthTex != null)
                    return s_NormalThreeFourthTex;
                if (string.IsNullOrEmpty(s_strNormalThreeFourthTex))
                    s_strNormalThreeFourthTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_THREEFOURTH_TEXTURE");
                if (!string.IsNullOrEmpty(s_strNormalThreeFourthTex))
                    s_NormalThreeFourthTex = Resources.Load<Texture2D>(s_strNormalThreeFourthTex);
                return s_NormalThreeFourthTex;
            }
        }
        //Hover
        static string s_strHoverThreeFourthTex = null;
        static Texture2D s_HoverThreeFourthTex = null;
        /// <summary>
        /// Hover texture of the FOURTH set, cached separately from the Normal and Error variants.
        /// </summary>
        public static Texture2D HOVER_THREEFOURTH_TEXTURE
        {
            get
            {
                if (s_HoverThreeFourthTex != null)
                    return s_HoverThreeFourthTex;
                if (string.IsNullOrEmpty(s_strHoverThreeFourthTex))
                    s_strHoverThreeFourthTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_THREEFOURTH_TEXTURE");
                if (!string.IsNullOrEmpty(s_strHoverThreeFourthTex))
                    s_HoverThreeFourthTex = Resources.Load<Texture2D>(s_strHoverThreeFourthTex);
                return s_HoverThreeFourthTex;
            }
        }
        //error
        static string s_strErrorThreeFourthTex = null;
        static Texture2D s_ErrorThreeFourthTex = null;
        /// <summary>
        /// Error texture of the FOURTH set. It has the same null behaviour when config has no path
        /// or the asset is missing.
        /// </summary>
        public static Texture2D ERROR_THREEFOURTH_TEXTURE
        {
            get
            {
                if (s_ErrorThreeFourthTex != null)
                    return s_ErrorThreeFourthTex;
                if (string.IsNullOrEmpty(s_strErrorThreeFourthTex))
                    s_strErrorThreeFourthTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_THREEFOURTH_TEXTURE");
                if (!string.IsNullOrEmpty(s_strErrorThreeFourthTex))
                    s_ErrorThreeFourthTex = Resources.Load<Texture2D>(s_strErrorThreeFourthTex);
                return s_ErrorThreeFourthTex;
            }
        }
        //铏氭嫙
        static string s_strVirtualThreeFourthTex = null;
        static Texture2D s_VirtualThreeFourthTex = null;
        /// <summary>
        /// Last texture getter. None of these getters ever clears its field, so a loaded Texture2D
        /// stays referenced by its static field for the life of the process.
        /// </summary>
        public static Texture2D VIRTUAL_THREEFOURTH_TEXTURE
        {
            get
            {
                if (s_VirtualThreeFourthTex != null)
                    return s_VirtualThreeFourthTex;
                if (string.IsNullOrEmpty(s_strVirtualThreeFourthTex))
                    s_strVirtualThreeFourthTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "VIRTUAL_THREEFOURTH_TEXTURE");
                if (!string.IsNullOrEmpty(s_strVirtualThreeFourthTex))
                    s_VirtualThreeFourthTex = Resources.Load<Texture2D>(s_strVirtualThreeFourthTex);
                return s_VirtualThreeFourthTex;
            }
        }

        #endregion

        #region 璞℃暟鎹繚瀛樼洰褰?
        /// <summary>
        /// -1 marks "not read yet". Any negative value makes the getter go back to config, so the
        /// field is never returned as cached while it is below zero.
        /// </summary>
        static float s_fMin_Windoor_Width = -1.0f;
        /// <summary>
        /// Reads MIN_WINDOOR_WIDTH once and caches it. The &amp;&amp; short-circuits: config is
        /// consulted only while the cached value is negative, and the error branch runs only when
        /// that read reports failure.
        /// </summary>
        public static float MIN_WINDOOR_WIDTH
        {
            get
            {
                // GetFloatValue writes straight into the cache field through out. Example: on the
                // first call the field is -1; the read succeeds with 0.8, so the field becomes 0.8
                // and is returned. On the second call 0.8 is not below zero, so config is skipped.
                // A configured 0 is cached too, because 0 is not below zero.
                if (s_fMin_Windoor_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_WINDOOR_WIDTH", out s_fMin_Windoor_Width))
                {
                    // Logged on every failing access, because the reset below leaves the field
                    // negative and the next call tries the read again.
                    Debug.LogError("[DefaultProperty.MIN_WINDOOR_WIDTH] failed to get value.");
                    // Restores the marker, because the out argument has already overwritten the
                    // field with whatever the failed read assigned. Without this, the getter could
                    // return that value and, if it were non-negative, keep it as cached for good.
                    s_fMin_Windoor_Width = -1.0f;
                }
                // Returns -1 after a failure. A negative number is also returned, with no log,
                // when config itself holds a negative value. That value never passes the cache
                // check, so it is read again on every access.
                return s_fMin_Windoor_Width;
            }
        }

        /// <summary>
        /// Same pattern as MIN_WINDOOR_WIDTH. Nothing here checks that MAX_WINDOOR_WIDTH is at
        /// least MIN_WINDOOR_WIDTH; each is read and cached on its own.
        /// </summary>
        static float s_fMax_Windoor_Width = -1.0f;
        public static float MAX_WINDOOR_WIDTH
        {
            get
            {
                if (s_fMax_Windoor_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MAX_WINDOOR_WIDTH", out s_fMax_Windoor_Width))
                {
                    Debug.LogError("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value.");
                    s_fMax_Windoor_Width = -1.0f;
                }
                return s_fMax_Windoor_Width;
            }
        }

        /// <summary>
        /// MIN_RAIL_WIDTH is read the same way. On failure it returns -1 and logs an error on each
        /// access until a read succeeds.
        /// </summary>
        static float s_fMin_Rail_Width = -1.0f;
        public static float MIN_RAIL_WIDTH
        {
            get
            {
                if (s_fMin_Rail_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_RAIL_WIDTH", out s_fMin_Rail_Width))
                {
                    Debug.LogError("[DefaultProperty.MIN_RAIL_WIDTH] failed to get value.");
                    s_fMin_Rail_Width = -1.0f;
                }
                return s_fMin_Rail_Width;
            }
        }

        /// <summary>
        /// RAIL_PROP_HEIGHT follows the same sentinel scheme, so a value of exactly 0 in config is
        /// accepted and cached.
        /// </summary>
        static float s_fRail_Prop_Height = -1.0f;
        public static float RAIL_PROP_HEIGHT
        {
            get
            {
                if (s_fRail_Prop_Height < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "RAIL_PROP_HEIGHT", out s_fRail_Prop_Height))
                {
                    Debug.LogError("[DefaultProperty.RAIL_PROP_HEIGHT] failed to get value.");
                    s_fRail_Prop_Height = -1.0f;
                }
                return s_fRail_Prop_Height;
            }
        }

        /// <summary>
        /// RAIL_BODY_WIDTH is read and cached independently of the other rail settings, so one can
        /// fail while the others succeed.
        /// </summary>
        static float s_fRail_Body_Width = -1.0f;
        public static float RAIL_BODY_WIDTH
        {
            get
            {
                if (s_fRail_Body_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "RAIL_BODY_WIDTH", out s_fRail_Body_Width))
                {
                    Debug.LogError("[DefaultProperty.RAIL_BODY_WIDTH] failed to get value.");
                    s_fRail_Body_Width = -1.0f;
                }
                return s_fRail_Body_Width;
            }
        }

        /// <summary>
        /// RAIL_ADDDELTA_X follows the rule that negative means missing, so a negative offset in
        /// config is never cached and is read again on each access.
        /// </summary>
        static float s_fRail_AddDelta_X = -1.0f;
        public static float RAIL_ADDDELTA_X
        {
            get
            {
                if (s_fRail_AddDelta_X < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "RAIL_ADDDELTA_X", out s_fRail_AddDelta_X))
                {
                    Debug.LogError("[DefaultProperty.RAIL_ADDDELTA_X] failed to get value.");
                    s_fRail_AddDelta_X = -1.0f;
                }
                return s_fRail_AddDelta_X;
            }
        }

        /// <summary>
        /// The linear, spiral, U-style and L-style limits below come in length/width pairs. Each
        /// member of a pair is read and cached separately.
        /// </summary>
        static float s_fMin_Linear_Length = -1.0f;
        public static float MIN_LINEAR_LENGTH
        {
            get
            {
                if (s_fMin_Linear_Length < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_LINEAR_LENGTH", out s_fMin_Linear_Length))
                {
                    Debug.LogError("[DefaultProperty.MIN_LINEAR_LENGTH] failed to get value.");
                    s_fMin_Linear_Length = -1.0f;
                }
                return s_fMin_Linear_Length;
            }
        }

        /// <summary>
        /// MIN_LINEAR_WIDTH. A failed read here does not affect MIN_LINEAR_LENGTH, which keeps its
        /// own cache.
        /// </summary>
        static float s_fMin_Linear_Width = -1.0f;
        public static float MIN_LINEAR_WIDTH
        {
            get
            {
                if (s_fMin_Linear_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_LINEAR_WIDTH", out s_fMin_Linear_Width))
                {
                    Debug.LogError("[DefaultProperty.MIN_LINEAR_WIDTH] failed to get value.");
                    s_fMin_Linear_Width = -1.0f;
                }
                return s_fMin_Linear_Width;
            }
        }

        /// <summary>
        /// MIN_SPIRAL_LENGTH uses the same read, log and reset steps as the other float getters.
        /// </summary>
        static float s_fMin_Spiral_Length = -1.0f;
        public static float MIN_SPIRAL_LENGTH
        {
            get
            {
                if (s_fMin_Spiral_Length < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_SPIRAL_LENGTH", out s_fMin_Spiral_Length))
                {
                    Debug.LogError("[DefaultProperty.MIN_SPIRAL_LENGTH] failed to get value.");
                    s_fMin_Spiral_Length = -1.0f;
                }
                return s_fMin_Spiral_Length;
            }
        }

        /// <summary>
        /// MIN_SPIRAL_WIDTH. It returns -1 when config lacks the value, so comparisons against it
        /// must allow for that.
        /// </summary>
        static float s_fMin_Spiral_Width = -1.0f;
        public static float MIN_SPIRAL_WIDTH
        {
            get
            {
                if (s_fMin_Spiral_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_SPIRAL_WIDTH", out s_fMin_Spiral_Width))
                {
                    Debug.LogError("[DefaultProperty.MIN_SPIRAL_WIDTH] failed to get value.");
                    s_fMin_Spiral_Width = -1.0f;
                }
                return s_fMin_Spiral_Width;
            }
        }

        /// <summary>
        /// MIN_USTYLE_LENGTH, read under its own key and cached once it is non-negative.
        /// </summary>
        static float s_fMin_UStyle_Length = -1.0f;
        public static float MIN_USTYLE_LENGTH
        {
            get
            {
                if (s_fMin_UStyle_Length < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_USTYLE_LENGTH", out s_fMin_UStyle_Length))
                {
                    Debug.LogError("[DefaultProperty.MIN_USTYLE_LENGTH] failed to get value.");
                    s_fMin_UStyle_Length = -1.0f;
                }
                return s_fMin_UStyle_Length;
            }
        }

        /// <summary>
        /// MIN_USTYLE_WIDTH follows the same short-circuit: no config call once a non-negative
        /// value is cached.
        /// </summary>
        static float s_fMin_UStyle_Width = -1.0f;
        public static float MIN_USTYLE_WIDTH
        {
            get
            {
                if (s_fMin_UStyle_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_USTYLE_WIDTH", out s_fMin_UStyle_Width))
                {
                    Debug.LogError("[DefaultProperty.MIN_USTYLE_WIDTH] failed to get value.");
                    s_fMin_UStyle_Width = -1.0f;
                }
                return s_fMin_UStyle_Width;
            }
        }

        /// <summary>
        /// MIN_LSTYLE_LENGTH is paired with MIN_LSTYLE_WIDTH below, and the two are cached
        /// independently.
        /// </summary>
        static float s_fMin_LStyle_Length = -1.0f;
        public static float MIN_LSTYLE_LENGTH
        {
            get
            {
                if (s_fMin_LStyle_Length < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_LSTYLE_LENGTH", out s_fMin_LStyle_Length))
                {
                    Debug.LogError("[DefaultProperty.MIN_LSTYLE_LENGTH] failed to get value.");
                    s_fMin_LStyle_Length = -1.0f;
                }
                return s_fMin_LStyle_Length;
            }
        }

        /// <summary>
        /// MIN_LSTYLE_WIDTH behaves the same as its length counterpart on failure.
        /// </summary>
        static float s_fMin_LStyle_Width = -1.0f;
        public static float MIN_LSTYLE_WIDTH
        {
            get
            {
                if (s_fMin_LStyle_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_LSTYLE_WIDTH", out s_fMin_LStyle_Width))
                {
                    Debug.LogError("[DefaultProperty.MIN_LSTYLE_WIDTH] failed to get value.");
                    s_fMin_LStyle_Width = -1.0f;
                }
                return s_fMin_LStyle_Width;
            }
        }

        /// <summary>
        /// Last float setting. It uses the same read, log and reset steps as the others.
        /// </summary>
        static float s_fMin_Step_Width = -1.0f;
        public static float MIN_STEP_WIDTH
        {
            get
            {
                if (s_fMin_Step_Width < 0.0f && !ConfigFileMgr.Instance().GetFloatValue("DefaultProperty", "DefaultProperty",
                    "MIN_STEP_WIDTH", out s_fMin_Step_Width))
                {
                    Debug.LogError("[DefaultProperty.MIN_STEP_WIDTH] failed to get value.");
                    s_fMin_Step_Width = -1.0f;
                }
                return s_fMin_Step_Width;
            }
        }

        /// <summary>
        /// Unlike the texture path fields, this one is tested only against null, so an empty string
        /// from config is cached and returned as it is.
        /// </summary>
        static string s_strSingle_Door_Path = null;
        /// <summary>
        /// Returns the configured path string without loading anything; turning it into an asset is
        /// left to the caller.
        /// </summary>
        public static string SINGLE_DOOR_PATH
        {
            get
            {
                // If the lookup gives null, the field stays null and config is asked again on the
                // next access. No error is logged here, unlike the float getters.
                if (s_strSingle_Door_Path == null)
                    s_strSingle_Door_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "SINGLE_DOOR_PATH");
                return s_strSingle_Door_Path;
            }
        }

        /// <summary>
        /// DOUBLE_DOOR_PATH follows the same null-only caching as SINGLE_DOOR_PATH.
        /// </summary>
        static string s_strDouble_Door_Path = null;
        public static string DOUBLE_DOOR_PATH
        {
            get
            {
                if (s_strDouble_Door_Path == null)
                    s_strDouble_Door_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "DOUBLE_DOOR_PATH");
                return s_strDouble_Door_Path;
            }
        }

        /// <summary>
        /// MOVE_DOOR_PATH is read under its own key, separate from MOVE_DOOR_PATH0 below.
        /// </summary>
        static string s_strMove_Door_Path = null;
        public static string MOVE_DOOR_PATH
        {
            get
            {
                if (s_strMove_Door_Path == null)
                    s_strMove_Door_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "MOVE_DOOR_PATH");
                return s_strMove_Door_Path;
            }
        }

        /// <summary>
        /// MOVE_DOOR_PATH0 has its own key and cache, independent of MOVE_DOOR_PATH. Writing
        /// private here gives the same access the other fields get by default.
        /// </summary>
        private static string s_strMove_Door_Path0 = null;
        public static string MOVE_DOOR_PATH0
        {
            get
            {
                if (s_strMove_Door_Path0 == null)
                    s_strMove_Door_Path0 = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "MOVE_DOOR_PATH0");
                return s_strMove_Door_Path0;
            }
        }
        /// <summary>
        /// WINDOW_PATH. Once a non-null string is cached, changes in config are no longer seen.
        /// </summary>
        static string s_strWindow_Path = null;
        public static string WINDOW_PATH
        {
            get
            {
                if (s_strWindow_Path == null)
                    s_strWindow_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "WINDOW_PATH");
                return s_strWindow_Path;
            }
        }

        /// <summary>
        /// BAY_WINDOW_PATH is cached separately from BAY_WINDOW_PATH0.
        /// </summary>
        static string s_strBay_window_Path = null;
        public static string BAY_WINDOW_PATH
        {
            get
            {
                if (s_strBay_window_Path == null)
                    s_strBay_window_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "BAY_WINDOW_PATH");
                return s_strBay_window_Path;
            }
        }

        /// <summary>
        /// BAY_WINDOW_PATH0 is read under its own key, so the two bay-window paths can hold
        /// different values.
        /// </summary>
        static string s_strBay_Window_Path0 = null;
        public static string BAY_WINDOW_PATH0
        {
            get
            {
                if (s_strBay_Window_Path0 == null)
                    s_strBay_Window_Path0 = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "BAY_WINDOW_PATH0");
                return s_strBay_Window_Path0;
            }
        }
        /// <summary>
        /// FRENCH_WINDOW_PATH uses the same lazy null check.
        /// </summary>
        static string s_strFrench_Window_Path = null;
        public static string FRENCH_WINDOW_PATH
        {
            get
            {
                if (s_strFrench_Window_Path == null)
                    s_strFrench_Window_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "FRENCH_WINDOW_PATH");
                return s_strFrench_Window_Path;
            }
        }

        /// <summary>
        /// PILLAR_PATH is returned without validation; an empty string reaches the caller
        /// unchanged.
        /// </summary>
        static string s_strPillar_Path = null;
        public static string PILLAR_PATH
        {
            get
            {
                if (s_strPillar_Path == null)
                    s_strPillar_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "PILLAR_PATH");
                return s_strPillar_Path;
            }
        }

        /// <summary>
        /// SKIRTINGLINE_PATH follows the same lazy lookup.
        /// </summary>
        static string s_strSkirtingline_Path = null;
        public static string SKIRTINGLINE_PATH
        {
            get
            {
                if (s_strSkirtingline_Path == null)
                    s_strSkirtingline_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "SKIRTINGLINE_PATH");
                return s_strSkirtingline_Path;
            }
        }

        /// <summary>
        /// The field name is spelled differently from the property and the key, CEILINGLINE_PATH.
        /// Only the key string decides which config entry is read.
        /// </summary>
        static string s_strCeilngLine_Path = null;
        public static string CEILINGLINE_PATH
        {
            get
            {
                if (s_strCeilngLine_Path == null)
                    s_strCeilngLine_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "CEILINGLINE_PATH");
                return s_strCeilngLine_Path;
            }
        }

        /// <summary>
        /// RAIL_PATH is the last path getter, with the same null-only caching as the rest.
        /// </summary>
        static string s_strRail_Path = null;
        public static string RAIL_PATH
        {
            get
            {
                if (s_strRail_Path == null)
                    s_strRail_Path = ConfigFileMgr.Instance().GetValue("DefaultProperty", "DefaultProperty", "RAIL_PATH");
                return s_strRail_Path;
            }
        }
        #endregion
    }
}
