/*
 * Moves an enemy through the splines of its assigned container in order once StartMoving is
 * called, keeping it raised above the path by its collider's depth below the pivot. Each frame it
 * first lets subclasses act through CheckAction. It then advances by speed and checks a box ahead
 * for other enemies or destructibles, staying put while one blocks; otherwise it moves and turns
 * toward the flat tangent. The enemy destroys itself when its Health dies, raises Destroyed from
 * OnDestroy, and with no path counts as at the end straight away.
 */
using UnityEngine;
using UnityEngine.Splines;
using Unity.Mathematics;
using System;

public class Enemy : MonoBehaviour
{
    public GameObject player;
    public GameObject SelfTarget;

    private int _pathIndex = 0;
    private float _distance = 0f;

    [SerializeField]
    protected float _speed = 2f;

    [SerializeField]
    protected float _followGap = 0.2f;       // keep at least this gap

    protected bool _isMoving = false;

    [SerializeField]
    protected float _turnSpeedDegPerSec = 720f; // e.g. 360-1080

    private bool _startedMoving = false;

    protected bool reachedEnd = false;
    private float _groundOffset;
    private Collider _collider;

    public GameObject Target { get { return player; } set { player = value; } }

    public Action<Enemy> Destroyed { get; set; } = null;

    public SplineContainer Paths { get; set; } = null;

    void Start()
    {
        // Requires Health and a Collider on the same object; Start fails without them.
        GetComponent<Health>().OnDied += () => { Destroy(gameObject); };
        _collider = GetComponent<Collider>();

        // distance from transform position to bottom of collider
        _groundOffset = transform.position.y - _collider.bounds.min.y;

        // Snapping uses _groundOffset, so it must come after the offset is measured. Paths must
        // also be assigned before Start for the snap to happen.
        SnapToSplineStart();

        OnStart();
    }

    public void StartMoving()
    {
        // Ignored once the end has been reached, so a finished enemy cannot start moving again.
        if (!reachedEnd)
        {
            _startedMoving = true;
            _isMoving = true;
        }
    }

    protected virtual void OnStart()
    {

    }

    protected virtual void CheckAction()
    {

    }

    protected void OnDestroy()
    {
        Destroyed?.Invoke(this);
    }

    protected void Update()
    {
        if (!_startedMoving)
        {
            return;
        }

        if (Paths != null)
        {
            // first trigger attack check so reachedEnd is updated
            CheckAction();

            if (!reachedEnd)
            {
                MoveAlongSpline();
            }
        }
        else
        {
            reachedEnd = true;
            CheckAction();
        }
    }

    private void MoveAlongSpline()
    {
        if (reachedEnd) return;

        var spline = Paths.Splines[_pathIndex];
        _distance += _speed * Time.deltaTime;

        // Distance along the current spline becomes a 0-to-1 parameter. For example, at speed 2 on
        // a 10 m spline, 2.5 s gives 5 m and t = 0.5.
        float t = SplineUtility.ConvertIndexUnit(spline, _distance, PathIndexUnit.Distance, PathIndexUnit.Normalized);
        if (t >= 1f)
        {
            _pathIndex++;
            if (_pathIndex >= Paths.Splines.Count)
            {
                _pathIndex = Paths.Splines.Count - 1;
                t = 1f;
                reachedEnd = true;
                _isMoving = false;
            }
            else
            {
                // Any overshoot past the old spline's end is dropped, and the next spline starts
                // at its beginning.
                _distance = 0f;
                t = 0f;
            }
        }

        Vector3 tangent = Paths.EvaluateTangent(_pathIndex, t);
        Vector3 targetPosition = Paths.EvaluatePosition(_pathIndex, t);
        Vector3 groundedTargetPosition = targetPosition + Vector3.up * _groundOffset;

        // Box in front of the *actual* forward direction
        LayerMask mask = LayerMask.GetMask("Enemies", "Destructible");
        Collider[] results = new Collider[8];

        Vector3 forward = transform.forward;
        Vector3 halfExtents = _collider.bounds.extents;
        halfExtents.z += _followGap;
        // The box is centered on the next grounded position, shifted by the collider's offset from
        // the pivot and pushed _followGap forward. Its half depth also grows by the gap, and it is
        // rotated to match the enemy.
        int count = Physics.OverlapBoxNonAlloc(groundedTargetPosition + _collider.bounds.center - transform.position + forward * _followGap, halfExtents,
            results, transform.rotation, mask);

        for (int i = 0; i < count; i++)
        {
            var col = results[i];
            var colTransform = col.transform;

            // ignore our own colliders (children)
            if (colTransform.root == transform.root)
            {
                continue;
            }

            // Allow overlap if one enemy is in front of another along the spline.
            int layer = col.gameObject.layer;
            // Only enemies get this exception: one whose center lies behind our forward direction
            // is ignored. Anything else found always blocks.
            if ((mask.value & (1 << layer)) != 0 &&
                layer == LayerMask.NameToLayer("Enemies"))
            {
                Vector3 toOther = colTransform.position - transform.position;
                if (Vector3.Dot(transform.forward, toOther.normalized) < 0f)
                    continue; // ignore enemies behind us
            }

            // Something else in front: don't move, don't turn
            _distance -= _speed * Time.deltaTime;
            // The distance step was undone just above, so a blocked enemy keeps its place and
            // retries next frame without turning.
            _isMoving = false;
            return;
        }

        // Free: move and slowly rotate toward spline direction

        transform.position = targetPosition + Vector3.up * _groundOffset;
        _isMoving = true;


        if (tangent != Vector3.zero)
        {
            // Keep turn in horizontal plane
            Vector3 flatDir = Vector3.ProjectOnPlane(tangent, Vector3.up);
            if (flatDir != Vector3.zero)
            {
                Quaternion targetRot = Quaternion.LookRotation(flatDir, Vector3.up);
                // The turn rate is capped; at 720 degrees per second and 60 fps the enemy turns at
                // most 12 degrees per frame.
                transform.rotation = Quaternion.RotateTowards(
                    transform.rotation,
                    targetRot,
                    _turnSpeedDegPerSec * Time.deltaTime
                );
            }
        }

        SpecialMovement();
    }

    protected virtual void SpecialMovement()
    {
        return;
    }

    private void SnapToSplineStart()
    {
        if (Paths == null || Paths.Splines.Count == 0)
            return;

        // Starts on the spline at _pathIndex, which is 0 at this point, so the enemy is placed at
        // the first spline's beginning.
        bool success = Paths.Evaluate(_pathIndex, 0f, out float3 pos, out float3 tan, out float3 up);
        if (!success)
            return;

        transform.position = (Vector3)pos + Vector3.up * _groundOffset;

        Vector3 flatDirStart = Vector3.ProjectOnPlane(tan, Vector3.up);
        if (flatDirStart != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(flatDirStart, Vector3.up);
        }
    }
}
