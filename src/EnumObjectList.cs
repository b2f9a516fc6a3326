using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Represents a list of key-value pairs where the key is an enumeration and the value is a UnityEngine.Object.
/// </summary>
/// <typeparam name="T1">The enumeration type.</typeparam>
/// <typeparam name="T2">The UnityEngine.Object type.</typeparam>
[Serializable]
public class EnumObjectList<T1, T2> : IEnumerable where T1 : Enum where T2 : UnityEngine.Object
{

    /// <summary>
    /// Gets the default value.
    /// </summary>
    [field: SerializeField]
    private T2 DefaultValue { get; set; }
    
    /// <summary>
    /// The list of key-value pairs.
    /// </summary>
    [SerializeField]
    private List<EnumObjectPair<T1, T2>> _list = new();

    /// <summary>
    /// Gets the key-value pair at the specified index.
    /// </summary>
    /// <param name="index">The index of the key-value pair to retrieve.</param>
    public EnumObjectPair<T1, T2> this[int index] => _list[index];

    /// <summary>
    /// Gets the count of key-value pairs in the list.
    /// </summary>
    public int Count => _list.Count;

    /// <summary>
    /// Gets the underlying list of key-value pairs.
    /// </summary>
    public List<EnumObjectPair<T1, T2>> List => _list;

    /// <summary>
    /// With no argument the default is null, so lookups that miss return null.
    /// </summary>
    public EnumObjectList(T2 defaultValue = default)
    {
        DefaultValue = defaultValue;
    }

    /// <summary>
    /// Makes one pair per key, each holding defaultValue. Repeated keys give repeated pairs.
    /// </summary>
    public EnumObjectList(List<T1> keys, T2 defaultValue = default)
    {
        DefaultValue = defaultValue;
        foreach (T1 key in keys)
        {
            _list.Add(new EnumObjectPair<T1, T2>(key, defaultValue));
        }
    }

    /// <summary>
    /// Gets a list of all keys.
    /// </summary>
    public List<T1> GetKeys()
    {
        List<T1> keys = new List<T1>();
        foreach (var pair in _list)
        {
            keys.Add(pair.Key);
        }
        return keys;
    }

    /// <summary>
    /// Gets a list of all values.
    /// </summary>
    public List<T2> GetValues()
    {
        List<T2> values = new List<T2>();
        foreach (var pair in _list)
        {
            values.Add(pair.Value);
        }
        return values;
    }
    
    /// <summary>
    /// Adds a key-value pair to the list.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public void Add(T1 key, T2 value)
    {
        // No duplicate check. Only the first pair with a key is ever found by lookups.
        _list.Add(new EnumObjectPair<T1, T2>(key, value));
    }

    /// <summary>
    /// Removes a key-value pair from the list based on the key.
    /// </summary>
    /// <param name="key">The key to remove.</param>
    public void Remove(T1 key)
    {
        // Removes all pairs with this key. Nothing happens if it is absent.
        _list.RemoveAll(pair => pair.Key.Equals(key));
    }

    /// <summary>
    /// Sets the default value.
    /// </summary>
    /// <param name="value">The default value.</param>
    public void SetDefaultValue(T2 value)
    {
        DefaultValue = value;
    }

    /// <summary>
    /// Tries to get the value associated with the specified key.
    /// </summary>
    /// <param name="key">The key to look for.</param>
    /// <param name="value">The associated value if found, otherwise the default value.</param>
    /// <returns>True if a value is found, otherwise false.</returns>
    public bool TryGetValue(T1 key, out T2 value)
    {
        // Set before the search, so a false result still yields the fallback object.
        value = DefaultValue;
        if (_list != null && _list.Count > 0)
        {
            foreach (var pair in _list)
            {
                // Linear scan where the first match wins.
                if (pair.Key.Equals(key))
                {
                    value = pair.Value;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Gets the value associated with the specified key.
    /// </summary>
    /// <param name="key">The key to look for.</param>
    /// <returns>The associated value if found, otherwise the default value.</returns>
    public T2 GetValue(T1 key)
    {
        // A missing key and a key mapped to DefaultValue look the same here.
        if (_list != null && _list.Count > 0)
        {
            foreach (var pair in _list)
            {
                if (pair.Key.Equals(key))
                {
                    return pair.Value;
                }
            }
        }

        return DefaultValue;
    }

    /// <summary>
    /// Sets the value for a specific key.
    /// </summary>
    /// <param name="key">The key to search for.</param>
    /// <param name="value">The value to set.</param>
    public void SetValue(T1 key, T2 value)
    {
        // Updates an existing key only. Unknown keys are ignored without adding a pair.
        if (_list != null && _list.Count > 0)
        {
            foreach (var pair in _list)
            {
                if (pair.Key.Equals(key))
                {
                    // Pairs are classes, so this changes the stored entry.
                    pair.Value = value;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Gets the key associated with a specific value.
    /// </summary>
    /// <param name="value">The value to search for.</param>
    /// <returns>The associated key or default if not found.</returns>
    public T1 GetKeyByValue(T2 value)
    {
        // First key holding this object wins when several keys share it.
        if (_list != null && _list.Count > 0)
        {
            foreach (var pair in _list)
            {
                if (pair.Value == value)
                {
                    return pair.Key;
                }
            }
        }
        // default(T1) may equal a real key, so a miss is ambiguous.
        return default(T1);
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>An enumerator for the collection.</returns>
    public IEnumerator GetEnumerator()
    {
        // Items come out as object and must be cast to EnumObjectPair.
        return _list.GetEnumerator();
    }
}
