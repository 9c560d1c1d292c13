/*
 * Context menu for a floor tile area with a single delete command. While the menu is open, the
 * area it was opened on is stored as RightSelectedArea on the FloorTileEditView model, and Hide
 * sets it back to null.
 */
using MinoLix.Core;
using MinoLix.FloorTile;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;

namespace MinoLix.Game.RightMenu
{
    class FloorTileRightMenu : RightMenuContent
    {
        public FloorTileRightMenu()
        {
            AddItem(null, "删除", OnDelete);
        }

        public override void Show(RightMenuParamter value)
        {
            base.Show(value);
            // Only an Area payload is recorded. Any other payload leaves the field as it was until
            // Hide clears it.
            if (value.userData is Area)
            {
                (TSingleton<UIController>.Instance().GetView<FloorTileEditView>().GetModel() as FloorTileEditModel).RightSelectedArea = value.userData as Area;
            }
        }

        void OnDelete(RightMenuParamter data)
        {
            if (data.userData is Area)
            {
                Area area = data.userData as Area;

                // The area is deleted first, then area editing is ended, and last the edit view's
                // area settings panel is hidden.
                TSingleton<AreaOperation>.Instance().DeleteArea(area);
                TSingleton<AreaOperation>.Instance().EndEdit();
                TSingleton<UIController>.Instance().GetView<FloorTileEditView>().HideAreaSetting();
            }
        }

        public override void Hide()
        {
            base.Hide();
            (TSingleton<UIController>.Instance().GetView<FloorTileEditView>().GetModel() as FloorTileEditModel).RightSelectedArea = null;
        }
    }
}
