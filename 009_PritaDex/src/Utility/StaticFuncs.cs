/*
 * Shared exporter helpers, covering native file and folder dialogs from VisionAPI, directory
 * cleanup, and scene-hierarchy mesh naming. They also include list insertion, time stamps, Unity
 * material reads, path checks and a crash-dump hook. The largest group moves data between managed
 * values and unmanaged memory. The InitIntPtrFrom* methods allocate a block with
 * Marshal.AllocHGlobal and copy structs, arrays or bytes into it. FreeIntPtr or
 * Marshal.FreeHGlobal releases such a block, and ReadPtrToObjects* walk a native array back into
 * managed values. Blocks from the Init helpers belong to the caller.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace PritaDex.Utility
{
    public static class StaticFuncs
    {
        /// <summary>
        /// These imports use CharSet.Unicode, so string arguments go out as UTF-16, matching the
        /// PtrToStringUni reads of the selected path.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            private static extern IntPtr CreateFolderDialog();
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            private static extern IntPtr CreateFolderDialogEx();
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            private static extern IntPtr CreateFileDialog(string initFilter);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            private static extern IntPtr CreateSaveDialog(string initPath , string initFilename , string initFilter, string initDefExt);

        /// <summary>
        /// Shows the dialog modally over hParent. The wrappers below treat a nonzero result as a
        /// confirmed selection.
        /// </summary>
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            private static extern Int32 DoModal(IntPtr pDialog, IntPtr hParent, string title);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            private static extern IntPtr GetSelectedPath(IntPtr pDialog);
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
            private static extern void DestroyDialog(IntPtr pDialog);

        /// <summary>
        /// With no explicit CallingConvention, this import uses the platform default rather than
        /// the Cdecl of the imports above.
        /// </summary>
        [DllImport("VisionAPI", CharSet = CharSet.Unicode)]
            private static extern void DumpFile(IntPtr pExceptionInfo, String path);

        /// <summary>
        /// Flow shared by the three Display methods: create the native dialog, run it, copy the
        /// chosen path if the result is nonzero, destroy the dialog, and return the result. If
        /// creation yields a null pointer, the method returns 0. In that case, and when DoModal
        /// returns 0, selectedPath keeps its incoming value.
        /// </summary>
        public static int DisplayFolderSelect(IntPtr hParent, string title, ref string selectedPath)
        {
            IntPtr FileDialogPtr = CreateFolderDialogEx();
            if (FileDialogPtr != IntPtr.Zero)
            {
                int nResult = DoModal(FileDialogPtr, hParent, title);
                if (nResult != 0)
                {
                    IntPtr strPtr = GetSelectedPath(FileDialogPtr);
                    selectedPath = Marshal.PtrToStringUni(strPtr);
                }
                DestroyDialog(FileDialogPtr);
                return nResult;
            }

            return 0;
        }

        public static int DisplayFileSelect(IntPtr hParent, string title, string filter, ref string selectedPath)
        {
            IntPtr FileDialogPtr = CreateFileDialog(filter);
            if (FileDialogPtr != IntPtr.Zero)
            {
                int nResult = DoModal(FileDialogPtr, hParent, title);
                if (nResult != 0)
                {
                    IntPtr strPtr = GetSelectedPath(FileDialogPtr);
                    selectedPath = Marshal.PtrToStringUni(strPtr);
                }
                DestroyDialog(FileDialogPtr);
                return nResult;
            }

            return 0;
        }

        /// <summary>
        /// The native constructor takes the filter before the default extension, the reverse of
        /// this method's parameters, so the call reorders them.
        /// </summary>
        public static int DisplaySaveDialog(IntPtr hParent, string title, string defFolder, string defFilename, string defExt, string filter, ref string selectedPath)
        {
            IntPtr FileDialogPtr = CreateSaveDialog(defFolder, defFilename, filter, defExt);
            if (FileDialogPtr != IntPtr.Zero)
            {
                int nResult = DoModal(FileDialogPtr, hParent, title);
                if (nResult != 0)
                {
                    IntPtr strPtr = GetSelectedPath(FileDialogPtr);
                    selectedPath = Marshal.PtrToStringUni(strPtr);
                }
                DestroyDialog(FileDialogPtr);
                return nResult;
            }

            return 0;
        }

        /// <summary>
        /// Empties the directory at path except for one subdirectory. Every subdirectory whose name
        /// differs from name is deleted recursively, then every file directly inside path is
        /// deleted. The directory itself and the kept subdirectory's contents remain, and a missing
        /// path does nothing.
        /// </summary>
        public static void DeleteDirectory(string path, string name)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            if (dir.Exists)
            {
                DirectoryInfo[] Directorys = dir.GetDirectories();
                foreach (DirectoryInfo Directory in Directorys)
                {
                    // string.Equals is ordinal and case-sensitive, so a name of "Cache" does not
                    // spare a folder named "cache".
                    if(!Directory.Name.Equals(name))
                        Directory.Delete(true);//递归删除子目录及子目录文件
                }
                FileInfo[] FileInfos = dir.GetFiles();//删除当前目录下的文件
                foreach (FileInfo file in FileInfos) 
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// Builds a dot-separated name from the mesh name prefixed by ancestor names, each cleaned
        /// by ResourceNameOfInstance. Example: mesh "Wheel_part2" on an object under "Car (1)"
        /// under root "Scene" gives "Wheel_part2", then "Car.Wheel_part2", then
        /// "Scene.Car.Wheel_part2". The _part cut then yields "Scene.Car.Wheel".
        /// </summary>
        public static string GetMeshFullURL(this MeshFilter mesh)
        {
            if (null == mesh || null == mesh.gameObject)
                return "";

            StringBuilder nameBuilder = new StringBuilder(GetValidMeshName(mesh));
            GameObject curGObj = mesh.gameObject;

            // An object with no parent gets the mesh name twice, for example "Cube.Cube". For an
            // empty mesh name, each GetValidMeshName call produces a different GUID.
            if (null == curGObj.transform.parent)
            {
                nameBuilder.Insert(0,string.Format("{0}.",GetValidMeshName(mesh)));
            }

            // Climbing stops at the root or at the first ancestor tagged NoExport. That ancestor
            // and everything above it are left out of the name.
            while (curGObj != null && curGObj.transform.parent != null && !curGObj.transform.parent.gameObject.CompareTag("NoExport"))
            {
                nameBuilder.Insert(0,string.Format("{0}.",ResourceNameOfInstance(curGObj.transform.parent.gameObject.name)));
                curGObj =  curGObj.transform.parent.gameObject;
            }
            string ret = nameBuilder.ToString();

            // Cuts at the first "_part" anywhere in the built string, which may sit inside an
            // ancestor name, and drops everything after it.
            if (ret.Contains("_part"))
                ret = ret.Remove(ret.IndexOf("_part"));

            return ret;
        }


        /// <summary>
        /// Inserts at nIndex when it is inside the list, otherwise appends, and returns where the
        /// item went. Example: with 3 items, nIndex -1 or 5 appends and returns 3, while nIndex 1
        /// inserts at 1 and returns 1.
        /// </summary>
        public static int ListAdd<T>(ref List<T> list, T item, int nIndex = -1)
        {
            int iRet = list.Count;

            if (nIndex < 0 || nIndex >= iRet)
            {
                list.Add(item);
                return iRet;
            }
            else
            {
                list.Insert(nIndex, item);
                return nIndex;
            }
        }


        /// <summary>
        /// Matches by reference identity, not Equals, so two equal but distinct objects are both
        /// added. Returns the existing or the new index.
        /// </summary>
        public static int ListAddUnique<T>(ref List<T> list, T item) where T : class 
        {
            int findIndex = list.FindIndex(test => ReferenceEquals(test, item));
            if (findIndex > -1)
                return findIndex;

            list.Add(item);
            return list.Count - 1;
        }

        /// <summary>
        /// Keeps the text after the last dot of the type's name. For example,
        /// "UnityEngine.MeshFilter" becomes "MeshFilter", and the nested
        /// "PritaDex.Exporter.CppEmWindow+TagSIZE" becomes "CppEmWindow+TagSIZE".
        /// </summary>
        public static string GetPureTypeName(Type type)
        {
            string retName = type.ToString();

            int pointIndex = retName.LastIndexOf('.');
            if (pointIndex > -1)
                retName = retName.Substring(pointIndex + 1);

            return retName;
        }

        /// <summary>
        /// DateTime.Now already has local kind, so ToLocalTime leaves it as it is. The format puts
        /// literal unit characters between the fields, while GetTimeString uses only digits and
        /// underscores.
        /// </summary>
        public static string GetFullTimeString()
        {
            System.DateTime currentTime = new System.DateTime();
            currentTime = System.DateTime.Now;
            currentTime = currentTime.ToLocalTime();
            return currentTime.ToString("yyyy年MM月dd日HH时mm分ss秒");
        }

        public static string GetTimeString()
        {
            System.DateTime currentTime = new System.DateTime();
            currentTime = System.DateTime.Now;
            currentTime = currentTime.ToLocalTime();
            return currentTime.ToString("yyyy_MM_dd_HH_mm_ss");
        }

        /// <summary>
        /// Returns the cleaned shared mesh name. An empty result is replaced by a new 32-hex-digit
        /// GUID, so the name is never empty when a mesh exists. Returns an empty string when the
        /// filter or its mesh is null.
        /// </summary>
        public static string GetValidMeshName(MeshFilter filter)
        {
            if (filter != null && filter.sharedMesh != null)
            {
                string meshName = ResourceNameOfInstance(filter.sharedMesh.name);
                if (meshName.Length == 0)
                    return System.Guid.NewGuid().ToString("N");

                return meshName;
            }

            return "";
        }

        /// <summary>
        /// Trims at the first space, then at the first "(" in what remains, so "Cube (1)" and
        /// "Cube(Clone)" both give "Cube". A name starting with either character becomes empty.
        /// </summary>
        public static string ResourceNameOfInstance(this string InstanceName)
        {
            int nextIndex = InstanceName.IndexOf(" ");
            if (nextIndex > -1)
            {
                InstanceName = InstanceName.Substring(0, nextIndex);
            }
            nextIndex = InstanceName.IndexOf("(");
            if (nextIndex > -1)
            {
                InstanceName = InstanceName.Substring(0, nextIndex);
            }

            return InstanceName;
        }

        /// <summary>   
        /// 结构体转byte数组   
        /// </summary>   
        /// <param name="objStruct">要转换的结构体</param>   
        /// <returns>转换后的byte数组</returns>   
        public static byte[] StructBytes(object objStruct)
        {
            //得到结构体的大小  
            int size = Marshal.SizeOf(objStruct);

            //分配内存空间  
            IntPtr buffer = Marshal.AllocHGlobal(size);

            //将结构体拷到分配好的内存空间  
            Marshal.StructureToPtr(objStruct, buffer, false);

            //创建byte数组  
            byte[] bytes = new byte[size];

            //复制到byte数组  
            Marshal.Copy(buffer, bytes, 0, size);

            //释放内存空间  
            Marshal.FreeHGlobal(buffer);

            //返回byte数组  
            return bytes;
        }

        /// <summary>
        /// Overwrites ptr with a new block without freeing what it held. The caller frees the
        /// result.
        /// </summary>
        public static void InitIntPtrFromStruct<T>(ref IntPtr ptr, T objStruct)
        {
            int size = Marshal.SizeOf(objStruct);
            ptr = Marshal.AllocHGlobal(size);
            // fDeleteOld is false, since the freshly allocated block holds no earlier
            // references to free before writing.
            Marshal.StructureToPtr(objStruct, ptr, false);
        }

        /// <summary>
        /// Marshals each element separately and places its bytes at i * size; three 8-byte elements
        /// give 24 bytes, the last at offset 16. Returns null for a null or empty array.
        /// </summary>
        public static byte[] StructArrayBytes<T>(T[] structArray)
        {
            if (null == structArray || structArray.Length == 0)
                return null;
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytesRet = new byte[size * structArray.Length];
            for (int i = 0; i < structArray.Length; i++)
            {
                StructBytes((object)structArray[i]).CopyTo(bytesRet, i * size);
            }
            return bytesRet;
        }

        /// <summary>
        /// For a null or empty array nothing is allocated and ptr keeps its incoming value, so
        /// callers that test for IntPtr.Zero should start from it.
        /// </summary>
        public static void InitIntPtrFromStructArray<T>(ref IntPtr ptr, [ In] T[] structArray)
        {
            byte[] bytes = StructArrayBytes<T>(structArray);

            if (null == bytes)
                return;
            ptr = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, ptr, bytes.Length);
        }

        // The form for callers that start with no block. ref and out can't overload on the same
        // parameter types, hence the list parameter; arrays are passed as they are.
        public static void InitIntPtrFromStructArray<T>(out IntPtr ptr, IList<T> structArray)
        {
            // Starting from Zero means a null or empty list leaves Zero, which FreeIntPtr skips.
            ptr = IntPtr.Zero;
            if (null != structArray)
                InitIntPtrFromStructArray<T>(ref ptr, structArray as T[] ?? structArray.ToArray());
        }

        /// <summary>
        /// Resetting to Zero turns a repeated call into a no-op instead of a second free.
        /// </summary>
        public static void FreeIntPtr(ref IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }

        public static void InitIntPtrFromIntArray(ref IntPtr ptr,[ In] int[] intArray)
        {
            if (null == intArray || intArray.Length == 0)
                return;
            ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * intArray.Length);
            Marshal.Copy(intArray, 0, ptr, intArray.Length);
        }

        public static void InitIntPtrFromByteArray(ref IntPtr ptr, [ In] byte[] byteArray)
        {
            if (null == byteArray || byteArray.Length == 0)
                return;
            ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(byte)) * byteArray.Length);
            Marshal.Copy(byteArray, 0, ptr, byteArray.Length);
        }

        /// <summary>
        /// Reads count consecutive elements of Marshal.SizeOf(T) bytes each, advancing the address
        /// through a long. With size 12 starting at address A, elements come from A, A+12 and A+24.
        /// A count of 0 gives an empty list, and the memory itself is left alone.
        /// </summary>
        public static List<T> ReadPtrToObjects<T>(IntPtr ptr, int count)
        {
            List<T> vecRet = new List<T>();
            Type type = typeof(T);
            int size = Marshal.SizeOf(type);
            long ptrVal = 0;
            if (IntPtr.Size == 8)
            {
                ptrVal = ptr.ToInt64();
            }
            else if (IntPtr.Size == 4)
            {
                ptrVal = ptr.ToInt32();
            }
            for (int i = 0; i < count; i++)
            {
                T tmp = (T)Marshal.PtrToStructure(ptr, type);
                vecRet.Add(tmp);
                ptrVal += size;
                ptr = new IntPtr(ptrVal);
            }
            return vecRet;
        }

        /// <summary>
        /// Same walk as ReadPtrToObjects, filling a fixed-length array instead of a list.
        /// </summary>
        public static T[] ReadPtrToObjectsArray<T>(IntPtr ptr, int count)
        {
            T[] vecRet = new T[count];
            Type type = typeof(T);
            int size = Marshal.SizeOf(type);
            long ptrVal = 0;
            if (IntPtr.Size == 8)
            {
                ptrVal = ptr.ToInt64();
            }
            else if (IntPtr.Size == 4)
            {
                ptrVal = ptr.ToInt32();
            }
            for (int i = 0; i < count; i++)
            {
                T tmp = (T)Marshal.PtrToStructure(ptr, type);
                vecRet[i] = tmp;
                ptrVal += size;
                ptr = new IntPtr(ptrVal);
            }
            return vecRet;
        }


        /// <summary>
        /// All the material readers share one rule. For a null material or a missing property they
        /// return false and leave the ref argument as passed, so callers can preset a default.
        /// </summary>
        public static bool GetMaterialColor(Material material, string property, ref Color color)
        {
            if (material != null && material.HasProperty(property))
            { 
                color = material.GetColor(property);
                return true;
            }
            return false;
        }
        public static bool GetMaterialInt(Material material, string property, ref int nValue)
        {
            if (material != null && material.HasProperty(property))
            { 
                nValue = material.GetInt(property);
                return true;
            }
            return false;
        }
        public static bool GetMaterialFloat(Material material, string property, ref float fValue)
        {
            if (material != null && material.HasProperty(property))
            { 
                fValue = material.GetFloat(property);
                return true;
            }
            return false;
        }
        public static bool GetMaterialTexture(Material material, string property, ref Texture texture)
        {
            if (material != null && material.HasProperty(property))
            { 
                texture = material.GetTexture(property);
                return true;
            }
            return false;
        }
        public static bool GetMaterialTextureScale(Material material, string property, ref Vector2 v2Scale)
        {
            if (material != null && material.HasProperty(property))
            { 
                v2Scale = material.GetTextureScale(property);
                return true;
            }
            return false;
        }
        public static bool GetMaterialTextureOffset(Material material, string property, ref Vector2 v2Offset)
        {
            if (material != null && material.HasProperty(property))
            { 
                v2Offset = material.GetTextureOffset(property);
                return true;
            }
            return false;
        }

        public static bool IsValidDirectoryPath(string path)
        {
            char[] chArray = Path.GetInvalidPathChars();
            return ((chArray == null) || (path.IndexOfAny(chArray) == -1));
        }

        /// <summary>
        /// The invalid file-name characters include "/", so this check is for a bare file name; a
        /// path with separators fails.
        /// </summary>
        public static bool IsValidFilenamePath(string path)
        {
            char[] chArray = Path.GetInvalidFileNameChars();
            return ((chArray == null) || (path.IndexOfAny(chArray) == -1));
        }

        /// <summary>
        /// Forwards the exception information and the target path to the native dump writer
        /// unchanged.
        /// </summary>
        public static void MiniDump(IntPtr pExceptionInfo, String path)
        {
            DumpFile(pExceptionInfo, path);
        }
    }
}
