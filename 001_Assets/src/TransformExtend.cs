/*
 * Returns the yaw of the transform's forward vector in degrees: 0 along +Z, 90 along +X.
 */
using UnityEngine;

public static class TransformExtend
{
    public static float GetForwardAngle(this Transform transform)
    {
        var forward = transform.forward;
        return Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
    }
}
