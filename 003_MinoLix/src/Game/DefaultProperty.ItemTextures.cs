/*
 * Lazily resolves a set of Texture2D assets, each through a static read-only property that reads a
 * resource path from ConfigFileMgr and then loads that path with Resources.Load. Every getter
 * follows one pattern and owns two static fields: a cached path string and a cached texture, both
 * held for the life of the process. The first two lookup arguments are always "DefaultProperty",
 * and the key is spelled exactly like the property name, so renaming a property means renaming its
 * config key too. When either step yields nothing, the getter returns null rather than a fallback
 * texture.
 */
using UnityEngine;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Core;

namespace MinoLix.Game
{
	public static partial class DefaultProperty
	{
		/// <summary>
		/// The selected door texture shows the shared pattern: cached texture first, then the
		/// cached or configured path, then the load.
		/// </summary>
		public static Texture2D SELECTED_MOVE_DOOR_TEXTURE {
			get {
				// Unity overloads != for UnityEngine.Object, so a texture that has been destroyed
				// also counts as null here and is loaded again on the next access.
				if (s_SelectedMoveDoorTex != null) {
					return s_SelectedMoveDoorTex;
				}
				// The path is read from config only while it is null or empty. Once a non-empty
				// path is stored it is reused, so later config edits are not seen by this getter.
				if (string.IsNullOrEmpty (s_strSelectedMoveDoorTex)) {
					s_strSelectedMoveDoorTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "SELECTED_MOVE_DOOR_TEXTURE");
				}
				// Skipping the load for an empty path leaves the texture null when the config has
				// no value. The next access then asks the config again.
				if (!string.IsNullOrEmpty (s_strSelectedMoveDoorTex)) {
					// Resources.Load returns null when nothing exists at the path, and the as cast
					// gives null when the asset is not a Texture2D. Either case leaves the cache
					// empty, so the load is retried with the stored path on every later access.
					s_SelectedMoveDoorTex = Resources.Load (s_strSelectedMoveDoorTex) as Texture2D;
				}
				// Example: a first access with config value P loads P and caches it; a second
				// access returns at the first check without touching config or Resources.
				return s_SelectedMoveDoorTex;
			}
		}

