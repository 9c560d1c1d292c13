using System.Collections.Generic;
using MinoLix.DatabaseTableObj;
using MinoLix.UI;

namespace MinoLix.Edit3D
{
    /// <summary>
    /// Goods list paging; defaults are page 1 with 18 items.
    /// </summary>
    public interface ModelInterface
    {
        /// <summary>
        /// 换页
        /// </summary>
        /// <param name="lists"></param>
        /// <param name="categoryId"></param>
        /// <param name="total"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        void GoodsPager(IList<GoodsItem> lists, string categoryId, int total, int pageIndex = 1, int pageSize = 18);
    }
}
