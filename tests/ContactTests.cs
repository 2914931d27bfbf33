/*
 * Drives contacts through Engine.Touch and Engine.Part, which report the start and end of a
 * contact between two colliders, then checks the forces, health, flags and sound clips that
 * result. Each test begins with Match.Start, which reloads the scene, so nothing carries over from
 * one test to the next.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Contacts reported as the physics engine would, damage, death and respawn.
/// </summary>
public class ContactTests
{
    [Fact]
    public void CollidingPlayersPushEachOtherApartAndADasherPushesHarder()
    {
        Match.Start();
        Player left = Match.Player(0), right = Match.Player(1);
        // The two players are one unit apart along x, so the push lies along x: -3 for left and +3
        // for right.
        right.transform.position = left.transform.position + new Vector3(1f, 0f, 0f);

        Engine.Touch(Match.Body(0), Match.Body(1));
        Assert.Equal(-3f, left.basicForce.x, 4);
        Assert.Equal(3f, right.basicForce.x, 4);
        Assert.Same(left.colldingSoundClip, Match.Playing(left));

        // Ending the contact and clearing the forces makes the next touch a new contact whose push
        // is measured on its own.
        Engine.Part(Match.Body(0), Match.Body(1));
        left.basicForce = right.basicForce = Vector3.zero;
        // With a skill force of 10 on left, right is pushed with 8 instead of 3, while left still
        // gets the plain -3.
        left.skillForce = new Vector3(10f, 0f, 0f);
        Engine.Touch(Match.Body(0), Match.Body(1));
        Assert.Equal(8f, right.basicForce.x, 4);
        Assert.Equal(-3f, left.basicForce.x, 4);
    }

    [Fact]
    public void TouchingAnotherPlayersShieldPushesAwayAndSpendsIt()
    {
        Match.Start();
        Player owner = Match.Player(1), other = Match.Player(0);
        owner.GetBumper();
        Assert.True(owner.bumperObject.activeSelf);

        // The shield's own collider makes the contact; the test expects the shield spent and the
        // other player pushed with a force of length 5.
        Engine.Touch(owner.bumperObject.GetComponent<Collider2D>(), Match.Body(0));
        Assert.False(owner.bumperObject.activeSelf);
        Assert.Equal(5f, other.additionalForce.magnitude, 4);
        Assert.True(other.additionalForce.x < 0f && other.additionalForce.y < 0f);
    }

    [Fact]
    public void ADamagingWallHurtsThenNotAgainWithinProtectTime()
    {
        Match.Start();
        Player player = Match.Player(0);
        Collider2D thorns = Object.FindObjectsOfType<DamageObstacle>()[0].GetComponent<Collider2D>();

        Engine.Touch(Match.Body(0), thorns);
        Assert.Equal(90, player.currentHealth);
        Assert.Same(player.hurtSoundClip, Match.Playing(player));
        Engine.Part(Match.Body(0), thorns);
        // The player is still protected 0.9 s after a hit of 10 but is hurt again at 1.1 s, so the
        // protect time lies between the two.
        Match.Run(0.9f);
        Engine.Touch(Match.Body(0), thorns);
        Assert.Equal(90, player.currentHealth);

        Engine.Part(Match.Body(0), thorns);
        Match.Run(0.2f);
        Engine.Touch(Match.Body(0), thorns);
        Assert.Equal(80, player.currentHealth);
    }

    [Fact]
    public void AStunTriggerStunsAndIgnoreCollisionsTargetsNeverTouchItsObject()
    {
        Match.Start();
        var trap = new GameObject("Trap") { tag = "Stun" };
        trap.AddComponent<Collider2D>().isTrigger = true;
        Engine.Touch(trap.GetComponent<Collider2D>(), Match.Body(0));
        Assert.True(Match.Player(0).isStunned);

        Collider2D thorns = Object.FindObjectsOfType<DamageObstacle>()[0].GetComponent<Collider2D>();
        thorns.gameObject.AddComponent<IgnoreCollision>().targets.Add(Match.Body(1));
        // A frame passes first so the new component runs before the contact; body 1 is in its
        // targets, so slot 1 keeps full health.
        Engine.Frame();
        Engine.Touch(Match.Body(1), thorns);
        Assert.Equal(100, Match.Player(1).currentHealth);
    }

    [Fact]
    public void DeathClearsThePlayerAndRespawnRestoresItAtItsStart()
    {
        Match.Start(players: 3);
        Player player = Match.Player(2);
        Vector3 start = player.transform.position;
        player.UseSkill();
        Rigidbody2D ball = Assert.Single(Match.Live<Rigidbody2D>("Teleport Ball 2(Clone)"));
        player.GetBumper();
        player.ownedItem = 1;
        player.transform.position += new Vector3(2f, 0f, 0f);
        player.basicForce = player.additionalForce = player.skillForce = new Vector3(1f, 0f, 0f);

        // Two hits of 60 take health from 100 to 40, then to 0 rather than -20; only the second
        // hit kills.
        player.TakeDamage(60);
        Assert.Equal(40, player.currentHealth);
        Assert.False(player.isDead);
        player.TakeDamage(60);
        Assert.Equal(0, player.currentHealth);
        Assert.True(player.isDead);
        Assert.Same(player.deathSoundClip, Match.Playing(player));
        Assert.False(player.playerSprite.activeSelf || player.bumperObject.activeSelf);
        Assert.Equal(0f, player.basicForce.magnitude + player.additionalForce.magnitude + player.skillForce.magnitude);
        Assert.Equal(-1, player.ownedItem);
        Assert.True(Match.Body(2).isTrigger);
        // Destroy takes effect at the end of the frame, after which the ball compares equal to
        // null.
        Engine.Frame();
        Assert.True(ball == null);

        Match.Run(3f);
        Assert.False(player.isDead);
        Assert.Equal(start.x, player.transform.position.x, 4);
        Assert.Equal(100, player.currentHealth);
        Assert.Equal(player.skillCoolDown[2], player.currentCoolDown);
        Assert.False(Match.Body(2).isTrigger);
        Assert.True(player.playerSprite.activeSelf);
        Assert.Same(player.respawnSoundClip, Match.Playing(player));
    }
}
