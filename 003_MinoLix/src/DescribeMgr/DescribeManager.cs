/*
 * Keeps one shared registry of on-screen descriptions in three maps: area labels keyed by
 * describable area, wall descriptions keyed by Wall, and lists of segment descriptions keyed by
 * drop-ceiling logic objects. Callers build the description objects and hand them over through the
 * Add methods. From then on the manager owns them and destroys them whenever an entry is removed,
 * cleared or pruned because its key reports itself deleted. Show and Refresh methods fan out to
 * every stored entry. Lookups for keys that are not present do nothing, except the getters, which
 * return an empty list or null.
 */
using System.Collections.Generic;
using MinoLix.Core;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.Draw2D;

namespace MinoLix.DescribeMgr
{
    class DescribeManager : TSingleton<DescribeManager>
    {
        /// <summary>
        /// Values are owned here: every path that drops a key first calls Destroy on its
        /// AreaDescribe.
        /// </summary>
        Dictionary<IAreaDescribable, AreaDescribe> mDicAreaDescribe = new Dictionary<IAreaDescribable, AreaDescribe>();
        /// <summary>
        /// Wall descriptions follow the same rule: each is destroyed before its key is dropped.
        /// </summary>
        Dictionary<Wall, WallDescribe> mDicWallDescribe = new Dictionary<Wall, WallDescribe>();

        /// <summary>
        /// Each drop-ceiling object maps to a list of segment descriptions. Removal calls OnDestroy
        /// on every element, empties the list and then drops the key.
        /// </summary>
        Dictionary<LogicObject, List<WallSegmentDescribe>> m_dicDropCeilSegDes = new Dictionary<LogicObject, List<WallSegmentDescribe>>();

        /// <summary>
        /// Holds the last line type passed to UpdateWallDesByType.
        /// </summary>
        public WallDesLineType WallDesLineType { get; set; }

        /// <summary>
        /// Resets area and wall descriptions only. Drop-ceiling entries stay until
        /// ClearDropCeilingDescribe or RemoveAllDropCeilsDescribe is called.
        /// </summary>
        public void Clear()
        {
            ClearAreaDescribies();
            ClearWallDescribies();
        }

        /// <summary>
        /// 清空房间信息描述
        /// </summary>
        public void ClearAreaDescribies()
        {
            // Destroy runs during enumeration, but the map is only cleared after the loop, so the
            // enumeration is not invalidated.
            foreach (var item in mDicAreaDescribe)
            {
                mDicAreaDescribe[item.Key].Destroy();
            }
            mDicAreaDescribe.Clear();
        }
        /// <summary>
        /// 清空模型信息描述
        /// </summary>
        public void ClearWallDescribies()
        {
            foreach (var item in mDicWallDescribe)
            {
                mDicWallDescribe[item.Key].Destroy();
            }
            mDicWallDescribe.Clear();
        }
        /// <summary>
        /// 清除所有的吊顶描述
        /// </summary>
        public void ClearDropCeilingDescribe()
        {
            foreach (var item in m_dicDropCeilSegDes)
            {
                // Emptying a value list does not change the dictionary itself, so the foreach
                // stays valid; the map is cleared once afterwards.
                var tDes = m_dicDropCeilSegDes[item.Key];
                for (int i = 0; i < tDes.Count; ++i)
                {
                    tDes[i].OnDestroy();
                }
                tDes.Clear();
            }
            m_dicDropCeilSegDes.Clear();
        }

        /// <summary>
        /// 添加区域描述
        /// </summary>
        public void AddAreaDescribe(IAreaDescribable area, AreaDescribe des)
        {
            // A duplicate key is ignored. The first description stays, and the passed one is
            // neither stored nor destroyed here.
            if (!mDicAreaDescribe.ContainsKey(area))
            {
                mDicAreaDescribe.Add(area, des);
            }
        }
        /// <summary>
        /// 移除区域描述，一般是在area销毁才会调用
        /// </summary>
        public void RemoveAreaDescribe(IAreaDescribable area)
        {
            // Destroy runs before Remove, while the description is still reachable; an unknown
            // area is a no-op.
            if (mDicAreaDescribe.ContainsKey(area))
            {
                mDicAreaDescribe[area].Destroy();
                mDicAreaDescribe.Remove(area);
            }
        }
        /// <summary>
        /// 控制显示及关闭显示区域容器中每个区域的描述
        /// </summary>
        public void ShowAreaDescribes(bool bShow)
        {
            foreach (var item in mDicAreaDescribe)
            {
                item.Value.Show(bShow);
            }
        }
        /// <summary>
        /// 显示区域描述
        /// </summary>
        public void ShowAreaDescribe(IAreaDescribable area, bool bShow)
        {
            if (ContainsArea(area))
            {
                mDicAreaDescribe[area].Show(bShow);
            }
        }
        /// <summary>
        /// 显示区域名称
        /// </summary>
        public void OnShowAreaNames()
        {
            // Routes through ShowAreaName, which repeats the key check; because the keys come from
            // the map itself, the check always passes.
            foreach (var item in mDicAreaDescribe)
            {
                ShowAreaName(item.Key, true);
            }
        }
        /// <summary>
        /// 隐藏区域名称
        /// </summary>
        public void OnHideAreaNames()
        {
            foreach (var item in mDicAreaDescribe)
            {
                ShowAreaName(item.Key, false);
            }
        }

