/*
 * Queues 3D and 2D primitives during a frame and draws them later with Unity's immediate-mode GL.
 * The public Draw* methods only build DrawItem objects. 3D items go into one of two Draw3DItems
 * buckets, chosen by the z-test flag. 2D items go into the plain 2D list or the UI list, chosen by
 * the UI flag, and are grouped into runs of the same type. PreGLDraw pushes the GL matrix;
 * PostGLDraw then draws and clears the 3D buckets and the 2D list, or PostGLUIDraw draws and
 * clears the UI list, and either one pops that matrix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core.IO;

namespace MinoLix
{
    public static class GLDraw
    {
        #region data
        /// <summary>
        /// GetLineMaterial creates this lazily. Every item uses it except DrawMaterialTexture
        /// items, which bring their own material.
        /// </summary>
        private static Material s_LineMaterial = null;
        /// <summary>
        /// Each inner list is a run of consecutive items of one DrawType, in the order they were
        /// queued. Add2DItem never creates an empty run, and Draw2DPure relies on that when it
        /// reads item[0].
        /// </summary>
        private static List<List<DrawItem>> s_Draw2DItems = new List<List<DrawItem>>();
        private static List<List<DrawItem>> s_DrawUIItems = new List<List<DrawItem>>();
        private static Draw3DItems s_Draw3DItemsWithZTest = new Draw3DItems();
        private static Draw3DItems s_Draw3DItemsNoZTest = new Draw3DItems();

        /// <summary>
        /// Both flags are read when an item is queued, not when it is drawn.
        /// </summary>
        private static bool s_bEnableZTest = false;
        private static bool s_bEnableUI = false;
        /// <summary>
        /// InitUITextures builds this atlas. UIUVs maps each source texture to its normalized rect
        /// in the atlas, and DrawTexture looks its texture up there.
        /// </summary>
        public static Texture2D UITextures = null;
        public static Dictionary<Texture2D, Rect> UIUVs = new Dictionary<Texture2D, Rect>();
        #endregion

        #region internal impl

        /// <summary>
        /// Packs all textures into one atlas of up to 8192 square with 2 pixels of padding, then
        /// records each texture's rect; rects[i] belongs to textures[i]. Any exception is logged
        /// and thrown again.
        /// </summary>
        public static void InitUITextures(Texture2D[] textures)
        {
            try
            {
                UITextures = new Texture2D(8192, 8192, TextureFormat.DXT5, false);
                Rect[] rects = UITextures.PackTextures(textures, 2, 8192, true);
                for (int i = 0; i < rects.Length; i++)
                    UIUVs[textures[i]] = rects[i];
            }
            catch (Exception ex)
            {
                StaticLogger.Error("InitUITextures " + ex);
                throw ex;
            }
        }

        /// <summary>
        /// Pair each call with exactly one PostGLDraw or PostGLUIDraw, which pops this matrix.
        /// </summary>
        public static void PreGLDraw()
        {
            GL.PushMatrix();
        }

        /// <summary>
        /// Returns the previous value so a caller can restore it after queueing UI items.
        /// </summary>
        public static bool EnableUI(bool bEnableUI)
        {
            bool bOldValue = s_bEnableUI;
            s_bEnableUI = bEnableUI;
            return bOldValue;
        }

        /// <summary>
        /// Same save-and-restore pattern. The flag decides which 3D bucket later items go into.
        /// </summary>
        public static bool EnableZTest(bool bEnableZTest)
        {
            bool bOldValue = s_bEnableZTest;
            s_bEnableZTest = bEnableZTest;
            return bOldValue;
        }

        /// <summary>
        /// The 3D pass runs before the 2D pass. Exceptions are logged and swallowed, and finally
        /// still pops the matrix that PreGLDraw pushed.
        /// </summary>
        public static void PostGLDraw(bool b3D = true)
        {
            try
            {
                if (b3D)
                    Draw3D();
                Draw2D();
            }
            catch (Exception e)
            {
                StaticLogger.Error("PostGLDraw " + e);
            }
            finally
            {
                GL.PopMatrix();
            }
        }

        /// <summary>
        /// Draws only the UI list; plain 2D and 3D items stay queued.
        /// </summary>
        public static void PostGLUIDraw()
        {
            try
            {
                DrawUI();
            }
            catch (Exception e)
            {
                StaticLogger.Error("PostGLUIDraw " + e);
            }
            finally
            {
                GL.PopMatrix();
            }
        }

        /// <summary>
        /// Blend, cull and _ZTest are reset on every call, so a caller's own _ZTest change must
        /// come after its last GetLineMaterial call and before SetPass. HideAndDontSave keeps the
        /// material out of the hierarchy and out of saved scenes.
        /// </summary>
        static Material GetLineMaterial()
        {
            if (null == s_LineMaterial)
            {
                s_LineMaterial = new Material(Shader.Find("Custom/UIAlphaShader"));
                s_LineMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            // Standard alpha blending: the source weighted by its alpha plus the destination
            // weighted by one minus that alpha.
            s_LineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            s_LineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            s_LineMaterial.SetInt("_Cull", 0);
            s_LineMaterial.SetInt("_ZTest", 0);
            return s_LineMaterial;
        }

        /// <summary>
        /// Draws the bucket without z-test first, with _ZTest left at 0 by GetLineMaterial, then
        /// the z-tested bucket with LessEqual; both passes write depth.
        /// </summary>
        static void Draw3D()
        {
            Material mat = GetLineMaterial();
            mat.SetInt("_ZWrite", 1);
            mat.SetPass(0);
            Draw3DPure(ref s_Draw3DItemsNoZTest);

            // GetLineMaterial returns the same cached object as mat, so this changes mat, and
            // SetPass must run again for the new value to apply.
            GLDraw.GetLineMaterial().SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.LessEqual);
            mat.SetPass(0);
            Draw3DPure(ref s_Draw3DItemsWithZTest);
        }

        /// <summary>
        /// Draws lines, then triangles, then quads, so the order across types does not follow queue
        /// order. The buckets are emptied afterwards.
        /// </summary>
        static void Draw3DPure(ref Draw3DItems items)
        {
            GL.Begin(GL.LINES);
            for (int i = 0; i < items.m_DrawLines.Count; i++)
            {
                items.m_DrawLines[i].Draw();
            }
            GL.End();

            GL.Begin(GL.TRIANGLES);

            for (int i = 0; i < items.m_DrawTriangles.Count; i++)
            {
                items.m_DrawTriangles[i].Draw();
            }
            GL.End();

            GL.Begin(GL.QUADS);
            for (int i = 0; i < items.m_DrawQuad.Count; i++)
            {
                items.m_DrawQuad[i].Draw();
            }
            GL.End();

            items.Clear();
        }

        static void Draw2D()
        {
            Draw2DPure(ref s_Draw2DItems);
        }

        static void DrawUI()
        {
            Draw2DPure(ref s_DrawUIItems);
        }

        /// <summary>
        /// Loads a pixel matrix so 2D positions are screen pixels. It draws each run in order, with
        /// the setup chosen by the type of the run's first item, then restores the matrix and
        /// clears the list.
        /// </summary>
        static void Draw2DPure(ref List<List<DrawItem>> drawItems)
        {
            GL.PushMatrix();
            GL.LoadPixelMatrix();
            for (int j = 0; j < drawItems.Count; j++)
            {
                List<DrawItem> item = drawItems[j];

                // Each strip gets its own Begin/End, because one TRIANGLE_STRIP batch would join
                // consecutive strips with extra triangles.
                if (item[0].GetDrawType() == DrawItem.DrawType.DT_TRIANGLE_STRIP)
                {
                    GetLineMaterial().SetInt("_ZWrite", 0);
                    GetLineMaterial().SetPass(0);
                    for (int i = 0; i < item.Count; i++)
                    {
                        GL.Begin(GL.TRIANGLE_STRIP);
                        item[i].Draw();
                        GL.End();
                    }
                }
                else if (item[0].GetDrawType() == DrawItem.DrawType.DT_TEXTURE && UITextures != null)
                {
                    // Textured triangles use pass 1 with the atlas as _MainTex; this branch needs
                    // the atlas that InitUITextures builds.
                    GetLineMaterial().SetInt("_ZWrite", 0);
                    GetLineMaterial().SetTexture("_MainTex", UITextures);
                    GetLineMaterial().SetPass(1);
                    for (int i = 0; i < item.Count; i++)
                    {
                        GL.Begin(GL.TRIANGLES);
                        item[i].Draw();
                        GL.End();
                    }
                }
                else if (item[0].GetDrawType() == DrawItem.DrawType.DT_MATERIALTEXTURE)
                {
                    for (int i = 0; i < item.Count; i++)
                    {
                        // Items can carry different materials and passes, so SetPass runs per
                        // item. Three vertices in a TRIANGLE_STRIP make one triangle.
                        DrawMaterialTexture texItem = item[i] as DrawMaterialTexture;

                        texItem.m_mat.SetPass(texItem.m_Pass);
                        GL.Begin(GL.TRIANGLE_STRIP);
                        item[i].Draw();
                        GL.End();
                    }
                }
                else
                {
                    // Lines, triangles and quads share one Begin/End per run, so a run of 100
                    // lines is one GL batch.
                    GetLineMaterial().SetInt("_ZWrite", 0);
                    GetLineMaterial().SetPass(0);
                    DrawItem.DrawType dT = item[0].GetDrawType();
                    switch (dT)
                    {
                        case DrawItem.DrawType.DT_LINE:
                            GL.Begin(GL.LINES);
                            break;
                        case DrawItem.DrawType.DT_TRIANGLE:
                            GL.Begin(GL.TRIANGLES);
                            break;
                        case DrawItem.DrawType.DT_QUAD:
                        default:
                            GL.Begin(GL.QUADS);
                            break;
                    }
                    for (int i = 0; i < item.Count; i++)
                    {
                        item[i].Draw();
                    }
                    GL.End();
                }
            }
            GL.PopMatrix();
            drawItems.Clear();
        }

        /// <summary>
        /// Appends to the last run when its type matches, otherwise starts a new run. For example,
        /// line, line, triangle, line gives runs [line, line], [triangle], [line], which keeps the
        /// order between types.
        /// </summary>
        static void Add2DItem(DrawItem item)
        {
            List<List<DrawItem>> drawItems = s_Draw2DItems;
            if (s_bEnableUI)
                drawItems = s_DrawUIItems;
            if (drawItems.Count > 0)
            {
                List<DrawItem> last = drawItems[drawItems.Count - 1];
                if (last[0].GetDrawType() == item.GetDrawType())
                {
                    last.Add(item);
                    return;
                }
            }

            List<DrawItem> Items = new List<DrawItem>();
            Items.Add(item);
            drawItems.Add(Items);
        }

        /// <summary>
        /// The bucket is chosen by s_bEnableZTest at the moment of this call.
        /// </summary>
        static void Add3DItem(DrawItem item)
        {
            if (s_bEnableZTest)
                s_Draw3DItemsWithZTest.Add(item);
            else
                s_Draw3DItemsNoZTest.Add(item);
        }

        #endregion

        #region 提供接口

        public static void DrawLine3D(Vector3 vStart, Vector3 vEnd, Color color)
        {
            Add3DItem(new DrawLine(vStart, vEnd, color));
        }

        public static void DrawLine2D(Vector2 vStart, Vector2 vEnd, Color color)
        {
            Add2DItem(new DrawLine(vStart, vEnd, color));
        }

        public static void DrawTriangle3D(Vector3 v1, Vector3 v2, Vector3 v3, Color color)
        {
            Add3DItem(new DrawTriangle(v1, v2, v3, color));
        }

        public static void DrawTriangle2D(Vector2 v1, Vector2 v2, Vector2 v3, Color color)
        {
            Add2DItem(new DrawTriangle(v1, v2, v3, color));
        }

        /// <summary>
        /// Builds a closed tube. It makes a ring of radius fThick/2 around vStart with vDir as the
        /// axis argument, copies that ring shifted by vDir to vEnd, then emits two cap triangles
        /// and two side triangles for each pair of neighboring ring points. An empty ring queues
        /// nothing.
        /// </summary>
        public static void DrawThickLine3D(Vector3 vStart, Vector3 vEnd, Color color, uint nNumSides, float fThick)
        {
            Vector3 vDir = vEnd - vStart;

            Vector3[] vCirCle1 = CGMath.CirclePoints(vStart, vDir, fThick * 0.5f, nNumSides);
            if (vCirCle1.Length < 1)
            {
                return;
            }

            Vector3[] vCirCle2 = new Vector3[vCirCle1.Length];
            for (int i = 0; i < vCirCle1.Length; i++)
            {
                vCirCle2[i] = vCirCle1[i] + vDir;
            }

            // Pairs point i with i+1, so a ring of n points yields n-1 segments.
            int nCirCleLen = vCirCle1.Length - 1;
            for (int i = 0; i < nCirCleLen; i++)
            {
                GLDraw.DrawTriangle3D(vCirCle1[i], vCirCle1[i + 1], vStart, color);
                GLDraw.DrawTriangle3D(vCirCle2[i], vCirCle2[i + 1], vEnd, color);
                GLDraw.DrawTriangle3D(vCirCle1[i], vCirCle1[i + 1], vCirCle2[i], color);
                GLDraw.DrawTriangle3D(vCirCle1[i + 1], vCirCle2[i + 1], vCirCle2[i], color);

            }
        }
        public static void DrawQuad3D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, Color color)
        {
            Add3DItem(new DrawQuad(v1, v2, v3, v4, color));
        }
        public static void DrawQuad2D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, Color color)
        {
            Add2DItem(new DrawQuad(v1, v2, v3, v4, color));
        }
        public static void DrawTritrip2D(Vector2[] arrPoints, Color color)
        {
            // Fewer than three points queue nothing. Otherwise the points become Vector3 with z
            // set to 0 and are stored as one strip.
            if (3 > arrPoints.Length)
            {
                return;
            }
            Vector3[] arr3D = new Vector3[arrPoints.Length];
            for (int i = 0; i < arr3D.Length; i++)
            {
                arr3D[i] = arrPoints[i];
            }
            Add2DItem(new DrawTriStrip(arr3D, color));
        }

        public static void DrawCircle3D(Vector3 vCenter, Vector3 vNormal, float fRadius, uint nNumSides, Color color)
        {
            // Radii below 0.001 queue nothing.
            if (fRadius < 0.001f)
            {
                return;
            }
            DrawLine3Ds(CGMath.CirclePoints(vCenter, vNormal, fRadius, nNumSides), color);
        }

        public static void DrawCircle3D(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color)
        {
            if (fRadius < 0.001f)
            {
                return;
            }
            DrawLine3Ds(CGMath.CirclePoints(vCenter, vX, vY, fRadius, nNumSides), color);
        }

        public static void DrawThickCircle3D(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color, float fThick = 0.01f)
        {
            if (fRadius < 0.001f)
            {
                return;
            }
            Vector3[] vCircle = CGMath.CirclePoints(vCenter, vX, vY, fRadius, nNumSides);
            // A 32-point cross-section ring of radius fThick/2 around the first circle point, with
            // the first segment's direction as the axis argument. At least two circle points are
            // needed here.
            Vector3[] vLastCircle = CGMath.CirclePoints(vCircle[0], vCircle[1] - vCircle[0], fThick * 0.5f, 32);
            int nCircleLength = vCircle.Length - 1;
            int nThickLength = vLastCircle.Length - 1;
            for (int i = 0; i < nCircleLength; i++)
            {
                Vector3[] vCurCircle = new Vector3[vLastCircle.Length];
                for (int k = 0; k < vCurCircle.Length; k++)
                {
                    // Each next ring is the previous one translated along the current segment, not
                    // rotated, so every cross-section keeps the orientation of the first one.
                    vCurCircle[k] = vLastCircle[k] + (vCircle[i + 1] - vCircle[i]);
                }
                for (int j = 0; j < nThickLength; j++)
                {
                    GLDraw.DrawTriangle3D(vLastCircle[j], vLastCircle[j + 1], vCircle[i], color);
                    GLDraw.DrawTriangle3D(vCurCircle[j], vCurCircle[j + 1], vCircle[i + 1], color);
                    GLDraw.DrawTriangle3D(vLastCircle[j], vLastCircle[j + 1], vCurCircle[j], color);
                    GLDraw.DrawTriangle3D(vLastCircle[j + 1], vCurCircle[j + 1], vCurCircle[j], color);
                }
                vLastCircle = vCurCircle;
            }
        }
        public static void DrawCircleWithDarkSide(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color, Vector3 vDarkDir, float fDark)
        {
            if (fRadius < 0.001f)
            {
                return;
            }
            Vector3[] vCircle = CGMath.CirclePoints(vCenter, vX, vY, fRadius, nNumSides);
            // When vDarkDir has dot products within 0.01 of zero with both axes, no side is dark
            // and the outline is drawn in a single color.
            if (true == CGMath.IsZeroFloat(Vector3.Dot(vX, vDarkDir), 0.01f)
                && true == CGMath.IsZeroFloat(Vector3.Dot(vY, vDarkDir), 0.01f))
            {
                DrawLine3Ds(vCircle, color);
                return;
            }

            int nCircleLength = vCircle.Length - 1;
            for (int i = 0; i < nCircleLength; i++)
            {
                Vector3 vToPos = vCircle[i] - vCenter;
                Vector3 vToPos1 = vCircle[i + 1] - vCenter;
                // Darkens only segments with both ends on the positive side of vDarkDir. Color
                // times float scales alpha too, so an fDark of 0.5 also halves opacity.
                if (Vector3.Dot(vToPos, vDarkDir) > 0.0 && Vector3.Dot(vToPos1, vDarkDir) > 0.0)
                {
                    DrawLine3D(vCircle[i], vCircle[i + 1], color * fDark);
                }
                else
                {
                    DrawLine3D(vCircle[i], vCircle[i + 1], color);
                }
            }

        }
        public static void DrawHalfCircle3D(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color, bool bIncDaimeter = true)
        {
            if (fRadius < 0.001f)
            {
                return;
            }
            DrawLine3Ds(CGMath.HalfCirclePoints(vCenter, vX, vY, fRadius, nNumSides, bIncDaimeter), color);
        }
        public static void DrawThickHalfCircle3D(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color, bool bIncDaimeter = true, float fThick = 0.01f)
        {
            if (fRadius < 0.001f)
            {
                return;
            }
            Vector3[] vCircle = CGMath.HalfCirclePoints(vCenter, vX, vY, fRadius, nNumSides, bIncDaimeter);
            int nCircleLength = vCircle.Length - 1;
            for (int i = 0; i < nCircleLength; i++)
            {
                // Each arc segment becomes its own 32-sided thick line, with caps at both ends.
                DrawThickLine3D(vCircle[i], vCircle[i + 1], color, 32, fThick);
            }
        }
        public static void DrawLine3Ds(Vector3[] Vertices, Color color)
        {
            // A null array or fewer than two points draws nothing; n points give n-1 connected
            // lines.
            int Length = Vertices != null ? Vertices.Length : 0;
            if (Length < 2)
            {
                return;
            }
            Length--;
            for (int i = 0; i < Length; i++)
            {
                DrawLine3D(Vertices[i], Vertices[i + 1], color);
            }
        }
        public static void DrawThickLine3Ds(Vector3[] Vertices, Color color, uint nSideNums, float fThick)
        {
            int Length = Vertices != null ? Vertices.Length : 0;
            if (Length < 2)
            {
                return;
            }
            Length--;
            for (int i = 0; i < Length; i++)
            {
                DrawThickLine3D(Vertices[i], Vertices[i + 1], color, nSideNums, fThick);
            }
        }
        /// <summary>
        /// Each segment is drawn in its own color.
        /// </summary>
        public static void DrawLine2Ds(ColorSegment2D[] arrSegment)
        {
            if (null == arrSegment || 0 == arrSegment.Length)
            {
                return;
            }
            for (int i = 0; i < arrSegment.Length; i++)
            {
                DrawLine2D(arrSegment[i].Start, arrSegment[i].End, arrSegment[i].m_Color);
            }
        }
        public static void DrawLine2DsWithTriangle(ColorSegment2D[] arrSegment)
        {
            if (null == arrSegment || 0 == arrSegment.Length)
            {
                return;
            }
            // The loop ends at Length-2. With 5 segments, for example, only indices 0, 1 and 2 are
            // drawn, and only index 0 gets arrowheads.
            for (int i = 0; i < arrSegment.Length - 2; i++)
            {
                ColorSegment2D cs = arrSegment[i];
                DrawLine2D(cs.Start, cs.End, cs.m_Color);
                if (i % 3 == 0)
                {
                    Vector2 vDir = cs.End - cs.Start;
                    Vector2 vX = vDir.normalized;
                    Vector2 vY = CGMath.VectorNormal(vDir).normalized;
                    // Adds gray triangles 5 pixels deep and 10 wide, with their tips at Start and
                    // End and their bases lying toward the middle of the segment.
                    DrawTriangle2D(cs.Start, cs.Start + vX * 5 + vY * 5, cs.Start + vX * 5 - vY * 5, Color.gray);
                    DrawTriangle2D(cs.End, cs.End - vX * 5 + vY * 5, cs.End - vX * 5 - vY * 5, Color.gray);
                }
            }
        }

        public static void DrawCircleCone(Vector3 vCenter, Vector3 vTop, float fRadius, Color color, uint nNumSides = 100)
        {
            // Joins each ring segment both to the apex and to the base center, so the cone is
            // closed.
            Vector3[] vCircle = CGMath.CirclePoints(vCenter, vTop - vCenter, fRadius, nNumSides);
            if (vCircle.Length < 1)
            {
                return;
            }
            int nCircleLength = vCircle.Length - 1;
            for (int i = 0; i < nCircleLength; i++)
            {
                GLDraw.DrawTriangle3D(vCircle[i], vCircle[i + 1], vTop, color);
                GLDraw.DrawTriangle3D(vCircle[i], vCircle[i + 1], vCenter, color);
            }
        }
        public static void DrawCube(Vector3 vCenter, Vector3 vUp, Vector3 vForward, float fRadius, Color color)
        {
            Vector3[] vCube = CGMath.CubePoints(vCenter, vUp, vForward, fRadius);
            // Each four consecutive points from CubePoints become one quad.
            for (int i = 0; i < vCube.Length; i += 4)
            {
                GLDraw.DrawQuad3D(vCube[i], vCube[i + 1], vCube[i + 2], vCube[i + 3], color);
            }
        }
        public static void DrawCylinder(Vector3 vStart, Vector3 vEnd, float fRadius, Color color, uint nNumSides = 100)
        {
            // The thickness is a diameter, so the tube radius equals fRadius.
            GLDraw.DrawThickLine3D(vStart, vEnd, color, nNumSides, fRadius * 2.0f);
        }

        public static void DrawCircle2D(Vector2 vCenter, float fRadius, Color color, uint nNumSides = 64)
        {
            // The Vector2 arguments convert to Vector3 with z set to 0.
            Vector3[] vCircle = CGMath.CirclePoints(vCenter, Vector2.right, Vector2.up, fRadius, nNumSides);
            if (vCircle.Length < 1)
            {
                return;
            }
            int nCircleLength = vCircle.Length - 1;
            for (int i = 0; i < nCircleLength; i++)
            {
                DrawLine2D(vCircle[i], vCircle[i + 1], color);
            }
        }

        public static void DrawRoundFace2D(Vector2 vCenter, float fRadius, Color color, uint nNumSides = 64)
        {
            Vector3[] vCircle = CGMath.CirclePoints(vCenter, Vector2.right, Vector2.up, fRadius, nNumSides);
            if (vCircle.Length < 1)
            {
                return;
            }
            int nCircleLength = vCircle.Length - 1;
            // A filled disc, drawn as a fan of triangles from each pair of neighboring ring points
            // to the center.
            for (int i = 0; i < nCircleLength; i++)
            {
                DrawTriangle2D(vCircle[i], vCircle[i + 1], vCenter, color);
            }
        }

        public static void DrawSectorFace2D(Vector2 vCenter, Vector2 axilsX, Vector2 axilsY, float angle, float fRadius, Color color, out Vector3 sectorVertex, uint nNumSides = 64)
        {
            // SectorPoints sets sectorVertex even when the method then draws nothing.
            Vector3[] vCircle = CGMath.SectorPoints(vCenter, axilsX, axilsY, angle, fRadius, out sectorVertex, nNumSides);
            if (vCircle.Length < 1)
            {
                return;
            }
            int nCircleLength = vCircle.Length - 1;
            for (int i = 0; i < nCircleLength; i++)
            {
                DrawTriangle2D(vCircle[i], vCircle[i + 1], vCenter, color);
            }
        }

        public static void DrawDashLine2D(Vector2 vStart, Vector2 vEnd, Color color, float fDashLineLength = 10f)
        {
            // Dashes shorter than 2 are raised to 2.
            if (fDashLineLength < 2.0f)
            {
                fDashLineLength = 2.0f;
            }
            Vector2 vDir = (vEnd - vStart).normalized;
            float fLength = CGMath.VectorSize(vEnd - vStart);
            // Short lines are drawn solid; with a dash of 10, a line must be longer than about
            // 33.3 to be dashed.
            if (fLength * 0.3f <= fDashLineLength)
            {
                DrawLine2D(vStart, vEnd, color);
                return;
            }
            Vector2 vTmp = Vector2.zero;
            Vector2 vDirLength = vDir * fDashLineLength;
            // Each step covers a dash plus an equal gap. Length 100 with dash 10 gives 5 dashes at
            // 0-10, 20-30 and so on up to 80-90, leaving vStart at 100.
            int nDashLineNum = (int)(fLength / (fDashLineLength * 2));
            for (uint i = 0; i < nDashLineNum; i++)
            {
                vTmp = vStart + vDirLength;
                DrawLine2D(vStart, vTmp, color);
                vStart = vTmp + vDirLength;
            }
            // Draws the tail from the end of the last gap. Length 105 adds 100-105; length 100
            // adds nothing.
            if (false == CGMath.IsZeroVector2(vStart - vEnd, 0.001f))
            {
                DrawLine2D(vStart, vEnd, color);
            }
        }

        // v1, v2, v3 逆时针
        public static void DrawTriangle2D(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 uv1, Vector2 uv2, Vector2 uv3, Texture2D texture, Material mat)
        {
            // 贴图需要用三角形和quad需要使用四角形进行绘制
            Add2DItem(new DrawTexture(v1, v2, v3, uv1, uv2, uv3, texture, mat));
        }

        /// <summary>
        /// Material items default to pass 3.
        /// </summary>
        public static void DrawTexture2D(Vector3[] points, Vector2[] uvs, Material mat, int nPass = 3)
        {
            Add2DItem(new DrawMaterialTexture(points, uvs, mat, nPass));
        }

        /// <summary>
        /// Splits the quad into triangles 0-1-2 and 0-2-3, both mapped into the atlas.
        /// </summary>
        public static void DrawQuad2D(List<Vector2> arrVertex, List<Vector2> arrUV, Texture2D texture)
        {
            Add2DItem(new DrawTexture(arrVertex[0], arrVertex[1], arrVertex[2], arrUV[0], arrUV[1], arrUV[2], texture));
            Add2DItem(new DrawTexture(arrVertex[0], arrVertex[2], arrVertex[3], arrUV[0], arrUV[2], arrUV[3], texture));
        }

        /// <summary>
        /// Same split into two triangles, each drawn with mat and pass.
        /// </summary>
        public static void DrawQuad2D(List<Vector2> arrVertex, List<Vector2> arrUV, Material mat, int pass = 3)
        {
            Add2DItem(new DrawMaterialTexture(new Vector3[] { arrVertex[0], arrVertex[1], arrVertex[2] },
                new Vector2[] { arrUV[0], arrUV[1], arrUV[2] }, mat, pass));
            Add2DItem(new DrawMaterialTexture(new Vector3[] { arrVertex[0], arrVertex[2], arrVertex[3] },
                new Vector2[] { arrUV[0], arrUV[2], arrUV[3] }, mat, pass));
        }
        #endregion
    }
}
