using System.Globalization;
using UnityEngine;

/// <summary>
/// Formats weights (grams), temperatures (degrees Celsius) and percentages for display.
/// </summary>
public static class TextFormater
{
    /// <summary>
    /// Up to two decimals, or a whole number with round: 12.25 gives "12.25g", rounded "12g".
    /// </summary>
    public static string FormatWeight(float value, bool round = false)
    {
        string number = round
            ? Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture)
            : value.ToString("0.##", CultureInfo.InvariantCulture);
        return $"{number}g";
    }

    /// <summary>
    /// One decimal by default; round, or _showDecimals turned off, gives a whole number: 36.64
    /// gives "36.6°C", else "37°C".
    /// </summary>
    public static string FormatTemperature(float value, bool round = false, bool _showDecimals = true)
    {
        string number = round || !_showDecimals
            ? Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture)
            : value.ToString("0.0", CultureInfo.InvariantCulture);
        return $"{number}°C";
    }

    /// <summary>
    /// A fraction shown as whole percent: 0.5 gives "50%".
    /// </summary>
    public static string FormatPercentage(float value)
    {
        return $"{Mathf.RoundToInt(value * 100f)}%";
    }
}
