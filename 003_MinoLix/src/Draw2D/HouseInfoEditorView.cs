/*
 * Edits a house's descriptive info (name, community, province/city/area address and room, hall and
 * bathroom counts) in a dialog and writes the result back to the House singleton. OnShow fetches
 * house info from House, fills the controls from it or from remembered earlier entries (partly
 * restored from a three-line temp file), and starts coroutines that request address lists by
 * parent id, with "0" for the province level. Each dropdown change maps the chosen name back to
 * its id through a dictionary and requests the next level's list. The Enter button validates,
 * updates the house info and the remembered values, rewrites the temp file, hides the view and
 * runs the success callback; Cancel and Close only hide it and run the cancel callback.
 */
using MinoLix.HUD;
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Network;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extention;
using System.Collections.Generic;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Needs PostInit to run before OnShow, since PostInit reads the URL and tags the dropdowns
    /// that address requests and their responses rely on.
    /// </summary>
    public class HouseInfoEditorView : ViewPresenter
    {
        #region UI View Components
        [SerializeField]
        private InputField m_HouseNameInput;
        [SerializeField]
        private InputField m_CommunityNameInput;
        [SerializeField]
        private InputDropDown m_CityDropdown;
        [SerializeField]
        private InputDropDown m_ProvinceDropdown;
        [SerializeField]
        private InputDropDown m_AreaDropdown;
        [SerializeField]
        private InputDropDown m_RoomInput;
        [SerializeField]
        private InputDropDown m_HallInput;
        [SerializeField]
        private InputDropDown m_BathroomInput;

        [SerializeField]
        private Button m_EnterBtn;
        [SerializeField]
        private Button m_CancelBtn;
        [SerializeField]
        private Button m_CloseBtn;
        #endregion

        #region View Data
        private string m_strHouseName;//户型名称
        private string m_strCommunityName;//户型小区名称
        private string m_strCityArea;//户型区名称
        private string m_strCity;//户型市名称
        private string m_strProvince;//户型省名称
        private string m_strRoomCount;//户型室字符
        private string m_strHallCount;//户型厅字符
        private string m_strBathRoomCount;//户型卫字符
        /// <summary>
        /// Filled in OnShow from House.GetHouseInfoCopy; Enter edits this object and only then
        /// hands it to House.SetHouseInfo.
        /// </summary>
        HouseInfo m_HouseInfo;
        #endregion

        #region Callback Functions
        /// <summary>
        /// Stored as plain objects and cast back to Action in Exit, so a null or non-Action value
        /// simply means no callback runs.
        /// </summary>
        private System.Object m_successExitCallBack;//userFunc
        private System.Object m_cancelExitCallBack;
        #endregion

        #region View Operation Functions
        /// <summary>
        /// Last confirmed entries, kept on the instance across shows of the view; OnShow uses them
        /// as fallbacks when the house info has no name, community or province id.
        /// </summary>
        private string m_oldHouseName = string.Empty;
        private string m_oldCommunityName = string.Empty;
        private string m_oldProvince = string.Empty;
        private string m_oldCity = string.Empty;
        private string m_oldArea = string.Empty;

        /// <summary>
        /// Ids of the currently selected address entries, kept in step with the dropdown text by
        /// the change handlers and RequestAddressData, and copied into the house info on Enter.
        /// </summary>
        private string m_provinceId;
        private string m_cityId;
        private string m_areaId;

        /// <summary>
        /// Also reloaded from the temp file in OnShow when that file has exactly three lines.
        /// </summary>
        private string m_oldProvinceId;
        private string m_oldCityId;
        private string m_oldAreaId;

        /// <summary>
        /// Read once in PostInit and used for every address request.
        /// </summary>
        string m_addressPidInfoUrl;

        /// <summary>
        /// Each maps id to display name from the last successful response for its level; they
        /// survive hiding so OnShow can refill options before fresh responses arrive. Lookups by
        /// name scan the values, so with duplicate names the first match wins.
        /// </summary>
        private Dictionary<string, string> m_cityDictionary;
        private Dictionary<string, string> m_provinceDictionary;
        private Dictionary<string, string> m_areaDictionary;
        #endregion

        #region View Operation Functions
        protected override void PostInit()
        {
            UIEventListener.Get(m_EnterBtn.gameObject).onClick = OnClickEnterBtn;
            UIEventListener.Get(m_CancelBtn.gameObject).onClick = OnClickCancelBtn;
            UIEventListener.Get(m_CloseBtn.gameObject).onClick = OnClickCloseBtn;
            m_ProvinceDropdown.onValueUpdated.AddListener(OnProvinceDropValueChange);
            m_CityDropdown.onValueUpdated.AddListener(OnCityDropValueChange);
            m_AreaDropdown.onValueUpdated.AddListener(OnAreaDropValueChange);
            // RequestAddressData branches on these exact strings to pick which dictionary and id
            // to update; a dropdown with any other tag has its responses ignored.
            m_ProvinceDropdown.UserData = "province";
            m_CityDropdown.UserData = "city";
            m_AreaDropdown.UserData = "area";

            m_addressPidInfoUrl = TSingleton<URLconfig>.Instance().AddressPidInfoUrl;
        }

        protected override void OnShow()
        {
            base.OnShow();

            //Reset TextFiled
            m_strCity = null;
            m_strBathRoomCount = null;
            m_strHallCount = null;
            m_strHouseName = null;
            m_strProvince = null;
            m_strRoomCount = null;
            m_strCommunityName = null;

            m_provinceId = null;
            m_cityId = null;
            m_areaId = null;

            m_CommunityNameInput.text = "";
            m_HouseNameInput.text = "";
            m_BathroomInput.Text = "";
            m_HallInput.Text = "";
            m_RoomInput.Text = "";


            // Must be fetched before the branches below, which read its ids, name, community and
            // counts.
            m_HouseInfo = TSingleton<House>.Instance().GetHouseInfoCopy();
            m_CityDropdown.ClearOptions();
            m_ProvinceDropdown.ClearOptions();
            m_AreaDropdown.ClearOptions();
            // Refills options from the previous show's lists so the dropdowns are usable while new
            // requests are still pending.
            if (m_provinceDictionary != null)
            {
                m_ProvinceDropdown.AddOptions(m_provinceDictionary.Values.ToList());
            }
            if (m_cityDictionary != null)
            {
                m_CityDropdown.AddOptions(m_cityDictionary.Values.ToList());
            }
            if (m_areaDictionary != null)
            {
                m_AreaDropdown.AddOptions(m_areaDictionary.Values.ToList());
            }

            // Written by OnClickEnterBtn as three lines of "id name" for province, city and area.
            // Each line is split on spaces, so only the first word of a multi-word name is
            // restored.
            string filePath = TSingleton<UserHelper>.Instance().GetHouseInfoTempFilePath();
            if (File.Exists(filePath))
            {
                string[] contents = File.ReadAllLines(filePath);

                if (contents.Length == 3)
                {
                    string[] infos = contents[0].Split(' ');
                    m_oldProvinceId = infos[0];
                    m_oldProvince = infos[1];
                    infos = contents[1].Split(' ');
                    m_oldCityId = infos[0];
                    m_oldCity = infos[1];
                    infos = contents[2].Split(' ');
                    m_oldAreaId = infos[0];
                    m_oldArea = infos[1];
                }
            }

            // Address source priority: ids stored on the house info, then remembered ids, then
            // nothing. The three requests run concurrently; each response only touches its own
            // level, so arrival order does not matter.
            if (!string.IsNullOrEmpty(m_HouseInfo.m_strProvinceId))
            {
                m_ProvinceDropdown.Text = m_HouseInfo.m_strProvince;
                m_CityDropdown.Text = m_HouseInfo.m_strCity;
                m_AreaDropdown.Text = m_HouseInfo.m_strCityArea;
                m_provinceId = m_HouseInfo.m_strProvinceId;
                m_cityId = m_HouseInfo.m_strCityId;
                m_areaId = m_HouseInfo.m_strCityAreaId;
                StartCoroutine(RequestAddressInfo("0", m_ProvinceDropdown));
                StartCoroutine(RequestAddressInfo(m_provinceId, m_CityDropdown));
                StartCoroutine(RequestAddressInfo(m_cityId, m_AreaDropdown));
            }
            else if (!string.IsNullOrEmpty(m_oldProvinceId))
            {
                m_ProvinceDropdown.Text = m_oldProvince;
                m_CityDropdown.Text = m_oldCity;
                m_AreaDropdown.Text = m_oldArea;
                m_provinceId = m_oldProvinceId;
                m_cityId = m_oldCityId;
                m_areaId = m_oldAreaId;
                StartCoroutine(RequestAddressInfo("0", m_ProvinceDropdown));
                StartCoroutine(RequestAddressInfo(m_oldProvinceId, m_CityDropdown));
                StartCoroutine(RequestAddressInfo(m_oldCityId, m_AreaDropdown));
            }
            else
            {
                // With nothing to restore only the province list is fetched; city and area lists
                // load later through the change handlers.
                StartCoroutine(RequestAddressInfo("0", m_ProvinceDropdown));
            }

            // Name priority: the house's own name unless it is empty or the placeholder literal,
            // then the last confirmed name, otherwise the placeholder itself.
            if (m_HouseInfo.m_strName != "未命名" && !string.IsNullOrEmpty(m_HouseInfo.m_strName))
            {
                m_HouseNameInput.text = m_HouseInfo.m_strName;
            }
            else if (!string.IsNullOrEmpty(m_oldHouseName))
            {
                m_HouseNameInput.text = m_oldHouseName;
            }
            else
            {
                m_HouseNameInput.text = "未命名";
            }

            if (!string.IsNullOrEmpty(m_HouseInfo.m_strCommunity))
            {
                m_CommunityNameInput.text = m_HouseInfo.m_strCommunity;
            }
            else if (!string.IsNullOrEmpty(m_oldCommunityName))
            {
                m_CommunityNameInput.text = m_oldCommunityName;
            }

            // Counts always come from the house info and are never taken from remembered values.
            m_RoomInput.Text = m_HouseInfo.m_nRoomCount.ToString();
            m_HallInput.Text = m_HouseInfo.m_nHallCount.ToString();
            m_BathroomInput.Text = m_HouseInfo.m_nBathRoomCount.ToString();


        }

        /// <summary>
        /// Clears all three address texts when city or area is empty, so a half-filled address is
        /// not left in the dropdowns for the next OnShow branch that does not overwrite their text.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();

            if (string.IsNullOrEmpty(m_AreaDropdown.Text) || string.IsNullOrEmpty(m_CityDropdown.Text))
            {
                m_ProvinceDropdown.Text = "";
                m_CityDropdown.Text = "";
                m_AreaDropdown.Text = "";
            }
        }

        /// <summary>
        /// Finds the id of the typed or selected province name and requests its cities. If the name
        /// is not in the dictionary, param stays "0" and m_provinceId keeps its old value.
        /// </summary>
        private void OnProvinceDropValueChange(GameObject obj)
        {
            if (m_provinceDictionary == null)
                return;

            InputDropDown idd = obj.GetComponent<InputDropDown>();

            if (string.IsNullOrEmpty(idd.Text))
                return;

            string param = "0";
            foreach (var v in m_provinceDictionary)
            {
                if (v.Value == idd.Text)
                {
                    param = v.Key;
                    m_provinceId = param;
                    break;
                }
            }
            StartCoroutine(RequestAddressInfo(param, m_CityDropdown));
        }

        /// <summary>
        /// Same lookup one level down: resolves the city id and requests that city's areas.
        /// </summary>
        private void OnCityDropValueChange(GameObject obj)
        {
            if (m_cityDictionary == null)
                return;
            InputDropDown idd = obj.GetComponent<InputDropDown>();
            if (string.IsNullOrEmpty(idd.Text))
                return;
            string param = "0";
            foreach (var v in m_cityDictionary)
            {
                if (v.Value == idd.Text)
                {
                    param = v.Key;
                    m_cityId = param;
                    break;
                }
            }
            StartCoroutine(RequestAddressInfo(param, m_AreaDropdown));
        }

        /// <summary>
        /// Area is the last level, so this only resolves m_areaId and starts no request.
        /// </summary>
        private void OnAreaDropValueChange(GameObject obj)
        {
            if (m_areaDictionary == null)
                return;
            InputDropDown idd = obj.GetComponent<InputDropDown>();
            if (string.IsNullOrEmpty(idd.Text))
                return;
            string param = "0";

            foreach (var v in m_areaDictionary)
            {
                if (v.Value == idd.Text)
                {
                    param = v.Key;
                    m_areaId = param;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs as a coroutine: yields until the AsyncNetOp finishes, then hands the finished
        /// request to RequestAddressData for the given dropdown.
        /// </summary>
        public IEnumerator RequestAddressInfo(string pid, InputDropDown idd)
        {
            var req = Impl.AddressInfoRequest.PostRequest(m_addressPidInfoUrl, pid);
            yield return new AsyncNetOp(req);
            RequestAddressData(req, idd);
        }

        /// <summary>
        /// On success, replaces that level's options and dictionary with the response. If the
        /// current text is empty, the id is unset, or the text is not among the new names, the
        /// first entry becomes the selection. For example, a stale city name missing from a freshly
        /// loaded list is replaced by the list's first city and its id. An empty response leaves
        /// text and id as they were.
        /// </summary>
        private void RequestAddressData(Impl.AddressInfoRequest req, InputDropDown idd)
        {
            if (req.GetState() == UploadState.Success)
            {
                Dictionary<string, string> addressInfo = req.GetAddressInfo();
                string type = idd.UserData.ToString();
                if (type == "province")
                {
                    idd.ClearOptions();
                    idd.AddOptions(addressInfo.Values.ToList());
                    m_provinceDictionary = addressInfo;


                    if (string.IsNullOrEmpty(m_ProvinceDropdown.Text) ||
                        string.IsNullOrEmpty(m_provinceId) ||
                        !(m_provinceDictionary.Values.Contains(m_ProvinceDropdown.Text)))
                    {
                        if (m_provinceDictionary.Count > 0)
                        {
                            m_provinceId = m_provinceDictionary.Keys.ElementAt(0);
                            m_ProvinceDropdown.Text = m_provinceDictionary.Values.ElementAt(0);
                        }
                    }
                }
                else if (type == "city")
                {
                    idd.ClearOptions();
                    idd.AddOptions(addressInfo.Values.ToList());
                    m_cityDictionary = addressInfo;
                    if (string.IsNullOrEmpty(m_CityDropdown.Text) || string.IsNullOrEmpty(m_cityId) || !(m_cityDictionary.Values.Contains(m_CityDropdown.Text)))
                    {
                        if (m_cityDictionary.Count > 0)
                        {
                            m_CityDropdown.Text = m_cityDictionary.Values.ElementAt(0);
                            m_cityId = m_cityDictionary.Keys.ElementAt(0);
                        }
                    }
                }
                else if (type == "area")
                {
                    idd.ClearOptions();
                    idd.AddOptions(addressInfo.Values.ToList());
                    m_areaDictionary = addressInfo;
                    if ((string.IsNullOrEmpty(m_AreaDropdown.Text) || string.IsNullOrEmpty(m_areaId) || !m_areaDictionary.Values.Contains(m_AreaDropdown.Text)))
                    {
                        if (m_areaDictionary.Count > 0)
                        {
                            m_AreaDropdown.Text = m_areaDictionary.Values.ElementAt(0);
                            m_areaId = m_areaDictionary.Keys.ElementAt(0);
                        }
                    }
                }
            }
            else
            {
                // On failure the dictionary and options from earlier responses stay in place; only
                // a message is logged.
                TSingleton<UIHelper>.Instance().LogMessage("地址请求失败，请检查网络！", MessageColor.Black);
            }
        }

        /// <summary>
        /// Captures every control value first, because InputValueCheck reads the address strings
        /// from these fields rather than from the controls.
        /// </summary>
        private void OnClickEnterBtn(GameObject obj)
        {
            m_strHouseName = m_HouseNameInput.text;
            m_strCommunityName = m_CommunityNameInput.text;
            m_strProvince = m_ProvinceDropdown.Text;
            m_strCity = m_CityDropdown.Text;
            m_strCityArea = m_AreaDropdown.Text;
            m_strHallCount = m_HallInput.Text;
            m_strRoomCount = m_RoomInput.Text;
            m_strBathRoomCount = m_BathroomInput.Text;

            if (!InputValueCheck())
            {
                TSingleton<UIHelper>.Instance().LogMessage("户型信息的必填信息未填写完整", MessageColor.Black);
                return;
            }
            // A name of exactly "0" is rejected separately from the empty-field check.
            if (m_HouseNameInput.text.Equals("0"))
            {
                TSingleton<UIHelper>.Instance().LogMessage("户型名称不能为0", MessageColor.Black);
                return;
            }

            // Rejects any character the platform reports as invalid in a file name, so the name
            // can serve as a file name component.
            char[] invalidChars = Path.GetInvalidFileNameChars();
            if (invalidChars != null && m_HouseNameInput.text.IndexOfAny(invalidChars) != -1)
            {
                TSingleton<UIHelper>.Instance().LogMessage("户型名称存在不和法字符", MessageColor.Black);
                return;
            }

            m_HouseInfo.m_strName = m_strHouseName;
            m_HouseInfo.m_strCommunity = m_strCommunityName;
            m_HouseInfo.m_strCity = m_strCity;
            m_HouseInfo.m_strProvince = m_strProvince;
            m_HouseInfo.m_strCityArea = m_strCityArea;

            m_HouseInfo.m_strCityId = m_cityId;
            m_HouseInfo.m_strProvinceId = m_provinceId;
            m_HouseInfo.m_strCityAreaId = m_areaId;

            // Remembered values are updated only after validation passes, so a rejected attempt
            // does not change the fallbacks OnShow uses.
            m_oldHouseName = m_strHouseName;
            m_oldCommunityName = m_strCommunityName;
            m_oldProvince = m_strProvince;
            m_oldCity = m_strCity;
            m_oldArea = m_strCityArea;
            m_oldProvinceId = m_provinceId;
            m_oldCityId = m_cityId;
            m_oldAreaId = m_areaId;
            // Counts that do not parse as integers leave the house info's previous counts
            // unchanged without any message.
            int nOutVal;
            if (int.TryParse(m_strRoomCount, out nOutVal))
                m_HouseInfo.m_nRoomCount = nOutVal;

            if (int.TryParse(m_strHallCount, out nOutVal))
                m_HouseInfo.m_nHallCount = nOutVal;

            if (int.TryParse(m_strBathRoomCount, out nOutVal))
                m_HouseInfo.m_nBathRoomCount = nOutVal;

            // The second argument is true only when the current floor is not empty.
            if (TSingleton<House>.Instance().GetCurrentFloor().IsEmpty())
            {
                TSingleton<House>.Instance().SetHouseInfo(m_HouseInfo, false);
            }
            else
            {
                TSingleton<House>.Instance().SetHouseInfo(m_HouseInfo, true);
            }
            // Lets the global view pick up the new house name after House holds the updated info.
            TSingleton<UIController>.Instance().GetView<Draw2DGlobalView>().ApplyHouseNameChange();

            TSingleton<UIHelper>.Instance().ShowHouseInfoEditorView(false);
            // File.Create truncates any earlier file; the space-separated layout matches what
            // OnShow parses.
            using (FileStream fs = File.Create(TSingleton<UserHelper>.Instance().GetHouseInfoTempFilePath()))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine(m_oldProvinceId + " " + m_oldProvince);
                    sw.WriteLine(m_oldCityId + " " + m_oldCity);
                    sw.WriteLine(m_oldAreaId + " " + m_oldArea);
                    sw.Close();
                }
            }
            // The success callback runs last, after the house info, the view state and the temp
            // file have all been updated.
            Exit(true);
        }
        /// <summary>
        /// Hides the view without touching the house info or the remembered values.
        /// </summary>
        private void OnClickCancelBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowHouseInfoEditorView(false);
            Exit(false);
        }

        private void OnClickCloseBtn(GameObject obj)
        {
            TSingleton<UIHelper>.Instance().ShowHouseInfoEditorView(false);
            Exit(false);
        }
        /// <summary>
        /// Runs at most one registered callback: cancel when bRes is false, success otherwise.
        /// </summary>
        private void Exit(bool bRes)
        {
            if (bRes == false)
            {
                Action userCancelHandler = m_cancelExitCallBack as Action;
                if (userCancelHandler != null)
                    userCancelHandler();
            }
            else
            {
                Action userSuccessHandler = m_successExitCallBack as Action;
                if (userSuccessHandler != null)
                    userSuccessHandler();
            }
        }
        /// <summary>
        /// Name, community, province, city and area are required; the three counts are not checked
        /// here.
        /// </summary>
        private bool InputValueCheck()
        {
            if (string.IsNullOrEmpty(m_HouseNameInput.text) ||
                string.IsNullOrEmpty(m_CommunityNameInput.text) ||
                string.IsNullOrEmpty(m_strProvince) ||
                string.IsNullOrEmpty(m_strCity)
                || string.IsNullOrEmpty(m_strCityArea))
                return false;
            return true;
        }
        #endregion

        #region Set CallBack
        /// <summary>
        /// Each registration replaces the previous callback; passing null removes it.
        /// </summary>
        public void RegistSuccessExitCallBack(Action userFunc)
        {
            m_successExitCallBack = userFunc;
        }
        public void RegistCancelExitCallBack(Action userFunc)
        {
            m_cancelExitCallBack = userFunc;
        }
        #endregion
    }
}
