/*
 * Presents a modal dialog from a MessageBoxModel. On each model change, ApplyModelChanged does the
 * following. On first use it loads dialog definitions from an ini file into a dictionary keyed by
 * type. It takes the definition for the model's type, or builds one from the model for
 * MB_TYPE_CUSTOM. It fills in title and content, wires every button either to the model's Submit
 * callback or to closing the dialog, and then hides buttons by style. MessageBoxData is a
 * list-backed asset that gives bounds-checked access to MgbInfo entries.
 */
using System.Collections.Generic;

using System.Xml.Schema;

using UnityEngine;
using UnityEngine.UI;

using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.DataMgr;

namespace MinoLix.MessageBox
{
    /// <summary>
	/// 模态对话框信息类
	/// </summary>
	[System.Serializable]
	public class MgbInfo
	{
        /// <summary>
        /// 标识ID
        /// </summary>
        public    MessageBoxType ID;
        /// <summary>
        /// 标题
        /// </summary>
		public string	        Title;	
        /// <summary>
        /// 内容
        /// </summary>
		public string           Content;
        /// <summary>
        /// 样式
        /// </summary>
        public MessageBoxStyle  Style;	
        /// <summary>
        /// 提示框类型
        /// </summary>
        /// <param name="id">标识ID</param>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="style">样式</param>
        public MgbInfo(MessageBoxType id = MessageBoxType.MB_TYPE_NONE, string title = "", string content = "", MessageBoxStyle style = MessageBoxStyle.MB_NONE) 
        {
            this.ID = id;
            this.Title = title;
            this.Content = content;
            this.Style = style;
        }
	};

	/// <summary>
	/// 模态框数据文件类
	/// </summary>
	class MessageBoxData: ScriptableObject
	{
        /// <summary>
        /// List order is the index GetMgbInfo uses.
        /// </summary>
        public List<MgbInfo> m_lstViewInfo = new List<MgbInfo>();
        /// <summary>
        /// 获取提示框数量
        /// </summary>
        /// <returns>数量</returns>
        public int GetCount()
        {
            return m_lstViewInfo.Count;
        }
        /// <summary>
        /// 根据索引值获取提示框类型信息
        /// </summary>
        /// <param name="index">索引值</param>
        /// <returns>提示框类型信息</returns>
        public MgbInfo GetMgbInfo(int index)
        {
            // An out-of-range index returns null instead of throwing, including any index on an
            // empty list.
            if (index < 0 || index >= GetCount())
            {
                return null;
            }

            return m_lstViewInfo[index];
        }
    }

    /// <summary>
    /// 模态框view对应层
    /// </summary>
	public class MessageBoxView : ViewPresenter
	{
        // 对话框中看关闭按钮
        [SerializeField]
        private GameObject m_closeBtn = null;
        // 对话框中看是按钮
		[SerializeField]
		private GameObject m_btnYes = null;
        // 对话框中看否按钮
		[SerializeField]
		private GameObject m_btnNo = null;
        // 对话框中看OK按钮
		[SerializeField]
		private GameObject m_btnOK = null;
        // 对话框中看取消按钮
		[SerializeField]
		private GameObject m_btnCancel = null; 
        // 对话框中显示文本标题控件，类型：UnityEngine.UI.Text。
        [SerializeField]
		private Text m_textTitle = null; 
        // 对话框中显示文本内容控件，类型：UnityEngine.UI.Text。
        [SerializeField]
		private Text m_textMessageContent = null;

		/// <summary>
		/// Message标识与Message信息的键值对
		/// </summary>
		private Dictionary<MessageBoxType, MgbInfo> m_dicMgbData = new Dictionary<MessageBoxType, MgbInfo>();
		// 存储初始化数据的路径
		private string m_strInitPath = "";
		// 是否有配置文件数据导入的标记
		private bool m_bLoadData = false;

        // 回调-关闭对话框
        private void ClosePanel(GameObject obj)
        {
			// Used when the model has no Submit callback, so any button just hides the dialog.
			TSingleton<UIHelper>.Instance().ShowMessageBox(false);
		}

        // 重置按钮显示
        private void ReSetView()
        {
            // The four answer buttons are reactivated first because the style switch below only
            // deactivates. Without this, a button hidden by an earlier style would stay hidden.
            // The close button is not touched here.
            m_btnYes.SetActive(true);
            m_btnNo.SetActive(true);
            m_btnOK.SetActive(true);
            m_btnCancel.SetActive(true);
        }

