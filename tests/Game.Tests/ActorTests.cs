/*
 * Tests for player damage feedback, enemy waves and walking, projectiles, animation events and
 * Health events. Each test builds a small scene inside a Load callback, then advances engine time
 * with Frames, EngineHost.Frame or EngineHost.Run before asserting. Add attaches a component and
 * fills the named fields from its tuple arguments. Locals are declared null outside the callback
 * and assigned inside it so the assertions can reach them. A removed object is detected with ==
 * null, because a destroyed engine object compares equal to null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Splines;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

/// <summary>
/// The player's health and feedback, enemies and projectiles.
/// </summary>
public class ActorTests : SceneTest
{
    /// <summary>
    /// The second hit lands inside the one-second invulnerability window, so Hp goes from 3 to 2
    /// and only one wound sound is recorded. After 3.5 seconds the shield loop has stopped, the
    /// overlay has faded to 0 and the lost heart shows the empty sprite. A third hit then plays a
    /// wound clip that differs from the first.
    /// </summary>
    [Fact]
    public void PlayerDamageGivesInvulnerabilitySoundsHeartsAndOverlay()
    {
        Health health = null;
        AudioSource woundSource = null;
        AudioSource loopSource = null;
        Image[] hearts = null;
        Image overlay = null;
        var full = new Sprite();
        var empty = new Sprite();
        Load(() =>
        {
            GameObject playerObject = Go("Player");
            health = Add<Health>(playerObject, ("_maxHp", 3));
            woundSource = Add<AudioSource>(Go("WoundSource"));
            loopSource = Add<AudioSource>(Go("LoopSource"));
            // The one-second _invulnerabilityTime is what makes the second TakeDamage below have
            // no effect.
            Add<Player>(playerObject, ("_invulnerabilityTime", 1f), ("Health", health));
            Add<WoundSound>(playerObject, ("_audioSource", woundSource), ("_woundSounds", new[] { Clip("ouch"), Clip("argh") }));
            Add<ImmortalitySound>(playerObject, ("_audioSource", loopSource), ("_audioClip", Clip("shield")));
            Add<SceneInfoManager>(Go("SceneInfo"), ("_player", playerObject.GetComponent<Player>()));
            hearts = new[] { Add<Image>(Go("Heart0")), Add<Image>(Go("Heart1")), Add<Image>(Go("Heart2")) };
            Add<LifeBar>(Go("LifeBar"), ("_hearts", hearts), ("_fullHeart", full), ("_emptyHeart", empty));
            overlay = Add<Image>(Go("Overlay"));
            Add<DamageOverlay>(Go("DamageOverlay"), ("_damageImage", overlay), ("_frozenImage", Add<Image>(Go("Frozen"))), ("_flashSpeed", 5f));
        });
        Frames(1);

        health.TakeDamage(1);
        health.TakeDamage(1);

        Assert.Equal(2, health.Hp);
        Assert.True(health.IsInvulnerable);
        Assert.True(loopSource.isPlaying && loopSource.loop);
        Assert.Single(Played(woundSource));
        // With 2 of 3 Hp, hearts 0 and 1 stay full, and the lost heart 2 is expected to be
        // disabled right after the hit rather than showing the empty sprite.
        Assert.Equal(full, hearts[1].sprite);
        // Alpha is expected between 0.7 and 0.8 in the frame of the hit, and back to exactly 0
        // once 3.5 seconds have passed at flash speed 5.
        Assert.InRange(overlay.color.a, 0.7f, 0.8f);
        Assert.False(hearts[2].enabled);

        EngineHost.Run(3.5f);
        Assert.False(health.IsInvulnerable);
        Assert.False(loopSource.isPlaying);
        Assert.Equal(empty, hearts[2].sprite);
        Assert.True(hearts[2].enabled);
        Assert.Equal(0f, overlay.color.a);

        health.TakeDamage(1);
        // The second recorded wound clip must differ from the first, with only two clips to choose
        // from.
        Assert.NotEqual(Played(woundSource)[0], Played(woundSource)[1]);
        Assert.Equal(1, health.Hp);
    }

    /// <summary>
    /// Builds one spline through the knots in the given order, which enemies follow as a path.
    /// </summary>
    private static SplineContainer Path(string name, params Vector3[] knots)
    {
        SplineContainer path = Add<SplineContainer>(Go(name));
        path.Splines = new[] { new Spline(knots) };
        return path;
    }

    /// <summary>
    /// One hit point means a single TakeDamage(1) kills the enemy, and speed 2 makes one second of
    /// walking cover about 2 units.
    /// </summary>
    private static Enemy EnemyPrefab()
    {
        GameObject prefab = EngineHost.Prefab("Zombie");
        prefab.layer = LayerMask.NameToLayer("Enemies");
        prefab.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        Add<Health>(prefab, ("_maxHp", 1));
        return Add<Enemy>(prefab, ("_speed", 2f));
    }

    /// <summary>
    /// Firing the trigger spawns two enemies, one at the start of each path. After one second at
    /// speed 2 each is about 2 units along z, still at x -2 or 2, and targets the player.
    /// AllCleared must fire only after the second death, not the first.
    /// </summary>
    [Fact]
    public void EnemyManagerSpawnsItsWaveAndReportsItCleared()
    {
        Trigger trigger = null;
        EnemyManager manager = null;
        Player player = null;
        Load(() =>
        {
            player = Add<Player>(Go("Player"));
            Add<SceneInfoManager>(Go("SceneInfo"), ("_player", player));
            trigger = Add<Trigger>(Go("WaveTrigger"));
            Enemy prefab = EnemyPrefab();
            manager = Add<EnemyManager>(Go("Wave"), ("_trigger", trigger), ("_enemyPrefabs", new[] { prefab, prefab }),
                ("_paths", new[] { Path("Left", new Vector3(-2f, 0f, 0f), new Vector3(-2f, 0f, 10f)), Path("Right", new Vector3(2f, 0f, 0f), new Vector3(2f, 0f, 10f)) }));
        });
        int cleared = 0;
        manager.AllCleared += () => cleared++;

        trigger.FireTrigger();
        EngineHost.Run(1f);

        Enemy[] enemies = EngineHost.SceneObjects.Select(o => o.GetComponent<Enemy>()).Where(e => e != null).ToArray();
        Assert.Equal(2, enemies.Length);
        Assert.Equal(new[] { -2f, 2f }, enemies.Select(e => e.transform.position.x).OrderBy(x => x));
        Assert.All(enemies, e => Assert.InRange(e.transform.position.z, 1.8f, 2.1f));
        Assert.All(enemies, e => Assert.Same(player.gameObject, e.Target));

        enemies[0].GetComponent<Health>().TakeDamage(1);
        EngineHost.Frame();
        Assert.Equal(0, cleared);
        enemies[1].GetComponent<Health>().TakeDamage(1);
        EngineHost.Frame();
        Assert.Equal(1, cleared);
    }

    /// <summary>
    /// The path runs 4 units along z, then 6 along x. After one second the enemy is at z 2. After
    /// four more seconds it has turned to face 90 degrees and stopped short of the crate at x 4.5.
    /// It then holds exactly still until the crate is destroyed, and one hit kills it.
    /// </summary>
    [Fact]
    public void EnemyWalksItsPathTurnsWaitsWhenBlockedAndDiesWithItsHealth()
    {
        Enemy enemy = null;
        GameObject crate = null;
        Load(() =>
        {
            // The prefab copy is given its path directly, so no EnemyManager is involved.
            enemy = Instantiate(EnemyPrefab());
            enemy.Paths = Path("Path", new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 4f), new Vector3(6f, 0f, 4f));
            crate = Go("Crate", layer: "Destructible");
            crate.transform.position = new Vector3(4.5f, 1f, 4f);
            crate.AddComponent<BoxCollider>();
        });
        enemy.StartMoving();

        EngineHost.Run(1f);
        AssertNear(new Vector3(0f, 1f, 2f), enemy.transform.position);
        EngineHost.Run(3f);
        Assert.InRange(enemy.transform.position.x, 2.9f, 3.3f);
        Assert.Equal(90f, enemy.transform.rotation.eulerAngles.y, 1);
        Vector3 blocked = enemy.transform.position;
        EngineHost.Run(1f);
        // A tolerance of 0 means a blocked enemy must not move at all.
        AssertNear(blocked, enemy.transform.position, 0f);

        Object.Destroy(crate);
        EngineHost.Run(1f);
        Assert.True(enemy.transform.position.x > blocked.x + 1f);

        enemy.GetComponent<Health>().TakeDamage(1);
        EngineHost.Frame();
        Assert.True(enemy == null);
    }

    private static Enemy Instantiate(Enemy prefab) => Object.Instantiate(prefab);

    /// <summary>
    /// At speed 10 the fireball is at z 3 after 0.3 seconds. By 0.6 seconds it has reached the body
    /// at z 5, raised Triggered, taken the body from 3 to 2 Hp and been removed. The stray shot at
    /// speed 50 is at y 65 after 0.3 seconds and must be gone by 0.6 without hitting anything.
    /// </summary>
    [Fact]
    public void ProjectileFliesHitsABodyAndIsRemoved()
    {
        Projectile projectile = null;
        Projectile shortLived = null;
        Health body = null;
        HitTrigger bodyTrigger = null;
        Load(() =>
        {
            GameObject shot = Go("Fireball");
            shot.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
            Add<Health>(shot, ("_maxHp", 1));
            Add<DamageDealer>(shot, ("Damage", 1));
            projectile = Add<Projectile>(shot, ("speed", 10f));
            GameObject target = Go("Player");
            target.transform.position = new Vector3(0f, 0f, 5f);
            target.AddComponent<BoxCollider>();
            Add<Rigidbody>(target);
            body = Add<Health>(target, ("_maxHp", 3));
            bodyTrigger = Add<HitTrigger>(target);
            GameObject other = Go("Stray");
            other.transform.position = new Vector3(0f, 50f, 0f);
            shortLived = Add<Projectile>(other, ("speed", 50f), ("direction", Vector3.up));
        });
        bool hit = false;
        bodyTrigger.Triggered += () => hit = true;

        EngineHost.Run(0.3f);
        Assert.Equal(3f, projectile.transform.position.z, 1);
        Assert.Equal(65f, shortLived.transform.position.y, 0);
        EngineHost.Run(0.3f);

        Assert.True(shortLived == null);
        Assert.True(projectile == null);
        Assert.True(hit);
        Assert.Equal(2, body.Hp);
    }

    /// <summary>
    /// A DealDamage event at time 0.3 of Attack must raise OnDealDamage exactly once within 0.5
    /// seconds.
    /// </summary>
    [Fact]
    public void AnimationEventDealDamageReachesListeners()
    {
        Animator animator = null;
        AnimationEvents events = null;
        Load(() =>
        {
            GameObject zombie = Go("Zombie");
            animator = Add<Animator>(zombie);
            events = Add<AnimationEvents>(zombie);
            EngineHost.AddAnimationEvent(animator, "Attack", 0.3f, "DealDamage");
        });
        int dealt = 0;
        events.OnDealDamage += () => dealt++;

        animator.SetBool(Animator.StringToHash("Attack"), true);
        EngineHost.Run(0.5f);

        Assert.Equal(1, dealt);
    }

    /// <summary>
    /// Trace with a maximum of 3. TakeDamage(2) leaves 1 and raises changed, then damaged.
    /// AddHealth(5) stops at 3 and raises only changed. TakeDamage(7) stops at 0, not -4, and
    /// raises changed, damaged, then died. TakeDamage(1) at 0 raises nothing.
    /// </summary>
    [Fact]
    public void HealthRaisesItsEventsInOrderAndStopsAtZero()
    {
        Health health = null;
        Load(() => health = Add<Health>(Go("Crate"), ("_maxHp", 3)));
        var events = new List<string>();
        health.OnHpChanged += () => events.Add("changed " + health.Hp);
        health.OnDamaged += () => events.Add("damaged " + health.Hp);
        health.OnDied += () => events.Add("died");

        health.TakeDamage(2);
        health.AddHealth(5);
        Assert.True(health.IsFull());
        health.TakeDamage(7);
        health.TakeDamage(1);

        Assert.Equal(new[] { "changed 1", "damaged 1", "changed 3", "changed 0", "damaged 0", "died" }, events);
    }
}
