/*
 * Base for serializable brush builders that exchange an attribute struct with native code.
 * InitData<T> fills the struct with native defaults for builderType, and ApplyData<T> sends the
 * struct to be applied to a brush.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PritaDex.Utility;
using UnityEngine;

namespace alteNex.selroRex
{
	[System.Serializable]
	public abstract class Builder
	{
		public BuilderType builderType { get; set; }
		protected List<CachedData> cachedDatas = new List<CachedData>();

		public Builder(BuilderType type)
		{
			builderType = type;
		}

		public abstract void InitData(System.IntPtr modelData);

		public abstract bool ApplyData(System.IntPtr modelData, System.IntPtr brushData);

		/// <summary>
		/// Runs Test on every cached entry without stopping early; the result is true if any test
		/// fails and false for an empty list.
		/// </summary>
		public bool isDirty
		{
			get
			{
				var dirty = false;

				for (var index = 0; index < cachedDatas.Count; ++index)
				{
					dirty |= !cachedDatas[index].Test();
				}

				return dirty;
			}
		}

		public virtual void RegisterCached() { }

		/// <summary>
		/// attr is copied into unmanaged memory, overwritten there by native defaults for this
		/// builder type, read back into attr, and then freed.
		/// </summary>
		protected void InitData<T>(IntPtr modelData, ref T attr)
		{
			var pData = System.IntPtr.Zero;
			StaticFuncs.InitIntPtrFromStruct(ref pData, attr);
			BSPStatic.BuilderApplyDefault(modelData, (int)builderType, pData);
			attr = Marshal.PtrToStructure<T>(pData);
			Marshal.FreeHGlobal(pData);
		}

		/// <summary>
		/// The unmanaged copy of attr is freed right after the native call, so native code must not
		/// keep pData.
		/// </summary>
		protected bool ApplyData<T>(IntPtr modelData, IntPtr brushData, T attr)
		{
			var pData = System.IntPtr.Zero;
			StaticFuncs.InitIntPtrFromStruct(ref pData, attr);
			var size = Marshal.SizeOf(attr);
			var result = BSPStatic.BuilderApplyData(modelData, brushData, pData);
			Marshal.FreeHGlobal(pData);
			return result;
		}
	}
}
