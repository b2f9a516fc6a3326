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

    /// <summary>Builds a fresh scene, collects its output and plays the lines, as the program does.</summary>
    public static FactoryScene Play(params string[] lines)
    {
        Output.Start();
        FactoryScene scene = FactoryScene.Build();
        Output.Watch(scene);
        Run(lines);
        return scene;
    }

    /// <summary>Plays input lines in the current scene.</summary>
    public static void Run(params string[] lines)
    {
        var player = new InputPlayer(null);
        foreach (string line in lines)
            if (!player.Run(line))
                return;
    }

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
            case "look":
                Look(rest);
                return true;
            case "walk":
                Walk(rest);
                return true;
            case "press":
                Hold(rest, 0f);
                return true;
            case "hold":
                Hold(string.Join(" ", words.Skip(1).SkipLast(1)), Number(words, words.Length - 1));
                return true;
            case "axis":
                Player.SetAxis(string.Join(" ", words.Skip(1).SkipLast(1)), Number(words, words.Length - 1));
                EngineLoop.RunFrame(FrameLength);
                return true;
            default:
                Output.Print($"unknown input: {line}");
                return true;
        }
    }

    private static Rewired.Player Player => Rewired.ReInput.players.GetPlayer(0);

    /// <summary>Turns the player's camera to the named object, so the game's own selection picks it.</summary>
    public static void Look(string objectName)
    {
        GameObject target = EngineLoop.AllGameObjects().FirstOrDefault(item => item.name == objectName && item.activeInHierarchy);
        if (target == null || Camera.main == null)
        {
            Output.Print($"nothing to look at: {objectName}");
            return;
        }
        Collider collider = target.GetComponentInChildren<Collider>();
        Camera.main.transform.LookAt(collider != null ? collider.bounds.center : target.transform.position);
        EngineLoop.RunFrame(FrameLength);
    }

    /// <summary>
    /// Walks the player toward the named object with the movement axes until it stands within
    /// 1.5 m of it (on the ground plane), or for at most 20 s.
    /// </summary>
    public static void Walk(string objectName)
    {
        GameObject target = EngineLoop.AllGameObjects().FirstOrDefault(item => item.name == objectName && item.activeInHierarchy);
        Transform player = UnityEngine.Object.FindObjectOfType<PlayerStateMachine>()?.transform;
        if (target == null || player == null)
        {
            Output.Print($"nothing to walk to: {objectName}");
            return;
        }
        for (float time = 0f; time < 20f; time += FrameLength)
        {
            Vector3 toTarget = target.transform.position - player.position;
            toTarget.y = 0f;
            if (toTarget.magnitude <= 1.5f)
                break;
            Vector3 local = player.InverseTransformDirection(toTarget.normalized);
            Player.SetAxis(InputActionNames.MoveHorizontal, local.x);
            Player.SetAxis(InputActionNames.MoveVertical, local.z);
            EngineLoop.RunFrame(FrameLength);
        }
        Player.SetAxis(InputActionNames.MoveHorizontal, 0f);
        Player.SetAxis(InputActionNames.MoveVertical, 0f);
        EngineLoop.RunFrame(FrameLength);
    }

    /// <summary>Presses an action's button, holds it for the given seconds and lets it go.</summary>
    public static void Hold(string action, float seconds)
    {
        Player.SetButton(action, true);
        EngineLoop.RunFrame(FrameLength);
        Wait(seconds);
        Player.SetButton(action, false);
        EngineLoop.RunFrame(FrameLength);
    }

    private static float Number(string[] words, int index) =>
        words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0f;
}
