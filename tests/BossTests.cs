/*
 * Drives a match through Match and Engine.Frame to test the boss: painting more than half of the
 * arena calls the boss, which clears a Side by Side zone and brings two erasers. Filling that zone
 * decides which team gets the reward. CallBoss finds the zone's corner as the first transparent
 * cell after a full paint, and FillZone and Unpainted then address cells relative to that corner.
 * The tests also check the sounds, the music volumes, the bumpers, the erasers' deaths and their
 * contacts.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The boss zone, its erasers and its reward.
/// </summary>
public class BossTests
{
    /// <summary>
    /// The tests take the boss zone to be 39 cells wide and 39 tall.
    /// </summary>
    const int Side = 39;

    /// <summary>
    /// Corners are truncated to int, and the end corner is exclusive, as in the loops below; start
    /// (0,0) and end (10,8) give 80 cells.
    /// </summary>
    static int ArenaCells(GameManager game) =>
        ((int)game.endPoint.x - (int)game.startPoint.x) * ((int)game.endPoint.y - (int)game.startPoint.y);

    /// <summary>
    /// Paints the first count cells of the arena, column by column.
    /// </summary>
    static void Paint(GameManager game, Color color, int count)
    {
        for (int x = (int)game.startPoint.x; x < (int)game.endPoint.x; x++)
        {
            // count runs down across columns, so painting stops partway through a column; with an
            // arena 4 cells tall, a count of 6 fills one column and two cells of the next.
            for (int y = (int)game.startPoint.y; y < (int)game.endPoint.y && count > 0; y++, count--)
            {
                game.colorList[x, y] = color;
            }
        }
    }

    /// <summary>
    /// The zone's lowest cell: the first unpainted cell of a fully painted arena right after the boss
    /// came, before its erasers start.
    /// </summary>
    static (int x, int y) CallBoss(GameManager game)
    {
        Paint(game, game.teamColors[0], ArenaCells(game));
        Engine.Frame();
        // Scans column by column from the start corner, so the first transparent cell found is the
        // zone's corner in its leftmost column.
        for (int x = (int)game.startPoint.x; ; x++)
        {
            for (int y = (int)game.startPoint.y; y < (int)game.endPoint.y; y++)
            {
                if (game.colorList[x, y].a == 0f) return (x, y);
            }
        }
    }

    static void FillZone(GameManager game, (int x, int y) zone, System.Func<int, Color> colorOfCell)
    {
        for (int k = 0; k < Side * Side; k++)
        {
            // Column-major: k / Side is the column offset and k % Side is the row, so k = 0 is the
            // corner and k = 40 is (1,1).
            game.colorList[zone.x + k / Side, zone.y + k % Side] = colorOfCell(k);
        }
    }

    static int Unpainted(GameManager game, (int x, int y) zone)
    {
        int count = 0;
        for (int x = zone.x; x < zone.x + Side; x++)
        {
            for (int y = zone.y; y < zone.y + Side; y++)
            {
                count += game.colorList[x, y].a == 0f ? 1 : 0;
            }
        }
        return count;
    }

    [Fact]
    public void PaintingPastTheShareCallsTheBossAndFillingItsZoneRewardsTheTopTeam()
    {
        GameManager game = Match.Start();
        (int x, int y) zone = CallBoss(game);
        Assert.Same(game.bossEmergeSoundClip, Match.Playing(game));
        GameObject area = Assert.Single(Match.Live<SpriteRenderer>("Boss Area(Clone)")).gameObject;
        AIEraser[] erasers = Object.FindObjectsOfType<AIEraser>();
        Assert.Equal(2, erasers.Length);
        Assert.Equal(game.bossEraserSpawnPoints[1].position.x, erasers[1].transform.position.x);
        // The whole zone is cleared, while the cells just past it in x and in y stay painted,
        // which bounds the zone at Side.
        Assert.Equal(Side * Side, Unpainted(game, zone));
        Assert.Equal(1f, game.colorList[zone.x + Side, zone.y].a);
        Assert.Equal(1f, game.colorList[zone.x, zone.y + Side].a);
        Assert.True(game.bossBGM.isPlaying);
        Match.Run(2f);
        Assert.True(game.bossBGM.volume > 0.5f && game.regularBGM.volume < 0.1f);

        // With only the corner left unpainted, the zone must not count as won, so every cell has
        // to be painted first.
        FillZone(game, zone, k => k == 0 ? new Color(0f, 0f, 0f, 0f) : game.teamColors[1]);
        Engine.Frame();
        Assert.True(area.activeSelf);
        // Team 1 holds all cells but one, so its player gets the bumper.
        FillZone(game, zone, k => k == 0 ? game.teamColors[0] : game.teamColors[1]);
        Engine.Frame();
        Assert.Same(game.bossDeathSoundClip, Match.Playing(game));
        Assert.False(area.activeSelf);
        Assert.Equal(Side * Side, Unpainted(game, zone));
        Assert.True(Match.Player(1).bumperObject.activeSelf);
        Assert.False(Match.Player(0).bumperObject.activeSelf);
        Engine.Frame();
        // Checked one frame later; the expected speed is the player's runSpeed[1] plus 2.5.
        Assert.Equal(Match.Player(1).runSpeed[1] + 2.5f, Match.Player(1).moveSpeed);
        foreach (AIEraser eraser in erasers)
        {
            Assert.True(eraser.GetComponentInChildren<Animator>().GetBool("Die"));
            Assert.False(eraser.GetComponent<Collider2D>().enabled);
        }

        // The arena is still past the share, but the boss comes once a match.
        Match.Run(2f);
        Assert.Empty(Object.FindObjectsOfType<AIEraser>());
        // Destroyed erasers compare equal to null through Object's == operator.
        Assert.True(erasers[0] == null && erasers[1] == null);
        Assert.True(game.regularBGM.volume > game.bossBGM.volume);

        // Repainting the cleared zone brings back no reward and no boss death.
        FillZone(game, zone, k => game.teamColors[0]);
        Engine.Frame();
        Assert.False(Match.Player(0).bumperObject.activeSelf);
        Assert.True(game.regularBGM.volume > 0.5f);
    }

    [Fact]
    public void TheBossComesOnlyPastTheShare()
    {
        GameManager game = Match.Start();
        Paint(game, game.teamColors[0], ArenaCells(game) / 2);
        Engine.Frame();
        Assert.Empty(Object.FindObjectsOfType<AIEraser>());

        // Repaints from the start corner with one more cell than half; with 80 cells, 40 does not
        // call the boss and 41 does.
        Paint(game, game.teamColors[0], ArenaCells(game) / 2 + 1);
        Engine.Frame();
        Assert.Equal(2, Object.FindObjectsOfType<AIEraser>().Length);
    }

    [Fact]
    public void AZoneTieGoesToTheLowerTeamIndex()
    {
        GameManager game = Match.Start(players: 4);
        (int x, int y) zone = CallBoss(game);
        // k = 0 goes to team 2, odd k to team 1 and other even k to team 3, so teams 1 and 3 hold
        // 760 cells each of the 1521 and tie.
        FillZone(game, zone, k => game.teamColors[k == 0 ? 2 : k % 2 == 1 ? 1 : 3]);
        Engine.Frame();
        Assert.True(Match.Player(1).bumperObject.activeSelf);
        Assert.False(Match.Player(3).bumperObject.activeSelf || Match.Player(2).bumperObject.activeSelf);
    }

    [Fact]
    public void ErasersWipePaintAroundThemStandStillWhenBlockedAndAShieldKnocksThemBack()
    {
        GameManager game = Match.Start();
        CallBoss(game);
        // Cleared here so that the check below shows that the erasers' wiping set it.
        game.needChange = false;
        Engine.Frame();
        AIEraser eraser = Object.FindObjectsOfType<AIEraser>()[0];
        (int x, int y) = Match.Cell(eraser.transform.position);
        // The cell under the eraser, 4 to its right and 4 below are all wiped, while 6 to the
        // right keeps team 0's colour.
        Assert.Equal(0f, game.colorList[x, y].a + game.colorList[x + 4, y].a + game.colorList[x, y - 4].a);
        Assert.Equal(game.teamColors[0], game.colorList[x + 6, y]);
        Assert.True(game.needChange);

        Collider2D body = eraser.GetComponent<Collider2D>();
        // The reported contact with player 0's body must hold the eraser in place for 0.2 s, and
        // Part ends it.
        Engine.Touch(body, Match.Body(0));
        float blockedAt = eraser.transform.position.x;
        Match.Run(0.2f);
        Assert.Equal(blockedAt, eraser.transform.position.x);
        Engine.Part(body, Match.Body(0));
        Match.Run(0.2f);
        Assert.NotEqual(blockedAt, eraser.transform.position.x);

        Player owner = Match.Player(0);
        owner.GetBumper();
        Engine.Touch(owner.bumperObject.GetComponent<Collider2D>(), body);
        // The bumper's touch sets the eraser's force to bumperForce, to 4 decimal places, and uses
        // up the bumper.
        Assert.Equal(game.bumperForce, eraser.force.magnitude, 4);
        Assert.False(owner.bumperObject.activeSelf);
    }
}
