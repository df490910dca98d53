/*
 * Cuts a simple polygon (x, y of its points, in order) into triangles by ear clipping; Triangulate
 * gives three point indices per triangle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DriftwoodIsland
{
    public class Triangulator
    {
        private readonly List<Vector3> points;

        public Triangulator(List<Vector3> points)
        {
            this.points = points;
        }

        /// <summary>
        /// Walks a working list of point indices and cuts off one ear at a time until two are left.
        /// Each cut adds the ear's three original indices and drops its middle vertex. Fewer than
        /// three points give an empty list. For example, the square (0,0),(1,0),(1,1),(0,1) gives
        /// 3,0,1 and then 3,1,2: six indices, two triangles.
        /// </summary>
        public List<int> Triangulate()
        {
            List<int> indices = new List<int>();
            List<int> polygon = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                polygon.Add(i);
            }
            if (polygon.Count < 3)
            {
                return indices;
            }

            // A negative signed area means the points run clockwise. Reversing them gives the
            // counter-clockwise order that the convexity test in IsEar expects.
            if (Area() < 0)
            {
                polygon.Reverse();
            }

            // Caps the walk at n squared steps, so a polygon where no ear is ever found stops here
            // and returns only the triangles cut so far.
            int guard = polygon.Count * polygon.Count;
            for (int v = 0; polygon.Count > 2 && guard-- > 0; v = (v + 1) % polygon.Count)
            {
                int u = (v + polygon.Count - 1) % polygon.Count;
                int w = (v + 1) % polygon.Count;
                if (IsEar(polygon, u, v, w))
                {
                    indices.Add(polygon[u]);
                    indices.Add(polygon[v]);
                    indices.Add(polygon[w]);
                    polygon.RemoveAt(v);
                    // The vertex after the removed one has moved into slot v. Stepping back one
                    // lets the loop's increment land on it.
                    v = (v + polygon.Count - 1) % polygon.Count;
                }
            }
            return indices;
        }

        /// <summary>
        /// Shoelace formula over x and y (z is ignored): positive for counter-clockwise order. For
        /// example, the unit square listed counter-clockwise gives 1.
        /// </summary>
        private float Area()
        {
            float area = 0f;
            for (int p = points.Count - 1, q = 0; q < points.Count; p = q++)
            {
                area += points[p].x * points[q].y - points[q].x * points[p].y;
            }
            return area * 0.5f;
        }

        private bool IsEar(List<int> polygon, int u, int v, int w)
        {
            Vector2 a = points[polygon[u]], b = points[polygon[v]], c = points[polygon[w]];
            // The cross product of ab and ac must be above epsilon. A corner that turns clockwise,
            // or has three points in a line, is never an ear.
            if ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) <= Mathf.Epsilon)
            {
                return false;
            }

            // Any other remaining vertex inside the triangle or on its edge blocks the ear. u, v
            // and w are positions in the list, not point indices.
            for (int p = 0; p < polygon.Count; p++)
            {
                if (p != u && p != v && p != w && Inside(a, b, c, points[polygon[p]]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when p lies left of or on all three edges, which means inside or on the border of a
        /// counter-clockwise triangle.
        /// </summary>
        private static bool Inside(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
        {
            return (c.x - b.x) * (p.y - b.y) - (c.y - b.y) * (p.x - b.x) >= 0
                && (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x) >= 0
                && (a.x - c.x) * (p.y - c.y) - (a.y - c.y) * (p.x - c.x) >= 0;
        }
    }
}
