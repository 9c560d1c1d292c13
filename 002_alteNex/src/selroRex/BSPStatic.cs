/*
 * Declares the P/Invoke surface of the native BSP library and the static callbacks it invokes
 * while it builds geometry. Managed code drives models, brushes and builders through thin internal
 * wrappers. Native code reports results back through the callbacks. Each callback resolves the
 * model pointer through GetData on the singleton and forwards the call to that model's MeshFactory
 * or PolygonFactory. Exceptions never cross back into native code, because each callback logs and
 * swallows them. Strings that pass between the two sides are converted between UTF-8 and the
 * platform default encoding.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using AOT;
using PritaDex.Utility;
using UnityEngine;

namespace alteNex.selroRex
{
    public partial class BSPStatic
    {
        /// <summary>
        /// Name of the native library that every DllImport here binds to.
        /// </summary>
        const string kBspLib = "UnityInterfaces";

		#region -- C++ functions --

		/// <summary>
		/// Each setter below stores one callback pointer; InitModule fills them and UnInitModule
		/// clears them.
		/// </summary>
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetOnCreateMeshFailed(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetOnMeshCreated(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetInsertVertex(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetInsertVertexIndex(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetReset(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetInsertNormal(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetInsertTangent(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetInsertBinormal(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetInsertUV(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetInsertMaterial(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetPostSetting(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetClearMeshData(IntPtr callback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		public static extern void selroRexSetOnPolygonCreated(IntPtr callback);

		// Structs go to native code by pointer: `in`, as the runtime refuses LPStruct on them.
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr selroRexModelStart(in Matrix4x4 matrix, int vDirection);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexModelUpdate(IntPtr data);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexModelOnDestroy(IntPtr data);

		/// <summary>
		/// The brush name goes as an ANSI char pointer; bCallback has no MarshalAs, so it uses the
		/// default four-byte bool marshalling.
		/// </summary>
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr selroRexBrushCreate(
			IntPtr model,
			int siblingIndex,
			int builderType,
			int brushType,
			[MarshalAs(UnmanagedType.LPStr)] String brushName,
			bool bCallback);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr selroRexBrushOnDestroy(IntPtr model, IntPtr brush);
		/// <summary>
		/// Takes the enable flag as an int; BrushEnable maps true to 1 and false to 0.
		/// </summary>
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexBrushEnable(IntPtr brush, int bEnable);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexBrushSetType(IntPtr brush, int brushType);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexBrushSetPosition(IntPtr model, IntPtr brush, in Vector3 position);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexBrushSetRotation(IntPtr model, IntPtr brush, in Quaternion rotation);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexBrushSetScale(IntPtr model, IntPtr brush, in Vector3 scale);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexBrushSetMatBrokenSurf(IntPtr brush, bool brokenSurf);

		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexBuilderApplyData(IntPtr modelData, IntPtr brushData, IntPtr attrData);
		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexBuilderApplyDefault(IntPtr modelData, int builderType, IntPtr attrData);

		[DllImport(kBspLib, CallingConvention = CallingConvention.Cdecl)]
		static extern void selroRexCleanup();


		#endregion // -- C++ functions --

		#region -- Delegate callbacks --
		/// <summary>
		/// Signatures that native code calls through; the marshaller builds each native-to-managed
		/// thunk from these, so they must match the native declarations exactly.
		/// </summary>
		public delegate void CB_OnCreateMeshFailed(IntPtr model, int error);
		public delegate void CB_OnMeshCreated(IntPtr model);
		public delegate void CB_InsertVertex(IntPtr model, int meshIndex, float x, float y, float z);
		public delegate void CB_InsertVertexIndex(IntPtr model, int meshIndex, int nIndex);
		public delegate void CB_Reset(IntPtr model, int meshIndex);
		public delegate void CB_InsertNormal(IntPtr model, int meshIndex, float x, float y, float z);
		public delegate void CB_InsertTangent(IntPtr model, int meshIndex, float x, float y, float z);
		public delegate void CB_InsertBinormal(IntPtr model, int meshIndex, float x, float y, float z);
		public delegate void CB_InsertUV(IntPtr model, int meshIndex, float u, float v);
		/// <summary>
		/// The material name arrives as a native char pointer; brushPtr is a native brush pointer
		/// that OnInsertMaterial resolves to a managed brush.
		/// </summary>
		public delegate void CB_InsertMaterial(
			IntPtr model, 
			int meshIndex, 
			[MarshalAs(UnmanagedType.LPStr)] string pszMatName, 
			UInt32 nStartIndex, 
			UInt32 nTriangleCount, 
			int nSurfFlags,
			IntPtr brushPtr);
		public delegate void CB_PostSetting(IntPtr model, int meshIndex);
		public delegate void CB_ClearMeshData(IntPtr model);
		/// <summary>
		/// Pointer arguments are in-out buffers. points and uvs hold count elements each, the next
		/// four hold a single value each, and pszMaterialName is a writable buffer of matNameLength
		/// bytes.
		/// </summary>
		public delegate bool CB_OnPolygonCreated(
			IntPtr model,
			int siblingIndex,
			[MarshalAs(UnmanagedType.LPStr)] string pszBrushName,
			[MarshalAs(UnmanagedType.LPStr)] string pszItemName,
			in Vector3 normal,
			uint count,
			IntPtr points,
			IntPtr uvs,
			IntPtr uvMode,
			IntPtr smoothingMask,
			IntPtr materialId,
			IntPtr polyFlags,
			IntPtr pszMaterialName,
			int matNameLength);

		#endregion // -- Delegate callbacks --
		
		#region -- Callback functions --

		/// <summary>
		/// MonoPInvokeCallback marks the static method for AOT builds so that native code can call
		/// it through a function pointer.
		/// </summary>
		[MonoPInvokeCallback(typeof(CB_OnCreateMeshFailed))]
		static void OnCreateMeshFailed(IntPtr model, int error)
		{
			try
			{
				// GetData returns all nulls for unknown or incomplete entries, so the null check
				// below turns the call into a no-op instead of throwing.
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnCreateMeshFailed(modelData.model, error);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnCreateMeshFailed exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_OnMeshCreated))]
		static void OnMeshCreated(IntPtr model)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnMeshCreated(modelData.model);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnMeshCreated exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_InsertVertex))]
		static void OnInsertVertex(IntPtr model, int meshIndex, float x, float y, float z)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnInsertVertex(modelData.model, meshIndex, x, y, z);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnInsertVertex exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_InsertVertexIndex))]
		static void OnInsertVertexIndex(IntPtr model, int meshIndex, int nIndex)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnInsertVertexIndex(modelData.model, meshIndex, nIndex);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnInsertVertexIndex exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_Reset))]
		static void Reset(IntPtr model, int meshIndex)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.Reset(modelData.model, meshIndex);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Reset exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_InsertNormal))]
		static void OnInsertNormal(IntPtr model, int meshIndex, float x, float y, float z)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnInsertNormal(modelData.model, meshIndex, x, y, z);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnInsertNormal exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_InsertTangent))]
		static void OnInsertTangent(IntPtr model, int meshIndex, float x, float y, float z)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnInsertTangent(modelData.model, meshIndex, x, y, z);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnInsertTangent exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_InsertBinormal))]
		static void OnInsertBinormal(IntPtr model, int meshIndex, float x, float y, float z)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnInsertBinormal(modelData.model, meshIndex, x, y, z);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnInsertBinormal exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_InsertUV))]
		static void OnInsertUV(IntPtr model, int meshIndex, float u, float v)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnInsertUV(modelData.model, meshIndex, u, v);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnInsertUV exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_InsertMaterial))]
		static void OnInsertMaterial(
			IntPtr model,
			int meshIndex,
			[MarshalAs(UnmanagedType.LPStr)] string pszMatName,
			UInt32 nStartIndex,
			UInt32 nTriangleCount,
			int nSurfFlags,
            IntPtr brushPtr)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					// The name goes through DefaultCoding before the factory sees it, and
					// FindBrush maps the native brush pointer to the model's managed brush.
					var matName = DefaultCoding(pszMatName);
					var brush = modelData.model.FindBrush(brushPtr);
					modelData.meshFactory.OnInsertMaterial(modelData.model, meshIndex, matName, nStartIndex, nTriangleCount, nSurfFlags, brush);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnInsertMaterial exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_PostSetting))]
		static void OnPostSetting(IntPtr model, int meshIndex)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.OnPostSetting(modelData.model, meshIndex);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnPostSetting exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_ClearMeshData))]
		static void OnClearMeshData(IntPtr model)
		{
			try
			{
				var modelData = Instance().GetData(model);
				if (modelData.model != null)
				{
					modelData.meshFactory.ClearMeshData(modelData.model);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("ClearMeshData exception : " + ex.Message);
			}
		}

		[MonoPInvokeCallback(typeof(CB_OnPolygonCreated))]
		static bool OnPolygonCreated(
			IntPtr model,
			int siblingIndex,
			[MarshalAs(UnmanagedType.LPStr)]string pszBrushName,
			[MarshalAs(UnmanagedType.LPStr)]string pszItemName,
			in Vector3 normal,
			uint count,
			IntPtr points,
			IntPtr uvs,
			IntPtr uvMode,
			IntPtr smoothingMask,
			IntPtr materialId,
			IntPtr polyFlags,
			IntPtr pszMaterialName,
			int matNameLength)
		{
			// Rejects empty polygons, a zero-length name buffer and any null buffer before reading
			// anything, and returns false without touching the model.
			if (count < 1 || matNameLength < 1 || points == IntPtr.Zero || uvs == IntPtr.Zero || uvMode == IntPtr.Zero ||
				smoothingMask == IntPtr.Zero || materialId == IntPtr.Zero || polyFlags == IntPtr.Zero || pszMaterialName == IntPtr.Zero)
				return false;

			try
			{
				var modelData = Instance().GetData(model);

				if (modelData.model != null)
				{
					var brName = DefaultCoding(pszBrushName);
					var itemName = DefaultCoding(pszItemName);

					// Reads count Vector3 points and count Vector2 UVs; for example, a triangle
					// gives three points and six floats of UV data.
					var ps = StaticFuncs.ReadPtrToObjectsArray<Vector3>(points, (int)count);
					var uv = StaticFuncs.ReadPtrToObjectsArray<Vector2>(uvs, (int)count);
					// The remaining attributes are single values: one byte for the UV mode and
					// 32-bit ints for the rest, with the flags reinterpreted as unsigned.
					var uvm = Marshal.ReadByte(uvMode);
					var sms = Marshal.ReadInt32(smoothingMask);
					var mId = Marshal.ReadInt32(materialId);
					var pf = (uint)Marshal.ReadInt32(polyFlags);
					// Starts empty; if the factory leaves it empty, zero name bytes are copied
					// back.
					var pm = "";
					var result = modelData.polyFactory.OnPolygonCreated(modelData.model, siblingIndex, brName, itemName, normal, ps, uv, ref uvm, ref sms, ref mId, ref pf, ref pm);
					if (result)
					{
						// Only UVs are written back, and changes to ps stay on the managed side.
						// The byte count comes from uv as the factory left it, so that array must
						// stay at count elements to fit the region it was read from.
						var writePs = StaticFuncs.StructArrayBytes(uv);

						Marshal.Copy(writePs, 0, uvs, writePs.Length);
						Marshal.WriteByte(uvMode, 0, uvm);
						Marshal.WriteInt32(smoothingMask, 0, sms);
						Marshal.WriteInt32(materialId, 0, mId);
						Marshal.WriteInt32(polyFlags, 0, (int)pf);
						var convertMat = Encoding.Convert(Encoding.Default, Encoding.UTF8, Encoding.Default.GetBytes(pm));

						// Copies the whole name when it is shorter than the buffer, and otherwise
						// matNameLength - 1 bytes. For an 8-byte buffer, a 5-byte name copies 5
						// bytes and a 10-byte name copies 7, leaving the last byte unwritten.
						Marshal.Copy(convertMat, 0, pszMaterialName, convertMat.Length < matNameLength ? convertMat.Length : matNameLength - 1);
					}

					// True means the factory's edits were written back into the native buffers;
					// false means they were not.
					return result;

				}
			}
			catch (Exception ex)
			{
				Debug.LogError("OnPolygonCreated exception : " + ex.Message);
			}

			// Reached for unknown models and after an exception, so native code gets false in both
			// cases.
			return false;
		}
        #endregion

        #region -- Wrap functions, call c++ functions --

        /// <summary>
        /// Passes the matrix by reference to native code and returns the native pointer unchanged.
        /// </summary>
        static internal IntPtr ModelStart(Matrix4x4 matrix, int vDirection)
		{
			return selroRexModelStart(matrix, vDirection);
		}

		static internal void ModelUpdate(IntPtr data)
		{
			selroRexModelUpdate(data);
		}

		static internal void ModelOnDestroy(IntPtr data)
		{
			selroRexModelOnDestroy(data);
		}

		static internal IntPtr BrushCreate(
			IntPtr model,
			int siblingIndex,
			int builderType,
			int brushType,
			String brushName,
			bool bCallback)
		{
			return selroRexBrushCreate(model, siblingIndex, builderType, brushType, brushName, bCallback);
		}

        // clear c++ data, __call__ delegate
        static internal void BrushOnDestroy(IntPtr model, IntPtr brush)
		{
			selroRexBrushOnDestroy(model, brush);
		}

		static internal void BrushEnable(IntPtr brush, bool bEnable)
		{
			selroRexBrushEnable(brush, bEnable ? 1 : 0);
		}

		static internal void BrushSetType(IntPtr brush, int brushType)
		{
			selroRexBrushSetType(brush, brushType);
		}

		static internal void BrushSetPosition(IntPtr model, IntPtr brush, Vector3 position)
		{
			selroRexBrushSetPosition(model, brush, position);
		}

		static internal void BrushSetRotation(IntPtr model, IntPtr brush, Quaternion rotation)
		{
			selroRexBrushSetRotation(model, brush, rotation);
		}

		static internal void BrushSetScale(IntPtr model, IntPtr brush, Vector3 scale)
		{
			selroRexBrushSetScale(model, brush, scale);
		}

		/// <summary>
		/// Unlike BrushEnable, this passes the bool straight through, which uses the default
		/// four-byte bool marshalling.
		/// </summary>
		static internal void BrushSetMatBrokenSurf(IntPtr brush, bool brokenSurf)
		{
			selroRexBrushSetMatBrokenSurf(brush, brokenSurf);
		}

		/// <summary>
		/// The native call returns nothing, so this wrapper reports true whatever happened on the
		/// native side.
		/// </summary>
		static internal bool BuilderApplyData(IntPtr modelData, IntPtr brushData, IntPtr attrData)
		{
			selroRexBuilderApplyData(modelData, brushData, attrData);
			return true;
		}

		static internal void BuilderApplyDefault(IntPtr modelData, int builderType, IntPtr attrData)
		{
			selroRexBuilderApplyDefault(modelData, builderType, attrData);
		}

		/// <summary>
		/// The BSPStatic finalizer calls this before its per-model UnInit calls.
		/// </summary>
		static internal void Cleanup()
		{
			selroRexCleanup();
		}

		/// <summary>
		/// Returns the stored entry only when the model and both factories are set. Otherwise,
		/// including for pointers that were never registered, it returns a struct with all three
		/// fields null, and every callback treats that as a signal to skip.
		/// </summary>
		ModelData GetData(IntPtr data)
		{
			if (Models.TryGetValue(data, out var rs) && rs.model != null && rs.meshFactory != null && rs.polyFactory != null)
			{
				return rs;
			}
			rs.model = null;
			rs.meshFactory = null;
			rs.polyFactory = null;
			return rs;
		}

		/// <summary>
		/// Turns the name into UTF-8 bytes, converts them into the platform default encoding and
		/// decodes them back, so characters that encoding cannot represent are replaced.
		/// </summary>
		[return: MarshalAs(UnmanagedType.LPStr)]
		static string DefaultCoding([MarshalAs(UnmanagedType.LPStr)] string pszName)
		{
			var defaultToUtf8 = Encoding.Convert(Encoding.UTF8, Encoding.Default, Encoding.UTF8.GetBytes(pszName));
			return Encoding.Default.GetString(defaultToUtf8);
		}
        #endregion
    }
}
