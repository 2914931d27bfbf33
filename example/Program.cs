using System;
using UnityEngine;

/// <summary>
/// The start: the menu's choices (two players on the keyboard and the keypad, two characters, two
/// teams), then the match, driven frame by frame with scripted input until the time runs out.
/// </summary>
public static class Program
{
    public static void Main()
    {
        MatchScene.Play(2, new[] { 7, 8 }, new[] { 0, 1 }, new[] { 0, 1 });
        Engine.Press(KeyCode.G);
        Engine.Press(KeyCode.Keypad1);
        for (int frame = 0; GameManager.instance == null || !GameManager.instance.isEnded; frame++)
        {
            // Both paint while walking a square, turning every two seconds; the second mirrors the first.
            int side = frame / 100 % 4;
            float x = side == 0 ? 1f : side == 2 ? -1f : 0f;
            float y = side == 1 ? 1f : side == 3 ? -1f : 0f;
            Engine.SetAxis("Horizontal7", x);
            Engine.SetAxis("Vertical7", y);
            Engine.SetAxis("Horizontal8", -x);
            Engine.SetAxis("Vertical8", -y);
            Engine.Frame();
        }
        Console.WriteLine(GameManager.instance.winText.text);
    }
}
