// The engine's part: what the game shows the player, printed as lines and kept for the tests to read.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Output
{
    private static bool _listening;

    public static List<string> Lines { get; } = new List<string>();
    public static bool Echo { get; set; }

    /// <summary>Starts collecting the game's log lines; clears what was collected before.</summary>
    public static void Start()
    {
        Lines.Clear();
        if (_listening)
            return;
        _listening = true;
        Application.logMessageReceived += (condition, stackTrace, type) => Print($"[{type}] {condition}");
    }

    public static void Print(string line)
    {
        Lines.Add(line);
        if (Echo)
            Console.WriteLine(line);
    }
}
