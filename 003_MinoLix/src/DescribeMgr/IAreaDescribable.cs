using UnityEngine;

namespace MinoLix.DescribeMgr
{
    /// <summary>
    /// 区域数据接口
    /// </summary>
    public interface IAreaDescribable
    {
        /// <summary>
        /// 获取区域名称
        /// </summary>
        /// <returns></returns>
        string GetAreaName();

        /// <summary>
        /// 获取区域面积
        /// </summary>
        /// <returns></returns>
        string GetAreaAcreage();

        /// <summary>
        /// 获取在户型上的中心点（米）
        /// </summary>
        /// <returns></returns>
        Vector2 GetMeterPos();

        /// <summary>
        /// 该区域是否被删除
        /// </summary>
        /// <returns></returns>
        bool IsAreaDeleted();
    }
}