		/// <summary>
		/// Keyed by ERROR_MOVE_DOOR_TEXTURE, with its own pair of cached fields, so a failure here
		/// does not affect the selected door texture.
		/// </summary>
		public static Texture2D ERROR_MOVE_DOOR_TEXTURE {
			get {
				if (s_ErrorMoveDoorTex != null) {
					return s_ErrorMoveDoorTex;
				}
				if (string.IsNullOrEmpty (s_strErrorMoveDoorTex)) {
					s_strErrorMoveDoorTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_MOVE_DOOR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorMoveDoorTex)) {
					s_ErrorMoveDoorTex = Resources.Load (s_strErrorMoveDoorTex) as Texture2D;
				}
				return s_ErrorMoveDoorTex;
			}
		}

		/// <summary>
		/// Window textures are split by state (normal, hover, selected, error). Each state resolves
		/// on its own, so one may be loaded while another is still null.
		/// </summary>
		public static Texture2D NORMAL_WINDOW_TEXTURE {
			get {
				if (s_NormalWindowTex != null) {
					return s_NormalWindowTex;
				}
				if (string.IsNullOrEmpty (s_strNormalWindowTex)) {
					s_strNormalWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "NORMAL_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalWindowTex)) {
					s_NormalWindowTex = Resources.Load (s_strNormalWindowTex) as Texture2D;
				}
				return s_NormalWindowTex;
			}
		}

		/// <summary>
		/// Key HOVER_WINDOW_TEXTURE. The first call that finds a non-empty config value fixes
		/// s_strHoverWindowTex for all later calls.
		/// </summary>
		public static Texture2D HOVER_WINDOW_TEXTURE {
			get {
				if (s_HoverWindowTex != null) {
					return s_HoverWindowTex;
				}
				if (string.IsNullOrEmpty (s_strHoverWindowTex)) {
					s_strHoverWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "HOVER_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strHoverWindowTex)) {
					s_HoverWindowTex = Resources.Load (s_strHoverWindowTex) as Texture2D;
				}
				return s_HoverWindowTex;
			}
		}

		/// <summary>
		/// Resolved independently of the other window states. A call here never loads or caches the
		/// normal or hover window textures.
		/// </summary>
		public static Texture2D SELECTED_WINDOW_TEXTURE {
			get {
				if (s_SelectedWindowTex != null) {
					return s_SelectedWindowTex;
				}
				if (string.IsNullOrEmpty (s_strSelectedWindowTex)) {
					s_strSelectedWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "SELECTED_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strSelectedWindowTex)) {
					s_SelectedWindowTex = Resources.Load (s_strSelectedWindowTex) as Texture2D;
				}
				return s_SelectedWindowTex;
			}
		}

		/// <summary>
		/// Key ERROR_WINDOW_TEXTURE. Returns null until both the config value and a Texture2D at
		/// that path exist.
		/// </summary>
		public static Texture2D ERROR_WINDOW_TEXTURE {
			get {
				if (s_ErrorWindowTex != null) {
					return s_ErrorWindowTex;
				}
				if (string.IsNullOrEmpty (s_strErrorWindowTex)) {
					s_strErrorWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorWindowTex)) {
					s_ErrorWindowTex = Resources.Load (s_strErrorWindowTex) as Texture2D;
				}
				return s_ErrorWindowTex;
			}
		}

		/// <summary>
		/// The key is FLOOR_TEXTURE, while the fields are s_flootTexture and s_strflootTexture.
		/// Only the key string has to match the config; the field names do not.
		/// </summary>
		public static Texture2D FLOOR_TEXTURE {
			get {
				if (s_flootTexture != null) {
					return s_flootTexture;
				}
				if (string.IsNullOrEmpty (s_strflootTexture)) {
					s_strflootTexture = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "FLOOR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strflootTexture)) {
					s_flootTexture = Resources.Load (s_strflootTexture) as Texture2D;
				}
				return s_flootTexture;
			}
		}

		/// <summary>
		/// Bay window textures use their own keys, separate from the plain window ones, so the
		/// config must list each of them.
		/// </summary>
		public static Texture2D NORMAL_BAY_WINDOW_TEXTURE {
			get {
				if (s_NormalBayWindowTex != null) {
					return s_NormalBayWindowTex;
				}
				if (string.IsNullOrEmpty (s_strNormalBayWindowTex)) {
					s_strNormalBayWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "NORMAL_BAY_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalBayWindowTex)) {
					s_NormalBayWindowTex = Resources.Load (s_strNormalBayWindowTex) as Texture2D;
				}
				return s_NormalBayWindowTex;
			}
		}

		/// <summary>
		/// Key HOVER_BAY_WINDOW_TEXTURE. After a successful load, the static field keeps the
		/// texture reference unless Unity destroys the asset.
		/// </summary>
		public static Texture2D HOVER_BAY_WINDOW_TEXTURE {
			get {
				if (s_HoverBayWindowTex != null) {
					return s_HoverBayWindowTex;
				}
				if (string.IsNullOrEmpty (s_strHoverBayWindowTex)) {
					s_strHoverBayWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "HOVER_BAY_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strHoverBayWindowTex)) {
					s_HoverBayWindowTex = Resources.Load (s_strHoverBayWindowTex) as Texture2D;
				}
				return s_HoverBayWindowTex;
			}
		}

		/// <summary>
		/// Key SELECTED_BAY_WINDOW_TEXTURE. If two keys point at the same path, each property still
		/// calls Resources.Load once and caches its own reference.
		/// </summary>
		public static Texture2D SELECTED_BAY_WINDOW_TEXTURE {
			get {
				if (s_SelectedBayWindowTex != null) {
					return s_SelectedBayWindowTex;
				}
				if (string.IsNullOrEmpty (s_strSelectedBayWindowTex)) {
					s_strSelectedBayWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "SELECTED_BAY_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strSelectedBayWindowTex)) {
					s_SelectedBayWindowTex = Resources.Load (s_strSelectedBayWindowTex) as Texture2D;
				}
				return s_SelectedBayWindowTex;
			}
		}

		/// <summary>
		/// Key ERROR_BAY_WINDOW_TEXTURE. The error variant follows the same null-on-failure rule,
		/// with no fallback to the normal bay window texture.
		/// </summary>
		public static Texture2D ERROR_BAY_WINDOW_TEXTURE {
			get {
				if (s_ErrorBayWindowTex != null) {
					return s_ErrorBayWindowTex;
				}
				if (string.IsNullOrEmpty (s_strErrorBayWindowTex)) {
					s_strErrorBayWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_BAY_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorBayWindowTex)) {
					s_ErrorBayWindowTex = Resources.Load (s_strErrorBayWindowTex) as Texture2D;
				}
				return s_ErrorBayWindowTex;
			}
		}

		/// <summary>
		/// The normal French window reads key NORMAL_FRENCH_WINDOW_TEXTURE, with the same two
		/// leading arguments as every other getter here.
		/// </summary>
		public static Texture2D NORMAL_FRENCH_WINDOW_TEXTURE {
			get {
				if (s_NormalFrenchWindowTex != null) {
					return s_NormalFrenchWindowTex;
				}
				if (string.IsNullOrEmpty (s_strNormalFrenchWindowTex)) {
					s_strNormalFrenchWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty", "NORMAL_FRENCH_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalFrenchWindowTex)) {
					s_NormalFrenchWindowTex = Resources.Load (s_strNormalFrenchWindowTex) as Texture2D;
				}
				return s_NormalFrenchWindowTex;
			}
		}

		/// <summary>
		/// Key HOVER_FRENCH_WINDOW_TEXTURE. Checking s_HoverFrenchWindowTex first means a repeat
		/// call costs a single comparison.
		/// </summary>
		public static Texture2D HOVER_FRENCH_WINDOW_TEXTURE {
			get {
				if (s_HoverFrenchWindowTex != null) {
					return s_HoverFrenchWindowTex;
				}
				if (string.IsNullOrEmpty (s_strHoverFrenchWindowTex)) {
					s_strHoverFrenchWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "HOVER_FRENCH_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strHoverFrenchWindowTex)) {
					s_HoverFrenchWindowTex = Resources.Load (s_strHoverFrenchWindowTex) as Texture2D;
				}
				return s_HoverFrenchWindowTex;
			}
		}

		/// <summary>
		/// Key SELECTED_FRENCH_WINDOW_TEXTURE. An empty string stored as the path is treated the
		/// same as null and triggers a fresh config read.
		/// </summary>
		public static Texture2D SELECTED_FRENCH_WINDOW_TEXTURE {
			get {
				if (s_SelectedFrenchWindowTex != null) {
					return s_SelectedFrenchWindowTex;
				}
				if (string.IsNullOrEmpty (s_strSelectedFrenchWindowTex)) {
					s_strSelectedFrenchWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "SELECTED_FRENCH_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strSelectedFrenchWindowTex)) {
					s_SelectedFrenchWindowTex = Resources.Load (s_strSelectedFrenchWindowTex) as Texture2D;
				}
				return s_SelectedFrenchWindowTex;
			}
		}

		/// <summary>
		/// Key ERROR_FRENCH_WINDOW_TEXTURE. It resolves separately from the normal, hover and
		/// selected French window textures.
		/// </summary>
		public static Texture2D ERROR_FRENCH_WINDOW_TEXTURE {
			get {
				if (s_ErrorFrenchWindowTex != null) {
					return s_ErrorFrenchWindowTex;
				}
				if (string.IsNullOrEmpty (s_strErrorFrenchWindowTex)) {
					s_strErrorFrenchWindowTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_FRENCH_WINDOW_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorFrenchWindowTex)) {
					s_ErrorFrenchWindowTex = Resources.Load (s_strErrorFrenchWindowTex) as Texture2D;
				}
				return s_ErrorFrenchWindowTex;
			}
		}

		/// <summary>
		/// Key CAMERA_TARGET_TEXTURE. It is loaded and cast as Texture2D like the rest, so an asset
		/// of another type at that path yields null.
		/// </summary>
		public static Texture2D CAMERA_TARGET_TEXTURE {
			get {
				if (s_CameraTargetTexture != null) {
					return s_CameraTargetTexture;
				}
				if (string.IsNullOrEmpty (s_strCameraTargetTexture)) {
					s_strCameraTargetTexture = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "CAMERA_TARGET_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strCameraTargetTexture)) {
					s_CameraTargetTexture = Resources.Load (s_strCameraTargetTexture) as Texture2D;
				}
				return s_CameraTargetTexture;
			}
		}

		/// <summary>
		/// The normal pillar texture uses key NORMAL_PILLAR_TEXTURE, with the pillar's hover and
		/// error textures resolved by the getters that follow.
		/// </summary>
		public static Texture2D NORMAL_PILLAR_TEXTURE {
			get {
				if (s_NormalPillarTex != null) {
					return s_NormalPillarTex;
				}
				if (string.IsNullOrEmpty (s_strNormalPillarTex)) {
					s_strNormalPillarTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "NORMAL_PILLAR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalPillarTex)) {
					s_NormalPillarTex = Resources.Load (s_strNormalPillarTex) as Texture2D;
				}
				return s_NormalPillarTex;
			}
		}

		/// <summary>
		/// Key HOVER_PILLAR_TEXTURE. The texture is cached in s_HoverPillarTex and its path in
		/// s_strHoverPillarTex.
		/// </summary>
		public static Texture2D HOVER_PILLAR_TEXTURE {
			get {
				if (s_HoverPillarTex != null) {
					return s_HoverPillarTex;
				}
				if (string.IsNullOrEmpty (s_strHoverPillarTex)) {
					s_strHoverPillarTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "HOVER_PILLAR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strHoverPillarTex)) {
					s_HoverPillarTex = Resources.Load (s_strHoverPillarTex) as Texture2D;
				}
				return s_HoverPillarTex;
			}
		}

		/// <summary>
		/// Key ERROR_PILLAR_TEXTURE. The config is consulted again on each access while the stored
		/// path is still empty.
		/// </summary>
		public static Texture2D ERROR_PILLAR_TEXTURE {
			get {
				if (s_ErrorPillarTex != null) {
					return s_ErrorPillarTex;
				}
				if (string.IsNullOrEmpty (s_strErrorPillarTex)) {
					s_strErrorPillarTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_PILLAR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorPillarTex)) {
					s_ErrorPillarTex = Resources.Load (s_strErrorPillarTex) as Texture2D;
				}
				return s_ErrorPillarTex;
			}
		}

		/// <summary>
		/// The normal wall hole texture uses key NORMAL_WALLHOLE_TEXTURE. Its hover and error
		/// counterparts come after the crosshair getters, each with its own key and field pair.
		/// </summary>
		public static Texture2D NORMAL_WALLHOLE_TEXTURE {
			get {
				if (s_NormalWallHoleTex != null) {
					return s_NormalWallHoleTex;
				}
				if (string.IsNullOrEmpty (s_strNormalWallHoleTex)) {
					s_strNormalWallHoleTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "NORMAL_WALLHOLE_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalWallHoleTex)) {
					s_NormalWallHoleTex = Resources.Load (s_strNormalWallHoleTex) as Texture2D;
				}
				return s_NormalWallHoleTex;
			}
		}

		/// <summary>
		/// Key NORMAL_CROSSHAIR_TEXTURE, resolved into s_NormalCrossHairTex through the same
		/// lookup-then-load sequence.
		/// </summary>
		public static Texture2D NORMAL_CROSSHAIR_TEXTURE {
			get {
				if (s_NormalCrossHairTex != null) {
					return s_NormalCrossHairTex;
				}
				if (string.IsNullOrEmpty (s_strNormalCrossHairTex)) {
					s_strNormalCrossHairTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "NORMAL_CROSSHAIR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalCrossHairTex)) {
					s_NormalCrossHairTex = Resources.Load (s_strNormalCrossHairTex) as Texture2D;
				}
				return s_NormalCrossHairTex;
			}
		}
		/// <summary>
		/// Key ERROR_CROSSHAIR_TEXTURE. It is independent of the normal crosshair, so either may
		/// load while the other stays null.
		/// </summary>
		public static Texture2D ERROR_CROSSHAIR_TEXTURE {
			get {
				if (s_ErrorCrossHairTex != null) {
					return s_ErrorCrossHairTex;
				}
				if (string.IsNullOrEmpty (s_strErrorCrossHairTex)) {
					s_strErrorCrossHairTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_CROSSHAIR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorCrossHairTex)) {
					s_ErrorCrossHairTex = Resources.Load (s_strErrorCrossHairTex) as Texture2D;
				}
				return s_ErrorCrossHairTex;
			}
		}
		/// <summary>
		/// Key HOVER_WALLHOLE_TEXTURE. It belongs with NORMAL_WALLHOLE_TEXTURE above, even though
		/// it comes after the crosshair getters.
		/// </summary>
		public static Texture2D HOVER_WALLHOLE_TEXTURE {
			get {
				if (s_HoverWallHoleTex != null) {
					return s_HoverWallHoleTex;
				}
				if (string.IsNullOrEmpty (s_strHoverWallHoleTex)) {
					s_strHoverWallHoleTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "HOVER_WALLHOLE_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strHoverWallHoleTex)) {
					s_HoverWallHoleTex = Resources.Load (s_strHoverWallHoleTex) as Texture2D;
				}
				return s_HoverWallHoleTex;
			}
		}

		/// <summary>
		/// Key ERROR_WALLHOLE_TEXTURE. The lookup must come before the load, because the load needs
		/// the path the config step stores.
		/// </summary>
		public static Texture2D ERROR_WALLHOLE_TEXTURE {
			get {
				if (s_ErrorWallHoleTex != null) {
					return s_ErrorWallHoleTex;
				}
				if (string.IsNullOrEmpty (s_strErrorWallHoleTex)) {
					s_strErrorWallHoleTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_WALLHOLE_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorWallHoleTex)) {
					s_ErrorWallHoleTex = Resources.Load (s_strErrorWallHoleTex) as Texture2D;
				}
				return s_ErrorWallHoleTex;
			}
		}


		/// <summary>
		/// The normal railing texture uses key NORMAL_RAILING_TEXTURE, with its hover and error
		/// textures resolved by the next two getters.
		/// </summary>
		public static Texture2D NORMAL_RAILING_TEXTURE {
			get {
				if (s_NormalRailingTex != null) {
					return s_NormalRailingTex;
				}
				if (string.IsNullOrEmpty (s_strNormalRailingTex)) {
					s_strNormalRailingTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty", "NORMAL_RAILING_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalRailingTex)) {
					s_NormalRailingTex = Resources.Load (s_strNormalRailingTex) as Texture2D;
				}
				return s_NormalRailingTex;
			}
		}

		/// <summary>
		/// Key HOVER_RAILING_TEXTURE. A stored path that loads nothing stays stored, so a later
		/// change to that config value is not seen by this getter.
		/// </summary>
		public static Texture2D HOVER_RAILING_TEXTURE {
			get {
				if (s_HoverRailingTex != null) {
					return s_HoverRailingTex;
				}
				if (string.IsNullOrEmpty (s_strHoverRailingTex)) {
					s_strHoverRailingTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "HOVER_RAILING_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strHoverRailingTex)) {
					s_HoverRailingTex = Resources.Load (s_strHoverRailingTex) as Texture2D;
				}
				return s_HoverRailingTex;
			}
		}

		/// <summary>
		/// Key ERROR_RAILING_TEXTURE. A null result means either the key gave no path or the path
		/// held no Texture2D; the getter does not distinguish the two.
		/// </summary>
		public static Texture2D ERROR_RAILING_TEXTURE {
			get {
				if (s_ErrorRailingTex != null) {
					return s_ErrorRailingTex;
				}
				if (string.IsNullOrEmpty (s_strErrorRailingTex)) {
					s_strErrorRailingTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_RAILING_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorRailingTex)) {
					s_ErrorRailingTex = Resources.Load (s_strErrorRailingTex) as Texture2D;
				}
				return s_ErrorRailingTex;
			}
		}
		/// <summary>
		/// Key UI_DIRECTORY_TEXTURE. It is loaded the same way as the item textures, through
		/// Resources with a path taken from config.
		/// </summary>
		public static Texture2D UI_DIRECTORY_TEXTURE {
			get {
				if (s_UIDirectoryTex != null) {
					return s_UIDirectoryTex;
				}
				if (string.IsNullOrEmpty (s_strUIDirectoryTex)) {
					s_strUIDirectoryTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "UI_DIRECTORY_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strUIDirectoryTex)) {
					s_UIDirectoryTex = Resources.Load (s_strUIDirectoryTex) as Texture2D;
				}
				return s_UIDirectoryTex;
			}
		}

		/// <summary>
		/// The normal flue texture uses key NORMAL_FLUE_TEXTURE, cached in s_NormalFlueTex once a
		/// load succeeds.
		/// </summary>
		public static Texture2D NORMAL_FLUE_TEXTURE {
			get {
				if (s_NormalFlueTex != null) {
					return s_NormalFlueTex;
				}
				if (string.IsNullOrEmpty (s_strNormalFlueTex)) {
					s_strNormalFlueTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "NORMAL_FLUE_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalFlueTex)) {
					s_NormalFlueTex = Resources.Load (s_strNormalFlueTex) as Texture2D;
				}
				return s_NormalFlueTex;
			}
		}

		/// <summary>
		/// Key HOVER_FLUE_TEXTURE. Once s_HoverFlueTex is set, the getter returns it immediately.
		/// </summary>
		public static Texture2D HOVER_FLUE_TEXTURE {
			get {
				if (s_HoverFlueTex != null) {
					return s_HoverFlueTex;
				}
				if (string.IsNullOrEmpty (s_strHoverFlueTex)) {
					s_strHoverFlueTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "HOVER_FLUE_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strHoverFlueTex)) {
					s_HoverFlueTex = Resources.Load (s_strHoverFlueTex) as Texture2D;
				}
				return s_HoverFlueTex;
			}
		}

		/// <summary>
		/// Key ERROR_FLUE_TEXTURE. The load runs only after the path check passes, so this getter
		/// never passes a null or empty path to Resources.Load.
		/// </summary>
		public static Texture2D ERROR_FLUE_TEXTURE {
			get {
				if (s_ErrorFlueTex != null) {
					return s_ErrorFlueTex;
				}
				if (string.IsNullOrEmpty (s_strErrorFlueTex)) {
					s_strErrorFlueTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_FLUE_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorFlueTex)) {
					s_ErrorFlueTex = Resources.Load (s_strErrorFlueTex) as Texture2D;
				}
				return s_ErrorFlueTex;
			}
		}



		/// <summary>
		/// The normal linear stair texture uses key NORMAL_LINEARSTAIR_TEXTURE. Hover, error and
		/// virtual stair textures follow as separate getters.
		/// </summary>
		public static Texture2D NORMAL_LINEARSTAIR_TEXTURE {
			get {
				if (s_NormalLinearStairTex != null) {
					return s_NormalLinearStairTex;
				}
				if (string.IsNullOrEmpty (s_strNormalLinearStairTex)) {
					s_strNormalLinearStairTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "NORMAL_LINEARSTAIR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalLinearStairTex)) {
					s_NormalLinearStairTex = Resources.Load (s_strNormalLinearStairTex) as Texture2D;
				}
				return s_NormalLinearStairTex;
			}
		}

		/// <summary>
		/// Key HOVER_LINEARSTAIR_TEXTURE, with its path cached in s_strHoverLinearStairTex across
		/// calls once it is non-empty.
		/// </summary>
		public static Texture2D HOVER_LINEARSTAIR_TEXTURE {
			get {
				if (s_HoverLinearStairTex != null) {
					return s_HoverLinearStairTex;
				}
				if (string.IsNullOrEmpty (s_strHoverLinearStairTex)) {
					s_strHoverLinearStairTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "HOVER_LINEARSTAIR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strHoverLinearStairTex)) {
					s_HoverLinearStairTex = Resources.Load (s_strHoverLinearStairTex) as Texture2D;
				}
				return s_HoverLinearStairTex;
			}
		}

		/// <summary>
		/// Key ERROR_LINEARSTAIR_TEXTURE. A failed load here is retried on the next access using
		/// the already stored path.
		/// </summary>
		public static Texture2D ERROR_LINEARSTAIR_TEXTURE {
			get {
				if (s_ErrorLinearStairTex != null) {
					return s_ErrorLinearStairTex;
				}
				if (string.IsNullOrEmpty (s_strErrorLinearStairTex)) {
					s_strErrorLinearStairTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "ERROR_LINEARSTAIR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strErrorLinearStairTex)) {
					s_ErrorLinearStairTex = Resources.Load (s_strErrorLinearStairTex) as Texture2D;
				}
				return s_ErrorLinearStairTex;
			}
		}


		/// <summary>
		/// Key VIRTUAL_LINEARSTAIR_TEXTURE. It is a stair state alongside normal, hover and error,
		/// resolved by the same two-step lookup.
		/// </summary>
		public static Texture2D VIRTUAL_LINEARSTAIR_TEXTURE {
			get {
				if (s_VirtualLinearStairTex != null) {
					return s_VirtualLinearStairTex;
				}
				if (string.IsNullOrEmpty (s_strVirtualLinearStairTex)) {
					s_strVirtualLinearStairTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty",  "VIRTUAL_LINEARSTAIR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strVirtualLinearStairTex)) {
					s_VirtualLinearStairTex = Resources.Load (s_strVirtualLinearStairTex) as Texture2D;
				}
				return s_VirtualLinearStairTex;
			}
		}

		/// <summary>
		/// Key NORMAL_STELESPISTAIR_TEXTURE. The path lives in s_strNormalSteleSpiStairTex and the
		/// texture in s_NormaSteleSpiStairTex, so any edit here must keep each use on the matching
		/// field.
		/// </summary>
		public static Texture2D NORMAL_STELESPISTAIR_TEXTURE {
			get {
				if (s_NormaSteleSpiStairTex != null) {
					return s_NormaSteleSpiStairTex;
				}
				if (string.IsNullOrEmpty (s_strNormalSteleSpiStairTex)) {
					s_strNormalSteleSpiStairTex = ConfigFileMgr.Instance ().GetValue ("DefaultProperty", "DefaultProperty", "NORMAL_STELESPISTAIR_TEXTURE");
				}
				if (!string.IsNullOrEmpty (s_strNormalSteleSpiStairTex)) {
					s_NormaSteleSpiStairTex = Resources.Load (s_strNormalSteleSpiStairTex) as Texture2D;
				}
				return s_NormaSteleSpiStairTex;
			}
		}
	}

}
