/*
 * Serializable holders that pair a value with a weight of 0 to 100 set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WeightedListItem<T>
{
    public T item;
    /// <summary>
    /// The range limits only the inspector slider; code can pass any weight to the constructor.
    /// </summary>
    [Range(0, 100)]
    public float weight;
    public float DebugProbability;

    public WeightedListItem(T item, float weight)
    {
        this.item = item;
        this.weight = weight;
    }
    
    public override string ToString()
    {
        return $"Weighted List item {item} " +
               $"weight {weight} ";
    }
}

[System.Serializable]
public class WeightedType<T>
{
    public T Type;
    
    /// <summary>
    /// The weight is set only in the inspector; the constructor leaves it at 0 and Weight is
    /// read-only.
    /// </summary>
    [SerializeField]
    [Range(0, 100)]
    private int _weight;
    
    public int Weight
    {
        get
        {
            return _weight;
        }
    }
    
    public WeightedType(T type)
    {
        Type = type;
    }
}
