/*
 * Tracks hit points for a breakable object. Each hit lowers HP without going below zero, adds
 * optional score, and calls the OnTakeDamage hook before the DamageTaken listeners. At zero HP the
 * object is destroyed, and any destructibles with physics inside a box above it are woken so they
 * can fall.
 */
using UnityEngine;

public class Destructible : MonoBehaviour
{
    [SerializeField]
    private LayerMask _destructibleMask = default;

    [SerializeField]
    [Min(1.0f)]
    private int _maxHp = 2;

    [SerializeField]
    [Min(0.0f)]
    private int _hitScore = 0;

    [SerializeField]
    private float _supportCheckRadius = 1.0f;

    [SerializeField]
    private float _supportCheckHeight = 3.0f;

    private int _hp = 0;

    public DestructibleDamageTakenHandler DamageTaken = null;

    public int Hp => _hp;

    public bool IsDead => _hp <= 0;

    private void Awake()
    {
        _hp = _maxHp;
    }

    public void TakeDamage(int amount)
    {
        TakeDamage(amount, Vector3.zero);
    }

    public void TakeDamage(int amount, in Vector3 direction)
    {
        // HP is clamped at zero; for example, 2 HP taking 5 damage leaves 0. A hit on an object
        // already at zero still adds score and reruns the hook, so subclasses guard their death
        // effects with a flag.
        _hp = Mathf.Max(_hp - amount, 0);
        if (_hitScore > 0)
        {
            ScoreSystem.Instance.AddScore((uint)_hitScore);
        }

        OnTakeDamage(amount, in direction);
        DamageTaken?.Invoke(amount, in direction);

        if (IsDead)
        {
            Destroy(gameObject);
            // Destroy takes effect at the end of the frame, so the query below still finds this
            // object's colliders. They are skipped either by the self check or because their
            // parent Destructible is dead.
            WakeDestructiblesAbove();
        }
    }

    protected virtual void OnTakeDamage(int amount, in Vector3 direction)
    {
    }

    private void WakeDestructiblesAbove()
    {
        // The box sits on the pivot and reaches upward. With height 3 and radius 1 it spans 2 m by
        // 2 m horizontally and 0 to 3 m up.
        Vector3 center = transform.position + Vector3.up * (_supportCheckHeight * 0.5f);
        Vector3 halfExtents = new Vector3(_supportCheckRadius, _supportCheckHeight * 0.5f, _supportCheckRadius);
        Collider[] hits = Physics.OverlapBox(center, halfExtents, Quaternion.identity, _destructibleMask);

        foreach (Collider hit in hits)
        {
            if (hit.gameObject == gameObject)
            {
                continue;
            }

            Destructible destructible = hit.GetComponentInParent<Destructible>();
            if (destructible == null || destructible.IsDead)
            {
                continue;
            }

            DestructiblePhysics physics = destructible.GetComponent<DestructiblePhysics>();
            if (physics != null)
            {
                physics.EnableUntilSettled();
            }
        }
    }
}
