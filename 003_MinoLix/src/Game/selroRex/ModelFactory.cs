/*
 * Keeps one Model per type string in a static cache, makes its GameObject on first request, and
 * adds extension methods that add or remove brushes on a model and mark it for rebuilding through
 * isToBuild. AddHouseBrush hands its BrushData to a PolyFlagsSetter and stores that setter on the
 * new HouseBrush. The setter subclasses below take a face's normal and points through bottom, top
 * and side callbacks and write its polygon flags, smoothing group, uv mode, material slot and
 * material name into ref parameters. Several of them read the brush owner in OnSetBrushData, so
 * the data must reach the setter before any face callback runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using alteNex.selroRex;
using MinoLix.Game.HouseManager;
using MinoLix.DropCeilings;

namespace MinoLix.Game.selroRex
{
    public static class ModelFactory
    {
        /// <summary>
        /// Cache keyed by model type. Entries stay after their GameObject is destroyed elsewhere
        /// until DestroyAll clears the table.
        /// </summary>
        private static Dictionary<string, Model> m_Models = new Dictionary<string, Model>();

        /// <summary>
        /// Returns the cached Model for this type, or makes a new GameObject named after the type
        /// with a Model component and caches it under the same key.
        /// </summary>
        public static Model GetModel(string modelType)
        {
            Model model;
            // Unity's overloaded null test is true for a destroyed component, so a cached model
            // whose GameObject was destroyed fails this check and is rebuilt.
            if (m_Models.TryGetValue(modelType, out model)
                && (model != null))
            {
                return model;
            }
            // The GameObject constructor adds the Model component, so GetComponent here finds it
            // at once.
            GameObject modelObj = new GameObject(modelType, typeof(Model));
            model = modelObj.GetComponent<Model>();
            //自动刷新很重要
            model.isAutoBuild = true;
            // The indexer overwrites any stale entry for this key, so the table never holds two
            // models for one type.
            m_Models[modelType] = model;
            return model;
        }
        /// <summary>
        /// Only the key is checked, so this is true even when the cached Model has been destroyed
        /// and GetModel would make a new one.
        /// </summary>
        public static bool HasModel(string modelType)
        {
            return m_Models.ContainsKey(modelType);
        }
        /// <summary>
        /// Destroys the GameObject of each cached model, now or at frame end, then empties the
        /// cache so the next GetModel makes fresh objects.
        /// </summary>
        public static void DestroyAll(bool bImmediately)
        {
            foreach (KeyValuePair<string, Model> kp in m_Models)
            {
                // Skips entries whose model was already destroyed, which Unity's null test reports
                // as null.
                if (kp.Value == null)
                {
                    continue;
                }
                if (bImmediately)
                {
                    UnityEngine.Object.DestroyImmediate(kp.Value.gameObject);
                }
                else
                {
                    UnityEngine.Object.Destroy(kp.Value.gameObject);
                }
            }
            // The table is cleared after the loop because clearing it while the foreach runs would
            // break the enumeration.
            m_Models.Clear();
        }
        /// <summary>
        /// Adds a HouseBrush built from the face outline and thickness in data, with the given
        /// setter deciding per-face flags and materials, and marks the model for a rebuild.
        /// </summary>
        public static void AddHouseBrush(this Model model,
                                                          BrushData data,
                                                          PolyFlagsSetter setter,
                                                          bool brokenSurf = false)
        {
            // Null data or fewer than three points cannot make a face, so nothing is added and
            // isToBuild is left as it was.
            if (data == null || data.m_FacePoints.Count < 3)
            {
                return;
            }
            // Copies the points so the Reverse below does not reorder data.m_FacePoints itself.
            List<Vector3> points = new List<Vector3>(data.m_FacePoints);
            float thickness = data.m_fThickness;
            // A negative thickness is turned into a positive one by reversing the point order. For
            // example points A, B, C with thickness -0.2 reach the brush as C, B, A with 0.2.
            if (thickness < 0)
            {
                points.Reverse();
                thickness *= -1;
            }
            // Called before AddBrush so that setters that cache the owner in OnSetBrushData have
            // it before the brush can build any faces.
            setter.SetBrushData(data);
            // The CSG mode and GameObject name both come from data. DestroyBrush later finds
            // brushes by that name.
            HouseBrush brush = model.AddBrush<HouseBrush>(data.m_eCsgMode, data.name);
            brush.Data = data;
            brush.Vertices = points;
            brush.Thickness = thickness;
            brush.Setter = setter;
            brush.SetMatBrokenSurf(brokenSurf);

            // Marks the model dirty for every brush added. isAutoBuild, set in GetModel, is what
            // lets this flag lead to a rebuild.
            model.isToBuild = true;
        }
        /// <summary>
        /// Removes every brush whose GameObject has this name, including inactive ones. isToBuild
        /// is only set on a hit, so a miss leaves an already dirty model dirty.
        /// </summary>
        public static void DestroyBrush(this Model model,
                                                       string brushName)
        {
            bool bRet = false;
            // Passing true includes inactive brushes. The array is gathered first, so destroying
            // objects inside the loop does not disturb the search.
            EmBrush[] brushes = model.GetComponentsInChildren<EmBrush>(true);
            foreach (EmBrush brush in brushes)
            {
                GameObject brushObj = brush.gameObject;
                if (brushObj.name == brushName)
                {
                    // Immediate destruction removes the brush from the hierarchy now, so a rebuild
                    // in the same frame no longer sees it. Every match is removed, not just the
                    // first.
                    UnityEngine.Object.DestroyImmediate(brushObj);
                    bRet = true;
                }
            }
            model.isToBuild = model.isToBuild || bRet;
        }
        /// <summary>
        /// Adds a brush of type T with the DOOR brush mode whatever T is, gives it data, and marks
        /// the model dirty. Without data a new BrushData with the wall material is used.
        /// </summary>
        public static T AddStairBrush<T>(this Model model,
                                                              BrushData data = null) where T : EmBrush
        {
            if (data == null)
            {
                data = new BrushData();
                data.m_Material = DefaultProperty.WALL_MATERIAL;
            }
            // The brush is named from data.name, so a default BrushData gives whatever name its
            // constructor sets.
            T brush = model.AddBrush<T>(BrushType.DOOR, data.name);
            brush.Data = data;
            model.isToBuild = true;
            return brush;
        }
    }//end ModelFactory

    /// <summary>
    /// Flags for area brushes: only faces facing straight up are marked Area_Top and get filled
    /// UVs, every side is Area_Side.
    /// </summary>
    public class PFAreaSetter : PolyFlagsSetter
    {
        /// <summary>
        /// Each callback here, as in every setter below, always returns true. Bottom faces take
        /// smoothing group 0, top faces 1, and side n takes n + 2, so all three kinds fall in
        /// separate groups.
        /// </summary>
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            // Testing normal.y - 1 against 0.001 picks faces whose normal points straight up; any
            // tilt past that tolerance gives None.
            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.Area_Top : PolygonFlags.None);
            polyFlags = (uint)pf;

            if (pf == PolygonFlags.Area_Top)
            {
                // Up faces get UVs filled from the brush data and uvMode 1; other faces keep
                // uvMode 0 and their uvs are not touched.
                AutoFillUvsByBrushData(uvs, points.ToList());
                uvMode = 1;
            }
            else
            {
                uvMode = 0;
            }
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            // Example: side index 3 gets smoothing group 5, which no top (1) or bottom (0) face
            // shares.
            smoothingMask = nIndex + 2;
            uvMode = 0;
            polyFlags = (uint)(PolygonFlags.Area_Side);
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.Area_Top : PolygonFlags.None);
            polyFlags = (uint)(pf);

            if (pf == PolygonFlags.Area_Top)
            {
                AutoFillUvsByBrushData(uvs, points.ToList());
                uvMode = 1;
            }
            else
            {
                uvMode = 0;
            }
            return true;
        }
    }//end PFAreaSetter

    /// <summary>
    /// Ceiling flags: an up-facing bottom or top is Ceiling with filled UVs, any other bottom or
    /// top is CeilingSide, and all sides are CeilingBody. Every face that is not Ceiling is given
    /// the Default-Wall material name.
    /// </summary>
    public class PFCeilingSetter : PolyFlagsSetter 
    {
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;

            // A bottom face gets Ceiling only when its normal points up; otherwise it is treated
            // as a ceiling edge.
            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.Ceiling : PolygonFlags.CeilingSide);
            polyFlags = (uint)pf;

            if (pf == PolygonFlags.Ceiling)
            {
                AutoFillUvsByBrushData(uvs, points.ToList());
                uvMode = 1;
            }
            else
            {
                uvMode = 0;//非平行ceiling使用default,uv一致。
                materialName = "Default-Wall";
            }
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            // Sides never take the ceiling material: the name is always overwritten with
            // Default-Wall.
            polyFlags = (uint)(PolygonFlags.CeilingBody);
            materialName = "Default-Wall";
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;

            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.Ceiling : PolygonFlags.CeilingSide);
            polyFlags = (uint)pf;

            if (pf == PolygonFlags.Ceiling)
            {
                AutoFillUvsByBrushData(uvs, points.ToList());
                uvMode = 1;
            }
            else
            {
                uvMode = 0;
                materialName = "Default-Wall";
            }
            return true;
        }
    }//end PFCeilingSetter

    /// <summary>
    /// Drop-ceiling flags depend both on the face normal and on the brush's m_eFlag. The material
    /// name is looked up per flag in the owning SimpleDropCeiling.
    /// </summary>
    public class PFDropCeilingSetter : PolyFlagsSetter
    {
        /// <summary>
        /// Null when the brush owner is not a SimpleDropCeiling; GetMaterialName then falls back to
        /// the default name.
        /// </summary>
        private SimpleDropCeiling m_ceilingData = null;
        protected override void OnSetBrushData()
        {
            // Runs when the setter gets its brush data, so it is set before the face callbacks
            // below run.
            m_ceilingData = m_BrushData.m_objOwner as SimpleDropCeiling;
        }
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;

            // All three callbacks share the same flag and material logic. Only smoothing group and
            // uvMode differ, and uvMode is always 0 here.
            PolygonFlags pf = GetFlag(normal);
            polyFlags = (uint)pf;
            materialName = GetMaterialName(pf);
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex+2;
            uvMode = 0;

            PolygonFlags pf = GetFlag(normal);
            polyFlags = (uint)pf;
            materialName = GetMaterialName(pf);
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            uvMode = 0;

            PolygonFlags pf = GetFlag(normal);
            polyFlags = (uint)pf;
            materialName = GetMaterialName(pf);
            return true;
        }
        /// <summary>
        /// Maps a face normal to a drop-ceiling flag. Any face pointing straight up is
        /// SC_OutCeiling whatever the brush flag; the rest depend on the brush flag, and anything
        /// unmatched is SC_None.
        /// </summary>
        private PolygonFlags GetFlag(Vector3 vNormal)
        {
            // Vector tolerance test: the normal must be within 0.001 of (0, 1, 0), so tilted faces
            // fall through to the switch.
            if (CGMath.IsZeroVector(vNormal - Vector3.up, 0.001f))
            {
                return PolygonFlags.SC_OutCeiling;
            }

            PolygonFlags pf = PolygonFlags.SC_None;
            // Brush flags not listed here, and normals that match no case, leave pf as SC_None.
            switch(m_BrushData.m_eFlag)
            {
                case BrushFlag.SC_Body:
                    {
                        // A zero dot product with up means a vertical face. Example: (1, 0, 0) in
                        // a body brush gives SC_CeilingSide, (0, -1, 0) gives SC_Ceiling, and a
                        // tilted (0, -0.7, 0.7) gives SC_None.
                        if (CGMath.IsZeroFloat(Vector3.Dot(vNormal, Vector3.up), 0.001f))
                        {
                            pf = PolygonFlags.SC_CeilingSide;
                        }
                        else if (CGMath.IsZeroVector(vNormal - Vector3.down, 0.001f))
                        {
                            pf = PolygonFlags.SC_Ceiling;
                        }
                    }
                    break;
                // Same as the body case except that a down face is marked SC_CoveredEdge instead
                // of SC_Ceiling.
                case BrushFlag.SC_CoveredEdge:
                    {
                        if (CGMath.IsZeroFloat(Vector3.Dot(vNormal, Vector3.up), 0.001f))
                        {
                            pf = PolygonFlags.SC_CeilingSide;
                        }
                        else if (CGMath.IsZeroVector(vNormal - Vector3.down, 0.001f))
                        {
                            pf = PolygonFlags.SC_CoveredEdge;
                        }
                    }
                    break;
                // Only down faces are flagged in an indent brush; its vertical faces, such as (1,
                // 0, 0), stay SC_None.
                case BrushFlag.SC_Indent:
                    {
                        if (CGMath.IsZeroVector(vNormal - Vector3.down, 0.001f))
                        {
                            pf = PolygonFlags.SC_Indent;
                        }
                    }
                    break;
                // A lamp-side brush flags only its vertical faces; faces pointing down stay
                // SC_None.
                case BrushFlag.SC_LampSide:
                    {
                        if(CGMath.IsZeroFloat(Vector3.Dot(vNormal,Vector3.up),0.001f))
                        {
                            pf = PolygonFlags.SC_LampSide;
                        }
                    }
                    break;
            }
            return pf;
        }
        /// <summary>
        /// The material name is the material object's hash code as text. When there is no owner,
        /// the flag is absent from PolyMaterials, or its entry is null, the name is
        /// Default-DropCeiling.
        /// </summary>
        private string GetMaterialName(PolygonFlags flag)
        {
            if (m_ceilingData != null)
            {
                Dictionary<PolygonFlags, EmMaterial> mats = m_ceilingData.pCeilingData.PolyMaterials;
                // ContainsKey is checked first so a flag with no entry falls back instead of the
                // indexer throwing.
                if (mats.ContainsKey(flag))
                {
                    EmMaterial mat = mats[flag];
                    if (mat != null)
                        return mat.GetHashCode().ToString();
                    else
                        return "Default-DropCeiling";
                }

            }
            return "Default-DropCeiling";
        }
    }//end PFDropCeilingSetter

    /// <summary>
    /// Floor flags: an up-facing bottom or top is Floor with filled UVs, any other bottom or top is
    /// FloorSide with Default-Wall, and sides carry no flag.
    /// </summary>
    public class PFFloorSetter : PolyFlagsSetter
    {
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;

            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.Floor : PolygonFlags.FloorSide);
            polyFlags = (uint)(pf);

            if (pf == PolygonFlags.Floor)
            {
                AutoFillUvsByBrushData(uvs, points.ToList());
                uvMode = 1;
            }
            else
            {
                uvMode = 0;
                materialName = "Default-Wall";
            }
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            // Sides get no polygon flag but still get the Default-Wall material name.
            polyFlags = (uint)(PolygonFlags.None);
            materialName = "Default-Wall";
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;

            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.Floor : PolygonFlags.FloorSide);
            polyFlags = (uint)(pf);

            if (pf == PolygonFlags.Floor)
            {
                AutoFillUvsByBrushData(uvs, points.ToList());
                uvMode = 1;
            }
            else
            {
                uvMode = 0;
                materialName = "Default-Wall";
            }
            return true;
        }
    }//end PFFloorSetter

    /// <summary>
    /// Floor and ceiling holes get fixed flags per face kind and fixed material slots: bottom 0,
    /// top 1 and sides 2. The material name is left as the caller passed it.
    /// </summary>
    public class PFFCHoleSetter : PolyFlagsSetter
    {
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.CeilingFloorHole;
            materialId = 0;
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.CeilingFloorHoleSide;
            materialId = 2;
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.CeilingFloorHoleOption;
            materialId = 1;
            return true;
        }
    }//end PFFCHoleSetter

    /// <summary>
    /// Floor-hole areas flag only up-facing bottom and top faces as CeilingFloorHole; sides are
    /// FloorCeilingBody and take their material from the owning FloorHoleArea.
    /// </summary>
    public class PFFloorHoleAreaSetter : PolyFlagsSetter
    {
        /// <summary>
        /// Set from the brush owner. OnSideCreated reads it without a null check, so side faces
        /// need the owner to be a FloorHoleArea.
        /// </summary>
        private FloorHoleArea mObj = null;
        protected override void OnSetBrushData()
        {
            mObj = m_BrushData.m_objOwner as FloorHoleArea;
        }
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;

            // Bottom and top use the same up-facing test; a face failing it gets None but keeps
            // its slot, 0 for bottom and 1 for top.
            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.CeilingFloorHole : PolygonFlags.None);
            polyFlags = (uint)pf;
            uvMode = 0;
            materialId = 0;
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;

            uvMode = 0;
            polyFlags = (uint)(PolygonFlags.FloorCeilingBody);
            materialId = 2;
            // The side material name comes from the owner, while the slot stays fixed at 2.
            materialName = mObj.GetMaterialHashCode();
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;

            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.CeilingFloorHole : PolygonFlags.None);
            polyFlags = (uint)pf;
            uvMode = 0;

            materialId = 1;
            return true;
        }
    }//end PFFloorHoleAreaSetter

    /// <summary>
    /// Flue setter: bottom and top take slots 0 and 1 with no flag, and each side takes a per-face
    /// slot and material kept by the owning Flue, looked up by the side's normal.
    /// </summary>
    public class PFFlueSetter : PolyFlagsSetter
    {
        private Flue m_flue = null;
        protected override void OnSetBrushData()
        {
            m_flue = m_BrushData.m_objOwner as Flue;
        }
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.None;
            materialId = 0;
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.FlueSide;
            // The Flue keeps face info per normal, so sides with the same normal share one entry.
            FaceInfo info = m_flue.GetFaceInfo(normal);
            if (info == null)
            {
                // First side with this normal: the Flue registers it and its return value becomes
                // the slot, and the material name is left unchanged.
                materialId = m_flue.AddFace(normal);
            }
            else
            {
                materialName = info.m_Material.GetHashCode().ToString();
                List<FaceInfo> infos = m_flue.GetAllFaces();
                // Known faces take slot 2 plus their position in the Flue's face list, after the
                // bottom and top slots. Example: the third entry, index 2, gets slot 4.
                materialId = 2 + infos.IndexOf(info);
            }
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.None;
            materialId = 1;
            return true;
        }
    }//end PFFlueSetter

    /// <summary>
    /// Half walls flag only up-facing bottom or top faces as HalfWall; sides get no flag, and slots
    /// and materials are left as the caller passed them.
    /// </summary>
    public class PFHalfWallSetter : PolyFlagsSetter
    {
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;
            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.HalfWall : PolygonFlags.None);
            polyFlags = (uint)pf;
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.None;
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            uvMode = 0;
            PolygonFlags pf = (CGMath.IsZeroFloat(normal.y - 1, 0.001f) ? PolygonFlags.HalfWall : PolygonFlags.None);
            polyFlags = (uint)pf;
            return true;
        }
    }//end PFHalfWallSetter

    /// <summary>
    /// Every face of a rail hole gets the RailHole flag; only the smoothing group differs by face
    /// kind.
    /// </summary>
    public class PFRailHoleSetter : PolyFlagsSetter
    {
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;
            polyFlags = (uint)(PolygonFlags.RailHole);
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            polyFlags = (uint)(PolygonFlags.RailHole);
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            uvMode = 0;
            polyFlags = (uint)(PolygonFlags.RailHole);
            return true;
        }
    }//end PFRailHoleSetter

    /// <summary>
    /// Wall cover setter: bottom and top are WallCover, and each side is WallCoverSide with a
    /// material picked by the owning WallCover from the side face's centre point.
    /// </summary>
    public class PFWallCoverSetter : PolyFlagsSetter
    {
        private WallCover wallCover = null;
        /// <summary>
        /// matId holds the slot id last given to a side face. Sides are numbered from 1, and each
        /// side face gets its number less one (0, 1, 2, and so on), so the ids restart on every
        /// rebuild that reuses this setter.
        /// </summary>
        private int matId = 0;
        protected override void OnSetBrushData()
        {
            wallCover = m_BrushData.m_objOwner as WallCover;
        }
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.WallCover;
            return true;
        }
        /// <summary>
        /// Sides need the brush owner to be a WallCover, as wallCover is used without a null check.
        /// </summary>
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.WallCoverSide;
            // Example: side index 1 gets slot 0 and smoothing group 3, side index 2 gets slot 1
            // and group 4.
            materialId = matId = nIndex - 1;
            List<Vector2> v2s = new List<Vector2>();
            for (int i = 0; i < points.Length; ++i)
            {
                v2s.Add(CGMath.Vector3ToVector2(points[i]));
            }
            // The face's points are turned into 2D points and their centre is what
            // WallCover.GetMat uses to choose the material.
            Vector2 v2 = CGMath.GetCenterPoint(v2s);
            EmMaterial mat = wallCover.GetMat(v2);
            // When WallCover has no material for that point, the material name passed in is kept.
            if (mat != null)
            {
                materialName = mat.GetHashCode().ToString();
            }
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            uvMode = 0;
            polyFlags = (uint)PolygonFlags.WallCover;
            return true;
        }
    }//end PFWallCoverSetter

    /// <summary>
    /// Wall hole setter: all three face kinds go through one rule that splits faces only by whether
    /// they point down.
    /// </summary>
    public class PFWallHoleSetter : PolyFlagsSetter
    {
        private WallHole m_WallHole = null;
        protected override void OnSetBrushData()
        {
            m_WallHole = m_BrushData.m_objOwner as WallHole;
        }
        public override bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 0;
            uvMode = 0;

            OnSetPolygonFlag(normal, ref materialId, ref polyFlags, ref materialName);
            return true;
        }
        public override bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = nIndex + 2;
            uvMode = 0;
            OnSetPolygonFlag(normal, ref materialId, ref polyFlags, ref materialName);
            return true;
        }
        public override bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            smoothingMask = 1;
            uvMode = 0;
            OnSetPolygonFlag(normal, ref materialId, ref polyFlags, ref materialName);
            return true;
        }
        /// <summary>
        /// A face pointing straight down is the hole bottom, with slot 0 and the bottom material
        /// from the WallHole. Every other face, the top included, is a hole side with slot 1.
        /// Example: an up-facing top with y = 1 fails the test and gets WallHoleSide.
        /// </summary>
        private void OnSetPolygonFlag(Vector3 vNormal, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            // normal.y + 1 near zero means y is within 0.001 of -1. The owner must be a WallHole,
            // since m_WallHole is used without a check.
            if (CGMath.IsZeroFloat(vNormal.y + 1, 0.001f))
            {
                polyFlags = (uint)PolygonFlags.WallHoleBottom;
                materialName = m_WallHole.GetWallHoleBottomMatHashCode();
                materialId = 0;
            }
            else
            {
                polyFlags = (uint)PolygonFlags.WallHoleSide;
                materialName = m_WallHole.GetWallHoleMatHashCode();
                materialId = 1;
            }
        }
    }
}
