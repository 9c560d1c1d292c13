/*
 * Lists recovered house saves in an embedded HTML page and lets the page open, delete or ignore
 * them. On show, Init rebuilds the shared entry list from crash-log directories, unsaved auto-save
 * directories and ignored directories, making one JsonData entry per directory. When the page
 * finishes loading, OnBrowserLoad checks each entry against the disk, replays the name/value pairs
 * the page stored through SendData, and pushes each entry to the page with setHspackData. The
 * page's buttons call the public JSONNode methods, which change the auto-save folders on disk,
 * trim the list and refresh. ClickOpenBtn records the chosen directory and hands the file path to
 * the house loader.
 */
using MinoLix.AutoSaveMgr;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    public class AutoSaveWebView : WebView
    {
        /// <summary>
        /// Static, so every instance shares it. It holds one entry per listed directory with
        /// FileType, directoryName, screenShot, lastOpenTime, lastSaveTime and a fileName object.
        /// </summary>
        private static List<JsonData> m_lstJsonData = new List<JsonData>();
        /// <summary>
        /// Gets a name for each entry GenerateJsonDataByDInfo builds. Nothing here clears it, so
        /// names build up across showings and refreshes.
        /// </summary>
        private List<string> m_lstHouseId = new List<string>();
        private string m_sOpenHouseId;
        private List<DirectoryInfo> m_lstIgnoreDirectory = new List<DirectoryInfo>();
        /// <summary>
        /// Name/value pairs the page posts through SendData. A repeated name overwrites the old
        /// value, and the pairs are sent back to the page on every load.
        /// </summary>
        private Dictionary<string, string> m_dicHtmlData = new Dictionary<string, string>();

        [SerializeField]
        private GameObject m_CloseBtn;

        protected override void PostInit()
        {
            base.PostInit();
            if (null == m_pageInfo)
            {
                // The page is the AutoSave index.html under the streaming-assets path, whether or
                // not page info already exists.
                m_pageInfo = new WebPageInfo(PathHelper.GetStreamAssetPath("StaticPages/AutoSave/index.html"));
            }
            else
            {
                m_pageInfo.CurrentUrl = PathHelper.GetStreamAssetPath("StaticPages/AutoSave/index.html");
            }
            UIMgr.UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The list is rebuilt on each show, before the page load that reads it.
            Init();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);

            // Drops or rebuilds entries whose directories changed on disk since Init, so the page
            // only gets current data.
            RefreshLstJson();

            if (m_lstJsonData.Count == 0)
            {
                // If no entries are left, the view closes itself. The calls below still run with
                // the empty list.
                ClickCloseBtn(null);
            }

            if (null != m_dicHtmlData && m_dicHtmlData.Count > 0)
            {
                foreach(var item in m_dicHtmlData)
                {
                    CallGetDataFromMH(item.Key, item.Value);
                }
            }

            //打包字符串
            for (int i = 0; i < m_lstJsonData.Count; i++)
            {
                // Each entry goes to the page as a separate call, in list order.
                CallFileList(m_lstJsonData[i].ToJson());
            }

            CallScrollToLast();
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        /// <summary>
        /// 初始化方法
        /// </summary>
        private void Init()
        {
            // Cleared first so repeated showings don't duplicate entries in the static list.
            m_lstJsonData.Clear();

            m_lstIgnoreDirectory = AutoSaveManager.Instance().GetIgnoreDirectory();

            // The order fixes the list order: crash entries, then unsaved ones, then ignored ones.
            GenerateJsonDataCrash(); //生成闪退的json数据
            GenerateJsonDataNoSave(); //生成正常未保存的json数据


            for (int i = 0; i < m_lstIgnoreDirectory.Count; i++)
            {
                //忽略
                GenerateJsonDataByDInfo(m_lstIgnoreDirectory[i], FileType.IgnoreFile);
            }

        }

        /// <summary>
        /// JS方法 点击"打开"按钮
        /// </summary>
        /// <param name="args"></param>
        public void ClickOpenBtn(JSONNode args)
        {
            // args[0] is the directory name and args[1] the file name inside it. Calls with fewer
            // arguments do nothing.
            if (args.Count >= 2)
            {
                string directoryName = args[0].Value.ToString();
                string fileName = args[1].Value.ToString();

                // Recorded before the existence check, so it changes even if the file turns out to
                // be missing.
                m_sOpenHouseId = directoryName;

                string path = UserHelper.Instance().GetAutoSaveDirectory();
                path = Path.Combine(path, directoryName);
                path = Path.Combine(path, fileName);

                OpenFile(path);
            }
        }

        /// <summary>
        /// JS方法 点击"删除"按钮
        /// </summary>
        /// <param name="args"></param>
        public void ClickDeleteBtn(JSONNode args)
        {
            if (args.Count >= 2)
            {
                string directoryName = args[0].Value.ToString();
                string fileName = args[1].Value.ToString();
                DeleteFile(directoryName, fileName);
            }
        }

        /// <summary>
        /// JS方法 点击"删除所有"按钮
        /// </summary>
        /// <param name="args"></param>
        public void ClickDeleteAllBtn(JSONNode args)
        {
            // Deletes the whole directory and refreshes the page.
            if (args.Count >= 1)
            {
                string directoryName = args[0].Value.ToString();
                DeleteAll(directoryName);
                Refresh();
            }
        }

        /// <summary>
        /// JS方法 点击"忽略
        /// </summary>
        /// <param name="args"></param>
        public void ClickIgnoreBtn(JSONNode args)
        {
            // The directory stays on disk. Only the flag file is written and the entry is dropped.
            if (args.Count >= 1)
            {
                string directoryName = args[0].Value.ToString();
                IgnoreHouse(directoryName);
                Refresh();
            }
        }

        /// <summary>
        /// Lets the page store state in C#, for example a scroll position, that OnBrowserLoad hands
        /// back after the next reload.
        /// </summary>
        public void SendData(JSONNode args)
        {
            if (args.Count >= 2)
            {
                string name = args[0].Value.ToString();
                string value = args[1].Value.ToString();

                m_dicHtmlData[name] = value;
            }
        }

        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        /// <param name="obj"></param>
        private void ClickCloseBtn(GameObject obj)
        {
            UIHelper.Instance().ShowAutoSaveWebView(false);
        }


        /// <summary>
        /// 打开文件夹中单独的文件
        /// </summary>
        /// <param name="fileName"></param>
        private void OpenFile(string fileName)
        {
            // A missing file is ignored quietly, with no message to the page.
            if (File.Exists(fileName))
            {
                OpenHouse(fileName);
            }
        }

        /// <summary>
        /// 删除文件夹中单独的文件
        /// </summary>
        /// <param name="directoryName"></param>
        /// <param name="fileName"></param>
        private void DeleteFile(string directoryName, string fileName)
        {
            // Builds autosave/directoryName/fileName. Only an existing file is deleted, and only
            // then does the page refresh.
            string dire = UserHelper.Instance().GetAutoSaveDirectory();
            dire = Path.Combine(dire, directoryName);
            dire = Path.Combine(dire, fileName);

            if (File.Exists(dire))
            {
                //删除文件
                FileHelper.DeleteFile(dire);

                //刷新界面
                Refresh();
            }
        }

        /// <summary>
        /// 删除指定文件夹中的所有文件
        /// </summary>
        /// <param name="directoryName"></param>
        private void DeleteAll(string directoryName)
        {
            //忽略，下次不再显示
            IgnoreHouse(directoryName);

            //删除文件夹
            DirectoryInfo dInfo = new DirectoryInfo(Path.Combine(UserHelper.Instance().GetAutoSaveDirectory(), directoryName));
            // Recursive delete removes the directory and all its files, including the flag file
            // IgnoreHouse just wrote.
            dInfo.Delete(true);
        }

        /// <summary>
        /// 忽略某一个文件夹
        /// </summary>
        /// <param name="directoryName"></param>
        private void IgnoreHouse(string directoryName)
        {
            // Only the first entry with a matching directoryName is flagged and removed. If none
            // matches, no flag file is written.
            for (int i = 0; i < m_lstJsonData.Count; i++)
            {
                string name = m_lstJsonData[i]["directoryName"].ToString();
                if (name == directoryName)
                {
                    CreateIgnoreFlag(directoryName);

                    m_lstJsonData.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// 在指定户型的文件夹中创建标识文件
        /// </summary>
        /// <param name="directoryName"></param>
        private void CreateIgnoreFlag(string directoryName)
        {
            string dire = UserHelper.Instance().GetAutoSaveDirectory();

            dire = Path.Combine(dire, directoryName);

            if (!Directory.Exists(dire))
            {
                return;
            }

            dire = Path.Combine(dire, $"IgnoreFlag.txt");

            // File.Create makes an empty file, or truncates an existing one. Dispose releases the
            // handle right away so the directory can later be deleted.
            File.Create(dire).Dispose();
        }

        /// <summary>
        /// 调用JS方法 把带格式的字符串传给JS
        /// </summary>
        /// <param name="json"></param>
        private void CallFileList(string json)
        {
            // The JSON text is turned into a JSONNode string, so the page receives one string
            // argument to parse.
            CallFunction("setHspackData", (JSONNode)json);
        }

        /// <summary>
        /// 调用JS方法 把Web数据传回去
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void CallGetDataFromMH(string name, string value)
        {
            CallFunction("MH_getDataFromMH", name, value);
        }

        private void CallScrollToLast()
        {
            CallFunction("MH_scrollToLastPosition");
        }

        /// <summary>
        /// 打开指定文件夹中的户型
        /// </summary>
        /// <param name="path"></param>
        private void OpenHouse(string path)
        {
            // The steps run in order: hide this view, set camera and main-bar state, set the path,
            // then switch asynchronously to LoadHpackState, which loads from that path.
            if (!string.IsNullOrEmpty(path))
            {
                //关闭半透明遮罩
                UIHelper.Instance().ShowAutoSaveWebView(false);

                //设置加载中变换相机行为
                House.Instance().InitCamera = true;

                //显示主界面
                UIHelper.Instance().ShowMainBar(true);

                //打开当前房屋信息 
                House.Instance().SetLoadingPath(path);

                //进入加载中状态
                StateManager.Instance().GotoStateAsync(typeof(LoadHpackState), null);
            }
        }

        /// <summary>
        /// 刷新里面的数据
        /// </summary>
        private void RefreshLstJson()
        {
            // Works on a copy, because entries are either re-added or rebuilt with
            // GenerateJsonDataByDInfo, which appends to m_lstJsonData.
            List<JsonData> lstJsonData = new List<JsonData>(m_lstJsonData);
            m_lstJsonData.Clear();

            for (int i = 0; i < lstJsonData.Count; i++)
            {
                JsonData json = lstJsonData[i];
                string directoryName = json["directoryName"].ToString();
                string path = UserHelper.Instance().GetAutoSaveDirectory();
                path = Path.Combine(path, string.Format(directoryName));

                // Directories deleted since Init drop out of the list.
                if (!Directory.Exists(path))
                {
                    continue;
                }

                DirectoryInfo dInfo = new DirectoryInfo(path);
                FileInfo[] m_fileInfos = dInfo.GetFiles("*.hpack");

                // A directory with no .hpack files left is deleted and not listed.
                if (m_fileInfos.Length == 0)
                {
                    //目录为空才删除
                    dInfo.Delete(true);
                }
                else if (json["fileName"].Count == m_fileInfos.Length)
                {
                    m_lstJsonData.Add(json);
                }
                else
                {
                    int fileType = 3;
                    // The stored type is parsed back from its string form, so the rebuilt entry
                    // keeps its crash, unsaved or ignored type.
                    int.TryParse(json["FileType"].ToString(), out fileType);

                    GenerateJsonDataByDInfo(dInfo, (FileType)fileType);
                }
            }
        }

        /// <summary>
        /// 生成正常未保存的pack包
        /// </summary>
        private void GenerateJsonDataNoSave()
        {
            // Crash houses are skipped because GenerateJsonDataCrash has already listed them.
            // Directories whose full path matches an ignored one are left for Init's ignore loop.
            List<DirectoryInfo> lstDire = AutoSaveManager.Instance().GetExistAutoSaveDirectory();

            for (int i = 0; i < lstDire.Count; i++)
            {
                bool add = true;
                DirectoryInfo dInfo = lstDire[i];

                if (AutoSaveManager.Instance().IsCrashHouse(dInfo.Name))
                {
                    continue;
                }

                for (int j = 0; j < m_lstIgnoreDirectory.Count; j++)
                {
                    if (dInfo.FullName.Equals(m_lstIgnoreDirectory[j].FullName))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    GenerateJsonDataByDInfo(dInfo, FileType.NoSaveFile);
                }
            }

        }

        /// <summary>
        /// 生成闪退的pack包
        /// </summary>
        private void GenerateJsonDataCrash()
        {
            List<DirectoryInfo> lstDire = AutoSaveManager.Instance().GetExistCrashLogDirectory();

            if (lstDire.Count == 0)
            {
                return;
            }

            for (int i = 0; i < lstDire.Count; i++)
            {
                DirectoryInfo dInfo = lstDire[i];
                FileInfo[] m_fileInfos = dInfo.GetFiles("*.hpack");

                // Crash directories with no .hpack files are deleted instead of listed.
                if (null == m_fileInfos || m_fileInfos.Length == 0)
                {
                    dInfo.Delete(true);
                }
                else
                {
                    GenerateJsonDataByDInfo(dInfo, FileType.CrashFile);
                }
            }
        }

        /// <summary>
        /// 根据DirectoryInfo生成JsonData
        /// </summary>
        /// <param name="dInfo"></param>
        /// <param name="fileType"></param>
        private void GenerateJsonDataByDInfo(DirectoryInfo dInfo, FileType fileType = FileType.None)
        {
            // A directory that no longer exists produces no entry.
            if (!Directory.Exists(dInfo.FullName))
            {
                return;
            }

            // Dated saves are .hpack files whose names contain 年. Backups start with backups_. The
            // first file whose name contains "picture" is used as the screenshot.
            FileInfo[] m_fileInfos = dInfo.GetFiles("*年*.hpack");
            FileInfo[] backupFileInfos = dInfo.GetFiles("backups_*.hpack");
            FileInfo[] pictrueFileInfos = dInfo.GetFiles("*picture*");

            // lastOpenTime and lastSaveTime below are read from element 0 of each array after
            // sorting.
            AutoSaveManager.Instance().SortFilesByTime(m_fileInfos);
            AutoSaveManager.Instance().SortFilesByTime(backupFileInfos);

            JsonData json = new JsonData();
            json["FileType"] = ((int)fileType).ToString();
            json["directoryName"] = dInfo.Name;
            if (pictrueFileInfos.Length != 0)
            {
                json["screenShot"] = pictrueFileInfos[0].FullName;
            }
            else
            {
                // If there is no screenshot, the field holds the number 0 instead of a path.
                json["screenShot"] = 0;
            }

            if (backupFileInfos.Length != 0)
            {
                json["lastOpenTime"] = backupFileInfos[0].CreationTime.ToString("yyyy年MM月dd日HH时mm分ss秒");
            }
            else
            {
                // If there is no backup or no dated save, the matching time field holds fixed
                // placeholder text.
                json["lastOpenTime"] = "无法获取时间";
            }

            if (m_fileInfos.Length != 0)
            {
                json["lastSaveTime"] = m_fileInfos[0].CreationTime.ToString("yyyy年MM月dd日HH时mm分ss秒");
            }
            else
            {
                json["lastSaveTime"] = "无法获取时间";
            }

            //名字数组表示的二维表
            int count = -1;
            json["fileName"] = new JsonData();
            // Set to an object even when there are no files, so the page and RefreshLstJson's
            // Count see an empty object.
            json["fileName"].SetJsonType(JsonType.Object);
            for (int j = 0; j < m_fileInfos.Length; j++)
            {
                json["fileName"][j.ToString()] = m_fileInfos[j].Name;
                count = j;
            }

            //备份文件赋值
            for (int j = 0; j < backupFileInfos.Length; j++)
            {
                count++;
                // Backup keys carry on from the dated saves. With saves at "0" and "1", the first
                // backup gets "2". With no saves, count starts at -1, so backups start at "0".
                json["fileName"][count.ToString()] = backupFileInfos[j].Name;
            }

            m_lstHouseId.Add(dInfo.Name);
            m_lstJsonData.Add(json);
        }

        /// <summary>
        /// Returns every name in m_lstHouseId, including ignored directories, not only crash and
        /// unsaved ones.
        /// </summary>
        public List<string> GetHouseIdCrashOrNoSave()
        {
            return m_lstHouseId;
        }

        public string GetOpenHouseId()
        {
            return m_sOpenHouseId;
        }

        public void ResetOpenHouseId()
        {
            // After a reset the value is the empty string, not null.
            m_sOpenHouseId = "";
        }


    }
}
