using UnityEngine;
using Xunit;

// One class, so that the tests, which share the stand-in's globals, never run at once.
public class LevelTests
{
    private static T Get<T>() => Level.player.GetComponent<T>();

    private static Vector3 At => Level.player.transform.position;

    [Fact]
    public void RunMovesAnimatesFacesAndLoopsTheRunClip()
    {
        Level.Build();
        Level.Play("d");
        AudioSource audio = Get<AudioSource>();
        Assert.Equal(5, Get<Rigidbody2D>().linearVelocity.x);
        Assert.Equal(1, Get<Animator>().floats["Speed"]);
        Assert.False(Get<SpriteRenderer>().flipX);
        Assert.True(audio.isPlaying && audio.loop && audio.clip.name == "run");
        Level.Play("a");
        Assert.True(Get<SpriteRenderer>().flipX);
        Level.Play("s");
        Assert.False(audio.isPlaying);
        Level.Play("dwdddddddddd");
        Assert.True(audio.isPlaying);
    }

    [Fact]
    public void JumpRisesAndLandsButNotFromTheAir()
    {
        Level.Build();
        Level.Play("w");
        Assert.True(At.y > 0);
        // The leading w comes while the player is still airborne, and the twelve idle keys give it
        // time to land at y = 0.
        Level.Play("wssssssssssss");
        Assert.Equal(0, At.y);
    }

    [Fact]
    public void ApplesAreCountedShownAndDestroyed()
    {
        Level.Build();
        Level.Play("dddddddd");
        Assert.Equal("2", Get<PlayerCollisions>().countApples.text);
        Assert.DoesNotContain(GameObject.all, g => g.tag == "Apple");
    }

    [Fact]
    public void SpikeKillsAndRespawnsAtTheCheckpointOrElseAtTheStart()
    {
        Level.Build();
        Level.Play("dddddddddddd");
        Level.Step();
        Assert.False(Get<Player>().enabled);
        Assert.Equal(Vector2.zero, Get<Rigidbody2D>().linearVelocity);
        Assert.True(Get<Collider2D>().isTrigger);
        Level.Play("sssss");
        Assert.Equal(new Vector3(4, 0, 0), At);
        Assert.True(Get<Player>().enabled && !Get<Collider2D>().isTrigger);

        Level.Build();
        // Damage is taken before the checkpoint at x = 4 is reached, so the test expects the
        // respawn to be at the start.
        Get<PlayerCollisions>().TakeDamages(1);
        Level.Play("sssss");
        Assert.Equal(Vector3.zero, At);
    }

    [Fact]
    public void HeadTrapDropsItsBlockAndIsDestroyed()
    {
        Level.Build();
        // Build has already sent Start, so the trap's SpriteRenderer is expected to be gone before
        // any key.
        Assert.Null(Level.trap.GetComponent<SpriteRenderer>());
        Level.Play("ddddddddddwdddddddd");
        Assert.True(Level.block.GetComponent<Rigidbody2D>() && Level.block.GetComponent<Collider2D>().enabled);
        Level.Play("ssssssss");
        Assert.Equal(0, Level.block.transform.position.y);
        Assert.DoesNotContain(Level.trap, GameObject.all);
    }

    [Fact]
    public void TheDefaultKeysReachTheFinishAndQuit()
    {
        Level.Build();
        Level.Play(Level.DefaultKeys);
        Assert.True(Application.hasQuit);
    }
}
