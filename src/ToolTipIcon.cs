/*
 * Plain holder for a tooltip sprite and text; text starts empty rather than null.
 */
using UnityEngine;

public class ToolTipIcon
{
    public Sprite Sprite;
    public string Text = string.Empty;

    public ToolTipIcon()
    {
    }
}
