/*
 * Tests item waves, pickups and the two held items. Items are spawned from the item prefab, player
 * contacts with them are reported, and frames are stepped with Match.Run. Held items are used
 * through the item key or UseItem. Each timing check sits just before and just after an interval,
 * so every limit is bracketed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Item waves, pickups and the held items; SingleAutoDestroySound.
/// </summary>
public class ItemTests
{
    /// <summary>
    /// Instantiates the item prefab at the origin, sets its type and runs one frame, so a test
    /// touches an item that has already run once with that type.
    /// </summary>
    static Item Spawn(ItemType type)
    {
        Item item = Object.Instantiate(GameManager.instance.itemPrefab, Vector3.zero, Quaternion.identity).GetComponent<Item>();
        item.itemType = type;
        Engine.Frame();
        return item;
    }

    static void PickUp(int slot, Item item) => Engine.Touch(Match.Body(slot), item.GetComponent<Collider2D>());

    [Fact]
    public void WavesSpawnApartInTheSpawnAreaShowTheirIconAndExpire()
    {
        // A fixed 1 s interval, 3 to 4 items per wave and a fixed 2 s lifetime make the timing
        // exact: the first wave comes at 1 s, the second at 2 s, and the first wave is gone by 3
        // s.
        GameManager game = Match.Start(setup: g =>
        {
            g.spawnInterval = new Vector2(1f, 1f);
            g.minSpawnCount = 3;
            g.maxSpawnCount = 4;
            g.itemPrefab.GetComponent<Item>().autoDestroyInterval = new Vector2(2f, 2f);
        });
        Match.Run(0.9f);
        Assert.Empty(game.itemList);

        Match.Run(0.2f);
        // The list is copied, since itemList changes as items are picked up and spawned.
        var firstWave = new List<GameObject>(game.itemList);
        Assert.InRange(firstWave.Count, 3, 4);
        foreach (GameObject spawned in firstWave)
        {
            Vector3 at = spawned.transform.position;
            Assert.InRange(at.x, game.spawnStartPoint.x, game.spawnEndPoint.x);
            Assert.InRange(at.y, game.spawnStartPoint.y, game.spawnEndPoint.y);
            foreach (GameObject other in firstWave)
            {
                Assert.True(other == spawned || Vector3.Distance(other.transform.position, at) >= 0.7f);
            }
            Item item = spawned.GetComponent<Item>();
            GameObject[] icons = { item.bumperIcon, item.speedUpIcon, item.rangeUpIcon, item.iceWallIcon, item.magneticBombIcon };
            for (int i = 0; i < icons.Length; i++)
            {
                // An item's type value k shows icons[k-1] and hides the rest; for example, type
                // value 3 shows only rangeUpIcon.
                Assert.Equal(i == (int)item.itemType - 1, icons[i].activeSelf);
            }
        }

        PickUp(0, firstWave[0].GetComponent<Item>());
        Engine.Frame();
        Assert.DoesNotContain(firstWave[0], game.itemList);

        // At 2.1 s the second wave has joined the list; at 3.1 s every first-wave item is 2 s old,
        // destroyed and out of the list.
        Match.Run(1f);
        Assert.True(game.itemList.Count > firstWave.Count);
        Match.Run(1f);
        foreach (GameObject spawned in firstWave)
        {
            Assert.True(spawned == null);
            Assert.DoesNotContain(spawned, game.itemList);
        }
    }

    [Fact]
    public void PickupsGiveTheirEffectAndAreGoneButNotForTheDead()
    {
        GameManager game = Match.Start();
        Player player = Match.Player(0);

        Item bumper = Spawn(ItemType.Bumper);
        PickUp(0, bumper);
        Engine.Frame();
        Assert.True(player.bumperObject.activeSelf);
        Assert.True(bumper == null);

        // Only one item is held at a time: the ice wall sets 0, the magnetic bomb then replaces it
        // with 1, and slot 0's HUD image shows itemSprites[1].
        PickUp(0, Spawn(ItemType.IceWall));
        Assert.Equal(0, player.ownedItem);
        PickUp(0, Spawn(ItemType.MagneticBomb));
        Engine.Frame();
        Assert.Equal(1, player.ownedItem);
        Assert.Same(game.itemSprites[1], game.playerItemImages[0].sprite);
        List<AudioSource> collected = Match.Live<AudioSource>("Collect Sound(Clone)");
        Assert.Equal(2, collected.Count);
        Assert.True(collected[1].isPlaying);
        Match.Run(1f);
        Assert.True(collected[1] == null);

        Player dead = Match.Player(1);
        dead.TakeDamage(100);
        Item unclaimed = Spawn(ItemType.Bumper);
        PickUp(1, unclaimed);
        Engine.Frame();
        Assert.False(dead.bumperObject.activeSelf);
        Assert.True(unclaimed != null);
    }

    [Fact]
    public void SpeedAndRangeBuffsEndOnTimeAndARepeatRestartsWithoutStacking()
    {
        GameManager game = Match.Start();
        Player player = Match.Player(0);
        float run = player.runSpeed[0];
        PickUp(0, Spawn(ItemType.SpeedUp));
        PickUp(0, Spawn(ItemType.RangeUp));
        Engine.Frame();
        Assert.Equal(run + 2f, player.moveSpeed);

        Match.Run(3f);
        // The buffs are picked up again after 3 s and checked 3 s later. Speed is still run + 2,
        // so the repeat restarted the buff rather than adding to it.
        PickUp(0, Spawn(ItemType.SpeedUp));
        PickUp(0, Spawn(ItemType.RangeUp));
        Match.Run(3f);
        Assert.Equal(run + 2f, player.moveSpeed);
        (int x, int y) = Match.Cell(player.transform.position);
        // While drawing with range up, the disc reaches 8 cells to the right but not 9, against 5
        // without the buff.
        Engine.Press(KeyCode.G);
        Match.Run(0.04f);
        Assert.Equal(player.playerColor, game.colorList[x + 8, y]);
        Assert.Equal(0f, game.colorList[x + 9, y].a);

        // By 5.1 s after the repeat both buffs have ended. Speed falls to the draw speed because G
        // is still held, and a cleared cell 8 to the right stays clear while the cell 5 to the
        // right stays painted.
        Match.Run(2.1f);
        Assert.Equal(player.drawSpeed[0], player.moveSpeed);
        game.colorList[x + 8, y] = new Color(0f, 0f, 0f, 0f);
        Engine.Frame();
        Assert.Equal(0f, game.colorList[x + 8, y].a);
        Assert.Equal(player.playerColor, game.colorList[x + 5, y]);
    }

    [Fact]
    public void AnIceWallIsPlacedAheadFacingTheAimAndMeltsWithGameTime()
    {
        GameManager game = Match.Start();
        Player player = Match.Player(0);
        player.ownedItem = 0;
        Engine.SetAxis("Horizontal7", 1f);
        Engine.Frame();

        // Y uses the held item, and 0 is the ice wall: it is placed one unit right of the player
        // along the last aim, turned -90 degrees about z.
        Engine.Press(KeyCode.Y);
        Engine.Frame();
        Assert.Equal(-1, player.ownedItem);
        IceWall wall = Assert.Single(Object.FindObjectsOfType<IceWall>());
        Assert.Equal(player.transform.position.x + 1f, wall.transform.position.x, 4);
        Assert.Equal(player.transform.position.y, wall.transform.position.y, 4);
        Quaternion facing = Quaternion.Euler(0f, 0f, -90f);
        Assert.Equal(facing.z, wall.transform.rotation.z, 4);
        Assert.Equal(facing.w, wall.transform.rotation.w, 4);

        // While paused, 6 s pass with the wall still standing, so it melts by game time; once
        // resumed, it lasts past 4.9 s and is gone by 5.1 s.
        game.PauseGame();
        Match.Run(6f);
        Assert.True(wall != null);
        game.PauseGame();
        Match.Run(4.9f);
        Assert.True(wall != null);
        Match.Run(0.2f);
        Assert.True(wall == null);
    }

    [Fact]
    public void AMagneticBombIsThrownArmsPullsAndExpires()
    {
        Match.Start();
        Player thrower = Match.Player(0), other = Match.Player(1);
        thrower.ownedItem = 1;
        Engine.SetAxis("Horizontal7", 1f);
        Engine.Frame();
        // The axis returns to zero before the throw, yet the test expects the bomb to fly right
        // along the aim set in the frame before.
        Engine.SetAxis("Horizontal7", 0f);

        Engine.Press(KeyCode.Y);
        Engine.Frame();
        Assert.Equal(-1, thrower.ownedItem);
        MagneticBomb bomb = Assert.Single(Object.FindObjectsOfType<MagneticBomb>());
        Vector2 thrown = bomb.GetComponent<Rigidbody2D>().velocity;
        Assert.True(thrown.x > 4f && thrown.y == 0f);
        Engine.Frame();
        Assert.False(bomb.hud.activeSelf);

        // The bomb is unarmed in its first frames; 1 s later it shows its hud, plays its sound and
        // spawns one explosion sound.
        Match.Run(1f);
        Assert.True(bomb.hud.activeSelf);
        Assert.True(bomb.GetComponent<AudioSource>().isPlaying);
        Assert.Single(Match.Live<AudioSource>("Explosion Sound(Clone)"));

        // The second collider in the bomb's hierarchy is the pull field; touching player 1 with it
        // turns that player's velocity toward the bomb.
        Collider2D field = bomb.GetComponentsInChildren<Collider2D>()[1];
        Engine.Touch(field, Match.Body(1));
        Engine.Frame();
        Vector3 towardBomb = bomb.transform.position - other.transform.position;
        Assert.True(Vector2.Dot(other.GetComponent<Rigidbody2D>().velocity, towardBomb) > 0f);

        // 5 s after the throw the death clip plays, and 1 s later the bomb is gone.
        Match.Run(4f);
        Assert.Same(bomb.deathClip, Match.Playing(bomb));
        Match.Run(1f);
        Assert.True(bomb == null);
    }

    [Theory]
    [InlineData("none")]
    [InlineData("pushed")]
    [InlineData("stunned")]
    [InlineData("skill")]
    [InlineData("ended")]
    public void HeldItemsAreRefusedWithoutAnItemWhilePushedStunnedUsingASkillOrAfterTheEnd(string state)
    {
        GameManager game = Match.Start();
        Player player = Match.Player(0);
        // Every state except none holds the ice wall, so each case shows the item kept and no wall
        // placed.
        player.ownedItem = state == "none" ? -1 : 0;
        if (state == "pushed") player.additionalForce = new Vector3(5f, 0f, 0f);
        if (state == "stunned") player.Stun(5f);
        if (state == "skill") player.PlaySkillAnimation(5f);
        if (state == "ended") game.Lose();

        player.UseItem();
        Assert.Empty(Object.FindObjectsOfType<IceWall>());
        Assert.Equal(state == "none" ? -1 : 0, player.ownedItem);
    }
}
