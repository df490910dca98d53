/*
 * The convex hull of points in the plane (x, y; z is carried along), counter-clockwise, by
 * Andrew's monotone chain.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DriftwoodIsland
{
    public static class ConvexHull
    {
        public static List<Vector3> convex_hull(List<Vector3> points)
        {
            // Sorting by x then y lets the two passes build the lower and upper chains; fewer than
            // three points come back sorted as they are.
            List<Vector3> sorted = points.OrderBy(p => p.x).ThenBy(p => p.y).ToList();
            if (sorted.Count < 3)
            {
                return sorted;
            }

            // Two slots per point bound the hull's length across both passes.
            Vector3[] hull = new Vector3[2 * sorted.Count];
            int k = 0;
            for (int i = 0; i < sorted.Count; i++)
            {
                // Pops points while the last two and the new point fail to turn counter-clockwise;
                // a cross product of 0 also pops, so collinear points are left out.
                while (k >= 2 && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0)
                {
                    k--;
                }
                hull[k++] = sorted[i];
            }

            // Setting lower to k + 1 keeps the upper pass from popping the finished lower chain.
            for (int i = sorted.Count - 2, lower = k + 1; i >= 0; i--)
            {
                while (k >= lower && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0)
                {
                    k--;
                }
                hull[k++] = sorted[i];
            }

            // The last point added repeats the first, so it is dropped. For the square (0,0),
            // (1,0), (1,1), (0,1), k ends at 5 and four points are returned.
            return hull.Take(k - 1).ToList();
        }

        private static float Cross(Vector3 o, Vector3 a, Vector3 b)
        {
            return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
        }
    }
}
