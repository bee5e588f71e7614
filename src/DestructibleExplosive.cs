/*
 * A destructible that explodes once when its HP reaches zero. It spawns an optional effect and
 * damages what it finds inside the radius on the enemy, player and destructible layers. Each
 * collider is traced up its parents to a Health or Destructible, and each target is hit once even
 * if it has several colliders. Health targets take full damage, or 1 when the collider is tagged
 * Player, and award score if they are enemies. Other destructibles take splash damage that depends
 * on distance.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestructibleExplosive : Destructible
{
    [SerializeField]
    private GameObject _explosionPrefab = null;

    [SerializeField]
    private int _damage = 5;

    [SerializeField]
    private float _explosionRadius = 3.0f;

    [SerializeField]
    [Min(0.0f)]
    private int _enemyHitScore = 0;

    /// <summary>
    /// Needed because the base TakeDamage calls OnTakeDamage on every hit, including hits that
    /// arrive after HP is already zero.
    /// </summary>
    private bool _exploded = false;

    protected override void OnTakeDamage(int amount, in Vector3 direction)
    {
        if(IsDead && !_exploded)
        {
            _exploded = true;
            Explode();
        }
    }

    private void Explode()
    {
        LayerMask mask = LayerMask.GetMask("Enemies", "Player", "Destructible");
        InstantiateExplosionPrefab();
        // Only the first 32 overlaps are written to this buffer, and count never exceeds that.
        Collider[] results = new Collider[32];
        HashSet<Health> healthTargetsHit = new HashSet<Health>();
        HashSet<Destructible> destructibleTargetsHit = new HashSet<Destructible>();
        int count = Physics.OverlapSphereNonAlloc(transform.position, _explosionRadius, results, mask);
        Debug.Log("found " + count + " hits");
        for (int i = 0; i < count; i++)
        {
            Collider col = results[i];
            if (!col)
            {
                continue;
            }

            if (!TryFindExplosionTarget(col.transform, out Health health, out Destructible destructible))
            {
                continue;
            }

            // Skips this explosive's own colliders, which are still present because Destroy is
            // deferred.
            if (destructible == this)
            {
                continue;
            }

            if (health != null)
            {
                if (!healthTargetsHit.Add(health))
                {
                    continue;
                }

                int damage = col.CompareTag("Player") ? 1 : _damage;
                health.TakeDamage(damage);
                // Apply score only if the owner Health is on an enemy
                if (health.gameObject.TryGetComponent<Enemy>(out _))
                {
                    ScoreSystem.Instance.AddScore((uint)_enemyHitScore);
                }
            }
            else if (destructible != null)
            {
                // A destructible that is already dead, for example one killed earlier in this
                // loop, takes no splash.
                if (!destructibleTargetsHit.Add(destructible) || destructible.IsDead)
                {
                    continue;
                }

                float distance = Vector3.Distance(transform.position, destructible.transform.position);
                float normalizedDistance = distance / _explosionRadius;
                // With damage 5 and radius 3, a target 2 m away (0.67) takes 5. One 2.5 m away
                // (0.83) takes CeilToInt(2.5) = 3, and the half damage is never less than 1.
                int splashDamage = normalizedDistance <= 0.75f
                    ? _damage
                    : Mathf.Max(1, Mathf.CeilToInt(_damage / 2f));

                destructible.TakeDamage(splashDamage);
            }
        }
    }

    private void InstantiateExplosionPrefab()
    {
        if (_explosionPrefab == null)
        {
            return;
        }

        Vector3 spawnPosition;
        Collider col = GetComponent<Collider>();
        if (col != null)
        {
            spawnPosition = col.bounds.center;
        }
        else
        {
            spawnPosition = transform.position;
        }

        Instantiate(_explosionPrefab, spawnPosition, transform.rotation);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, _explosionRadius);
    }

    /// <summary>
    /// At each level Health is checked before Destructible, so an object with both counts as a
    /// Health target.
    /// </summary>
    private bool TryFindExplosionTarget(Transform t, out Health health, out Destructible destructible)
    {
        health = null;
        destructible = null;

        while (t != null)
        {
            if (t.TryGetComponent(out health))
            {
                return true;
            }

            if (t.TryGetComponent(out destructible))
            {
                return true;
            }

            t = t.parent;
        }

        return false;
    }
}
