/*
 * Builds the Level1 scene in code: the GameManager and ScoreSystem, a camera rig that holds the
 * player and both weapons, the HUD, the rail track with its props, the QTE marker and a hidden
 * pause menu. Objects are wired by handing references into serialized fields through SceneKit.Add
 * and EngineHost.Set, so an object must exist before anything that points at it. Where two objects
 * point at each other, as Player and WeaponManager do, the second link is set afterwards. The
 * pause menu is made last so that, for clicks, its graphics sit above the rest of the canvas.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Splines;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The scene Level1: the player on the camera rig, the HUD and menus, and a track that plays on start
/// through an enemy wave, a door opened by a QTE click and a trap, to the finish.
/// </summary>
public static class Level1Scene
{
    /// <summary>
    /// Every waypoint, the finish volume, the trap volume and the fireball sit at this y, so the
    /// rig, the fireball and the volumes share one height.
    /// </summary>
    private const float EyeHeight = 1.6f;

    public static void Build()
    {
        Add<GameManager>(Go("GameManager"));
        Add<ScoreSystem>(Go("ScoreSystem"));

        // The rig nests as CameraRig, LookAround, HeadBob, Camera, so look rotation, head bob and
        // recoil stack from the outside in, and moving the rig carries all of them.
        GameObject rig = Go("CameraRig", layer: "Player");
        rig.tag = "Player";
        GameObject look = Go("LookAround", rig.transform);
        CameraConstrainedLookAround lookAround = Add<CameraConstrainedLookAround>(look);
        // EngineHost.Set finds the private field by reflection on the type and its base types, and
        // throws ArgumentException if no such field exists.
        EngineHost.Set(lookAround, "_pivot", look.transform);
        CameraHeadBob headBob = Add<CameraHeadBob>(Go("HeadBob", look.transform));
        GameObject cameraObject = Go("Camera", headBob.transform);
        // Unity's Camera.main finds the camera by this tag; ScreenPrinter uses it to project
        // renderers onto the screen.
        cameraObject.tag = "MainCamera";
        Camera camera = Add<Camera>(cameraObject);
        CameraRecoil recoil = Add<CameraRecoil>(cameraObject);

        GameObject canvas = Go("Canvas");
        Add<Canvas>(canvas);
        Image crosshair = Picture("Crosshair", canvas.transform, Vector2.zero, new Vector2(32f, 32f));
        Image reloadFill = Picture("ReloadFill", canvas.transform, Vector2.zero, new Vector2(48f, 48f));
        // The reload fill is centred like the crosshair but larger, 48 against 32, and CrosshairUI
        // sits on the fill image's own object.
        CrosshairUI crosshairUI = Add<CrosshairUI>(reloadFill.gameObject, ("fillImage", reloadFill));
        MuzzleLight muzzleLight = Add<MuzzleLight>(Go("MuzzleLight", cameraObject.transform));

        // This one AudioSource is shared by both weapons and by WoundSound.
        var weaponSource = rig.AddComponent<AudioSource>();
        (string, object)[] weaponFields =
        {
            ("Recoil", recoil), ("_crosshairUI", crosshairUI), ("_muzzleLight", muzzleLight), ("_audioSource", weaponSource),
            ("_environmentHitVfxPrefab", Effect("HitSpark")), ("_bloodSprayVfxPrefab", Effect("BloodSpray")), ("_sparksVfxPrefab", Effect("BarrelSparks")),
            ("_noAmmoSounds", new[] { Clip("dry_click") }), ("_reloadSound", Clip("reload", 1f)),
        };
        // Both weapons get this same array, so they share recoil, crosshair UI, light and audio,
        // and the effect prefabs, each made once by the initializer.
        Weapon pistol = Add<Weapon>(Go("Pistol", cameraObject.transform), weaponFields);
        // Set runs after Add, so these values replace any that the shared fields set.
        Set(pistol, ("_fireRate", 3f), ("_magazineCapacity", 8), ("_reloadTime", 1f), ("_shotSound", Clip("pistol_shot")));
        // Shotgun takes the Weapon fields because EngineHost.Set walks up to the base type that
        // declares them.
        Shotgun shotgun = Add<Shotgun>(Go("Shotgun", cameraObject.transform), weaponFields);
        Set(shotgun, ("_fireRate", 1f), ("_magazineCapacity", 4), ("_reloadTime", 1.5f), ("_shotSound", Clip("shotgun_shot")),
            ("_pelletCount", 6), ("_spreadAngle", 4f));

        Health health = Add<Health>(rig, ("_maxHp", 3));
        Inventory inventory = Add<Inventory>(rig, ("_maxAmmo", 40));
        // ActiveWeapon starts as the pistol; the array index lines up with the Weapon1 to Weapon3
        // actions.
        WeaponManager weaponManager = Add<WeaponManager>(rig, ("ActiveWeapon", pistol), ("Weapons", new Weapon[] { pistol, shotgun, null }),
            ("_weapon1Action", Action("Weapon1")), ("_weapon2Action", Action("Weapon2")), ("_weapon3Action", Action("Weapon3")));
        Player player = Add<Player>(rig, ("_invulnerabilityTime", 1.5f), ("Inventory", inventory), ("WeaponManager", weaponManager), ("Health", health));
        // The back link is set only now, because the Player did not exist yet when WeaponManager
        // was added.
        EngineHost.Set(weaponManager, "_player", player);
        Add<WoundSound>(rig, ("_audioSource", weaponSource), ("_woundSounds", new[] { Clip("wound_1"), Clip("wound_2") }));
        // The shield hum has its own AudioSource on a child object and a 2 s clip, against the 0.4
        // s default.
        Add<ImmortalitySound>(rig, ("_audioSource", Add<AudioSource>(Go("ShieldSound", rig.transform))), ("_audioClip", Clip("shield_hum", 2f)));
        // Kinematic, so forces and gravity don't move the rig and only the track does.
        rig.AddComponent<Rigidbody>().isKinematic = true;
        // The rig's box is 0.6 m wide and deep and 1 m tall around its origin; that is the body
        // that overlaps the trigger volumes.
        rig.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1f, 0.6f);
        // EnemyManager reads the player from SceneInfoManager.Instance, and ScreenPrinter reads
        // the rig from it.
        Add<SceneInfoManager>(Go("SceneInfo"), ("_camera", camera), ("_cameraRig", rig.transform), ("_player", player));

        Add<CrosshairController>(Go("CrosshairController"), ("_mode", CrosshairMode.Crosshair), ("_crosshairRect", crosshair.transform),
            ("_shootAction", Action("Shoot")), ("_reloadAction", Action("Reload")), ("_camera", camera), ("_player", player));
        BuildHud(canvas.transform);

        BuildTrack(rig.transform, headBob, camera);
        BuildProps();

        GameObject marker = EngineHost.Prefab("QteMarker");
        Add<QtePointMarker>(marker, ("_pulseAmplitude", 0.25f));
        ((RectTransform)marker.transform).sizeDelta = new Vector2(64f, 64f);
        // The marker prefab is copied at run time, so its pulse and its 64 by 64 size apply to
        // every copy.
        Add<QteMarkerController>(Go("QteCanvas"), ("_markerPrefab", marker), ("_camera", camera));
        // EventSystem.Click takes the last graphic made under the point, so a menu made last is
        // hit before the HUD beneath it.
        BuildPauseMenu(canvas.transform);
    }

    private static void BuildHud(Transform canvas)
    {
        // Loaded ammo and reserve ammo are two labels side by side at the lower right, 60 units
        // apart.
        Add<AmmoUI>(Go("AmmoUI", canvas), ("_currentAmmoText", Text("AmmoLoaded", canvas, new Vector2(500f, -320f))),
            ("_reserveAmmoText", Text("AmmoReserve", canvas, new Vector2(560f, -320f))));
        Add<ScoreUI>(Go("ScoreUI", canvas), ("_scoreText", Text("Score", canvas, new Vector2(520f, 320f))));
        // LifeBar gets this same Sprite instance, and ScreenPrinter shows a heart as full only
        // when the sprite is named HeartFull.
        var full = new Sprite { name = "HeartFull" };
        // Three hearts, matching the rig Health's _maxHp of 3.
        var hearts = new Image[3];
        for (int i = 0; i < hearts.Length; i++)
        {
            // Hearts step 40 units to the right: x is -600, -560 and -520, all at y 320.
            hearts[i] = Picture("Heart" + (i + 1), canvas, new Vector2(-600f + i * 40f, 320f), new Vector2(32f, 32f));
            hearts[i].sprite = full;
        }
        Add<LifeBar>(Go("LifeBar", canvas), ("_hearts", hearts), ("_fullHeart", full), ("_emptyHeart", new Sprite { name = "HeartEmpty" }));
        // Both overlays are screen-sized but are not raycast targets (Picture's default), so they
        // never catch clicks.
        Image damage = Picture("DamageFlash", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height));
        Image frozen = Picture("FrostEdge", canvas, Vector2.zero, new Vector2(Screen.width, Screen.height));
        // Clear at start so nothing shows until DamageOverlay changes the colour.
        damage.color = Color.clear;
        frozen.color = Color.clear;
        Add<DamageOverlay>(Go("DamageOverlay", canvas), ("_damageImage", damage), ("_frozenImage", frozen), ("_flashSpeed", 4f));
    }

    /// <summary>
    /// Each waypoint stands on the centre line at (0, EyeHeight, z). The shared speed and ramp
    /// values are set first, so the fields passed in override them.
    /// </summary>
    private static CameraWaypoint Waypoint(string name, float z, params (string, object)[] fields)
    {
        GameObject gameObject = Go(name, position: new Vector3(0f, EyeHeight, z));
        CameraWaypoint waypoint = Add<CameraWaypoint>(gameObject, ("_speed", 3f), ("_accelerationDistance", 1f), ("_decelerationDistance", 1f));
        Set(waypoint, fields);
        return waypoint;
    }

    /// <summary>
    /// One spline through the knots in order; LeftPath, for example, runs along x -2 from z 15 to z
    /// 12, toward the player's side.
    /// </summary>
    private static SplineContainer Path(string name, params Vector3[] knots)
    {
        SplineContainer path = Add<SplineContainer>(Go(name));
        path.Splines = new[] { new Spline(knots) };
        return path;
    }

    private static void BuildTrack(Transform rig, CameraHeadBob headBob, Camera camera)
    {
        GameObject zombie = EngineHost.Prefab("Zombie");
        // Body is the prefab's first child, which is why GetChild(0) below finds it.
        Box("Body", zombie.transform, Vector3.zero, new Vector3(0.8f, 1.8f, 0.8f), "EnemyBodyParts");
        // EnemyBodyPart forwards damage through GetComponentInParent to the Health added to the
        // zombie root below.
        Add<EnemyBodyPart>(zombie.transform.GetChild(0).gameObject);
        zombie.transform.GetChild(0).gameObject.AddComponent<Rigidbody>().isKinematic = true;
        zombie.layer = LayerMask.NameToLayer("Enemies");
        zombie.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.8f, 0.8f);
        // Two hit points per zombie.
        Add<Health>(zombie, ("_maxHp", 2));
        Enemy enemy = Add<Enemy>(zombie, ("_speed", 1f));
        // Single-shot trigger, passed to the ambush waypoint as its entered trigger and to
        // EnemyManager, which spawns the wave when it fires.
        Trigger wave = Add<Trigger>(Go("WaveTrigger"), ("_singleTrigger", true));
        // EnemyManager pairs prefab i with path i, so it uses _paths[0] and _paths[1] here; the
        // same zombie prefab walks LeftPath and RightPath.
        EnemyManager enemies = Add<EnemyManager>(Go("EnemyWave"), ("_trigger", wave), ("_enemyPrefabs", new[] { enemy, enemy }),
            ("_paths", new[] { Path("LeftPath", new Vector3(-2f, 0f, 15f), new Vector3(-2f, 0f, 12f)), Path("RightPath", new Vector3(2f, 0f, 16f), new Vector3(2f, 0f, 13f)) }));

        CameraWaypoint start = Waypoint("WP_Start", 0f);
        // The ambush stop uses the AutoWithGate continuation with the gate below; EnemyManager
        // raises AllCleared once both spawned zombies are destroyed.
        CameraWaypoint ambush = Waypoint("WP_Ambush", 8f, ("_continuation", CameraSequenceContinuation.AutoWithGate), ("_enteredTrigger", wave));
        Add<CameraEnemiesClearedGate>(ambush.gameObject, ("_enemySpawner", enemies));

        // The door stop uses Manual continuation and a QTE gate whose marker follows the door
        // handle.
        CameraWaypoint door = Waypoint("WP_Door", 15f, ("_continuation", CameraSequenceContinuation.Manual));
        GameObject handle = Go("DoorHandle", position: new Vector3(0.5f, 1.3f, 16.8f));
        CameraQteGate qteGate = Add<CameraQteGate>(door.gameObject, ("_qteMarkerTarget", handle.transform), ("_completeWithClick", false));
        GameObject hinge = Go("DoorHinge", position: new Vector3(-1f, 0f, 17f));
        // The panel's local offset (1, 1.25, 0) puts its edge on the hinge, so it spans world x -1
        // to 1 and swings about the hinge.
        Box("DoorPanel", hinge.transform, new Vector3(1f, 1.25f, 0f), new Vector3(2f, 2.5f, 0.2f));
        // Unity's SetParent keeps world position by default, so the handle stays at (0.5, 1.3,
        // 16.8), local (1.5, 1.3, -0.2), and turns with the door.
        handle.transform.SetParent(hinge.transform);
        Add<DoorController>(hinge, ("_qteGate", qteGate));

        CameraWaypoint end = Waypoint("WP_End", 30f);
        // Waypoints are listed in travel order, z 0, 8, 15 and 30.
        Add<CameraTrackSequence>(Go("Track"), ("_cameraRig", rig), ("_headBob", headBob), ("_camera", camera), ("_playOnStart", true),
            ("_waypoints", new[] { start, ambush, door, end }));

        // The finish box covers z 29 to 30. The rig's box reaches 0.3 ahead of its centre, so it
        // starts to overlap at rig z 28.7, before the end waypoint at 30.
        GameObject finish = Go("Finish", position: new Vector3(0f, EyeHeight, 29.5f));
        finish.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
        // AddComponent's result was used only for size, so the collider is fetched again to make
        // it a trigger.
        finish.GetComponent<BoxCollider>().isTrigger = true;
        Add<LevelFinishedTrigger>(finish);
    }

    private static void BuildProps()
    {
        // Both destructibles get the mask of the Destructible layer, the layer Box puts them on.
        LayerMask destructibles = LayerMask.GetMask("Destructible");
        Add<DestructibleWoodCrate>(Box("WoodCrate", null, new Vector3(3.5f, 0.5f, 10f), Vector3.one, "Destructible"),
            ("_maxHp", 2), ("_hitScore", 10), ("_breakPrefab", Effect("CratePlanks")), ("_destructibleMask", destructibles));
        Add<DestructibleExplosive>(Box("ExplosiveBarrel", null, new Vector3(-3f, 0.6f, 21f), new Vector3(0.8f, 1.2f, 0.8f), "Destructible"),
            ("_maxHp", 1), ("_hitScore", 5), ("_damage", 5), ("_explosionRadius", 3f), ("_explosionPrefab", Effect("Explosion")),
            ("_destructibleMask", destructibles));
        // The coin's sound plays from a separate object, CoinSound, with its own AudioSource.
        GameObject coin = Box("GoldCoin", null, new Vector3(3f, 1.2f, 13f), new Vector3(0.4f, 0.4f, 0.1f), "Collectibles");
        Add<Collectible>(coin, ("_type", CollectibleType.Coin), ("_amount", 50), ("_audioSource", Add<AudioSource>(Go("CoinSound"))),
            ("_collectSound", Clip("coin_pickup")));

        // Placed at z 28 on the rig's line, moving toward -z at speed 4, back toward the oncoming
        // rig.
        GameObject fireball = Box("TrapFireball", null, new Vector3(0f, EyeHeight, 28f), new Vector3(0.3f, 0.3f, 0.3f), "EnemyProjectiles");
        fireball.AddComponent<Rigidbody>().isKinematic = true;
        Add<Health>(fireball, ("_maxHp", 1));
        Add<DamageDealer>(fireball, ("Damage", 1));
        Add<Projectile>(fireball, ("speed", 4f), ("direction", new Vector3(0f, 0f, -1f)));
        // The fireball starts inactive; ActivateOnEnter on the trap gets it as its target.
        fireball.SetActive(false);
        GameObject trap = Go("TrapVolume", position: new Vector3(0f, EyeHeight, 26f));
        // The trap volume spans z 18 to 34, so with its 0.3 m half depth the rig overlaps it from
        // z 17.7 onward.
        trap.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 16f);
        trap.GetComponent<BoxCollider>().isTrigger = true;
        Add<ActivateOnEnter>(trap, ("_target", fireball));
    }

    private static void BuildPauseMenu(Transform canvas)
    {
        GameObject panel = Go("PausePanel", canvas);
        // The background is a raycast target, so clicks on the panel away from the buttons stop
        // there.
        Image background = Picture("Background", panel.transform, Vector2.zero, new Vector2(500f, 460f), raycastTarget: true);
        TextMeshProUGUI paused = Text("PausedText", panel.transform, new Vector2(0f, 180f), "Paused");
        // Paused and Game over share one position.
        TextMeshProUGUI gameOver = Text("GameOverText", panel.transform, new Vector2(0f, 180f), "Game over");
        TextMeshProUGUI state = Text("StatusText", panel.transform, new Vector2(0f, 130f));
        TextMeshProUGUI score = Text("FinalScoreText", panel.transform, new Vector2(0f, 90f));
        PauseMenu menu = Add<PauseMenu>(Go("PauseMenu", canvas), ("_pauseGO", panel), ("_backgroundImage", background), ("_pausedText", paused),
            ("_gameOverText", gameOver), ("_gameOverStateText", state), ("_scoreText", score), ("_pauseAction", Action("Pause")));
        // Buttons are made after the menu because their listeners are the menu's methods; only
        // Continue is kept in a field.
        EngineHost.Set(menu, "_continueButton", Button("Continue", panel.transform, new Vector2(0f, 20f), menu.Continue_OnClick));
        Button("Restart", panel.transform, new Vector2(0f, -60f), menu.RestartLevel_OnClick);
        Button("MainMenu", panel.transform, new Vector2(0f, -140f), menu.LoadMainMenu_OnClick);
        // The panel is hidden only after all its children exist.
        panel.SetActive(false);
    }
}
