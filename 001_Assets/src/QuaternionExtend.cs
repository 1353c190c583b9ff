/*
 * Gives the signed shortest turn from the rotation's yaw to a target angle; yaw 350 with target 10
 * gives 20.
 */
using UnityEngine;

public static class QuaternionExtend
{
    public static float GetDeltaAngle(this Quaternion rotation, float targetAngle)
    {
        return Mathf.DeltaAngle(rotation.eulerAngles.y, targetAngle);
    }
}
