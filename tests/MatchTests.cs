/*
 * Checks the start of a match, steering, painting into GameManager's colorList grid, the grid's
 * redraw into merged blocks, the HUD and the end of a match. Cells are found with Match.Cell,
 * which divides a screen position by 5. Each check follows a count of Match.Run frames chosen to
 * land just before or just after a change.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Starting, moving, painting, the HUD and the end of a match.
/// </summary>
public class MatchTests
{
    [Fact]
    public void StartActivatesOnlyTheJoinedSlotsWithTheirChoices()
    {
        // Three slots join with characters 3, 0 and 1 and teams 2, 2 and 1 on controllers 7, 8 and
        // 1; slot 3 stays inactive.
        GameManager game = Match.Start(players: 3, characters: new[] { 3, 0, 1 }, teams: new[] { 2, 2, 1 });

        Sprite[][] sprites = { game.characters1Sprites, game.characters2Sprites, game.characters3Sprites, game.characters4Sprites };
        RuntimeAnimatorController[][] controllers = { game.characters1AnimatorControllers, game.characters2AnimatorControllers,
            game.characters3AnimatorControllers, game.characters4AnimatorControllers };
        int[] type = { 3, 0, 1 }, team = { 2, 2, 1 }, controller = { 7, 8, 1 };
        for (int slot = 0; slot < 3; slot++)
        {
            Player player = Match.Player(slot);
            Assert.True(player.gameObject.activeSelf);
            Assert.Equal(controller[slot], player.GetComponent<PlayerController>().controllerIndex);
            Assert.Equal(slot, player.GetComponent<PlayerController>().playerIndex);
            Assert.Equal(type[slot], player.characterType);
            Assert.Equal(game.teamColors[team[slot]], player.playerColor);
            Assert.Equal(team[slot], player.playerColorIndex);
            // Sprites and animator controllers are looked up by character type and then by team,
            // so slot 0 uses characters4Sprites[2].
            Assert.Same(sprites[type[slot]][team[slot]], player.playerSprite.GetComponent<SpriteRenderer>().sprite);
            Assert.Same(controllers[type[slot]][team[slot]], player.animator.runtimeAnimatorController);
        }
        Assert.False(game.characters[3].activeSelf);
        Assert.False(game.pausePanel.activeSelf || game.winPanel.activeSelf || game.losePanel.activeSelf);
        Assert.True(game.regularBGM.isPlaying);
    }

    [Fact]
    public void AxesAccelerateToACappedSpeedTurnTheSpriteAndSlideToRest()
    {
        Match.Start();
        Player player = Match.Player(0);
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        float startX = player.transform.position.x;

        Engine.SetAxis("Horizontal7", -1f);
        Engine.Frame();
        float firstStep = body.velocity.magnitude;
        Match.Run(2f);
        // The first frame stays under 1, so the player accelerates; after 2 s it moves left faster
        // than 4.9 but never past runSpeed[0].
        Assert.True(firstStep < 1f && body.velocity.x < -4.9f && body.velocity.magnitude <= player.runSpeed[0] + 1e-4f);
        Assert.True(player.transform.position.x < startX - 8f);
        // Moving left flips the sprite to a negative x scale, and the test expects Direction 0.
        Assert.True(player.playerSprite.transform.localScale.x < 0f);
        Assert.Equal(0, player.animator.GetInteger("Direction"));
        Assert.True(player.animator.GetBool("isRunning"));

        Engine.SetAxis("Horizontal7", 0f);
        // Once the axis is released, speed falls to between 1 and 4.9 within 0.04 s and to under
        // 0.01 within another second.
        Match.Run(0.04f);
        Assert.InRange(body.velocity.magnitude, 1f, 4.9f);
        Match.Run(1f);
        Assert.True(body.velocity.magnitude < 0.01f);
        Assert.False(player.animator.GetBool("isRunning"));
    }

    [Theory]
    [InlineData("stunned")]
    [InlineData("dead")]
    [InlineData("pushed")]
    public void NoSteeringWhileStunnedDeadOrPushed(string state)
    {
        Match.Start();
        Player player = Match.Player(0);
        if (state == "stunned") player.Stun(5f);
        if (state == "dead") player.TakeDamage(100);
        if (state == "pushed") player.additionalForce = new Vector3(20f, 0f, 0f);

        Engine.SetAxis("Vertical7", 1f);
        Match.Run(0.5f);
        // In each state the velocity stays exactly zero for 0.5 s, even with an up axis held.
        Assert.Equal(0f, player.GetComponent<Rigidbody2D>().velocity.magnitude);
    }

    [Fact]
    public void HoldingDrawPaintsADiscOfTheTeamColourAndReleasingEndsIt()
    {
        GameManager game = Match.Start();
        Player player = Match.Player(0);
        (int x, int y) = Match.Cell(player.transform.position);

        Engine.Press(KeyCode.G);
        // Holding G switches moveSpeed to drawSpeed[0] and paints in the team colour, reaching 5
        // cells right of the player's cell but not 6.
        Match.Run(0.1f);
        Assert.True(player.isDrawing);
        Assert.Equal(player.drawSpeed[0], player.moveSpeed);
        Assert.Equal(player.playerColor, game.colorList[x, y]);
        Assert.Equal(player.playerColor, game.colorList[x + 5, y]);
        Assert.Equal(player.playerColor, game.colorList[x - 4, y + 4]);
        Assert.Equal(0f, game.colorList[x + 6, y].a);
        Assert.Equal(0f, game.colorList[x + 4, y - 5].a);

        // The redraw covers each painted cell once, with blocks of its colour.
        float covered = 0f;
        foreach (SpriteRenderer block in game.pixelsParent.GetComponentsInChildren<SpriteRenderer>())
        {
            Assert.Equal(player.playerColor, block.color);
            covered += block.transform.localScale.x * block.transform.localScale.y;
        }
        int painted = 0;
        foreach (Color cell in game.colorList) painted += cell.a > 0f ? 1 : 0;
        // A 3 by 2 block counts as 6 cells, so the areas sum to the painted count only when no
        // cell is missed or covered twice.
        Assert.Equal(painted, covered);

        Engine.Release(KeyCode.G);
        Engine.SetAxis("Horizontal7", 1f);
        // After release and 1 s of moving right, moveSpeed is back at runSpeed[0] and the cell
        // under the player is unpainted.
        Match.Run(1f);
        Assert.False(player.isDrawing);
        Assert.Equal(player.runSpeed[0], player.moveSpeed);
        (x, y) = Match.Cell(player.transform.position);
        Assert.Equal(0f, game.colorList[x, y].a);
    }

    [Fact]
    public void TheRedrawMergesEqualCellsIntoRectanglesPlacedThroughTheCamera()
    {
        GameManager game = Match.Start();
        for (int x = 10; x <= 12; x++)
        {
            game.colorList[x, 4] = game.teamColors[0];
            game.colorList[x, 5] = game.teamColors[0];
            game.colorList[x, 6] = game.teamColors[1];
        }
        game.colorList[13, 4] = game.teamColors[1];
        // needChange makes the next frame redraw the grid.
        game.needChange = true;
        Engine.Frame();

        SpriteRenderer[] blocks = game.pixelsParent.GetComponentsInChildren<SpriteRenderer>();
        // Three blocks come out, in this order: 3 by 2 for team 0, then 1 by 1 for cell (13, 4),
        // whose colour differs from its row, then 3 by 1 for row 6.
        Assert.Equal(3, blocks.Length);
        Assert.Equal(3f, blocks[0].transform.localScale.x);
        Assert.Equal(2f, blocks[0].transform.localScale.y);
        Assert.Equal(game.teamColors[0], blocks[0].color);
        // A block's centre goes through the camera: columns 10 to 12 centre on 11*5+2.5 = 57.5 and
        // rows 4 to 5 on 4.5*5+2.5 = 25 screen units.
        Vector3 centre = Camera.main.ScreenToWorldPoint(new Vector3(11f * 5f + 2.5f, 4.5f * 5f + 2.5f, 1f));
        Assert.Equal(centre.x, blocks[0].transform.position.x, 4);
        Assert.Equal(centre.y, blocks[0].transform.position.y, 4);
        Assert.Equal(1f, blocks[1].transform.localScale.x);
        Assert.Equal(3f, blocks[2].transform.localScale.x);
        Assert.Equal(game.teamColors[1], blocks[2].color);
    }

    [Fact]
    public void TheHudFollowsEachJoinedPlayerAndHidesItWhileDead()
    {
        GameManager game = Match.Start();
        Match.Run(1f);
        float shown = game.limitTimeSlider.value;
        Match.Run(1f);
        // The time slider is already below 1 after the first second and keeps falling.
        Assert.True(game.limitTimeSlider.value < shown && shown < 1f);

        Player player = Match.Player(1);
        player.TakeDamage(30);
        player.currentCoolDown = 1.5f;
        player.ownedItem = 1;
        Engine.Frame();
        Vector3 above = Camera.main.WorldToScreenPoint(player.transform.position) + new Vector3(0f, game.iconOffset);
        Assert.Equal(above.x, game.playerIcons[1].transform.position.x, 3);
        Assert.Equal(above.y, game.playerIcons[1].transform.position.y, 3);
        // 30 damage leaves a health slider of 0.7, and a current cooldown of 1.5 shows as 0.5.
        // Slot 1 holds item 1, slot 0 holds nothing, and slot 2 never joined.
        Assert.Equal(0.7f, game.playerHealthSliders[1].value, 4);
        Assert.Equal(0.5f, game.playerSkillSliders[1].value, 4);
        Assert.True(game.playerItemImages[1].gameObject.activeSelf);
        Assert.Same(game.itemSprites[1], game.playerItemImages[1].sprite);
        Assert.False(game.playerItemImages[0].gameObject.activeSelf);
        Assert.False(game.playerIcons[2].activeSelf);

        player.TakeDamage(100);
        Engine.Frame();
        // Death hides only that player's icon.
        Assert.False(game.playerIcons[1].activeSelf);
        Assert.True(game.playerIcons[0].activeSelf);
    }

    [Fact]
    public void AtTimeZeroTheTeamWithMostCellsWinsAndTheMatchStops()
    {
        GameManager game = Match.Start(setup: g => g.limitTime = 1f);
        // 30 team 1 cells against 10 team 0 cells give 75% and 25% of the 40 painted cells.
        for (int i = 0; i < 30; i++) game.colorList[100 + i, 100] = game.teamColors[1];
        for (int i = 0; i < 10; i++) game.colorList[100 + i, 101] = game.teamColors[0];
        Match.Player(0).GetBumper();

        Match.Run(1.1f);
        Assert.True(game.isEnded && game.winPanel.activeSelf);
        Assert.Equal("Team Green Win!\n\nTeam Blue: 25%\nTeam Green: 75%\n", game.winText.text);
        Assert.Equal(0f, Time.timeScale);
        // Once the match ends, time stops and every AudioSource except regularBGM is silent, with
        // regularBGM now playing endGameMusicClip.
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
        {
            Assert.Equal(source == game.regularBGM, source.isPlaying);
        }
        Assert.Same(game.endGameMusicClip, game.regularBGM.clip);

        // After the end, G no longer starts drawing.
        Engine.Press(KeyCode.G);
        Engine.Frame();
        Assert.False(Match.Player(0).isDrawing);
    }
}
