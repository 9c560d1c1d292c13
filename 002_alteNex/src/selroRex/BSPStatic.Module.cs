using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MinoLix.Core.StatePattern.Runtime;
using MinoLix.Core.Utility;
using UnityEngine;

namespace alteNex.selroRex
{
	public partial class BSPStatic : LibraryInitializer<BSPStatic>
	{
		/// <summary>
		/// Groups the editor model with the builders that receive its mesh and polygon callbacks.
		/// </summary>
		struct ModelData
		{
			public BaseModel model;
			public MeshFactory meshFactory;
			public PolygonFactory polyFactory;
		}

		/// <summary>
		/// Keyed by the model's native pointer, the same value that native callbacks pass back.
		/// </summary>
		Dictionary<IntPtr, ModelData> Models = new Dictionary<IntPtr, ModelData>();

		public override void InitModule()
		{
			// delegate callback functions.
			selroRexSetOnCreateMeshFailed(Marshal.GetFunctionPointerForDelegate(new CB_OnCreateMeshFailed(OnCreateMeshFailed)));
			selroRexSetOnMeshCreated(Marshal.GetFunctionPointerForDelegate(new CB_OnMeshCreated(OnMeshCreated)));
			selroRexSetInsertVertex(Marshal.GetFunctionPointerForDelegate(new CB_InsertVertex(OnInsertVertex)));
			selroRexSetInsertVertexIndex(Marshal.GetFunctionPointerForDelegate(new CB_InsertVertexIndex(OnInsertVertexIndex)));
			selroRexSetReset(Marshal.GetFunctionPointerForDelegate(new CB_Reset(Reset)));
			selroRexSetInsertNormal(Marshal.GetFunctionPointerForDelegate(new CB_InsertNormal(OnInsertNormal)));
			selroRexSetInsertTangent(Marshal.GetFunctionPointerForDelegate(new CB_InsertTangent(OnInsertTangent)));
			selroRexSetInsertBinormal(Marshal.GetFunctionPointerForDelegate(new CB_InsertBinormal(OnInsertBinormal)));
			selroRexSetInsertUV(Marshal.GetFunctionPointerForDelegate(new CB_InsertUV(OnInsertUV)));
			selroRexSetInsertMaterial(Marshal.GetFunctionPointerForDelegate(new CB_InsertMaterial(OnInsertMaterial)));
			selroRexSetPostSetting(Marshal.GetFunctionPointerForDelegate(new CB_PostSetting(OnPostSetting)));
			selroRexSetClearMeshData(Marshal.GetFunctionPointerForDelegate(new CB_ClearMeshData(OnClearMeshData)));
			selroRexSetOnPolygonCreated(Marshal.GetFunctionPointerForDelegate(new CB_OnPolygonCreated(OnPolygonCreated)));
		}

		/// <summary>
		/// Runs Cleanup and then calls UnInit once for each model still registered, before the map
		/// is cleared.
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
		/// Passing IntPtr.Zero unregisters each callback so the native side holds no pointer into
		/// managed code.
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

		public void PostInitModel(BaseModel model, MeshFactory meshFact, PolygonFactory polyFact)
		{
			var modelData = new ModelData()
			{
				model = model,
				meshFactory = meshFact,
				polyFactory = polyFact,
			};
			// Dictionary.Add throws if the same native pointer is registered twice.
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
				Debug.LogError("BSPStatic.Destroy exception: " + ex.Message);
			}
			// Runs even when removal or native destroy throws, because the exception is caught and
			// only logged.
			UnInit();
		}
	}
}
