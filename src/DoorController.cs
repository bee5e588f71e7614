/*
 * Swings a door between its starting local rotation and that rotation turned by _openAngle about a
 * local axis, with easing over a set duration. Opening is driven by the linked QTE gate's Clicked
 * event. When an opening swing finishes, the gate is marked complete and DoorOpened is raised, so
 * the camera waypoint waits until the door is open.
 */
using System;
using System.Collections;
using UnityEngine;

public class DoorController : MonoBehaviour
{
    [SerializeField]
    private float _openAngle = -116f; // Rotation in degrees around the rotation axis

    [SerializeField]
    private float _durationSeconds = 1f; // How long it takes to swing open

    [SerializeField]
    private Vector3 _rotationAxis = Vector3.up; // Local axis to rotate around

    [SerializeField]
    private CameraQteGate _qteGate = null;

    [SerializeField]
    private Transform _doorTransform = null;

    public Action DoorOpened = null;

    private Quaternion _closedRotation;
    private Coroutine _animationRoutine;
    private bool _isOpen = false;

    private void Awake()
    {
        if (_doorTransform == null)
        {
            _doorTransform = transform;
        }

        // The closed pose is captured once. The open target is always built from it, never from
        // the current rotation.
        _closedRotation = _doorTransform.localRotation;
    }

    private void OnEnable()
    {
        _qteGate.Clicked += HandleQteClicked;
    }

    private void OnDisable()
    {
        _qteGate.Clicked -= HandleQteClicked;
    }

    private void HandleQteClicked()
    {
        SetOpen(true);
    }

    public void SetOpen(bool open)
    {
        // A request for the state already set is ignored, so repeated clicks do not restart the
        // swing.
        if (_isOpen == open)
        {
            return;
        }

        _isOpen = open;

        // Cancel any running animation
        if (_animationRoutine != null)
        {
            StopCoroutine(_animationRoutine);
        }

        // With the defaults, the open target is the closed pose turned -116 degrees about its
        // local up axis.
        Quaternion targetRotation = open
            ? _closedRotation * Quaternion.AngleAxis(_openAngle, _rotationAxis.normalized)
            : _closedRotation;

        _animationRoutine = StartCoroutine(AnimateDoor(targetRotation, open));
    }

    public void Toggle()
    {
        SetOpen(!_isOpen);
    }

    private IEnumerator AnimateDoor(Quaternion targetRotation, bool opening)
    {
        // The swing starts from the current rotation, so reversing mid-swing continues from where
        // the door stopped, over the full duration again.
        Quaternion startRotation = _doorTransform.localRotation;

        // Instant change if duration is zero or negative
        if (_durationSeconds <= 0f)
        {
            _doorTransform.localRotation = targetRotation;
            if (opening)
            {
                OnGateOpened();
            }
            yield break;
        }

        float elapsed = 0f;
        while (elapsed < _durationSeconds)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / _durationSeconds);

            // Smoothing (ease-in-out)
            t = Mathf.SmoothStep(0f, 1f, t);

            _doorTransform.localRotation = Quaternion.Slerp(startRotation, targetRotation, t);
            yield return null;
        }

        // Snap to exact target to avoid precision drift
        _doorTransform.localRotation = targetRotation;
        _animationRoutine = null;
        if (opening)
        {
            OnGateOpened();
        }
    }

    public void OnGateOpened()
    {
        _qteGate.MarkComplete();
        DoorOpened?.Invoke();
    }
}
