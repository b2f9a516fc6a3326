/*
 * Serializable pairing of an enum key with a Unity object reference, kept in serialized private
 * fields and exposed through read-write properties.
 */
using System;
using UnityEngine;

[Serializable]
public class EnumObjectPair<T1, T2> where T1 : Enum where T2 : UnityEngine.Object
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
    
    public EnumObjectPair(T1 key, T2 value)
    {
        _key = key;
        _value = value;
    }
    
    
}
