using System;
using UnityEngine;

/// <summary>
/// Bounds are inclusive and may be given in either order, e.g. Min 5 and Max 2 accept 3.
/// </summary>
[Serializable]
public class ValueRange
{
    public float Min;
    public float Max;
    public Hardness Hardness;

    /// <summary>Checks wheter parameter's value is in range.</summary>
    public bool CheckIsInRange(float value) => value >= Math.Min(Min, Max) && value <= Math.Max(Min, Max);
}
