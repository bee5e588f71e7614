/*
 * Keeps its Rigidbody kinematic and motionless until EnableUntilSettled starts a coroutine. That
 * coroutine turns on gravity and dynamics, then turns them off again once the body has stayed slow
 * long enough or the maximum time has passed. PhysicsBegin and PhysicsEnd bracket each run.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class DestructiblePhysics : MonoBehaviour
{
    [SerializeField]
    private float _sleepVelocity = 0.05f;

    [SerializeField]
    private float _settleTime = 0.5f;

    [SerializeField]
    private float _minPhysicsTime = 0.25f;

    [SerializeField]
    private float _maxPhysicsTime = 5f;

    private Rigidbody _rb;
    private Coroutine _physicsCoroutine;
    public Action PhysicsBegin;
    public Action PhysicsEnd;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody>();
        DisablePhysics();
    }

    public void EnableUntilSettled()
    {
        // Restarting an active run resets both timers. PhysicsEnd is not raised for the stopped
        // run, so Begin can fire twice before a single End.
        if (_physicsCoroutine != null)
            StopCoroutine(_physicsCoroutine);

        _physicsCoroutine = StartCoroutine(PhysicsCoroutine());
    }

    private IEnumerator PhysicsCoroutine()
    {
        PhysicsBegin?.Invoke();
        EnablePhysics();

        float settledFor = 0f;
        float elapsed = 0f;

        while (elapsed < _maxPhysicsTime)
        {
            yield return new WaitForFixedUpdate();
            elapsed += Time.fixedDeltaTime;

            // Velocity is not checked during the first _minPhysicsTime seconds, so a run lasts at
            // least min plus settle time: 0.75 s with the defaults.
            if (elapsed < _minPhysicsTime)
                continue;

            bool lowVelocity =
                _rb.linearVelocity.sqrMagnitude <= _sleepVelocity * _sleepVelocity &&
                _rb.angularVelocity.sqrMagnitude <= _sleepVelocity * _sleepVelocity;

            // A single fast physics step resets the count, so the body must stay below
            // _sleepVelocity continuously for _settleTime.
            settledFor = lowVelocity ? settledFor + Time.fixedDeltaTime : 0f;

            if (settledFor >= _settleTime)
                break;
        }

        DisablePhysics();
        _physicsCoroutine = null;
        PhysicsEnd?.Invoke();
    }

    private void EnablePhysics()
    {
        _rb.isKinematic = false;
        _rb.useGravity = true;
        _rb.WakeUp();
    }

    private void DisablePhysics()
    {
        _rb.linearVelocity = Vector3.zero;
        _rb.angularVelocity = Vector3.zero;
        _rb.useGravity = false;
        _rb.isKinematic = true;
    }
}
