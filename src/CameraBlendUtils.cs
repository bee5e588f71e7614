/*
 * Static camera helpers: one turns the distance and angle between two transforms into a clamped
 * blend duration, the other removes roll from a rotation while keeping its aim.
 */
using UnityEngine;

public static class CameraBlendUtils
{
    public static float ComputeBlendTime(
        Transform from,
        Transform to,
        float linearSpeed,
        float angularSpeed,
        float minTime = 0.05f,
        float maxTime = 5f)
    {
        // A non-positive linear speed returns 0 before the clamp, so minTime does not apply in
        // that case.
        if (linearSpeed <= 0f)
        {
            return 0f;
        }

        float distance = Vector3.Distance(from.position, to.position);

        float angle = Quaternion.Angle(from.rotation, to.rotation) * Mathf.Deg2Rad;

        float linearTime = linearSpeed > 0f ? distance / linearSpeed : 0f;
        float angularTime = angularSpeed > 0f ? angle / angularSpeed : 0f;

        // The slower motion sets the time: 4 m at 2 m/s takes 2 s and π/2 rad at π rad/s takes 0.5
        // s, so the result is 2 s, which is then clamped to [minTime, maxTime].
        return Mathf.Clamp(Mathf.Max(linearTime, angularTime), minTime, maxTime);
    }
    
    public static Quaternion NoRollRotation(Quaternion q)
    {
        Vector3 fwd = q * Vector3.forward;               // current aim
        if (fwd.sqrMagnitude < Mathf.Epsilon) fwd = Vector3.forward;

        // Build a rotation that looks along 'fwd' with world-up (no roll)
        return Quaternion.LookRotation(fwd.normalized, Vector3.up);
    }

}
