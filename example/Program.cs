// The engine's part: starts the factory scene, prints what the game shows and plays the input lines.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Output.Echo = true;
        Output.Start();
        FactoryScene scene = FactoryScene.Build();
        Output.Watch(scene);
        Output.Print("factory started");
        var input = new InputPlayer(scene);
        var lines = new List<string>();
        if (Console.IsInputRedirected)
            for (string line; (line = Console.ReadLine()) != null;)
                lines.Add(line);
        if (lines.Count == 0)
            lines.Add("wait 30");
        // The end of the input ends the game as quit does.
        if (lines.All(input.Run))
            InputPlayer.Quit();
        Output.Print($"factory stopped at {Time.time:0.##} s");
    }
}
