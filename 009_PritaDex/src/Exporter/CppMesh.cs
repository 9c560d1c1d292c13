/*
 * Converts a Unity mesh into native mesh objects of the VisionAPI library and reads such objects
 * back as Unity vectors. CppMesh, CppMeshData and CppMeshElement each hold one native handle, made
 * by their parameterless constructor or taken from a caller, and their instance methods pass that
 * handle to a matching native export. InitFromMesh fills one CppMeshData with transformed
 * vertices, indices, normals, tangents, UVs and one element per submesh, then attaches it to a
 * CppMesh. The CppMeshData readers apply the inverse of each export step, so positions, winding
 * and UVs come back as Unity had them. Native instances are released only through the Destory or
 * Destroy methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
	/// <summary>
	/// A mesh as the native library holds it: a name and a list of mesh-data handles.
	/// </summary>
	public class CppMesh
	{
		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr CreateMeshInstance();

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void DestroyMeshInstance(IntPtr id);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void GetMeshName(IntPtr id, IntPtr info);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void SetMeshName(IntPtr id, IntPtr info);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern int GetMeshDataCount(IntPtr id);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr GetMeshData(IntPtr id, int index);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void AddMeshData(IntPtr id, IntPtr MeshData);

		/// <summary>
		/// Zero until a constructor runs; the constructor taking a handle wraps it as given, so
		/// this wrapper and whoever made the handle share one native instance.
		/// </summary>
		private IntPtr m_MeshId = System.IntPtr.Zero;


		public CppMesh()
		{
			m_MeshId = CreateMeshInstance();
		}

		public CppMesh(IntPtr MeshId)
		{
			m_MeshId = MeshId;
		}

		/// <summary>
		/// Frees the native mesh; the handle stays in the field, so no further call should use this
		/// wrapper.
		/// </summary>
		public void Destory()
		{
			DestroyMeshInstance(m_MeshId);
		}

		public IntPtr GetInPtr()
		{
			return m_MeshId;
		}

		/// <summary>
		/// The error code comes from DataUtilsWrapper, keyed by this mesh's handle.
		/// </summary>
		public int GetErrorCode()
		{
			return DataUtilsWrapper.GetErrorCode(m_MeshId);
		}

		public int GetMeshDataCount()
		{
			return GetMeshDataCount(m_MeshId);
		}

		public IntPtr GetMeshData(int index)
		{
			return GetMeshData(m_MeshId, index);
		}

		public void AddMeshData(IntPtr MeshData)
		{
			AddMeshData(m_MeshId, MeshData);
		}

		/// <summary>
		/// The native side writes a FILEINFO into a block sized for it; the block is copied back
		/// into a managed struct, its marshalled contents and the block itself are released, and
		/// only then is the path read from the copy.
		/// </summary>
		public string GetMeshName()
		{
			FILEINFO info = FILEINFO.DefaultConstruct();
			IntPtr structPtr = Marshal.AllocHGlobal(Marshal.SizeOf<FILEINFO>(info));
			GetMeshName(m_MeshId, structPtr);
			info = (FILEINFO)Marshal.PtrToStructure(structPtr, typeof(FILEINFO));
			Marshal.DestroyStructure(structPtr, typeof(FILEINFO));
			Marshal.FreeHGlobal(structPtr);
			return info.GetPath();
		}

		/// <summary>
		/// StructureToPtr gets false for deleting old contents because the block is fresh from
		/// AllocHGlobal and holds nothing to free; DestroyStructure afterwards releases what
		/// StructureToPtr allocated for the struct's fields.
		/// </summary>
		public void SetMeshName(string MeshName)
		{
			FILEINFO info = FILEINFO.DefaultConstruct();
			info.InitFromString(MeshName);
			IntPtr structPtr = Marshal.AllocHGlobal(Marshal.SizeOf<FILEINFO>(info));
			Marshal.StructureToPtr<FILEINFO>(info, structPtr, false);
			SetMeshName(m_MeshId, structPtr);
			Marshal.DestroyStructure(structPtr, typeof(FILEINFO));
			Marshal.FreeHGlobal(structPtr);
		}

		/// <summary>
		/// Returns false, logging an error, when obj is null or lacks a MeshFilter, a MeshRenderer
		/// or a shared mesh, when submesh and material counts differ, when there are no normals or
		/// their count differs from the tangents', or when any material is null. On success
		/// cppMesh, which must already wrap a native mesh, gets one more mesh-data handle.
		/// </summary>
		public static bool InitFromMesh(GameObject obj, ref CppMesh cppMesh)
		{
			if (obj == null)
			{
				Debug.LogError("[InitFromMesh] 空对象!");
				return false;
			}

			//mesh filter and mesh render
			var filter = obj.GetComponent<MeshFilter>();
			var ren = obj.GetComponent<MeshRenderer>();

			if (filter == null || ren == null || filter.sharedMesh == null || filter.sharedMesh.subMeshCount != ren.sharedMaterials.Length
				|| filter.sharedMesh.normals.Length == 0 || filter.sharedMesh.normals.Length != filter.sharedMesh.tangents.Length
				|| ren.sharedMaterials.Any(m => m == null))
			{
				Debug.LogError("[InitFromMesh] 参数不合法，请检查法线、材质等!");
				return false;
			}
			
			var sharedMesh = filter.sharedMesh;
			CppMeshData meshData = new CppMeshData();

			//format vertex data for vision3d
			Vector3[] vec = sharedMesh.vertices;
			// Each vertex is moved by RENDER_MATRIX and then scaled by 100, so one that
			// RENDER_MATRIX maps to (1, 0, 0.5) is stored as (100, 0, 50); GetVertexBuffer undoes
			// both steps.
			for (int i = 0; i < sharedMesh.vertexCount; i++)
			{
				vec[i] = DataUtilsWrapper.RENDER_MATRIX.MultiplyPoint(vec[i]) * 100f;
			}
			meshData.SetVertexBuffer(vec);

			//format vertex index for vision3d
			var triangles = sharedMesh.triangles;
			// Swapping the first two indices of each triangle reverses its winding, (0, 1, 2)
			// becoming (1, 0, 2); CppMeshData.GetTriangles swaps them back.
			for (int i = 0; i < triangles.Length; i += 3)
			{
				var temp = triangles[i];
				triangles[i] = triangles[i + 1];
				triangles[i + 1] = temp;
			}
			meshData.SetVertexIndexBuffer(triangles);

			//format vertex normals & tangents for vision3d
			var normals = sharedMesh.normals;
			var tangents = sharedMesh.tangents;
			meshData.SetNormalsBuffer(normals, tangents);

			//format vertex Uvs for vision3d
			var uvs = sharedMesh.uv;
			// UVs are flipped vertically, a v of 0.25 being stored as 0.75; GetUVList applies the
			// same flip to restore them.
			for (int i = 0; i < uvs.Length; i++)
			{
				uvs[i].y = 1.0f - uvs[i].y;
			}
			meshData.SetUVBuffer(uvs);

			//format mesh element for vision3d
			int firstindex = 0;
			int count = sharedMesh.subMeshCount;
			if (sharedMesh.subMeshCount > 0)
			{
				CppMeshElement[] meshElements = new CppMeshElement[count];
				for (int i = 0; i < sharedMesh.subMeshCount; i++)
				{
					CppMeshElement element = new CppMeshElement();
					// Each element's material is the name of the renderer's material at the same
					// index, passed through ResourceNameOfInstance.
					string resourcePath = ren.sharedMaterials[i].name.ResourceNameOfInstance();
					element.SetElementMaterial(resourcePath);

					int[] submesh = sharedMesh.GetTriangles(i);
					element.SetTriangles(firstindex, sharedMesh.GetTriangles(i).Length / 3);
					firstindex += submesh.Length;

					meshElements[i] = element;
				}

				meshData.SetMeshElements(meshElements);
			}
			
			//pass ptr to cppMesh object for vision3d
			cppMesh.AddMeshData(meshData.GetInPtr());
			return true;
		}
	}

	/// <summary>
	/// One native mesh-data block: vertex, index, normal, tangent, binormal and UV buffers, plus
	/// elements that give each material a triangle range of the index buffer.
	/// </summary>
	public class CppMeshData
	{
		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr CreateMeshDataInstance();
		
		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void DestroyMeshDataInstance(IntPtr id);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern int GetVertexIndexCount(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void GetMeshName(IntPtr id, IntPtr info);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr GetVertexIndexBuffer(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern int GetVertexCount(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr GetVertexBuffer(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern int GetNormalCount(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern int GetUVCount(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr GetNormalBuffer(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr GetTangentBuffer(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr GetBinormalBuffer(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr GetUVBuffer(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern int GetMeshElementCount(IntPtr inst);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr GetMeshElement(IntPtr inst, int nIndex);
		
		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void SetMeshElements(IntPtr inst, IntPtr inBuffer, int nCount);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void SetNormalsBuffer(IntPtr inst, IntPtr inNormalBuffer, IntPtr inTangentBuffer, IntPtr inBinormalBuffer, int nCount);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void SetVertexBuffer(IntPtr inst, IntPtr inBuffer, int nCount);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void SetVertexIndexBuffer(IntPtr inst, IntPtr inBuffer, int nCount);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void SetUVBuffer(IntPtr inst, IntPtr inBuffer, int nCount);


		/// <summary>
		/// Native handle; an instance built from a handle shares it with its source, and Destroy
		/// releases it for both.
		/// </summary>
		private IntPtr m_MeshDataId = System.IntPtr.Zero;

		public CppMeshData()
		{
			m_MeshDataId = CreateMeshDataInstance();
		}

		public CppMeshData(IntPtr MeshDataId)
		{
			m_MeshDataId = MeshDataId;
		}

		public IntPtr GetInPtr()
		{
			return m_MeshDataId;
		}

		public void Destroy()
		{
			DestroyMeshDataInstance(m_MeshDataId);
		}

		public int GetVertexIndexCount()
		{
			return GetVertexIndexCount(m_MeshDataId);
		}

		/// <summary>
		/// Reads GetVertexIndexCount 32-bit ints at a 4-byte stride from the native buffer; a count
		/// of zero gives an empty list.
		/// </summary>
		public List<int> GetVertexIndexBuffer()
		{
			int count = this.GetVertexIndexCount();
			IntPtr data = GetVertexIndexBuffer(m_MeshDataId);

			List<int> result = new List<int>();
			for (int i = 0; i < count; i++)
			{
				int num = Marshal.ReadInt32(data, i * 4);
				result.Add(num);
			}
			
			return result;
		}

		public int GetVertexCount()
		{
			return GetVertexCount(m_MeshDataId);
		}

		/// <summary>
		/// Returns null when bytes is shorter than the type's marshalled size; otherwise only the
		/// first size bytes are copied to an unmanaged block and read as the struct.
		/// </summary>
		public static object bytesToStruct(byte[] bytes, Type type)
		{
			int size = Marshal.SizeOf(type);
			if (bytes.Length < size)
			{
				return null;
			}

			IntPtr ptr = Marshal.AllocHGlobal(size);
			Marshal.Copy(bytes, 0, ptr, size);

			object obj = Marshal.PtrToStructure(ptr, type);
			Marshal.FreeHGlobal(ptr);
			return obj;
		}

		/// <summary>
		/// Copies count FVector-sized records out of the native buffer in one block and reads each
		/// record on its own; a count below one gives an empty list. The matrix scales by 0.01
		/// first and then applies RENDER_MATRIX's inverse, so a stored (100, 0, 50) becomes (1, 0,
		/// 0.5) and then the vertex InitFromMesh started from.
		/// </summary>
		public List<Vector3> GetVertexBuffer()
		{
			int count = this.GetVertexCount();
			if (count < 1)
			{
				return new List<Vector3>();
			}

			int structsize = Marshal.SizeOf(typeof(FVector));
			byte[] bytes = new byte[count * structsize];
			FVector[] data = new FVector[count];

			Marshal.Copy(GetVertexBuffer(m_MeshDataId), bytes, 0, count * structsize);
			for (int i = 0; i < count; i++)
			{
				byte[] block = new byte[structsize];
				Array.Copy(bytes, i * structsize, block, 0, structsize);
				data[i] = (FVector)bytesToStruct(block, typeof(FVector));
			}

			var NM_MATRIX = DataUtilsWrapper.RENDER_MATRIX.inverse * Matrix4x4.Scale(new Vector3(0.01f, 0.01f, 0.01f));
			return TransformPoint(data.ToList(), NM_MATRIX);
		}

		public int GetNormalCount()
		{
			return GetNormalCount(m_MeshDataId);
		}

		public int GetUVCount()
		{
			return GetUVCount(m_MeshDataId);
		}

		/// <summary>
		/// Normals are read like vertices but mapped with RENDER_MATRIX's transpose, which undoes
		/// the export's RENDER_MATRIX step when its 3x3 part is orthogonal, as with a rotation or
		/// an axis swap; MultiplyVector ignores any translation.
		/// </summary>
		public List<Vector3> GetNormalList()
		{
			int count = this.GetNormalCount();
			if (count < 1)
			{
				return new List<Vector3>();
			}

			int structsize = Marshal.SizeOf(typeof(FVector));
			byte[] bytes = new byte[count * structsize];
			FVector[] data = new FVector[count];

			Marshal.Copy(GetNormalBuffer(m_MeshDataId), bytes, 0, count * structsize);
			for (int i = 0; i < count; i++)
			{
				byte[] block = new byte[structsize];
				Array.Copy(bytes, i * structsize, block, 0, structsize);
				data[i] = (FVector)bytesToStruct(block, typeof(FVector));
			}
			
			var NM_MATRIX = DataUtilsWrapper.RENDER_MATRIX.transpose;
			return TransformVector(data.ToList(), NM_MATRIX);
		}

		/// <summary>
		/// Tangents use the normal count, since SetNormalsBuffer sends normals, tangents and
		/// binormals with a single count.
		/// </summary>
		private FVector[] GetTangentBuffer()
		{
			int count = this.GetNormalCount();
			if (count < 1)
			{
				return new List<FVector>().ToArray();
			}

			int structsize = Marshal.SizeOf(typeof(FVector));
			byte[] bytes = new byte[count * structsize];
			FVector[] data = new FVector[count];

			Marshal.Copy(GetTangentBuffer(m_MeshDataId), bytes, 0, count * structsize);
			for (int i = 0; i < count; i++)
			{
				byte[] block = new byte[structsize];
				Array.Copy(bytes, i * structsize, block, 0, structsize);
				data[i] = (FVector)bytesToStruct(block, typeof(FVector));
			}

			return data;
		}

		/// <summary>
		/// Rebuilds Unity's four-component tangents: w is 1 when cross(normal, tangent) points the
		/// same way as the stored binormal and -1 otherwise, including when the dot product is
		/// exactly zero. InitFromMesh stored the binormal as that cross product times the original
		/// w, so the sign comes back.
		/// </summary>
		public List<Vector4> GetTangentList()
		{
			if (this.GetNormalCount() < 1)
			{
				return new List<Vector4>();
			}

			Matrix4x4 NM_MATRIX = DataUtilsWrapper.RENDER_MATRIX.transpose;
			List<Vector3> tangents = TransformVector(this.GetTangentBuffer().ToList(), NM_MATRIX);
			List<Vector3> normals = this.GetNormalList();
			List<Vector3> binormals = this.GetBinormalList();

			List<Vector4> result = new List<Vector4>();
			for (int i = 0; i < tangents.Count; i++)
			{
				float sign = Vector3.Dot(Vector3.Cross(normals[i], tangents[i]), binormals[i]) > 0 ? 1 : -1;
				result.Add(new Vector4(tangents[i].x, tangents[i].y, tangents[i].z, sign));
			}

			return result;
		}

		public List<Vector3> GetBinormalList()
		{
			int count = this.GetNormalCount();
			if (count < 1)
			{
				return new List<Vector3>();
			}

			int structsize = Marshal.SizeOf(typeof(FVector));
			byte[] bytes = new byte[count * structsize];
			FVector[] data = new FVector[count];

			Marshal.Copy(GetBinormalBuffer(m_MeshDataId), bytes, 0, count * structsize);
			for (int i = 0; i < count; i++)
			{
				byte[] block = new byte[structsize];
				Array.Copy(bytes, i * structsize, block, 0, structsize);
				data[i] = (FVector)bytesToStruct(block, typeof(FVector));
			}

			var NM_MATRIX = DataUtilsWrapper.RENDER_MATRIX.transpose;
			return TransformVector(data.ToList(), NM_MATRIX);
		}

		/// <summary>
		/// Reads count FVector2D records the same way as the vector buffers; a count below one
		/// gives an empty array.
		/// </summary>
		private FVector2D[] GetUVBuffer()
		{
			int count = this.GetUVCount();
			if (count < 1)
			{
				return new List<FVector2D>().ToArray();
			}

			int structsize = Marshal.SizeOf(typeof(FVector2D));
			byte[] bytes = new byte[count * structsize];
			FVector2D[] data = new FVector2D[count];

			Marshal.Copy(GetUVBuffer(m_MeshDataId), bytes, 0, count * structsize);
			for (int i = 0; i < count; i++)
			{
				byte[] block = new byte[structsize];
				Array.Copy(bytes, i * structsize, block, 0, structsize);
				data[i] = (FVector2D)bytesToStruct(block, typeof(FVector2D));
			}

			return data;
		}

		/// <summary>
		/// A null list from TransformToVector2 gives an empty list; otherwise v becomes 1 - v,
		/// undoing the flip InitFromMesh applied.
		/// </summary>
		public List<Vector2> GetUVList()
		{
			List<Vector2> array = FVector2D.TransformToVector2(this.GetUVBuffer().ToList());
			if (array != null)
			{
				for (int i = 0; i < array.Count; i++)
				{
					Vector2 item = new Vector2(array[i].x, 1f - array[i].y);
					array[i] = item;
				}
				return array;
			}
			return new List<Vector2>();
		}

		/// <summary>
		/// Direction transform: MultiplyVector uses only the matrix's 3x3 part; a null conversion
		/// result gives an empty list.
		/// </summary>
		protected List<Vector3> TransformVector(List<FVector> array, Matrix4x4 matrix)
		{
			List<Vector3> list = new List<Vector3>();
			List<Vector3> list2 = FVector.TransformToVector3(array);
			if (list2 != null)
			{
				foreach (Vector3 current in list2)
				{
					list.Add(matrix.MultiplyVector(current));
				}
			}
			return list;
		}

		/// <summary>
		/// Position transform: MultiplyPoint also applies the matrix's translation; a null
		/// conversion result gives an empty list.
		/// </summary>
		protected List<Vector3> TransformPoint(List<FVector> array, Matrix4x4 matrix)
		{
			List<Vector3> list = new List<Vector3>();
			List<Vector3> list2 = FVector.TransformToVector3(array);
			if (list2 != null)
			{
				foreach (Vector3 current in list2)
				{
					list.Add(matrix.MultiplyPoint(current));
				}
			}
			return list;
		}

		//mesh element
		public int GetMeshElementCount()
		{
			return GetMeshElementCount(m_MeshDataId);
		}
		
		public IntPtr GetMeshElement(int index)
		{
			return GetMeshElement(m_MeshDataId, index);
		}

		/// <summary>
		/// count is a number of triangles, so 3 × count indices are taken from firstIndex, e.g.
		/// first index 36 and 6 triangles give indices 36 to 53; GetRange throws if that runs past
		/// the buffer's end. Swapping the first two of each triple undoes InitFromMesh's winding
		/// change.
		/// </summary>
		public List<int> GetTriangles(int firstIndex, int count)
		{
			var result = this.GetVertexIndexBuffer().GetRange(firstIndex, 3 * count);
			for (int i = 0; i < result.Count; i += 3)
			{
				int temp = result[i];
				result[i] = result[i + 1];
				result[i + 1] = temp;
			}

			return result;
		}

		/// <summary>
		/// The count passed is the number of vertices, not bytes; data starts at zero and
		/// StaticFuncs.InitIntPtrFromStructArray sets it before the native call.
		/// </summary>
		public void SetVertexBuffer(Vector3[] Inbuffer)
		{
			IntPtr data = System.IntPtr.Zero;
			StaticFuncs.InitIntPtrFromStructArray<Vector3>(ref data, Inbuffer);
			SetVertexBuffer(m_MeshDataId, data, Inbuffer.Length);
		}

		public void SetVertexIndexBuffer(int[] Inbuffer)
		{
			IntPtr data = System.IntPtr.Zero;
			StaticFuncs.InitIntPtrFromStructArray<int>(ref data, Inbuffer);
			SetVertexIndexBuffer(m_MeshDataId, data, Inbuffer.Length);
		}

		/// <summary>
		/// Normals, tangents and binormals are all sent with the normal count; the loop covers only
		/// inTangentBuffer's length, so the two arrays are expected to match, as InitFromMesh
		/// checks. The caller's normal array is transformed in place.
		/// </summary>
		public void SetNormalsBuffer(Vector3[] inNormalBuffer, Vector4[] inTangentBuffer)
		{
			IntPtr normalData = System.IntPtr.Zero;
			IntPtr tangentData = System.IntPtr.Zero;
			IntPtr binormalData = System.IntPtr.Zero;

			// Unlike vertices, directions get no scaling: only RENDER_MATRIX's 3x3 part applies,
			// through MultiplyVector.
			Matrix4x4 NM_MATRIX = DataUtilsWrapper.RENDER_MATRIX;

			Vector3[] tangents = new Vector3[inNormalBuffer.Length];
			Vector3[] binormals = new Vector3[inNormalBuffer.Length];
			for (int i = 0; i < inTangentBuffer.Length; i++)
			{
				// The tangent's w component is dropped when the Vector4 is assigned to a Vector3.
				tangents[i] = inTangentBuffer[i];
				// The binormal is built from the untransformed normal and tangent, signed by the
				// tangent's w, and then transformed like them.
				binormals[i] = NM_MATRIX.MultiplyVector(Vector3.Cross(inNormalBuffer[i], tangents[i]) * inTangentBuffer[i].w);
				tangents[i] = NM_MATRIX.MultiplyVector(tangents[i]);
				inNormalBuffer[i] = NM_MATRIX.MultiplyVector(inNormalBuffer[i]);
			}

			StaticFuncs.InitIntPtrFromStructArray<Vector3>(ref normalData, inNormalBuffer);
			StaticFuncs.InitIntPtrFromStructArray<Vector3>(ref tangentData, tangents);
			StaticFuncs.InitIntPtrFromStructArray<Vector3>(ref binormalData, binormals);
			SetNormalsBuffer(m_MeshDataId, normalData, tangentData, binormalData, inNormalBuffer.Length);
		}

		public void SetUVBuffer(Vector2[] Inbuffer)
		{
			IntPtr data = System.IntPtr.Zero;
			StaticFuncs.InitIntPtrFromStructArray<Vector2>(ref data, Inbuffer);
			SetUVBuffer(m_MeshDataId, data, Inbuffer.Length);
		}
		
		/// <summary>
		/// The native side receives an array of element handles in the order given, which
		/// InitFromMesh makes submesh order.
		/// </summary>
		public void SetMeshElements(CppMeshElement[] materials)
		{
			IntPtr[] ptr = new IntPtr[materials.Length];
			for (int i = 0; i < materials.Length; i++)
			{
				ptr[i] = materials[i].GetInPtr();
			}

			IntPtr data = System.IntPtr.Zero;
			StaticFuncs.InitIntPtrFromStructArray<IntPtr>(ref data, ptr);
			SetMeshElements(m_MeshDataId, data, ptr.Length);
		}

		/// <summary>
		/// Raw pointers into the native buffers, with none of the conversion or RENDER_MATRIX
		/// mapping the list readers apply.
		/// </summary>
		public IntPtr GetVertexIndexBufferIntPtr()
		{
			return GetVertexIndexBuffer(m_MeshDataId);
		}

		public IntPtr GetVertexBufferIntPtr()
		{
			return GetVertexBuffer(m_MeshDataId);
		}

		public IntPtr GetNormalBufferIntPtr()
		{
			return GetNormalBuffer(m_MeshDataId);
		}

		public IntPtr GetTangentBufferIntPtr()
		{
			return GetTangentBuffer(m_MeshDataId);
		}

		public IntPtr GetBinormalBufferIntPtr()
		{
			return GetBinormalBuffer(m_MeshDataId);
		}

		public IntPtr GetUVBufferIntPtr()
		{
			return GetUVBuffer(m_MeshDataId);
		}
	}

	/// <summary>
	/// One material slot of a mesh-data block: a material name and a triangle range whose first
	/// index counts indices and whose size counts triangles.
	/// </summary>
	public class CppMeshElement
	{
		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern IntPtr CreateMeshElementInstance();
		
		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void DestroyMeshElementInstance(IntPtr id);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void GetElementMaterial(IntPtr id, IntPtr info);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern int GetFirstIndex(IntPtr id);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern int GetNumTriangles(IntPtr id);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void SetElementMaterial(IntPtr id, IntPtr info);

		[DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		static extern void SetTriangles(IntPtr id, int nFirstIndex, int nNumTriangles);

		/// <summary>
		/// Same ownership as CppMesh: a created or given handle, released only by Destory.
		/// </summary>
		private IntPtr m_MeshElementID = System.IntPtr.Zero;

		public CppMeshElement()
		{
			m_MeshElementID = CreateMeshElementInstance();
		}

		public CppMeshElement(System.IntPtr id)
		{
			m_MeshElementID = id;
		}

		public IntPtr GetInPtr()
		{
			return m_MeshElementID;
		}

		public void Destory()
		{
			DestroyMeshElementInstance(m_MeshElementID);
		}
		
		public int GetFirstIndex()
		{
			return GetFirstIndex(m_MeshElementID);
		}

		public int GetNumTriangles()
		{
			return GetNumTriangles(m_MeshElementID);
		}

		/// <summary>
		/// Uses the same allocate, fill, copy back and release sequence as CppMesh.GetMeshName.
		/// </summary>
		public string GetMaterial()
		{
			FILEINFO info = FILEINFO.DefaultConstruct();
			IntPtr structPtr = Marshal.AllocHGlobal(Marshal.SizeOf<FILEINFO>(info));
			GetElementMaterial(m_MeshElementID, structPtr);
			info = (FILEINFO)Marshal.PtrToStructure(structPtr, typeof(FILEINFO));
			Marshal.DestroyStructure(structPtr, typeof(FILEINFO));
			Marshal.FreeHGlobal(structPtr);
			return info.GetPath();
		}

		/// <summary>
		/// nFirstIndex is an offset into the index buffer in indices; nNumTriangles is a count of
		/// triangles, each three indices.
		/// </summary>
		public void SetTriangles(int nFirstIndex, int nNumTriangles)
		{
			SetTriangles(m_MeshElementID, nFirstIndex, nNumTriangles);
		}

		/// <summary>
		/// Same marshalling sequence as CppMesh.SetMeshName, with the material name in place of the
		/// mesh name.
		/// </summary>
		public void SetElementMaterial(string MatName)
		{
			FILEINFO info = FILEINFO.DefaultConstruct();
			info.InitFromString(MatName);
			IntPtr structPtr = Marshal.AllocHGlobal(Marshal.SizeOf<FILEINFO>(info));
			Marshal.StructureToPtr<FILEINFO>(info, structPtr, false);
			SetElementMaterial(m_MeshElementID, structPtr);
			Marshal.DestroyStructure(structPtr, typeof(FILEINFO));
			Marshal.FreeHGlobal(structPtr);
		}
	}
}
