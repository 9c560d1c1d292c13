/*
 * Hosts a native model on a GameObject and turns its child brushes into Unity meshes. Awake joins
 * the shared native library through the BSPStatic singleton. Start creates the native model with a
 * coordinate conversion matrix, hands it a mesh factory and, on later runs, reattaches every child
 * brush. Brushes report changes through OnNotify, which only sets a dirty flag; Update then asks
 * the native side to rebuild when auto-build is on or a one-off build was requested. Meshes passed
 * to OnMeshCreated replace the MeshRoot child with one renderer per mesh.
 */
using MinoLix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace alteNex.selroRex
{
    public abstract class BaseModel : MonoBehaviour, IObserver
    {
        #region mesh
        private const string kMeshRootName = "MeshRoot";
        private const string kDefaultBSPMaterial = "Materials/DefaultBSPMaterial";
        private const string kDefaultBSPMaterialAsset = "Assets/Scripts/MinoLix/selroRex/Resources/Materials/DefaultBSPMaterial.mat";

        private static Material m_DefaultMaterial = null;

        public abstract void OnNotify(object sender, ObservedEvent e);

        //Y轴朝下的左手坐标系，z轴从屏幕里出来 => so blender y is unity z
        public Matrix4x4 wgSpace2UnityMatrix
        {
            get
            {

                // Matrix4x4 takes columns: source x stays x, source y becomes Unity z, and source
                // z becomes negative Unity y, after a 0.01 scale. Example: (100, 200, 300) becomes
                // (1, -3, 2).
                Matrix4x4 changeCoordinateMat = new Matrix4x4(new Vector4(1, 0, 0, 0),
                                                             new Vector4(0, 0, 1, 0),
                                                             new Vector4(0, -1, 0, 0),
                                                             new Vector4(0, 0, 0, 1));
                Matrix4x4 scaleMat = Matrix4x4.TRS(Vector3.zero, Quaternion.identity
                    , new Vector3(0.01f, 0.01f, 0.01f));
                return changeCoordinateMat * scaleMat;
            }
        }

        public enum TexcoordVDirection
        {
            Up = 0,
            Down = 1,
        }

        public TexcoordVDirection UnityVDirection
        {
            get
            {
                // Always Up, so it is passed to the native model as 0.
                return TexcoordVDirection.Up;
            }
        }

        protected GameObject CreateMeshRoot()
        {
            // Any existing MeshRoot is destroyed at once, so each call leaves exactly one fresh
            // root with an identity local transform, placed last among the children.
            Transform root = transform.Find(kMeshRootName);
            if (root != null)
            {
                DestroyImmediate(root.gameObject);
            }
            GameObject goMeshRoot = new GameObject(kMeshRootName);
            root = goMeshRoot.transform;
            root.SetParent(transform);
            root.localPosition = Vector3.zero;
            root.localRotation = Quaternion.identity;
            root.localScale = Vector3.one;
            root.SetAsLastSibling();
            return goMeshRoot;
        }

        public virtual void OnMeshCreated(Dictionary<int, Mesh> mapMeshs, Dictionary<int, StandardMeshFactory.Element> mapElements)
        {
            var root = CreateMeshRoot();
            var transRoot = root.transform;
            foreach (var pair in mapMeshs)
            {
                // Every key in mapMeshs must also be in mapElements, or the indexer throws.
                var element = mapElements[pair.Key];
                Transform group = new GameObject(pair.Key.ToString()).transform;
                group.SetParent(transRoot);
                group.localPosition = Vector3.zero;
                group.localRotation = Quaternion.identity;
                group.localScale = Vector3.one;
                group.SetAsLastSibling();

                group.gameObject.AddComponent<MeshFilter>().sharedMesh = pair.Value;
                // All groups share one default material, loaded once from Resources and loaded
                // again on each access while it is still null.
                group.gameObject.AddComponent<MeshRenderer>().material = DefaultMaterial;
            }
        }

        private static Material DefaultMaterial
        {
            get
            {
                if (m_DefaultMaterial == null)
                {
                    m_DefaultMaterial = Resources.Load(kDefaultBSPMaterial) as Material;
                }
                return m_DefaultMaterial;
            }
        }

        public Brush FindBrush(IntPtr ptr)
        {
            // Searches only active child brushes and returns null if none matches. A zero ptr
            // matches any brush whose native brush has not been created.
            Brush[] briches = transform.GetComponentsInChildren<Brush>();
            for (int i = 0; i < briches.Length; i++)
            {
                if (briches[i].innerData == ptr)
                {
                    return briches[i];
                }
            }
            return null;
        }

        public GameObject GetMeshRoot()
        {
            var root = transform.Find(kMeshRootName);
            if (root != null)
            {
                return root.gameObject;
            }
            return null;
        }

        public virtual void DestroyMesh()
        {
            var root = transform.Find(kMeshRootName);
            if (root != null)
            {
                DestroyImmediate(root.gameObject);
            }
        }
        #endregion mesh

        internal IntPtr innerData { get; set; } = IntPtr.Zero;
    }

    public class TModel<T> : BaseModel where T : MeshFactory, new()
    {
        #region unityMethod
        void Awake()
        {
            LibraryInitializer<BSPStatic>.Instance().Init();
        }
        void Start()
        {
            innerData = BSPStatic.ModelStart(wgSpace2UnityMatrix, (int)UnityVDirection);

            MeshFactory = new T();
            LibraryInitializer<BSPStatic>.Instance().PostInitModel(this, MeshFactory, new StandardPolyFactory());
            // isFirstRun is serialized, so the first Start only clears it. On every later Start,
            // each child brush, inactive ones included, is given the new model handle, subscribed
            // to this model and rebuilt.
            if (isFirstRun)
            {
                isFirstRun = false;
            }
            else
            {
                Brush[] briches = GetComponentsInChildren<Brush>(true);
                for (int i = 0; i < briches.Length; i++)
                {
                    briches[i].parentData = innerData;
                    briches[i].AddObserver(this);
                    briches[i].Build();
                }
            }

        }

        void OnEditorUpdate()
        {
            if (isDirty)
            {
                // The dirty flag stays set while neither auto-build nor a build request is on, so
                // a later isToBuild still triggers a rebuild. Both flags are cleared before
                // ModelUpdate, which makes isToBuild a one-shot request.
                if (isAutoBuild || isToBuild)
                {
                    isToBuild = false;
                    isDirty = false;
                    BSPStatic.ModelUpdate(innerData);
                }
            }
        }
        void Update()
        {
            if (!Application.isPlaying && !Application.isEditor)
                return;
            OnEditorUpdate();
        }
        void OnDestroy()
        {
            // Brush components are destroyed immediately so that each one's OnDestroy releases its
            // native brush before the model handle goes to PostDestroyModel.
            Brush[] briches = gameObject.GetComponentsInChildren<Brush>(true);
            if (briches != null && briches.Length > 0)
            {
                for (int i = 0; i < briches.Length; i++)
                {
                    DestroyImmediate(briches[i]);
                }
            }
            LibraryInitializer<BSPStatic>.Instance().PostDestroyModel(innerData);
        }
        #endregion unityMethod

        public override void OnNotify(object sender, ObservedEvent e)
        {
            if (e is BrushUpdated
                 || e is BrushDeleted)
            {
                isDirty = true;
            }
        }

        public B AddBrush<B>(BrushType brushType, BuilderType builderType, string name = null) where B : Brush
        {
            if (string.IsNullOrEmpty(name))
                name = BSPCommon.DefaultName(builderType);
            // AddComponent runs the brush's Awake straight away but defers Start, so the types set
            // below are in place when Start builds the brush.
            var b = new GameObject(name) { transform = { parent = transform } }.AddComponent<B>();
            b.builderType = builderType;
            b.brushType = brushType;
            return b;
        }

        public B AddBrush<B>(BrushType brushType, string name) where B : Brush
        {
            // This overload keeps the brush's own default builder type and, when no name is given,
            // names the object after that type once the component exists.
            var objBursh = new GameObject(string.IsNullOrEmpty(name) ? "" : name);
            objBursh.transform.parent = transform;
            B brush = objBursh.AddComponent<B>();
            if (string.IsNullOrEmpty(name))
                objBursh.name = BSPCommon.DefaultName(brush.builderType);
            brush.brushType = brushType;
            return brush;
        }

        [SerializeField]
        [HideInInspector]
        bool isFirstRun = true;
        [SerializeField]
        [HideInInspector]
        bool m_bDirty;
        public bool isDirty
        {
            get { return m_bDirty; }
            set { m_bDirty = value; }
        }
        [SerializeField]
        bool m_AutoBuild;
        public bool isAutoBuild
        {
            get { return m_AutoBuild; }
            set { m_AutoBuild = value; }
        }

        /// <summary>
        /// Not serialized, unlike the other flags.
        /// </summary>
        public bool isToBuild { get; set; }

        public T MeshFactory { get; private set; }

    }
    /// <summary>
    /// Concrete model that also runs in edit mode and uses StandardMeshFactory.
    /// </summary>
    [ExecuteInEditMode]
    public class EditorModel : TModel<StandardMeshFactory>
    {

    }
}
