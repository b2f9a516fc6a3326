// The engine's part: starts the factory scene, prints what the game shows and plays the input lines.
using System;
using System.Collections.Generic;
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
        foreach (string line in lines)
            if (!input.Run(line))
                break;
        Output.Print($"factory stopped at {Time.time:0.##} s");
    }
}
