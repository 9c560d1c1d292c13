/*
 * Backs the house-layout navigation with a full list of house-model records, a paged view of them,
 * the selected detail record and an image URL. Records are read from the "HouseModelInfo" table
 * through the DatabaseHelper singleton. ForDataFromDatabase loads and flags the full list, and
 * GetHouseModelInfoPager pages that list. The two SetHouseModelInfoPager overloads page either
 * data passed in or a fresh read of the table. Only the detail and image URL accessors lock on
 * m_objSync; the list and pager members are read and written without it.
 */
using System;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.UIMgr;
using MinoLix.Tool;

namespace MinoLix.DesignNav
{
    public class DesignNavModel : UIModel
    {
        /// <summary>
        /// Lock object shared by the detail-record and image-URL getters and setters.
        /// </summary>
        private object m_objSync = new object();
        private IList<HouseModelInfo> m_HouseModelInfoList;
        private PagerList<HouseModelInfo> m_HouseModelInfoPager;
        private HouseModelDetails m_HouseModelDetails;
        private string m_HouseModelImgUrl;

        public IList<HouseModelInfo> HouseModelInfoList
        {
            get { return m_HouseModelInfoList; }
            set { m_HouseModelInfoList = value; }
        }

        public PagerList<HouseModelInfo> HouseModelInfoPager
        {
            get { return m_HouseModelInfoPager; }
            set { m_HouseModelInfoPager = value; }
        }

        /// <summary>
        /// 获取具体房型
        /// </summary>
        /// <returns></returns>
        public HouseModelDetails GetHouseDetails()
        {
            lock (m_objSync)
            {
                return m_HouseModelDetails;
            }
        }
        public void SetHouseDetails(HouseModelDetails details)
        {
            lock (m_objSync)
            {
                m_HouseModelDetails = details;
            }
        }
        public void SetHouseModelImgUrl( string url)
        {
            lock (m_objSync)
            {
                m_HouseModelImgUrl = url;
            }
        }
        public string GetHouseModelImgUrl()
        {
            lock (m_objSync)
            {
                return m_HouseModelImgUrl;
            }
        }

        /// <summary>
        /// 设置房型的具体信息
        /// </summary>
        /// <param name="lists">列表数据</param>
        /// <param name="total">满足条件的行数</param>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">每页限制数</param>
        public void SetHouseModelInfoPager(IList<HouseModelInfo> lists, int total, int pageIndex = 1, int pageSize = 12)
        {
                // The first call builds the pager from all four arguments. Later calls reuse it,
                // updating only total, page list and page index, so a different pageSize has no
                // effect once the pager exists.
                if (HouseModelInfoPager == null)
                {
                    HouseModelInfoPager = new PagerList<HouseModelInfo>(lists, total, pageIndex, pageSize);
                }
                else
                {
                    HouseModelInfoPager.TotalItemCount = total;
                    HouseModelInfoPager.GetPageList = lists;
                    HouseModelInfoPager.CurrentPageIndex = pageIndex;
                }
        }


        /// <summary>
        /// 设置房型的具体信息
        /// </summary>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">每页限制数</param>
        public void SetHouseModelInfoPager( int pageIndex = 1, int pageSize = 12)
        {
                // Reads the whole table on every call and pages it in memory.
                var hostlist = TSingleton<DatabaseHelper>.Instance().ReadTables<HouseModelInfo>("HouseModelInfo");
                if (hostlist != null)
                {
                    HouseModelInfoPager = new PagerList<HouseModelInfo>(hostlist, pageIndex, pageSize);
                    //当前面数大于最大面数时设置
                    if (pageIndex > HouseModelInfoPager.TotalPageCount)
                    {
                        HouseModelInfoPager = new PagerList<HouseModelInfo>(hostlist, 1, pageSize);
                    }
                }
                else
                {
                    // A null read clears the pager, so callers of GetHouseModelInfoPager see null
                    // unless a full list was loaded.
                    HouseModelInfoPager = null;
                }
            
        }

        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <returns></returns>
        public PagerList<HouseModelInfo> GetHouseModelInfoPager()
        {
            // Whenever the full list is loaded, this rebuilds the pager at page 1 with 4 items per
            // page, replacing any pager set through SetHouseModelInfoPager.
            if (m_HouseModelInfoList != null)
            {
                m_HouseModelInfoPager = new PagerList<HouseModelInfo>(m_HouseModelInfoList, 1, 4);
            }

            return m_HouseModelInfoPager;
        }

        /// <summary>
        /// 获取所有的房型列表数据
        /// </summary>
        public void ForDataFromDatabase()
        {
            IList<HouseModelInfo> hostlist = new List<HouseModelInfo>();
            var currenttable = TSingleton<DatabaseHelper>.Instance().ReadTables<HouseModelInfo>("HouseModelInfo");
            // Every record read is marked IsExists and copied into a new list, which replaces the
            // previous full list.
            foreach (var item in currenttable)
            {
                item.IsExists = true;
                hostlist.Add(item);
            }
            m_HouseModelInfoList = hostlist;
        }
        /// <summary>
        /// 获取户型图URL
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public HouseModelInfo GetHouseModelImgPath(string guid)
        {
            // Matches on the Guid column, so at most one record is returned for the given id.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("Guid", guid);
            return TSingleton<DatabaseHelper>.Instance().SelectDataOne<HouseModelInfo>("HouseModelInfo", dictionary);
        }
    }
}
