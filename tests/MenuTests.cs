/*
 * Drives pause, restart, menu, lose and training through GameManager's buttons, keys and methods.
 * It checks the time scale, the panels, the scene index and ControllerManager, which a restart
 * keeps along with the players' choices and the menu removes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Pause, restart, menu, lose, and training mode.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Every toggle plays the button click on GameManager's AudioSource; paused means a time scale
    /// of 0 with the panel shown.
    /// </summary>
    static void AssertPaused(GameManager game, bool paused)
    {
        Assert.Equal(paused ? 0f : 1f, Time.timeScale);
        Assert.Equal(paused, game.pausePanel.activeSelf);
        Assert.Same(game.buttonClickSoundClip, Match.Playing(game));
    }

    [Fact]
    public void EscapeAJoysticksButtonOrResumeTogglesThePause()
    {
        GameManager game = Match.Start(players: 3);
        Engine.Press(KeyCode.Escape);
        Engine.Frame();
        AssertPaused(game, true);
        float left = game.limitTime;
        // While paused, a second of frames leaves limitTime unchanged.
        Match.Run(1f);
        Assert.Equal(left, game.limitTime);

        // With three players joystick 1 has joined, and both its buttons 8 and 9 toggle the pause.
        Engine.Press(KeyCode.Joystick1Button8);
        Engine.Frame();
        AssertPaused(game, false);
        Engine.Press(KeyCode.Joystick1Button9);
        Engine.Frame();
        AssertPaused(game, true);
        game.pauseResumeButton.onClick.Invoke();
        AssertPaused(game, false);

        // After Lose, PauseGame changes nothing.
        game.Lose();
        game.PauseGame();
        Assert.False(game.isPaused || game.pausePanel.activeSelf);
    }

    [Fact]
    public void RestartFromEachPanelLoadsAFreshMatchWithTheSameChoices()
    {
        GameManager game = Match.Start(players: 3, characters: new[] { 2, 3, 1 });
        System.Func<GameManager, Button>[] restarts = { g => g.pauseRestartButton, g => g.winRestartButton, g => g.loseRestartButton };
        foreach (System.Func<GameManager, Button> restart in restarts)
        {
            game.PauseGame();
            Match.Run(0.5f);
            // Each restart starts from a paused game, and the test expects the time scale back at
            // 1.
            restart(game).onClick.Invoke();
            Assert.Equal(1f, Time.timeScale);
            Assert.True(game == null);
            // After one frame, a new GameManager runs scene 1 with its slider full and the same
            // choices, such as character 3 on controller 8 for slot 1.
            Engine.Frame();

            GameManager fresh = GameManager.instance;
            Assert.True(fresh != null && fresh != game);
            Assert.True(ControllerManager.instance != null);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(1f, fresh.limitTimeSlider.value, 2);
            Assert.True(fresh.characters[2].activeSelf && !fresh.characters[3].activeSelf);
            Assert.Equal(3, Match.Player(1).characterType);
            Assert.Equal(8, Match.Player(1).GetComponent<PlayerController>().controllerIndex);
            // The next button is tried on the fresh game.
            game = fresh;
        }
    }

    [Fact]
    public void MenuFromEachPanelDropsTheChoicesAndLoadsSceneZero()
    {
        System.Func<GameManager, Button>[] menus = { g => g.pauseMenuButton, g => g.winMenuButton, g => g.loseMenuButton };
        foreach (System.Func<GameManager, Button> menu in menus)
        {
            GameManager game = Match.Start();
            game.PauseGame();
            menu(game).onClick.Invoke();
            Assert.Equal(1f, Time.timeScale);
            Engine.Frame();
            // The menu drops ControllerManager and loads scene 0, which has no players.
            Assert.True(ControllerManager.instance == null);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.Empty(Object.FindObjectsOfType<Player>());
        }
    }

    [Fact]
    public void LoseShowsItsPanelAndEndsTheMatch()
    {
        GameManager game = Match.Start();
        game.Lose();
        Assert.True(game.losePanel.activeSelf && game.isEnded);
        Assert.Equal("All Player Lose!", game.loseText.text);

        Engine.Press(KeyCode.G);
        Engine.Frame();
        Assert.False(Match.Player(0).isDrawing);
    }

    [Fact]
    public void InTrainingTheTimeNeverRunsOut()
    {
        GameManager game = Match.Start(setup: g =>
        {
            g.isTraining = true;
            // A 0.5 s limit with 1 s of play would end a normal match; training does not end.
            g.limitTime = 0.5f;
        });
        Match.Run(1f);
        Assert.False(game.isEnded || game.winPanel.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }
}
