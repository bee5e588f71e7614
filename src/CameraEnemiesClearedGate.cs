/*
 * Completes the waypoint on the same object when the assigned enemy manager raises AllCleared. It
 * listens only while this component is enabled, so a clear that happens while it is disabled is
 * missed.
 */
using UnityEngine;

[RequireComponent(typeof(CameraWaypoint))]
public class CameraEnemiesClearedGate : MonoBehaviour
{
    [SerializeField]
    private EnemyManager _enemySpawner = null;

    private CameraWaypoint _waypoint = null;

    private void Awake()
    {
        _waypoint = GetComponent<CameraWaypoint>();
    }

    private void OnEnable()
    {
        _enemySpawner.AllCleared += HandleEnemiesCleared;
    }

    private void OnDisable()
    {
        _enemySpawner.AllCleared -= HandleEnemiesCleared;
    }

    private void HandleEnemiesCleared()
    {
        _waypoint.MarkComplete();
    }
}
