using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Generic Container type for holding a pair of objects of the same type. Automatically sorts input so that the first item is the minimum, and
///     the last item is the maximum. Even if they are reassigned at a later time. 
/// </summary>
[Serializable]
public class MinMaxPair<T>
{
    [SerializeField] T _min;
    [SerializeField] T _max;

    public T Min
    {
        get { return _min; }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            //Context: Will this already be smaller than Max? Then set it. 
            if (Comparer<T>.Default.Compare(value, _max) > 0)
            {
                _min = _max;
                _max = value;
            }
            else
            {
                _min = value;
            }
        }
    }

    public T Max
    {
        get { return _max; }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            //Context: Is this value smaller than the current min value? If it is, it is now Min and Min will become the Max Value. 
            if (Comparer<T>.Default.Compare(value, _min) < 0)
            {
                _max = _min;
                _min = value;
            }
            else
            {
                _max = value;
            }
        }
    }

    public MinMaxPair(T min, T max)
    {
        if (max == null)
        {
            throw new ArgumentNullException("max");
        }

        _max = max;
        // Max is stored directly first so the Min setter can sort against it, e.g. new
        // MinMaxPair(9, 3) ends as Min 3, Max 9. The Min setter also null-checks min.
        Min = min;
    }
}
