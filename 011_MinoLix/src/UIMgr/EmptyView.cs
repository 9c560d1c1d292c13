/*
 * Supplies placeholder views for the main and state-main slots of the UI controller's shown-view
 * list. Each placeholder is created lazily on a new empty GameObject and reused after that. Its
 * Show does nothing, so showing or hiding a slot that holds no real view has no effect.
 */
using UnityEngine;

namespace MinoLix.UIMgr
{
    class EmptyView : ViewPresenter
    {
        private static GameObject s_FakeMain = null;
        private static GameObject s_FakeStateMain = null;
        private static EmptyView s_FakeMainView = null;
        private static EmptyView s_FakeStateMainView = null;
        /// <summary>
        /// Index 0 gives the main placeholder; any other value, not just 1, gives the state-main
        /// placeholder.
        /// </summary>
        public static ViewPresenter View(int nIndex)
        {
            if (0 == nIndex)
            {
                return GetMain();
            }
            else
            {
                return GetStateMain();
            }
        }
        public override void Show(bool active, ViewType eType)
        {
            return;
        }
        private static EmptyView GetMain()
        {
            if (null == s_FakeMainView)
            {
                if (null == s_FakeMain)
                {
                    s_FakeMain = new GameObject(); 
                }
                // If the view was lost but the GameObject still exists, a new component is added
                // to that same object.
                s_FakeMainView = s_FakeMain.AddComponent<EmptyView>();
            }
            return s_FakeMainView;
        }
        private static EmptyView GetStateMain()
        {
            if (null == s_FakeStateMainView)
            {
                if (null == s_FakeStateMain)
                {
                    s_FakeStateMain = new GameObject();
                }
                s_FakeStateMainView = s_FakeStateMain.AddComponent<EmptyView>();
            }
            return s_FakeStateMainView;
        }
    }
}
