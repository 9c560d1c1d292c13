using System;
using System.Collections.Generic;
using System.Linq;

namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// One page of a list: either cut from the whole list, or a page the server already cut,
    /// with the total count it gave.
    /// </summary>
    public class PagerList<T>
    {
        public PagerList(IList<T> allItems, int pageIndex, int pageSize)
        {
            m_nPageSize = pageSize;
            TotalItemCount = allItems.Count;
            CurrentPageIndex = pageIndex;
            GetPageList = allItems.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToList();
        }

        public PagerList(IList<T> pageItems, int totalItemCount, int pageIndex, int pageSize)
        {
            m_nPageSize = pageSize;
            TotalItemCount = totalItemCount;
            CurrentPageIndex = pageIndex;
            GetPageList = pageItems;
        }

        public IList<T> GetPageList { get; set; }

        public int TotalItemCount { get; set; }

        public int CurrentPageIndex { get; set; }

        public int TotalPageCount
        {
            get
            {
                return m_nPageSize > 0 ? (TotalItemCount + m_nPageSize - 1) / m_nPageSize : 0;
            }
        }

        private int m_nPageSize;
    }
}
