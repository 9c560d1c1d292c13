/*
 * Samples a Bezier curve, given as an array of control points, at evenly spaced parameter values.
 * It returns the sampled points and also gives back one unit tangent for each sample.
 * GetBezierCurves runs the sampling loop. It gets each point by repeated neighbour blending in
 * BezierInterpolation, and each tangent from the cubic derivative in GetBezierTangent, which uses
 * only the first four control points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    class BezierHelper
    {
        /// <summary>
        /// 获取一组贝塞尔曲线
        /// </summary>
        /// <param name="points">完整的点组</param>
        /// <param name="count">点的总数</param>
        /// <param name="step">步进值，数越小曲线越流畅</param>
        /// <returns></returns>
        public static Vector2[] GetBezierCurves(Vector2[] points, int count, float step, out List<Vector2> lstTangent)
        {
            lstTangent = new List<Vector2>();
            List<Vector2> resultPoints = new List<Vector2>();
            // setp is the curve parameter t. It is recomputed as sampleIndex * step rather than
            // summed, so float error does not build up. With step 0.25 the samples are t = 0,
            // 0.25, 0.5, 0.75 and 1, giving five points and five tangents.
            float setp = 0;
            int sampleIndex = 0;
            do
            {
                //得到相应控制点之间的坐标
                Vector2 resPoint = BezierInterpolation(setp, points, count);
                // Reads points[0] to points[3], so points needs at least four entries whatever
                // count is.
                lstTangent.Add(GetBezierTangent(setp, points[0], points[1], points[2], points[3]));
                sampleIndex++;
                setp = (float)(sampleIndex * step);
                resultPoints.Add(resPoint);
            } while (setp <= 1 && count > 1);
            return resultPoints.ToArray();
        }

        /// <summary>
        /// 获取给定步长内的插值
        /// </summary>
        private static Vector2 BezierInterpolation(float t, Vector2[] points, int count)
        {
            //至少要有1个点
            if (points.Length < 1)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            //承载临时计算结果
            Vector2[] tempPoints = new Vector2[count];
            //插值计算梯度值
            for (int n = 1; n < count; n++)
            {
                // Each pass blends neighbours and leaves one fewer valid entry. Writing
                // tempPoints[i] in place works because tempPoints[i + 1] is read before it is
                // overwritten. For count 3, t 0.5 and points (0,0), (2,0), (2,2), pass one gives
                // (1,0), (2,1) and pass two gives (1.5,0.5).
                for (int i = 0; i < count - n; i++)
                {
                    if (n == 1)
                    {
                        tempPoints[i].x = (float)(points[i].x * (1 - t) + points[i + 1].x * t);
                        tempPoints[i].y = (float)(points[i].y * (1 - t) + points[i + 1].y * t);
                    }
                    else
                    {
                        tempPoints[i].x = (float)(tempPoints[i].x * (1 - t) + tempPoints[i + 1].x * t);
                        tempPoints[i].y = (float)(tempPoints[i].y * (1 - t) + tempPoints[i + 1].y * t);
                    }
                }
            }
            //返回插值结果
            return tempPoints[0];
        }

        public static Vector3 GetBezierTangent(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            float M = 1.0f - t;
            float t2 = t * t;
            float M2 = M * M;
            float Mt = M * t;
            // The terms form the cubic derivative 3[-(1-t)^2 p0 + ((1-t)^2 - 2t(1-t)) p1 +
            // (2t(1-t) - t^2) p2 + t^2 p3]; at t = 0 it points from p0 to p1. The normalized
            // result is widened to a Vector3 with z set to zero.
            Vector2 result = -p0 * 3 * M2 * 1.0f;
            result += p1 * 3 * (M2 - 2 * Mt);
            result += p2 * 3 * (2 * Mt - t2);
            result += p3 * 3 * t2;
            return result.normalized;
        }
    }
}