        /// <summary>
        /// 显示区域名称
        /// </summary>
        public void ShowAreaName(IAreaDescribable area, bool bShow)
        {
            if (mDicAreaDescribe.ContainsKey(area))
            {
                mDicAreaDescribe[area].ShowTextName(bShow);
            }
        }
        /// <summary>
        /// 显示区域面积
        /// </summary>
        public void ShowAreaAcreages(bool bShow)
        {
            // Both branches pass the same value as bShow, so each area ends up with
            // ShowAcreage(bShow).
            if (bShow)
            {
                foreach (var item in mDicAreaDescribe)
                {
                    ShowAreaAcreage(item.Key, true);
                }
            }
            else
            {
                foreach (var item in mDicAreaDescribe)
                {
                    ShowAreaAcreage(item.Key, false);
                }
            }
        }
        /// <summary>
        /// 显示区域面积
        /// </summary>
        public void ShowAreaAcreage(IAreaDescribable area, bool bShow)
        {
            if (mDicAreaDescribe.ContainsKey(area))
            {
                mDicAreaDescribe[area].ShowAcreage(bShow);
            }
        }

        /// <summary>
        /// 是否存在区域的描述 
        /// </summary>
        public bool ContainsArea(IAreaDescribable area)
        {
            return mDicAreaDescribe.ContainsKey(area);
        }
        /// <summary>
        /// 移除无效的区域描述
        /// </summary>
        public void RemoveInvalidAreaDescribe()
        {
            // Keys are copied first because removing from the dictionary while enumerating it
            // would throw.
            List<IAreaDescribable> keys = new List<IAreaDescribable>(mDicAreaDescribe.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                IAreaDescribable area = keys[i];
                if (area.IsAreaDeleted())
                {
                    mDicAreaDescribe[area].Destroy();
                    mDicAreaDescribe.Remove(area);
                }
            }
        }

        /// <summary>
        /// 刷新区域
        /// </summary>
        public void RefreshAreas()
        {
            foreach (var item in mDicAreaDescribe)
            {
                item.Value.Refresh();
            }
        }

        /// <summary>
        /// 添加墙描述
        /// </summary>
        public void AddWallDescribe(Wall wall, WallDescribe des)
        {
            if (!mDicWallDescribe.ContainsKey(wall))
            {
                mDicWallDescribe.Add(wall, des);
            }
        }

        /// <summary>
        /// 移除无效的墙壁描述
        /// </summary>
        public void RemoveInvalidWallDescribe()
        {
            // Same copy-then-remove pattern as for areas, using Wall.IsDeleted as the test.
            List<Wall> keys = new List<Wall>(mDicWallDescribe.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                Wall wall = keys[i];
                if (wall.IsDeleted())
                {
                    mDicWallDescribe[wall].Destroy();
                    mDicWallDescribe.Remove(wall);
                }
            }
        }

        /// <summary>
        ///  控制显示及关闭显示墙线容器中每个墙线的描述
        /// </summary>
        public void ShowWallDescribes(bool bShow)
        {
            foreach (var item in mDicWallDescribe)
            {
                item.Value.Show(bShow);
            }
        }

        /// <summary>
        /// 判断墙描述中是否包含以这个墙为索引的WallDescribe
        /// </summary>
        public bool ContainsWall(Wall wall)
        {
            return mDicWallDescribe.ContainsKey(wall);
        }

        /// <summary>
        /// 只需刷新当前楼层内的墙线段
        /// </summary>
        public void RefreshWallDes()
        {
            // Walls whose segment is not valid in the current floor's OpLayer are skipped and keep
            // whatever state they had before.
            Floor tFloor = House.Instance().GetCurrentFloor();

            foreach (var item in mDicWallDescribe)
            {
                if (tFloor.OpLayer.IsSegmentValid(item.Key.Segment))
                {
                    item.Value.Update();
                }
            }
        }

        /// <summary>
        /// 显示中心线描述
        /// </summary>
        private void OnShowWallCenterDescribe()
        { 
        }

        /// <summary>
        /// 显示内墙边线描述
        /// </summary>
        private void OnShowWallInterDescribe()
        {
        }

        /// <summary>
        /// 外墙线描述
        /// </summary>
        private void OnShowWallDivideDescribe()
        {
        }

