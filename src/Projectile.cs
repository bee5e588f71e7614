/*
 * Moves an object in a straight line at a fixed speed. It is destroyed by a timer, when its
 * DamageDealer deals damage, or when its Health dies. In each case OnDestroy passes it to the
 * Destroyed callback.
 */
using System;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float speed;
    public Vector3 direction = Vector3.forward;

    public Action<Projectile> Destroyed { get; set; }

    private void Start()
    {
        // The lifetime is 25 / speed seconds, so the projectile covers 25 units before expiring;
        // speed 50 gives 0.5 s.
        Destroy(gameObject, 25f / speed);

        var damageDealer = GetComponent<DamageDealer>();
        if (damageDealer != null)
        {
            damageDealer.OnDamageDealt += () =>
            {
                Destroy(gameObject);
            };
        }

        var health = GetComponent<Health>();
        if (health != null)
        {
            health.OnDied += () =>
            {
                Destroy(gameObject);
            };
        }
    }

    private void Update()
    {
        transform.position += speed * Time.deltaTime * direction;
    }

    private void OnDestroy()
    {
        Destroyed?.Invoke(this);
    }
}
