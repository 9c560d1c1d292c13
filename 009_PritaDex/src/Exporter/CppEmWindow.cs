/*
 * Opens and closes a native loading window from the EmWindow library. OpenEmLoadingWindow turns
 * the window layout data and the list of image paths into unmanaged blocks. It packs the paths
 * into a pointer array described by CppImageFileInfo and hands everything to the native open call.
 * CloseEmLoadingWindow closes the window with no arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
    public class CppEmWindow
    {
        [DllImport("EmWindow", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void OpenLoadingWindow(IntPtr loadingWindowDataPtr, int hInstance, IntPtr clientHandle, IntPtr cppImageFileInfoPtr);
        [DllImport("EmWindow", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void CloseLoadingWindow();

        [StructLayout(LayoutKind.Sequential)]
        public struct TagSIZE
        {
            public int cx;                // 宽度
            public int cy;                // 高度
        }
        
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct LoadingWindow_data
        {
            public TagSIZE parentSize;
            public TagSIZE imageSize;
            public UInt32 titleColor;
            public UInt32 windowColor;
            public int titleHeight;
        }

        /// <summary>
        /// Managed description of the images. It is converted to CppImageFileInfo rather than
        /// passed directly. imageNumber decides how many entries of paths are read, so it must not
        /// exceed paths.Length.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ImageFileInfo
        {
            public string[] paths;
            public int imageNumber;
        }

        /// <summary>
        /// Native form of the image list: pathArray points to an array of pointers, one per path
        /// string, and pathSize is their count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct CppImageFileInfo
        {
            public IntPtr pathArray;
            public int pathSize;
        }


        public static void CloseEmLoadingWindow()
        {
            CloseLoadingWindow();
        }

        public static void OpenEmLoadingWindow(LoadingWindow_data struct_DataFromUnity , int hInstance, IntPtr clientHandle, ImageFileInfo fileInfo)
        {
            CppImageFileInfo cppFileInfo = new CppImageFileInfo();
            cppFileInfo.pathArray = IntPtr.Zero;
            IntPtr[] tmpPathPtr = new IntPtr[fileInfo.imageNumber];
            for (int i = 0; i < fileInfo.imageNumber; i++)
            {
                // Each path becomes UTF-16 bytes, and two zero bytes are appended as a
                // wide-character terminator. The native side therefore gets null-terminated wide
                // strings despite the Ansi CharSet on the import.
                List<byte> tmpList = new List<byte>(Encoding.Convert(Encoding.Default, Encoding.Unicode, Encoding.Default.GetBytes(fileInfo.paths[i])));
                tmpList.Add((byte)0);
                tmpList.Add((byte)0);
                StaticFuncs.InitIntPtrFromByteArray(ref tmpPathPtr[i], tmpList.ToArray());
            }
            StaticFuncs.InitIntPtrFromStructArray(ref cppFileInfo.pathArray, tmpPathPtr);
            cppFileInfo.pathSize = fileInfo.imageNumber;
            IntPtr cppFileInfoPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref cppFileInfoPtr, cppFileInfo);
            IntPtr structIntPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref structIntPtr, struct_DataFromUnity);
            OpenLoadingWindow(structIntPtr,hInstance,clientHandle, cppFileInfoPtr);
        }
    }
}
