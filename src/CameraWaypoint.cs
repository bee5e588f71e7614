/*
 * Holds one camera stop's settings (speed, turn limits, rotation blend, easing distances, waits
 * and continuation) and a lifecycle driven from outside through Enter, FinishWaiting, Tick, Exit
 * and MarkComplete. Each step raises a C# event and fires the matching scene trigger when one is
 * assigned. Gate components react to Started and report back through MarkComplete. Entering also
 * sets the crosshair mode from the control mode, and completion is raised at most once per
 * instance.
 */
using UnityEngine;
using System;

public class CameraWaypoint : MonoBehaviour
{
    [Header("Movement")]
    [Tooltip("Meters per second.")]
    [SerializeField]
    [Min(0.0f)]
    private float _speed = 2.0f;

    [Tooltip("Max degrees per second the rotation can change.")]
    [SerializeField]
    [Min(0.0f)]
    private float _angularSpeed = 720.0f;

    [SerializeField]
    [Tooltip("Whether angular speed should be interpolated between current and next waypoint.")]
    private bool _angularSpeedInterpolation = true;

    [Min(0.0f)]
    [Tooltip("Distance from the end of the current segment at which rotation starts blending toward the next waypoint. If zero, rotation happens only after the endpoint is reached.")]
    [SerializeField]
    private float _rotationBlendDistance = 0.5f;

    [SerializeField]
    [Tooltip("Distance from this waypoint over which movement accelerates from 0 to full speed when leaving it.")]
    private float _accelerationDistance = 0.0f;

    [SerializeField]
    [Tooltip("Distance before this waypoint over which movement decelerates from full speed to 0 when approaching it.")]
    private float _decelerationDistance = 0.0f;

    [SerializeField]
    private CameraSequenceContinuation _continuation = CameraSequenceContinuation.Auto;

    [SerializeField]
    private CameraSequenceControlMode _controlMode = CameraSequenceControlMode.Free;

    [SerializeField]
    [Min(0.0f)]
    private float _waitTime = 0.0f;

    [SerializeField]
    [Min(0.0f)]
    private float _continuationWaitTime = 0.0f;

    [SerializeField]
    private Trigger _enteredTrigger = null;

    [SerializeField]
    private Trigger _startedTrigger = null;

    [SerializeField]
    private Trigger _completedTrigger = null;

    [SerializeField]
    private Trigger _exitedTrigger = null;

    private bool _isRunning = false;
    /// <summary>
    /// Set by the first MarkComplete call and never cleared, so each waypoint instance completes
    /// only once.
    /// </summary>
    private bool _completedRaised = false;

    public event Action<CameraWaypoint> Entered;

    public event Action<CameraWaypoint> Started;

    public event Action<CameraWaypoint> Completed;

    public event Action<CameraWaypoint> Ticking;

    public float Speed => _speed;

    public float AngularSpeed => _angularSpeed;

    public float RotationBlendDistance => _rotationBlendDistance;

    public bool AngularSpeedInterpolation => _angularSpeedInterpolation;

    public float AccelerationDistance => _accelerationDistance;

    public float DecelerationDistance => _decelerationDistance;

    public bool CompletedRaised => _completedRaised;

    public CameraSequenceContinuation Continuation => _continuation;

    public float WaitTime => _waitTime;

    public float ContinuationWaitTime => _continuationWaitTime;

    public void Enter()
    {
        _isRunning = true;
        // The GameObject is activated before events are raised, so components on it that subscribe
        // in OnEnable, such as the gates, are already listening for Entered and the later Started.
        gameObject.SetActive(true);
        ApplyControlMode(_controlMode);
        Entered?.Invoke(this);
        if(_enteredTrigger != null)
        {
            _enteredTrigger.FireTrigger();
        }
    }

    public void FinishWaiting()
    {
        // Gates begin their work here; for example, the QTE gate spawns its marker on Started.
        // Entered has already fired by this point.
        Started?.Invoke(this);
        if( _startedTrigger != null)
        {
            _startedTrigger.FireTrigger();
        }
    }

    public void Tick()
    {
        // Only relays the tick to listeners; no state on this waypoint changes.
        Ticking?.Invoke(this);
    }

    public void Exit()
    {
        // Exit does not deactivate the object or reset completion. It only clears the running flag
        // and fires the exit trigger.
        _isRunning = false;
        if(_exitedTrigger != null)
        {
            _exitedTrigger.FireTrigger();
        }
    }

    public void MarkComplete()
    {
        // Repeated calls from several gates or triggers are harmless: only the first one raises
        // Completed and fires the completed trigger.
        if(_completedRaised)
        {
            return;
        }

        _completedRaised = true;
        Completed?.Invoke(this);
        if(_completedTrigger != null)
        {
            _completedTrigger.FireTrigger();
        }
    }

    /// <summary>
    /// Free maps to the crosshair, HoldFire to the mouse cursor and Cinematic to Hidden. If there
    /// is no CrosshairController instance, the method logs a warning and leaves the mode unchanged.
    /// </summary>
    private static void ApplyControlMode(CameraSequenceControlMode controlMode)
    {
        if(CrosshairController.Instance == null)
        {
            Debug.LogWarning("CrosshairController instance is null.");
            return;
        }
        switch(controlMode)
        {
            case CameraSequenceControlMode.Free:
            {
                CrosshairController.Instance.Mode = CrosshairMode.Crosshair;
            }
            break;
            case CameraSequenceControlMode.HoldFire:
            {
                CrosshairController.Instance.Mode = CrosshairMode.MouseCursor;
            }
            break;
            case CameraSequenceControlMode.Cinematic:
            {
                CrosshairController.Instance.Mode = CrosshairMode.Hidden;
            }
            break;
        }
    }
}
