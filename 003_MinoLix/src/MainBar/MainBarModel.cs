/*
 * Holds the main bar view's single flag: whether its background shows, true by default.
 */
using UnityEngine;
using MinoLix.UIMgr;

namespace MinoLix.MainBar
{
    /// <summary>
    /// MainBarView的数据模型
    /// 主菜单bar的数据，目前仅设置状态栏的背景
    /// </summary>
    class MainBarModel : UIModel
    {
        public bool isShowBackground = true;
    }
}
