using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in's engine is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test's match as the start does, from a clean slate, and drives its frames.
/// </summary>
static class Match
{
    /// <summary>
    /// Slots on controllers 7 (keyboard), 8 (keypad), 1 and 2 (joysticks); slot i plays character i
    /// for team i unless told otherwise. setup changes the scene's inspector values before Start.
    /// </summary>
    public static GameManager Start(int players = 2, int[] characters = null, int[] teams = null, System.Action<GameManager> setup = null)
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(0);
        if (ControllerManager.instance != null)
        {
            Object.Destroy(ControllerManager.instance.gameObject);
        }
        foreach (string axis in new[] { "Horizontal7", "Vertical7", "Horizontal8", "Vertical8", "Horizontal2", "Vertical2" })
        {
            Engine.SetAxis(axis, 0f);
        }
        Engine.Frame();
        Random.InitState(7);
        MatchScene.Play(players, new[] { 7, 8, 1, 2 }, characters ?? new[] { 0, 1, 2, 3 }, teams ?? new[] { 0, 1, 2, 3 });
        GameManager game = Object.FindObjectsOfType<GameManager>()[0];
        setup?.Invoke(game);
        Engine.Frame();
        return game;
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < System.Math.Round(seconds / Engine.FrameTime); i++)
        {
            Engine.Frame();
        }
    }

    public static Player Player(int slot) => GameManager.instance.characters[slot].GetComponent<Player>();

    public static Collider2D Body(int slot) => GameManager.instance.characters[slot].GetComponent<Collider2D>();

    public static AudioClip Playing(Component owner) => owner.GetComponent<AudioSource>().clip;

    /// <summary>
    /// The grid cell under a world position.
    /// </summary>
    public static (int x, int y) Cell(Vector3 position)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(position);
        return ((int)(screen.x / 5), (int)(screen.y / 5));
    }

    public static List<T> Live<T>(string name) where T : Component =>
        new List<T>(Object.FindObjectsOfType<T>()).FindAll(found => found.gameObject.name == name);
}
