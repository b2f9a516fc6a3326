using UnityEngine;

/// <summary>
/// ScriptableObject class representing a hook for setting an outline shader color.
/// </summary>
[CreateAssetMenu(fileName = "Color", menuName = "ScriptableObjects/Items/Color")]
public class ColorHook : ScriptableObject
{
    /// <summary>
    /// The priority of this color hook. Higher values have higher priority.
    /// </summary>
    [SerializeField]
    public int Priority;

    /// <summary>
    /// The color to be set for the outline shader. 
    /// The color value is still usable through the _OutlineColor since the SerializedPropertyType for hdr colors in the inspector, is just normal color type
    /// </summary>
    [SerializeField]
    [ColorUsage(true, true)]
    public Color Color;
}
