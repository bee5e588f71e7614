/*
 * On each unpaused frame, reads three weapon-slot input actions. When a triggered slot holds a
 * weapon, it makes that weapon active and raises OnActiveWeaponChanged for listeners. AddWeapon
 * fills the slots.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System;

public class WeaponManager : MonoBehaviour
{
    public event Action OnActiveWeaponChanged;

    public Weapon ActiveWeapon;
    public Weapon[] Weapons = new Weapon[3];

    [SerializeField] Player _player;

    [Header("Controls")]
    [SerializeField] InputActionReference _weapon1Action;
    [SerializeField] InputActionReference _weapon2Action;
    [SerializeField] InputActionReference _weapon3Action;

    void Update()
    {
        if (!GameManager.Instance.IsPaused)
        {
            HandleInput();
        }
    }

    void HandleInput()
    {
        Weapon newWeapon = null;
        // The value -1 means no slot key fired this frame. If several fire at once, the later
        // check wins, so slot 3 beats slot 2 and slot 2 beats slot 1.
        int index = -1;

        if (_weapon1Action.action.triggered)
        {
            index = 0;
            newWeapon = GetWeapon(index);
        }
        if (_weapon2Action.action.triggered)
        {
            index = 1;
            newWeapon = GetWeapon(index);
        }
        if (_weapon3Action.action.triggered)
        {
            index = 2;
            newWeapon = GetWeapon(index);
        }

        if (index != -1)
        {
            // An empty or out-of-range slot leaves the active weapon as it was and raises no
            // event.
            if (newWeapon == null)
            {
                Debug.Log("Weapon on index " + index + " not available");
                return;
            }

            Debug.Log("Switched to weapon on index " + index);

            ActiveWeapon = newWeapon;
            OnActiveWeaponChanged?.Invoke();
            return;
        }
    }

    private Weapon GetWeapon(int index)
    {
        // Out-of-range indexes give null, which HandleInput reports as not available.
        if (index < 0 || index > Weapons.Length - 1)
        {
            return null;
        }

        return Weapons[index];
    }

    public void AddWeapon(Weapon weapon, int index)
    {
        Weapons[index] = weapon;
    }
}
