/*
 * Pairs a chocolate stat with a clamped point value, serialized by Unity.
 */
using System;
using UnityEngine;

[Serializable]
public class IngredientPoint
{
    public ChocolateStat IngredientStat;
    public ClampedValue PointValue = new(0, 1, 0);
}
