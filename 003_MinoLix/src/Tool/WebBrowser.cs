/*
 * Opens a URL through PritaDex.Exporter.CppProcess.Start. A null or empty URL, or any exception
 * while starting, is reported in an error message box, and exceptions are also logged together
 * with the URL.
 */
using MinoLix.Core;
using MinoLix.Utility;
using System;
using UnityEngine;

namespace MinoLix.Tool
{
    public class WebBrowser : TSingleton<WebBrowser>
    {
        public void Open(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                Win32Wrapper.ShowMessageBox("错误", "打开URL失败，传入的URL为空。", MB_DialogType.MB_ICONNULL);
                return;
            }
            try
            {
                PritaDex.Exporter.CppProcess.Start(url, true);
            }
            catch (Exception e)
            {
                Debug.LogError("WebBrowser.Open Error : URL = " + url + "   " + e.Message);
                Win32Wrapper.ShowMessageBox("错误", "打开URL失败. " + e.Message, MB_DialogType.MB_ICONNULL);
            }
            
        }

    }
}
