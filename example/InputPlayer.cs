// The engine's part: plays the player's input device from text lines, one step per line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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
                Quit();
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
            case "click":
                Click(rest);
                return true;
            case "set":
                Set(string.Join(" ", words.Skip(1).SkipLast(1)), words.Length > 2 ? words[^1] : "");
                return true;
            case "type":
                // The object's name is the longest run of leading words that names an input field.
                int nameLength = Enumerable.Range(1, Math.Max(words.Length - 1, 1)).Reverse()
                    .FirstOrDefault(length => Find(string.Join(" ", words.Skip(1).Take(length)))?.GetComponent<TMP_InputField>() != null, 1);
                Type(string.Join(" ", words.Skip(1).Take(nameLength)), string.Join(" ", words.Skip(1 + nameLength)));
                return true;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(rest, true));
                EngineLoop.RunFrame(FrameLength);
                return true;
            default:
                Output.Print($"unknown input: {line}");
                return true;
        }
    }

    /// <summary>Ends the game as the engine does: OnApplicationQuit, then the scene is unloaded.</summary>
    public static void Quit() => EngineLoop.Quit();

    /// <summary>
    /// The active object with that name; "Parent/Child" names an object under a named parent,
    /// where several objects share a name, and "Button/Label" a button by the label on or beside it.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        return EngineLoop.AllGameObjects().FirstOrDefault(item => item.activeInHierarchy && Matches(item.transform, names))
            ?? EngineLoop.AllGameObjects().FirstOrDefault(item => item.activeInHierarchy && names.Length > 1 && item.GetComponent<Selectable>() != null &&
                Matches(item.transform, names[..^1]) && Labels(item.transform).Contains(names[^1]))
            // A button the game labels at run time (a pooled menu entry) is found by the label the player reads.
            ?? EngineLoop.AllGameObjects().FirstOrDefault(item => item.activeInHierarchy && item.GetComponent<Selectable>() != null &&
                item.GetComponentInChildren<TMP_Text>()?.text == path);
    }

    /// <summary>The labels on a button or beside it: under its parent, and not on another control.</summary>
    private static IEnumerable<string> Labels(Transform button) =>
        (button.parent ?? button).GetComponentsInChildren<TMP_Text>()
            .Where(label => !Ancestors(label.transform).TakeWhile(item => item != button.parent).Any(item => item != button && item.GetComponent<Selectable>() != null))
            .Select(label => label.text);

    private static IEnumerable<Transform> Ancestors(Transform item)
    {
        for (; item != null; item = item.parent)
            yield return item;
    }

    private static bool Matches(Transform item, string[] names)
    {
        if (item.name != names[^1])
            return false;
        int index = names.Length - 2;
        for (Transform parent = item.parent; parent != null && index >= 0; parent = parent.parent)
            if (parent.name == names[index])
                index--;
        return index < 0;
    }

    private static T FindUI<T>(string path) where T : Selectable
    {
        T ui = Find(path)?.GetComponent<T>();
        if (ui == null || !ui.isActiveAndEnabled || !ui.interactable)
        {
            Output.Print($"nothing to use: {path}");
            return null;
        }
        return ui;
    }

    /// <summary>
    /// The pointer's click on a UI object, as the EventSystem sends it: a button is pressed, a toggle
    /// flips; a graphic drawn over the object takes the click instead.
    /// </summary>
    public static void Click(string path)
    {
        Selectable ui = FindUI<Selectable>(path);
        Graphic cover = ui != null ? Cover(ui.transform) : null;
        if (cover != null)
            Output.Print($"{path} is covered by {cover.name}");
        else if (ui is Button button)
            button.onClick.Invoke();
        else if (ui is Toggle toggle)
            toggle.isOn = !toggle.isOn;
        EngineLoop.RunFrame(FrameLength);
    }

    /// <summary>
    /// The graphic that takes the pointer over a UI object: one that takes raycasts, stretches over
    /// a parent of the object and is drawn after it (later in that parent's hierarchy).
    /// </summary>
    private static Graphic Cover(Transform ui) =>
        UnityEngine.Object.FindObjectsOfType<Graphic>().FirstOrDefault(graphic => graphic.raycastTarget && !graphic.transform.IsChildOf(ui) &&
            Stretched(graphic.transform) is var area && area != graphic.transform && ui.IsChildOf(area) &&
            Drawn(area).ToList() is var order && order.IndexOf(graphic.transform) > order.IndexOf(ui));

    /// <summary>The parent that a rect covers: it stretches over its parent, and on up while each stretches.</summary>
    private static Transform Stretched(Transform rect)
    {
        while (rect is RectTransform { anchorMin: { x: 0f, y: 0f }, anchorMax: { x: 1f, y: 1f } } && rect.parent != null)
            rect = rect.parent;
        return rect;
    }

    private static IEnumerable<Transform> Drawn(Transform root) =>
        new[] { root }.Concat(Enumerable.Range(0, root.childCount).SelectMany(index => Drawn(root.GetChild(index))));

    /// <summary>Drags a slider to the value, or picks a dropdown entry by its index.</summary>
    public static void Set(string path, string value)
    {
        Selectable ui = FindUI<Selectable>(path);
        if (ui is Slider slider)
            slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (ui is TMP_Dropdown dropdown)
            dropdown.value = int.Parse(value, CultureInfo.InvariantCulture);
        EngineLoop.RunFrame(FrameLength);
    }

    /// <summary>Types the text into an input field and ends the edit.</summary>
    public static void Type(string path, string text)
    {
        TMP_InputField field = FindUI<TMP_InputField>(path);
        if (field != null)
        {
            field.text = text;
            field.onEndEdit.Invoke(text);
        }
        EngineLoop.RunFrame(FrameLength);
    }

    private static Rewired.Player Player => Rewired.ReInput.players.GetPlayer(0);

    /// <summary>Turns the player's camera to the named object, so the game's own selection picks it.</summary>
    public static void Look(string objectName)
    {
        GameObject target = Find(objectName);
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
        GameObject target = Find(objectName);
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
