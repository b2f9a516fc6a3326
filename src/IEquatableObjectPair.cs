/*
 * Serializable pair whose key must be IEquatable<Vector3>, which Vector3 itself satisfies, mapped
 * to a Unity object reference; both are editable through properties.
 */
using System;
using UnityEngine;

[Serializable]
public class IEquatableObjectPair<T1, T2> where T1 : IEquatable<Vector3> where T2 : UnityEngine.Object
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

    public IEquatableObjectPair(T1 key, T2 value)
    {
        _key = key;
        _value = value;
    }
}
