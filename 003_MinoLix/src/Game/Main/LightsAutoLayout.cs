/*
 * Generates automatic lighting for the rooms of a floor from a chosen time-of-day preset. For each
 * room it computes LightParameter values for several kinds of light: ceiling area lights over the
 * room's light areas, lights beside outward-facing windows and doors, and lamp-trough lights in
 * drop ceilings for night presets. It also computes wall spot lights along the largest room.
 * CreateAreaLights or CreateSpotLights turns these values into EmLight objects. Each builder has
 * an Applied3dMaxVary twin with its own values, picked by the LightAppliedType in use. Sun
 * settings go to the shared UnrealSun, and drop-ceiling lights are tracked per room so a rerun
 * replaces them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Core;
using MinoLix.DropCeilings;
using MinoLix.GPCWrapper;

namespace MinoLix.Game.Main
{
    /// <summary>
    /// Singleton whose only state is the per-room map of drop-ceiling lights. Every other method
    /// reads the house, floor and sun through House.Instance() and keeps nothing between calls.
    /// </summary>
    public class LightsAutoLayout : TSingleton<LightsAutoLayout>
    {
        //存储当前房间的吊顶灯光
        private Dictionary<Room, List<EmLight>> m_DirDropCellingLights = new Dictionary<Room, List<EmLight>>();


        //灯类型结构
        public struct LightParameter
        {
            /// <summary>
            /// Horizontal extent that CreateAreaLights passes to SetWidth. For room lights it is
            /// the box width times the preset proportion, and for window lights it is the scaled
            /// opening width.
            /// </summary>
            public float m_LightWidth;       //灯光带长
            /// <summary>
            /// CreateAreaLights passes this to SetHeight. For window lights it holds the scaled
            /// opening height, and for room lights the scaled box height.
            /// </summary>
            public float m_LightLength;      //灯光带宽

            public float m_LightIntensity;   //灯光亮度

            /// <summary>
            /// For RoomCenter lights this is only a starting point that CreateAreaLights hands to
            /// LightsPositionDetection. Window and trough lights spawn exactly here.
            /// </summary>
            public Vector3 m_Position;       //灯光带位置

            /// <summary>
            /// Room lights use Euler(90,0,0), which turns the forward axis straight down. Window
            /// lights face against the wall normal, and trough lights face along the trough normal.
            /// </summary>
            public Quaternion m_Rotation;    //灯光带方向

            public Color32 m_LightColor;     //灯光颜色

            /// <summary>
            /// The object the light is spawned under: the room for area lights, the largest room
            /// for spot lights.
            /// </summary>
            public LogicObject m_Owner;      //灯光为房间灯的归属

            /// <summary>
            /// Read only by CreateSpotLights, which passes it to SetRange. Area-light parameters
            /// leave it at zero.
            /// </summary>
            public float m_LightRang;        //灯光照射范围

            /// <summary>
            /// Only RoomCenter makes CreateAreaLights adjust the position. The other values spawn
            /// at m_Position as given.
            /// </summary>
            public LightPositionType m_PositionType;//灯光获取类型
        }

        //灯的检索类型
        public enum LightPositionType
        {
            /// <summary>
            /// Set by both room-area builders for the ceiling light over a light area.
            /// </summary>
            RoomCenter,//房间中心灯
            /// <summary>
            /// Set for the one or two lights placed beside each window or door.
            /// </summary>
            WinDoorSide,//门窗对面示意灯
            /// <summary>
            /// Set for lamp-trough lights, which AutoLightsDropCelling also flags with
            /// IsDropCelling.
            /// </summary>
            DropCelling,//吊顶灯光
        }

        //灯光方案类型
        public enum LightsLayoutType
        {
            //0
            None,
            EarlyMorning,//清晨
            Noontime,//正午
            Dusk,//黄昏
            /// <summary>
            /// The three night values switch the sun off and are the only presets that create
            /// drop-ceiling and spot lights. AutoLightsDefault maps them to the night outdoor view.
            /// </summary>
            NightCold,//夜晚冷色
            NightMiddle,//夜晚中色
            NightWarmth,//夜晚暖色
            /// <summary>
            /// None and Custom match no case in any switch of this class, so every method keeps its
            /// default values for them.
            /// </summary>
            Custom, //自定义
        }

        /// <summary>
        /// Applies the early-morning preset to a floor without clearing existing lights. Room area
        /// and window lights are created only when the floor's light group manager reports
        /// generation for the active applied type. The sun (for the two known applied types), the
        /// recorded operation type and the outdoor view are set regardless. No drop-ceiling or spot
        /// lights are added here.
        /// </summary>
        public void AutoLightsDefault(Floor floor)
        {
            List<Room> rooms = floor.GetRooms();
            // Fixed to EarlyMorning, so the switches below always take the early-morning sun and
            // the day outdoor view.
            LightsLayoutType type = LightsLayoutType.EarlyMorning;
            // && binds tighter than ||, so this reads as (render server and
            // IsGraneratorHrayLights) or (Applied3dMaxVary and IsGraneratorVrayLights). Any other
            // applied type skips light creation.
            if ((floor.CurrentLightAppliedType == LightAppliedType.AppliedRenderServer && floor.CurrentHSLightGroupMgr.IsGraneratorHrayLights()) || floor.CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary && floor.CurrentHSLightGroupMgr.IsGraneratorVrayLights())
            {
                for (int i = 0; i < rooms.Count; i++)
                {
                    // AutoLightsLayout picks render-server or Applied3dMaxVary values from the
                    // floor's applied type, the same one tested above.
                    List<LightParameter> paremeters = AutoLightsLayout(rooms[i], LightsLayoutType.EarlyMorning);
                    for (int j = 0; j < paremeters.Count; j++)
                    {
                        CreateAreaLights(paremeters[j]);
                    }
                }
            }
           
            // Only the two known applied types change the sun; any other leaves it as it was.
            switch (floor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    SetSunParameter(type);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    SetSunParameterForVray(type);
                    break;
            }

            // Recorded on the floor's light group manager, as AutoLightsTest also does.
            floor.CurrentHSLightGroupMgr.CurrentLightOperationType = type;
            switch (type)
            {
                case LightsLayoutType.EarlyMorning:
                case LightsLayoutType.Noontime:
                case LightsLayoutType.Dusk:
                    {
                        House.Instance().SetOutDoorType(OutDoorType.Day);
                        break;
                    }
                case LightsLayoutType.NightCold:
                case LightsLayoutType.NightMiddle:
                case LightsLayoutType.NightWarmth:
                    {
                        House.Instance().SetOutDoorType(OutDoorType.Night);
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds every light on the current floor for one preset. It first deletes all existing
        /// lights. Then, per room, it creates area and window lights, spot lights for the room with
        /// the living-room name, and drop-ceiling lights. Finally it sets the sun. Room and window
        /// values follow the floor's own applied type, while drop-ceiling lights and the sun follow
        /// the appliedType argument, which defaults to the render server.
        /// </summary>
        public void AutoLightsTest(LightsLayoutType layoutType, LightAppliedType appliedType = LightAppliedType.AppliedRenderServer)
        {
            // Runs first so the rooms start empty. ClearAllLights leaves m_DirDropCellingLights as
            // it is; AutoLightsDropCelling handles earlier entries per room.
            ClearAllLights();
            Floor floor = House.Instance().GetCurrentFloor();
            List<Room> rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                List<LightParameter> paremeters = AutoLightsLayout(rooms[i], layoutType);
                for (int j = 0; j < paremeters.Count; j++)
                {
                    CreateAreaLights(paremeters[j]);
                }
                // Matched by exact room name. AddSpotLights creates lights only for night presets
                // and places them along the largest room, whatever room is passed.
                if (rooms[i].RoomName == "客厅")
                    AddSpotLights(rooms[i], layoutType);
                // Does nothing for day presets. For night presets it replaces this room's tracked
                // drop-ceiling lights.
                AutoLightsDropCelling(layoutType, rooms[i], appliedType);
            }
            switch(appliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    SetSunParameter(layoutType);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    SetSunParameterForVray(layoutType);
                    break;
            }
            floor.CurrentHSLightGroupMgr.CurrentLightOperationType = layoutType;
        }

        //自动布置房间开窗灯光
        private List<LightParameter> AutoLightsLayout(Room room, LightsLayoutType layoutType)
        {
            // Collects parameters without spawning anything: one ceiling light per qualifying
            // light area and up to two lights per window or door. Results whose builder leaves the
            // out flag false are dropped. An applied type that matches neither known value yields
            // no parameters.
            List<LightParameter> paremeters = new List<LightParameter>();
            // The room's light areas are cleared and then regenerated on each call, except on
            // balconies, which skip AutoRoomAreaLight.
            room.ClearLightAreas();
            if (!room.IsBalcony())
                room.AutoRoomAreaLight();
            Floor floor = room.GetOwner<Floor>();
            List<Vector2[]> lightsAreas = room.GetLightAreas();
            for (int i = 0; i < lightsAreas.Count; i++)
            {
                // Stays false when the applied type matches neither case, so the default parameter
                // is never added.
                bool hasData = false;
                LightParameter parameter = new LightParameter();
                switch (floor.CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        parameter = GetLightParameterFromRoom(lightsAreas[i], room, layoutType, out hasData);
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        parameter = GetLightParameterFromRoomForVray(lightsAreas[i], room, layoutType, out hasData);
                        break;
                }
                
                if (hasData)
                {
                    paremeters.Add(parameter);
                }
            }
            // Every window and door from GetWins is tried. The builder decides whether it faces
            // outside and whether its lights are kept.
            List<WinDoorBase> windows = room.GetWins();
            for (int i = 0; i < windows.Count; i++)
            {
                bool hasData = false;
                List<LightParameter> parameters = new List<LightParameter>();
                switch (floor.CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        parameters = GetLightParameterFormWindows(room, windows[i], layoutType, out hasData);
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        parameters = GetLightParameterFormWindowsForVray(room, windows[i], layoutType, out hasData);
                        break;
                }

                if (hasData)
                {
                    paremeters.AddRange(parameters);
                }
            }
            return paremeters;
        }

        //根据方案类型以及打灯方式更新吊顶区域的灯光
        public void UpdateDropCellingLight(Floor floor, LightsLayoutType layoutType, LightAppliedType appliedType)
        {
            // Only night presets do anything. Each room's drop-ceiling lights are rebuilt with the
            // applied type taken from the floor's CurrentLightAppliedType.
            List<Room> rooms = floor.GetRooms();
            for(var i=0;i<rooms.Count;i++)
            {
                switch (layoutType)
                {
                    case LightsLayoutType.NightCold:
                        AutoLightsDropCelling(LightsLayoutType.NightCold, rooms[i], floor.CurrentLightAppliedType);
                        break;
                    case LightsLayoutType.NightMiddle:
                        AutoLightsDropCelling(LightsLayoutType.NightMiddle, rooms[i], floor.CurrentLightAppliedType);
                        break;
                    case LightsLayoutType.NightWarmth:
                        AutoLightsDropCelling(LightsLayoutType.NightWarmth, rooms[i], floor.CurrentLightAppliedType);
                        break;
                }
            }
        }

        //自动条编吊顶布局
        private void AutoLightsDropCelling(LightsLayoutType layoutType,Room room,LightAppliedType appliedType)
        {
            // Day presets, None and Custom leave the room untouched, so any existing drop-ceiling
            // lights stay.
            if(layoutType == LightsLayoutType.NightCold || layoutType == LightsLayoutType.NightMiddle || layoutType == LightsLayoutType.NightWarmth)
            {
                List<LightParameter> parameters = null;
                switch(appliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        parameters = GetLightParameterFormDropCeiling(room, layoutType);
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        parameters = GetLightParameterFormDropCeilingForVary(room, layoutType);
                        break;
                }

                // Removes flagged lights owned by this room from the floor before the tracked list
                // is handled, so flagged lights missing from the map are cleared as well.
                DeleteDropCellingLights(room);
                // Dictionary.Add throws on a duplicate key, so the old entry must be removed
                // before the new list is added at the end.
                if (m_DirDropCellingLights.ContainsKey(room))
                {
                    for (int i = 0; i < m_DirDropCellingLights[room].Count; i++)
                    {
                        m_DirDropCellingLights[room][i].DeleteMe();
                    }
                    m_DirDropCellingLights.Remove(room);
                }
                List<EmLight> lights = new List<EmLight>();
                for (int i = 0; i < parameters.Count; i++)
                {
                    // IsDropCelling marks the light so DeleteDropCellingLights can find it on the
                    // next rebuild.
                    EmLight light = CreateAreaLights(parameters[i]);
                    light.IsDropCelling = true;
                    lights.Add(light);
                }
                // An entry is added even when the room has no troughs, holding an empty list.
                m_DirDropCellingLights.Add(room, lights);
            }
        }

        //根据方案类型获取房间灯参数
        private LightParameter GetLightParameterFromRoom(Vector2[] points, Room room, LightsLayoutType layoutType, out bool isGanerate)
        {
            // Builds a downward-facing ceiling light centred on the bounding box of one light
            // area, 0.1 below the floor's start height plus height. Each box side is scaled by the
            // preset proportion. The out flag is set only for areas over 1 with both box sides
            // over 0.5. Example: a 4 by 3 area (area 12) under EarlyMorning uses proportion 0.6
            // and intensity 3, giving a 2.4 by 1.8 light.
            isGanerate = false;
            LightParameter parameter = new LightParameter();
            //获得区域包围盒
            Rect rect = GetRect(points);
            Floor floor = room.GetOwner<Floor>();
            Vector3 position = CGMath.Vector2ToVector3(rect.center, floor.GetStartHeight() + floor.GetHeight() - 0.1f);
            //区域面积
            float area = CGMath.PolyArea(points);
            //包围盒顶点
            Vector2[] rectPoints = new Vector2[] { new Vector2(rect.min.x, rect.max.y), new Vector2(rect.max.x, rect.max.y), new Vector2(rect.max.x, rect.min.y), new Vector2(rect.min.x, rect.min.y) };   //逆时针顶点
            Color32 color = new Color32(255, 255, 255, 255);
            float lightProportion = 0.3f;
            float lightIntensity = 1f;
            switch (layoutType)
            {
                case LightsLayoutType.EarlyMorning:
                    {
                        color = new Color32(255, 255, 255, 255);
                        lightProportion = 0.6f;
                        lightIntensity = 3f;
                        break;
                    }
                case LightsLayoutType.Dusk:
                    {
                        color = new Color32(255, 240, 255, 255);
                        lightProportion = 0.6f;
                        lightIntensity = 3f;
                        break;
                    }
                case LightsLayoutType.Noontime:
                    {
                        color = new Color32(255, 255, 255, 255);
                        lightProportion = 0.6f;
                        lightIntensity = 4f;
                        break;
                    }
                case LightsLayoutType.NightCold:
                    {
                        color = new Color32(255, 255, 255, 255);
                        lightProportion = 0.5f;
                        lightIntensity = 5f;
                        break;
                    }
                case LightsLayoutType.NightMiddle:
                    {
                        color = new Color32(255, 235, 210, 255);
                        lightProportion = 0.5f;
                        lightIntensity = 5f;
                        break;
                    }
                case LightsLayoutType.NightWarmth:
                    {
                        color = new Color32(255, 188, 134, 255);
                        lightProportion = 0.5f;
                        lightIntensity = 5f;
                        break;
                    }
            }

            // rectPoints runs top-left, top-right, bottom-right, bottom-left, so these are the box
            // width and height.
            float width = Vector2.Distance(rectPoints[0], rectPoints[1]);
            float height = Vector2.Distance(rectPoints[3], rectPoints[0]);

            Vector2 dir = rectPoints[0] - rectPoints[1];
            float rateProportion = width / height;

            float lightHeight = Mathf.Sqrt(area * lightProportion / rateProportion);
            float lightWidth = area * lightProportion / lightHeight;

            // The light size is each box side times the proportion; a 4 by 3 box at night (0.5)
            // gives 2 by 1.5.
            lightHeight = height * lightProportion;
            lightWidth = width * lightProportion;
            if (Mathf.Abs(Vector2.Dot(dir.normalized, Vector2.right)) < 0.1f)
            {
                float temValue = lightWidth;
                lightWidth = lightHeight;
                lightHeight = temValue;
            }
            // Areas of 1 or less, or boxes with a side of 0.5 or less, get no light; the caller
            // then discards the parameter.
            if (area > 1 && width > 0.5f && height> 0.5f)
            {
                isGanerate = true;
            }
            parameter.m_LightIntensity = lightIntensity;
            parameter.m_LightWidth = lightWidth;
            parameter.m_LightLength = lightHeight;
            parameter.m_Position = position;
            // Euler(90,0,0) turns the light's forward axis straight down.
            parameter.m_Rotation = Quaternion.Euler(90, 0, 0);
            parameter.m_LightColor = color;
            parameter.m_Owner = room;
            parameter.m_PositionType = LightPositionType.RoomCenter;
            return parameter;
        }

        //获得房间门窗的示意光参数
        private List<LightParameter> GetLightParameterFormWindows(Room room, WinDoorBase windoor, LightsLayoutType layoutType, out bool isHasData)
        {
            // Produces lights for a window or door that IsFacingOuter accepts. The first light
            // goes on one side of the opening. A MoveableDoor or FrenchWindow flagged as win-door
            // also gets a second light on the other side. Openings not facing outside, and those
            // without Drag2DInfo spawn data, give an empty list. The out flag tells the caller
            // whether to keep the list.
            isHasData = false;
            List<LightParameter> paremeters = new List<LightParameter>();
            float lightScale = 0.3f;
            int dir = 1;
            Quaternion lightRotation = Quaternion.identity;
            Vector3 miantN;
            bool isOutDoor;
            bool isWinDoor;

            //检测门窗是否朝向室外
            if (windoor.IsFacingOuter(out miantN, out isOutDoor, out isWinDoor))
            {
                isHasData = true;
                // When isOutDoor is false, the light sits on the opposite side of the normal (dir
                // -1) and closer to the wall (0.1 instead of 0.3).
                if (!isOutDoor)
                {//窗口
                    lightScale = 0.1f;
                    dir = -1;
                    // A point 0.2 along the opening's forward axis, flattened to 2D. If it falls
                    // inside this room, the out flag turns false and the caller discards the
                    // lights, even though the list is still filled below.
                    Vector2 checkPoint = CGMath.Vector3ToVector2(windoor.GetPosition() + windoor.GetTransform().forward * 0.2f);
                    Vector2[] roomPoints = room.GetRoomPoints();
                    if (roomPoints != null && CGMath.IsPointInPolygon(checkPoint, roomPoints.ToList()))
                    {
                        isHasData = false;
                    }
                }

                Drag2DInfo dragInfo = windoor.GetSpawnInfo().GetUserData() as Drag2DInfo;
                if (dragInfo != null)
                {
                    // The floor's start height is passed to Get3DPosition as the base for the
                    // opening's 3D position.
                    float wallHeight = room.GetOwner<Floor>().GetStartHeight();
                    Vector3 windoorPosition = dragInfo.Get3DPosition(wallHeight);
                    Vector3 size = dragInfo.GetSize();
                    Vector3 scale = dragInfo.GetScale();

                    float lightWidth = size.x * scale.x;
                    float lightHeight = size.y * scale.y;
                    // After this swap and the crossed assignment into the parameter, m_LightWidth
                    // ends up as the opening width and m_LightLength as its height, both times the
                    // proportion. Example: a 1.2 by 1.5 opening at scale 1 under Noontime (0.6)
                    // gives 0.72 by 0.9.
                    float temValue = lightWidth;
                    lightWidth = lightHeight;
                    lightHeight = temValue;
                    {
                        //门窗规则
                        float lightProportion = 0.7f;
                        // Proportion 0.7, intensity 2 and white remain only for presets that match
                        // no case.
                        float lightIntensity = 2f;
                        Color32 color = new Color32(255, 255, 255, 255);
                        // For each preset, outdoor-facing openings get exactly twice the intensity
                        // of other openings, for example 8 against 4 at night.
                        switch (layoutType)
                        {
                            case LightsLayoutType.EarlyMorning:
                                {

                                    color = new Color32(163, 200, 255, 255);
                                    lightProportion = 0.6f;
                                    if (isOutDoor)
                                        lightIntensity = 4f;
                                    else
                                        lightIntensity = 2f;
                                    break;
                                }
                            case LightsLayoutType.Noontime:
                                {
                                    color = new Color32(255, 232, 210, 255);
                                    lightProportion = 0.6f;
                                    if (isOutDoor)
                                        lightIntensity = 5f;
                                    else
                                        lightIntensity = 2.5f;

                                    break;
                                }
                            case LightsLayoutType.Dusk:
                                {
                                    lightProportion = 0.6f;
                                    if (isOutDoor)
                                    {
                                        lightIntensity = 4f;
                                        color = new Color32(255, 185, 120, 255);
                                    }
                                    else
                                    {
                                        lightIntensity = 2f;
                                        color = new Color32(255, 210, 180, 255);
                                    }
                                    break;
                                }
                            // In all three night presets the final colour and intensity depend
                            // only on isOutDoor, so the three produce the same window lights.
                            case LightsLayoutType.NightCold:
                                {
                                    lightProportion = 0.3f;
                                    if (isOutDoor)
                                    {
                                        lightIntensity = 8f;
                                        color = new Color32(110, 130, 255, 255);
                                    }
                                    else
                                    {
                                        lightIntensity = 4f;
                                        color = new Color32(148, 186, 255, 255);
                                    }

                                    break;
                                }
                            case LightsLayoutType.NightMiddle:
                                {
                                    color = new Color32(100, 180, 255, 255);
                                    lightProportion = 0.3f;
                                    if (isOutDoor)
                                    {
                                        lightIntensity = 8f;
                                        color = new Color32(110, 130, 255, 255);
                                    }
                                    else
                                    {
                                        lightIntensity = 4f;
                                        color = new Color32(148, 186, 255, 255);
                                    }

                                    break;
                                }
                            case LightsLayoutType.NightWarmth:
                                {
                                    color = new Color32(102, 179, 255, 255);
                                    lightProportion = 0.3f;
                                    if (isOutDoor)
                                    {
                                        lightIntensity = 8f;
                                        color = new Color32(110, 130, 255, 255);
                                    }
                                    else
                                    {
                                        lightIntensity = 4f;
                                        color = new Color32(148, 186, 255, 255);
                                    }
                                    break;
                                }
                        }
                        // The centre is lifted by 0.6 of the unscaled opening height (half plus a
                        // tenth) above the Get3DPosition point. It is then pushed along the normal
                        // by half the opening depth plus lightScale. Example: height 2 and depth
                        // 0.24 on an outdoor-facing opening give 1.2 up and 0.12 + 0.3 = 0.42
                        // along the normal.
                        Vector3 position = new Vector3(windoorPosition.x, windoorPosition.y + size.y * 0.5f + size.y * 0.1f, windoorPosition.z) + miantN * dir * (size.z * 0.5f + lightScale);
                        lightWidth *= lightProportion;
                        lightHeight *= lightProportion;
                        // The light faces against the normal, with world up as its up axis.
                        lightRotation = Quaternion.LookRotation(-miantN, Vector3.up);

                        LightParameter parameter = new LightParameter();
                        parameter.m_LightIntensity = lightIntensity;
                        parameter.m_LightWidth = lightHeight;
                        parameter.m_LightLength = lightWidth;
                        parameter.m_Position = position;
                        parameter.m_Rotation = lightRotation;
                        parameter.m_LightColor = color;
                        parameter.m_Owner = room;
                        parameter.m_PositionType = LightPositionType.WinDoorSide;
                        paremeters.Add(parameter);

                        //添加移动门和法式落地窗的示意光
                        if (isWinDoor)
                        {
                            // Only these two types get the second light; other win-doors keep one.
                            if (windoor is MoveableDoor || windoor is FrenchWindow)
                            {
                                // Mirrors the first position on the other side of the opening, at
                                // a fixed 0.1 beyond half the depth whatever lightScale was.
                                position = new Vector3(windoorPosition.x, windoorPosition.y + size.y * 0.5f + size.y * 0.1f, windoorPosition.z) - miantN * dir * (size.z * 0.5f + 0.1f);
                                // For every preset this light takes the same colour and intensity
                                // that the first switch gives non-outdoor openings, for example 4
                                // at night.
                                switch (layoutType)
                                {
                                    case LightsLayoutType.EarlyMorning:
                                        {

                                            color = new Color32(163, 200, 255, 255);
                                            lightProportion = 0.6f;
                                            lightIntensity = 2f;
                                            break;
                                        }
                                    case LightsLayoutType.Noontime:
                                        {
                                            color = new Color32(255, 232, 210, 255);
                                            lightProportion = 0.6f;
                                            lightIntensity = 2.5f;
                                            break;
                                        }
                                    case LightsLayoutType.Dusk:
                                        {
                                            lightProportion = 0.6f;
                                            lightIntensity = 2f;
                                            color = new Color32(255, 210, 180, 255);
                                            break;
                                        }
                                    case LightsLayoutType.NightCold:
                                        {
                                            lightProportion = 0.3f;
                                            lightIntensity = 4f;
                                            color = new Color32(148, 186, 255, 255);
                                            break;
                                        }
                                    case LightsLayoutType.NightMiddle:
                                        {
                                            lightProportion = 0.3f;
                                            lightIntensity = 4f;
                                            color = new Color32(148, 186, 255, 255);
                                            break;
                                        }
                                    case LightsLayoutType.NightWarmth:
                                        {
                                            lightProportion = 0.3f;
                                            lightIntensity = 4f;
                                            color = new Color32(148, 186, 255, 255);
                                            break;
                                        }
                                }
                                lightWidth *= lightProportion;
                                lightHeight *= lightProportion;
                                LightParameter parameter1 = new LightParameter();
                                parameter1.m_LightIntensity = lightIntensity;
                                parameter1.m_LightWidth = lightHeight;
                                parameter1.m_LightLength = lightWidth;
                                parameter1.m_Position = position;
                                // Reuses the first light's rotation, so both lights face the same
                                // way.
                                parameter1.m_Rotation = lightRotation;
                                parameter1.m_LightColor = color;
                                parameter1.m_Owner = room;
                                parameter1.m_PositionType = LightPositionType.WinDoorSide;
                                paremeters.Add(parameter1);
                            }
                        }
                    }
                }
            }
            return paremeters;
        }

        //获得房间吊顶的灯光参数
        private List<LightParameter> GetLightParameterFormDropCeiling(Room room, LightsLayoutType layoutType)
        {
            // Makes one light per lamp trough. The bounding box of the trough points gives the
            // centre, placed at the trough's LightHeight, and the box width and height give the
            // light size. Only the three night presets change the colour from white.
            List<LightParameter> paremeters = new List<LightParameter>();
            List<LampTroughData> datas = room.GetLightTroughDatas();
            for (int i = 0; i < datas.Count; i++)
            {
                LightParameter parameter = new LightParameter();
                LampTroughData data = datas[i];
                Rect rect = GetRect(data.Points);
                Vector3 position = CGMath.Vector2ToVector3(rect.center, data.LightHeight);
                float lightWidth = rect.width;
                float lightHeight = rect.height;
                // LookRotation without an up vector uses world up, so the light's forward axis
                // follows data.Normal.
                Quaternion lightQution = Quaternion.LookRotation(data.Normal);
                Color32 lightColor = new Color32(255, 255, 255, 255);
                switch (layoutType)
                {
                    case LightsLayoutType.NightCold:
                        lightColor = new Color32(255, 255, 255, 255);
                        break;
                    case LightsLayoutType.NightMiddle:
                        lightColor = new Color32(255, 215, 150, 255);
                        break;
                    case LightsLayoutType.NightWarmth:
                        lightColor = new Color32(255, 155, 80, 255);
                        break;
                }
                if (data.LightTroughHeight <= 150f)
                {
                    parameter.m_LightIntensity = 1.8f;
                }
                else if (data.LightTroughHeight > 150f && data.LightTroughHeight <= 200f)
                {
                    parameter.m_LightIntensity = 2f;
                }
                else
                {
                    parameter.m_LightIntensity = 3f;
                }
                parameter.m_LightIntensity = 1f;
                parameter.m_LightWidth = lightWidth;
                parameter.m_LightLength = lightHeight;
                parameter.m_Position = position;
                parameter.m_Rotation = lightQution;
                parameter.m_LightColor = lightColor;
                parameter.m_Owner = room;
                parameter.m_PositionType = LightPositionType.DropCelling;
                paremeters.Add(parameter);
            }
            return paremeters;
        }

        //创建太阳光
        public void SetSunParameter(LightsLayoutType layoutType)
        {
            // Writes one preset to the shared UnrealSun. Day presets switch it on and set colour,
            // intensity, a position offset from the floor's bounding-box centre, and an elevation
            // angle. Night presets switch it off with intensity 0. Presets matching no case keep
            // the current position and on state, with white, intensity 2 and angle 45. SetSun then
            // receives the angle and the box centre.
            Rect bound = House.Instance().GetCurrentFloor().GetBound();
            UnrealSun sunLight = House.Instance().UnrealSun;
            Color32 color = new Color32(255, 255, 255, 255);
            float intensity = 2;
            Vector3 postion = sunLight.Postion;
            float angle = 45f;
            switch (layoutType)
            {
                case LightsLayoutType.EarlyMorning:
                    {
                        sunLight.IsLightOn = true;
                        color = new Color32(255, 190, 142, 255);
                        intensity = 2f;
                        // Offset by 0.6 of the box size to the right and back; for a 10 by 8 floor
                        // box that is 6 right and 4.8 back of the centre.
                        postion = CGMath.Vector2ToVector3(bound.center) + Vector3.right * bound.width * 0.6f + Vector3.back * bound.height * 0.6f;
                        angle = 25f;
                        break;
                    }
                case LightsLayoutType.Noontime:
                    {
                        sunLight.IsLightOn = true;
                        color = new Color32(255, 210, 150, 255);
                        intensity = 4f;
                        // Noon sits straight back from the centre with the steepest angle, 60.
                        postion = CGMath.Vector2ToVector3(bound.center) + Vector3.back * bound.height * 0.6f;
                        angle = 60f;
                        break;
                    }
                case LightsLayoutType.Dusk:
                    {
                        sunLight.IsLightOn = true;
                        color = new Color32(250, 145, 75, 255);
                        intensity = 2f;
                        // Dusk mirrors the morning offset to the left, with the same angle of 25.
                        postion = CGMath.Vector2ToVector3(bound.center) + Vector3.left * bound.width * 0.6f + Vector3.back * bound.height * 0.6f;
                        angle = 25f;
                        break;
                    }
                case LightsLayoutType.NightCold:
                case LightsLayoutType.NightMiddle:
                case LightsLayoutType.NightWarmth:
                    {
                        // Night keeps the previous position and the default angle 45 and white
                        // colour, and only switches the sun off.
                        sunLight.IsLightOn = false;
                        intensity = 0;
                        break;
                    }
            }
            sunLight.SunColor = color;
            sunLight.Intensity = intensity;
            sunLight.Postion = postion;
            sunLight.AngleX = angle;
            House.Instance().UnrealSun.SetSun(angle, CGMath.Vector2ToVector3(bound.center));
        }

        //根据方案类型以及默认照明方式，获取Vray房间灯参数
        private LightParameter GetLightParameterFromRoomForVray(Vector2[] points, Room room, LightsLayoutType layoutType, out bool isGanerate)
        {
            // Same construction and acceptance rule as GetLightParameterFromRoom, with different
            // values. Every preset uses proportion 0.4, so a 4 by 3 area gives a 1.6 by 1.2 light.
            // Intensity is 3 for morning and dusk, 4 for noon and 5 at night.
            isGanerate = false;
            LightParameter parameter = new LightParameter();
            //获得区域包围盒
            Rect rect = GetRect(points);
            Floor floor = room.GetOwner<Floor>();
            Vector3 position = CGMath.Vector2ToVector3(rect.center, floor.GetStartHeight() + floor.GetHeight() - 0.1f);
            //区域面积
            float area = CGMath.PolyArea(points);
            //包围盒顶点
            Vector2[] rectPoints = new Vector2[] { new Vector2(rect.min.x, rect.max.y), new Vector2(rect.max.x, rect.max.y), new Vector2(rect.max.x, rect.min.y), new Vector2(rect.min.x, rect.min.y) };   //逆时针顶点
            Color32 color = new Color32(255, 255, 255, 255);
            float lightProportion = 0.3f;
            float lightIntensity = 1f;
            switch (layoutType)
            {
                case LightsLayoutType.EarlyMorning:
                    {
                        color = new Color32(255, 255, 255, 255);
                        lightProportion = 0.4f;
                        lightIntensity = 3f;
                        break;
                    }
                case LightsLayoutType.Dusk:
                    {
                        color = new Color32(255, 255, 255, 255);
                        lightProportion = 0.4f;
                        lightIntensity = 3f;
                        break;
                    }
                case LightsLayoutType.Noontime:
                    {
                        color = new Color32(255, 255, 255, 255);
                        lightProportion = 0.4f;
                        lightIntensity = 4f;
                        break;
                    }
                case LightsLayoutType.NightCold:
                    {
                        color = new Color32(255, 255, 255, 255);
                        lightProportion = 0.4f;
                        lightIntensity = 5f;
                        break;
                    }
                case LightsLayoutType.NightMiddle:
                    {
                        color = new Color32(255, 240, 255, 255);
                        lightProportion = 0.4f;
                        lightIntensity = 5f;
                        break;
                    }
                case LightsLayoutType.NightWarmth:
                    {
                        color = new Color32(255, 232, 210, 255);
                        lightProportion = 0.4f;
                        lightIntensity = 5f;
                        break;
                    }
            }

            float width = Vector2.Distance(rectPoints[0], rectPoints[1]);
            float height = Vector2.Distance(rectPoints[3], rectPoints[0]);

            Vector2 dir = rectPoints[0] - rectPoints[1];
            float rateProportion = width / height;

            float lightHeight = Mathf.Sqrt(area * lightProportion / rateProportion);
            float lightWidth = area * lightProportion / lightHeight;

            lightHeight = height * lightProportion;
            lightWidth = width * lightProportion;
            if (Mathf.Abs(Vector2.Dot(dir.normalized, Vector2.right)) < 0.1f)
            {
                float temValue = lightWidth;
                lightWidth = lightHeight;
                lightHeight = temValue;
            }
            if (area > 1 && width > 0.5f && height > 0.5f)
            {
                isGanerate = true;
            }
            parameter.m_LightIntensity = lightIntensity;
            parameter.m_LightWidth = lightWidth;
            parameter.m_LightLength = lightHeight;
            parameter.m_Position = position;
            parameter.m_Rotation = Quaternion.Euler(90, 0, 0);
            parameter.m_LightColor = color;
            parameter.m_Owner = room;
            parameter.m_PositionType = LightPositionType.RoomCenter;
            return parameter;
        }

        //根据方案类型以及默认照明方式，获取Vray门窗的示意光参数
        private List<LightParameter> GetLightParameterFormWindowsForVray(Room room, WinDoorBase windoor, LightsLayoutType layoutType, out bool isHasData)
        {
            // Same layout as GetLightParameterFormWindows, with the three night presets merged
            // into one case. At night, outdoor-facing openings get intensity 10 and others 5. The
            // noon colour for non-outdoor openings is white.
            isHasData = false;
            List<LightParameter> paremeters = new List<LightParameter>();
            float lightScale = 0.3f;
            int dir = 1;
            Quaternion lightRotation = Quaternion.identity;
            Vector3 miantN;
            bool isOutDoor;
            bool isWinDoor;

            //检测门窗是否朝向室外
            if (windoor.IsFacingOuter(out miantN, out isOutDoor, out isWinDoor))
            {
                isHasData = true;
                if (!isOutDoor)
                {//窗口
                    lightScale = 0.1f;
                    dir = -1;
                    Vector2 checkPoint = CGMath.Vector3ToVector2(windoor.GetPosition() + windoor.GetTransform().forward * 0.2f);
                    Vector2[] roomPoints = room.GetRoomPoints();
                    if (roomPoints != null && CGMath.IsPointInPolygon(checkPoint, roomPoints.ToList()))
                    {
                        isHasData = false;
                    }
                }

                Drag2DInfo dragInfo = windoor.GetSpawnInfo().GetUserData() as Drag2DInfo;
                if (dragInfo != null)
                {
                    float wallHeight = room.GetOwner<Floor>().GetStartHeight();
                    Vector3 windoorPosition = dragInfo.Get3DPosition(wallHeight);
                    Vector3 size = dragInfo.GetSize();
                    Vector3 scale = dragInfo.GetScale();

                    float lightWidth = size.x * scale.x;
                    float lightHeight = size.y * scale.y;
                    float temValue = lightWidth;
                    lightWidth = lightHeight;
                    lightHeight = temValue;
                    {
                        //门窗规则
                        float lightProportion = 0.7f;
                        float lightIntensity = 2f;
                        Color32 color = new Color32(255, 255, 255, 255);
                        switch (layoutType)
                        {
                            case LightsLayoutType.EarlyMorning:
                                {
                                    if (isOutDoor)
                                    {
                                        lightProportion = 0.6f;
                                        color = new Color32(163, 200, 255, 255);
                                        lightIntensity = 4f;
                                    }
                                    else
                                    {
                                        lightProportion = 0.6f;
                                        color = new Color32(163, 200, 255, 255);
                                        lightIntensity = 2f;
                                    }
                                    break;
                                }
                            case LightsLayoutType.Noontime:
                                {
                                    if (isOutDoor)
                                    {
                                        lightProportion = 0.6f;
                                        color = new Color32(255, 232, 210, 255);
                                        lightIntensity = 5f;
                                    }
                                    else
                                    {
                                        lightProportion = 0.6f;
                                        color = new Color32(255, 255, 255, 255);
                                        lightIntensity = 2.5f;
                                    }

                                    break;
                                }
                            case LightsLayoutType.Dusk:
                                {
                                    if (isOutDoor)
                                    {
                                        lightProportion = 0.6f;
                                        color = new Color32(255, 185, 120, 255);
                                        lightIntensity = 4f;
                                    }
                                    else
                                    {
                                        lightProportion = 0.6f;
                                        color = new Color32(255, 210, 180, 255);
                                        lightIntensity = 2f;
                                    }
                                    break;
                                }
                            case LightsLayoutType.NightCold:
                            case LightsLayoutType.NightMiddle:
                            case LightsLayoutType.NightWarmth:
                                {
                                    if (isOutDoor)
                                    {
                                        lightProportion = 0.3f;
                                        color = new Color32(110, 130, 255, 255);
                                        lightIntensity = 10f;
                                    }
                                    else
                                    {
                                        lightProportion = 0.3f;
                                        color = new Color32(148, 186, 255, 255);
                                        lightIntensity = 5f;
                                    }
                                    break;
                                }
                        }
                        Vector3 position = new Vector3(windoorPosition.x, windoorPosition.y + size.y * 0.5f + size.y * 0.1f, windoorPosition.z) + miantN * dir * (size.z * 0.5f + lightScale);
                        lightWidth *= lightProportion;
                        lightHeight *= lightProportion;
                        lightRotation = Quaternion.LookRotation(-miantN, Vector3.up);

                        LightParameter parameter = new LightParameter();
                        parameter.m_LightIntensity = lightIntensity;
                        parameter.m_LightWidth = lightHeight;
                        parameter.m_LightLength = lightWidth;
                        parameter.m_Position = position;
                        parameter.m_Rotation = lightRotation;
                        parameter.m_LightColor = color;
                        parameter.m_Owner = room;
                        parameter.m_PositionType = LightPositionType.WinDoorSide;
                        paremeters.Add(parameter);

                        //添加移动门和法式落地窗的示意光
                        if (isWinDoor)
                        {
                            if (windoor is MoveableDoor || windoor is FrenchWindow)
                            {
                                // The second light again takes the non-outdoor values of the first
                                // switch, for example 5 at night.
                                position = new Vector3(windoorPosition.x, windoorPosition.y + size.y * 0.5f + size.y * 0.1f, windoorPosition.z) - miantN * dir * (size.z * 0.5f + 0.1f);
                                LightParameter parameter1 = new LightParameter();
                                switch (layoutType)
                                {
                                    case LightsLayoutType.EarlyMorning:
                                        {
                                            lightProportion = 0.6f;
                                            color = new Color32(163, 200, 255, 255);
                                            lightIntensity = 2f;
                                            break;
                                        }
                                    case LightsLayoutType.Noontime:
                                        {
                                            lightProportion = 0.6f;
                                            color = new Color32(255, 255, 255, 255);
                                            lightIntensity = 2.5f;
                                            break;
                                        }
                                    case LightsLayoutType.Dusk:
                                        {
                                            lightProportion = 0.6f;
                                            color = new Color32(255, 210, 180, 255);
                                            lightIntensity = 2f;
                                            break;
                                        }
                                    case LightsLayoutType.NightCold:
                                    case LightsLayoutType.NightMiddle:
                                    case LightsLayoutType.NightWarmth:
                                        {
                                            lightProportion = 0.3f;
                                            color = new Color32(148, 186, 255, 255);
                                            lightIntensity = 5f;
                                            break;
                                        }
                                }
                                lightWidth *= lightProportion;
                                lightHeight *= lightProportion;
                                parameter1.m_LightIntensity = lightIntensity;
                                parameter1.m_LightWidth = lightHeight;
                                parameter1.m_LightLength = lightWidth;
                                parameter1.m_Position = position;
                                parameter1.m_Rotation = lightRotation;
                                parameter1.m_LightColor = color;
                                parameter1.m_Owner = room;
                                parameter1.m_PositionType = LightPositionType.WinDoorSide;
                                paremeters.Add(parameter1);
                            }
                        }
                    }
                }
            }
            return paremeters;
        }

        //获得房间Vray方案吊顶的灯光参数
        private List<LightParameter> GetLightParameterFormDropCeilingForVary(Room room, LightsLayoutType layoutType)
        {
            // Same trough geometry as GetLightParameterFormDropCeiling. Intensity is tiered on
            // LightTroughHeight: up to 150 gives 1.8, above 150 up to 200 gives 2, and above 200
            // gives 3. A trough height of 180 therefore gets 2.
            List<LightParameter> paremeters = new List<LightParameter>();
            List<LampTroughData> datas = room.GetLightTroughDatas();
            for (int i = 0; i < datas.Count; i++)
            {
                LightParameter parameter = new LightParameter();
                LampTroughData data = datas[i];
                Rect rect = GetRect(data.Points);
                Vector3 position = CGMath.Vector2ToVector3(rect.center, data.LightHeight);
                float lightWidth = rect.width;
                float lightHeight = rect.height;
                Quaternion lightQution = Quaternion.LookRotation(data.Normal);
                Color32 lightColor = new Color32(255, 255, 255, 255);
                switch (layoutType)
                {
                    case LightsLayoutType.NightCold:
                        lightColor = new Color32(255, 255, 255, 255);
                        break;
                    case LightsLayoutType.NightMiddle:
                        lightColor = new Color32(255, 232, 210, 255);
                        break;
                    case LightsLayoutType.NightWarmth:
                        lightColor = new Color32(255, 180, 120, 255);
                        break;
                }
                if (data.LightTroughHeight <= 150f)
                {
                    parameter.m_LightIntensity = 1.8f;
                }
                else if (data.LightTroughHeight > 150f && data.LightTroughHeight <= 200f)
                {
                    parameter.m_LightIntensity = 2f;
                }
                else
                {
                    parameter.m_LightIntensity = 3f;
                }
                parameter.m_LightWidth = lightWidth;
                parameter.m_LightLength = lightHeight;
                parameter.m_Position = position;
                parameter.m_Rotation = lightQution;
                parameter.m_LightColor = lightColor;
                parameter.m_Owner = room;
                parameter.m_PositionType = LightPositionType.DropCelling;
                paremeters.Add(parameter);
            }
            return paremeters;
        }

        //根据Vray方案，默认照明方式，创建太阳光
        public void SetSunParameterForVray(LightsLayoutType layoutType)
        {
            // Same structure as SetSunParameter, with lower intensities (0.5 for morning and dusk,
            // 1 at noon) and angles of 30 and 80.
            Rect bound = House.Instance().GetCurrentFloor().GetBound();
            UnrealSun sunLight = House.Instance().UnrealSun;
            Color32 color = new Color32(255, 255, 255, 255);
            float intensity = 2;
            Vector3 postion = sunLight.Postion;
            float angle = 45f;
            switch (layoutType)
            {
                case LightsLayoutType.EarlyMorning:
                    {
                        sunLight.IsLightOn = true;
                        color = new Color32(255, 190, 142, 255);
                        intensity = 0.5f;
                        postion = CGMath.Vector2ToVector3(bound.center) + Vector3.right * bound.width * 0.6f + Vector3.back * bound.height * 0.6f;
                        angle = 30f;
                        break;
                    }
                case LightsLayoutType.Noontime:
                    {
                        sunLight.IsLightOn = true;
                        color = new Color32(255, 210, 150, 255);
                        intensity = 1f;
                        postion = CGMath.Vector2ToVector3(bound.center) + Vector3.back * bound.height * 0.6f;
                        angle = 80f;
                        break;
                    }
                case LightsLayoutType.Dusk:
                    {
                        sunLight.IsLightOn = true;
                        color = new Color32(250, 145, 75, 255);
                        intensity = 0.5f;
                        postion = CGMath.Vector2ToVector3(bound.center) + Vector3.left * bound.width * 0.6f + Vector3.back * bound.height * 0.6f;
                        angle = 30f;
                        break;
                    }
                case LightsLayoutType.NightCold:
                case LightsLayoutType.NightMiddle:
                case LightsLayoutType.NightWarmth:
                    {
                        sunLight.IsLightOn = false;
                        intensity = 0f;
                        break;
                    }
            }
            sunLight.SunColor = color;
            sunLight.Intensity = intensity;
            sunLight.Postion = postion;
            sunLight.AngleX = angle;
            House.Instance().UnrealSun.SetSun(angle, CGMath.Vector2ToVector3(bound.center));
        }

        //添加聚光灯
        public void AddSpotLights(Room room, LightsLayoutType layoutType)
        {
            // Parameters are built for every preset, but lights are created only for the three
            // night presets.
            List<LightParameter> parameters = GetSpotLightsParameter(room, layoutType);
            switch (layoutType)
            {
                case LightsLayoutType.NightCold:
                case LightsLayoutType.NightMiddle:
                case LightsLayoutType.NightWarmth:
                    {
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            CreateSpotLights(parameters[i]);
                        }
                        break;
                    }
            }
        }

        //获得房间聚光灯参数
        public List<LightParameter> GetSpotLightsParameter(Room room, LightsLayoutType layoutType)
        {
            // Lines spot lights along the walls of the floor's largest room, whatever room is
            // passed. Each contour edge longer than 1, after collinear points are merged, gets
            // pairs of lights on either side of its midpoint. Each light sits 0.1 off the edge
            // along its normal and 0.1 below the floor's start height plus height. Day presets
            // keep white, intensity 1 and range 10.
            List<LightParameter> paremeters = new List<LightParameter>();
            Floor floor = House.Instance().GetCurrentFloor();
            // Overwritten for every light before use.
            Vector3 position = CGMath.Vector2ToVector3(Vector2.zero,
                floor.GetStartHeight() + floor.GetHeight() - 0.05f);
            Polygon polygon = GetLarggestRoom().FloorPolygon;

            for (int i = 0; i < polygon.NofContours; i++)
            {
                List<Vector2> points = polygon.GetContour(i).ToList();
                points = CGMath.MergeCollinearPoints(points);
                // Flips the normal for hole contours, so the 0.1 offset goes to the opposite side
                // compared with outer contours.
                float rundir = polygon.ContourIsHole[i] ? -1 : 1;
                for (int j = 0; j < points.Count; j++)
                {
                    // Wraps to 0 on the last point so the closing edge is included.
                    int nextIndex = (j + 1) % points.Count;
                    Vector2 dir = points[nextIndex] - points[j];
                    float length = dir.magnitude;
                    if (length > 1f)
                    {
                        Vector2 normal = CGMath.VectorNormal(dir.normalized) * rundir;
                        Vector2 startPoint = (points[nextIndex] + points[j]) * 0.5f + normal * 0.1f;
                        // Number of pairs: half the length minus half the gap, divided by the gap
                        // and truncated. With a gap of 1, an edge of 5 gives (2.5 - 0.5) / 1 = 2
                        // pairs, at 1 and 2 on each side of the midpoint. Any edge shorter than
                        // three gaps gets none.
                        int num = (int)((length * 0.5f - DefaultProperty.WALL_SPOTLIGHT_GAP * 0.5f) / DefaultProperty.WALL_SPOTLIGHT_GAP);
                        float lightHeight = floor.GetStartHeight() + floor.GetHeight() - 0.1f;
                        float gap = DefaultProperty.WALL_SPOTLIGHT_GAP;
                        for (int k = 0; k < num; k++)
                        {
                            // Each pair sits k+1 gaps from the shifted midpoint, one light forward
                            // along the edge and one back.
                            Vector2 dirOffset = dir.normalized * gap * (k + 1);
                            position = CGMath.Vector2ToVector3(startPoint + dirOffset, lightHeight);
                            LightParameter parameter1 = new LightParameter();
                            parameter1.m_Position = position;
                            parameter1.m_Rotation = DefaultProperty.LIGHT_DIRECTION;

                            position = CGMath.Vector2ToVector3(startPoint - dirOffset, lightHeight);
                            LightParameter parameter2 = new LightParameter();
                            parameter2.m_Position = position;
                            parameter2.m_Rotation = DefaultProperty.LIGHT_DIRECTION;

                            Color32 color = new Color32(255, 255, 255, 255);
                            float lightIntensity = 1f;
                            float lightRang = 10;
                            switch (layoutType)
                            {
                                case LightsLayoutType.NightCold:
                                    {
                                        color = new Color32(255, 235, 210, 255);
                                        lightIntensity = 20f;
                                        lightRang = 3.5f;
                                        break;
                                    }
                                case LightsLayoutType.NightMiddle:
                                    {
                                        color = new Color32(255, 151, 81, 255);
                                        lightIntensity = 20f;
                                        lightRang = 3.5f;
                                        break;
                                    }
                                case LightsLayoutType.NightWarmth:
                                    {
                                        color = new Color32(255, 235, 210, 255);
                                        lightIntensity = 20f;
                                        lightRang = 3.5f;
                                        break;
                                    }
                            }
                            parameter2.m_LightRang = lightRang;
                            parameter2.m_LightColor = color;
                            parameter2.m_LightIntensity = lightIntensity;
                            // GetLarggestRoom is called again for each light and returns the same
                            // room while the floor's rooms are unchanged.
                            parameter2.m_Owner = GetLarggestRoom();

                            parameter1.m_LightRang = lightRang;
                            parameter1.m_LightColor = color;
                            parameter1.m_LightIntensity = lightIntensity;
                            parameter1.m_Owner = GetLarggestRoom();

                            paremeters.Add(parameter2);
                            paremeters.Add(parameter1);
                        }
                    }
                }
            }
            return paremeters;
        }

        //获取包围盒
        public Rect GetRect(Vector2[] rectPoints)
        {
            // Axis-aligned bounding box built from running minima and maxima that start at plus
            // and minus 100000000, so an empty array leaves min above max. Example: (0,0), (4,1)
            // and (2,3) give min (0,0) and max (4,3), a 4 by 3 rect centred at (2,1.5).
            Rect rect = new Rect();
            Vector2 min = new Vector2(100000000, 100000000);
            Vector2 max = -min;
            for (int i = 0; i < rectPoints.Length; i++)
            {
                min.x = Mathf.Min(min.x, rectPoints[i].x);
                min.y = Mathf.Min(min.y, rectPoints[i].y);

                max.x = Mathf.Max(max.x, rectPoints[i].x);
                max.y = Mathf.Max(max.y, rectPoints[i].y);
            }
            rect.min = min;
            rect.max = max;
            return rect;
        }

        //获得房间窗户总面积
        public float GetAllWindowsArea(Room room)
        {
            // Sums width times height, each times its scale, over every opening from GetWins that
            // has Drag2DInfo. Depth is ignored, and a room without such openings gives 0. Example:
            // openings of 1.2 by 1.5 and 0.8 by 2 at scale 1 give 1.8 + 1.6 = 3.4.
            List<WinDoorBase> windows = room.GetWins();
            float area = 0f;
            if (windows.Count > 0)
            {
                for (int i = 0; i < windows.Count; i++)
                {
                    Drag2DInfo dragInfo = windows[i].GetSpawnInfo().GetUserData() as Drag2DInfo;
                    if (dragInfo != null)
                    {
                        Vector3 size = dragInfo.GetSize();
                        Vector3 scale = dragInfo.GetScale();
                       float itemArea = size.x * scale.x * size.y * scale.y;
                        area += itemArea;
                    }
                }
            }
            return area;
        }
        /// <summary>
        /// Spawns an area EmLight under the parameter's owner and copies size, intensity and colour
        /// onto it. Only RoomCenter parameters go through LightsPositionDetection, which gets a
        /// point 0.5 below the requested position together with that position and supplies the
        /// final one. Window and trough lights spawn exactly where computed.
        /// </summary>
        public EmLight CreateAreaLights(LightParameter parameter)
        {
            Vector3 center = new Vector3(parameter.m_Position.x, parameter.m_Position.y - 0.5f, parameter.m_Position.z);
            Vector3 position = parameter.m_Position;
            if (parameter.m_PositionType == LightPositionType.RoomCenter)
            {
                position = TSingleton<LightsPositionDetection>.Instance().GetLightPosition(center, parameter.m_Position);
            }
            EmLight light = Spawn3D.Spawn<EmLight>(parameter.m_Owner, "", Vector3.zero, position, parameter.m_Rotation, Vector3.one, new LightInfo(LightType.Area), PlaceType.Floor);
            light.SetWidth(parameter.m_LightWidth);
            light.SetHeight(parameter.m_LightLength);
            light.SetIntensity(parameter.m_LightIntensity);
            light.SetColor(parameter.m_LightColor);
            return light;
        }

        /// <summary>
        /// Like CreateAreaLights but for a spot light. The position always goes through
        /// LightsPositionDetection, and range is set instead of width and height.
        /// </summary>
        public EmLight CreateSpotLights(LightParameter parameter)
        {
            Vector3 center = new Vector3(parameter.m_Position.x, parameter.m_Position.y - 0.5f, parameter.m_Position.z);
            Vector3 position = TSingleton<LightsPositionDetection>.Instance().GetLightPosition(center, parameter.m_Position);
            EmLight light = Spawn3D.Spawn<EmLight>(parameter.m_Owner, "", Vector3.zero, position, parameter.m_Rotation, Vector3.one, new LightInfo(LightType.Spot), PlaceType.Floor);
            light.SetIntensity(parameter.m_LightIntensity);
            light.SetColor(parameter.m_LightColor);
            light.SetRange(parameter.m_LightRang);
            return light;
        }
        //清除所有灯光
        private void ClearAllLights()
        {
            // Deletes every light the current floor reports, of any kind or owner.
            List<EmLight> lights = House.Instance().GetCurrentFloor().GetAllLights();
            for (int i = 0; i < lights.Count; i++)
            {
                lights[i].DeleteMe();
            }
        }
        //删除吊顶灯光
        private void DeleteDropCellingLights(Room room)
        {
            // Deletes only lights flagged IsDropCelling whose Room owner is the given room.
            List<EmLight> lights = House.Instance().GetCurrentFloor().GetAllLights();
            for (int i = 0; i < lights.Count; i++)
            {
                if (lights[i].IsDropCelling && lights[i].GetOwner<Room>() == room)
                    lights[i].DeleteMe();
            }
        }
        //获得最大房间
        private Room GetLarggestRoom()
        {
            // Picks the room with the largest polygon area on the current floor, skipping rooms
            // without points. Because the running maximum starts at 0, null comes back when no
            // room has an area above 0. On a tie the first room wins.
            List<Room> rooms = House.Instance().GetCurrentFloor().GetRooms();
            float maxArea = 0;
            Room room = null;
            for (int i = 0; i < rooms.Count; i++)
            {
                Vector2[] points = rooms[i].GetRoomPoints();
                if (points != null)
                {
                    float area = CGMath.PolyArea(points);
                    if (area > maxArea)
                    {
                        maxArea = area;
                        room = rooms[i];
                    }
                }
            }
            return room;
        }
    }
}
