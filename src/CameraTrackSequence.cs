/*
 * Moves a camera rig along a chain of waypoints and can continue into one of several follow-on
 * sequences, whose first waypoint serves as this chain's last point. A float cursor records the
 * rig's place: its integer part is the segment and its fraction the progress along it.
 * SyncStateFromCursor and UpdateCursorFromState keep the cursor, segment index and phase
 * consistent in both directions. In play mode Tick runs a per-segment state machine: it waits at
 * the start waypoint, waits for the continuation, moves while blending rotation near the end, then
 * finishes rotating and hands over.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[ExecuteAlways]
public class CameraTrackSequence : MonoBehaviour
{
    /// <summary>
    /// These are the candidates for what plays after this chain. When the array is non-empty, the
    /// first waypoint of the one at _nextSequenceIndex counts as one extra waypoint at the end.
    /// </summary>
    [SerializeField] private CameraTrackSequence[] _nextSequences;
    /// <summary>
    /// This field is serialized directly, so a value typed in the inspector skips the range check
    /// in NextSequenceIndex.
    /// </summary>
    [SerializeField] private int _nextSequenceIndex;

    [Header("Camera Target")]
    [SerializeField] private Transform _cameraRig;
    [SerializeField] private CameraHeadBob _headBob;
    [SerializeField] private Camera _camera;

    [SerializeField] private CameraWaypoint[] _waypoints = new CameraWaypoint[0];
    /// <summary>
    /// Because the cursor is serialized, editing it in the inspector reaches OnValidate, which
    /// clamps it and snaps the rig to the sampled pose.
    /// </summary>
    [SerializeField] private float _cursor = 0.0f;

    [SerializeField] private SegmentPhase _phase = SegmentPhase.Moving;
    [SerializeField] private bool _playOnStart = false;

    private bool _isPlaying = false;

    /// <summary>
    /// Index of the segment's start waypoint; valid values run from 0 to WaypointCount - 2.
    /// </summary>
    private int _segmentIndex = 0;
    /// <summary>
    /// Distance before a segment's end at which rotation starts blending toward the end waypoint.
    /// It is copied from a waypoint when playback starts, when the cursor is set, or when a segment
    /// completes.
    /// </summary>
    private float _rotationBlendDistance;

    /// <summary>
    /// Snapshot written by RememberState and compared by HasMeaningfulChange.
    /// </summary>
    private float _lastCursor;
    private int _lastWaypointCount;

    /// <summary>
    /// Set when the continuation wait has run out; Tick consumes it to leave ContinuationWaiting
    /// for Moving.
    /// </summary>
    private bool _isContinuationTriggered;
    /// <summary>
    /// Countdown in seconds, shared by the Waiting and ContinuationWaiting phases.
    /// </summary>
    private float _waitTime;

    /// <summary>
    /// The setter clamps the value, derives segment and phase from it, snaps the rig and then
    /// records state, in that order. ApplyImmediate must sample the clamped cursor, and
    /// RememberState must store it.
    /// </summary>
    public float Cursor
    {
        get => _cursor;
        set
        {
            _cursor = value;

            if (_waypoints.Length > 0)
            {
                // Takes the blend distance from the waypoint at the segment index held when the
                // setter is entered.
                _rotationBlendDistance = GetWaypointByIndex(_segmentIndex).RotationBlendDistance;
            }

            ClampCursor();
            SyncStateFromCursor();
            ApplyImmediate();
            RememberState();
        }
    }

    public bool IsPlaying => _isPlaying;

    /// <summary>
    /// Adds one for the borrowed first waypoint when follow-on sequences exist. For example, 3 own
    /// waypoints plus follow-ons give 4 waypoints and a cursor range of 0 to 3.
    /// </summary>
    public int WaypointCount => _waypoints == null ? 0 : _waypoints.Length + (_nextSequences.Length == 0 ? 0 : 1);

    public float CursorMax => Mathf.Max(0.0f, WaypointCount - 1.0f);

    /// <summary>
    /// Out-of-range values are logged and ignored, so the previous index stays. With no follow-on
    /// sequences, every value is rejected.
    /// </summary>
    public int NextSequenceIndex
    {
        get => _nextSequenceIndex;
        set
        {
            if ((value < 0) || (value >= _nextSequences.Length))
            {
                Debug.LogError($"The next sequence index of {value} for '{name}' is out of range.");
                return;
            }
            _nextSequenceIndex = value;
        }
    }

    private void Start()
    {
        // ExecuteAlways makes Start run in the editor too, so auto-play is limited to play mode.
        if (Application.isPlaying && _playOnStart)
        {
            Play();
        }
    }

    private void Awake()
    {
        ClampCursor();
        SyncStateFromCursor();
        ApplyImmediate();
        RememberState();
    }

    /// <summary>
    /// Runs after inspector edits, so a moved waypoint or a new cursor value snaps the rig
    /// immediately.
    /// </summary>
    private void OnValidate()
    {
        ClampCursor();
        SyncStateFromCursor();
        ApplyImmediate();
        RememberState();
    }

    private void OnEnable()
    {
        ClampCursor();
        SyncStateFromCursor();
        RememberState();
    }

    private void OnDisable()
    {
        StopListeningForCompletion();
    }

    private void Update()
    {
        // ExecuteAlways also runs Update in the editor; playback only advances in play mode.
        if (!Application.isPlaying)
        {
            return;
        }

        if (_isPlaying)
        {
            Tick(Time.deltaTime);
        }
    }

    /// <summary>
    /// Playback refuses to start without a rig or with fewer than two waypoints, because Tick needs
    /// a segment to travel.
    /// </summary>
    public void Play()
    {
        if (_cameraRig == null)
        {
            return;
        }

        if (WaypointCount <= 1)
        {
            return;
        }

        // Enter is called on the first waypoint only for a fresh start, so resuming mid-chain does
        // not enter it twice. The first segment blends by the first waypoint's distance.
        if ((_segmentIndex == 0) && (_cursor == 0.0f))
        {
            _rotationBlendDistance = GetWaypointByIndex(0).RotationBlendDistance;
            GetWaypointByIndex(0).Enter();
        }

        // The cursor decides where playback resumes. For example, 2.0 resumes in Rotating at the
        // end of segment 1.
        ClampCursor();
        SyncStateFromCursor();
        _isPlaying = true;
    }

    public void Stop()
    {
        _isPlaying = false;
        StopListeningForCompletion();
    }

    public void TogglePlay()
    {
        if (_isPlaying)
        {
            Stop();
        }
        else
        {
            Play();
        }
    }

    /// <summary>
    /// Tick calls this when the rig has reached the end waypoint in both position and rotation. It
    /// exits the start waypoint and advances, then either hands over to a follow-on sequence or
    /// enters the new start waypoint and sets up its wait.
    /// </summary>
    private void ExitCurrentWaypoint()
    {
        if (Application.isPlaying)
        {
            var current = GetWaypointByIndex(_segmentIndex);
            current.Exit();
        }

        // False means no segment remains; in play mode the rig has been parked at the end with the
        // cursor at its maximum.
        var reachedEnd = !AdvanceToNextSegmentOrStop();
        if (reachedEnd)
        {
            Stop();
            if (Application.isPlaying && _nextSequences.Length > 0)
            {
                var nextSequence = _nextSequences[_nextSequenceIndex];
                // Setting the cursor to 0 first resets the follow-on's segment to 0 and snaps its
                // rig. Its Play then sees a fresh start and enters its first waypoint.
                nextSequence.Cursor = 0.0f;
                nextSequence.Play();
            }
            return;
        }

        var next = GetWaypointByIndex(_segmentIndex);
        next.Enter();

        // The newly entered waypoint starts the new segment, so the rig pauses there for that
        // waypoint's WaitTime.
        _phase = SegmentPhase.Waiting;
        _waitTime = next.WaitTime;

        if (_waitTime <= 0.0f)
        {
            next.FinishWaiting();
        }

        // A waypoint with a non-Auto continuation holds the segment until it raises Completed,
        // unless it already has. Otherwise a zero wait completes the segment now, and a positive
        // wait is completed by Tick when it runs out.
        if (Application.isPlaying && (next.Continuation != CameraSequenceContinuation.Auto) && !next.CompletedRaised)
        {
            next.Completed += HandleSegmentCompleted;
        }
        else if (_waitTime <= 0.0f)
        {
            OnSegmentCompleted(next);
        }
    }

    /// <summary>
    /// Moves from waiting to ContinuationWaiting and adopts this waypoint's blend distance for the
    /// segment it starts. A zero continuation wait sets the trigger at once, so Tick goes on to
    /// Moving without a countdown.
    /// </summary>
    private void OnSegmentCompleted(CameraWaypoint waypoint)
    {
        _rotationBlendDistance = waypoint.RotationBlendDistance;
        _waitTime = waypoint.ContinuationWaitTime;
        _phase = SegmentPhase.ContinuationWaiting;
        if (_waitTime <= 0.0f)
        {
            _isContinuationTriggered = true;
        }
    }

    /// <summary>
    /// The handler removes itself after the first completion, so each entry into a waypoint reacts
    /// to its Completed event once.
    /// </summary>
    private void HandleSegmentCompleted(CameraWaypoint waypoint)
    {
        OnSegmentCompleted(waypoint);
        waypoint.Completed -= HandleSegmentCompleted;
    }

    /// <summary>
    /// A stopped or disabled sequence no longer hears the waypoint it waits on; playing again
    /// enters that waypoint anew, which subscribes again while it is not completed.
    /// </summary>
    private void StopListeningForCompletion()
    {
        foreach (var waypoint in _waypoints)
        {
            if (waypoint != null)
            {
                waypoint.Completed -= HandleSegmentCompleted;
            }
        }
    }

    /// <summary>
    /// Advances playback by dt seconds; Update calls it only while playing in play mode. Each frame
    /// it ticks the start waypoint, runs the wait phases, then moves and rotates the rig and
    /// refreshes the cursor.
    /// </summary>
    private void Tick(float dt)
    {
        if (_cameraRig == null)
        {
            return;
        }

        if (WaypointCount <= 0)
        {
            return;
        }

        // With one waypoint there is no segment. The rig sits on that waypoint and turns toward
        // its rotation at AngularSpeed degrees per second, or snaps when that speed is zero or
        // less.
        if (WaypointCount == 1)
        {
            var waypoint = _waypoints[0];
            if (waypoint == null)
            {
                return;
            }

            var targetRotation = CameraBlendUtils.NoRollRotation(waypoint.transform.rotation);

            _cameraRig.position = waypoint.transform.position;
            if (waypoint.AngularSpeed <= 0.0f)
            {
                _cameraRig.rotation = targetRotation;
            }
            else
            {
                _cameraRig.rotation = Quaternion.RotateTowards(
                    _cameraRig.rotation,
                    targetRotation,
                    waypoint.AngularSpeed * dt
                );
            }

            _cursor = 0.0f;
            RememberState();
            return;
        }

        ClampSegmentIndex();

        var startWaypoint = GetWaypointByIndex(_segmentIndex);
        if (startWaypoint == null)
        {
            return;
        }

        // This runs before the phase checks, so the start waypoint is ticked during its waits as
        // well as while the rig leaves it.
        startWaypoint.Tick();

        if (_phase == SegmentPhase.Waiting)
        {
            if (_waitTime > 0.0f)
            {
                _waitTime -= dt;
                if (_waitTime <= 0.0f)
                {
                    startWaypoint.FinishWaiting();

                    // Auto waypoints, and any that already raised Completed, complete when the
                    // wait ends. The others complete through HandleSegmentCompleted.
                    if (!Application.isPlaying || (startWaypoint.Continuation == CameraSequenceContinuation.Auto) || startWaypoint.CompletedRaised)
                    {
                        OnSegmentCompleted(startWaypoint);
                    }
                }
            }

            // Once OnSegmentCompleted has switched the phase, a zero continuation wait falls
            // through to the block below in this same frame.
            if (!_isContinuationTriggered)
            {
                return;
            }
        }

        // For example, a ContinuationWaitTime of 0.5 at 60 frames per second stays here for about
        // 30 frames before moving.
        if (_phase == SegmentPhase.ContinuationWaiting)
        {
            if (_waitTime > 0.0f)
            {
                _waitTime -= dt;
                if (_waitTime <= 0.0f)
                {
                    _isContinuationTriggered = true;
                }
            }

            if (!_isContinuationTriggered)
            {
                return;
            }

            _isContinuationTriggered = false;
            _phase = SegmentPhase.Moving;
        }

        var endWaypoint = GetWaypointByIndex(_segmentIndex + 1);

        if (startWaypoint == null || endWaypoint == null)
        {
            return;
        }

        // Speeds are recomputed every frame from the rig's current place on the segment, so they
        // change smoothly as it travels.
        var currentSpeed = GetMovementSpeedForCurrentSegment(
            startWaypoint,
            endWaypoint,
            startWaypoint.transform.position,
            endWaypoint.transform.position,
            _cameraRig.position
        );

        var currentAngularSpeed = startWaypoint.AngularSpeedInterpolation
            ? GetAngularSpeedForCurrentSegment(
                startWaypoint,
                endWaypoint,
                startWaypoint.transform.position,
                endWaypoint.transform.position,
                _cameraRig.position
            )
            : startWaypoint.AngularSpeed;

        var moveStep = currentSpeed * dt;
        var rotateStep = currentAngularSpeed * dt;

        if (_headBob)
        {
            _headBob.Speed = currentSpeed;
        }

        var startPosition = startWaypoint.transform.position;
        var endPosition = endWaypoint.transform.position;

        var startRotation = CameraBlendUtils.NoRollRotation(startWaypoint.transform.rotation);
        var endRotation = CameraBlendUtils.NoRollRotation(endWaypoint.transform.rotation);

        if (_phase == SegmentPhase.Moving)
        {
            // MoveTowards never overshoots, so the rig lands exactly on the end once a step covers
            // the remaining distance. The Epsilon check below relies on this.
            _cameraRig.position = Vector3.MoveTowards(_cameraRig.position, endPosition, moveStep);

            var targetRotation = GetMovementTargetRotation(
                startPosition,
                endPosition,
                startRotation,
                endRotation,
                _cameraRig.position
            );

            // A zero or negative angular speed snaps the rig to its target rotation instead of
            // turning it.
            if (currentAngularSpeed <= 0.0f)
            {
                _cameraRig.rotation = targetRotation;
            }
            else
            {
                _cameraRig.rotation = Quaternion.RotateTowards(
                    _cameraRig.rotation,
                    targetRotation,
                    rotateStep
                );
            }

            var hasArrivedPosition = (_cameraRig.position - endPosition).sqrMagnitude <= Mathf.Epsilon;
            if (hasArrivedPosition)
            {
                _cameraRig.position = endPosition;

                // If blending is on and the rotation already matches within 0.01 degrees, the
                // segment ends on arrival. Otherwise the Rotating phase finishes the turn in
                // place.
                if ((_rotationBlendDistance > 0.0f) && (Quaternion.Angle(_cameraRig.rotation, endRotation) <= 0.01f))
                {
                    _cameraRig.rotation = endRotation;
                    ExitCurrentWaypoint();
                }
                else
                {
                    _phase = SegmentPhase.Rotating;
                }
            }
        }
        else // SegmentPhase.Rotating
        {
            _cameraRig.position = endPosition;

            if (currentAngularSpeed <= 0.0f)
            {
                _cameraRig.rotation = endRotation;
            }
            else
            {
                _cameraRig.rotation = Quaternion.RotateTowards(
                    _cameraRig.rotation,
                    endRotation,
                    rotateStep
                );
            }

            var hasArrivedRotation = Quaternion.Angle(_cameraRig.rotation, endRotation) <= 0.01f;
            if (hasArrivedRotation)
            {
                _cameraRig.rotation = endRotation;
                ExitCurrentWaypoint();
            }
        }

        // This runs after any hand-over. On a normal advance the rig sits on the new start, so the
        // cursor becomes that whole index. At the very end, the parked Rotating state gives the
        // maximum cursor.
        UpdateCursorFromState();
        RememberState();
    }

    /// <summary>
    /// Snaps the rig to the pose Sample gives for the cursor, with no easing. The Cursor setter,
    /// Awake and OnValidate use it.
    /// </summary>
    private void ApplyImmediate()
    {
        if (_cameraRig == null)
        {
            return;
        }

        if (WaypointCount <= 0)
        {
            return;
        }

        var sample = Sample(_cursor);
        _cameraRig.SetPositionAndRotation(sample.position, sample.rotation);
    }

    private void ClampCursor()
    {
        var count = WaypointCount;
        if (count <= 1)
        {
            _cursor = 0.0f;
        }
        else
        {
            _cursor = Mathf.Clamp(_cursor, 0.0f, count - 1.0f);
        }
    }

    /// <summary>
    /// Valid segment starts run from 0 to WaypointCount - 2, because each segment needs an end
    /// waypoint.
    /// </summary>
    private void ClampSegmentIndex()
    {
        if (WaypointCount <= 1)
        {
            _segmentIndex = 0;
        }
        else
        {
            _segmentIndex = Mathf.Clamp(_segmentIndex, 0, WaypointCount - 2);
        }
    }

    /// <summary>
    /// Maps the cursor back to segment and phase. With 4 waypoints: 0 gives segment 0 Moving, 1.4
    /// gives segment 1 Moving, 2.0 means arrived at waypoint 2 (segment 1 Rotating), and 3 gives
    /// segment 2 Rotating.
    /// </summary>
    private void SyncStateFromCursor()
    {
        var count = WaypointCount;
        if (count <= 1)
        {
            _segmentIndex = 0;
            _phase = SegmentPhase.Moving;
            return;
        }

        var clamped = Mathf.Clamp(_cursor, 0.0f, count - 1f);

        if (clamped <= 0.0f)
        {
            _segmentIndex = 0;
            _phase = SegmentPhase.Moving;
            return;
        }

        if (clamped >= (count - 1f))
        {
            _segmentIndex = count - 2;
            _phase = SegmentPhase.Rotating;
            return;
        }

        var roundedAnchor = Mathf.Round(clamped);
        // Approximately tolerates float noise, so a cursor a hair off a whole number still counts
        // as sitting on that waypoint.
        var isPureChange = Mathf.Approximately(clamped, roundedAnchor);

        if (isPureChange)
        {
            var anchorIndex = Mathf.RoundToInt(roundedAnchor);
            _segmentIndex = Mathf.Clamp(anchorIndex - 1, 0, count - 2);
            _phase = SegmentPhase.Rotating;
        }
        else
        {
            _segmentIndex = Mathf.Clamp(Mathf.FloorToInt(clamped), 0, count - 2);
            _phase = SegmentPhase.Moving;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private CameraWaypoint GetWaypointByIndex(int idx)
    {
        // The index one past this chain's own waypoints refers to the first waypoint of the
        // selected follow-on sequence.
        if (idx == _waypoints.Length)
        {
            return _nextSequences[_nextSequenceIndex]._waypoints[0];
        }

        return _waypoints[idx];
    }

    /// <summary>
    /// This is the inverse of SyncStateFromCursor. Rotating, or a zero-length segment, gives the
    /// end index. Otherwise progress is the straight distance from the start divided by the segment
    /// length; for example, segment 2 of length 4 with the rig 1 unit along gives 2.25.
    /// </summary>
    private void UpdateCursorFromState()
    {
        if (WaypointCount <= 1)
        {
            _cursor = 0.0f;
            return;
        }

        ClampSegmentIndex();

        var startTransform = GetWaypointByIndex(_segmentIndex).transform;
        var endTransform = GetWaypointByIndex(_segmentIndex + 1).transform;

        if (startTransform == null || endTransform == null)
        {
            return;
        }

        if (_phase == SegmentPhase.Rotating)
        {
            _cursor = _segmentIndex + 1.0f;
            return;
        }

        var lineLength = Vector3.Distance(startTransform.position, endTransform.position);
        if (lineLength < Mathf.Epsilon)
        {
            _cursor = _segmentIndex + 1.0f;
            return;
        }

        var progress = Vector3.Distance(startTransform.position, _cameraRig.position) / lineLength;
        progress = Mathf.Clamp01(progress);

        _cursor = _segmentIndex + progress;
    }

    /// <summary>
    /// Returns true when another segment remains. Past the last segment, edit mode loops back to
    /// waypoint 0 and returns true, while play mode parks at the end and returns false.
    /// </summary>
    private bool AdvanceToNextSegmentOrStop()
    {
        var count = WaypointCount;
        if (count <= 1)
        {
            _isPlaying = false;
            _segmentIndex = 0;
            _phase = SegmentPhase.Moving;
            _cursor = 0.0f;
            return false;
        }

        _segmentIndex++;

        if (_segmentIndex >= count - 1)
        {
            if (!Application.isPlaying)
            {
                _segmentIndex = 0;
                _phase = SegmentPhase.Moving;
                _cursor = 0.0f;

                var firstTransform = _waypoints[0].transform;
                if (_cameraRig != null && firstTransform != null)
                {
                    _cameraRig.SetPositionAndRotation(
                        firstTransform.position,
                        CameraBlendUtils.NoRollRotation(firstTransform.rotation)
                    );
                }
                return true;
            }

            _segmentIndex = count - 2;
            _phase = SegmentPhase.Rotating;
            _cursor = count - 1.0f;
            _isPlaying = false;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns a smoothstepped factor from 0 to 1 that rises as the remaining distance falls within
    /// blendDistance. For example, blend 2 with 0.5 remaining gives t 0.75 and a factor of about
    /// 0.84.
    /// </summary>
    private static float GetBlendFactorFromRemainingDistance(float remainingDistance, float blendDistance)
    {
        if (blendDistance <= 0.0f)
        {
            return 0.0f;
        }

        if (remainingDistance >= blendDistance)
        {
            return 0.0f;
        }

        var t = 1.0f - (remainingDistance / blendDistance);
        t = Mathf.Clamp01(t);
        return Mathf.SmoothStep(0.0f, 1.0f, t);
    }

    /// <summary>
    /// Base speed blends linearly from the start to the end waypoint's Speed by the covered
    /// fraction. It is then scaled by smoothstepped acceleration and deceleration ramps, remapped
    /// into 0.1 to 1 so the rig still moves at either end. Example: speeds 2 and 4, length 10, 2.5
    /// covered, AccelerationDistance 5 and no deceleration give base 2.5, modulator 0.5 remapped to
    /// 0.55, and speed 1.375.
    /// </summary>
    private float GetMovementSpeedForCurrentSegment(
        CameraWaypoint startWaypoint,
        CameraWaypoint endWaypoint,
        Vector3 startPosition,
        Vector3 endPosition,
        Vector3 currentPosition)
    {
        var startSpeed = startWaypoint.Speed;
        var endSpeed = endWaypoint.Speed;

        var totalDistance = Vector3.Distance(startPosition, endPosition);
        if (totalDistance < 1e-05f)
        {
            return startSpeed;
        }

        var coveredDistance = Vector3.Distance(startPosition, currentPosition);
        var remainingDistance = Vector3.Distance(currentPosition, endPosition);

        var baseSpeed = Mathf.Lerp(startSpeed, endSpeed, coveredDistance / totalDistance);

        var speedModulator = 1.0f;

        if (startWaypoint.AccelerationDistance > 0.0f)
        {
            // Each ramp is capped at the segment length, so a long ramp on a short segment still
            // completes within it.
            var accelUpperDistance = Mathf.Min(startWaypoint.AccelerationDistance, totalDistance);
            var accelProgress = Mathf.Clamp01(coveredDistance / accelUpperDistance);
            var accelScale = Mathf.SmoothStep(0.0f, 1.0f, accelProgress);
            speedModulator *= accelScale;
        }

        if (endWaypoint.DecelerationDistance > 0.0f)
        {
            var decelUpperDistance = Mathf.Min(endWaypoint.DecelerationDistance, totalDistance);
            var decelProgress = Mathf.Clamp01(remainingDistance / decelUpperDistance);
            var decelScale = Mathf.SmoothStep(0.0f, 1.0f, decelProgress);
            speedModulator *= decelScale;
        }

        speedModulator = Mathf.Lerp(0.1f, 1.0f, speedModulator);

        return baseSpeed * speedModulator;
    }

    /// <summary>
    /// Blends angular speed from the start to the end waypoint's value over the last
    /// _rotationBlendDistance of the segment, capped at its length. Before that zone, or with no
    /// blend distance, the start waypoint's value applies.
    /// </summary>
    private float GetAngularSpeedForCurrentSegment(
        CameraWaypoint startWaypoint,
        CameraWaypoint endWaypoint,
        Vector3 startPosition,
        Vector3 endPosition,
        Vector3 currentPosition)
    {
        var startAngularSpeed = startWaypoint.AngularSpeed;
        var endAngularSpeed = endWaypoint.AngularSpeed;

        var totalDistance = Vector3.Distance(startPosition, endPosition);
        if (totalDistance < 1e-05f)
        {
            return startAngularSpeed;
        }

        var clampedBlendDistance = Mathf.Min(_rotationBlendDistance, totalDistance);
        if (clampedBlendDistance <= 0.0f)
        {
            return startAngularSpeed;
        }

        var remainingDistance = Vector3.Distance(currentPosition, endPosition);
        var blendFactor = GetBlendFactorFromRemainingDistance(remainingDistance, clampedBlendDistance);

        return Mathf.Lerp(startAngularSpeed, endAngularSpeed, blendFactor);
    }

    /// <summary>
    /// Holds the start rotation until the rig is within the blend distance of the end, then slerps
    /// with a smoothstepped factor. On arrival the target equals the end rotation.
    /// </summary>
    private Quaternion GetMovementTargetRotation(
        Vector3 startPosition,
        Vector3 endPosition,
        Quaternion startRotation,
        Quaternion endRotation,
        Vector3 currentPosition)
    {
        var totalDistance = Vector3.Distance(startPosition, endPosition);
        if (totalDistance < 1e-05f)
        {
            return startRotation;
        }

        var clampedBlendDistance = Mathf.Min(_rotationBlendDistance, totalDistance);
        if (clampedBlendDistance <= 0.0f)
        {
            return startRotation;
        }

        var remainingDistance = Vector3.Distance(currentPosition, endPosition);
        if (remainingDistance >= clampedBlendDistance)
        {
            return startRotation;
        }

        var t = 1.0f - (remainingDistance / clampedBlendDistance);
        t = Mathf.Clamp01(t);
        t = Mathf.SmoothStep(0.0f, 1.0f, t);

        return Quaternion.Slerp(startRotation, endRotation, t);
    }

    /// <summary>
    /// Reports a change when the waypoint count differs from the snapshot, or when an own
    /// waypoint's transform has moved since RememberState cleared its hasChanged flag.
    /// </summary>
    private bool HasMeaningfulChange()
    {
        if (WaypointCount != _lastWaypointCount)
        {
            return true;
        }

        for (var i = 0; i < _waypoints.Length; ++i)
        {
            var waypoint = _waypoints[i];
            if (waypoint == null)
            {
                continue;
            }

            if (waypoint.transform.hasChanged)
            {
                return true;
            }
        }

        return false;
    }

    private void RememberState()
    {
        _lastCursor = _cursor;
        _lastWaypointCount = WaypointCount;

        for (var i = 0; i < _waypoints.Length; ++i)
        {
            var waypoint = _waypoints[i];
            if (waypoint == null)
            {
                continue;
            }

            // Clearing the flag here means the next HasMeaningfulChange only reports movement
            // after this call.
            waypoint.transform.hasChanged = false;
        }
    }

    /// <summary>
    /// Samples the sequence at an arbitrary cursor.
    /// If the current segment is still moving, the position follows the line.
    /// When the remaining distance reaches rotationBlendDistance, rotation starts blending towards the next waypoint.
    /// </summary>
    private (Vector3 position, Quaternion rotation) Sample(float c)
    {
        var count = WaypointCount;
        if (count <= 0)
        {
            return (Vector3.zero, Quaternion.identity);
        }

        if (count == 1 || c <= 0.0f)
        {
            var first = GetWaypointByIndex(0);
            if (first == null)
            {
                return (Vector3.zero, Quaternion.identity);
            }

            return (first.transform.position, CameraBlendUtils.NoRollRotation(first.transform.rotation));
        }

        // Position follows the straight line by the cursor fraction. Rotation keeps its start
        // value until localT passes 1 - blend/length, then slerps linearly. For example, length 10
        // and blend 2 start blending at 0.8, and localT 0.9 gives a halfway rotation.
        var index = Mathf.FloorToInt(c);
        var localT = c - index;

        // A cursor at or past the last index returns the last waypoint, which may be the follow-on
        // sequence's first.
        if (index >= count - 1)
        {
            var last = GetWaypointByIndex(count - 1);
            if (last == null)
            {
                return (Vector3.zero, Quaternion.identity);
            }

            return (last.transform.position, CameraBlendUtils.NoRollRotation(last.transform.rotation));
        }

        if (GetWaypointByIndex(index) == null || GetWaypointByIndex(index + 1) == null)
        {
            return (Vector3.zero, Quaternion.identity);
        }

        var currentWaypoint = GetWaypointByIndex(index).transform;
        var nextWaypoint = GetWaypointByIndex(index + 1).transform;

        var samplePosition = Vector3.LerpUnclamped(
            currentWaypoint.position,
            nextWaypoint.position,
            localT
        );

        var startRotation = CameraBlendUtils.NoRollRotation(currentWaypoint.rotation);
        var endRotation = CameraBlendUtils.NoRollRotation(nextWaypoint.rotation);

        var totalDistance = Vector3.Distance(currentWaypoint.position, nextWaypoint.position);

        // Without a usable blend, rotation switches to the end value only at the very end of the
        // segment.
        if (totalDistance < Mathf.Epsilon)
        {
            return localT >= 0.9999f
                ? (samplePosition, endRotation)
                : (samplePosition, startRotation);
        }

        var clampedBlendDistance = Mathf.Min(_rotationBlendDistance, totalDistance);

        if (clampedBlendDistance <= 0.0f)
        {
            return localT >= 0.9999f
                ? (samplePosition, endRotation)
                : (samplePosition, startRotation);
        }

        var rotationBlendStartT = 1.0f - (clampedBlendDistance / totalDistance);

        if (localT <= rotationBlendStartT)
        {
            return (samplePosition, startRotation);
        }

        var blendT = Mathf.InverseLerp(rotationBlendStartT, 1.0f, localT);
        var sampleRotation = Quaternion.Slerp(startRotation, endRotation, blendT);

        return (samplePosition, sampleRotation);
    }

    /// <summary>
    /// Moving travels toward the end waypoint. Rotating holds at the end to finish turning. Waiting
    /// counts the start waypoint's WaitTime, and ContinuationWaiting counts its
    /// ContinuationWaitTime before moving on.
    /// </summary>
    private enum SegmentPhase
    {
        Moving,
        Rotating,
        Waiting,
        ContinuationWaiting,
    }

    /// <summary>
    /// Draws each segment in a TemperatureColor shade taken at its fraction of the chain, and links
    /// the last own waypoint to the first waypoint of every follow-on sequence. It also marks each
    /// waypoint's forward direction with a short green line.
    /// </summary>
    private void OnDrawGizmos()
    {
        if ((_waypoints == null) || (_waypoints.Length == 0))
        {
            return;
        }

        Gizmos.color = Color.white;

        for (var i = 0; i < _waypoints.Length - 1; ++i)
        {
            var color = TemperatureColor.Evaluate(
                Mathf.InverseLerp(0.0f, WaypointCount, i)
            );

            var current = _waypoints[i];
            var next = _waypoints[i + 1];

            if ((current == null) || next == null)
            {
                continue;
            }

            Gizmos.color = color;
            Gizmos.DrawLine(current.transform.position, next.transform.position);
        }

        Gizmos.color = TemperatureColor.Evaluate(
            Mathf.InverseLerp(0.0f, WaypointCount, WaypointCount - 1)
        );
        var last = _waypoints[^1];

        foreach (var nextSequence in _nextSequences)
        {
            if (nextSequence._waypoints.Length > 0)
            {
                Gizmos.DrawLine(last.transform.position, nextSequence._waypoints[0].transform.position);
            }
        }

        Gizmos.color = Color.green;

        foreach (var waypoint in _waypoints)
        {
            if (waypoint == null)
            {
                continue;
            }

            var forwardLength = 0.25f;
            var start = waypoint.transform.position;
            var end = start + waypoint.transform.forward * forwardLength;

            Gizmos.DrawLine(start, end);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (_camera == null)
        {
            return;
        }

        Gizmos.color = Color.yellow;

        // The matrix is saved and restored so the camera-space transform used for the frustum does
        // not leak into other gizmos.
        var matrixBackup = Gizmos.matrix;
        Gizmos.matrix = Matrix4x4.TRS(
            _camera.transform.position,
            _camera.transform.rotation,
            Vector3.one
        );

        Gizmos.DrawFrustum(
            Vector3.zero,
            _camera.fieldOfView,
            _camera.farClipPlane,
            _camera.nearClipPlane,
            _camera.aspect
        );

        Gizmos.matrix = matrixBackup;
    }
}
