/*
 * Keeps the detail auto-save folder supplied by UserHelper filled with backup copies, and scans
 * the auto-save root for folders that can be recovered. Loading copies an .hpack file into one of
 * three rotating backups_N.hpack slots; once all three exist, the slot with the oldest creation
 * time is reused. A screenshot is copied beside them as backups_picture.jpg. DeleteAutoSaveFile
 * clears that folder but keeps every file whose name contains backups_, and it skips the clear for
 * a house that the auto-save web view lists as crashed or unsaved. The scan methods sort the
 * root's subfolders by last write, newest first, and sort them by marker files: crash logs, .hpack
 * saves, or an IgnoreFlag file with no crash log.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.WebPage;

namespace MinoLix.AutoSaveMgr
{
    /// <summary>
    /// 负责写入到AutoSave文件夹中,加载时第一次保存
    /// </summary>
    public class AutoSaveManager : TSingleton<AutoSaveManager>
    {
        /// <summary>
        /// Filled by the first GetIgnoreDirectory call. Nothing in this class resets it, so later
        /// calls return the result of that first scan even if folders change on disk.
        /// </summary>
        private List<DirectoryInfo> m_lstIgnoreDirectory = null;

        /// <summary>
        /// 从平台加载房间或平面图，先拷贝到AutoSave
        /// </summary>
        public void HpackCopy(string strLoadingPath)
        {
            // Only a null path is filtered here. An empty or missing path still reaches
            // FileCopyToAutoSave, which copies nothing because File.Exists is false for it.
            if (strLoadingPath != null)
            {
                FileCopyToAutoSave(strLoadingPath);
            }
        }

        /// <summary>
        /// 删除自动保存的文件夹内容
        /// 参数表示当保存指定房间时不需要删除文件夹
        /// </summary>
        public void DeleteAutoSaveFile(bool bSave = false)
        {
            string strDirectoryPath = TSingleton<UserHelper>.Instance().GetDetailAutoSaveDirectory(true);

            // An empty folder path means there is nothing to clear, so no file is touched.
            if (string.IsNullOrEmpty(strDirectoryPath))
            {
                return;
            }
            // Picks the id that is matched against the crash/no-save list. The file guid wins when
            // present; otherwise a 2D house uses its initial house guid and a 3D house its initial
            // plan guid. Any other type leaves the id empty.
            HouseInfo info = House.Instance().GetHouseInfoCopy();
            string houseId = "";
            if (!string.IsNullOrEmpty(info.m_strFileGuid))
            {
                houseId = info.m_strFileGuid;
            }
            else if (info.m_eHouseType == HouseType.e_2DType)
            {
                houseId = info.m_strInitHouseGuid;
            }
            else if (info.m_eHouseType == HouseType.e_3DType)
            {
                houseId = info.m_strInitPlanGuid;
            }
            List<string> ids = UIController.Instance().GetView<AutoSaveWebView>().GetHouseIdCrashOrNoSave();
            // Files of a house listed as crashed or unsaved are kept for recovery unless bSave
            // forces the clear.
            if (ids.Contains(houseId) && !bSave)
            {
                return;
            }
            // Only files directly inside the folder are visited; subfolders are left in place.
            string[] filePaths = Directory.GetFiles(strDirectoryPath);
            foreach (var path in filePaths)
            {
                // The name is taken after the last backslash. Any name containing backups_ is
                // kept, which covers both the numbered .hpack slots and backups_picture.jpg.
                int idx = path.LastIndexOf("\\");
                if (path.Substring(idx + 1).Contains("backups_"))
                {
                    continue;
                }
                FileHelper.DeleteFile(path);
            }
            // After its files are deleted, the house is dropped from the list that the web view
            // returned.
            ids.Remove(houseId);
        }


        /// <summary>
        /// 拷贝文件按序号覆盖
        /// </summary>
        public void FileCopyToAutoSave(string srcPath)
        {
            // Slot index; backups_0 to backups_2 are probed in that order.
            int i = 0;
            string destDirectoryPath = TSingleton<UserHelper>.Instance().GetDetailAutoSaveDirectory(false);

            if (!string.IsNullOrEmpty(destDirectoryPath))
            {
                string hpackName = "backups_" + i;
                string destPath = Path.Combine(destDirectoryPath, string.Format(hpackName + ".hpack"));

                if (!File.Exists(srcPath))
                {
                    Debug.LogWarning("原文件不存在");
                    return;
                }

                // Advances to the first free slot. Example: backups_0 and backups_1 exist but
                // backups_2 does not, so i stops at 2 and backups_2 is written. If all three
                // exist, i ends at 3.
                while (File.Exists(destPath) && i <= 2)
                {
                    i++;
                    hpackName = "backups_" + i;
                    destPath = Path.Combine(destDirectoryPath, string.Format(hpackName + ".hpack"));
                }

                // All three slots are taken. The backups_*.hpack files are sorted newest first by
                // creation time, and the last one, the oldest, becomes the target to overwrite.
                if (i > 2)
                {
                    DirectoryInfo dir = new DirectoryInfo(destDirectoryPath);
                    FileInfo[] files = dir.GetFiles("backups_*.hpack");
                    TSingleton<AutoSaveManager>.Instance().SortFilesByTime(files);
                    destPath = files[files.Length - 1].FullName;
                }
                // Returns when the source already is the chosen slot, such as a load made straight
                // from a backup, so a file is never copied onto itself.
                if (srcPath.Equals(destPath))
                {
                    return;
                }
                FileHelper.CopyFile(srcPath, destPath, true);
                var info = new FileInfo(destPath);
                // Stamping the slot with the current time makes it the newest, so the next
                // rotation picks a different slot.
                info.CreationTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Copies an existing screenshot into the detail auto-save folder under one fixed name,
        /// replacing the previous copy; a missing source is ignored. Because the name contains
        /// backups_, DeleteAutoSaveFile keeps it.
        /// </summary>
        public void SaveScreenShot(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            string strDirectoryPath = TSingleton<UserHelper>.Instance().GetDetailAutoSaveDirectory(false);
            string fileName = "backups_picture.jpg";
            string destPath = Path.Combine(strDirectoryPath, string.Format(fileName));
            FileHelper.CopyFile(path, destPath, true);
        }
        /// <summary>
        /// 要恢复的文件夹
        /// </summary>
        /// <returns></returns>
        public List<DirectoryInfo> GetExistCrashLogDirectory()
        {
            List<DirectoryInfo> crashList = new List<DirectoryInfo>();
            DirectoryInfo dir = new DirectoryInfo(TSingleton<UserHelper>.Instance().GetAutoSaveDirectory());
            DirectoryInfo[] subdirs = dir.GetDirectories();
            if (subdirs != null && subdirs.Length > 0)
            {
                // A subfolder of the auto-save root counts as a crash folder when it holds any
                // file with crash in its name. Results keep the newest-write-first order.
                SortDirectoriesByTime(subdirs);
                for (int i = 0; i < subdirs.Length; i++)
                {
                    FileInfo[] files = subdirs[i].GetFiles("*crash*");
                    if (files != null && files.Length > 0)
                    {
                        crashList.Add(subdirs[i]);
                    }
                }
            }
            return crashList;
        }
        /// <summary>
        /// 崩服文件是否存在
        /// </summary>
        /// <returns></returns>
        public bool IsCrashExist()
        {
            if (GetExistCrashLogDirectory().Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 给定房间id是否存在崩溃文件
        /// </summary>
        /// <param name="houseId"></param>
        /// <returns></returns>
        public bool IsCrashHouse(string houseId)
        {
            List<DirectoryInfo> crashList = GetExistCrashLogDirectory();
            for (int i = 0; i < crashList.Count; i++)
            {
                // A house counts as crashed only when a crash folder's name equals its id exactly,
                // using case-sensitive string equality.
                if (crashList[i].Name.Equals(houseId))
                {
                    return true;
                }
            }
            return false;
        }

        //******************************************以下为普通自动保存******************************************
        public List<DirectoryInfo> GetExistAutoSaveDirectory()
        {
            List<DirectoryInfo> autoSaveList = new List<DirectoryInfo>();
            DirectoryInfo dir = new DirectoryInfo(TSingleton<UserHelper>.Instance().GetAutoSaveDirectory());
            DirectoryInfo[] subdirs = dir.GetDirectories();
            if (subdirs != null && subdirs.Length > 0)
            {
                SortDirectoriesByTime(subdirs);
                for (int i = 0; i < subdirs.Length; i++)
                {
                    // Only names that contain 年 and end in .hpack count, so a folder holding only
                    // backups_N.hpack copies is not listed as an auto save.
                    FileInfo[] files = subdirs[i].GetFiles("*年*.hpack");//只搜索.hpack文件
                    if (files != null && files.Length > 0)
                    {
                        autoSaveList.Add(subdirs[i]);
                    }
                }
            }
            return autoSaveList;
        }
        /// <summary>
        /// 是否存在自动保存文件
        /// </summary>
        /// <returns></returns>
        public bool IsAutoSaveFileExist()
        {
            if (GetExistAutoSaveDirectory().Count > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 选取IgnoreFlag但是不包含crash文件夹=》普通自动保存格式/////////////////////////
        /// </summary>
        /// <returns></returns>
        public List<DirectoryInfo> GetIgnoreDirectory()
        {
            if (m_lstIgnoreDirectory == null)
            {
                m_lstIgnoreDirectory = new List<DirectoryInfo>();
                DirectoryInfo dir = new DirectoryInfo(TSingleton<UserHelper>.Instance().GetAutoSaveDirectory());
                DirectoryInfo[] subdirs = dir.GetDirectories();
                if (subdirs != null && subdirs.Length > 0)
                {
                    SortDirectoriesByTime(subdirs);
                    for (int i = 0; i < subdirs.Length; i++)
                    {
                        // A folder is kept when it has an IgnoreFlag file and no crash file, so
                        // crash folders are reported only through GetExistCrashLogDirectory.
                        FileInfo[] ignoreFile = subdirs[i].GetFiles("*IgnoreFlag*");
                        FileInfo[] crashFile = subdirs[i].GetFiles("*crash*");
                        if (ignoreFile != null && ignoreFile.Length > 0 && crashFile.Length == 0)//有ignoreFile.txt 无crash日志!!!!!!!!
                        {
                            m_lstIgnoreDirectory.Add(subdirs[i]);
                        }
                    }
                }
            }
            return m_lstIgnoreDirectory;

        }
        /// <summary>
        /// 是否存在可恢复文件
        /// </summary>
        /// <returns></returns>
        public bool IsIgnoreExist()
        {
            if (GetIgnoreDirectory().Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 基于日期排列文件
        /// </summary>
        /// <param name="files"></param>
        public void SortFilesByTime(FileInfo[] files)
        {
            // In-place selection sort, newest first: each pass finds the latest creation time
            // among the remaining files and swaps it to position i. Example: 9:00, 11:00, 10:00
            // become 11:00, 10:00, 9:00. The last index therefore holds the oldest file, which
            // FileCopyToAutoSave relies on.
            for (int i = 0; i < files.Length; i++)
            {
                DateTime maxTime = DateTime.MinValue;
                int maxIndex = 0;
                for (int j = i; j < files.Length; j++)
                {
                    DateTime temp = files[j].CreationTime;
                    if (temp > maxTime)
                    {
                        maxTime = temp;
                        maxIndex = j;
                    }
                }
                var tempInfo = files[i];
                files[i] = files[maxIndex];
                files[maxIndex] = tempInfo;
            }
        }

        /// <summary>
        /// 基于文件夹编辑时间排列文件夹
        /// </summary>
        /// <param name="diretores"></param>
        private void SortDirectoriesByTime(DirectoryInfo[] diretores)
        {
            // Same selection sort as SortFilesByTime but on LastWriteTime, so every scan list
            // starts with the most recently written folder.
            for (int i = 0; i < diretores.Length; i++)
            {
                DateTime maxTime = DateTime.MinValue;
                int maxIndex = 0;
                for (int j = i; j < diretores.Length; j++)
                {
                    DateTime temp = diretores[j].LastWriteTime;
                    if (temp > maxTime)
                    {
                        maxTime = temp;
                        maxIndex = j;
                    }
                }
                var tempInfo = diretores[i];
                diretores[i] = diretores[maxIndex];
                diretores[maxIndex] = tempInfo;
            }
        }
    }
}
