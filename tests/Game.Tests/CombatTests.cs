/*
 * Tests for the player's weapons against one shared scene built by LoadCombat. The pistol and the
 * shotgun hang under the camera, the HUD sits on a canvas, and the player has 3 Hp, 20 reserve
 * rounds and the pistol active. Each test adds its own targets through the callback. It then
 * drives input by setting EngineHost.MousePosition and calling EngineHost.Press, and advances
 * time. ShootAt aims through the camera at a world point, so hits can be placed by world
 * coordinates.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

/// <summary>
/// Aiming, shooting, hits, the shotgun, reloading, weapon switching and the HUD.
/// </summary>
public class CombatTests : SceneTest
{
    /// <summary>
    /// These fields are set inside LoadCombat and read by the assertions. xUnit creates a new
    /// instance for each test, so they never carry over between tests.
    /// </summary>
    private Camera _camera;
    private Player _player;
    private Weapon _pistol;
    private Shotgun _shotgun;
    private AudioSource _weaponSource;
    private RectTransform _crosshair;
    private Light _muzzleLight;
    private Image _reloadFill;
    private TextMeshProUGUI _loadedText;
    private TextMeshProUGUI _reserveText;
    private TextMeshProUGUI _scoreText;
    private GameObject _hitFx;
    private GameObject _bloodFx;
    private GameObject _sparksFx;

    /// <summary>
    /// The player with a pistol and a shotgun at the camera, the crosshair, the HUD and the effect
    /// prefabs; targets are added by each test.
    /// </summary>
    private void LoadCombat(System.Action targets)
    {
        Load(() =>
        {
            Add<GameManager>(Go("GameManager"));
            Add<ScoreSystem>(Go("ScoreSystem"));
            _hitFx = EngineHost.Prefab("HitFx");
            _bloodFx = EngineHost.Prefab("BloodFx");
            _sparksFx = EngineHost.Prefab("SparksFx");
            GameObject cameraObject = Go("Camera");
            cameraObject.tag = "MainCamera";
            _camera = Add<Camera>(cameraObject);
            CameraRecoil recoil = Add<CameraRecoil>(cameraObject);
            GameObject canvas = Go("Canvas");
            Add<Canvas>(canvas);
            _crosshair = Add<Image>(Go("Crosshair", canvas.transform)).GetComponent<RectTransform>();
            _crosshair.sizeDelta = new Vector2(40f, 40f);
            _reloadFill = Add<Image>(Go("ReloadFill", canvas.transform));
            CrosshairUI crosshairUI = Add<CrosshairUI>(_reloadFill.gameObject, ("fillImage", _reloadFill));
            GameObject muzzle = Go("Muzzle", cameraObject.transform);
            MuzzleLight muzzleLight = Add<MuzzleLight>(muzzle);
            _muzzleLight = muzzle.GetComponent<Light>();

            GameObject playerObject = Go("Player");
            Health health = Add<Health>(playerObject, ("_maxHp", 3));
            Inventory inventory = Add<Inventory>(playerObject, ("_maxAmmo", 20));
            // Both weapons are given this same source, so Played(_weaponSource) records the shots,
            // clicks and reloads of either weapon in order.
            _weaponSource = Add<AudioSource>(playerObject);
            (string, object)[] weaponFields =
            {
                ("_fireRate", 4f), ("_magazineCapacity", 6), ("_reloadTime", 0.5f), ("Recoil", recoil),
                ("_crosshairUI", crosshairUI), ("_muzzleLight", muzzleLight), ("_environmentHitVfxPrefab", _hitFx),
                ("_bloodSprayVfxPrefab", _bloodFx), ("_sparksVfxPrefab", _sparksFx), ("_audioSource", _weaponSource),
                ("_shotSound", Clip("shot")), ("_noAmmoSounds", new[] { Clip("click") }), ("_reloadSound", Clip("reload")),
            };
            _pistol = Add<Weapon>(Go("Pistol", cameraObject.transform), weaponFields);
            _shotgun = Add<Shotgun>(Go("Shotgun", cameraObject.transform), weaponFields);
            // Only the shotgun gets a pellet count and a spread. They are set after Add because
            // the shared field list does not include them.
            EngineHost.Set(_shotgun, "_pelletCount", 5);
            EngineHost.Set(_shotgun, "_spreadAngle", 2f);
            WeaponManager weapons = Add<WeaponManager>(playerObject, ("ActiveWeapon", _pistol), ("Weapons", new Weapon[] { _pistol, _shotgun }),
                ("_weapon1Action", Action("Weapon1")), ("_weapon2Action", Action("Weapon2")), ("_weapon3Action", Action("Weapon3")));
            _player = Add<Player>(playerObject, ("Inventory", inventory), ("WeaponManager", weapons), ("Health", health));
            // The manager and the player refer to each other, so the manager's _player can only be
            // set once the Player exists.
            EngineHost.Set(weapons, "_player", _player);
            Add<SceneInfoManager>(Go("SceneInfo"), ("_camera", _camera), ("_cameraRig", cameraObject.transform), ("_player", _player));
            // The Shoot and Reload actions are given only to this controller, and the mode test
            // below expects shooting to stop outside Crosshair mode.
            Add<CrosshairController>(Go("CrosshairController"), ("_mode", CrosshairMode.Crosshair), ("_crosshairRect", _crosshair),
                ("_shootAction", Action("Shoot")), ("_reloadAction", Action("Reload")), ("_camera", _camera), ("_player", _player));
            _loadedText = Add<TextMeshProUGUI>(Go("Loaded", canvas.transform));
            _reserveText = Add<TextMeshProUGUI>(Go("Reserve", canvas.transform));
            Add<AmmoUI>(Go("AmmoUI"), ("_currentAmmoText", _loadedText), ("_reserveAmmoText", _reserveText));
            _scoreText = Add<TextMeshProUGUI>(Go("ScoreText", canvas.transform));
            Add<ScoreUI>(Go("ScoreUI"), ("_scoreText", _scoreText));
            // Targets are added inside the same Load callback, so they exist together with the
            // rest of the scene.
            targets?.Invoke();
        });
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// Converts the world point to the screen point under the mouse, so the shot's ray passes
    /// through it. The 0.3-second wait lets the hit and its effects appear before the assertions or
    /// the next shot.
    /// </summary>
    private void ShootAt(Vector3 point)
    {
        EngineHost.MousePosition = _camera.WorldToScreenPoint(point);
        EngineHost.Press("Shoot");
        EngineHost.Run(0.3f);
    }

    /// <summary>
    /// Counts live copies of an effect prefab by the "(Clone)" suffix the engine appends to
    /// instantiated names.
    /// </summary>
    private int Count(GameObject prefab) => EngineHost.SceneObjects.Count(o => o.name == prefab.name + "(Clone)");

    /// <summary>
    /// A mouse at (2, 700) puts the crosshair at (20, 700), keeping half of its 40-pixel width
    /// inside the left edge. One shot spends a round, plays the shot sound, lights the muzzle and
    /// tilts the camera. It also leaves a hit effect at z 9.48, just in front of the wall face at z
    /// 9.5 and up and to the left of centre. A second press in the same frame is ignored.
    /// </summary>
    [Fact]
    public void ShotFiresAlongTheMouseRayGatedByFireRateAndAmmo()
    {
        LoadCombat(() => Box("Wall", new Vector3(0f, 0f, 10f), "Default", new Vector3(20f, 20f, 1f)));

        EngineHost.MousePosition = new Vector2(2f, 700f);
        EngineHost.Press("Shoot");
        EngineHost.Frame();
        Assert.Equal(new Vector3(20f, 700f, 0f), _crosshair.position);
        Assert.Equal(5, _pistol.LoadedAmmo);
        Assert.Equal(new[] { "shot" }, Played(_weaponSource));
        Assert.True(_muzzleLight.enabled);
        Assert.NotEqual(Quaternion.identity, _camera.transform.localRotation);
        GameObject hit = EngineHost.SceneObjects.Single(o => o.name == "HitFx(Clone)");
        Assert.Equal(9.48f, hit.transform.position.z, 2);
        Assert.True(hit.transform.position.x < -5f && hit.transform.position.y > 2f);

        EngineHost.Press("Shoot");
        EngineHost.Frame();
        Assert.Equal(5, _pistol.LoadedAmmo);

        // Seven presses 0.2 seconds apart are more than the five remaining rounds need. The extra
        // presses either fall inside the fire-rate gap or find the magazine empty, so the last
        // sound recorded is the empty click.
        for (int i = 0; i < 7; i++)
        {
            EngineHost.Press("Shoot");
            EngineHost.Run(0.2f);
        }
        Assert.Equal(0, _pistol.LoadedAmmo);
        Assert.Equal(6, Played(_weaponSource).Count(s => s == "shot"));
        Assert.Equal("click", Played(_weaponSource).Last());
        Assert.False(_muzzleLight.enabled);
    }

    /// <summary>
    /// In MouseCursor mode the Shoot press must spend no round, the cursor is shown and the
    /// crosshair object is inactive.
    /// </summary>
    [Fact]
    public void ShootingIsIgnoredOutsideCrosshairMode()
    {
        LoadCombat(null);
        CrosshairController.Instance.Mode = CrosshairMode.MouseCursor;

        EngineHost.Press("Shoot");
        EngineHost.Frame();

        Assert.Equal(6, _pistol.LoadedAmmo);
        Assert.True(Cursor.visible);
        Assert.False(_crosshair.gameObject.activeSelf);
    }

    /// <summary>
    /// Six shots hit six layers in turn. The headshot reaches the parent enemy's Health with blood,
    /// the projectile and the crate each lose a point, and the switch raises Triggered. The coin is
    /// collected and the barrel destroyed. The score of 15 is the crate's hit score of 5 plus the
    /// coin's 10. Exactly one environment hit effect, one blood effect and one sparks effect are
    /// expected over the six shots.
    /// </summary>
    [Fact]
    public void HitsActByTheLayerHit()
    {
        Health enemy = null;
        Health projectile = null;
        Destructible crate = null;
        DestructibleExplosive barrel = null;
        HitTrigger switchTrigger = null;
        GameObject coin = null;
        LoadCombat(() =>
        {
            GameObject enemyObject = Go("Enemy");
            enemy = Add<Health>(enemyObject, ("_maxHp", 3));
            // Only the head box has a collider, and its parent holds the Health, so the hit must
            // travel from the part up to the parent.
            GameObject part = Box("Head", new Vector3(-3f, 0f, 10f), "EnemyBodyParts");
            part.transform.SetParent(enemyObject.transform);
            Add<Rigidbody>(part);
            Add<EnemyBodyPart>(part);
            GameObject projectileObject = Box("Fireball", new Vector3(-1f, 0f, 10f), "EnemyProjectiles");
            Add<Rigidbody>(projectileObject);
            projectile = Add<Health>(projectileObject, ("_maxHp", 2));
            crate = Add<Destructible>(Box("Crate", new Vector3(1f, 0f, 10f), "Destructible"), ("_maxHp", 2), ("_hitScore", 5));
            // Radius 0.1 keeps the barrel's blast from reaching the crate 2 units away, so the
            // crate's Hp reflects the shot alone.
            barrel = Add<DestructibleExplosive>(Box("Barrel", new Vector3(3f, 0f, 10f), "Destructible"), ("_maxHp", 1), ("_explosionRadius", 0.1f));
            switchTrigger = Add<HitTrigger>(Box("Switch", new Vector3(0f, 2f, 10f), "HitTrigger"));
            coin = Box("Coin", new Vector3(0f, -2f, 10f), "Collectibles");
            Add<Collectible>(coin, ("_amount", 10), ("_type", CollectibleType.Coin));
        });
        bool switched = false;
        switchTrigger.Triggered += () => switched = true;

        ShootAt(new Vector3(-3f, 0f, 10f));
        ShootAt(new Vector3(-1f, 0f, 10f));
        ShootAt(new Vector3(1f, 0f, 10f));
        ShootAt(new Vector3(0f, 2f, 10f));
        ShootAt(new Vector3(0f, -2f, 10f));
        ShootAt(new Vector3(3f, 0f, 10f));

        Assert.Equal(2, enemy.Hp);
        Assert.Equal(1, Count(_bloodFx));
        Assert.Equal(1, projectile.Hp);
        Assert.Equal(1, crate.Hp);
        Assert.True(switched);
        Assert.Equal(1, Count(_hitFx));
        Assert.True(coin == null);
        Assert.Equal(15u, ScoreSystem.Instance.Score);
        Assert.True(barrel == null);
        Assert.Equal(1, Count(_sparksFx));
    }

    /// <summary>
    /// All five pellets must land on the 2 by 2 wall 10 units away, taking it from 10 to 5 Hp,
    /// while the magazine loses one shell, from 6 to 5.
    /// </summary>
    [Fact]
    public void ShotgunCastsEachPelletWithinTheSpread()
    {
        Destructible wall = null;
        LoadCombat(() => wall = Add<Destructible>(Box("Wall", new Vector3(0f, 0f, 10f), "Destructible", new Vector3(2f, 2f, 1f)), ("_maxHp", 10)));
        _player.WeaponManager.ActiveWeapon = _shotgun;

        ShootAt(new Vector3(0f, 0f, 10f));

        Assert.Equal(5, wall.Hp);
        Assert.Equal(5, _shotgun.LoadedAmmo);
    }

    /// <summary>
    /// Two shots leave 4 rounds. Halfway through the 0.5-second reload the fill is between 0.3 and
    /// 0.7 and nothing is loaded yet. Once it ends the magazine holds 6 and the reserve 20 - 2 =
    /// 18. With the inventory's InfiniteAmmo on, a reload refills the magazine and leaves the
    /// reserve at 18.
    /// </summary>
    [Fact]
    public void ReloadFillsTheMagazineFromTheInventoryAfterTheReloadTime()
    {
        LoadCombat(null);
        ShootAt(new Vector3(0f, 0f, 10f));
        ShootAt(new Vector3(0f, 0f, 10f));

        EngineHost.Press("Reload");
        EngineHost.Run(0.25f);
        Assert.InRange(_reloadFill.fillAmount, 0.3f, 0.7f);
        Assert.Equal(4, _pistol.LoadedAmmo);
        EngineHost.Run(0.3f);

        Assert.Equal(6, _pistol.LoadedAmmo);
        Assert.Equal(18, _player.Inventory.Ammo);
        Assert.Equal("reload", Played(_weaponSource).Last());

        _player.Inventory.InfiniteAmmo = true;
        ShootAt(new Vector3(0f, 0f, 10f));
        EngineHost.Press("Reload");
        EngineHost.Run(0.6f);
        Assert.Equal(6, _pistol.LoadedAmmo);
        Assert.Equal(18, _player.Inventory.Ammo);
    }

    /// <summary>
    /// Weapon2 selects the shotgun. Weapon3 names a third slot that the Weapons array lacks, so
    /// only a message is logged. While paused, Weapon1 is ignored, so OnActiveWeaponChanged fires
    /// once.
    /// </summary>
    [Fact]
    public void WeaponKeysSwitchSlotsUnlessEmptyOrPaused()
    {
        LoadCombat(null);
        int changes = 0;
        _player.WeaponManager.OnActiveWeaponChanged += () => changes++;

        EngineHost.Press("Weapon2");
        EngineHost.Frame();
        Assert.Same(_shotgun, _player.WeaponManager.ActiveWeapon);

        EngineHost.Press("Weapon3");
        EngineHost.Frame();
        Assert.Same(_shotgun, _player.WeaponManager.ActiveWeapon);
        Assert.Contains("Weapon on index 2 not available", EngineHost.Logs);

        GameManager.Instance.Pause();
        EngineHost.Press("Weapon1");
        EngineHost.Frame();
        Assert.Same(_shotgun, _player.WeaponManager.ActiveWeapon);
        Assert.Equal(1, changes);
    }

    /// <summary>
    /// The loaded count is padded to two characters and the score to six digits. After the pistol's
    /// own InfiniteAmmo is set, the reserve reads ∞ once Weapon1 is pressed. A 120-point gain
    /// counts up, part of the way at 0.25 seconds and complete by 0.55.
    /// </summary>
    [Fact]
    public void HudShowsAmmoAndCountsTheScore()
    {
        LoadCombat(null);
        Assert.Equal(" 6", _loadedText.text);
        Assert.Equal("/ 20", _reserveText.text);
        Assert.Equal("000000", _scoreText.text);

        ShootAt(new Vector3(0f, 0f, 10f));
        Assert.Equal(" 5", _loadedText.text);
        _pistol.InfiniteAmmo = true;
        EngineHost.Press("Weapon1");
        EngineHost.Frame();
        Assert.Equal("/ ∞", _reserveText.text);

        ScoreSystem.Instance.AddScore(120);
        EngineHost.Run(0.25f);
        Assert.InRange(int.Parse(_scoreText.text), 1, 119);
        EngineHost.Run(0.3f);
        Assert.Equal("000120", _scoreText.text);
    }

    /// <summary>
    /// Three shots leave 3 loaded, and removing 18 leaves 2 in reserve. The second overlapping
    /// reload adds nothing, so the magazine ends at 5 and the reserve at 0. A reload with an empty
    /// reserve plays no sound. AddAmmo returns 10 for 10 added to 0, then 10 of the 30 offered
    /// under the cap of 20. A reload cut off by deactivating the pistol is restarted, loading the
    /// single missing round: 6 loaded and 19 left.
    /// </summary>
    [Fact]
    public void ReloadLoadsOnlyWhatFitsAndWhatTheInventoryHolds()
    {
        LoadCombat(null);
        for (int i = 0; i < 3; i++)
        {
            ShootAt(new Vector3(0f, 0f, 10f));
        }
        _player.Inventory.RemoveAmmo(18);

        _player.ReloadActiveWeapon();
        _player.ReloadActiveWeapon();
        EngineHost.Run(0.6f);
        Assert.Equal(5, _pistol.LoadedAmmo);
        Assert.Equal(0, _player.Inventory.Ammo);

        _player.ReloadActiveWeapon();
        EngineHost.Run(0.6f);
        Assert.Equal(1, Played(_weaponSource).Count(s => s == "reload"));
        Assert.Equal(10, _player.Inventory.AddAmmo(10));
        Assert.Equal(10, _player.Inventory.AddAmmo(30));
        Assert.Equal(20, _player.Inventory.Ammo);

        _player.ReloadActiveWeapon();
        EngineHost.Run(0.25f);
        _pistol.gameObject.SetActive(false);
        _pistol.gameObject.SetActive(true);
        _player.ReloadActiveWeapon();
        EngineHost.Run(0.6f);
        Assert.Equal(6, _pistol.LoadedAmmo);
        Assert.Equal(19, _player.Inventory.Ammo);
    }
}
