/*
 * Keeps a child GameObject in step with one native brush inside its parent's native model and
 * tells that model when the brush changes. In Start the brush takes the parent BaseModel's native
 * handle as parentData and registers that model as its observer. It then creates a shape builder,
 * which sets up a native brush in innerData. On every Update it either recreates the builder if
 * its type changed, or polls cached transform and type values plus the builder's dirty flag,
 * pushes changes to the native side and sends BrushUpdated. Native calls are skipped while
 * parentData is zero, so a brush without a BaseModel parent stays inert. Polygon and Vertex are
 * serializable records of a face's points, texture coordinates and plane.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix;

namespace alteNex.selroRex
{
    /// <summary>
    /// Marker events that carry no data; the parent model's OnNotify marks itself dirty on either
    /// one.
    /// </summary>
    internal class BrushUpdated : ObservedEvent
    {
    }
    internal class BrushDeleted : ObservedEvent
    {
    }

    [Serializable]
    public struct Vertex
    {
        /// <summary>
        /// inUV is a Vector3, but only its x and y survive the conversion to the Vector2 uv field.
        /// </summary>
        public Vertex(Vector3 vert, Vector3 inUV)
        {
            this.point = vert;
            this.uv = inUV;
        }

        public Vector3 point;
        public Vector2 uv;
    }

    [Serializable]
    public class Polygon
    {
        [SerializeField]
        int m_PolyFlag;
        [SerializeField]
        int m_MaterialId;
        [SerializeField]
        string m_MaterialName;
        [SerializeField]
        string m_ItemName;
        [SerializeField]
        TexcoordMeatureType m_TexcoordMeatureType;
        [SerializeField]
        Vertex[] m_Vertices;
        [SerializeField]
        Plane m_Plane;

        public int PolyFlag
        {
            get
            {
                return m_PolyFlag;
            }
        }
        public int MaterialId
        {
            get
            {
                return m_MaterialId;
            }
        }

        public string MaterialName
        {
            get
            {
                return m_MaterialName;
            }
        }

        public string ItemName
        {
            get
            {
                return m_ItemName;
            }
        }
        public TexcoordMeatureType MeatureType
        {
            get
            {
                return m_TexcoordMeatureType;
            }
        }
        /// <summary>
        /// Returns a fresh copy on each call, so edits to the list do not reach the serialized
        /// array.
        /// </summary>
        public List<Vertex> Vertices
        {
            get
            {
                return new List<Vertex>(m_Vertices);
            }
        }

        public Plane Plane
        {
            get
            {
                return m_Plane;
            }
        }

        public Polygon(Vector3[] vertices, Vector3 normal, Vector2[] uvs, int polygonFlag, TexcoordMeatureType eType, string itemName = "")
        {
            // Vertices are kept only when both arrays are present, non-empty and of equal length;
            // otherwise the polygon gets no vertices and a default plane. Example: three points
            // with two uvs yield an empty polygon.
            if (vertices != null && vertices.Length > 0
                && uvs != null && uvs.Length == vertices.Length)
            {
                List<Vertex> vertexList = new List<Vertex>(vertices.Length);
                for (int i = 0; i < vertices.Length; ++i)
                {
                    vertexList.Add(new Vertex(vertices[i], uvs[i]));
                }
                this.m_Vertices = vertexList.ToArray();
                // The plane is anchored at the first vertex and uses the given normal.
                this.m_Plane = new Plane(normal, this.m_Vertices[0].point);
            }
            else
            {
                this.m_Vertices = new Vertex[0];
                this.m_Plane = new Plane();
            }
            this.m_PolyFlag = polygonFlag;
            this.m_TexcoordMeatureType = eType;
            this.m_ItemName = itemName;
        }
    }

    [ExecuteInEditMode]
    public class Brush : MonoSingleObserved
    {
        #region unityMethod
        void Awake()
        {
            Init();
        }
        protected virtual void Init()
        {
        }
        /// <summary>
        /// PostInit must run before Build, because Build does nothing until PostInit has set
        /// parentData.
        /// </summary>
        void Start()
        {
            PostInit();
            Build();
        }
        #endregion unityMethod

        void PostInit()
        {
            // parentData stays zero unless the direct parent has a BaseModel. Registering that
            // model as an observer is what routes Notify events to its OnNotify.
            parentData = IntPtr.Zero;
            if (transform.parent != null)
            {
                var modelData = transform.parent.GetComponent<BaseModel>();
                if (modelData != null)
                {
                    parentData = modelData.innerData;
                    AddObserver(modelData);
                }
            }
        }
        void OnDestroy()
        {
            // Releases the native brush against its model and tells the model that it must
            // rebuild.
            if (isValid)
            {
                BSPStatic.BrushOnDestroy(parentData, innerData);
                Notify(new BrushDeleted());
            }
        }
        /// <summary>
        /// Unity calls OnEnable before Start, so on first activation this does nothing unless the
        /// parent model has already set parentData.
        /// </summary>
        void OnEnable()
        {
            if (isValid)
            {
                BSPStatic.BrushEnable(innerData, true);
                Notify(new BrushUpdated());
            }
        }
        void OnDisable()
        {
            if (isValid)
            {
                BSPStatic.BrushEnable(innerData, false);
                Notify(new BrushUpdated());
            }
        }

        void OnEditorUpdate()
        {
            if (!isValid)
                return;
            // A builder type changed in the inspector discards the old native brush and creates a
            // new one rather than updating the existing one.
            if (builderType != m_Builder.builderType)
            {
                CreateBuilder();
            }
            else
            {
                bool bDirty = false;

                for (int i = 0; i < cachedDatas.Count; ++i)
                {
                    // Using |= rather than a short-circuiting test makes every cached value run
                    // Test, so each changed value is pushed to the native brush in the same frame.
                    bDirty |= !cachedDatas[i].Test();
                }

                // Builder settings are pushed through ApplyData, and a single BrushUpdated covers
                // all changes found this frame.
                if (m_Builder.isDirty)
                {
                    UpdateBuilder();
                    bDirty = true;
                }

                if (bDirty)
                {
                    Notify(new BrushUpdated());
                }
            }
        }

        void Update()
        {
            if (!Application.isPlaying && !Application.isEditor)
                return;
            OnEditorUpdate();
        }

        /// <summary>
        /// Any previous native brush is freed first, and innerData is reset to zero.
        /// </summary>
        void CreateBuilder()
        {
            // ClearBuilderData releases the old native brush, so innerData is zero here. If
            // builderType matches no case, m_Builder stays null and nothing below runs.
            ClearBuilderData();
            switch (builderType)
            {
                case BuilderType.Cube:
                    m_Builder = new CubeBuilder();
                    break;
                case BuilderType.PolygonalVolume:
                    m_Builder = new PolygonalVolumeBuilder();
                    break;
                case BuilderType.Cone:
                    m_Builder = new ConeBuilder();
                    break;
                case BuilderType.Cylinder:
                    m_Builder = new CylinderBuilder();
                    break;
                case BuilderType.Sphere:
                    m_Builder = new SphereBuilder();
                    break;
                case BuilderType.LinearStair:
                    m_Builder = new LinearStairBuilder();
                    break;
                case BuilderType.SpiralStair:
                    m_Builder = new SpiralStairBuilder();
                    break;
                case BuilderType.CurvedStair:
                    m_Builder = new CurvedStairBuilder();
                    break;
                case BuilderType.LTypeStair:
                    m_Builder = new LTypeStairBuilder();
                    break;
                case BuilderType.UTypeStair:
                    m_Builder = new UTypeStairBuilder();
                    break;
                case BuilderType.U3TypeStair:
                    m_Builder = new U3TypeStairBuilder();
                    break;
            }
            if (m_Builder != null)
            {
                // When OnBuilderCreated returns true, a native brush is created with the last flag
                // false (unless the override assigned innerData), the stored polygons are dropped,
                // and the builder applies its data. If ApplyData fails, the brush is disabled
                // rather than removed.
                if (OnBuilderCreated())
                {
                    if (innerData == IntPtr.Zero)
                        innerData = BSPStatic.BrushCreate(parentData, transform.GetSiblingIndex(), (int)builderType, (int)brushType, gameObject.name, false);

                    m_Polys.Clear();

                    if (!m_Builder.ApplyData(parentData, innerData))
                        BSPStatic.BrushEnable(innerData, false);
                }
                else
                {
                    // In the default path the builder initialises its data first, and the native
                    // brush is then created with the last flag true.
                    m_Builder.InitData(parentData);
                    innerData = BSPStatic.BrushCreate(parentData, transform.GetSiblingIndex(), (int)builderType, (int)brushType, gameObject.name, true);
                }
                // Afterwards the material flag is pushed, the model is marked dirty, and the
                // cached values are registered again so that later polling starts from the current
                // state.
                UpdateMatBrokenSurf();
                Notify(new BrushUpdated());
                RegisterCached();
                m_Builder.RegisterCached();
            }
        }

        protected void ClearBuilderData()
        {
            BSPStatic.BrushOnDestroy(parentData, innerData);
            innerData = IntPtr.Zero;
            m_Builder = null;
            m_Polys.Clear();
        }
        /// <summary>
        /// Returns null when the current builder is absent or is of another type.
        /// </summary>
        public T GetBuilder<T>() where T : Builder, new()
        {
            return m_Builder as T;
        }

        protected virtual bool OnBuilderCreated()
        {
            return false;
        }

        void UpdateBuilder()
        {
            m_Builder.ApplyData(parentData, innerData);
        }

        void RegisterCached()
        {
            cachedDatas.Clear();
            // Four values are watched: brush type, local scale, world rotation and world position.
            // Each CachedData pushes its current value when it is constructed, so this call also
            // syncs the native brush. Clearing first keeps repeated builds from stacking
            // duplicates.
            cachedDatas.Add(new CachedData<BrushType>(() => { return brushType; }, type => { BSPStatic.BrushSetType(innerData, (int)type); }, (left, right) => { return left == right; }));
            cachedDatas.Add(new CachedData<Vector3>(() => { return transform.localScale; }, scale => { BSPStatic.BrushSetScale(parentData, innerData, scale); }, CachedData.DefaultEquals<Vector3>()));
            cachedDatas.Add(new CachedData<Quaternion>(() => { return transform.rotation; }, rotation => { BSPStatic.BrushSetRotation(parentData, innerData, rotation); }, CachedData.DefaultEquals<Quaternion>()));
            cachedDatas.Add(new CachedData<Vector3>(() => { return transform.position; }, position => { BSPStatic.BrushSetPosition(parentData, innerData, position); }, CachedData.DefaultEquals<Vector3>()));
        }

        /// <summary>
        /// Also called by the parent model's Start to reattach brushes.
        /// </summary>
        internal void Build()
        {
            if (isValid)
                CreateBuilder();
        }

        internal void AddPolygon(Vector3[] points, Vector3 normal, Vector2[] uvs, int polygonFlag, TexcoordMeatureType eType, string itemName = "")
        {
            m_Polys.Add(new Polygon(points, normal, uvs, polygonFlag, eType, itemName));
        }
        
        [SerializeField]
        BrushType m_BrushType = BrushType.Add;
        [SerializeField]
        BuilderType m_BuilderType;
        [SerializeField]
        Builder m_Builder;
        
        internal IntPtr innerData { get; set; } = IntPtr.Zero;
        internal IntPtr parentData { get; set; } = IntPtr.Zero;
        List<CachedData> cachedDatas = new List<CachedData>();

        [SerializeField]
        protected List<Polygon> m_Polys = new List<Polygon>();
        public BrushType brushType
        {
            get
            {
                return m_BrushType;
            }
            set
            {
                m_BrushType = value;
            }
        }
        public BuilderType builderType
        {
            get
            {
                return m_BuilderType;
            }
            set
            {
                m_BuilderType = value;
            }
        }

        /// <summary>
        /// A brush counts as valid once it has a parent model handle; innerData alone is not
        /// checked.
        /// </summary>
        bool isValid
        {
            get
            {
                return parentData != IntPtr.Zero;
            }
        }

        protected bool m_bMatBrokenSurf = true;

        /// <summary>
        /// Only stores the flag; it reaches the native brush the next time CreateBuilder runs.
        /// </summary>
        public void SetMatBrokenSurf(bool brokenSurf)
        {
            m_bMatBrokenSurf = brokenSurf;
        }

        void UpdateMatBrokenSurf()
        {
            BSPStatic.BrushSetMatBrokenSurf(innerData, m_bMatBrokenSurf);
        }

        /// <summary>
        /// Default hook: returns false and leaves every ref argument as passed in.
        /// </summary>
        public virtual bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs,
            ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            return false;
        }
    }
    public static class BSPCommon
    {
        /// <summary>
        /// Example: BuilderType.Cube gives "Cube Brush".
        /// </summary>
        public static string DefaultName(BuilderType type)
        {
            return Enum.GetName(typeof(BuilderType), type) + " Brush";
        }
    }
}
