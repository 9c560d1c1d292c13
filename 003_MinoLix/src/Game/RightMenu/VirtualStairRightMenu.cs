/*
 * Menu with a single item. When userData is a StairBase, that item has the stair operation
 * generate a special floor stair from it on the house's current floor; any other data is ignored.
 */
namespace MinoLix.Game.RightMenu
{
    internal class VirtualStairRightMenu : RightMenuContent
    {
        public VirtualStairRightMenu()
        {
            AddItem(null, "创建叠置楼梯", OnAdd, null);
        }

        private void OnAdd(RightMenuParamter data)
        {
            MinoLix.Game.Stair.StairBase stairData = data.userData as MinoLix.Game.Stair.StairBase;
            if (stairData != null)
            {
                MinoLix.Game.HouseManager.Floor floor = Core.TSingleton<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
                Core.TSingleton<StairOperation>.Instance().GenerateSpecialFloorStair(floor, stairData);
            }
        }
    }
}
