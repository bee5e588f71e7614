/*
 * Produces camera recoil on this object's local transform. Each kick adds to a target offset, and
 * every frame that target eases back toward zero while the applied offset chases it, so a kick
 * rises quickly and then settles.
 */
using UnityEngine;

public sealed class CameraRecoil : MonoBehaviour
{
    [Header("Rotation Recoil")]
    [SerializeField] private Vector3 _rotationKick = new(-6.0f, 1.0f, 0.0f);
    [SerializeField] private float _randomYaw = 1.5f;
    [SerializeField] private float _randomRoll = 0.5f;

    [Header("Position Recoil")]
    [SerializeField] private Vector3 _positionKick = new(0.0f, 0.0f, -0.08f);

    [Header("Smoothing")]
    [SerializeField] private float _snappiness = 18.0f;
    [SerializeField] private float _returnSpeed = 10.0f;

    private Vector3 _targetRotation;
    private Vector3 _currentRotation;

    private Vector3 _targetPosition;
    private Vector3 _currentPosition;

    private void LateUpdate()
    {
        var dt = Time.deltaTime;

        // The target decays before the applied offset chases it. With returnSpeed 10 and dt 0.02
        // the factor is 0.2, so 80% of the target is kept each frame. Lerp clamps its factor, so a
        // speed times dt of 1 or more zeroes the target at once.
        _targetRotation = Vector3.Lerp(_targetRotation, Vector3.zero, _returnSpeed * dt);
        _targetPosition = Vector3.Lerp(_targetPosition, Vector3.zero, _returnSpeed * dt);

        _currentRotation = Vector3.Lerp(_currentRotation, _targetRotation, _snappiness * dt);
        _currentPosition = Vector3.Lerp(_currentPosition, _targetPosition, _snappiness * dt);

        transform.localRotation = Quaternion.Euler(_currentRotation);
        transform.localPosition = _currentPosition;
    }

    public void PerformRecoilKick()
    {
        // Kicks add up, so rapid shots stack before they decay. Yaw and roll get a fresh random
        // spread on each kick.
        _targetRotation += new Vector3(
            _rotationKick.x,
            _rotationKick.y + Random.Range(-_randomYaw, _randomYaw),
            _rotationKick.z + Random.Range(-_randomRoll, _randomRoll)
        );
        _targetPosition += _positionKick;
    }
}
