/*
 * Keeps an ammo count between zero and _maxAmmo, filled to the maximum in Start, and raises
 * OnAmmoChanged on changes.
 */
using System;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public int Ammo { get; private set; }
    public bool InfiniteAmmo = false;

    [SerializeField] private int _maxAmmo;

    public event Action OnAmmoChanged;

    private void Start()
    {
        Ammo = _maxAmmo;
    }

    public int AddAmmo(int amount)
    {
        int delta = _maxAmmo - Ammo;
        // Clamps to free space: max 30, Ammo 25, amount 10 gives delta 5, so 5 is added and
        // returned.
        int realAmount = Mathf.Min(amount, delta);

        if (realAmount > 0)
        {
            Ammo += realAmount;
            OnAmmoChanged?.Invoke();
        }

        return realAmount;
    }

    public int RemoveAmmo(int amount)
    {
        int realAmount = Mathf.Min(amount, Ammo);
        Ammo -= realAmount;
        // Fires even when nothing was removed.
        OnAmmoChanged?.Invoke();

        return realAmount;
    }
}
