/*
 * Moves a screen-space crosshair with the mouse and fires or reloads the player's active weapon.
 * The first instance registers itself as Instance. The Mode setter and Start apply cursor
 * visibility and crosshair activation. OnEnable and OnDisable turn the shoot and reload input
 * actions on and off. Each frame Update keeps the crosshair inside the screen and, only in
 * Crosshair mode, casts a camera ray through the mouse to shoot or asks the player to reload.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CrosshairController : MonoBehaviour
{
    [SerializeField]
    private CrosshairMode _mode;

    [SerializeField]
    private RectTransform _crosshairRect;

    [Header("Controls")]
    [SerializeField]
    private InputActionReference _shootAction;

    [SerializeField]
    private InputActionReference _reloadAction;

    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private Player _player;

    public static CrosshairController Instance { get; private set; }

    public CrosshairMode Mode
    {
        get => _mode;
        set
        {
            // Equal values return early, so cursor state is only reapplied when the mode really
            // changes.
            if (value == _mode)
            {
                return;
            }

            _mode = value;
            UpdateCrosshairMode();
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // A second instance destroys its whole GameObject, so the one that registered first
            // stays as Instance.
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Confined keeps the system cursor inside the game window without locking it in place, so
        // the mouse position still moves the crosshair.
        Cursor.lockState = CursorLockMode.Confined;

        UpdateCrosshairMode();
    }

    private void OnEnable()
    {
        _shootAction.action.Enable();
        _reloadAction.action.Enable();
    }

    private void OnDisable()
    {
        _shootAction.action.Disable();
        _reloadAction.action.Disable();
    }

    private void UpdateCrosshairMode()
    {
        switch (_mode)
        {
            case CrosshairMode.Crosshair:
                Cursor.visible = false;
                _crosshairRect.gameObject.SetActive(true);
                break;

            case CrosshairMode.MouseCursor:
                Cursor.visible = true;
                _crosshairRect.gameObject.SetActive(false);
                break;

            case CrosshairMode.Hidden:
                Cursor.visible = false;
                _crosshairRect.gameObject.SetActive(false);
                break;
        }
    }

    private void ConfineCrosshairInScreen()
    {
        var pos = Mouse.current.position.ReadValue();

        // halfSize is half the crosshair's on-screen width. For example, a 40-unit rect at lossy
        // scale 1.5 gives 30 pixels, so x is clamped to [30, Screen.width - 30]. Only the width is
        // used, so the same margin also applies vertically.
        var halfSize = _crosshairRect.rect.width * _crosshairRect.lossyScale.x / 2;
        pos.x = Mathf.Clamp(pos.x, halfSize, Screen.width - halfSize);
        pos.y = Mathf.Clamp(pos.y, halfSize, Screen.height - halfSize);

        _crosshairRect.position = pos;
    }

    private void Update()
    {
        ConfineCrosshairInScreen();

        if (Mode == CrosshairMode.Crosshair)
        {
            if (_shootAction.action.triggered)
            {
                // The ray comes from the raw mouse position, not from the clamped crosshair
                // position.
                var pos = Mouse.current.position.ReadValue();
                var ray = _camera.ScreenPointToRay(pos);

                _player.WeaponManager.ActiveWeapon.TryShoot(ray);
            }

            if (_reloadAction.action.triggered)
            {
                _player.ReloadActiveWeapon();
            }
        }
    }
}
