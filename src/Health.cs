using System;
using UnityEngine;

/// <summary>
/// Hit points of a player, an enemy or a projectile. Damage is ignored while invulnerable or dead.
/// </summary>
public class Health : MonoBehaviour
{
    [SerializeField]
    private int _maxHp = 3;

    public int Hp { get; private set; }

    public bool IsInvulnerable { get; set; }

    public event Action OnHpChanged;
    public event Action OnDamaged;
    public event Action OnDied;

    private void Awake()
    {
        Hp = _maxHp;
    }

    /// <summary>
    /// Listeners of OnDamaged already read the lowered Hp; OnDied follows once Hp reaches 0.
    /// </summary>
    public void TakeDamage(int amount)
    {
        if (IsInvulnerable || Hp == 0)
        {
            return;
        }

        Hp = Mathf.Max(Hp - amount, 0);
        OnHpChanged?.Invoke();
        OnDamaged?.Invoke();
        if (Hp == 0)
        {
            OnDied?.Invoke();
        }
    }

    public void AddHealth(int amount)
    {
        Hp = Mathf.Min(Hp + amount, _maxHp);
        OnHpChanged?.Invoke();
    }

    public bool IsFull()
    {
        return Hp >= _maxHp;
    }
}
