/*
 * Wraps a Unity Light as a placeable scene object that the editor can draw, resize, copy and save
 * to XML, alongside a large set of extra render-export settings. OnInstantiated must run first. It
 * adds the Light component, taking the type from the LightInfo user data, and sets per-type
 * defaults. It also records the light in one of the area, point or spot fields and creates a small
 * sphere marker. Those per-type fields drive dispatch in Scale and Render, while geometry getters
 * and setters work on the current Unity light and most setters raise a typed Notify event.
 * SerializeOut and SerializeIn use the same element names, and the export block is written only
 * when the current floor selects it; the corner and control-point helpers share one corner order
 * so handle indices line up with ChangeAreaLight.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.Game.HouseManager;
using PritaDex.Exporter;
using UnityEngine;

namespace MinoLix.Game
{
#pragma warning disable //CS0169, delete this line to make visible warning

    /// <summary>
    /// Selectable through the Light selection mask. Keeps two views of one light: the Unity Light
    /// component for preview and drawing, and plain fields for export settings that have no Unity
    /// counterpart.
    /// </summary>
    [Selection(SelectMask.Light)]
    public class EmLight : Spawn3D, ILightWrapper
    {
        /// <summary>
        /// Set by OnInstantiated only when the light is an area light; a non-null value is what
        /// Scale and Render test to choose area-light behaviour.
        /// </summary>
        private Light m_AreaLight;
        /// <summary>
        /// Set by OnInstantiated only for point lights; IsPointLight, Scale, Render and
        /// GetSphereSize test it to pick point-light behaviour.
        /// </summary>
        private Light m_PointLight;
        /// <summary>
        /// Set by OnInstantiated only for spot lights; Scale, Render and GetSphereSize test it
        /// after the area and point fields.
        /// </summary>
        private Light m_SpotLight;
        /// <summary>
        /// The Unity light that the type-agnostic members read and write. It is set by the Light
        /// constructor or by OnInstantiated, and most members dereference it without a null check.
        /// </summary>
        private Light m_CurLight;

        public Transform IconTransform;
        public Light AreaLight
        {
            get { return m_AreaLight; }
            set { m_AreaLight = value; }
        }
        public Light SpotLight
        {
            get { return m_SpotLight; }
            set { m_SpotLight = value; }
        }
        /// <summary>
        /// Written by SerializeOut as the associatedIndex attribute of the light's node and carried
        /// over by CopyLights.
        /// </summary>
        public string AssociatedLightsIndex { get { return m_AssociatedLightsIndex; } set { m_AssociatedLightsIndex = value; } }
        
        /// <summary>
        /// Saved as isDropCelling with the value 0 or 1; SerializeIn only ever switches it to true,
        /// so a stored 0 leaves the current value in place.
        /// </summary>
        public bool IsDropCelling { get { return m_IsDropCelling; } set { m_IsDropCelling = value; } }
        
        /// <summary>
        /// Area-light width in x and height in y, measured along the light's local X and Y axes;
        /// drawing and handles offset half of each from the centre. Example: 2 by 1 puts the
        /// corners 1 unit left and right and 0.5 unit up and down.
        /// </summary>
        protected Vector2 m_AreaSize = new Vector2(1.0f, 1.0f);
        /// <summary>
        /// Brightness exactly as passed to SetIntensity, before the per-type factor applied to the
        /// Unity light; GetIntensity, CopyLights and SerializeOut use this unscaled value.
        /// </summary>
        protected float m_fBrightness = 1.0f;

        /// <summary>
        /// Small sphere marker parented to the light object. Tick keeps its active state in line
        /// with the global show-light switch, and Render draws nothing while it is hidden.
        /// </summary>
        private GameObject m_objBall;
        
        /// <summary>
        /// Stored only through RotateAngles; no other member of this class reads or changes it.
        /// </summary>
        private Vector3 m_RotateAngles = Vector3.zero;
        
        /// <summary>
        /// Handed out as the same list object by GetGetQuad2DPoints; no member of this class adds
        /// to it.
        /// </summary>
        private List<Vector2> m_lstQuad2DSize = new List<Vector2>();

        /// <summary>
        /// 灯光关联数据, 用于3dmax直接保存灯光组信息，解决3dmax中直接拷贝粘贴灯光的操作 
        /// </summary>
        private string m_AssociatedLightsIndex = "";
        #region PritaDex

        /// <summary>
        /// Export settings kept beside the Unity light. Each has a property that raises its own
        /// Notify event, an ILightWrapper getter and an element in the VrayParam block. The initial
        /// values here are what a new light saves and what SerializeIn keeps when the block is
        /// absent.
        /// </summary>
        private float m_Temperature;
        private float m_ShadowBias = 0.02f;
        private float m_Cutoff = 0.001f;
        private int m_Subdivs = 15;
        private int m_Units;
        private int m_ColorMode;
        /// <summary>
        /// Byte-typed flags. Cast shadows, invisible and affect-diffuse start at 1, and the others
        /// start at 0.
        /// </summary>
        private byte m_IsCastShadows = 1;
        private byte m_IsDoubleSided;
        private byte m_IsInvisible = 1;
        private byte m_IsNoDecay;
        private byte m_IsSkylightPortal;
        private byte m_IsStoreWithIrradianceMap;
        private byte m_IsAffectDiffuse = 1;
        private byte m_IsAffectSpecular;
        private byte m_IsAffectReflections;
        private float m_IntensityAt = 1000.0f;
        private float m_EmitLength = 1000.0f;
        private float m_EmitWidth = 500.0f;
        private float m_EmitRadius = 100.0f;
        private float m_Contrast;
        private float m_SoftenDiffuseEdge;
        /// <summary>
        /// Starts at 5, the value that makes writePritaDexParam and readPritaDexParam include the
        /// VrayShadows_* entries.
        /// </summary>
        private int m_ShadowGenerator = 5;
        private int m_IntensityType = 1;
        private int m_EmitLightType;
        private byte m_IsAmbientOnly;
        /// <summary>
        /// Exclude entries by name. This is the list saved under ExecludeNameList, while the index
        /// list below is what GetExcludeList hands out.
        /// </summary>
        private List<string> m_ExecludeNameList = new List<string>();
        //修改spotLight灯光参数只能带入Excludelist的index，读取需要带入Excludelist，开发时注意
        private List<int> ExecludeIndexList = new List<int>();
        /// <summary>
        /// Saved as IESName for spot lights only; SerializeIn replaces it only when the stored name
        /// is non-empty.
        /// </summary>
        private string m_SpotLightIESFileName = "default.ies";
        private bool m_IsDropCelling = false;
        /// <summary>
        /// Shadow parameters that are saved and read only while ShadowGenerator equals 5. Each
        /// property for them raises the same LightVrayShadowsParams event.
        /// </summary>
        private float m_VrayShadows_Bias = 0.2f;
        private byte m_VrayShadows_AreaShadow = 1;
        private int m_VrayShadows_AreaShadowType = 1;
        private float m_VrayShadows_USize = 10;
        private float m_VrayShadows_VSize = 10;
        private float m_VrayShadows_WSize = 10;
        private int m_VrayShadows_Subdivs = 8;
        private byte m_VrayShadows_TransparentShadows = 0;
        #endregion

        #region Public Interface

        /// <summary>
        /// Leaves m_CurLight null until OnInstantiated adds and stores the Light component.
        /// </summary>
        public EmLight()
        {
        }

        /// <summary>
        /// Wraps an existing light without filling any per-type field, so IsPointLight, Scale and
        /// Render treat such an instance as having no type.
        /// </summary>
        public EmLight(Light light)
        {
            m_CurLight = light;
        }

        /// <summary>
        /// Spawns a new light through Spawn3D.Spawn with the source's owner, asset path, size,
        /// position, rotation, scale, user data and place type. It then copies settings through the
        /// public setters, so the clone raises the same change events as a user edit. Only the
        /// geometry that fits the source's type is copied: width and height for area, range for
        /// point, and range and spot angle for spot.
        /// </summary>
        public static EmLight CopyLights(EmLight light)
        {
            var temp = (EmLight) light;
            var pos = temp.GetPosition();
            var logicObj = temp.GetOwner<LogicObject>();
            PlaceType type = temp.GetSpawnInfo().GetPlaceType();
            string assetPath = temp.GetSpawnInfo().GetAssetPath();
            Vector3 size = temp.GetSpawnInfo().GetSize();
            Quaternion rot = temp.GetRotation();
            Vector3 scale = temp.GetScale();
            object userData = temp.GetSpawnInfo().GetUserData();
            EmLight clone = Spawn3D.Spawn<EmLight>(logicObj, assetPath, size, pos, rot, scale, userData, type);
            LightType currentType = temp.GetLightType();
            if (LightType.Area == currentType)
            {
                clone.SetWidth(temp.GetWidth());
                clone.SetHeight(temp.GetHeight());
            }
            else if (LightType.Point == currentType)
            {
                clone.SetRange(temp.GetRange());
            }
            else if (LightType.Spot == currentType)
            {
                clone.SetRange(temp.GetRange());
                clone.SetSpotAngle(temp.GetSpotAngle());
            }
            
            // The IES name is copied for every type, though SerializeOut saves it only for spot
            // lights.
            clone.SetIES(temp.GetIES());
            clone.AssociatedLightsIndex = temp.AssociatedLightsIndex;
            clone.SetIntensity(temp.GetIntensity());
            clone.SetColor(temp.GetColor());
            clone.Temperature = temp.Temperature;
            clone.ShadowBias = temp.ShadowBias;
            clone.Cutoff = temp.Cutoff;
            clone.Subdivs = temp.Subdivs;
            clone.Units = temp.Units;
            clone.ColorMode = temp.ColorMode;
            clone.IsCastShadows = temp.IsCastShadows;
            clone.IsDoubleSided = temp.IsDoubleSided;
            clone.IsInvisible = temp.IsInvisible;
            clone.IsNoDecay = temp.IsNoDecay;
            clone.IsSkylightPortal = temp.IsSkylightPortal;
            clone.IsStoreWithIrradianceMap = temp.IsStoreWithIrradianceMap;
            clone.IsAffectDiffuse = temp.IsAffectDiffuse;
            clone.IsAffectSpecular = temp.IsAffectSpecular;
            clone.IsAffectReflections = temp.IsAffectReflections;
            clone.IntensityAt = temp.IntensityAt;
            clone.EmitLength = temp.EmitLength;
            clone.EmitWidth = temp.EmitWidth;
            clone.EmitRadius = temp.EmitRadius;
            clone.Contrast = temp.Contrast;
            clone.SoftenDiffuseEdge = temp.SoftenDiffuseEdge;
            clone.ShadowGenerator = temp.ShadowGenerator;
            clone.IntensityType = temp.IntensityType;
            clone.EmitLightType = temp.EmitLightType;
            clone.IsAmbientOnly = temp.IsAmbientOnly;
            // Appended rather than assigned, so the clone keeps its own list objects and no
            // exclude-list event is raised.
            clone.ExecludeNameList.AddRange(temp.ExecludeNameList);
            clone.ExecludeIndexList.AddRange(temp.ExecludeIndexList);
            return clone;
        }
        #endregion Public Interface

        /// <summary>
        /// Builds the runtime pieces in a fixed order. The Light component comes first, because the
        /// SetIntensity, SetWidth and SetHeight calls in the switch read m_CurLight; then come the
        /// marker sphere, the per-type defaults, parenting and culling registration. The type comes
        /// from the spawn's LightInfo user data; if that is not a LightInfo, the as-cast yields
        /// null and reading the type throws.
        /// </summary>
        public override void OnInstantiated()
        {
            base.OnInstantiated();
            var curLight = m_GameObject.AddComponent<Light>();
            curLight.type = (m_SpawnInfo.GetUserData() as LightInfo).m_eLigthType;
            // ForcePixel makes Unity treat this light as an important light rendered per pixel.
            curLight.renderMode = LightRenderMode.ForcePixel;
            m_CurLight = curLight;
            m_objBall = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            m_objBall.GetComponent<Transform>().localScale = Vector3.one * 0.1f;
            m_MeshRoot = m_GameObject;

            MeshRenderer renderer = m_objBall.GetComponent<MeshRenderer>();
            // The marker neither casts nor receives shadows, so it does not block or pick up the
            // light it marks.
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.receiveShadows = false;
            // Each case gives the marker an emissive tint for its type, applies Unity defaults
            // from DefaultProperty and records the light in its per-type field. Other types, such
            // as directional, get none of this and keep every per-type field null.
            switch (curLight.type)
            {
                case LightType.Point:
                    renderer.material = DefaultProperty.LIGHT_MATERIAL;
                    renderer.material.EnableKeyword("_EMISSION");
                    renderer.material.SetColor("_EmissionColor", new Color(1.0f, 1.0f, 0.0f));
                    curLight.range = DefaultProperty.DEFAULT_POINT_LIGHT_RANGE;
                    curLight.color = DefaultProperty.DEFAULT_LIGHT_COLOR;
                    SetIntensity(DefaultProperty.DEFAULT_POINT_LIGHT_INTENSITY);
                    m_PointLight = curLight;
                    break;
                case LightType.Spot:
                    renderer.material = DefaultProperty.LIGHT_MATERIAL;
                    renderer.material.EnableKeyword("_EMISSION");
                    renderer.material.SetColor("_EmissionColor", new Color(1.0f, 0.5f, 0.0f));
                    curLight.range = DefaultProperty.DEFAULT_SPOT_LIGHT_RANGE;
                    curLight.spotAngle = DefaultProperty.DEFAULT_SPOT_LIGHT_SPOTANGLE;
                    curLight.color = DefaultProperty.DEFAULT_LIGHT_COLOR;
                    SetIntensity(DefaultProperty.DEFAULT_SPOT_LIGHT_INTENSITY);
                    m_SpotLight = curLight;
                    break;
                case LightType.Area:
                    renderer.material = DefaultProperty.LIGHT_MATERIAL;
                    renderer.material.EnableKeyword("_EMISSION");
                    renderer.material.SetColor("_EmissionColor", new Color(0.5f, 0.5f, 0.0f));
                    curLight.color = DefaultProperty.DEFAULT_LIGHT_COLOR;
                    // Area lights get no Unity range; their extent is m_AreaSize, set by SetWidth
                    // and SetHeight below.
                    m_AreaLight = curLight;
                    // For an area light, SetIntensity only stores the brightness and raises the
                    // event; the Unity intensity is not changed.
                    SetIntensity(DefaultProperty.DEFAULT_AREA_LIGHT_INTENSITY);
                    SetWidth(DefaultProperty.DEFAUTL_AREA_LIGHT_WIDTH);
                    SetHeight(DefaultProperty.DEFAUTL_AREA_LIGHT_HEITH);

                    break;
                default:
                    break;
            }
            // Passing false keeps the marker's local placement and its 0.1 scale relative to the
            // light, so the sphere sits at the light's centre.
            m_objBall.transform.SetParent(m_GameObject.transform, false);
            // Registration with OccCullingMgr runs as a coroutine started on the SystemManager
            // instance rather than inline.
            SystemManager.Instance().StartCoroutine(TSingleton<OccCullingMgr>.Instance().AddObject3D(this));
        }

        /// <summary>
        /// True only after OnInstantiated has run for a point light; the Light constructor path
        /// leaves it false.
        /// </summary>
        public bool IsPointLight()
        {
            return m_PointLight != null;
        }

        /// <summary>
        /// Applies relative scale deltas: each affected value is multiplied by one plus the delta,
        /// so 0 leaves it unchanged and 0.5 makes it 50 percent larger. Area lights scale width by
        /// x and height by y without raising width or length events. Spot lights scale range by z
        /// and the cone angle by x, or by y when x is zero. Point lights scale range by the first
        /// non-zero of x, y and z; for example, range 4 with delta (0, 0.25, 0) becomes 5.
        /// </summary>
        public void Scale(Vector3 scale)
        {
            if (m_AreaLight)
            {
                m_AreaSize.x *= (1 + scale.x);
                m_AreaSize.y *= (1 + scale.y);
            }
            else if (m_SpotLight)
            {
                m_SpotLight.range *= (1 + scale.z);

                if (!CGMath.IsZeroFloat(scale.x))
                {
                    m_SpotLight.spotAngle *= (1 + scale.x);
                }
                else
                {
                    m_SpotLight.spotAngle *= (1 + scale.y);
                }
            }
            else if (m_PointLight)
            {
                if (!CGMath.IsZeroFloat(scale.x))
                {
                    m_PointLight.range *= (1 + scale.x);
                }
                else if (!CGMath.IsZeroFloat(scale.y))
                {
                    m_PointLight.range *= (1 + scale.y);
                }
                else
                {
                    m_PointLight.range *= (1 + scale.z);
                }
            }
        }

        /// <summary>
        /// Returns 0 for area, directional and any other type, since only point and spot lights
        /// carry a range here.
        /// </summary>
        public float GetRange()
        {
            if (LightType.Point == m_CurLight.type || LightType.Spot == m_CurLight.type)
            {
                return m_CurLight.range;
            }
            return 0;
        }

        /// <summary>
        /// Other types are ignored without raising any event.
        /// </summary>
        public void SetRange(float range)
        {
            if (LightType.Point == m_CurLight.type || LightType.Spot == m_CurLight.type)
            {
                m_CurLight.range = range;
                Notify(new LightRange());
            }
        }

        /// <summary>
        /// Keeps the brightness unscaled in m_fBrightness and maps it onto the Unity light: times
        /// 0.004 for point, times 0.01 for spot, and not at all for other types. Example: 250 gives
        /// a point intensity of 1.0 and a spot intensity of 2.5, while GetIntensity still returns
        /// 250. The event is raised for every type.
        /// </summary>
        public void SetIntensity(float intensity)
        {
            m_fBrightness = intensity;
            if (LightType.Point == m_CurLight.type)
            {
                m_CurLight.intensity = intensity * 0.004f;
            }
            else if (LightType.Spot == m_CurLight.type)
            {
                m_CurLight.intensity = intensity * 0.01f;
            }
            Notify(new LightIntensity());
        }
        /// <summary>
        /// Each export-setting property stores the value and raises its own event type.
        /// readPritaDexParam writes several backing fields directly, which skips these events.
        /// </summary>
        public float Temperature { get { return m_Temperature; } set { m_Temperature = value; Notify(new LightTemperature()); } }
        public float ShadowBias { get { return m_ShadowBias; } set { m_ShadowBias = value; Notify(new LightShadowBias()); } }
        public float Cutoff { get { return m_Cutoff; } set { m_Cutoff = value; Notify(new LightCutoff()); } }
        public int Subdivs { get { return m_Subdivs; } set { m_Subdivs = value; Notify(new LightSubdivs()); } }
        public int Units { get { return m_Units; } set { m_Units = value; Notify(new LightUnits()); } }
        public int ColorMode { get { return m_ColorMode; } set { m_ColorMode = value; Notify(new LightColorMode()); } }
        public byte IsCastShadows { get { return m_IsCastShadows; } set { m_IsCastShadows = value; Notify(new LightIsCastShadows()); } }
        public byte IsDoubleSided { get { return m_IsDoubleSided; } set { m_IsDoubleSided = value; Notify(new LightIsDoubleSided()); } }
        public byte IsInvisible { get { return m_IsInvisible; } set { m_IsInvisible = value; Notify(new LightIsInvisible()); } }
        public byte IsNoDecay { get { return m_IsNoDecay; } set { m_IsNoDecay = value; Notify(new LightIsNoDecay()); } }
        public byte IsSkylightPortal { get { return m_IsSkylightPortal; } set { m_IsSkylightPortal = value; Notify(new LightIsSkylightPortal()); } }
        public byte IsStoreWithIrradianceMap { get { return m_IsStoreWithIrradianceMap; } set { m_IsStoreWithIrradianceMap = value; Notify(new LightIsStoreWithIrradianceMap()); } }
        public byte IsAffectDiffuse { get { return m_IsAffectDiffuse; } set { m_IsAffectDiffuse = value; Notify(new LightIsAffectDiffuse()); } }
        public byte IsAffectSpecular { get { return m_IsAffectSpecular; } set { m_IsAffectSpecular = value; Notify(new LightIsAffectSpecular()); } }
        public byte IsAffectReflections { get { return m_IsAffectReflections; } set { m_IsAffectReflections = value; Notify(new LightIsAffectReflections()); } }
        public float IntensityAt { get { return m_IntensityAt; } set { m_IntensityAt = value; Notify(new LightIntensityAt()); } }
        public float EmitLength { get { return m_EmitLength; } set { m_EmitLength = value; Notify(new LightEmitLength()); } }
        public float EmitWidth { get { return m_EmitWidth; } set { m_EmitWidth = value; Notify(new LightEmitWidth()); } }
        public float EmitRadius { get { return m_EmitRadius; } set { m_EmitRadius = value; Notify(new LightEmitRadius()); } }
        public float Contrast { get { return m_Contrast; } set { m_Contrast = value; Notify(new LightContrast()); } }
        public float SoftenDiffuseEdge { get { return m_SoftenDiffuseEdge; } set { m_SoftenDiffuseEdge = value; Notify(new LightSoftenDiffuseEdge()); } }
        public int ShadowGenerator { get { return m_ShadowGenerator; } set { m_ShadowGenerator = value; Notify(new LightShadowGenerator()); } }
        public int IntensityType { get { return m_IntensityType; } set { m_IntensityType = value; Notify(new LightIntensityType()); } }
        public int EmitLightType { get { return m_EmitLightType; } set { m_EmitLightType = value; Notify(new LightEmitLightType()); } }
        public byte IsAmbientOnly { get { return m_IsAmbientOnly; } set { m_IsAmbientOnly = value; Notify(new HSLightIsAmbientOnly()); } }
        public float GetIntensity()
        {
            return m_fBrightness;
        }
        /// <summary>
        /// The full Unity cone angle in degrees; it is read from the current light whatever its
        /// type.
        /// </summary>
        public float GetSpotAngle()
        {
            return m_CurLight.spotAngle;
        }
        public void SetIES(string name)
        {
            m_SpotLightIESFileName = name;
            Notify(new LightIES());
        }
        public string GetIES()
        {
            return m_SpotLightIESFileName;
        }
        /// <summary>
        /// Writes straight to the current light with no type check and, unlike SetRange, raises no
        /// event.
        /// </summary>
        public void SetSpotAngle(float spotAngle)
        {
            m_CurLight.spotAngle = spotAngle;
        }
        public float GetWidth()
        {
            return m_AreaSize.x;
        }
        /// <summary>
        /// Only the stored size changes, since the Unity light has no width here; drawing, handles
        /// and saving read m_AreaSize.
        /// </summary>
        public void SetWidth(float width)
        {
            m_AreaSize.x = width;
            Notify(new LightWidth());
        }
        public float GetHeight()
        {
            return m_AreaSize.y;
        }
        /// <summary>
        /// Height raises LightLength, while LightHeight is raised by SetGroundLevel instead.
        /// </summary>
        public void SetHeight(float height)
        {
            m_AreaSize.y = height;
            Notify(new LightLength());
        }
        /// <summary>
        /// Raises only the LightHeight event and changes no state in this class.
        /// </summary>
        public void SetGroundLevel()
        {
            Notify(new LightHeight());
        }
        /// <summary>
        /// Raises only the LightAngle event and changes no state in this class.
        /// </summary>
        public void SetHSLightAngle()
        {
            Notify(new LightAngle());
        }
        public Light GetLight()
        {
            return m_CurLight;
        }
        /// <summary>
        /// Same value as GetLightType: both read the Unity light, while the handle and gizmo
        /// helpers read the type from LightInfo.
        /// </summary>
        public LightType LightType
        {
            get
            {
                return m_CurLight.type;
            }
        }
        /// <summary>
        /// The Unity Color converts implicitly to Color32, so each channel comes back clamped and
        /// quantised to steps of 0 to 255.
        /// </summary>
        public Color32 GetColor()
        {
            return m_CurLight.color;
        }
        public void SetColor(Color32 color)
        {
            m_CurLight.color = color;
            Notify(new LightColor());
        }

        /// <summary>
        /// Builds a 3D point from the plan position and height with CGMath.Vector2ToVector3, then
        /// moves the object through SetPosition.
        /// </summary>
        public void Set2DPos(Vector2 vPos, float fHeight)
        {
            Vector3 v3 = CGMath.Vector2ToVector3(vPos, fHeight);
            SetPosition(v3);
        }

        public Vector2 Get2DPos()
        {
            return CGMath.Vector3ToVector2(GetPosition());
        }

        public LightType GetLightType()
        {
            return m_CurLight.type;
        }

        /// <summary>
        /// Gives an empty string for directional or any type other than area, point and spot.
        /// </summary>
        public string GetLightTypeStr()
        {
            switch (m_CurLight.type)
            {
                case LightType.Area:
                    return "Area";
                case LightType.Point:
                    return "Point";
                case LightType.Spot:
                    return "Spot";
                default:
                    break;
            }
            return "";
        }

        public Vector3 RotateAngles
        {
            get { return m_RotateAngles; }
            set { m_RotateAngles = value; }
        }

        /// <summary>
        /// Replaces a negative width or height with 0.01; a value of exactly zero is left as it is.
        /// </summary>
        private void OnValidate()
        {
            if (m_AreaSize.x < 0)
            {
                m_AreaSize.x = 0.01f;
            }
            if (m_AreaSize.y < 0)
            {
                m_AreaSize.y = 0.01f;
            }
        }

        /// <summary>
        /// Draws the area rectangle and a 0.5-unit line from its centre along the local Z axis.
        /// Corners are the centre plus or minus half the width along local X and half the height
        /// along local Y. Example: width 2 and height 1 give corners 1 unit and 0.5 unit from the
        /// centre. The outline closes by repeating the first corner.
        /// </summary>
        private void DrawAreaLight()
        {
            Vector3 pos = m_AreaLight.transform.position;
            Vector3 forwardPos = pos + m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 0, 1))
                .normalized * 0.5f;
            Vector3 dirPoint = m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized *
                               0.5f * m_AreaSize.x;
            Vector3 dirV = m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 1, 0)).normalized *
                           0.5f * m_AreaSize.y;
            Vector3 dup = pos - dirPoint + dirV;
            Vector3 rup = pos + dirPoint + dirV;
            Vector3 rdw = pos + dirPoint - dirV;
            Vector3 ldw = pos - dirPoint - dirV;

            Color32 light_color = m_AreaLight.color;
            // Unselected lights draw with alpha 60 of 255; a selected light uses its own colour,
            // including that colour's alpha.
            Color32 line_color = new Color32(light_color.r, light_color.g, light_color.b, 60);
            if (IsSelected)
            {
                line_color = m_AreaLight.color;
            }

            GLDraw.DrawLine3D(pos, forwardPos, line_color);
            GLDraw.DrawLine3Ds(new Vector3[] { dup, rup, rdw, ldw, dup }, line_color);
        }

        /// <summary>
        /// Draws three circles whose radius is the light's range, each built from a different pair
        /// of the light's local axes with 360 segments. The camera's forward direction and 0.5 are
        /// passed on to GLDraw.DrawCircleWithDarkSide.
        /// </summary>
        private void DrawPointLight()
        {
            Vector3 pos = m_PointLight.transform.position;
            Vector3 dirPoint = m_PointLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized;
            Vector3 dirV = m_PointLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 1, 0)).normalized;
            Vector3 forwardPos =
                m_PointLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 0, 1)).normalized;

            Color32 light_color = m_PointLight.color;
            Color32 line_color = new Color32(light_color.r, light_color.g, light_color.b, 60);
            if (IsSelected)
            {
                line_color = m_PointLight.color;
            }

            GLDraw.DrawCircleWithDarkSide(pos, dirPoint, dirV, m_PointLight.range, 360, line_color, Camera.main.transform.forward, 0.5f);
            GLDraw.DrawCircleWithDarkSide(pos, dirV, forwardPos, m_PointLight.range, 360, line_color, Camera.main.transform.forward, 0.5f);
            GLDraw.DrawCircleWithDarkSide(pos, forwardPos, dirPoint, m_PointLight.range, 360, line_color, Camera.main.transform.forward, 0.5f);
        }

        /// <summary>
        /// Draws the spot cone as a circle at distance range along local Z, plus four lines from
        /// the light's position to that circle's edge.
        /// </summary>
        private void DrawSpotLight()
        {
            Vector3 pos = m_SpotLight.transform.position;
            Vector3 dirPoint = m_SpotLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized;
            Vector3 dirV = m_SpotLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 1, 0)).normalized;
            Vector3 forwardPos =
                m_SpotLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 0, 1)).normalized;

            // Converts half of Unity's full spot angle to radians. Example: angle 90 and range 2
            // give 45 degrees and tan 1, so the end circle has radius 2 and sits 2 units ahead.
            float spotAngle = (m_SpotLight.spotAngle * 0.5f * 2f * Mathf.PI) / 360;
            float radio = m_SpotLight.range * Mathf.Tan(spotAngle);
            Vector3 coneCenter = pos + forwardPos * m_SpotLight.range;
            Vector3 right = coneCenter + dirPoint * radio;
            Vector3 left = coneCenter - dirPoint * radio;
            Vector3 down = coneCenter - dirV * radio;
            Vector3 up = coneCenter + dirV * radio;

            Color32 light_color = m_SpotLight.color;
            Color32 line_color = new Color32(light_color.r, light_color.g, light_color.b, 60);
            if (IsSelected)
            {
                line_color = m_SpotLight.color;
            }

            GLDraw.DrawCircle3D(coneCenter, forwardPos, radio, 360, line_color);
            GLDraw.DrawLine3D(pos, right, line_color);
            GLDraw.DrawLine3D(pos, left, line_color);
            GLDraw.DrawLine3D(pos, down, line_color);
            GLDraw.DrawLine3D(pos, up, line_color);
        }

        /// <summary>
        /// Draws the wireframe for whichever per-type field is set, testing area, point and spot in
        /// that order; a light with none draws nothing. Nothing is drawn while the light object or
        /// its marker is inactive, so the global show-light switch applied in Tick also hides the
        /// wireframe.
        /// </summary>
        public void Render()
        {
            if (null == m_GameObject || !m_GameObject.activeSelf)
            {
                return;
            }

            if (null == m_objBall || !m_objBall.activeSelf)
            {
                return;
            }

            // Depth testing is forced on for the gizmo lines, and the previous state is restored
            // in finally so an exception while drawing cannot leave it changed for later drawing.
            bool zTextState = GLDraw.EnableZTest(true);
            try
            {
                if (m_AreaLight)
                {
                    DrawAreaLight();
                }
                else if (m_PointLight)
                {
                    DrawPointLight();
                }
                else if (m_SpotLight)
                {
                    DrawSpotLight();
                }
            }
            finally
            {
                GLDraw.EnableZTest(zTextState);
            }
        }

        /// <summary>
        /// Calls SetActive only when the marker's state differs from SpawnManager.GlobalShowLight,
        /// so an unchanged switch costs one comparison per tick.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            
            if(m_objBall != null && SpawnManager.GlobalShowLight != m_objBall.activeSelf)
            {
                m_objBall.SetActive(SpawnManager.GlobalShowLight);
            } 
        }

        #region SerializeOut
        /// <summary>
        /// Writes the renderer-export block under a "VrayParam" element. The plain settings are
        /// always written. The VrayShadows_* entries are written only when ShadowGenerator is 5,
        /// and readPritaDexParam reads them back under the same condition, so both sides must keep
        /// that test in step.
        /// </summary>
        private void writePritaDexParam(XmlDocument doc, XmlNode parent)
        {
            XmlNode pParam = doc.CreateNode(XmlNodeType.Element, "VrayParam", null);
            parent.AppendChild(pParam);
            XmlWrapper.CreateNode(doc, pParam, "Temperature", Temperature.ToString());
            XmlWrapper.CreateNode(doc, pParam, "ShadowBias", ShadowBias.ToString());
            XmlWrapper.CreateNode(doc, pParam, "Cutoff", Cutoff.ToString());
            XmlWrapper.CreateNode(doc, pParam, "Subdivs", Subdivs.ToString());
            XmlWrapper.CreateNode(doc, pParam, "Units", Units.ToString());
            XmlWrapper.CreateNode(doc, pParam, "ColorMode", ColorMode.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsCastShadows", IsCastShadows.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsDoubleSided", IsDoubleSided.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsInvisible", IsInvisible.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsNoDecay", IsNoDecay.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsSkylightPortal", IsSkylightPortal.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsStoreWithIrradianceMap", IsStoreWithIrradianceMap.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsAffectDiffuse", IsAffectDiffuse.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsAffectSpecular", IsAffectSpecular.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsAffectReflections", IsAffectReflections.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IntensityAt", IntensityAt.ToString());
            XmlWrapper.CreateNode(doc, pParam, "EmitLength", EmitLength.ToString());
            XmlWrapper.CreateNode(doc, pParam, "EmitWidth", EmitWidth.ToString());
            XmlWrapper.CreateNode(doc, pParam, "EmitRadius", EmitRadius.ToString());
            XmlWrapper.CreateNode(doc, pParam, "Contrast", Contrast.ToString());
            XmlWrapper.CreateNode(doc, pParam, "SoftenDiffuseEdge", SoftenDiffuseEdge.ToString());
            XmlWrapper.CreateNode(doc, pParam, "ShadowGenerator", ShadowGenerator.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IntensityType", IntensityType.ToString());
            XmlWrapper.CreateNode(doc, pParam, "EmitLightType", EmitLightType.ToString());
            XmlWrapper.CreateNode(doc, pParam, "IsAmbientOnly", IsAmbientOnly.ToString());
            if (5 == ShadowGenerator)
            {
                //vray params
                XmlWrapper.CreateNode(doc , pParam , "VrayShadows_TransparentShadows", VrayShadows_TransparentShadows.ToString());
                XmlWrapper.CreateNode(doc , pParam , "VrayShadows_Bias", VrayShadows_Bias.ToString());
                XmlWrapper.CreateNode(doc , pParam , "VrayShadows_AreaShadow", VrayShadows_AreaShadow.ToString());
                XmlWrapper.CreateNode(doc , pParam , "VrayShadows_AreaShadowType", VrayShadows_AreaShadowType.ToString());

                XmlWrapper.CreateNode(doc , pParam , "VrayShadows_USize", VrayShadows_USize.ToString());
                XmlWrapper.CreateNode(doc , pParam , "VrayShadows_VSize", VrayShadows_VSize.ToString());
                XmlWrapper.CreateNode(doc , pParam , "VrayShadows_WSize", VrayShadows_WSize.ToString());
                XmlWrapper.CreateNode(doc , pParam , "VrayShadows_Subdivs", VrayShadows_Subdivs.ToString());
            }

            // Each name becomes its own ExecludeName child, the shape that readPritaDexParam
            // selects with the path ExecludeNameList/ExecludeName.
            XmlNode pExcludeNameListParam = doc.CreateNode(XmlNodeType.Element, "ExecludeNameList", null);
            pParam.AppendChild(pExcludeNameListParam);
            for (int i = 0; i < m_ExecludeNameList.Count; i++)
            {
                XmlWrapper.CreateNode(doc, pExcludeNameListParam, "ExecludeName", m_ExecludeNameList[i].ToString());
            }
        }
        /// <summary>
        /// Writes this light's elements under parent. In order: the type as the integer of Unity's
        /// LightType, the owner room name or an empty string when no Room owns it, the drop-ceiling
        /// flag as 0 or 1, the spawn-info position and rotation, the colour, the unscaled
        /// brightness, then the geometry for the type. SerializeIn reads the same names back, apart
        /// from Type, owner, associatedIndex and InnerConeAngle, so renaming an element means
        /// changing both sides.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // The XML comment lists the integer codes of Unity's LightType for anyone reading the
            // saved file.
            XmlComment myComment = doc.CreateComment("灯光类型: 聚光灯(0), 平行光(1), 点光源(2), 面光源(3)");//注释节点
            parent.AppendChild(myComment);
            XmlWrapper.CreateNode(doc, parent, "Type", ((int)m_CurLight.type).ToString());
            XmlWrapper.CreateAttribute(doc, parent, "associatedIndex", AssociatedLightsIndex);
            var ownRoom = this.GetOwner<HouseManager.Room>();
            string ownSpaceName = (ownRoom != null) ? (ownRoom.GetName()) : "";
            XmlWrapper.CreateNode(doc, parent, "owner", ownSpaceName);
            int dropValue = 0;
            if (IsDropCelling)
            {
                dropValue = 1;
            }
            XmlWrapper.CreateNode(doc, parent, "isDropCelling", dropValue.ToString());
            XmlWrapper.CreateVector3Node(doc, parent, "Location", m_SpawnInfo.GetPosition());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", m_SpawnInfo.GetRotation());
            XmlWrapper.CreateColorNode(doc, parent, "Color", m_CurLight.color);
            XmlWrapper.CreateNode(doc, parent, "Brightness", GetIntensity().ToString());

            if (LightType.Point == m_CurLight.type || LightType.Spot == m_CurLight.type)
            {
                XmlWrapper.CreateNode(doc, parent, "Range", GetRange().ToString());
                if (LightType.Spot == m_CurLight.type)
                {
                    // InnerConeAngle is always written as 0; the Unity spot angle is saved as
                    // OuterConeAngle.
                    XmlWrapper.CreateNode(doc, parent, "InnerConeAngle", "0");
                    XmlWrapper.CreateNode(doc, parent, "OuterConeAngle", m_CurLight.spotAngle.ToString());
                   
                    XmlWrapper.CreateNode(doc, parent, "IESName", m_SpotLightIESFileName.ToString());
                }
            }
            else if (LightType.Area == m_CurLight.type)
            {
                XmlNode color = XmlWrapper.CreateSubNode(doc, parent, "Size");
                // The f3 format keeps three decimals, so 1.23456 is saved as 1.235.
                XmlWrapper.CreateNode(doc, color, "w", m_AreaSize.x.ToString("f3"));
                XmlWrapper.CreateNode(doc, color, "h", m_AreaSize.y.ToString("f3"));
            }

            // The export block is added only when the current floor's light mode is
            // Applied3dMaxVary; otherwise the saved light holds just the Unity-side settings.
            if(TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)             
            	writePritaDexParam(doc , parent);
        }
        #endregion SerializeOut

        #region SerializeIn

        /// <summary>
        /// Reads the VrayParam block back into the export settings and always returns true,
        /// including when the block is absent, in which case the current values stay. Numeric
        /// settings go straight into the backing fields through out parameters, without events.
        /// Byte flags pass through an int and then through their properties, so each one raises its
        /// event.
        /// </summary>
        private bool readPritaDexParam(XmlDocument doc, XmlNode parent)
        {
            XmlNode node = parent.SelectSingleNode("VrayParam");
            if (node != null)//判断node节点是否存在
            {
                XmlWrapper.GetFloat(node, "Temperature", out m_Temperature);
                XmlWrapper.GetFloat(node, "ShadowBias", out m_ShadowBias);
                XmlWrapper.GetFloat(node, "Cutoff", out m_Cutoff);
                XmlWrapper.GetInt(node, "Subdivs", out m_Subdivs);
                XmlWrapper.GetInt(node, "Units", out m_Units);
                XmlWrapper.GetInt(node, "ColorMode", out m_ColorMode);
                int valueInt;
                XmlWrapper.GetInt(node, "IsCastShadows", out valueInt);
                // In the default unchecked context the byte cast keeps only the low 8 bits, so a
                // stored 256 would become 0.
                IsCastShadows = (byte)valueInt;
                XmlWrapper.GetInt(node, "IsDoubleSided", out valueInt);
                IsDoubleSided = (byte)valueInt;
                XmlWrapper.GetInt(node, "IsInvisible", out valueInt);
                IsInvisible = (byte)valueInt;
                XmlWrapper.GetInt(node, "IsNoDecay", out valueInt);
                IsNoDecay = (byte)valueInt;
                XmlWrapper.GetInt(node, "IsSkylightPortal", out valueInt);
                IsSkylightPortal = (byte)valueInt;
                XmlWrapper.GetInt(node, "IsStoreWithIrradianceMap", out valueInt);
                IsStoreWithIrradianceMap = (byte)valueInt;
                XmlWrapper.GetInt(node, "IsAffectDiffuse", out valueInt);
                IsAffectDiffuse = (byte)valueInt;
                XmlWrapper.GetInt(node, "IsAffectSpecular", out valueInt);
                IsAffectSpecular = (byte)valueInt;
                XmlWrapper.GetInt(node, "IsAffectReflections", out valueInt);
                IsAffectReflections = (byte)valueInt;
                XmlWrapper.GetFloat(node, "IntensityAt", out m_IntensityAt);
                XmlWrapper.GetFloat(node, "EmitLength", out m_EmitLength);
                XmlWrapper.GetFloat(node, "EmitWidth", out m_EmitWidth);
                XmlWrapper.GetFloat(node, "EmitRadius", out m_EmitRadius);
                XmlWrapper.GetFloat(node, "Contrast", out m_Contrast);
                XmlWrapper.GetFloat(node, "SoftenDiffuseEdge", out m_SoftenDiffuseEdge);
                XmlWrapper.GetInt(node, "ShadowGenerator", out m_ShadowGenerator);
                XmlWrapper.GetInt(node, "IntensityType", out m_IntensityType);
                XmlWrapper.GetInt(node, "EmitLightType", out m_EmitLightType);

                // Tested against the ShadowGenerator just read, matching the writer. Each
                // VrayShadows_* value is applied only when XmlWrapper reports that it read the
                // element, so missing entries keep their current values.
                if (5 == ShadowGenerator)
                {
                    byte uTransparentShadows;
                    if (XmlWrapper.GetByte(node , "VrayShadows_TransparentShadows" , out uTransparentShadows))
                    {
                        VrayShadows_TransparentShadows = uTransparentShadows;
                    }
                    float fBias;
                    if (XmlWrapper.GetFloat(node , "VrayShadows_Bias" , out fBias))
                    {
                        VrayShadows_Bias = fBias;
                    }

                    byte uAreaShadow;
                    if (XmlWrapper.GetByte(node , "VrayShadows_AreaShadow" , out uAreaShadow))
                    {
                        VrayShadows_AreaShadow = uAreaShadow;
                    }

                    int iAreaShadowType;
                    if (XmlWrapper.GetInt(node , "VrayShadows_AreaShadowType" , out iAreaShadowType))
                    {
                        VrayShadows_AreaShadowType = iAreaShadowType;
                    }

                    float fUSize;
                    if (XmlWrapper.GetFloat(node , "VrayShadows_USize" , out fUSize))
                    {
                        VrayShadows_USize = fUSize;
                    }

                    float fVSize;
                    if (XmlWrapper.GetFloat(node , "VrayShadows_VSize" , out fVSize))
                    {
                        VrayShadows_VSize = fVSize;
                    }

                    float fWSize;
                    if (XmlWrapper.GetFloat(node , "VrayShadows_WSize" , out fWSize))
                    {
                        VrayShadows_WSize = fWSize;
                    }

                    int iSubdivs;
                    if (XmlWrapper.GetInt(node , "VrayShadows_Subdivs" , out iSubdivs))
                    {
                        VrayShadows_Subdivs = iSubdivs;
                    }
                }

                XmlWrapper.GetInt(node, "IsAmbientOnly", out valueInt);
                IsAmbientOnly = (byte)valueInt;
                // Names are appended to the existing list, so reading twice into the same light
                // would add every name twice.
                var ChildNodeList2 = node.SelectNodes("ExecludeNameList/ExecludeName");
                foreach (XmlNode ResultNode in ChildNodeList2)
                {
                    string easyName = ResultNode.InnerText;
                    m_ExecludeNameList.Add(easyName);
                }
            }
            return true;
        }
        /// <summary>
        /// Restores a light saved by SerializeOut. It needs the LightInfo user data, the Unity
        /// light and the game object, which OnInstantiated provides; if any is missing, the object
        /// deletes itself and false is returned. The light type is not read from the XML: the
        /// existing Unity light's type decides which elements are read.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            var spot = m_SpawnInfo.GetUserData() as LightInfo;

            if (null == spot || null == m_CurLight || null == m_GameObject)
            {
                DeleteMe();
                return false;
            }

            int isDropCelling = 0;
            if (XmlWrapper.GetInt(parent, "isDropCelling", out isDropCelling))
            {
                if (isDropCelling == 1)
                {
                    IsDropCelling = true;
                }
            }
            // Position and rotation go both to the spawn info, which SerializeOut saves, and to
            // the transform, which places the light now.
            Vector3 vLoc = Vector3.zero;
            XmlWrapper.GetVector3(parent, "Location", out vLoc);
            m_SpawnInfo.SetPosition(vLoc);

            Quaternion qOrientation = Quaternion.identity;
            XmlWrapper.GetRotation(parent, "Rotation", out qOrientation);
            m_SpawnInfo.SetRotation(qOrientation);

            m_GameObject.transform.position = vLoc;
            m_GameObject.transform.localRotation = qOrientation;

            Color32 color;
            XmlWrapper.GetColor(parent, "Color", out color);
            // Colour is set directly, so no LightColor event is raised, whereas brightness goes
            // through SetIntensity so the per-type Unity factor is applied again.
            m_CurLight.color = color;

            float tf;
            XmlWrapper.GetFloat(parent, "Brightness", out tf);
            SetIntensity(tf);
            
            if (LightType.Point == m_CurLight.type || LightType.Spot == m_CurLight.type)
            {
                float radius;
                XmlWrapper.GetFloat(parent, "Range", out radius);
                // Range is written to the Unity light directly, so no LightRange event is raised
                // here.
                m_CurLight.range = radius;
                if (LightType.Spot == m_CurLight.type)
                {
                    float coverage;
                    XmlWrapper.GetFloat(parent, "OuterConeAngle", out coverage);
                    m_CurLight.spotAngle = coverage;
                   
                    string nameOfIES = XmlWrapper.GetNodeValue(parent, "IESName");
                    if (!string.IsNullOrEmpty(nameOfIES))
                    {
                        m_SpotLightIESFileName = nameOfIES;
                    }
                }
            }
            else if (LightType.Area == m_CurLight.type)
            {
                XmlNode node = parent.SelectSingleNode("Size");
                XmlWrapper.GetFloat(node, "w", out m_AreaSize.x);
                XmlWrapper.GetFloat(node, "h", out m_AreaSize.y);

                // A saved size of zero on both axes makes the object delete itself; reading still
                // continues and true is returned.
                if (0 == m_AreaSize.x && 0 == m_AreaSize.y)
                {
                    DeleteMe();
                }
            }

            // The export block is read whenever it is present, regardless of the floor light mode
            // that controls writing.
            readPritaDexParam(doc, parent);
            return true;
        }
        #endregion SerializeIn

        #region 光照UI绘制接口
        /// <summary>
        /// Returns the corners in the order left-down, left-up, right-up, right-down around the
        /// rectangle. ChangeAreaLight handle indices 0 to 3 and GetAreaLightCtrlPoints follow this
        /// order. Callable only on area lights, since it reads m_AreaLight.
        /// </summary>
        public Vector3[] GetAreaLightPoints()
        {
            Vector3 pos = m_AreaLight.transform.position;
            Vector3 dirPoint = m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized *
                               0.5f * m_AreaSize.x;
            Vector3 dirV = m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 1, 0)).normalized *
                           0.5f * m_AreaSize.y;

            Vector3 ldw = pos - dirPoint - dirV;
            Vector3 dup = pos - dirPoint + dirV;
            Vector3 rup = pos + dirPoint + dirV;
            Vector3 rdw = pos + dirPoint - dirV;

            return new Vector3[] { ldw, dup, rup, rdw };
        }

        /// <summary>
        /// Resizes an area light by dragging a handle. Indices 0 to 3 are the corners in
        /// GetAreaLightPoints order, and 4 to 7 are the left, up, right and down edges. The drag is
        /// turned into the light's local axes; its x changes the width and its y the height, with
        /// signs chosen so the dragged side follows the pointer. Any other index changes nothing.
        /// </summary>
        public void ChangeAreaLight(Vector3 currentPoint, Vector3 prePoint, int index, Vector3 ctrlPoint)
        {
            if (null == m_AreaLight)
            {
                MinoLix.Core.IO.StaticLogger.Error("AreaLight is null!!!!!!!");
                return;
            }
            var worldPoints = new List<Vector3>();
            // MultiplyVector ignores translation, but the difference of two points comes out the
            // same either way, so dir is the drag expressed in the light's local axes.
            var localCurrentPoint = m_AreaLight.transform.worldToLocalMatrix.MultiplyVector(currentPoint);
            var localPrePoint = m_AreaLight.transform.worldToLocalMatrix.MultiplyVector(prePoint);
            var dir = localCurrentPoint - localPrePoint;
            var dirPoint =
                m_AreaLight.transform.worldToLocalMatrix.MultiplyVector(ctrlPoint);

            var worldDir = m_AreaLight.transform.localToWorldMatrix.MultiplyVector(dir);

            Vector3 lightPos = GetPosition();
            float areaLightWidth = GetWidth();
            float areaLightHeight = GetHeight();

            Vector3 ldw = Vector3.zero;
            Quaternion rot = Quaternion.identity;

            switch (index)
            {
                //ldw
                case 0:
                    // Left-down corner: a drag to the left has negative x, so the width grows by
                    // its size, and the centre moves by half the drag so the right-up corner stays
                    // where it was.
                    SetPosition(lightPos + worldDir * 0.5f);
                    SetWidth(areaLightWidth - dir.x);
                    SetHeight(areaLightHeight - dir.y);
                    break;

                //dup
                case 1:
                    SetPosition(lightPos + worldDir * 0.5f);
                    SetWidth(areaLightWidth - dir.x);
                    SetHeight(areaLightHeight + dir.y);
                    break;

                //rup
                case 2:
                    // Example with a local drag of (0.4, 0.2): the width grows by 0.4 and the
                    // height by 0.2 while the centre moves by half, so this corner moves by the
                    // full drag and the left-down corner stays put.
                    SetPosition(lightPos + worldDir * 0.5f);
                    SetWidth(areaLightWidth + dir.x);
                    SetHeight(areaLightHeight + dir.y);
                    break;

                //rdw
                case 3:
                    SetPosition(lightPos + worldDir * 0.5f);
                    SetWidth(areaLightWidth + dir.x);
                    SetHeight(areaLightHeight - dir.y);
                    break;

                //left
                case 4:
                    //deal with x
                    ldw = CGMath.IsZeroFloat(m_AreaLight.transform.localEulerAngles.y) ? new Vector3(worldDir.x, 0, 0) * 0.5f :
                        new Vector3(worldDir.x, 0, worldDir.z) * 0.5f;
                    // Edge handles move the centre along world x only, or world z only for up and
                    // down, when the light's local Y rotation is zero; otherwise they move it
                    // along both world x and z. The world y part of the drag is dropped in every
                    // case.
                    SetPosition(lightPos + ldw);

                    // Left and right change only the width, and up and down change only the
                    // height.
                    SetWidth(areaLightWidth - dir.x);
                    break;

                //up
                case 5:
                    ldw = CGMath.IsZeroFloat(m_AreaLight.transform.localEulerAngles.y) ? new Vector3(0, 0, worldDir.z) * 0.5f :
                        new Vector3(worldDir.x, 0, worldDir.z) * 0.5f;
                    SetPosition(lightPos + ldw);

                    SetHeight(areaLightHeight + dir.y);
                    break;

                //right
                case 6:
                    ldw = CGMath.IsZeroFloat(m_AreaLight.transform.localEulerAngles.y) ? new Vector3(worldDir.x, 0, 0) * 0.5f :
                        new Vector3(worldDir.x, 0, worldDir.z) * 0.5f;
                    SetPosition(lightPos + ldw);

                    SetWidth(areaLightWidth + dir.x);
                    break;

                //down
                case 7:
                    ldw = CGMath.IsZeroFloat(m_AreaLight.transform.localEulerAngles.y) ? new Vector3(0, 0, worldDir.z) * 0.5f :
                        new Vector3(worldDir.x, 0, worldDir.z) * 0.5f;
                    SetPosition(lightPos + ldw);

                    SetHeight(areaLightHeight - dir.y);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Builds one small square grab handle for each corner, 0.05 units on a side, lying outside
        /// the rectangle along the two edges that meet there. Each square lists the corner, then
        /// the point along the first direction, then the diagonal, then the point along the second
        /// direction, so its points run around the square. The outer list follows the
        /// GetAreaLightPoints corner order. A zero width or height normalises an edge direction to
        /// the zero vector and collapses the square to a line.
        /// </summary>
        public List<List<Vector3>> GetAreaLightCtrlPoints()
        {
            var ret = new List<List<Vector3>>();
            Vector3[] points = this.GetAreaLightPoints();
            float offset = 0.05f;
            //ldw
            Vector3 leftDir = (points[0] - points[1]).normalized;
            Vector3 downDir = (points[0] - points[3]).normalized;
            //dup
            Vector3 dLeftDir = (points[1] - points[0]).normalized;
            Vector3 dUpDir = (points[1] - points[2]).normalized;
            //rup
            Vector3 rRightDir = (points[2] - points[1]).normalized;
            Vector3 rUpDir = (points[2] - points[3]).normalized;
            //rdw
            Vector3 RRightDir = (points[3] - points[2]).normalized;
            Vector3 rDownDir = (points[3] - points[0]).normalized;

            var ldwctrl = new List<Vector3>();
            var ldwP1 = points[0];
            var ldwP2 = points[0] + (leftDir * offset);
            var ldwP3 = points[0] + (downDir * offset);
            var ldwP4 = ldwP2 + (downDir * offset);
            ldwctrl.Add(ldwP1);
            ldwctrl.Add(ldwP2);
            ldwctrl.Add(ldwP4);
            ldwctrl.Add(ldwP3);

            var dupctrl = new List<Vector3>();
            var dupP1 = points[1];
            var dupP2 = points[1] + (dLeftDir * offset);
            var dupP3 = points[1] + (dUpDir * offset);
            var dupP4 = dupP2 + (dUpDir * offset);
            dupctrl.Add(dupP1);
            dupctrl.Add(dupP2);
            dupctrl.Add(dupP4);
            dupctrl.Add(dupP3);

            var rupctrl = new List<Vector3>();
            var rupP1 = points[2];
            var rupP2 = points[2] + (rRightDir * offset);
            var rupP3 = points[2] + (rUpDir * offset);
            var rupP4 = rupP2 + (rUpDir * offset);
            rupctrl.Add(rupP1);
            rupctrl.Add(rupP2);
            rupctrl.Add(rupP4);
            rupctrl.Add(rupP3);

            var rdwctrl = new List<Vector3>();
            var rdwP1 = points[3];
            var rdwP2 = points[3] + (RRightDir * offset);
            var rdwP3 = points[3] + (rDownDir * offset);
            var rdwP4 = rdwP2 + (rDownDir * offset);
            rdwctrl.Add(rdwP1);
            rdwctrl.Add(rdwP2);
            rdwctrl.Add(rdwP4);
            rdwctrl.Add(rdwP3);

            ret.Add(ldwctrl);
            ret.Add(dupctrl);
            ret.Add(rupctrl);
            ret.Add(rdwctrl);

            return ret;
        }

        /// <summary>
        /// Same corners and order as GetAreaLightPoints, each flattened to 2D through
        /// CGMath.Vector3ToVector2.
        /// </summary>
        public Vector2[] GetAreaLightVector2s()
        {
            Vector3 pos = m_AreaLight.transform.position;
            Vector3 dirPoint = m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized *
                               0.5f * m_AreaSize.x;
            Vector3 dirV = m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 1, 0)).normalized *
                           0.5f * m_AreaSize.y;
            Vector2 ldw = CGMath.Vector3ToVector2(pos - dirPoint - dirV);
            Vector2 dup = CGMath.Vector3ToVector2(pos - dirPoint + dirV);
            Vector2 rup = CGMath.Vector3ToVector2(pos + dirPoint + dirV);
            Vector2 rdw = CGMath.Vector3ToVector2(pos + dirPoint - dirV);          
            
            return new Vector2[] {ldw, dup, rup, rdw };
        }
        /// <summary>
        /// Returns a fixed 3 for every light, whatever its type or settings.
        /// </summary>
        public float GetSoftShadowAngle()
        {
            return 3.0f;
        }

        /// <summary>
        /// Fixed sizes chosen through the per-type fields: 3 for point, 2 for spot, and 0 for
        /// everything else.
        /// </summary>
        public float GetSphereSize()
        {
            if (m_PointLight != null)
            {
                return 3.0f;
            }

            if (m_SpotLight != null)
            {
                return 2.0f;
            }

            return 0.0f;
        }

        /// <summary>
        /// The point 0.5 units ahead of the area light along its local Z, which is the tip of the
        /// line DrawAreaLight draws, flattened to 2D. Reads m_AreaLight, so it works for area
        /// lights only.
        /// </summary>
        public Vector2 GetLightForward()
        {
            Vector3 pos = m_AreaLight.transform.position;
            Vector3 forwardPos = pos + m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(0, 0, 1))
                .normalized * 0.5f;

            return CGMath.Vector3ToVector2(forwardPos);
        }
        /// <summary>
        /// Fixed offsets of 30 in the order up, down, left, right, built into a new list each call
        /// and independent of the light's state.
        /// </summary>
        public List<Vector2> GetSpotLightAreaPoints()
        {
            var pos = new List<Vector2>();

            Vector2 up = new Vector2(0.0f, 30.0f);
            Vector2 down = new Vector2(0.0f, -30.0f);
            Vector2 left = new Vector2(-30.0f, 0.0f);
            Vector2 right = new Vector2(30.0f, 0.0f);

            pos.Add(up);
            pos.Add(down);
            pos.Add(left);
            pos.Add(right);

            return pos;
        }

        /// <summary>
        /// A square of side 0.4 around the light position in the world XZ plane, listed down-left,
        /// up-left, up-right, down-right, the same winding as the area-light corners. Up and down
        /// here mean world forward and back.
        /// </summary>
        public List<Vector3> GetSpotLightArea3DPoints()
        {
            var pos = new List<Vector3>();

            Vector3 up = Vector3.forward * 0.2f;
            Vector3 down = Vector3.back * 0.2f;
            Vector3 left = Vector3.left * 0.2f;
            Vector3 right = Vector3.right * 0.2f;

            pos.Add(GetPosition() + down + left);
            pos.Add(GetPosition() + up + left);
            pos.Add(GetPosition() + up + right);
            pos.Add(GetPosition() + down + right);

            return pos;
        }

        /// <summary>
        /// Returns the field itself, so any change the caller makes to the list shows up in this
        /// light.
        /// </summary>
        public List<Vector2> GetGetQuad2DPoints()
        {
            return m_lstQuad2DSize;
        }

        /// <summary>
        /// Offsets of 20 in the order up, down, left, right, built into a new list each call.
        /// </summary>
        public List<Vector2> GetHandleSize()
        {
            Vector2 up = new Vector2(0.0f, 20.0f);
            Vector2 down = new Vector2(0.0f, -20.0f);
            Vector2 left = new Vector2(-20.0f, 0.0f);
            Vector2 right = new Vector2(20.0f, 0.0f);
            
            var lstPoints = new List<Vector2>();
            lstPoints.Add(up);
            lstPoints.Add(down);
            lstPoints.Add(left);
            lstPoints.Add(right);

            return lstPoints;
        }

        /// <summary>
        /// The handle sits 0.5 along the light's local X axis from its position for spot and area
        /// lights, and other types get the zero vector. The type is taken from LightInfo, and the
        /// matching per-type field must be set.
        /// </summary>
        public Vector3 GetHandle3DPos()
        {
            Vector3 result = Vector3.zero;
            LightType eType = (GetSpawnInfo().GetUserData() as LightInfo).m_eLigthType;
            switch (eType)
            {
                case LightType.Spot:
                    result = GetPosition() + m_SpotLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized * 0.5f;
                    break;
                case LightType.Area:
                    result = GetPosition() + m_AreaLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized * 0.5f;
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Packs the editable size into the three gizmo axes: area gives (width, height, 1), spot
        /// puts the range on z only, and point repeats the range on all three. Directional and
        /// other types give zero. SetScaleForAxis reads the same slots back.
        /// </summary>
        public Vector3 GetScaleForAxis()
        {
            Vector3 vResult = Vector3.zero;
            LightType eType = (GetSpawnInfo().GetUserData() as LightInfo).m_eLigthType;
            switch (eType)
            {
                case LightType.Area:
                    vResult = new Vector3(GetWidth(), GetHeight(), 1);
                    break;
                case LightType.Spot:
                    vResult = new Vector3(1, 1, GetRange());
                    break;
                case LightType.Point:
                    vResult = new Vector3(GetRange(), GetRange(), GetRange());
                    break;
                case LightType.Directional:
                    break;
                default:
                    break;
            }
            return vResult;
        }

        /// <summary>
        /// Writes gizmo values back in the layout GetScaleForAxis produces. Area ignores z and spot
        /// uses only z, while point takes the axis of the hovered handle and ignores the other two.
        /// Example: a point light dragged on Y with scale (4, 6, 4) gets range 6.
        /// </summary>
        public void SetScaleForAxis(Vector3 scale, Axis3D.EHoverType eType)
        {
            LightType type = (GetSpawnInfo().GetUserData() as LightInfo).m_eLigthType;
            switch (type)
            {
                case LightType.Area:
                    SetWidth(scale.x);
                    SetHeight(scale.y);
                    break;
                case LightType.Spot:
                    SetRange(scale.z);
                    break;
                case LightType.Point:
                    switch (eType)
                    {
                        case Axis3D.EHoverType.X:
                            SetRange(scale.x);
                            break;
                        case Axis3D.EHoverType.Y:
                            SetRange(scale.y);
                            break;
                        case Axis3D.EHoverType.Z:
                            SetRange(scale.z);
                            break;
                        default:
                            break;
                    }
                    break;
                case LightType.Directional:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 0.2 along the spot light's local X axis from its position; requires the spot field to be
        /// set.
        /// </summary>
        public Vector3 GetSpotLightRadius()
        {
            return GetPosition() + m_SpotLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized * 0.2f;
        }

        /// <summary>
        /// 0.2 along the point light's local X axis from its position; requires the point field to
        /// be set.
        /// </summary>
        public Vector3 GetPointLightRadius()
        {
            return GetPosition() + m_PointLight.transform.localToWorldMatrix.MultiplyVector(new Vector3(1, 0, 0)).normalized * 0.2f;
        }
#endregion 光照UI绘制接口
        #region ILightWrapper

        /// <summary>
        /// The ILightWrapper getters return the current property values, so they reflect loaded and
        /// edited settings alike.
        /// </summary>
        public int GetColorMode()
        {
            return ColorMode;
        }

        public float GetContrast()
        {
            return Contrast;
        }

        public float GetCutoff()
        {
            return Cutoff;
        }

        public float GetEmitLength()
        {
            return EmitLength;
        }

        public int GetEmitLightType()
        {
            return EmitLightType;
        }

        public float GetEmitRadius()
        {
            return EmitRadius;
        }

        public float GetEmitWidth()
        {
            return EmitWidth;
        }

        public float GetIntensityAt()
        {
            return IntensityAt;
        }

        public int GetIntensityType()
        {
            return IntensityType;
        }

        public byte GetIsAffectDiffuse()
        {
            return IsAffectDiffuse;
        }

        public byte GetIsAffectReflections()
        {
            return IsAffectReflections;
        }

        public byte GetIsAffectSpecular()
        {
            return IsAffectSpecular;
        }

        public byte GetIsAmbientOnly()
        {
            return IsAmbientOnly;
        }

        public byte GetIsCastShadows()
        {
            return IsCastShadows;
        }

        public byte GetIsDoubleSided()
        {
            return IsDoubleSided;
        }

        public byte GetIsInvisible()
        {
            return IsInvisible;
        }

        public byte GetIsNoDecay()
        {
            return IsNoDecay;
        }

        public byte GetIsSkylightPortal()
        {
            return IsSkylightPortal;
        }

        public byte GetIsStoreWithIrradianceMap()
        {
            return IsStoreWithIrradianceMap;
        }

        public float GetShadowBias()
        {
            return ShadowBias;
        }

        public int GetShadowGenerator()
        {
            return ShadowGenerator;
        }

        public float GetSoftenDiffuseEdge()
        {
            return SoftenDiffuseEdge;
        }

        public int GetSubdivs()
        {
            return Subdivs;
        }

        public float GetTemperature()
        {
            return Temperature;
        }

        public int GetUnits()
        {
            return Units;
        }

        /// <summary>
        /// Fixed 0 for every light; fall-off, hotspot and cone shape are not stored by this class.
        /// </summary>
        public float GetFallOff()
        {
            return 0;
        }

        public float GetHotspot()
        {
            return 0;
        }

        public int GetConeShape()
        {
            return 0;
        }

        /// <summary>
        /// ToArray returns a copy, so callers cannot change the stored index list through the
        /// result.
        /// </summary>
        public int[] GetExcludeList()
        {
            return ExecludeIndexList.ToArray();
        }

        /// <summary>
        /// Keeps the caller's list object itself, so later changes the caller makes to that list
        /// alter this light's exclusions without raising any event.
        /// </summary>
        public void SetExcludeList(List<int> IndexList)
        {
            ExecludeIndexList = IndexList;
            Notify(new LightExecludeIndexList());
        }

        /// <summary>
        /// The setter replaces the list object and raises the event. Adding to the list through the
        /// getter, as CopyLights does, raises nothing.
        /// </summary>
        public List<string> ExecludeNameList
        {
            get { return m_ExecludeNameList; }
            set { m_ExecludeNameList = value; Notify(new LightExecludeNameList()); }
        }

        #region vray shadows


        /// <summary>
        /// Every VrayShadows_* setter raises the same LightVrayShadowsParams event, so listeners
        /// cannot tell from the event type which value changed. Each Get method simply returns its
        /// property.
        /// </summary>
        public byte VrayShadows_TransparentShadows
        {
            get { return m_VrayShadows_TransparentShadows; }
            set { m_VrayShadows_TransparentShadows = value; Notify(new LightVrayShadowsParams()); }
        }
        public byte GetVrayShadows_TransparentShadows()
        {
            return VrayShadows_TransparentShadows;
        }

        public float VrayShadows_Bias
        {
            get { return m_VrayShadows_Bias; }
            set { m_VrayShadows_Bias = value; Notify(new LightVrayShadowsParams()); }
        }
        public float GetVrayShadows_Bias()
        {
            return VrayShadows_Bias;
        }

        public byte VrayShadows_AreaShadow
        {
            get { return m_VrayShadows_AreaShadow; }
            set { m_VrayShadows_AreaShadow = value; Notify(new LightVrayShadowsParams()); }
        }
        public byte GetVrayShadows_AreaShadow()
        {
            return VrayShadows_AreaShadow;
        }

        public int VrayShadows_AreaShadowType
        {
            get { return m_VrayShadows_AreaShadowType; }
            set { m_VrayShadows_AreaShadowType = value; Notify(new LightVrayShadowsParams()); }
        }
        public int GetVrayShadows_AreaShadowType()
        {
            return VrayShadows_AreaShadowType;
        }

        public float VrayShadows_USize
        {
            get { return m_VrayShadows_USize; }
            set { m_VrayShadows_USize = value; Notify(new LightVrayShadowsParams()); }
        }
        public float GetVrayShadows_USize()
        {
            return VrayShadows_USize;
        }

        public float VrayShadows_VSize
        {
            get { return m_VrayShadows_VSize; }
            set { m_VrayShadows_VSize = value; Notify(new LightVrayShadowsParams()); }
        }
        public float GetVrayShadows_VSize()
        {
            return VrayShadows_VSize;
        }

        public float VrayShadows_WSize
        {
            get { return m_VrayShadows_WSize; }
            set { m_VrayShadows_WSize = value; Notify(new LightVrayShadowsParams()); }
        }
        public float GetVrayShadows_WSize()
        {
            return VrayShadows_WSize;
        }

        public int VrayShadows_Subdivs
        {
            get { return m_VrayShadows_Subdivs; }
            set { m_VrayShadows_Subdivs = value; Notify(new LightVrayShadowsParams()); }
        }
        public int GetVrayShadows_Subdivs()
        {
            return VrayShadows_Subdivs;
        }
        #endregion
        #endregion
    }
}
