/*
 * Reads and writes appSettings entries in two ways. AddKeyValue and GetValue work on the in-memory
 * ConfigurationManager.AppSettings collection. GetAppConfig and UpdateAppConfig instead open the
 * running executable's configuration file, and the update saves it back to disk. After saving,
 * UpdateAppConfig refreshes the appSettings section so later GetValue calls see the new value;
 * RefreshAppSettings does that refresh on its own.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;

namespace Tool
{
    public static class ConfigTool
    {
        // 添加
        public static bool AddKeyValue(string key, string value)
        {
            try
            {
                // Any exception in this block, including the AppSettings collection refusing a
                // change, is logged with the key and value and turned into a false return.
                List<string> listKey = ConfigurationManager.AppSettings.AllKeys.ToList();
                if (listKey.Contains(key))  //修改
                {
                    // An existing key is overwritten and a new key is added, so the stored value
                    // ends up the same either way.
                    ConfigurationManager.AppSettings[key] = value;
                }
                else  //添加
                {
                    ConfigurationManager.AppSettings.Add(key, value);
                }

                return true;
            }
            catch (Exception ex)
            {
                string info = string.Format("[ConfigTool] AddKeyValue Error. key :{0} , value :{1} ex:{2}", key, value, ex);
                Logger.Error(info, true);
                return false;
            }
        }

        // 获取
        public static string GetAppConfig(string strKey)
        {
            // The path of the process's main module is passed so the config beside the running
            // executable is opened; an absent key yields null.
            string file = Process.GetCurrentProcess().MainModule.FileName;
            Configuration config = ConfigurationManager.OpenExeConfiguration(file);

            if (config.AppSettings.Settings.AllKeys.Contains(strKey))
            {
                return config.AppSettings.Settings[strKey].Value.ToString();
            }

            return null;
        }

        // 更新
        public static void UpdateAppConfig(string newKey, string newValue)
        {
            string file = Process.GetCurrentProcess().MainModule.FileName;
            Configuration config = ConfigurationManager.OpenExeConfiguration(file);

            bool exist = config.AppSettings.Settings.AllKeys.Contains(newKey);
            if (exist)  // update
            {
                config.AppSettings.Settings[newKey].Value = newValue;
            }
            else  // insert
            {
                config.AppSettings.Settings.Add(newKey, newValue);
            }
            // Saving with Modified writes the changed settings; without the refresh below,
            // ConfigurationManager.AppSettings would keep serving its cached old value.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static string GetValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        public static void RefreshAppSettings()
        {
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
