/*
 * Keeps two text labels showing the active weapon's loaded rounds and the player's reserve ammo.
 * Awake takes the player from the scene-wide info singleton. OnEnable and OnDisable add and remove
 * the same redraw method on each weapon's ammo event, the inventory's ammo event and the
 * active-weapon change event. Start draws once so the labels are right before any event fires.
 */
using TMPro;
using UnityEngine;

public class AmmoUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _currentAmmoText;

    [SerializeField]
    private TextMeshProUGUI _reserveAmmoText;

    private Player _player;

    private void Awake()
    {
        // This runs in Awake so that _player is set before OnEnable, and it needs
        // SceneInfoManager.Instance to already exist.
        _player = SceneInfoManager.Instance.Player;
    }

    private void Start()
    {
        UpdateAmmoDisplay();
    }

    private void OnEnable()
    {
        if (_player == null)
        {
            return;
        }

        // Null entries in the weapon list are skipped here and again in OnDisable, so
        // subscriptions and unsubscriptions stay matched.
        foreach (var weapon in _player.WeaponManager.Weapons)
        {
            if (weapon != null)
            {
                weapon.OnAmmoChanged += UpdateAmmoDisplay;
            }
        }
        _player.Inventory.OnAmmoChanged += UpdateAmmoDisplay;
        _player.WeaponManager.OnActiveWeaponChanged += UpdateAmmoDisplay;
    }

    private void OnDisable()
    {
        if (_player == null)
        {
            return;
        }

        foreach (var weapon in _player.WeaponManager.Weapons)
        {
            if (weapon != null)
            {
                weapon.OnAmmoChanged -= UpdateAmmoDisplay;
            }
        }
        _player.Inventory.OnAmmoChanged -= UpdateAmmoDisplay;
        _player.WeaponManager.OnActiveWeaponChanged -= UpdateAmmoDisplay;
    }

    private void UpdateAmmoDisplay()
    {
        var inventory = _player.Inventory;
        var activeWeapon = _player.WeaponManager.ActiveWeapon;


        // Reserve is null when either the weapon or the inventory has infinite ammo, and
        // SetAmmoText shows that as "∞".
        int? reserveAmmo =
            (activeWeapon.InfiniteAmmo || inventory.InfiniteAmmo)
                ? null
                : inventory.Ammo;
        SetAmmoText(activeWeapon.LoadedAmmo, reserveAmmo);
    }

    private void SetAmmoText(int currentAmmo, int? reserveAmmo)
    {
        if (_currentAmmoText != null)
        {
            // The ",2" alignment pads on the left to two characters, so 7 shows as " 7" and 12 as
            // "12".
            _currentAmmoText.text = $"{currentAmmo,2}";
        }
        else
        {
            Debug.LogError("_currentAmmoText is null");
        }

        if (_reserveAmmoText != null)
        {
            _reserveAmmoText.text = reserveAmmo.HasValue ? $"/ {reserveAmmo.Value}" : $"/ ∞";
        }
        else
        {
            Debug.LogError("_reserveAmmoText is null");
        }
    }
}
