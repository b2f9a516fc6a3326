using UnityEngine;

/// <summary>
/// One info row: a title and a value. A colour left null keeps the row's own colour.
/// </summary>
public class AdditionalInfoFieldContent
{
    public string Title;
    public string Value;
    public Color? TitleColor;
    public Color? ValueColor;
    public Color? BackgroundColor;

    public AdditionalInfoFieldContent(string title, string value = "", Color? titleColor = null, Color? valueColor = null, Color? backgroundColor = null)
    {
        Title = title;
        Value = value;
        TitleColor = titleColor;
        ValueColor = valueColor;
        BackgroundColor = backgroundColor;
    }
}
