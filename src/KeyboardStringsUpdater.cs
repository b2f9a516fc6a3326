/*
 * Builds a short label for every KeyCode once, on first use of the class, by trimming or
 * shortening its enum name. Names that match no rule are kept as they are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The short name written on a key's label for every key code, e.g. "1" for Alpha1 and "L Shift"
/// for LeftShift.
/// </summary>
public static class KeyboardStringsUpdater
{
    public static readonly Dictionary<KeyCode, string> Keys = CreateKeys();

    private static Dictionary<KeyCode, string> CreateKeys()
    {
        Dictionary<KeyCode, string> keys = new Dictionary<KeyCode, string>();
        foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode)))
        {
            string name = keyCode.ToString();
            // Only the first matching rule applies. LeftArrow ends with Arrow, so it becomes
            // "Left", while LeftControl reaches the Left/Right rule and becomes "L Ctrl". Mouse0
            // becomes "M0".
            if (name.StartsWith("Alpha"))
                name = name.Substring("Alpha".Length);
            else if (name.EndsWith("Arrow"))
                name = name.Substring(0, name.Length - "Arrow".Length);
            else if (name.StartsWith("Left") || name.StartsWith("Right"))
                name = name.Substring(0, 1) + " " + name.Substring(name.StartsWith("Left") ? 4 : 5).Replace("Control", "Ctrl");
            else if (name.StartsWith("Mouse"))
                name = "M" + name.Substring("Mouse".Length);
            else if (name == "Escape")
                name = "Esc";
            else if (name == "Return")
                name = "Enter";

            keys[keyCode] = name;
        }

        return keys;
    }
}
