/*
 * Pairs integer scores with hardness levels; the handler returns the level of the highest score or
 * sets every score to zero.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class HardnessPoint
{
    public int Value;
    public Hardness Hardness;
}

[Serializable]
public class HardnessPointsHandler
{
    public HardnessPoint[] Points;

    public Hardness FindHightPoint()
    {
        // OrderByDescending is stable, so on a tie the earliest point in the array wins; an empty
        // Points array throws here.
        HardnessPoint _point = Points.OrderByDescending(p => p.Value).ToArray()[0];
        Debug.Log(_point.Hardness);
        return _point.Hardness;
    }

    public void ClearAll()
    {
        foreach(HardnessPoint _point in Points) _point.Value = 0;
    }
}
