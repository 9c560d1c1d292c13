/*
 * Contract for items dragged in 2D: they expose drag info and update from it, return a typed
 * owner, read and set a ratio, and give the start and end of what they belong to.
 */
using UnityEngine;
using MinoLix.Game.WinDoor;
using MinoLix.Game.HouseManager;

namespace MinoLix
{
    public interface Draggable2DItem
    {
        Drag2DInfo GetDragInfo();
        void UpdateWithDragInfo();
        T GetOwner<T>() where T : LogicObject;

        /// <summary>
        /// 获取比例
        /// </summary>
        /// <returns></returns>
        float GetRatio();

        /// <summary>
        /// 设置比例
        /// </summary>
        /// <param name="val">0-1</param>
        void SetRatio(float val);

        UnityEngine.Vector2 GetBelongEnd();

        UnityEngine.Vector2 GetBelongStart();
    }
}
