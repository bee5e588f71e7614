using System;
using UnityEngine;

/// <summary>
/// Deals damage to any entity with a Health component on collision.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class DamageDealer : MonoBehaviour
{
    /// <summary>
    /// Amount of damage dealt per collision.
    /// </summary>
    public int Damage = 10;

    public event Action OnDamageDealt;

    /// <summary>
    /// Contacts without a Rigidbody are ignored, so static colliders take no damage and fire no hit
    /// trigger.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.rigidbody == null)
        {
            return;
        }

        // The hit trigger fires before damage, so it still fires even if the damage kills the
        // target.
        TryHitTrigger(collision);
        TryDeal(collision);
    }

    private void TryDeal(Collision collision)
    {
        // Apply damage to Health component
        if (!collision.rigidbody.gameObject.TryGetComponent<Health>(out var health))
        {
            return;
        }

        // The event is raised before damage is applied and only when the target has a Health
        // component.
        OnDamageDealt?.Invoke();
        health.TakeDamage(Damage);
    }

    private void TryHitTrigger(Collision collision)
    {
        if(collision.rigidbody.gameObject.TryGetComponent<HitTrigger>(out var hitTrigger))
        {
            hitTrigger.FireTrigger();
        }
    }
}
