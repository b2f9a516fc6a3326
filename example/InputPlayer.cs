// The engine's part: plays the player's input device from text lines, one step per line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class InputPlayer
{
    public const float FrameLength = 0.05f;
    private readonly FactoryScene _scene;

    public InputPlayer(FactoryScene scene) => _scene = scene;

    public static void Wait(float seconds)
    {
        for (float t = 0f; t < seconds - 1e-4f; t += FrameLength)
            EngineLoop.RunFrame(FrameLength);
    }

    /// <summary>Runs one input line; returns false on quit.</summary>
    public bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                Wait(Number(words, 1));
                return true;
            default:
                Console.WriteLine($"unknown input: {line}");
                return true;
        }
    }

    private static float Number(string[] words, int index) =>
        words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0f;
}
