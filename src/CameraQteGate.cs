/*
 * When its waypoint starts, this spawns a QTE marker at the target through the shared marker
 * controller and waits for a click on it. A click raises Clicked, destroys the marker, and
 * completes the gate unless click completion is turned off. Completion, whether from a click or
 * from MarkComplete, marks the waypoint complete and fires each listed trigger.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(CameraWaypoint))]
public class CameraQteGate : MonoBehaviour
{
    [SerializeField]
    private Transform _qteMarkerTarget = null;

    [SerializeField]
    private bool _completeWithClick = true;

    [SerializeField]
    private Trigger[] _triggers = null;

    private CameraWaypoint _waypoint = null;

    public Action Clicked = null;

    private void Awake()
    {
        _waypoint = GetComponent<CameraWaypoint>();
    }

    private void OnEnable()
    {
        _waypoint.Started += HandleWaypointStarted;
    }

    private void OnDisable()
    {
        _waypoint.Started -= HandleWaypointStarted;
    }

    private void HandleWaypointStarted(CameraWaypoint waypoint)
    {
        QteMarkerController.Instance.InstantiateQteMarker(_qteMarkerTarget, out QtePointMarker marker);
        marker.Clicked += HandleQteMarkerClicked;
    }

    private void OnComplete()
    {
        _waypoint.MarkComplete();
        foreach( Trigger trigger in _triggers)
        {
            trigger.FireTrigger();
        }
    }

    private void HandleQteMarkerClicked(QtePointMarker marker)
    {
        Clicked?.Invoke();
        // With this flag off, a click only raises Clicked. Completion then waits for an outside
        // MarkComplete call, which DoorController makes once its door has finished opening.
        if(_completeWithClick)
        {
            OnComplete();
        }
        Destroy(marker.gameObject);
        marker.Clicked -= HandleQteMarkerClicked;
    }

    public void MarkComplete()
    {
        OnComplete();
    }
}
