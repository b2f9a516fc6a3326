using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a list of key-value pairs where keys are enum types and values are also enum types.
/// </summary>
/// <typeparam name="T1">The enum type for keys.</typeparam>
/// <typeparam name="T2">The enum type for values.</typeparam>
[Serializable]
public class EnumEnumList<T1, T2> : IEnumerable where T1 : Enum where T2 : Enum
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
    private List<EnumEnumPair<T1, T2>> _list = new();

    /// <summary>
    /// Gets the key-value pair at the specified index.
    /// </summary>
    /// <param name="index">The index of the key-value pair to retrieve.</param>
    public EnumEnumPair<T1, T2> this[int index] => _list[index];

    /// <summary>
    /// Gets the count of key-value pairs in the list.
    /// </summary>
    public int Count => _list.Count;

    /// <summary>
    /// Starts with no pairs, so every lookup falls back to defaultValue until keys are added.
    /// </summary>
    public EnumEnumList(T2 defaultValue = default)
    {
        DefaultValue = defaultValue;
    }

    /// <summary>
    /// Makes one pair per key, each set to defaultValue. Repeated keys in the input give repeated
    /// pairs.
    /// </summary>
    public EnumEnumList(List<T1> keys, T2 defaultValue = default)
    {
        DefaultValue = defaultValue;
        foreach (T1 key in keys)
        {
            _list.Add(new EnumEnumPair<T1, T2>(key, defaultValue));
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
        // No check for an existing key. A duplicate is appended, but lookups only ever reach the
        // first matching pair.
        _list.Add(new EnumEnumPair<T1, T2>(key, value));
    }

    /// <summary>
    /// Adds a range of keys with the same value to the list.
    /// </summary>
    /// <param name="keys">The list of keys.</param>
    /// <param name="value">The shared value.</param>
    public void AddRange(List<T1> keys, T2 value)
    {
        foreach (T1 key in keys)
        {
            _list.Add(new EnumEnumPair<T1, T2>(key, value));
        }
    }
    
    /// <summary>
    /// Removes a key-value pair from the list based on the key.
    /// </summary>
    /// <param name="key">The key to remove.</param>
    public void Remove(T1 key)
    {
        // Removes every pair with this key, not just the first. Nothing happens if the key is
        // absent.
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
        // Set before the search, so a false result still leaves a usable fallback value.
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
        // A missing key and a key stored with DefaultValue give the same result here. Use
        // TryGetValue to tell them apart.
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
        // Only updates a key that already exists. A missing key is ignored and no pair is added.
        if (_list != null && _list.Count > 0)
        {
            foreach (var pair in _list)
            {
                if (pair.Key.Equals(key))
                {
                    // Pairs are classes, so assigning through the loop variable changes the stored
                    // entry.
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
        // Returns the first key holding this value, even when several keys share it.
        if (_list != null && _list.Count > 0)
        {
            foreach (var pair in _list)
            {
                if (pair.Value.Equals(value))
                {
                    return pair.Key;
                }
            }
        }
        // default(T1) can also be a real key, so a miss cannot be told apart from a match on that
        // key.
        return default(T1);
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>An enumerator for the collection.</returns>
    public IEnumerator GetEnumerator()
    {
        // Non-generic enumerator, so items arrive as object and must be cast to EnumEnumPair.
        return _list.GetEnumerator();
    }
}