        /// <summary>
        /// The type is stored first, then the matching private hook runs. Any other value runs no
        /// hook, and in every case all wall descriptions are shown afterwards.
        /// </summary>
        public void UpdateWallDesByType(WallDesLineType type)
        {
            this.WallDesLineType = type;
            if (type == WallDesLineType.Center)
            {
                OnShowWallCenterDescribe();
            }
            else if (type == WallDesLineType.Inter)
            {
                OnShowWallInterDescribe();
            }
            else if (type == WallDesLineType.Divide)
            {
                OnShowWallDivideDescribe();
            }

            ShowWallDescribes(true);
        }
        /// <summary>
        /// 得到当前的墙线的彩色线段.没有刷新就是空的列表
        /// </summary>
        public List<ColorSegment2D> GetWallColorSegments2Ds(Wall obj)
        {
            // A wall with no description yields a new empty list rather than null, so callers can
            // iterate the result directly.
            if (ContainsWall(obj))
            {
                return mDicWallDescribe[obj].ColorSegs;
            }
            return new List<ColorSegment2D>();
        }

        /// <summary>
        /// 添加吊顶的描述
        /// </summary>
        public void AddDropCeilsDescribe(LogicObject obj, List<WallSegmentDescribe> des)
        {
            // Removing first destroys any existing segment descriptions for obj, so the
            // ContainsKey check below always succeeds and the new list replaces the old one.
            RemoveDropCeilsDescribe(obj);

            if (!m_dicDropCeilSegDes.ContainsKey(obj))
            {
                m_dicDropCeilSegDes.Add(obj, des);
            }

        }

        /// <summary>
        /// 将当前的吊顶的获取得到的线段的描述列表清除
        /// </summary>
        public void RemoveDropCeilsDescribe(LogicObject obj)
        {
            if (CheckDropCeilsDescribe(obj))
            {
                List<WallSegmentDescribe> descripts = m_dicDropCeilSegDes[obj];
                for (int i = 0; i < descripts.Count; ++i)
                {
                    descripts[i].OnDestroy();
                }
                descripts.Clear();
                m_dicDropCeilSegDes.Remove(obj);
            }
        }
        /// <summary>
        /// 清空所有的吊顶线段的描述
        /// </summary>
        public void RemoveAllDropCeilsDescribe()
        {
            //刷入每个描述的容器
            List<LogicObject> keyList = new List<LogicObject>(m_dicDropCeilSegDes.Keys);
            // Same effect as ClearDropCeilingDescribe, but it iterates a copied key list and
            // removes keys one at a time.
            for (int i = 0; i < keyList.Count; ++i)
            {
                List<WallSegmentDescribe> descripts = m_dicDropCeilSegDes[keyList[i]];
                for (int j = 0; j < descripts.Count; j++)
                {
                    descripts[j].OnDestroy();
                }
                descripts.Clear();
                m_dicDropCeilSegDes.Remove(keyList[i]);
            }
        }
        /// <summary>
        /// 将获取当前吊顶的描述组
        /// </summary>
        public List<WallSegmentDescribe> GetDropCeiliDescribeWithDropCeil(LogicObject obj)
        {
            // Returns the stored list itself, so changes the caller makes affect what this manager
            // later shows or destroys. Unlike GetWallColorSegments2Ds, a missing key logs a
            // message and returns null.
            if (m_dicDropCeilSegDes.ContainsKey(obj))
            {
                return m_dicDropCeilSegDes[obj];
            }

            Debug.Log("Has none WallSegmentDescribe in DescribeManager ");
            return null;
        }

        /// <summary>
        /// 检查当前吊顶的Logicojbect中是否存在线段的描述
        /// </summary>
        public bool CheckDropCeilsDescribe(LogicObject obj)
        {
            return m_dicDropCeilSegDes.ContainsKey(obj);
        }
        /// <summary>
        /// 显示当前的吊顶的线段们
        /// </summary>
        public void ShowDropCeilDescribe(LogicObject obj)
        {
            // Calls OnShow on every segment description of obj; an unknown obj does nothing.
            if (CheckDropCeilsDescribe(obj))
            {
                List<WallSegmentDescribe> descripts = m_dicDropCeilSegDes[obj];
                for (int i = 0; i < descripts.Count; ++i)
                {
                    descripts[i].OnShow();
                }
            }
        }

        /// <summary>
        /// 得到当前的dropLogic 彩色线段，如果没有那就为空
        /// </summary>
        public List<ColorSegment2D> GetDropCeilsSegDescript(LogicObject obj)
        {
            // Returns null for an unknown object, but an empty list for a known one with no
            // segments. Results are flattened in order: descriptions yielding 3 and 2 segments
            // give a 5-element list, with the first description's segments first.
            if (!CheckDropCeilsDescribe(obj))
            {
                return null;
            }

            List<WallSegmentDescribe> segDescripts = m_dicDropCeilSegDes[obj];
            List<ColorSegment2D> retData = new List<ColorSegment2D>();
            for (int i = 0; i < segDescripts.Count; ++i)
            {
                List<ColorSegment2D> colorSegs = segDescripts[i].GetColorSegment2D();
                for (int j = 0; j < colorSegs.Count; ++j)
                {
                    retData.Add(colorSegs[j]);
                }
            }

            return retData;
        }
    }
}
