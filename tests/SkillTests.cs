/*
 * Checks each character's skill by pressing its controller's skill key, or by calling UseSkill,
 * then stepping frames to land before and after each delay. The tests expect currentCoolDown to
 * equal the character's skillCoolDown before a use and 0 just after.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The skills by character type, with the cooldown and the refusals; AutoDestroy.
/// Slot 0 dashes (keyboard), 1 strikes (keypad), 2 throws a teleport ball (joystick 1) and 3 fires
/// a laser (joystick 2).
/// </summary>
public class SkillTests
{
    [Fact]
    public void DashPushesAlongTheAimThenWaitsForTheCooldown()
    {
        Match.Start();
        Player dasher = Match.Player(0);
        // Aiming up with Vertical7 makes the dash push along +y only.
        Engine.SetAxis("Vertical7", 1f);
        Engine.Frame();

        Engine.Press(KeyCode.H);
        Engine.Frame();
        Assert.Equal(0f, dasher.skillForce.x);
        // One frame after the dash, the push already lies between 9.8 and 10, and the cooldown has
        // restarted at 0.
        Assert.InRange(dasher.skillForce.y, 9.8f, 10f);
        Assert.Same(dasher.GetComponent<PlayerSkills>().dashSoundClip, Match.Playing(dasher));
        Assert.Equal(0f, dasher.currentCoolDown);

        Engine.Press(KeyCode.H);
        Engine.Frame();
        Assert.Same(dasher.skillNotReadySoundClip, Match.Playing(dasher));
        // The refused press does not renew the push, which keeps falling below 9.95.
        Assert.True(dasher.skillForce.y < 9.95f);

        Match.Run(3f);
        Engine.Press(KeyCode.H);
        Engine.Frame();
        Assert.Same(dasher.GetComponent<PlayerSkills>().dashSoundClip, Match.Playing(dasher));
    }

    [Theory]
    [InlineData("pushed")]
    [InlineData("stunned")]
    [InlineData("dead")]
    [InlineData("ended")]
    public void SkillsAreRefusedWhilePushedStunnedDeadOrAfterTheEnd(string state)
    {
        GameManager game = Match.Start();
        Player player = Match.Player(0);
        if (state == "pushed") player.additionalForce = new Vector3(5f, 0f, 0f);
        if (state == "stunned") player.Stun(5f);
        if (state == "dead") player.TakeDamage(100);
        if (state == "ended") game.Lose();

        player.UseSkill();
        // A refused skill leaves the cooldown full and adds no force.
        Assert.Equal(player.skillCoolDown[0], player.currentCoolDown);
        Assert.Equal(0f, player.skillForce.magnitude);
    }

    [Fact]
    public void StunStrikeStunsAndHurtsTheOthersInRangeAfterItsDelay()
    {
        Match.Start(players: 3);
        Player striker = Match.Player(1), near = Match.Player(0), far = Match.Player(2);
        // Only the player 1.5 units away is in range; slot 2 stays where the scene put it.
        near.transform.position = striker.transform.position + new Vector3(1.5f, 0f, 0f);

        Engine.Press(KeyCode.Keypad2);
        Engine.Frame();
        Assert.True(striker.isUsingSkill);
        // Nothing lands at 0.4 s; by 0.5 s the near player is stunned and down 20 health, and the
        // striker is spared.
        Match.Run(0.4f);
        Assert.False(near.isStunned);

        Match.Run(0.1f);
        Assert.True(near.isStunned);
        Assert.Equal(80, near.currentHealth);
        Assert.False(far.isStunned || striker.isStunned);
        Assert.Equal(100, far.currentHealth);
        Assert.Equal(100, striker.currentHealth);
        Assert.Same(striker.GetComponent<PlayerSkills>().stunStrikeSoundClip, Match.Playing(striker));
        Assert.Single(Object.FindObjectsOfType<AutoDestroy>());

        // The skill ends by 0.9 s, its effect object is gone by 1.3 s, and the stun is over by 2.8
        // s.
        Match.Run(0.4f);
        Assert.False(striker.isUsingSkill);
        Match.Run(0.4f);
        Assert.Empty(Object.FindObjectsOfType<AutoDestroy>());
        Match.Run(1.5f);
        Assert.False(near.isStunned);
    }

    [Fact]
    public void ThePressThrowsTheTeamsBallAndTheNextJumpsToIt()
    {
        Match.Start(players: 3);
        Player thrower = Match.Player(2);

        // Joystick1Button3 is slot 2's skill key; with no aim set, the ball flies right.
        Engine.Press(KeyCode.Joystick1Button3);
        Engine.Frame();
        Rigidbody2D ball = Assert.Single(Match.Live<Rigidbody2D>("Teleport Ball 2(Clone)"));
        Assert.True(ball.velocity.x > 0f && ball.velocity.y == 0f);

        Match.Run(3f);
        Assert.True(ball.transform.position.x > thrower.transform.position.x + 5f);
        // The second press moves the thrower to the ball and removes the ball.
        Engine.Press(KeyCode.Joystick1Button3);
        Engine.Frame();
        Assert.Equal(ball.transform.position.x, thrower.transform.position.x, 4);
        Assert.True(ball == null);
    }

    [Fact]
    public void TheLaserFiresAfterItsDelayAlongTheAimAndHurtsOthersButNotItsShooter()
    {
        Match.Start(players: 4);
        Player shooter = Match.Player(3);
        Engine.SetAxis("Horizontal2", 1f); // joystick axes are read swapped: this aims up
        Engine.Frame();

        // The beam appears only after 0.5 s, with its parent turned 90 degrees and its origin
        // level with the muzzle, which is the shooter's position plus lasetShootPosOffset.
        Engine.Press(KeyCode.Joystick2Button3);
        Engine.Frame();
        Assert.Empty(Match.Live<Collider2D>("Beam"));
        Match.Run(0.5f);
        Collider2D beam = Assert.Single(Match.Live<Collider2D>("Beam"));
        Quaternion up = Quaternion.Euler(0f, 0f, 90f);
        Assert.Equal(up.z, beam.transform.parent.rotation.z, 4);
        Assert.Equal(up.w, beam.transform.parent.rotation.w, 4);
        Vector3 muzzle = shooter.transform.position + shooter.GetComponent<PlayerSkills>().lasetShootPosOffset;
        Assert.Equal(muzzle.y, beam.transform.position.y, 2);

        // The beam spares its shooter and takes 50 health from player 0.
        Engine.Touch(beam, Match.Body(3));
        Engine.Touch(beam, Match.Body(0));
        Assert.Equal(100, shooter.currentHealth);
        Assert.Equal(50, Match.Player(0).currentHealth);

        Match.Run(0.5f);
        Assert.True(beam == null);
    }
}
