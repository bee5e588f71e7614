/*
 * Tests for level objects: timed removal, the score, helper calculations, destructibles and the
 * physics they wake, explosions, glass shattering, pickups, props driven by a shared Trigger,
 * random ambient sounds and the muzzle flash. Each test builds its scene in a Load callback and
 * often lets one frame pass so components have started. It then calls a component directly or
 * fires a Trigger and advances engine time. Results are read from Hp, Score, animator bools,
 * recorded sounds and objects that compare equal to null once removed.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;

/// <summary>
/// Destructibles, pickups, props, sounds, lifetimes, score and utilities.
/// </summary>
public class LevelObjectTests : SceneTest
{
    /// <summary>
    /// SelfDestruct's object is gone after the first frame. The one with TimedDespawn and a
    /// 0.5-second delay still exists at 0.45 seconds and is gone by 0.55.
    /// </summary>
    [Fact]
    public void TimedDespawnAndSelfDestructRemoveTheirObjects()
    {
        GameObject timed = null;
        GameObject loaded = null;
        Load(() =>
        {
            timed = Go("Casing");
            Add<TimedDespawn>(timed, ("_despawnDelay", 0.5f));
            loaded = Go("Marker");
            Add<SelfDestruct>(loaded);
        });

        Frames(1);
        Assert.True(loaded == null);
        EngineHost.Run(0.45f);
        Assert.False(timed == null);
        EngineHost.Run(0.1f);
        Assert.True(timed == null);
    }

    /// <summary>
    /// The three changes counted are the two AddScore calls and ResetScore. Score is unsigned,
    /// hence 42u and 0u, and Instance is the same component as the local.
    /// </summary>
    [Fact]
    public void ScoreSystemAddsResetsAndRaisesChanges()
    {
        ScoreSystem score = null;
        Load(() => score = Add<ScoreSystem>(Go("Score")));
        Frames(1);
        int changes = 0;
        score.OnScoreChanged += () => changes++;

        score.AddScore(40);
        score.AddScore(2);
        Assert.Equal(42u, ScoreSystem.Instance.Score);
        score.ResetScore();

        Assert.Equal(0u, score.Score);
        Assert.Equal(3, changes);
    }

    /// <summary>
    /// Picking 5 distinct indexes from 5 must return each of 0 to 4 once. The targets are 10 units
    /// apart and 90 degrees apart. ComputeBlendTime gives 2 at speed 5 (10 / 5) and pi/2 at speed
    /// 100, which matches the turn of pi/2 radians over the turn speed of 1 outweighing 10 / 100 =
    /// 0.1. A speed of 0 gives 0.
    /// </summary>
    [Fact]
    public void UtilitiesComputeTheirValues()
    {
        int[] picks = CommonUtils.GetRandomDistinctIndexes(5, 5);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, picks.OrderBy(i => i));

        Transform from = new GameObject("From").transform;
        Transform to = new GameObject("To").transform;
        to.SetPositionAndRotation(new Vector3(0f, 0f, 10f), Quaternion.Euler(0f, 90f, 0f));
        Assert.Equal(2f, CameraBlendUtils.ComputeBlendTime(from, to, 5f, 1f), 3);
        Assert.Equal(Mathf.PI / 2f, CameraBlendUtils.ComputeBlendTime(from, to, 100f, 1f), 3);
        Assert.Equal(0f, CameraBlendUtils.ComputeBlendTime(from, to, 0f, 1f));

        // The 45-degree roll is removed and the 30-degree yaw is kept.
        Quaternion level = CameraBlendUtils.NoRollRotation(Quaternion.Euler(10f, 30f, 45f));
        Assert.Equal(0f, level.eulerAngles.z, 3);
        Assert.Equal(30f, level.eulerAngles.y, 3);

        Assert.Equal(Color.red, TemperatureColor.Evaluate(2f));
        Assert.Equal(Color.yellow, TemperatureColor.Evaluate(-1f));
    }

    /// <summary>
    /// Bottom has 2 Hp and a hit score of 5, so two hits score 10 and destroy it. Top, resting 1
    /// unit above, stays kinematic after the first hit and is released only when Bottom is
    /// destroyed. Side, 3 units away, stays kinematic throughout.
    /// </summary>
    [Fact]
    public void DestructibleScoresEachHitAndWakesWhatRestsOnIt()
    {
        Destructible bottom = null;
        Rigidbody above = null;
        Rigidbody beside = null;
        Load(() =>
        {
            Add<ScoreSystem>(Go("Score"));
            int mask = LayerMask.GetMask("Destructible");
            bottom = Add<Destructible>(Box("Bottom", Vector3.zero), ("_maxHp", 2), ("_hitScore", 5), ("_destructibleMask", (LayerMask)mask));
            GameObject top = Box("Top", new Vector3(0f, 1f, 0f));
            Add<Destructible>(top, ("_destructibleMask", (LayerMask)mask));
            // The test adds no Rigidbody, so the one read back comes with DestructiblePhysics.
            above = Add<DestructiblePhysics>(top).GetComponent<Rigidbody>();
            GameObject side = Box("Side", new Vector3(3f, 0f, 0f));
            Add<Destructible>(side);
            beside = Add<DestructiblePhysics>(side).GetComponent<Rigidbody>();
        });
        Frames(1);

        bottom.TakeDamage(1);
        Assert.Equal(1, bottom.Hp);
        Assert.True(above.isKinematic);
        bottom.TakeDamage(1);
        EngineHost.Frame();

        Assert.True(bottom == null);
        Assert.Equal(10u, ScoreSystem.Instance.Score);
        Assert.False(above.isKinematic);
        Assert.True(beside.isKinematic);
    }

    /// <summary>
    /// A body left alone settles: it is kinematic again between 0.7 and 0.8 seconds, with one
    /// PhysicsEnd. Given an upward velocity, it still moves at 1.9 seconds and is stopped, with
    /// zero velocity, by 2.1, matching _maxPhysicsTime of 2. Each run raises one PhysicsBegin and
    /// one PhysicsEnd.
    /// </summary>
    [Fact]
    public void DestructiblePhysicsRunsUntilSettledOrTheMaximumTime()
    {
        DestructiblePhysics physics = null;
        Load(() => physics = Add<DestructiblePhysics>(Go("Barrel"), ("_maxPhysicsTime", 2f)));
        Rigidbody body = physics.GetComponent<Rigidbody>();
        int begun = 0;
        int ended = 0;
        physics.PhysicsBegin += () => begun++;
        physics.PhysicsEnd += () => ended++;

        physics.EnableUntilSettled();
        Assert.False(body.isKinematic);
        Assert.True(body.useGravity);
        EngineHost.Run(0.7f);
        Assert.Equal(0, ended);
        EngineHost.Run(0.1f);
        Assert.True(body.isKinematic);
        Assert.Equal(1, ended);

        physics.EnableUntilSettled();
        body.linearVelocity = Vector3.up;
        EngineHost.Run(1.9f);
        Assert.False(body.isKinematic);
        EngineHost.Run(0.2f);
        Assert.True(body.isKinematic);
        Assert.Equal(Vector3.zero, body.linearVelocity);
        Assert.Equal((2, 2), (begun, ended));
    }

    /// <summary>
    /// The collider centre is offset 0.5 up, so the planks appear at (2, 0.5, 0): the object's
    /// position plus that centre, not the position alone.
    /// </summary>
    [Fact]
    public void WoodCrateBreaksIntoItsPrefabAtTheColliderCentre()
    {
        DestructibleWoodCrate crate = null;
        Load(() =>
        {
            GameObject box = Box("Crate", new Vector3(2f, 0f, 0f));
            box.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
            crate = Add<DestructibleWoodCrate>(box, ("_maxHp", 1), ("_breakPrefab", EngineHost.Prefab("Planks")));
        });

        crate.TakeDamage(1);
        EngineHost.Frame();

        GameObject planks = EngineHost.SceneObjects.Single(o => o.name == "Planks(Clone)");
        AssertNear(new Vector3(2f, 0.5f, 0f), planks.transform.position);
        Assert.True(crate == null);
    }

    /// <summary>
    /// Hitting the 1-Hp barrel twice still gives only two explosions, its own and the chained
    /// barrel's. Within radius 3, the player-tagged box goes from 3 to 2 Hp, and the enemy takes
    /// the full 5 and scores 7. Near, 2 units away, takes 5, and Far, 3 units away, takes only 3.
    /// Outside, at y 7, is beyond both blasts.
    /// </summary>
    [Fact]
    public void ExplosiveDamagesWhatIsInRangeAndChains()
    {
        DestructibleExplosive barrel = null;
        DestructibleExplosive chained = null;
        Health player = null;
        Health enemy = null;
        Destructible near = null;
        Destructible far = null;
        Health outside = null;
        Load(() =>
        {
            Add<ScoreSystem>(Go("Score"));
            (string, object)[] explosive = { ("_maxHp", 1), ("_damage", 5), ("_explosionRadius", 3f), ("_enemyHitScore", 7), ("_explosionPrefab", EngineHost.Prefab("Boom")) };
            barrel = Add<DestructibleExplosive>(Box("Barrel", Vector3.zero), explosive);
            GameObject playerObject = Box("Player", new Vector3(0f, 0f, 2f), "Player");
            playerObject.tag = "Player";
            player = Add<Health>(playerObject, ("_maxHp", 3));
            GameObject enemyObject = Box("Enemy", new Vector3(-2f, 0f, 0f), "Enemies");
            enemy = Add<Health>(enemyObject, ("_maxHp", 10));
            Add<Enemy>(enemyObject);
            near = Add<Destructible>(Box("Near", new Vector3(2f, 0f, 0f)), ("_maxHp", 10));
            far = Add<Destructible>(Box("Far", new Vector3(0f, 0f, -3f)), ("_maxHp", 10));
            chained = Add<DestructibleExplosive>(Box("Chained", new Vector3(0f, 2f, 0f)), explosive);
            // A radius of 0.5 lets the chained barrel's own blast reach nothing else, so the other
            // Hp values come from the first barrel alone.
            EngineHost.Set(chained, "_explosionRadius", 0.5f);
            outside = Add<Health>(Box("Outside", new Vector3(0f, 7f, 0f), "Enemies"), ("_maxHp", 10));
        });
        Frames(1);

        barrel.TakeDamage(1);
        barrel.TakeDamage(1);
        EngineHost.Frame();

        Assert.Equal(2, player.Hp);
        Assert.Equal(5, enemy.Hp);
        Assert.Equal(7u, ScoreSystem.Instance.Score);
        Assert.Equal(5, near.Hp);
        Assert.Equal(7, far.Hp);
        Assert.True(chained == null);
        Assert.Equal(10, outside.Hp);
        Assert.Equal(2, EngineHost.SceneObjects.Count(o => o.name == "Boom(Clone)"));
    }

    /// <summary>
    /// The window mesh is a unit quad of two triangles, so a _shardCount of 10 still yields 2
    /// shards of 3 vertices each. Firing hides the window's renderer and collider and sends the
    /// shards flying. A shard is half faded at 4.75 seconds, while the shared glass material keeps
    /// alpha 1, and all shards are gone by 5.75.
    /// </summary>
    [Fact]
    public void ShatterThrowsMeshShardsThatFadeAndGo()
    {
        Trigger trigger = null;
        Renderer glass = null;
        Load(() =>
        {
            trigger = Add<Trigger>(Go("Rock"));
            GameObject window = Go("Window");
            var mesh = new Mesh
            {
                vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1f, 1f, 0f) },
                triangles = new[] { 0, 2, 1, 2, 3, 1 },
            };
            Add<MeshFilter>(window).sharedMesh = mesh;
            glass = Add<MeshRenderer>(window);
            glass.sharedMaterial = new Material();
            window.AddComponent<BoxCollider>();
            Add<ShatterEffect>(window, ("_shatterTrigger", trigger), ("_shardCount", 10));
        });
        Assert.DoesNotContain(EngineHost.SceneObjects, o => o.name.StartsWith("Shard"));

        trigger.FireTrigger();
        GameObject[] shards = EngineHost.SceneObjects.Where(o => o.name.StartsWith("Shard")).ToArray();
        Assert.Equal(2, shards.Length);
        Assert.False(glass.enabled);
        Assert.False(glass.GetComponent<Collider>().enabled);
        Assert.All(shards, s => Assert.NotEqual(Vector3.zero, s.GetComponent<Rigidbody>().linearVelocity));
        Assert.Equal(3, shards[0].GetComponent<MeshFilter>().sharedMesh.vertices.Length);

        EngineHost.Run(4.75f);
        Assert.InRange(shards[0].GetComponent<Renderer>().material.color.a, 0.3f, 0.7f);
        Assert.Equal(1f, glass.sharedMaterial.color.a);
        EngineHost.Run(1f);
        Assert.All(shards, s => Assert.True(s == null));
    }

    /// <summary>
    /// The medkit is refused while health is full and stays in place. After one point of damage it
    /// restores 3 Hp and is removed. The clip adds 10 to a reserve cut from 30 to 15, making 25,
    /// and the coin adds 25 to the score. Sounds are recorded only for collected pickups, in the
    /// order collected.
    /// </summary>
    [Fact]
    public void CollectiblesApplyTheirValueAndRemoveThemselves()
    {
        Player player = null;
        Collectible[] pickups = null;
        AudioSource source = null;
        Load(() =>
        {
            Add<ScoreSystem>(Go("Score"));
            GameObject playerObject = Go("Player");
            Health health = Add<Health>(playerObject, ("_maxHp", 3));
            player = Add<Player>(playerObject, ("Health", health), ("Inventory", Add<Inventory>(playerObject, ("_maxAmmo", 30))));
            source = Add<AudioSource>(Go("PickupSound"));
            (string, object) sound = ("_audioSource", source);
            pickups = new[]
            {
                Add<Collectible>(Go("Medkit"), ("_type", CollectibleType.Health), ("_amount", 1), sound, ("_collectSound", Clip("heal"))),
                Add<Collectible>(Go("Clip"), ("_type", CollectibleType.Ammo), ("_amount", 10), sound, ("_collectSound", Clip("ammo"))),
                Add<Collectible>(Go("Coin"), ("_type", CollectibleType.Coin), ("_amount", 25), sound, ("_collectSound", Clip("coin"))),
            };
        });
        Frames(1);

        pickups[0].Pickup();
        player.Inventory.RemoveAmmo(15);
        pickups[1].Pickup();
        pickups[2].Pickup();
        EngineHost.Frame();
        Assert.False(pickups[0] == null);
        Assert.True(pickups[1] == null && pickups[2] == null);
        Assert.Equal(25, player.Inventory.Ammo);
        Assert.Equal(25u, ScoreSystem.Instance.Score);

        player.Health.TakeDamage(1);
        pickups[0].Pickup();
        EngineHost.Frame();
        Assert.True(pickups[0] == null);
        Assert.Equal(3, player.Health.Hp);
        Assert.Equal(new[] { "ammo", "coin", "heal" }, Played(source));
    }

    /// <summary>
    /// One lever drives every prop. Firing it sets the bridge, grate and cart animator bools at
    /// once and holds the lamp at intensity 1. By 0.5 seconds the padlock is destroyed, the cart
    /// has played its start sound and the music is fading in from 0. By 1.1 seconds the cart has
    /// bumped and grunted and the music is at full volume. A second firing stops the music within a
    /// second.
    /// </summary>
    [Fact]
    public void TriggerDrivenPropsReactToTheirTriggers()
    {
        Trigger trigger = null;
        Animator bridge = null;
        Animator grate = null;
        GameObject padlock = null;
        Animator cart = null;
        AudioSource cartSource = null;
        Light light = null;
        AudioSource music = null;
        GameObject target = null;
        Rigidbody visitor = null;
        Load(() =>
        {
            trigger = Add<Trigger>(Go("Lever"));
            bridge = Add<BridgeController>(Go("Bridge"), ("_trigger", trigger)).GetComponent<Animator>();
            padlock = Go("Padlock");
            grate = Add<FloorGrateController>(Go("Grate"), ("_trigger", trigger), ("_padlock", padlock)).GetComponent<Animator>();
            GameObject cartObject = Go("Cart");
            cartSource = Add<AudioSource>(cartObject);
            cart = Add<CartBumpAnimation>(cartObject, ("_trigger", trigger), ("_audioSource", cartSource), ("_startSound", Clip("roll")),
                ("_bumpSound", Clip("bump")), ("_gruntSound", Clip("grunt"))).GetComponent<Animator>();
            GameObject lamp = Go("Lamp");
            light = Add<Light>(lamp);
            Add<BlinkingLight>(lamp);
            Add<BlinkingLightInterrupter>(lamp, ("_trigger", trigger));
            music = Add<AudioSource>(Go("Music"));
            music.clip = Clip("theme", 60f);
            music.volume = 0f;
            Add<SoundToggler>(music.gameObject, ("_triggers", new[] { trigger }), ("_audioSource", music));
            target = Go("Trap");
            target.SetActive(false);
            // Trap is active only while the Rigidbody box is inside this trigger volume at z 5,
            // and inactive again once the box moves to z 10.
            GameObject volume = Box("Volume", new Vector3(0f, 0f, 5f), "Default");
            volume.GetComponent<Collider>().isTrigger = true;
            Add<ActivateOnEnter>(volume, ("_target", target));
            visitor = Add<Rigidbody>(Box("Visitor", Vector3.zero, "Default"));
        });
        // Before the lever is fired the lamp blinks, so its intensity is partway between 0.1 and
        // 0.9.
        EngineHost.Run(0.25f);
        Assert.InRange(light.intensity, 0.1f, 0.9f);

        trigger.FireTrigger();
        Assert.True(bridge.GetBool(Animator.StringToHash("IsDown")));
        Assert.True(grate.GetBool(Animator.StringToHash("IsUnlocked")));
        Assert.True(cart.GetBool(Animator.StringToHash("Run")));
        Assert.Equal(1f, light.intensity);
        EngineHost.Run(0.5f);
        Assert.True(padlock == null);
        Assert.Equal(new[] { "roll" }, Played(cartSource));
        Assert.InRange(music.volume, 0.5f, 0.8f);
        Assert.Equal(1f, light.intensity);
        EngineHost.Run(0.6f);
        Assert.Equal(new[] { "roll", "bump", "grunt" }, Played(cartSource));
        Assert.Equal(1f, music.volume);

        trigger.FireTrigger();
        EngineHost.Run(1f);
        Assert.False(music.isPlaying);

        visitor.transform.position = new Vector3(0f, 0f, 5f);
        EngineHost.Frame();
        Assert.True(target.activeSelf);
        visitor.transform.position = new Vector3(0f, 0f, 10f);
        EngineHost.Frame();
        Assert.False(target.activeSelf);
    }

    /// <summary>
    /// Three plays in 4.45 seconds fits one-second clips separated by the 0.5-second delay, and no
    /// clip may follow itself. The muzzle light starts off, lights at an intensity between 0.5 and
    /// 5 on Flash, and is off again by the end.
    /// </summary>
    [Fact]
    public void RandomSoundsNeverRepeatAndWaitForTheirLengthAndMuzzleFlashGoesDark()
    {
        AudioSource source = null;
        MuzzleLight muzzle = null;
        Load(() =>
        {
            source = Add<AudioSource>(Go("Crickets"));
            Add<RandomizedSoundPlayer>(source.gameObject, ("_audioSource", source), ("_delay", 0.5f),
                ("_sounds", new[] { Clip("a", 1f), Clip("b", 1f), Clip("c", 1f) }));
            muzzle = Add<MuzzleLight>(Go("Muzzle"));
        });
        Light light = muzzle.GetComponent<Light>();
        Assert.False(light.enabled);

        muzzle.Flash();
        EngineHost.Frame();
        Assert.True(light.enabled);
        Assert.InRange(light.intensity, 0.5f, 5f);
        EngineHost.Run(4.45f);

        Assert.False(light.enabled);
        var played = Played(source);
        Assert.Equal(3, played.Count);
        Assert.All(played.Zip(played.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
    }
}
