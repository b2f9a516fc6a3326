/*
 * Holds a value and, on each assignment, calls OnValueChange with the new value and its change
 * from the old one, found by run-time dynamic subtraction.
 */
using System;
using UnityEngine;

[Serializable]
public class ObservedVariable<T>
{
    [SerializeField]
    private T _value;

    public T Value
    {
        get => _value;
        set
        {
            dynamic beforeValue = _value;
            _value = value;
            try
            {
                dynamic currentValue = value;
                // Going from 3 to 5 gives 2. Types without a minus operator throw here, and the
                // catch passes default instead.
                T difference = currentValue - beforeValue;
                OnValueChange?.Invoke(value, difference);
            }
            catch
            {
                OnValueChange?.Invoke(value, default);
            }
        }
    }

    public Action<T, T> OnValueChange;

    public ObservedVariable() => Value = default;
    public ObservedVariable(T value) => Value = value;

    public static implicit operator T(ObservedVariable<T> v) => v.Value;
}
