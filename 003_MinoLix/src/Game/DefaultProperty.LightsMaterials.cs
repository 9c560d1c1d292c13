/*
 * Gives scene-building code its default wall heights, light limits and defaults, colour, materials
 * and door textures, each fetched on first use from the "DefaultProperty" section of the config
 * file held by the ConfigFileMgr singleton. Float values use a negative field as a "not loaded
 * yet" marker: the config is read only while the backing field is below zero, and a failed read
 * logs an error and stores -1. Assets go through two steps: the resource path is read from config
 * and kept, and then the asset is loaded with Resources.Load. Both the path and the loaded asset
 * stay in static fields. The light colour is the exception and is re-read from config on every
 * access. The backing fields live in another part of this partial class, so all parts share the
 * same cache.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Game
{
    public static partial class DefaultProperty
	{
        /// <summary>
        /// Worked case: the field is -1 and config holds 2.4, so the lookup runs, writes 2.4
        /// through the out argument and returns 2.4. The next call sees 2.4 is not below zero and
        /// skips the config. A field must hold a negative value before first use, or the config is
        /// never consulted.
        /// </summary>
        public static float MIN_WALL_HEIGHT
        {
            get
            {
                // The && short-circuits, so GetFloatValue runs only while the cached field is
                // negative. The out argument writes straight into the static field, so a
                // successful read caches the value with no further assignment.
                if (s_fMin_Wall_Height < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_WALL_HEIGHT", out s_fMin_Wall_Height))
                {
                    Debug.LogError("[DefaultProperty.MIN_WALL_HEIGHT] failed to get value.");
                    // Whatever the failed call wrote through out is overwritten with -1. Because
                    // -1 is still below zero, every later access repeats the lookup and logs the
                    // error again rather than caching the failure.
                    s_fMin_Wall_Height = -1.0f;
                }
                // Callers can receive -1 here after a failed read. A stored negative value from a
                // successful read is also returned, but it is re-queried on each access because it
                // never passes the cache test.
                return s_fMin_Wall_Height;
            }
        }

        /// <summary>
        /// Same lazy pattern as MIN_WALL_HEIGHT, with its own key and field. Nothing here relates
        /// this value to the minimum height, so any ordering between the two depends entirely on
        /// the config contents.
        /// </summary>
        public static float SPECIAL_WALL_HEIGHT
        {
            get
            {
                if (s_fSpecial_Wall_Height < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "SPECIAL_WALL_HEIGHT", out s_fSpecial_Wall_Height))
                {
                    Debug.LogError("[DefaultProperty.SPECIAL_WALL_HEIGHT] failed to get value.");
                    s_fSpecial_Wall_Height = -1.0f;
				}
				return s_fSpecial_Wall_Height;
			}
		}

        /// <summary>
        /// The key string passed to GetFloatValue must match the config entry exactly. A key that
        /// is absent gives the -1 result and an error log on every access.
        /// </summary>
        public static float DEFAULT_POINT_LIGHT_RANGE
        {
            get
            {
				if (s_fDefault_Point_Light_Range < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_POINT_LIGHT_RANGE", out s_fDefault_Point_Light_Range))
				{
					Debug.LogError("[DefaultProperty.DEFAULT_POINT_LIGHT_RANGE] failed to get value.");
					s_fDefault_Point_Light_Range = -1.0f;
				}
				return s_fDefault_Point_Light_Range;
			}
		}
		/// <summary>
		/// Spot and point ranges are cached in separate fields. Loading one has no effect on the
		/// other, and each may fail independently.
		/// </summary>
		public static float DEFAULT_SPOT_LIGHT_RANGE
		{
			get
			{
				if (s_fDefault_Spot_Light_Range < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_SPOT_LIGHT_RANGE", out s_fDefault_Spot_Light_Range))
				{
					Debug.LogError("[DefaultProperty.DEFAULT_SPOT_LIGHT_RANGE] failed to get value.");
					s_fDefault_Spot_Light_Range = -1.0f;
				}
				return s_fDefault_Spot_Light_Range;
			}
		}
        /// <summary>
        /// Lower bound for light range, read lazily like the others. This code does not compare it
        /// with MAX_LIGHT_RANGE, so a reversed pair in config is returned as read.
        /// </summary>
        public static float MIN_LIGHT_RANGE
        {
            get
            {
                if (s_fMin_Light_Range < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_RANGE", out s_fMin_Light_Range))
                {
                    Debug.LogError("[DefaultProperty.MIN_LIGHT_RANGE] failed to get value.");
                    s_fMin_Light_Range = -1.0f;
                }
                return s_fMin_Light_Range;
            }
        }
        /// <summary>
        /// Upper bound partnered with MIN_LIGHT_RANGE. A failed read returns -1, which would fall
        /// below any valid minimum, so a caller clamping with it needs to check for a negative
        /// value first.
        /// </summary>
        public static float MAX_LIGHT_RANGE
        {
            get
            {
                if (s_fMax_Light_Range < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_RANGE", out s_fMax_Light_Range))
                {
                    Debug.LogError("[DefaultProperty.MAX_LIGHT_RANGE] failed to get value.");
                    s_fMax_Light_Range = -1.0f;
                }
                return s_fMax_Light_Range;
            }
        }
		/// <summary>
		/// Default intensity for point lights. A config value of exactly 0 is cached and returned,
		/// because the retry test is strictly below zero.
		/// </summary>
		public static float DEFAULT_POINT_LIGHT_INTENSITY
		{
			get
			{
				if (s_fDefault_Point_Light_Intensity < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_POINT_LIGHT_INTENSITY", out s_fDefault_Point_Light_Intensity))
				{
					Debug.LogError("[DefaultProperty.DEFAULT_POINT_LIGHT_INTENSITY] failed to get value.");
					s_fDefault_Point_Light_Intensity = -1.0f;
				}
				return s_fDefault_Point_Light_Intensity;
			}
		}
		
		/// <summary>
		/// Spot light intensity default. Its lookup and failure handling mirror the point light
		/// version but use their own key and field.
		/// </summary>
		public static float DEFAULT_SPOT_LIGHT_INTENSITY
		{
			get
			{
				if (s_fDefault_Spot_Light_Intensity < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_SPOT_LIGHT_INTENSITY", out s_fDefault_Spot_Light_Intensity))
				{
					Debug.LogError("[DefaultProperty.DEFAULT_SPOT_LIGHT_INTENSITY] failed to get value.");
					s_fDefault_Spot_Light_Intensity = -1.0f;
				}
				return s_fDefault_Spot_Light_Intensity;
			}
		}
		
		/// <summary>
		/// Area light intensity default. Like every float here, a failure yields -1 rather than an
		/// exception.
		/// </summary>
		public static float DEFAULT_AREA_LIGHT_INTENSITY
		{
			get
			{
				if (s_fDefault_Area_Light_Intensity < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_AREA_LIGHT_INTENSITY", out s_fDefault_Area_Light_Intensity))
				{
					Debug.LogError("[DefaultProperty.DEFAULT_AREA_LIGHT_INTENSITY] failed to get value.");
					s_fDefault_Area_Light_Intensity = -1.0f;
				}
				return s_fDefault_Area_Light_Intensity;
			}
		}
        /// <summary>
        /// Lower intensity limit. It is loaded independently of the three per-type intensity
        /// defaults, which are not checked against it.
        /// </summary>
        public static float MIN_LIGHT_INTENSITY
        {
            get
            {
                if (s_fMin_Light_Intensity < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_INTENSITY", out s_fMin_Light_Intensity))
                {
                    Debug.LogError("[DefaultProperty.MIN_LIGHT_INTENSITY] failed to get value.");
                    s_fMin_Light_Intensity = -1.0f;
                }
                return s_fMin_Light_Intensity;
            }
        }
        /// <summary>
        /// Upper intensity limit, read with the same negative-means-unloaded rule as
        /// MIN_LIGHT_INTENSITY.
        /// </summary>
        public static float MAX_LIGHT_INTENSITY
        {
            get
            {
                if (s_fMax_Light_Intensity < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_INTENSITY", out s_fMax_Light_Intensity))
                {
                    Debug.LogError("[DefaultProperty.MAX_LIGHT_INTENSITY] failed to get value.");
                    s_fMax_Light_Intensity = -1.0f;
                }
                return s_fMax_Light_Intensity;
            }
        }
		/// <summary>
		/// Default spot angle. The property name, config key and backing field name differ in
		/// spelling, and each must stay as written because the key string is what the config lookup
		/// matches.
		/// </summary>
		public static float DEFAULT_SPOT_LIGHT_SPOTANGLE
		{
			get
			{
				if (s_fDefault_Spot_Light_SportAngle < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_SPOT_LIGHT_SPOTANGLE", out s_fDefault_Spot_Light_SportAngle))
				{
					Debug.LogError("[DefaultProperty.DEFAULT_SPOT_LIGHT_SPOTANGLE] failed to get value.");
					s_fDefault_Spot_Light_SportAngle = -1.0f;
				}
				return s_fDefault_Spot_Light_SportAngle;
			}
		}
        /// <summary>
        /// Minimum spot angle, cached after the first successful read that gives zero or more.
        /// </summary>
        public static float MIN_LIGHT_SPOTANGLE
        {
            get
            {
                if (s_fMin_Light_SpotAngle < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_SPOTANGLE", out s_fMin_Light_SpotAngle))
                {
                    Debug.LogError("[DefaultProperty.MIN_LIGHT_SPOTANGLE] failed to get value.");
                    s_fMin_Light_SpotAngle = -1.0f;
                }
                return s_fMin_Light_SpotAngle;
            }
        }
        /// <summary>
        /// Maximum spot angle. Its pairing with MIN_LIGHT_SPOTANGLE is not validated here.
        /// </summary>
        public static float MAX_LIGHT_SPOTANGLE
        {
            get
            {
                if (s_fMax_Light_SpotAngle < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_SPOTANGLE", out s_fMax_Light_SpotAngle))
                {
                    Debug.LogError("[DefaultProperty.MAX_LIGHT_SPOTANGLE] failed to get value.");
                    s_fMax_Light_SpotAngle = -1.0f;
                }
                return s_fMax_Light_SpotAngle;
            }
        }
		/// <summary>
		/// The config key is the property name spelled exactly as declared. Renaming the property
		/// without changing the string keeps the lookup working, but changing the string requires a
		/// matching config entry.
		/// </summary>
		public static float DEFAUTL_AREA_LIGHT_WIDTH
		{
			get
			{
				if (s_fDefault_Area_Light_Width < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAUTL_AREA_LIGHT_WIDTH", out s_fDefault_Area_Light_Width))
				{
					Debug.LogError("[DefaultProperty.DEFAUTL_AREA_LIGHT_WIDTH] failed to get value.");
					s_fDefault_Area_Light_Width = -1.0f;
				}
				return s_fDefault_Area_Light_Width;
			}
		}
        /// <summary>
        /// Width lower bound for lights, loaded lazily with its own field and key.
        /// </summary>
        public static float MIN_LIGHT_WIDTH
        {
            get
            {
                if (s_fMin_Light_Width < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_WIDTH", out s_fMin_Light_Width))
                {
                    Debug.LogError("[DefaultProperty.MIN_LIGHT_WIDTH] failed to get value.");
                    s_fMin_Light_Width = -1.0f;
                }
                return s_fMin_Light_Width;
            }
        }
        /// <summary>
        /// Width upper bound. A failed read gives -1, as with the other limits.
        /// </summary>
        public static float MAX_LIGHT_WIDTH
        {
            get
            {
                if (s_fMax_Light_Width < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_WIDTH", out s_fMax_Light_Width))
                {
                    Debug.LogError("[DefaultProperty.MAX_LIGHT_WIDTH] failed to get value.");
                    s_fMax_Light_Width = -1.0f;
                }
                return s_fMax_Light_Width;
            }
        }
		/// <summary>
		/// Default area light height. As with the width, the key string must match the config
		/// exactly as spelled here.
		/// </summary>
		public static float DEFAUTL_AREA_LIGHT_HEITH
		{
			get
			{
				if (s_fDefault_Area_Light_Heith < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAUTL_AREA_LIGHT_HEITH", out s_fDefault_Area_Light_Heith))
				{
					Debug.LogError("[DefaultProperty.DEFAUTL_AREA_LIGHT_HEITH] failed to get value.");
					s_fDefault_Area_Light_Heith = -1.0f;
				}
				return s_fDefault_Area_Light_Heith;
			}
		}
        /// <summary>
        /// Height lower bound for lights. It is separate from the wall height values near the top
        /// of this file.
        /// </summary>
        public static float MIN_LIGHT_HEIGHT
        {
            get
            {
                if (s_fMin_Light_Height < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_HEIGHT", out s_fMin_Light_Height))
                {
                    Debug.LogError("[DefaultProperty.MIN_LIGHT_HEIGHT] failed to get value.");
                    s_fMin_Light_Height = -1.0f;
                }
                return s_fMin_Light_Height;
            }
        }
        /// <summary>
        /// Height upper bound. Unchecked against MIN_LIGHT_HEIGHT.
        /// </summary>
        public static float MAX_LIGHT_HEIGHT
        {
            get
            {
                if (s_fMax_Light_Height < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_HEIGHT", out s_fMax_Light_Height))
                {
                    Debug.LogError("[DefaultProperty.MAX_LIGHT_HEIGHT] failed to get value.");
                    s_fMax_Light_Height = -1.0f;
                }
                return s_fMax_Light_Height;
            }
        }
		/// <summary>
		/// Scale factor read like the other floats. After a failed read it is -1, so any arithmetic
		/// with it should check for a negative value before use.
		/// </summary>
		public static float PIXEL_PER_METER
		{
			get
			{
				if (s_fPixel_Per_Meter < 0.0f && !TSingleton<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "PIXEL_PER_METER", out s_fPixel_Per_Meter))
				{
					Debug.LogError("[DefaultProperty.PIXEL_PER_METER] failed to get value.");
					s_fPixel_Per_Meter = -1.0f;
				}
				return s_fPixel_Per_Meter;
			}
		}
        /// <summary>
        /// Unlike the float properties, this getter has no cache check: it calls GetColor32 on
        /// every access and overwrites DefaultLightColor each time.
        /// </summary>
        public static Color32 DEFAULT_LIGHT_COLOR
        {
            get
            {
                // Because the out argument targets DefaultLightColor directly, a successful read
                // replaces any earlier value, including a previously stored fallback.
                if (!TSingleton<ConfigFileMgr>.Instance().GetColor32("DefaultProperty", "DefaultProperty", "DEFAULT_LIGHT_COLOR", out DefaultLightColor))
                {
                    Debug.LogError("[DefaultProperty.DEFAULT_LIGHT_COLOR] failed to get value.");
                    // On failure the colour falls back to opaque (250, 250, 210). The error is
                    // logged on each access while the config entry stays unreadable.
                    DefaultLightColor = new Color32(250, 250, 210, 255);//#FAFAD2
                }
                return DefaultLightColor;
            }
        }

        /// <summary>
        /// Lazy material: return the loaded asset if present, otherwise fetch its path from config
        /// once and load it from Resources.
        /// </summary>
        public static Material TRANS_MATERIAL
        {
            get
            {
                // Material is a UnityEngine.Object, whose == treats a destroyed asset as null. A
                // destroyed or never-loaded material therefore goes on to be loaded again.
                if(s_DefaultTransparentMaterial != null)
                {
                    return s_DefaultTransparentMaterial;
                }

                // The path is kept in its own field. If Resources.Load finds nothing, the next
                // access retries the load without reading the config again. An empty or missing
                // config value is re-queried each time.
                if(string.IsNullOrEmpty(s_strDefaultTransparentMaterial))
                {
                    s_strDefaultTransparentMaterial = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "TRANS_MATERIAL");
                }

                // If the config gives no path, nothing is loaded and null is returned. Callers
                // must handle a null material.
                if(!string.IsNullOrEmpty(s_strDefaultTransparentMaterial))
                {
                    // Resources.Load returns null when no asset of this type exists at the path
                    // under a Resources folder. In that case the getter returns null and retries
                    // on the next call.
                    s_DefaultTransparentMaterial = Resources.Load<Material>(s_strDefaultTransparentMaterial);
                }

                return s_DefaultTransparentMaterial;
            }
        }

        /// <summary>
        /// Same two-step path-then-load pattern as TRANS_MATERIAL, with separate fields, so the two
        /// materials load and fail independently.
        /// </summary>
        public static Material FULL_TRANS_MATERIAL
        {
            get
            {
                if(s_FullTransparentMaterial != null)
                {
                    return s_FullTransparentMaterial;
                }

                if(string.IsNullOrEmpty(s_strFullTransparentMaterial))
                {
                    s_strFullTransparentMaterial = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "FULL_TRANS_MATERIAL");
                }

                if(!string.IsNullOrEmpty(s_strFullTransparentMaterial))
                {
                    s_FullTransparentMaterial = Resources.Load<Material>(s_strFullTransparentMaterial);
                }

                return s_FullTransparentMaterial;
            }
        }

        /// <summary>
        /// Same pattern again. The one loaded Material instance is returned to every caller, so
        /// changes made to it through one caller are seen by all others.
        /// </summary>
        public static Material LIGHT_MATERIAL
        {
            get
            {
                if (s_DefaultMaterial != null)
                {
                    return s_DefaultMaterial;
                }
                
				if (string.IsNullOrEmpty(s_strDefaultMaterial))
				{
					s_strDefaultMaterial = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "LIGHT_MATERIAL");
				}

                if (!string.IsNullOrEmpty(s_strDefaultMaterial))
                {
                    s_DefaultMaterial = Resources.Load<Material>(s_strDefaultMaterial);
                }

                return s_DefaultMaterial;
            }
        }

		/// <summary>
		/// Returns an EmMaterial wrapper instead of a raw Material. After the first build, the same
		/// wrapper instance is returned to every caller.
		/// </summary>
		public static EmMaterial FLOOR_MATERIAL
		{
			get
			{
				if (s_DefaultFloorMaterial != null)
				{
					return s_DefaultFloorMaterial;
				}

				// The floor name from config is kept separately, so it is read from config only
				// until a non-empty value is obtained.
				if (string.IsNullOrEmpty(s_DefaultFloorName))
				{
					s_DefaultFloorName = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "FLOOR_MATERIAL");
				}

				if (!string.IsNullOrEmpty(s_DefaultFloorName))
				{
					// The wrapper is built whenever the name is non-empty, even if Resources.Load
					// returned null. After that, the null check above returns the wrapper rather
					// than retrying the load.
					s_DefaultFloorMaterial = new EmMaterial(Resources.Load<Material>(s_DefaultFloorName), "", s_DefaultFloorName, "None");
				}

				return s_DefaultFloorMaterial;
			}

		}

		/// <summary>
		/// Drop ceiling default, built the same way as FLOOR_MATERIAL from its own config key and
		/// fields.
		/// </summary>
		public static EmMaterial DROPCEILING_MATERIAL
		{
			get
			{
				if (s_DefaultDropCeilingMaterial != null)
				{
					return s_DefaultDropCeilingMaterial;
				}

				if (string.IsNullOrEmpty(s_DefaultDropCeilingName))
				{
					s_DefaultDropCeilingName = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "DROPCEILING_MATERIAL");
				}

				if (!string.IsNullOrEmpty(s_DefaultDropCeilingName))
				{
					s_DefaultDropCeilingMaterial = new EmMaterial(Resources.Load<Material>(s_DefaultDropCeilingName), "", s_DefaultDropCeilingName, "None");
				}

				return s_DefaultDropCeilingMaterial;
			}

		}

		/// <summary>
		/// Ceiling default. Its wrapper is built from the loaded Material plus the same fixed ""
		/// and "None" arguments as the floor.
		/// </summary>
		public static EmMaterial CEILING_MATERIAL
		{
			get
			{
				if (s_DefaultCeilingMaterial != null)
				{
					return s_DefaultCeilingMaterial;
				}

				if (string.IsNullOrEmpty(s_DefaultCeilingName))
				{
					s_DefaultCeilingName = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "CEILING_MATERIAL");
				}

				if (!string.IsNullOrEmpty(s_DefaultCeilingName))
				{
					s_DefaultCeilingMaterial = new EmMaterial(Resources.Load<Material>(s_DefaultCeilingName), "", s_DefaultCeilingName, "None");
				}

				return s_DefaultCeilingMaterial;
			}

		}

		/// <summary>
		/// Wall default. It is cached as a single shared EmMaterial instance after the name is
		/// first obtained.
		/// </summary>
		public static EmMaterial WALL_MATERIAL
		{
			get
			{
				if (s_DefaultWallMaterial != null)
				{
					return s_DefaultWallMaterial;
				}

				if (string.IsNullOrEmpty(s_DefaultWallName))
				{
					s_DefaultWallName = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "WALL_MATERIAL");
				}

				if (!string.IsNullOrEmpty(s_DefaultWallName))
				{
					s_DefaultWallMaterial = new EmMaterial(Resources.Load<Material>(s_DefaultWallName), "", s_DefaultWallName, "None");
				}

				return s_DefaultWallMaterial;
			}

		}

		/// <summary>
		/// Gap default. If the config value is missing, this returns null and re-reads the config
		/// on every access.
		/// </summary>
		public static EmMaterial GAP_MATERIAL
		{
			get
			{
				if (s_DefaultGapMaterial != null)
				{
					return s_DefaultGapMaterial;
				}

				if (string.IsNullOrEmpty(s_DefaultGapName))
				{
					s_DefaultGapName = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "GAP_MATERIAL");
				}

				if (!string.IsNullOrEmpty(s_DefaultGapName))
				{
					s_DefaultGapMaterial = new EmMaterial(Resources.Load<Material>(s_DefaultGapName), "", s_DefaultGapName, "None");
				}

				return s_DefaultGapMaterial;
			}
		}

		/// <summary>
		/// Plain Material, not an EmMaterial. Its null check therefore uses Unity's object
		/// equality, and a destroyed material is loaded again.
		/// </summary>
		public static Material DRAGUI_MATERIAL
		{
			get
			{
				if (s_DefaultDragUIMaterial != null)
				{
					return s_DefaultDragUIMaterial;
				}

                if (string.IsNullOrEmpty(s_DefaultDragUIName))
                {
                    s_DefaultDragUIName = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "DRAGUI_MATERIAL");
                }

                if (!string.IsNullOrEmpty(s_DefaultDragUIName))
                {
                    s_DefaultDragUIMaterial = Resources.Load<Material>(s_DefaultDragUIName);
                }

                return s_DefaultDragUIMaterial;
            }
        }

        /// <summary>
        /// Same path-then-load pattern. The material is null until both the config path and the
        /// Resources asset exist.
        /// </summary>
        public static Material SCREENSHOT_MATERIAL
        {
            get
            {
                if(s_ScreenShotMaterial != null)
                {
                    return s_ScreenShotMaterial;
                }

                if (string.IsNullOrEmpty(s_ScreenShotName))
                {
                    s_ScreenShotName = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SCREENSHOT_MATERIAL");
                }

                if(!string.IsNullOrEmpty(s_ScreenShotName))
                {
                    s_ScreenShotMaterial = Resources.Load<Material>(s_ScreenShotName);
                }

                return s_ScreenShotMaterial;
            } 
        }

        /// <summary>
        /// Door textures follow the material pattern with Texture2D. Each door state has its own
        /// path field and texture field, so any one state can fail to load without affecting the
        /// others.
        /// </summary>
        public static Texture2D NORMAL_SINGLE_DOOR_TEXTURE
        {
            get
            {
                if (s_NormalSingelDoorTex != null)
                {
                    return s_NormalSingelDoorTex;
                }
                
                if (string.IsNullOrEmpty(s_strNormalSingelDoorTex))
                {
                    s_strNormalSingelDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_SINGLE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalSingelDoorTex))
                {
                    s_NormalSingelDoorTex = Resources.Load<Texture2D>(s_strNormalSingelDoorTex);
                }

                return s_NormalSingelDoorTex;
            }
        }

        /// <summary>
        /// Hover texture for the single door. It is loaded on its first access and does not depend
        /// on the normal single door texture having been loaded.
        /// </summary>
        public static Texture2D HOVER_SINGLE_DOOR_TEXTURE
        {
            get
			{
                if(s_HoverSingleDoorTex != null)
                {
                    return s_HoverSingleDoorTex;
                }
                
                if (string.IsNullOrEmpty(s_strHoverSingleDoorTex))
                {
                    s_strHoverSingleDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_SINGLE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverSingleDoorTex))
                {
                    s_HoverSingleDoorTex = Resources.Load<Texture2D>(s_strHoverSingleDoorTex);
                }

                return s_HoverSingleDoorTex;
            }
        }

        /// <summary>
        /// Selected-state texture. A missing asset gives null, and the load is retried on each
        /// access using the cached path.
        /// </summary>
        public static Texture2D SELECTED_SINGLE_DOOR_TEXTURE
        {
            get
			{
                if(s_SelectedSingleDoorTex != null)
                {
					return s_SelectedSingleDoorTex;
				}
                
                if (string.IsNullOrEmpty(s_strSelectedSingleDoorTex))
                {
                    s_strSelectedSingleDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SELECTED_SINGLE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strSelectedSingleDoorTex))
                {
                    s_SelectedSingleDoorTex = Resources.Load<Texture2D>(s_strSelectedSingleDoorTex);
                }

                return s_SelectedSingleDoorTex;
            }
        }
        /// <summary>
        /// Error-state texture for single doors. Same lazy load, with null returned whenever the
        /// path or the asset is unavailable.
        /// </summary>
        public static Texture2D ERROR_SINGLE_DOOR_TEXTURE
        {
            get
			{
                if(s_ErrorSingelDoorTex != null)
                {
                    return s_ErrorSingelDoorTex;
                }
                
                if (string.IsNullOrEmpty(s_strErrorSingelDoorTex))
                {
                    s_strErrorSingelDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_SINGLE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorSingelDoorTex))
                {
                    s_ErrorSingelDoorTex = Resources.Load<Texture2D>(s_strErrorSingelDoorTex);
                }


				return s_ErrorSingelDoorTex;
			}
		}

        /// <summary>
        /// Double door textures use keys and fields separate from the single door set, so the two
        /// sets can point at different assets.
        /// </summary>
        public static Texture2D NORMAL_DOUBLE_DOOR_TEXTURE
        {
            get
			{
                if(s_NormalDoubleDoorTex != null)
                {
                    return s_NormalDoubleDoorTex;
                }
                
                if (string.IsNullOrEmpty(s_strNormalDoubleDoorTex))
                {
                    s_strNormalDoubleDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_DOUBLE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalDoubleDoorTex))
                {
                    s_NormalDoubleDoorTex = Resources.Load<Texture2D>(s_strNormalDoubleDoorTex);
                }

                return s_NormalDoubleDoorTex;
            }
        }

        /// <summary>
        /// Hover texture for the double door, loaded on its first access.
        /// </summary>
        public static Texture2D HOVER_DOUBLE_DOOR_TEXTURE
        {
            get
			{
                if(s_HoverDoubleDoorTex != null)
                {
                    return s_HoverDoubleDoorTex;
                }
                
                if (string.IsNullOrEmpty(s_strHoverDoubleDoorTex))
                {
                    s_strHoverDoubleDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_DOUBLE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverDoubleDoorTex))
                {
                    s_HoverDoubleDoorTex = Resources.Load<Texture2D>(s_strHoverDoubleDoorTex);
                }


				return s_HoverDoubleDoorTex;
			}
		}

        /// <summary>
        /// Selected texture for the double door. Like the others, it is returned as one shared
        /// Texture2D instance.
        /// </summary>
        public static Texture2D SELECTED_DOUBLE_DOOR_TEXTURE
        {
            get
			{
                if(s_SelectedDoubleDoorTex != null)
                {
                    return s_SelectedDoubleDoorTex;
                }
                
                if (string.IsNullOrEmpty(s_strSelectedDoubleDoorTex))
                {
                    s_strSelectedDoubleDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SELECTED_DOUBLE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strSelectedDoubleDoorTex))
                {
                    s_SelectedDoubleDoorTex = Resources.Load<Texture2D>(s_strSelectedDoubleDoorTex);
                }


				return s_SelectedDoubleDoorTex;
			}
		}
        /// <summary>
        /// Error texture for the double door. Both the config path and the Resources asset must
        /// exist for a non-null result.
        /// </summary>
        public static Texture2D ERROR_DOUBLE_DOOR_TEXTURE
        {
            get
			{
                if(s_ErrorDoubleDoorTex != null)
                {
					return s_ErrorDoubleDoorTex;
				}
                
                if (string.IsNullOrEmpty(s_strErrorDoubleDoorTex))
                {
                    s_strErrorDoubleDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_DOUBLE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorDoubleDoorTex))
                {
                    s_ErrorDoubleDoorTex = Resources.Load<Texture2D>(s_strErrorDoubleDoorTex);
                }


				return s_ErrorDoubleDoorTex;
			}
		}

        /// <summary>
        /// Normal texture for moving doors. It uses its own key and cache fields, with the same
        /// lazy path-then-load steps.
        /// </summary>
        public static Texture2D NORMAL_MOVE_DOOR_TEXTURE
        {
            get
            {
                if (s_NormalMoveDoorTex != null)
                {
                    return s_NormalMoveDoorTex;
                }

                if (string.IsNullOrEmpty(s_strNormalMoveDoorTex))
                {
                    s_strNormalMoveDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_MOVE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalMoveDoorTex))
                {
                    s_NormalMoveDoorTex = Resources.Load<Texture2D>(s_strNormalMoveDoorTex);
                }

                return s_NormalMoveDoorTex;
            }
        }

        /// <summary>
        /// Hover texture for moving doors. A failure returns null without logging, unlike the float
        /// and colour getters.
        /// </summary>
        public static Texture2D HOVER_MOVE_DOOR_TEXTURE
        {
            get
            {
                if (s_HoverMoveDoorTex != null)
                {
                    return s_HoverMoveDoorTex;
                }

                if (string.IsNullOrEmpty(s_strHoverMoveDoorTex))
                {
                    s_strHoverMoveDoorTex = TSingleton<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_MOVE_DOOR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverMoveDoorTex))
                {
                    s_HoverMoveDoorTex = Resources.Load<Texture2D>(s_strHoverMoveDoorTex);
                }

                return s_HoverMoveDoorTex;
            }
        }
	}
}
