/*
 * Keeps a per-model registry that the native mesh-building callbacks use to find the managed model
 * and its factories, and connects those callbacks to the native library. InitModule hands the
 * native side a function pointer for each static callback delegate, and UnInitModule overwrites
 * each pointer with IntPtr.Zero. PostInitModel must run before native code calls back for a model,
 * because each callback looks the model up by its innerData pointer. PostDestroyModel unregisters
 * a model and then destroys its native data. The finalizer runs the native Cleanup and UnInit,
 * then empties the registry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace alteNex.selroRex
{
	public partial class BSPStatic : LibraryInitializer<BSPStatic>
	{
		/// <summary>
		/// Bundles a model with the two factories that receive its callbacks; it is a struct, so
		/// GetData hands out copies.
		/// </summary>
		struct ModelData
		{
			public BaseModel model;
			public MeshFactory meshFactory;
			public PolygonFactory polyFactory;
		}

		/// <summary>
		/// Keyed by BaseModel.innerData, the pointer that native code passes back as the model
		/// argument; Add throws if the same pointer is registered twice.
		/// </summary>
		Dictionary<IntPtr, ModelData> Models = new Dictionary<IntPtr, ModelData>();

		// Static so the delegates outlive every call: the native side keeps their pointers.
		static readonly CB_OnCreateMeshFailed s_OnCreateMeshFailed = OnCreateMeshFailed;
		static readonly CB_OnMeshCreated s_OnMeshCreated = OnMeshCreated;
		static readonly CB_InsertVertex s_OnInsertVertex = OnInsertVertex;
		static readonly CB_InsertVertexIndex s_OnInsertVertexIndex = OnInsertVertexIndex;
		static readonly CB_Reset s_Reset = Reset;
		static readonly CB_InsertNormal s_OnInsertNormal = OnInsertNormal;
		static readonly CB_InsertTangent s_OnInsertTangent = OnInsertTangent;
		static readonly CB_InsertBinormal s_OnInsertBinormal = OnInsertBinormal;
		static readonly CB_InsertUV s_OnInsertUV = OnInsertUV;
		static readonly CB_InsertMaterial s_OnInsertMaterial = OnInsertMaterial;
		static readonly CB_PostSetting s_OnPostSetting = OnPostSetting;
		static readonly CB_ClearMeshData s_OnClearMeshData = OnClearMeshData;
		static readonly CB_OnPolygonCreated s_OnPolygonCreated = OnPolygonCreated;

		/// <summary>
		/// Each pointer comes from a static readonly delegate, so it stays callable for as long as
		/// the class is loaded.
		/// </summary>
		public override void InitModule()
		{
			// delegate callback functions.
			selroRexSetOnCreateMeshFailed(Marshal.GetFunctionPointerForDelegate(s_OnCreateMeshFailed));
			selroRexSetOnMeshCreated(Marshal.GetFunctionPointerForDelegate(s_OnMeshCreated));
			selroRexSetInsertVertex(Marshal.GetFunctionPointerForDelegate(s_OnInsertVertex));
			selroRexSetInsertVertexIndex(Marshal.GetFunctionPointerForDelegate(s_OnInsertVertexIndex));
			selroRexSetReset(Marshal.GetFunctionPointerForDelegate(s_Reset));
			selroRexSetInsertNormal(Marshal.GetFunctionPointerForDelegate(s_OnInsertNormal));
			selroRexSetInsertTangent(Marshal.GetFunctionPointerForDelegate(s_OnInsertTangent));
			selroRexSetInsertBinormal(Marshal.GetFunctionPointerForDelegate(s_OnInsertBinormal));
			selroRexSetInsertUV(Marshal.GetFunctionPointerForDelegate(s_OnInsertUV));
			selroRexSetInsertMaterial(Marshal.GetFunctionPointerForDelegate(s_OnInsertMaterial));
			selroRexSetPostSetting(Marshal.GetFunctionPointerForDelegate(s_OnPostSetting));
			selroRexSetClearMeshData(Marshal.GetFunctionPointerForDelegate(s_OnClearMeshData));
			selroRexSetOnPolygonCreated(Marshal.GetFunctionPointerForDelegate(s_OnPolygonCreated));
		}

		/// <summary>
		/// Runs the native Cleanup first, calls UnInit once for each registered model, and only
		/// then empties the registry.
		/// </summary>
		~BSPStatic()
		{
			Cleanup();
			for (var i = 0; i < Models.Count; ++i)
			{
				UnInit();
			}

			Models.Clear();
		}

		/// <summary>
		/// Overwrites every pointer set in InitModule with IntPtr.Zero.
		/// </summary>
		public override void UnInitModule()
		{
			selroRexSetOnCreateMeshFailed(IntPtr.Zero);
			selroRexSetOnMeshCreated(IntPtr.Zero);
			selroRexSetInsertVertex(IntPtr.Zero);
			selroRexSetInsertVertexIndex(IntPtr.Zero);
			selroRexSetReset(IntPtr.Zero);
			selroRexSetInsertNormal(IntPtr.Zero);
			selroRexSetInsertTangent(IntPtr.Zero);
			selroRexSetInsertBinormal(IntPtr.Zero);
			selroRexSetInsertUV(IntPtr.Zero);
			selroRexSetInsertMaterial(IntPtr.Zero);
			selroRexSetPostSetting(IntPtr.Zero);
			selroRexSetClearMeshData(IntPtr.Zero);
			selroRexSetOnPolygonCreated(IntPtr.Zero);
		}

		/// <summary>
		/// Call this after model.innerData is set and before native code builds meshes for it;
		/// otherwise the callbacks' lookups return nulls and do nothing.
		/// </summary>
		public void PostInitModel(BaseModel model, MeshFactory meshFact, PolygonFactory polyFact)
		{
			var modelData = new ModelData()
			{
				model = model,
				meshFactory = meshFact,
				polyFactory = polyFact,
			};
			Models.Add(model.innerData, modelData);
		}

		public void PostDestroyModel(IntPtr innerData)
		{
			try
			{
				Models.Remove(innerData); // must remove innerData before ModelOnDestroy, this function will clear c++ data and __call__CB_Reset, 
				// then GetData will not find innerData in Models, model data get no changed .
				ModelOnDestroy(innerData);
			}
			catch (Exception ex)
			{
				// Errors from native destruction are logged and not rethrown, so UnInit below
				// still runs.
				Debug.LogError("BSPStatic.Destroy exception: " + ex.Message);
			}
			UnInit();
		}
	}
}
