/*
 * Tilts a pivot a few degrees toward the mouse pointer. The pointer becomes a -1..1 offset from
 * screen centre, which a circular dead zone and a response curve then shape. The resulting yaw and
 * pitch are eased in at a rate that does not depend on frame rate. Only the pivot's local rotation
 * is written.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraConstrainedLookAround : MonoBehaviour
{
    [Header("Rotation Limits")]
    [Tooltip("Maximum horizontal rotation")]
    [SerializeField]
    private float _maxYaw = 8f;

    [Tooltip("Maximum vertical rotation")]
    [SerializeField]
    private float _maxPitch = 5f;

    [Header("Screen Mapping")]
    [Tooltip("Radius of a circle in the screen center in normalized screen coordinates in which the input is ignored")]
    [SerializeField, Min(0)]
    private float _deadZoneRadius = 0.5f;

    [SerializeField]
    private AnimationCurve _responseCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("Smoothing")]
    [SerializeField]
    private float _smoothSpeed = 8f;

    [SerializeField]
    private Transform _pivot;

    private Vector2 _currentAngles;

    private void Reset()
    {
        _pivot = transform;
    }

    void LateUpdate()
    {
        var mouseNormalizedPosition = GetNormalizedMousePosition();

        if (_deadZoneRadius != 0)
        {
            mouseNormalizedPosition = ApplyDeadZone(mouseNormalizedPosition, _deadZoneRadius);
        }

        var yawNormalized = EvaluateCurveSigned(_responseCurve, mouseNormalizedPosition.x);
        var pitchNormalized = EvaluateCurveSigned(_responseCurve, mouseNormalizedPosition.y);

        // Pitch is negated so that moving the pointer up gives a negative X angle, which tilts the
        // view upward.
        var targetAngles = new Vector2(
            -pitchNormalized * _maxPitch,
            yawNormalized * _maxYaw
        );

        // A blend of 1 - exp(-speed*dt) keeps the easing independent of frame rate. At speed 8 and
        // dt 1/60, about 12.5% of the remaining gap closes each frame.
        _currentAngles = Vector2.Lerp(
            _currentAngles,
            targetAngles,
            1f - Mathf.Exp(-_smoothSpeed * Time.deltaTime)
        );

        _pivot.localRotation = Quaternion.Euler(
            _currentAngles.x,
            _currentAngles.y,
            0f
        );
    }

    private Vector2 GetNormalizedMousePosition()
    {
        if (Mouse.current == null)
        {
            return Vector2.zero;
        }

        var position = Mouse.current.position.ReadValue();

        var centerX = 0.5f * Screen.width;
        var centerY = 0.5f * Screen.height;

        // A zero-size screen would cause a divide by zero below, so no input is reported.
        if (centerX <= 0f || centerY <= 0f)
        {
            return Vector2.zero;
        }

        var x = (position.x - centerX) / centerX;
        var y = (position.y - centerY) / centerY;

        return Vector2.ClampMagnitude(
            new Vector2(x, y),
            1f
        );
    }

    private static Vector2 ApplyDeadZone(Vector2 input, float deadZone)
    {
        var magnitude = input.magnitude;

        if (magnitude <= deadZone)
        {
            return Vector2.zero;
        }

        // Remaps the range outside the dead zone so output starts at zero at its edge. With radius
        // 0.5, a magnitude of 0.75 becomes 0.5 in the same direction.
        var adjusted = Mathf.InverseLerp(deadZone, 1f, magnitude);
        return input.normalized * adjusted;
    }

    private static float EvaluateCurveSigned(AnimationCurve curve, float value)
    {
        // The curve is applied to the magnitude and the sign is restored, so the curve only needs
        // 0..1 and both sides respond symmetrically.
        var sign = Mathf.Sign(value);
        var magnitude = Mathf.Abs(value);

        return sign * curve.Evaluate(magnitude);
    }
}
