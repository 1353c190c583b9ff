/*
 * Builds and samples smooth paths through a list of points. PathControlPointGenerator pads a path
 * with one mirrored point at each end, and Interp evaluates a Catmull-Rom spline over the padded
 * array. CalcPathLength sums the straight distances between points.
 */
using System;
using UnityEngine;

namespace Game.Tactical.View
{
    public static class PathSegment
    {
        public static Vector3[] PathControlPointGenerator(Vector3[] path)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (path.Length == 0) throw new ArgumentException("A path needs at least one point.", "path");

            var points = new Vector3[path.Length + 2];
            Array.Copy(path, 0, points, 1, path.Length);
            var last = path.Length - 1;
            // Each end is mirrored across its neighbour, so the path (0,0,0),(1,0,0) becomes
            // (-1,0,0),(0,0,0),(1,0,0),(2,0,0). A one-point path yields three copies of that
            // point, fewer than Interp accepts.
            points[0] = path[0] + (path[0] - path[Math.Min(1, last)]);
            points[points.Length - 1] = path[last] + (path[last] - path[Math.Max(0, last - 1)]);
            return points;
        }

        public static Vector3 Interp(Vector3[] points, float t)
        {
            if (points == null) throw new ArgumentNullException("points");
            if (points.Length < 4) throw new ArgumentException("A spline needs at least four control points.", "points");

            var sections = points.Length - 3;
            // t from 0 to 1 spans all n-3 sections. With six points, t = 0.5 gives section 1 and u
            // = 0.5, and t = 1 is clamped to section 2 with u = 1, landing exactly on points[4].
            var section = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
            section = Mathf.Max(section, 0);
            var u = t * sections - section;
            var a = points[section];
            var b = points[section + 1];
            var c = points[section + 2];
            var d = points[section + 3];
            return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
                + (2f * a - 5f * b + 4f * c - d) * (u * u)
                + (-a + c) * u
                + 2f * b);
        }

        public static float CalcPathLength(Vector3[] points, int startIndex)
        {
            if (points == null) throw new ArgumentNullException("points");

            var length = 0f;
            // A negative start counts from 0, and a start at or past the last index gives 0.
            for (var i = Math.Max(startIndex, 0); i < points.Length - 1; i++)
            {
                length += Vector3.Distance(points[i], points[i + 1]);
            }
            return length;
        }
    }
}