        /// <summary>
        /// 响应Model修改通知，刷新显示
        /// </summary>
        public override void ApplyModelChanged()
        {
            // Definitions load once, on the first model change, and are cached for every later
            // one.
            if (!m_bLoadData)
            {
                LoadData();
            }

            ReSetView();
            MessageBoxModel model = m_Model as MessageBoxModel;
            MessageBoxType eType = model.MgbType;
            // A type with no definition that is not custom returns here after ReSetView. All four
            // buttons then show, while text and handlers keep whatever the previous dialog set.
            if (eType != MessageBoxType.MB_TYPE_CUSTOM && !m_dicMgbData.ContainsKey(eType))
            {
				return;
			}

            string strTitle = model.Title;
            string strContent = model.Content;
            MgbInfo info;
            if (eType != MessageBoxType.MB_TYPE_CUSTOM)
            {
                info = m_dicMgbData[eType];
            }
            else
            {
                // Custom dialogs take their style from the model. Configured types ignore
                // model.MgbStyle and use the style from the file.
                info = new MgbInfo(model.MgbType, strTitle, strContent, model.MgbStyle);
            }

			// An empty or null model title or content falls back to the configured text.
			m_textTitle.text = string.IsNullOrEmpty(strTitle) ? info.Title : strTitle;
			m_textMessageContent.text = string.IsNullOrEmpty(strContent) ? info.Content : strContent;

            // Handlers are assigned, not added, so the previous dialog's callback is dropped.
            // Every button, the close button included, gets the same Submit with State as user
            // data, so the callback has to tell buttons apart by the GameObject it receives.
            if (model.Submit != null)
            {

                var dlg_yes = UIEventListener.Get(this.m_btnYes);
                dlg_yes.onClick = model.Submit;
                dlg_yes.m_UserData = model.State;

                var dlg_no = UIEventListener.Get(this.m_btnNo);
                dlg_no.onClick = model.Submit;
                dlg_no.m_UserData = model.State;

                var dlg_ok = UIEventListener.Get(this.m_btnOK);
                dlg_ok.onClick = model.Submit;
                dlg_ok.m_UserData = model.State;

                var dlg_cancel = UIEventListener.Get(this.m_btnCancel);
                dlg_cancel.onClick = model.Submit;
                dlg_cancel.m_UserData = model.State;

                var dlg_close = UIEventListener.Get(this.m_closeBtn);
                dlg_close.onClick = model.Submit;
                dlg_close.m_UserData = model.State;
            }
            else
            {
                UIEventListener.Get(this.m_btnYes).onClick = ClosePanel;
				UIEventListener.Get(this.m_btnNo).onClick = ClosePanel;
				UIEventListener.Get(this.m_btnOK).onClick = ClosePanel;
				UIEventListener.Get(this.m_btnCancel).onClick = ClosePanel;
				UIEventListener.Get(this.m_closeBtn).onClick = ClosePanel;
			}

			// Example: MB_OKCANCEL hides Yes and No and leaves OK and Cancel. MB_NONE and any
			// value not listed keep all four.
			switch(info.Style)
			{
				case MessageBoxStyle.MB_YES:
					this.m_btnNo.SetActive(false);
					this.m_btnOK.SetActive(false);
					this.m_btnCancel.SetActive(false);
					break;
				case MessageBoxStyle.MB_YESNO:
					this.m_btnOK.SetActive(false);
					this.m_btnCancel.SetActive(false);
					break;
				case MessageBoxStyle.MB_YESNOCANCEL:
					this.m_btnOK.SetActive(false);
					break;
				case MessageBoxStyle.MB_OK:
					this.m_btnYes.SetActive(false);
					this.m_btnNo.SetActive(false);
					this.m_btnCancel.SetActive(false);
					break;
				case MessageBoxStyle.MB_OKCANCEL:
					this.m_btnYes.SetActive(false);
					this.m_btnNo.SetActive(false);
					break;
				default:
					break;
			}
		}

        /// <summary>
        /// 导入MessageBox数据
        /// </summary>
        protected void LoadData()
        {
            // The Number section's value lists section names separated by '|'; for example "A|B"
            // reads sections A and B. Each section supplies ID and Style as integers and Title and
            // Content as strings. An empty value splits into one empty section name.
            IniFile iniFile = new IniFile(GetMessageDataFile());
            string IDNum = iniFile.ReadString("Number", "value", "");
            string[] arrIDs = IDNum.Split('|');
            int count = arrIDs.Length;
            for (int i = 0; i < count; i++)
            {
                MgbInfo info = new MgbInfo();
                string id = arrIDs[i];
                info.ID = (MessageBoxType)iniFile.ReadInt(id, "ID", 0);
                info.Title = iniFile.ReadString(id, "Title", "");
                info.Content = iniFile.ReadString(id, "Content", "");
                info.Style = (MessageBoxStyle)iniFile.ReadInt(id, "Style", 0);

                // When two sections carry the same ID, the first one read is kept.
                if (info != null && !m_dicMgbData.ContainsKey(info.ID))
                {
                    m_dicMgbData.Add(info.ID, info);
                }
            }

            m_bLoadData = true;
        }

        /// <summary>
        /// 获取模态消息配置信息ini文件的文件路径/名字
        /// </summary>
        /// <returns>模态消息配置信息ini文件的文件路径/名字</returns>
        private string GetMessageDataFile()
        {
            // The path under the application's data folder is built once and cached in
            // m_strInitPath.
            if (string.IsNullOrEmpty(m_strInitPath))
            {
                m_strInitPath = Application.dataPath + "/Data/MessageBoxData.ini";
            }

            return m_strInitPath;
        }

        /// <summary>
        /// 子界面退出按钮是否显示
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowCloseBtn(bool bShow)
        {
            // ReSetView does not reset the close button, so its visibility stays as last set here.
            m_closeBtn.SetActive(bShow);
        }
    }
}
