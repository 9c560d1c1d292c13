/*
 * Holds the handrail settings and geometry lookups for one stair. SetStairInfo must run first. It
 * binds the stair and reads the integer pillar settings and the four resource GUIDs from the
 * "StairParameter" config, keyed by the stair's short class name. SetPillarResources and
 * SetLinkResources then turn those GUIDs into resources, and the pillar call also derives the
 * height offsets. The floor and room getters work from the stair's owning floor through the House
 * singleton, stepping one floor index up for the hole side or down for the lower floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
//项目
using MinoLix.Core;
using MinoLix.Game.Stair;
using MinoLix.Game.HouseManager;
using MinoLix.DatabaseTableObj;
using MinoLix.Manager.ConfigMgr;

public class StairHandrailInfo
{
    private StairBase m_Stair;
    public StairBase LinkUpperStair;
    public StairBase LinkLowerStair;
    private int m_FirstPillar;
    private int m_CornerMainPillar;

    public string PillarGuid;//栏杆位置guid
    public string MainPillaGuid;//栏杆主位置guid
    public string LinkGuid;//横向连接guid
    public string LinkCornerGuid;//拐角连接guid
    public float PillarMainDiff;//栏杆中点高度边差
    public float PillarNormalDiff;//栏杆中点高度边差
    public float PillarHeightDiff;//各栏杆高度差
    public Vector3 SpiralShotScale = Vector3.one;//螺旋栏杆调节比例
    /// <summary>
    /// Starts at 1, but SetStairInfo overwrites it through int.TryParse, which leaves 0 when the
    /// config value is missing or not an integer.
    /// </summary>
    private int m_SeveralStepsPillar = 1;//中间抽柱子的位置，应用在楼梯步数非常长的情况，四分柱子多出来一根

    public StairBase GetHandrailStair()
    {
        return m_Stair;
    }
    /// <summary>
    /// Spiral stairs return half the spiral step length for both width and length. Any other stair
    /// must be a StairDefaultBase, because the `as` cast would otherwise give null.
    /// </summary>
    public float GetStepWidth()
    {
        if(m_Stair is StairSpiralBase)
        {
            return (m_Stair as StairSpiralBase).GetSpiStepLength() * 0.5f;
        }
        return (m_Stair as StairDefaultBase).GetStepWidth();
    }
    public float GetStepLength()
    {
        if (m_Stair is StairSpiralBase)
        {
            return (m_Stair as StairSpiralBase).GetSpiStepLength() * 0.5f;
        }
        return (m_Stair as StairDefaultBase).GetStepLength();
    }
    /// <summary>
    /// Returns an empty list when there is no stair, no hole area or no polygon. Otherwise it
    /// returns the points of contour 0 of the hole polygon.
    /// </summary>
    public List<Vector2> GetHolePoints()
    {
        List<Vector2> points = new List<Vector2>();
        if(m_Stair == null)
        {
            return points;
        }
        FloorHoleArea holeArea = m_Stair.FloorHoleArea;
        if(holeArea == null)
        {
            return points;
        }
        MinoLix.GPCWrapper.Polygon polygon = holeArea.GetPolygon();
        if(polygon != null)
        {
            points = polygon.GetContourNotHole(0).ToList();
        }
        return points;
    }

    /// <summary>
    /// Hole height is the owning floor's start plus its height plus the house floor spacing. For
    /// example, 0 + 2.8 + 0.2 gives 3.0. It is 0 when the stair has no owning floor.
    /// </summary>
    public float GetHoleHeight()
    {
        float singleFloorSpecing = TSingleton<MinoLix.Game.HouseManager.House>.Instance().FloorSpecing;
        float height = 0;
        Floor lowerFloor = m_Stair.GetOwner<Floor>();
        if(lowerFloor != null)
        {
            height = lowerFloor.GetStartHeight() + lowerFloor.GetHeight() + singleFloorSpecing;
        }
        return height;
    }

    public float GetStairHeight()
    {
        Floor lowerFloor = m_Stair.GetOwner<Floor>();
        if(lowerFloor != null)
        {
            return lowerFloor.GetStartHeight();
        }
        return 0;
    }

    /// <summary>
    /// Uses the floor one index above the stair's owning floor. GetLowerFloor below uses the floor
    /// one index beneath it.
    /// </summary>
    public Floor GetHoleFloor()
    {
        Floor lowerFloor = m_Stair.GetOwner<Floor>();
        int curIndex = TSingleton<House>.Instance().GetFloorIndex(lowerFloor);
        return TSingleton<House>.Instance().GetFloor(curIndex + 1);
    }

    public Floor GetLowerFloor()
    {
        Floor lowerFloor = m_Stair.GetOwner<Floor>();
        int curIndex = TSingleton<House>.Instance().GetFloorIndex(lowerFloor);
        return TSingleton<House>.Instance().GetFloor(curIndex -1);
    }

    /// <summary>
    /// Returns the first room on the upper floor that contains the centre of the hole's operation
    /// points, with a 0.1 tolerance. It returns null when there is no upper floor or no room
    /// matches.
    /// </summary>
    public Room GetHoleRoom()
    {
        Room holeUpRoom = null;
        List<Room> holeUpRooms = null;
        Floor lowerFloor = m_Stair.GetOwner<Floor>();
        int curIndex = TSingleton<House>.Instance().GetFloorIndex(lowerFloor);
        Floor upperFloor = TSingleton<House>.Instance().GetFloor(curIndex + 1);
        if (upperFloor == null)
        {
            return null;
        }
        holeUpRooms = upperFloor.GetRooms();
        Vector2 stairCenter = MinoLix.CGMath.GetCenterPoint(m_Stair.FloorHoleArea.GetOperationPoints());
        for (int i = 0; i < holeUpRooms.Count; i++)
        {
            if (holeUpRooms[i].IsPointInRoom(stairCenter, 0.1f, false))
            {
                holeUpRoom = holeUpRooms[i];
                break;
            }
        }
        return holeUpRoom;
    }

    /// <summary>
    /// Same search as GetHoleRoom, but on the stair's own floor and using the centre of the stair
    /// base points.
    /// </summary>
    public Room GetStairRoom()
    {
        Room holeDownRoom = null;
        List<Room> holeDownRooms = null;
        holeDownRooms = m_Stair.GetOwner<Floor>().GetRooms();
        Vector2 stairCenter = MinoLix.CGMath.GetCenterPoint(m_Stair.StairBasePoints);
        for (int i = 0; i < holeDownRooms.Count; i++)
        {
            if (holeDownRooms[i].IsPointInRoom(stairCenter, 0.1f, false))
            {
                holeDownRoom = holeDownRooms[i];
                break;
            }
        }
        return holeDownRoom;
    }

    public int FirstPillar()
    {
        return m_FirstPillar;
    }

    public int CornerMainPillar()
    {
        return m_CornerMainPillar;
    }

    public int SeveralStepsPillar()
    {
        return m_SeveralStepsPillar;
    }

    public Resource HandrailPillarRes { get; set; }
    public Resource HandrailMainPillarRes { get; set; }
    public Resource HandrailLinkRes { get; set; }
    public Resource HandrailLinkCornerRes { get; set; }

    public void SetStairInfo(StairBase stair)
    {
        m_Stair = stair;
        // Type.ToString gives the full name, so "MinoLix.Game.Stair.UTypeStair" becomes the config
        // key "UTypeStair".
        string[] classNames = stair.GetType().ToString().Split('.');
        string stairName = classNames[classNames.Length - 1];
        int.TryParse(TSingleton<ConfigFileMgr>.Instance().GetValue("StairParameter", stairName, "FirstPillar"), out m_FirstPillar);
        int.TryParse(TSingleton<ConfigFileMgr>.Instance().GetValue("StairParameter", stairName, "CornerMainPillar"), out m_CornerMainPillar);
        int.TryParse(TSingleton<ConfigFileMgr>.Instance().GetValue("StairParameter", stairName, "SeveralStepsPillar"), out m_SeveralStepsPillar);
        PillarGuid = TSingleton<ConfigFileMgr>.Instance().GetValue("StairParameter", stairName, "HandrailPillarRes").ToString();
        MainPillaGuid = TSingleton<ConfigFileMgr>.Instance().GetValue("StairParameter", stairName, "HandrailMainPillarRes").ToString();
        LinkGuid = TSingleton<ConfigFileMgr>.Instance().GetValue("StairParameter", stairName, "HandrailLinkRes").ToString();
        LinkCornerGuid = TSingleton<ConfigFileMgr>.Instance().GetValue("StairParameter", stairName, "HandrailLinkCornerRes").ToString();
    }

    /// <summary>
    /// The diffs are half of each pillar's height and the main-minus-normal difference. For
    /// example, heights 1.0 and 1.2 give 0.5, 0.6 and 0.2.
    /// </summary>
    public void SetPillarResources()
    {
        HandrailPillarRes = TSingleton<MinoLix.ResManager.ResourceManager>.Instance().GetResourcesByGuid(PillarGuid);
        HandrailMainPillarRes = TSingleton<MinoLix.ResManager.ResourceManager>.Instance().GetResourcesByGuid(MainPillaGuid);
        PillarNormalDiff = HandrailPillarRes.GetSize().y * 0.5f;
        PillarMainDiff = HandrailMainPillarRes.GetSize().y * 0.5f;
        PillarHeightDiff = HandrailMainPillarRes.GetSize().y - HandrailPillarRes.GetSize().y;
    }

    public void SetLinkResources()
    {
        HandrailLinkRes = TSingleton<MinoLix.ResManager.ResourceManager>.Instance().GetResourcesByGuid(LinkGuid);
        HandrailLinkCornerRes = TSingleton<MinoLix.ResManager.ResourceManager>.Instance().GetResourcesByGuid(LinkCornerGuid);
    }
}
