/*
 * PolygonInfo captures a generated polygon's mesh vertices and normals together with its flag,
 * owning brush and material. PolygonMapping is a component that indexes these records by material
 * id. Mapping the same id again replaces the earlier record. Lookups filter by predicate, flag,
 * owner or brush flag and return new collections, but the PolygonInfo objects inside them are
 * shared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix;

namespace MinoLix.Game.selroRex
{
    public class PolygonInfo
    {
        private GameObject meshRoot;
        public PolygonInfo(PolygonFlags flag, EmBrush brush, EmMaterial mat, GameObject obj)
        {
            this.Flag = flag;
            this.OwnerBrush = brush;
            this.EmMaterial = mat;

            this.meshRoot = obj;
            // The object must carry a MeshFilter. Vertices and normals are copied here, so later
            // edits to the mesh are not seen.
            var mesh = this.meshRoot.GetComponent<MeshFilter>().mesh;
            this.Vertices = mesh.vertices;
            this.Normals = mesh.normals;
            this.UvSetting = this.meshRoot.GetComponent<MeshUvSetting>();
        }

        public MeshUvSetting UvSetting { get; private set; }
        private Vector3[] Vertices { get; set; }
        private Vector3[] Normals { get; set; }

        public EmMaterial EmMaterial { get; set; }
        public PolygonFlags Flag { get; private set; }
        public EmBrush OwnerBrush { get; private set; }
        public LogicObject GetObjOwner() { return this.OwnerBrush.Data.m_objOwner; }
        public BrushFlag BrushFlag { get { return this.OwnerBrush.Data.m_eFlag; } }
        
        /// <summary>
        /// Returns the plain average of the vertices, or zero when there are none.
        /// </summary>
        public Vector3 GetCenterVertex()
        {
            if (this.Vertices.Length <= 0)
                return Vector3.zero;

            var sum = Vector3.zero;
            for (var index = 0; index < this.Vertices.Length; index++)
            {
                sum += this.Vertices[index];
            }

            return sum / this.Vertices.Length;
        }

        /// <summary>
        /// The average is not renormalised. Example: (0,1,0) and (1,0,0) give (0.5,0.5,0), of
        /// length about 0.71.
        /// </summary>
        public Vector3 GetCenterNormal()
        {
            if (this.Normals.Length <= 0)
                return Vector3.zero;

            var sum = Vector3.zero;
            for (var index = 0; index < this.Normals.Length; index++)
            {
                sum += this.Normals[index];
            }

            return sum / this.Normals.Length;
        }
    }

    public class PolygonMapping : MonoBehaviour
    {
        private Dictionary<int, PolygonInfo> m_MatId2PolygonInfo = new Dictionary<int, PolygonInfo>();

        public void Map(int matId, PolygonInfo polygonInfo)
        {
            this.m_MatId2PolygonInfo[matId] = polygonInfo;
        }

        public Dictionary<int, PolygonInfo> GetMappings()
        {
            // The dictionary is copied so callers cannot add or remove mappings through the
            // result.
            return new Dictionary<int, PolygonInfo>(this.m_MatId2PolygonInfo);
        }

        public PolygonInfo GetPolygonInfo(int matId)
        {
            // A missing id logs an error and returns null instead of throwing.
            if (!this.m_MatId2PolygonInfo.ContainsKey(matId))
            {
                Debug.LogError("[PolygonMapping] Can't find matId = " + matId);
                return null;
            }
            return this.m_MatId2PolygonInfo[matId];
        }

        public Dictionary<int, PolygonInfo> GetPolygonInfo(Func<PolygonInfo, bool> match)
        {
            var ret = new Dictionary<int, PolygonInfo>();
            foreach(var pair in this.m_MatId2PolygonInfo)
            {
                if(match(pair.Value))
                {
                    ret.Add(pair.Key, pair.Value);
                }
            }
            return ret;
        }

        public List<int> MaterialIds(Func<PolygonInfo, bool> match)
        {
            var ret = new List<int>();
            foreach (var pair in this.m_MatId2PolygonInfo)
            {
                if (match(pair.Value))
                {
                    ret.Add(pair.Key);
                }
            }
            return ret;
        }

        public List<int> MaterialIds(PolygonFlags flag)
        {
            var ret = new List<int>();
            foreach (var pair in this.m_MatId2PolygonInfo)
            {
                if (pair.Value.Flag == flag)
                {
                    ret.Add(pair.Key);
                }
            }
            return ret;
        }

        public List<int> MaterialIds(LogicObject owner)
        {
            var ret = new List<int>();
            foreach (var pair in this.m_MatId2PolygonInfo)
            {
                // Matches only the exact owner object, whereas the two overloads below match
                // through HasOwner.
                if (pair.Value.GetObjOwner() == owner)
                {
                    ret.Add(pair.Key);
                }
            }
            return ret;
        }

        public List<int> MaterialIds(LogicObject owner, PolygonFlags flag)
        {
            var ret = new List<int>();
            foreach (var pair in this.m_MatId2PolygonInfo)
            {
                if (pair.Value.Flag == flag && pair.Value.GetObjOwner().HasOwner(owner))
                {
                    ret.Add(pair.Key);
                }
            }
            return ret;
        }

        public List<int> MaterialIds(LogicObject owner, BrushFlag brushFlag)
        {
            var ret = new List<int>();
            foreach (var pair in this.m_MatId2PolygonInfo)
            {
                if (pair.Value.BrushFlag == brushFlag && pair.Value.GetObjOwner().HasOwner(owner))
                {
                    ret.Add(pair.Key);
                }
            }
            return ret;
        }
    }
}
