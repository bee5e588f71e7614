/*
 * Offsets and tilts the object locally in a walking bob whose frequency and size scale with Speed,
 * a value set from outside. Speed is normalised against _maxSpeed, and the bob is built from a
 * running phase. The result is eased toward its target so that speed changes do not snap.
 */
using UnityEngine;

public sealed class CameraHeadBob : MonoBehaviour
{
    [Header("Input")]
    [SerializeField]
    private float _speed;

    public float Speed
    {
        get => _speed;
        set => _speed = value;
    }

    [SerializeField]
    private float _maxSpeed = 6f;

    [Header("Bobbing")]
    [SerializeField]
    private float _frequency = 1.8f;

    [SerializeField]
    private float _amplitude = 0.05f;

    [SerializeField]
    private float _horizontalAmplitude = 0.025f;

    [Header("Rotation")]
    [SerializeField]
    private float _pitchAmount = 2f;

    [SerializeField]
    private float _rollAmount = 3f;

    [Header("Smoothing")]
    [SerializeField]
    private float _snappiness = 12f;

    [SerializeField]
    private float _returnSpeed = 8f;

    private float _phase;
    private Vector3 _targetPosition;
    private Vector3 _currentPosition;

    private Vector3 _targetRotation;
    private Vector3 _currentRotation;

    private void LateUpdate()
    {
        float dt = Time.deltaTime;

        // t is 0 at rest and 1 at or above _maxSpeed. For example, speed 3 with a max of 6 gives
        // 0.5, so the frequency stays at its base value and both amplitudes halve.
        float t = Mathf.Clamp01(_speed / _maxSpeed);

        float frequency = _frequency * Mathf.Lerp(0.5f, 1.5f, t);

        // The phase accumulates rather than being taken from time, so a change in frequency does
        // not make the bob jump.
        _phase += dt * frequency * Mathf.PI * 2f;

        float verticalBob = Mathf.Sin(_phase);
        float horizontalBob = Mathf.Cos(_phase);

        float amp = _amplitude * t;
        float hAmp = _horizontalAmplitude * t;

        // Taking Abs of the sine makes the height rise and fall twice per cycle, while the
        // sideways cosine sway completes once.
        _targetPosition = new Vector3(
            horizontalBob * hAmp,
            Mathf.Abs(verticalBob) * amp,
            0f
        );

        _targetRotation = new Vector3(
            -verticalBob * _pitchAmount * t,
            0f,
            -horizontalBob * _rollAmount * t
        );

        // Near standstill the targets, which t has already scaled almost to zero, are pulled
        // further toward rest.
        if (t < 0.01f)
        {
            _targetPosition = Vector3.Lerp(
                _targetPosition,
                Vector3.zero,
                _returnSpeed * dt
            );

            _targetRotation = Vector3.Lerp(
                _targetRotation,
                Vector3.zero,
                _returnSpeed * dt
            );
        }

        _currentPosition = Vector3.Lerp(
            _currentPosition,
            _targetPosition,
            _snappiness * dt
        );

        _currentRotation = Vector3.Lerp(
            _currentRotation,
            _targetRotation,
            _snappiness * dt
        );

        transform.localPosition = _currentPosition;
        transform.localRotation = Quaternion.Euler(_currentRotation);
    }
}
