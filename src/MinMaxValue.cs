/*
 * Pairs a key with a MinMaxPair range. Min and Max read straight through to the stored pair, so
 * changes made through the MinMaxPair property show up here at once.
 */
using System;
using UnityEngine;

[Serializable]
public class MinMaxValue<T1,T2> where T1 : IComparable where T2 : IComparable
{
    [SerializeField] T1 _key;
    [SerializeField] MinMaxPair<T2> _minMaxPair;

    public T1 Key { get { return _key; } }
    public T2 Min { get { return _minMaxPair.Min; } }
    public T2 Max { get { return _minMaxPair.Max; } }
    public MinMaxPair<T2> MinMaxPair { get { return _minMaxPair; } }

    public MinMaxValue(T1 key, MinMaxPair<T2> minMaxPair)
    {
        _key = key;
        _minMaxPair = minMaxPair;
    }
}
