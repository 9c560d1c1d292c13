/*
 * Builds a polygonal volume brush from a vertex outline and a thickness, then routes each
 * generated face to a PolyFlagsSetter. Init selects the polygonal-volume builder type.
 * OnBuilderCreated copies the vertices into that builder and uses the thickness as its height.
 * OnPolygonCreated dispatches each face by name to the setter's bottom, top or side callback.
 * Setter must be assigned before polygons are created; otherwise OnPolygonCreated logs an error
 * and returns false for every face.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using alteNex.selroRex;

namespace MinoLix.Game.selroRex
{
    public class HouseBrush : EmBrush
    {
        [SerializeField] private List<Vector3> m_Vertices = new List<Vector3>();

        [SerializeField] private float m_Thickness = 1;

        /// <summary>
        /// Face names compared in OnPolygonCreated. Side faces carry a numeric suffix after the
        /// prefix, as in Side_3.
        /// </summary>
        private const string TAG_TOP = "Top";
        private const string TAG_BOTTOM = "Bottom";
        private const string TAG_SIDE = "Side_";

        public PolyFlagsSetter Setter { get; set; }

        public List<Vector3> Vertices
        {
            // Both accessors copy the list, so callers cannot change the stored vertices through a
            // list they hold.
            get { return new List<Vector3>(m_Vertices); }
            set { m_Vertices = new List<Vector3>(value); }
        }

        public float Thickness
        {
            get { return m_Thickness; }
            set { m_Thickness = value; }
        }

        protected override void Init()
        {
            builderType = BuilderType.PolygonalVolume;
        }

        protected override bool OnBuilderCreated()
        {
            var builder = GetBuilder<PolygonalVolumeBuilder>();
            if (builder == null)
            {
                return false;
            }

            builder.Vertices = Vertices;
            builder.Height = Thickness;
            return true;
        }

        public override bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs,
            ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags,
            ref string materialName)
        {
            if (Setter == null)
            {
                Debug.LogError("HouseBrush PolyFlagsSetter == null");
                return false;
            }

            if (itemName == TAG_BOTTOM)
            {
                return Setter.OnBottomCreated(normal, points, uvs, ref uvMode, ref smoothingMask, ref materialId,
                    ref polyFlags, ref materialName);
            }
            else if (itemName == TAG_TOP)
            {
                return Setter.OnTopCreated(normal, points, uvs, ref uvMode, ref smoothingMask, ref materialId,
                    ref polyFlags, ref materialName);
            }
            else if (itemName.StartsWith(TAG_SIDE))
            {
                int index;
                // The text after the prefix must parse as an int. For Side_2 the setter receives
                // index 2, while a name like Side_x returns false without calling the setter.
                return int.TryParse(itemName.Substring(TAG_SIDE.Length), out index)
                       && Setter.OnSideCreated(index, normal, points, uvs, ref uvMode, ref smoothingMask,
                           ref materialId, ref polyFlags, ref materialName);
            }

            return false;
        }
    }
}
