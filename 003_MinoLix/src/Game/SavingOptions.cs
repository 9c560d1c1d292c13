/*
 * SavingOptions carries the settings for one save: the state to switch to afterwards, the house
 * type, the target path, a save-as flag and an optional callback. The screenshot and background
 * image paths start empty, and preStateType is not set by the constructor.
 */
using System;

namespace MinoLix.Game
{
    public class SavingOptions
    {
        public bool bSaveAs;
        public string strSavePath = "";
        public string strScreenShot = "";
        public string strBackgroundImgPath = "";
        public Type preStateType;
        public Type gotoStateType;
        public HouseManager.HouseType eHouseType;
        public States.StateCallBackFunc m_callBackFunc;

        public SavingOptions(Type stateType, HouseManager.HouseType houseType, string path = "", bool saveAs = false, States.StateCallBackFunc callBackFunc = null)
        {
            gotoStateType = stateType;
            eHouseType = houseType;
            strSavePath = path;
            bSaveAs = saveAs;
            m_callBackFunc = callBackFunc;

            // A null or empty path is replaced by a cache file path from UserHelper.
            if(string.IsNullOrEmpty(strSavePath))
                strSavePath = Core.TSingleton<Tool.UserHelper>.Instance().GenerateCacheFilePath();
        }
    }
}
