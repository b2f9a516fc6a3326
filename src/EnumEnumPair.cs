/*
 * Serializable pair of two enum values, stored in private serialized fields so Unity can edit
 * them, with read-write properties for code.
 */
using System;
using UnityEngine;

[Serializable]
public class EnumEnumPair<T1, T2> where T1 : Enum where T2 : Enum
{
    [SerializeField] private T1 _key;
    [SerializeField] private T2 _value;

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

    public EnumEnumPair(T1 key, T2 value)
    {
        _key = key;
        _value = value;
    }
}
