/*
 * Binds an enum key to a ReferenceValue that wraps a comparable value, with constructors for a
 * bounded value, a plain value, or no value.
 */
using System;
using UnityEngine;

[Serializable]
public class EnumValuePair<T1, T2> where T1 : Enum where T2 : IComparable<T2>
{
    [SerializeField] private T1 _key;
    [SerializeField] private ReferenceValue<T2> _value;

    public T1 Key
    {
        get => _key;
        set => _key = value;
    }

    public ReferenceValue<T2> Value
    {
        get => _value;
        set => _value = value;
    }

    /// <summary>
    /// The bounds are passed to the wrapper along with isClamped, which defaults to true.
    /// </summary>
    public EnumValuePair(T1 key, T2 value, T2 min, T2 max, bool isClamped = true)
    {
        _key = key;
        _value = new ReferenceValue<T2>(value, isClamped, min, max);
    }
    
    public EnumValuePair(T1 key, T2 value)
    {
        _key = key;
        _value = new ReferenceValue<T2>(value);
    }
    
    /// <summary>
    /// The wrapper is built from null here, so no T2 value is supplied.
    /// </summary>
    public EnumValuePair(T1 key)
    {
        _key = key;
        _value = new ReferenceValue<T2>(null);
    }
}
