/*
 * Carries what a modal dialog needs: title and content text, a dialog type that selects configured
 * text, a style, the click callback, and a state object handed to the buttons with it. The
 * parameterized constructor sets the type, the callback and optional text. The empty constructor
 * clears everything to none or null values. Both start with style MB_NONE, and MessageBoxView
 * reads MgbStyle only for MB_TYPE_CUSTOM, so custom dialogs must set it afterwards.
 */
using MinoLix.UIMgr;

namespace MinoLix.MessageBox
{
    /// <summary>
    /// 模态对话框数据模型
    /// </summary>
    class MessageBoxModel : UIModel
    {
        private string m_strTitle;
        private string m_strContent;
        private MessageBoxType m_mgbType;
        private MessageBoxStyle m_eStyle;
        private UIEventListener.VoidDelegate m_vdlgSubmit;
        private object m_state;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return m_strTitle; }
            set { m_strTitle = value; }
        }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content
        {
            get { return m_strContent; }
            set { m_strContent = value; }
        }

        /// <summary>
        /// 对话框类型
        /// </summary>
        public MessageBoxType MgbType
        {
            get { return m_mgbType; }
            set { m_mgbType = value; }
        }

        /// <summary>
        /// 对话框样式
        /// </summary>
        public MessageBoxStyle MgbStyle
        {
            get { return m_eStyle; }
            set { m_eStyle = value; }
        }

        /// <summary>
        /// 按钮回调
        /// </summary>
        public UIEventListener.VoidDelegate Submit
        {
            get { return m_vdlgSubmit; }
            set { m_vdlgSubmit = value; }
        }

        /// <summary>
        /// 回调附带数据
        /// </summary>
        public object State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        /// <summary>
        /// Title and content default to empty strings, which the view treats like null and replaces
        /// with the configured text for the type.
        /// </summary>
        public MessageBoxModel(MessageBoxType type, UIEventListener.VoidDelegate vdlgSubmit, string title = "", string content = "", object state = null)
        {
            m_eStyle = MessageBoxStyle.MB_NONE;
            m_mgbType = type;
            m_vdlgSubmit = vdlgSubmit;
            Title = title;
            Content = content;
            State = state;
        }

        /// <summary>
        /// A model built this way has type MB_TYPE_NONE, so the view shows it only if the loaded
        /// definitions contain that type.
        /// </summary>
        public MessageBoxModel()
        {
            m_eStyle = MessageBoxStyle.MB_NONE;
            m_mgbType = MessageBoxType.MB_TYPE_NONE;
            m_vdlgSubmit = null;
            Title = null;
            Content = null;
            State = null;
        }
    }
}
