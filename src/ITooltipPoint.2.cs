using UnityEngine;

/// <summary>
/// A world point that a tooltip follows; call UpdatePosition before reading Point.
/// </summary>
public interface ITooltipPoint
{
    public void UpdatePosition();
    public Vector3 Point { get; }
}
