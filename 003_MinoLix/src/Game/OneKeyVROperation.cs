/*
 * Launches an external panorama viewer for either one six-face panorama or a multi-scene roam.
 * OneKeyVR or OneKeyVRRoam stores the mode and the parsed JSON, then CheckPlugin reads the
 * installed viewer version from the registry and asks a version service. PostCheckVersion either
 * prompts for an install or update, or starts a coroutine that downloads cube-face images into the
 * cache's PanoramaImgs folder. That coroutine then calls StartEm720, which finds the install
 * folder and starts the viewer process. m_coroutine acts as a busy flag across the whole chain and
 * is cleared where the chain stops.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core.IO;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Core;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.MessageBox;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.UIMgr;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix.UI;
using PritaDex.Exporter;
using Microsoft.Win32;
using MinoLix.DataMgr;
using System.Security;

namespace MinoLix.Game
{
    class OneKeyVROperation : TSingleton<OneKeyVROperation>
    {
        private const string INSTALL_REG_KEY = "InstallLocation"; // 注册表中的键
        private const string INSTALL_REG_VERSION = "DisplayVersion";// 注册表中的键

        /// <summary>
        /// Uninstall entry read by both FindAPPInstallationPath and GetVersionNumber; the viewer
        /// counts as installed only when this key exists under HKLM.
        /// </summary>
        private const string INSTALL_REG_VALUE = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2CCA5A77-06AC-43A8-9B39-0C6FD917623F}_is1";// 记录安装路径的键

        /// <summary>
        /// Parallel with m_ImagesKey: index i pairs a local file name with the JSON key holding
        /// that face's URL, so index 4 maps "front" to f.jpg. Reordering one array without the
        /// other puts images on the wrong faces.
        /// </summary>
        private string[] m_ImagesName = { "l.jpg", "r.jpg", "u.jpg", "d.jpg", "f.jpg", "b.jpg", };
        private string[] m_ImagesKey = { "left", "right", "up", "down", "front", "back" };
        private string m_APPDownloadUrl = ""; // app下载路径
        /// <summary>
        /// True when the registry held a usable version; PostCheckVersion uses it to choose the
        /// update prompt over the install prompt.
        /// </summary>
        private bool m_bGetVersion = false;
        CppProcess m_process = null;
        /// <summary>
        /// Busy flag: non-null from a request until the version check fails or asks for a download,
        /// or the viewer launch finishes. While it is set, new requests only show a wait message.
        /// </summary>
        Coroutine m_coroutine = null;
        LitJson.JsonData m_OneKeyData;
        private OneKeyState m_OneKeyState;
        /// <summary>
        /// Handles a single-panorama request: node[0] holds a JSON string with left, right, up,
        /// down, front and back image URLs. Any viewer process from an earlier launch is destroyed
        /// first.
        /// </summary>
        public void OneKeyVR(JSONNode node)
        {
            if (m_coroutine == null)
            {
                m_OneKeyState = OneKeyState.OneKeyVR;
                CloseProcess();
                m_OneKeyData = LitJson.JsonMapper.ToObject(node[0].Value.ToString());
                m_coroutine = SystemManager.Instance().StartCoroutine(CheckPlugin());
            }
            else
            {
                //如果不空 则说明已经正在加载了 忽略此次点击
                UIHelper.Instance().ShowMessageBox("提示", "正在启动VR程序，请稍等！",
                MessageBoxStyle.MB_YES, OnYesBtn, true);
            }
        }

        /// <summary>
        /// Handles a roam request: node[0] holds a JSON object whose members are keyed by folder
        /// name, each with an "imgs" object of face URLs. Unlike OneKeyVR, it leaves an existing
        /// viewer process running.
        /// </summary>
        public void OneKeyVRRoam(JSONNode node)
        {
            if (m_coroutine == null)
            {
                m_OneKeyState = OneKeyState.OneKeyVRRoam;
                m_OneKeyData = LitJson.JsonMapper.ToObject(node[0].Value.ToString());
                m_coroutine = SystemManager.Instance().StartCoroutine(CheckPlugin());
            }
            else
            {
                //如果不空 则说明已经正在加载了 忽略此次点击
                UIHelper.Instance().ShowMessageBox("提示", "正在启动VR程序，请稍等！",
                MessageBoxStyle.MB_YES, OnYesBtn, true);
            }
        }

        void OnYesBtn(GameObject obj)
        {
            UIHelper.Instance().ShowMessageBox(false);
        }

        void CloseProcess()
        {
            if (m_process != null)
            {
                m_process.Destroy();
            }
        }

        IEnumerator LoadPanoramaImages(LitJson.JsonData jData)
        {
            for (int i = 0; i < m_ImagesName.Length; i++)
            { 
                string strPath = Path.Combine(GetLocalPanoramaImgPath(), m_ImagesName[i]);
                // Deleting first means every face is fetched again on each launch, unlike the roam
                // path, which reuses files already on disk.
                FileHelper.DeleteFile(strPath);

                yield return SystemManager.Instance().StartCoroutine(DowloadBgImg(jData[m_ImagesKey[i]].ToString(), strPath));
            }
            // Launches in folder mode (type 0) after the six downloads have run one after another.
            StartEm720();
            yield break;
        }

        IEnumerator LoadPanoramaRoamImages(LitJson.JsonData jData)
        {
            for (int i = 0; i < jData.Count; i++)
            {
                LitJson.JsonData PanoramaImgs = jData[i]["imgs"];
                // The folder name is the key at the same index as jData[i], so this relies on
                // member order matching index order. With members "a" and "b", i = 1 reads b's
                // imgs into folder b.
                var dic = jData.Inst_Object;
                var guid = dic.Keys.ElementAt(i);
                // Rejects keys that resolve outside PanoramaImgs, such as "..\x", so images are
                // written only under the cache folder.
                if (!IsInsideFolder(GetLocalPanoramaImgPath(), Path.Combine(GetLocalPanoramaImgPath(), guid)))
                {
                    Debug.LogWarning("Invalid panorama folder name: " + guid);
                    continue;
                }
                for (int ImageIndex = 0; ImageIndex < m_ImagesName.Length; ImageIndex++)
                {
                    string strPath = Path.Combine(GetLocalPanoramaImgPath(), guid);
                    if (!Directory.Exists(strPath))
                    {
                        Directory.CreateDirectory(strPath);
                    }
                    strPath = Path.Combine(strPath, m_ImagesName[ImageIndex]);
                    // Cached faces are reused without a download; in both branches the face URL in
                    // the JSON is replaced by the local path.
                    if (File.Exists(strPath))
                    {
                        LitJson.JsonData jsonData = new LitJson.JsonData();
                        jsonData = strPath;
                        // PanoramaImgs is a node inside jData, so this rewrite appears in the
                        // jData.ToJson() text saved below, which the viewer gets in roam mode
                        // (type 1).
                        PanoramaImgs[m_ImagesKey[ImageIndex]] = jsonData;
                    }
                    else
                    {
                        yield return SystemManager.Instance().StartCoroutine(DowloadBgImg(PanoramaImgs[m_ImagesKey[ImageIndex]].ToString(), strPath));
                        LitJson.JsonData jsonData = new LitJson.JsonData();
                        jsonData = strPath;
                        PanoramaImgs[m_ImagesKey[ImageIndex]] = jsonData;
                    }
                }
            }
            //保存jsonInfo.txt
            var JsonPath = GetLocalPanoramaImgPath() + "\\jsonInfo.txt";
            CreateOrOPenFile(JsonPath, jData.ToJson());
            StartEm720(JsonPath);
        }

        /// <summary>
        /// Downloads one URL to filePath and yields until the network operation completes. The
        /// registered listener does nothing, so waiting relies on AsyncNetOp and not on the event.
        /// </summary>
        IEnumerator DowloadBgImg(string url, string filePath)
        {
            ImageDownloadEvent imgDownloadEvent = new ImageDownloadEvent(null, "");
            TSingleton<EventDispatcher>.Instance().RegistEventListener(imgDownloadEvent, (eb) =>
            {
                return;
            });
            var it = MinoLix.Impl.ImageDownload.ImgDownload(url, filePath, 30000, imgDownloadEvent);
            yield return new AsyncNetOp(it);
        }

        /// <summary>
        /// Starts the viewer on the PanoramaImgs folder, or prompts for an install when no install
        /// path is found. m_coroutine is cleared on every exit, including the early return and a
        /// failed start, so new requests are accepted again.
        /// </summary>
        void StartEm720()
        {
            string strAppRoot = FindAPPInstallationPath();
            if (String.IsNullOrEmpty(strAppRoot))
            {
                UIHelper.Instance().ShowMessageBox("提示", "您还没有安装 EmHome VR 插件，请点击确定下载安装",
                    MessageBoxStyle.MB_YESNO, OnConfirmSuccess, strAppRoot, true);
                m_coroutine = null;
                return;
            }
            try
            {
                string Pathpath = GetLocalPanoramaImgPath();

                //播放全景效果
                m_process = new CppProcess();

                m_process.SetPath(Path.Combine(strAppRoot, "Em720.exe"));

                m_process.SetArguments(string.Format(@"-type 0 -Path ""{0}""", Pathpath));

                m_process.SetStartShowWindow(ShowWindowFlags.SW_SHOWMAXIMIZED);
                m_process.Start();
            }
            catch (Exception ex)
            {
                // A failed start destroys the process object, and the error only goes to the log.
                CloseProcess();

                Debug.LogWarning("启动 Em720 失败: " + ex.Message);
            }
            finally
            {
                m_coroutine = null;
            }
        }

        /// <summary>
        /// Replaces any file at path with info plus a line break, written as UTF-8 without a
        /// byte-order mark.
        /// </summary>
        private void CreateOrOPenFile(string path,string info)
        {
            var utf8Encoding = new UTF8Encoding(false);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            StreamWriter sw = new StreamWriter(path, false, utf8Encoding);//创建写入文件
            sw.WriteLine(info);//写入内容
            sw.Close();
            sw.Dispose();
        }
        /// <summary>
        /// Same launch as the parameterless overload, but in roam mode (type 1) and with the
        /// jsonInfo.txt path instead of the folder.
        /// </summary>
        void StartEm720(string JsonPath)
        {
            string strAppRoot = FindAPPInstallationPath();
            if (String.IsNullOrEmpty(strAppRoot))
            {
                UIHelper.Instance().ShowMessageBox("提示", "您还没有安装EmHome VR 插件，请点击确定下载安装",
                    MessageBoxStyle.MB_YESNO, OnConfirmSuccess, strAppRoot, true);
                m_coroutine = null;
                return;
            }
            try
            {

                //播放全景效果
                m_process = new CppProcess();

                m_process.SetPath(Path.Combine(strAppRoot, "Em720.exe"));

                m_process.SetArguments(string.Format(@"-type 1 -Path ""{0}""", JsonPath));

                m_process.SetStartShowWindow(ShowWindowFlags.SW_SHOWMAXIMIZED);
                m_process.Start();
            }
            catch (Exception ex)
            {
                CloseProcess();

                Debug.LogWarning("启动 Em720 失败: " + ex.Message);
            }
            finally
            {
                m_coroutine = null;
            }
        }

        //找到安装路径
        private String FindAPPInstallationPath()
        {
            String data = "";
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(INSTALL_REG_VALUE, false);
                if (key != null)
                {
                    data = key.GetValue(INSTALL_REG_KEY).ToString();
                }
            }
            catch (SecurityException e)
            {
                Debug.LogWarning("e " + e.Message);
                Debug.LogWarning("The APP installation path is not find!");
            }
            return data;
        }

        /// <summary>
        /// Shared handler for the install and update prompts. Yes opens m_APPDownloadUrl only when
        /// a version check has supplied one, and otherwise just closes the box; any button hides
        /// it.
        /// </summary>
        private void OnConfirmSuccess(GameObject obj)
        {
            switch (obj.name)
            {
                case "YesBtn":
                    {
                        if (!String.IsNullOrEmpty(m_APPDownloadUrl))
                        {
                            TSingleton<WebBrowser>.Instance().Open(m_APPDownloadUrl);
                        }
                    }
                    break;

                case "NoBtn":
                    break;
            }
            UIHelper.Instance().HideMessageBox();
        }

        /// <summary>
        /// The separator appended to the base stops siblings with the same prefix from passing:
        /// with base C:\c\Pano, C:\c\Pano2\x fails while C:\c\Pano\x passes. GetFullPath resolves
        /// ".." before the case-insensitive comparison.
        /// </summary>
        private bool IsInsideFolder(string folder, string path)
        {
            string strBase = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string strFull = Path.GetFullPath(path);
            return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Cache subfolder shared by both modes; it is created on demand so callers can write into
        /// it directly.
        /// </summary>
        private string GetLocalPanoramaImgPath()
        {
            string path = Path.Combine(TSingleton<UserHelper>.Instance().GetCacheDirectory(), string.Format(@"PanoramaImgs"));
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Reports the installed version to the check service and ends after one frame; the flow
        /// continues in PostCheckVersion when the event fires. A failed read sends 0.0.0, and a
        /// DisplayVersion of "2.3" is sent as "2.3.0".
        /// </summary>
        IEnumerator CheckPlugin()
        {
            string CheckVersionName = "em720";
            int main;
            int subMain;
            int inner;

            if (GetVersionNumber(out main, out subMain, out inner))
            {
                m_bGetVersion = true;
            }
            else
            {
                m_bGetVersion = false;
            }

            // 版本号
            string strVersion = $"{main}.{subMain}.{inner}";

            // 注册检查版本完成后的回调方法
            CheckVersionEvent evt = new CheckVersionEvent();
            TSingleton<EventDispatcher>.Instance().RegistEventListener(evt, PostCheckVersion);
            ThreadHelper.CreateUploader<Impl.CheckVersion>(
                TSingleton<URLconfig>.Instance().CheckVersionUrl, CheckVersionName, strVersion, evt);

            yield return 0;
        }

        /// <summary>
        /// Parses DisplayVersion as "main.sub[.inner]". For example, "2.3" gives 2,3,0 and "2.3.4"
        /// gives 2,3,4. It returns false when main is not positive, meaning not installed. A
        /// missing, malformed or single-part value also returns false with 0.0.0.
        /// </summary>
        private bool GetVersionNumber(out int main, out int subMain, out int inner)
        {
            main = 0;
            subMain = 0;
            inner = 0;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(INSTALL_REG_VALUE, false);
                if (key != null)
                {
                    string value = key.GetValue(INSTALL_REG_VERSION).ToString();

                    string[] subStr = value.Split('.');
                    main = int.Parse(subStr[0]);
                    subMain = int.Parse(subStr[1]);
                    if (subStr.Length > 2)
                    {
                        inner = int.Parse(subStr[2]);
                    }
                    else
                    {
                        inner = 0;
                    }
                }
            }
            catch (SecurityException e)
            {
                Debug.LogWarning("e " + e.Message);
                Debug.LogWarning("The APP DisplayVersion path is not find!");
                return false;
            }
            catch (Exception e)
            {
                Debug.LogWarning("e " + e.Message);
                main = 0;
                subMain = 0;
                inner = 0;
                return false;
            }

            if (main <= 0 || subMain < 0 || inner < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs when the version check answers. IsDownload ends the request without a launch: it
        /// prompts for an update when a local version was found and for an install when none was.
        /// Otherwise the stored mode picks the image loader, whose launch clears m_coroutine.
        /// </summary>
        private void PostCheckVersion(EventBase eventBase)
        {
            CheckVersionEvent evt = eventBase as CheckVersionEvent;
            if (evt.IsCheckSuccess)
            {
                if (evt.IsDownload)
                {
                    m_APPDownloadUrl = evt.DownloadUrl;
                    if (m_bGetVersion)
                    {
                        UIHelper.Instance().ShowMessageBox("提示", "有新版本，请更新到新版本。",
                            MessageBoxStyle.MB_YES, OnConfirmSuccess, true);
                    }
                    else
                    {
                        UIHelper.Instance().ShowMessageBox("提示", "您还没有安装 EmHome VR 插件，请点击确定下载安装",
                            MessageBoxStyle.MB_YESNO, OnConfirmSuccess, true);
                    }
                    m_coroutine = null;
                    return;
                }
                if (m_OneKeyData == null)
                {
                    m_coroutine = null;
                    return;
                }
                if (m_OneKeyState == OneKeyState.OneKeyVR)
                {
                    SystemManager.Instance().StartCoroutine(LoadPanoramaImages(m_OneKeyData));
                }
                else if (m_OneKeyState == OneKeyState.OneKeyVRRoam)
                {
                    SystemManager.Instance().StartCoroutine(LoadPanoramaRoamImages(m_OneKeyData));
                }
            }
            else
            {
                // A failed check clears the busy flag so the user can start again.
                UIHelper.Instance().ShowMessageBox("提示", "请求下载地址失败，请重新操作",
                    MessageBoxStyle.MB_YES, OnConfirmUnSuccess, true);
                m_coroutine = null;
            }
        }

        private void OnConfirmUnSuccess(GameObject obj)
        {
        }
    }
}
