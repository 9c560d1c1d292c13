namespace MinoLix.UIMgr
{
    public enum ShowManner
    {
        /// <summary>
        /// The comments on Main and StateMain separate the bottom-bar menu from the non-bottom
        /// state menus.
        /// </summary>
        Main,//主菜单 -- 底部菜单
        StateMain,//状态菜单  --- 非底部菜单
        OverLapped,//叠加
        Replace,//替换
        Popup,//弹出
        Topmost,
        // Spellings UIHelper uses: the main slot (login, main bar), the state-main slot (mode
        // views), a normal window laid over the others, and a modal popup.
        Old = Main,
        Module = StateMain,
        Leave = OverLapped,
        New = Popup,
    }

    public enum ViewType
    {
        /// <summary>
        /// Only Main has an explicit value; the members after it count up from 0.
        /// </summary>
        Main = 0,
        StateMain,
        Normal,
        Popup,
        Topmost,
    }
}
