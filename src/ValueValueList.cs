/*
 * Serializable lookup table stored as a list of key-value pairs so it can be edited in the
 * inspector, with a serialized fallback value for missing keys.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ValueValueList<T1, T2> where T1 : System.IComparable<T1> where T2 : System.IComparable<T2>  
{
    /// <summary>
    /// The field target puts the attribute on the auto-property's backing field, so the private
    /// default is saved and editable.
    /// </summary>
    [field: SerializeField]
    private T2 DefaultValue { get; set; }
    
    [SerializeField] 
    private List<ValueValuePair<T1,T2>> _list = 
        new List<ValueValuePair<T1, T2>>();

    /// <summary>
    /// Linear search that uses Equals, not CompareTo; with duplicate keys the first pair in list
    /// order wins. On a miss or an empty list, value holds DefaultValue and the result is false.
    /// </summary>
    public bool TryGetValue(T1 key, out T2 value)
    {
        value = DefaultValue;
        
        if(_list == null || _list.Count <= 0) 
            return false;
        
        foreach (var pair in _list)
        {
            if (pair.Key.Equals(key))
            {
                value = pair.Value;
                return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Same search as TryGetValue, but a miss returns DefaultValue, so a miss cannot be told apart
    /// from a stored default.
    /// </summary>
    public T2 GetValue(T1 key)
    {
        if(_list == null || _list.Count <= 0) 
            return DefaultValue;
        
        foreach (var pair in _list)
        {
            if (pair.Key.Equals(key))
                return pair.Value;
        }
        
        return DefaultValue;
    }
}

/// <summary>
/// One entry of the table, with private serialized fields so the inspector can edit them.
/// </summary>
[System.Serializable]
public class ValueValuePair<T1, T2> where T1 : System.IComparable<T1> where T2 : System.IComparable<T2>
{
    [SerializeField]
    private T1 _key;
    [SerializeField]
    private T2 _value;

    public T1 Key
    {
        get => _key;
        set => _key = value;
    }

    public T2 Value
    {
        get => _value;
        set => _value = value;
    }

    public ValueValuePair(T1 key, T2 value)
    {
        _key = key;
        _value = value;
    }
}
