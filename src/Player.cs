/*
 * Holds the player's inventory, weapon manager and health, and gives the player timed
 * invulnerability after each hit that is not lethal. HandleDamaged, subscribed in Start, sets the
 * Health flag and starts a countdown. Update counts it down and clears the flag, and
 * IsInvulnerableChanged is raised both times. ReloadActiveWeapon offers the weapon the ammo it may
 * use and, for finite ammo, a callback that takes the used rounds out of the inventory.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    public bool IsInvulnerable => Health.IsInvulnerable;

    [SerializeField]
    private float _invulnerabilityTime;

    public Inventory Inventory;
    public WeaponManager WeaponManager;
    public Health Health;
    private float _invulnerabilityTimer;

    public event Action IsInvulnerableChanged;

    private void Start()
    {
        // This replaces any Health assigned in the Inspector with the component on this object.
        Health = GetComponent<Health>();
        Health.OnDamaged += HandleDamaged;
    }

    private void Update()
    {
        if (Health.IsInvulnerable)
        {
            _invulnerabilityTimer -= Time.deltaTime;
            if (_invulnerabilityTimer <= 0)
            {
                Health.IsInvulnerable = false;
                IsInvulnerableChanged?.Invoke();
            }
        }
    }

    public void ReloadActiveWeapon()
    {
        if (Inventory.InfiniteAmmo || WeaponManager.ActiveWeapon.InfiniteAmmo)
        {
            // With infinite ammo the weapon is offered int.MaxValue rounds and no callback, so
            // this branch never calls Inventory.RemoveAmmo.
            WeaponManager.ActiveWeapon.StartReload(int.MaxValue, null);
        }
        else
        {
            WeaponManager.ActiveWeapon.StartReload(
                Inventory.Ammo,
                (usedAmmo) =>
                {
                    // The callback gets the rounds the weapon reports as used. RemoveAmmo's return
                    // is compared with that count to detect an inventory that could not supply
                    // them all.
                    if (Inventory.RemoveAmmo(usedAmmo) != usedAmmo)
                    {
                        Debug.LogError("Used ammo mismatch. Inventory ammo is incorrect!");
                    }
                }
            );
        }
    }

    private void HandleDamaged()
    {
        // A hit that leaves Hp at zero gives no invulnerability.
        if (Health.Hp == 0)
        {
            return;
        }

        _invulnerabilityTimer = _invulnerabilityTime;
        Health.IsInvulnerable = true;
        IsInvulnerableChanged?.Invoke();
    }
}
