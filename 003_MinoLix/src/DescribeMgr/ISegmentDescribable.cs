using UnityEngine;

namespace MinoLix.DescribeMgr
{
    /// <summary>
    /// 线段数据接口
    /// </summary>
    public interface ISegmentDescribable
    {
        /// <summary>
        /// 获取线段的起点坐标
        /// </summary>
        /// <returns></returns>
        Vector2 GetSegStart();

        /// <summary>
        /// 获取线段的终点坐标
        /// </summary>
        /// <returns></returns>
        Vector2 GetSegEnd();

        /// <summary>
        /// 获取线段法向量
        /// </summary>
        /// <returns></returns>
        Vector2 GetSegNormal();
    }
}
