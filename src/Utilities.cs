using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Shared helpers: percentages (0 to 100), factors, list shuffling and conversion, and the
/// player's inventory check.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// What percent value is of max: 25 of 200 gives 12.5. A max of 0 gives 0.
    /// </summary>
    public static float GetPercentageOf(float value, float max)
    {
        return max == 0f ? 0f : value / max * 100f;
    }

    /// <summary>
    /// Whole-number form; the fraction is cut off, so 1 of 3 gives 33.
    /// </summary>
    public static int GetPercentageOf(int value, int max)
    {
        return max == 0 ? 0 : value * 100 / max;
    }

    /// <summary>
    /// The given percent of a value: 10 percent of 500 gives 50. The two arguments may come in
    /// either order.
    /// </summary>
    public static float GetValueFromPercentage(float value, float percentage)
    {
        return value * percentage / 100f;
    }

    /// <summary>
    /// Whole-number form; the fraction is cut off.
    /// </summary>
    public static int GetValueFromPercentage(int value, int percentage)
    {
        return value * percentage / 100;
    }

    /// <summary>
    /// The given percent of a value, kept between min and max.
    /// </summary>
    public static float GetValueFromPercentageClamped(float value, float percentage, float min, float max)
    {
        return Mathf.Clamp(GetValueFromPercentage(value, percentage), min, max);
    }

    /// <summary>
    /// The share of the whole left over once the part is taken: 1 - part / whole, so 30 of 120
    /// gives 0.75. A whole of 0 gives 0.
    /// </summary>
    public static float GetFactorOfOneInverted(float part, float whole)
    {
        return whole == 0f ? 0f : 1f - part / whole;
    }

    /// <summary>
    /// Maps each list index to its entry; with sort the entries are ordered ascending first.
    /// </summary>
    public static Dictionary<int, T> ConvertToDictionary<T>(List<T> list, bool sort)
    {
        Dictionary<int, T> dictionary = new Dictionary<int, T>();
        if (list == null)
            return dictionary;

        List<T> entries = new List<T>(list);
        if (sort)
            entries.Sort();

        for (int i = 0; i < entries.Count; i++)
            dictionary.Add(i, entries[i]);

        return dictionary;
    }

    /// <summary>
    /// Any one of the enum's values, each as likely.
    /// </summary>
    public static T GetRandomEnumValue<T>() where T : Enum
    {
        Array values = Enum.GetValues(typeof(T));
        return (T)values.GetValue(Random.Range(0, values.Length));
    }

    /// <summary>
    /// Shuffles the list in place.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        if (list == null)
            return;

        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    /// <summary>
    /// False when the player manager or the item is missing.
    /// </summary>
    public static bool IsItemInInventory(PlayerManager playerManager, ServiceLocator item)
    {
        return playerManager != null && item != null && playerManager.IsItemInInventory(item);
    }
}
