/*
 * Groups an enum key, a Unity object and a third state value in serialized private fields, each
 * exposed through a plain read-write property.
 */
using System;
using UnityEngine;

[Serializable]
public class EnumObjectState<T1, T2, T3> where T1 : Enum where T2 : UnityEngine.Object where T3 : IComparable<bool>
{
    [SerializeField] private T1 _key;
    [SerializeField] private T2 _value;
    /// <summary>
    /// T3 only has to be comparable with a bool; nothing in this class compares it.
    /// </summary>
    [SerializeField] private T3 _state;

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

    public T3 State
    {
        get => _state;
        set => _state = value;
    }

    public EnumObjectState(T1 key, T2 value, T3 state)
    {
        _key = key;
        _value = value;
        _state = state;
    }
}
