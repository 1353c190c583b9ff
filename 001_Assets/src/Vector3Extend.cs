/*
 * Converts between grid points and vectors on the XZ plane. From keeps y, and ToPoint rounds x and
 * z with halves to even, so 2.5 gives 2.
 */
using Evrino.MadDogs.GameParameters;
using UnityEngine;

public static class Vector3Extend
{
    public static Vector3 From(this Vector3 vector, Point point)
    {
        return new Vector3(point.X, vector.y, point.Y);
    }

    public static Point ToPoint(this Vector3 vector)
    {
        return new Point(Mathf.RoundToInt(vector.x), Mathf.RoundToInt(vector.z));
    }
}
