/*
 * Each object holds one queued drawing primitive. Its constructor stores the vertices, a color and
 * a DrawType tag, and its Draw emits only GL.Color, GL.TexCoord and GL.Vertex calls. Draw never
 * calls GL.Begin or GL.End, so the caller must open a GL primitive that matches the tag and close
 * it afterwards. Draw3DItems reads the tag to sort line, triangle and quad items into three lists,
 * so each list can be drawn later in one GL batch.
 */
using MinoLix.Core.IO;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    abstract class DrawItem
    {
        /// <summary>
        /// The tag read through GetDrawType picks the GL primitive mode and the material setup for
        /// an item. No constructor here assigns DT_INVALID.
        /// </summary>
        public enum DrawType :int
        {
            DT_INVALID = 0,
            DT_LINE = 1,
            DT_TRIANGLE = 2,
            DT_QUAD = 3,
            DT_TRIANGLE_STRIP = 4,
            DT_TEXTURE = 5,
            DT_MATERIALTEXTURE = 6,
        };

        protected Vector3[] m_arrPoints;
        public Color m_cColor;
        protected DrawType m_eType;
        public virtual DrawType GetDrawType()
        {
            return m_eType;
        }
        /// <summary>
        /// Emits this item's vertices into a GL primitive the caller has already begun, so the
        /// vertex count must suit that primitive: two per item under GL.LINES, four per item under
        /// GL.QUADS.
        /// </summary>
        public abstract void Draw();
    }
    class DrawLine : DrawItem
    {
        public DrawLine(Vector3 v1, Vector3 v2, Color color)
        {
            m_arrPoints = new Vector3[2];
            m_arrPoints[0] = v1;
            m_arrPoints[1] = v2;
            m_cColor = color;
            m_eType = DrawType.DT_LINE;
        }

        public override void Draw()
        {
            GL.Color(m_cColor);
            GL.Vertex(m_arrPoints[0]);
            GL.Vertex(m_arrPoints[1]);
        }
    }

    class DrawTriangle : DrawItem
    {
        public DrawTriangle(Vector3 v1, Vector3 v2, Vector3 v3, Color color)
        {
            m_arrPoints = new Vector3[3];
            m_arrPoints[0] = v1;
            m_arrPoints[1] = v2;
            m_arrPoints[2] = v3;
            m_cColor = color;
            m_eType = DrawType.DT_TRIANGLE;
        }

        public override void Draw()
        {
            GL.Color(m_cColor);
            GL.Vertex(m_arrPoints[0]);
            GL.Vertex(m_arrPoints[1]);
            GL.Vertex(m_arrPoints[2]);
        }
    }

    class DrawQuad : DrawItem
    {
        public DrawQuad(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, Color color)
        {
            m_arrPoints = new Vector3[4];
            m_arrPoints[0] = v1;
            m_arrPoints[1] = v2;
            m_arrPoints[2] = v3;
            m_arrPoints[3] = v4;
            m_cColor = color;
            m_eType = DrawType.DT_QUAD;
        }

        public override void Draw()
        {
            GL.Color(m_cColor);
            GL.Vertex(m_arrPoints[0]);
            GL.Vertex(m_arrPoints[1]);
            GL.Vertex(m_arrPoints[2]);
            GL.Vertex(m_arrPoints[3]);
        }
    }

    class DrawTriStrip : DrawItem
    {
        public DrawTriStrip(Vector3[] arrPoints, Color color)
        {
            // The array reference is stored as passed, so caller changes to it before drawing show
            // up in the strip.
            m_arrPoints = arrPoints;
            m_cColor = color;
            m_eType = DrawType.DT_TRIANGLE_STRIP;
        }

        /// <summary>
        /// Emits every stored point under one color. GLDraw wraps each strip item in its own
        /// Begin/End, so separate strips are not joined.
        /// </summary>
        public override void Draw()
        {
            GL.Color(m_cColor);
            for (int i = 0; i < m_arrPoints.Length; i++)
            {
                GL.Vertex(m_arrPoints[i]);
            }
        }
    }

    /// <summary>
    /// A textured triangle: it takes the three vertices and a white color from DrawTriangle and
    /// adds UVs mapped into the packed UI atlas.
    /// </summary>
    class DrawTexture : DrawTriangle
    {
        public Texture2D m_texure;
        public Material m_mat;
        protected Vector2[] m_arrUVs = new Vector2[3];

        public DrawTexture(Vector3 v1, Vector3 v2, Vector3 v3, Vector2 uv1, Vector2 uv2, Vector2 uv3, Texture2D texture, Material mat = null) : base(v1, v2, v3, Color.white)
        {
            Rect rc;

            // If GLDraw.InitUITextures did not pack this texture, the constructor stops here and
            // the item keeps type DT_TRIANGLE, a null texture and zero UVs.
            if (false == GLDraw.UIUVs.TryGetValue(texture, out rc))
                return;
            m_texure = texture;
            m_mat = mat;
            // Maps the 0..1 input UVs into the texture's rect in the atlas. For example, rect min
            // (0.5, 0) with size (0.25, 0.25) turns uv (1, 1) into (0.75, 0.25).
            Vector2 size = rc.max - rc.min;
            m_arrUVs[0] = rc.min + Vector2.Scale(uv1, size);
            m_arrUVs[1] = rc.min + Vector2.Scale(uv2, size);
            m_arrUVs[2] = rc.min + Vector2.Scale(uv3, size);
            m_eType = DrawType.DT_TEXTURE;
        }
        /// <summary>
        /// GL attaches the current texture coordinate to the next vertex, so each coordinate must
        /// be set before its vertex.
        /// </summary>
        public override void Draw()
        {
            GL.TexCoord2(m_arrUVs[0].x, m_arrUVs[0].y);
            GL.Vertex(m_arrPoints[0]);
            GL.TexCoord2(m_arrUVs[1].x, m_arrUVs[1].y);
            GL.Vertex(m_arrPoints[1]);
            GL.TexCoord2(m_arrUVs[2].x, m_arrUVs[2].y);
            GL.Vertex(m_arrPoints[2]);
        }
    }
    class DrawMaterialTexture : DrawItem
    {
        public Material m_mat;
        public int m_Pass;
        protected Vector2[] m_arrUVs = new Vector2[3];

        public DrawMaterialTexture(Vector3[] points, Vector2[] uvs, Material mat, int pass)
        {
            m_mat = mat;
            m_arrPoints = points;
            // Replaces the array from the field initializer. Draw indexes points by the uv count,
            // so points must hold at least as many entries as uvs.
            m_arrUVs = uvs;
            m_eType = DrawType.DT_MATERIALTEXTURE;
            m_Pass = pass;
        }
        public override void Draw()
        {
            GL.Color(Color.white);
            for (int i = 0; i < m_arrUVs.Length; i++)
            {
                GL.MultiTexCoord(0, new Vector3(m_arrUVs[i].x, m_arrUVs[i].y, 0));
                GL.Vertex(m_arrPoints[i]);
            }
        }
    }

    /// <summary>
    /// Buckets 3D items by primitive type so that GLDraw can draw all lines, then all triangles,
    /// then all quads.
    /// </summary>
    class Draw3DItems
    {
        public List<DrawItem> m_DrawLines = new List<DrawItem>();
        public List<DrawItem> m_DrawTriangles = new List<DrawItem>();
        public List<DrawItem> m_DrawQuad = new List<DrawItem>();
        /// <summary>
        /// Null items are not stored, and neither is any type other than line, triangle or quad.
        /// </summary>
        public void Add(DrawItem item)
        {
            if (null == item)
            {
                return;
            }
            switch (item.GetDrawType())
            {
                case DrawItem.DrawType.DT_LINE:
                    {
                        m_DrawLines.Add(item);
                        break;
                    }
                case DrawItem.DrawType.DT_TRIANGLE:
                    {
                        m_DrawTriangles.Add(item);
                        break;
                    }
                case DrawItem.DrawType.DT_QUAD:
                    {
                        m_DrawQuad.Add(item);
                        break;
                    }
            }
        }
        /// <summary>
        /// GLDraw calls this after each 3D draw pass.
        /// </summary>
        public void Clear()
        {
            m_DrawLines.Clear();
            m_DrawTriangles.Clear();
            m_DrawQuad.Clear();
        }
    }
}
