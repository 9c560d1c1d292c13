/*
 * Small static helpers for clearing a folder, inserting into lists, stamping the time and turning
 * marshallable structs into raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace PritaDex
{
    namespace Http
    {
        class StaticFuncs
        {
            /// <summary>
            /// Deletes every file directly in path and every subdirectory with all its contents,
            /// except a subdirectory whose name equals name exactly, with case counting. A missing
            /// path does nothing.
            /// </summary>
            public static void DeleteDirectory(string path, string name)
            {
                DirectoryInfo info = new DirectoryInfo(path);
                if (info.Exists)
                {
                    DirectoryInfo[] infos = info.GetDirectories();
                    foreach (DirectoryInfo i in infos)
                    {
                        if (!i.Name.Equals(name))
                        {
                            i.Delete(true);
                        }
                    }
                    FileInfo[] fInfos = info.GetFiles();
                    foreach (FileInfo f in fInfos)
                    {
                        f.Delete();
                    }
                }
            }
            /// <summary>
            /// 将可变数据压入列表
            /// </summary>
            public static int ListAdd<T>(ref List<T> list, T item, int nIndex = -1)
            {
                // A negative or out-of-range index appends, and the return value is the index
                // where the item ends up. With three items and nIndex 5, the item is appended and
                // 3 is returned.
                int nResCount = list.Count;
                if (nIndex < 0 || nIndex >= nResCount)
                {
                    list.Add(item);			//从结尾压入
                    return nResCount;
                }
                else
                {
                    list.Insert(nIndex, item);
                    return nIndex;
                }
            }
            public static string GetTimeString()
            {
                DateTime dt = DateTime.Now;
                // DateTime.Now is already local time, so this conversion leaves the value
                // unchanged.
                dt = dt.ToLocalTime();
                // Underscore-separated year, month, day and 24-hour hours, minutes and seconds.
                return dt.ToString("yyyy_MM_dd_HH_mm_ss");
            }

            public static byte[] StructBytes(object objStruct)
            {
                // Copies the struct's marshalled layout through a temporary unmanaged buffer,
                // which is freed before returning.
                int nSize = Marshal.SizeOf(objStruct);
                IntPtr structPtr = Marshal.AllocHGlobal(nSize);
                Marshal.StructureToPtr(objStruct, structPtr, false);
                byte[] byRet = new byte[nSize];
                Marshal.Copy(structPtr, byRet, 0, nSize);
                Marshal.FreeHGlobal(structPtr);
                return byRet;
            }
            public static byte[] StructArrayBytes<T>(T[] structArray)
            {
                // Null and empty arrays both give null, not an empty array.
                if (structArray == null || structArray.Length == 0)
                {
                    return null;
                }
                int nSize = Marshal.SizeOf(typeof(T));
                // Each element occupies nSize bytes at offset i * nSize, so three 8-byte structs
                // give a 24-byte array.
                byte[] byRet = new byte[nSize * structArray.Length];
                for (int i = 0; i < structArray.Length; i++)
                {
                    byte[] byTmp = StructBytes(structArray[i]);
                    byTmp.CopyTo(byRet, i * nSize);
                }
                return byRet;
            }
        }
    }
}
