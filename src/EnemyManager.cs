using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;

/// <summary>
/// Spawns a wave of enemies when its trigger fires, each on its own path toward the player, and
/// raises AllCleared once every enemy it spawned is destroyed.
/// </summary>
public class EnemyManager : MonoBehaviour
{
    [SerializeField]
    private Trigger _trigger;

    [Tooltip("Each enemy walks the path at the same index.")]
    [SerializeField]
    private Enemy[] _enemyPrefabs;

    [SerializeField]
    private SplineContainer[] _paths;

    private readonly List<Enemy> _enemies = new();

    public event Action AllCleared;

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
        for (int i = 0; i < _enemyPrefabs.Length; i++)
        {
            // Paths must be set before the enemy's Start, which runs on the next frame.
            Enemy enemy = Instantiate(_enemyPrefabs[i]);
            enemy.Paths = _paths[i];
            enemy.Target = SceneInfoManager.Instance.Player.gameObject;
            enemy.Destroyed += HandleEnemyDestroyed;
            enemy.StartMoving();
            _enemies.Add(enemy);
        }
    }

    private void HandleEnemyDestroyed(Enemy enemy)
    {
        if (_enemies.Remove(enemy) && _enemies.Count == 0)
        {
            AllCleared?.Invoke();
        }
    }
}
