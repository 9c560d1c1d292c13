/*
 * A mutable point in double precision that converts to and from Unity's Vector2, narrowing to
 * float on the way out.
 */
using UnityEngine;

namespace MinoLix.GPCWrapper
{
    public class Vertex
    {
        public double X;
        public double Y;

        public Vertex(double fX, double fY)
        {
            X = fX;
            Y = fY;
        }

        public Vertex(Vector2 v) : this(v.x, v.y)
        {
        }

        public Vector2 ToVector2()
        {
            return new Vector2((float)X, (float)Y);
        }
    }
}
