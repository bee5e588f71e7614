using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs J21 to J25: the player's health and feedback, enemies and projectiles.
/// </summary>
public class ActorTests : SceneTest
{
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
        Assert.Equal(full, hearts[1].sprite);
        Assert.InRange(overlay.color.a, 0.7f, 0.8f);
        Assert.False(hearts[2].enabled);

        EngineHost.Run(3.5f);
        Assert.False(health.IsInvulnerable);
        Assert.False(loopSource.isPlaying);
        Assert.Equal(empty, hearts[2].sprite);
        Assert.True(hearts[2].enabled);
        Assert.Equal(0f, overlay.color.a);

        health.TakeDamage(1);
        Assert.NotEqual(Played(woundSource)[0], Played(woundSource)[1]);
        Assert.Equal(1, health.Hp);
    }
}
