using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List of pairs keyed by an enumeration, each holding a value with a min..max band. Lookups scan
/// in list order and the first pair with the key wins; a missing key gives the default value.
/// </summary>
[Serializable]
public class EnumValueList<T1, T2> : IEnumerable<EnumValuePair<T1, T2>> where T1 : Enum where T2 : IComparable<T2>
{
    [SerializeField] private T2 _defaultValue;
    [SerializeField] private List<EnumValuePair<T1, T2>> _list = new();

    public EnumValuePair<T1, T2> this[int index] => _list[index];

    public int Count => _list.Count;

    /// <summary>
    /// For the serializer, which builds the list before filling it.
    /// </summary>
    private EnumValueList()
    {
    }

    public EnumValueList(T2 defaultValue = default)
    {
        _defaultValue = defaultValue;
    }

    /// <summary>
    /// One pair per key, each holding defaultValue. Repeated keys give repeated pairs.
    /// </summary>
    public EnumValueList(List<T1> keys, T2 defaultValue = default)
    {
        _defaultValue = defaultValue;
        foreach (T1 key in keys)
            _list.Add(new EnumValuePair<T1, T2>(key, defaultValue));
    }

    /// <summary>
    /// No duplicate check; the band is min..max, clamping the value unless isClamped is off.
    /// </summary>
    public void Add(T1 key, T2 value, T2 min, T2 max, bool isClamped = true)
    {
        _list.Add(new EnumValuePair<T1, T2>(key, value, min, max, isClamped));
    }

    public void Add(T1 key, T2 value)
    {
        _list.Add(new EnumValuePair<T1, T2>(key, value));
    }

    public List<T1> GetKeys()
    {
        List<T1> keys = new List<T1>();
        foreach (EnumValuePair<T1, T2> pair in _list)
            keys.Add(pair.Key);
        return keys;
    }

    public List<T2> GetValues()
    {
        List<T2> values = new List<T2>();
        foreach (EnumValuePair<T1, T2> pair in _list)
            values.Add(pair.Value.Value);
        return values;
    }

    public T2 GetValue(T1 key)
    {
        return TryGetValue(key, out T2 value) ? value : _defaultValue;
    }

    /// <summary>
    /// A miss gives the default value and false.
    /// </summary>
    public bool TryGetValue(T1 key, out T2 value)
    {
        value = _defaultValue;
        if (!TryGetPair(key, out EnumValuePair<T1, T2> pair))
            return false;
        value = pair.Value.Value;
        return true;
    }

    /// <summary>
    /// A miss gives the default value for both bounds and false.
    /// </summary>
    public bool TryGetMinMax(T1 key, out (T2 min, T2 max) minMax)
    {
        minMax = (_defaultValue, _defaultValue);
        if (!TryGetPair(key, out EnumValuePair<T1, T2> pair))
            return false;
        minMax = (pair.Value.Min, pair.Value.Max);
        return true;
    }

    public (T2 min, T2 max) GetMinMax(T1 key)
    {
        TryGetMinMax(key, out (T2 min, T2 max) minMax);
        return minMax;
    }

    public T2 GetMin(T1 key) => GetMinMax(key).min;

    public T2 GetMax(T1 key) => GetMinMax(key).max;

    /// <summary>
    /// The key of the first pair whose band holds the value, bounds included, so where bands
    /// touch the earlier pair owns the boundary. No band holding it gives the enum's default.
    /// </summary>
    public T1 GetKeyByRange(T2 value)
    {
        foreach (EnumValuePair<T1, T2> pair in _list)
        {
            if (value.CompareTo(pair.Value.Min) >= 0 && value.CompareTo(pair.Value.Max) <= 0)
                return pair.Key;
        }

        return default;
    }

    private bool TryGetPair(T1 key, out EnumValuePair<T1, T2> found)
    {
        foreach (EnumValuePair<T1, T2> pair in _list)
        {
            if (pair.Key.Equals(key))
            {
                found = pair;
                return true;
            }
        }

        found = null;
        return false;
    }

    public IEnumerator<EnumValuePair<T1, T2>> GetEnumerator() => _list.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
}
