/*
 * Single-item menu. Its delete handler ignores the menu parameter and deletes whichever wall-face
 * area the wall-face operation has selected.
 */
namespace MinoLix.Game.RightMenu
{
    using MinoLix.Core;
    using MinoLix.WallFace;

    internal class WallFaceAreaRightMenu : RightMenuContent
    {
        public WallFaceAreaRightMenu()
        {
            AddItem(null, "删除", OnDelete, null);
        }

        private void OnDelete(RightMenuParamter data)
        {
            TSingleton<WallFaceOperation>.Instance().DeleteSelectedArea();
        }
    }
}
