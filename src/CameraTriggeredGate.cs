/*
 * Completes the waypoint on the same object whenever the assigned trigger fires, listening only
 * while enabled. If the trigger fires again, the waypoint's own guard makes those calls do
 * nothing.
 */
using UnityEngine;

[RequireComponent(typeof(CameraWaypoint))]
public class CameraTriggeredGate : MonoBehaviour
{
    [SerializeField]
    private Trigger _trigger = null;

    private CameraWaypoint _waypoint = null;

    private void Awake()
    {
        _waypoint = GetComponent<CameraWaypoint>();
    }

    private void OnEnable()
    {
        _trigger.Triggered += HandleTriggered;
    }

    private void OnDisable()
    {
        _trigger.Triggered -= HandleTriggered;
    }

    private void HandleTriggered()
    {
        _waypoint.MarkComplete();
    }
}
