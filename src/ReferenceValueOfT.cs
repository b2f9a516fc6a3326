/*
 * Holds a comparable value that code can share by reference. Setting Value optionally limits it to
 * Min..Max, then raises events only if the stored value actually changed: the new value, the old
 * and new pair for a rise or a fall, and a signal when the result equals a bound. The object-typed
 * overrides let code that knows only the non-generic base read and write it, and SetValue raises
 * the same events.
 */
using System;
using UnityEngine;

/// <summary>
/// A value shared by reference, optionally clamped to [Min, Max], that tells its subscribers
/// when it changes, rises, falls or reaches a bound.
/// </summary>
[Serializable]
public class ReferenceValue<T> : ReferenceValue where T : IComparable<T>
{
    [SerializeField] private T _value;
    [SerializeField] private T _min;
    [SerializeField] private T _max;

    public event Action<T> OnValueChanged;
    public event Action<T, T> OnValueIncreased;
    public event Action<T, T> OnValueDecreased;
    public event Action OnMaxValueReached;
    public event Action OnMinValueReached;

    public ReferenceValue() { }

    public ReferenceValue(T value, bool isLimited = false, T min = default, T max = default)
    {
        // The bounds are set before Value, so the first value is already limited.
        _isClamped = isLimited;
        _min = min;
        _max = max;
        Value = value;
    }

    public ReferenceValue(ReferenceValue<T> referenceValue)
    {
        if (referenceValue == null)
            return;
        _isClamped = referenceValue.IsClamped;
        _min = referenceValue.Min;
        _max = referenceValue.Max;
        // Copied straight into the field, not through Value, so no limiting is reapplied and no
        // events run; the copy starts with no subscribers.
        _value = referenceValue.Value;
    }

    public T Value
    {
        get => _value;
        set
        {
            T oldValue = _value;
            _value = _isClamped ? Limit(value) : value;
            // Compares the stored result, not the input. For example, with Max 10 and a value
            // already at 10, setting 15 limits to 10, the change is 0 and no event fires.
            int change = Compare(_value, oldValue);
            if (change == 0)
                return;
            OnValueChanged?.Invoke(_value);
            if (change > 0)
                OnValueIncreased?.Invoke(oldValue, _value);
            else
                OnValueDecreased?.Invoke(oldValue, _value);
            // The bound checks run even when the value is not limited, against whatever Min and
            // Max hold; if Min equals Max, both events fire.
            if (Compare(_value, _max) == 0)
                OnMaxValueReached?.Invoke();
            if (Compare(_value, _min) == 0)
                OnMinValueReached?.Invoke();
        }
    }

    public T Min
    {
        get => _min;
        // Setting a bound alone does not re-limit the current value; Clamp does.
        set => _min = value;
    }

    public T Max
    {
        get => _max;
        set => _max = value;
    }

    public ReferenceValue<T> Clone() => new ReferenceValue<T>(this);

    /// <summary>
    /// Sets the bounds and whether they hold, then applies them to the current value.
    /// </summary>
    public void Clamp(T min, T max, bool isClamped)
    {
        _min = min;
        _max = max;
        _isClamped = isClamped;
        // Reassigning the current value passes it through Limit under the new bounds and raises
        // events if that moves it.
        Value = _value;
    }

    /// <summary>
    /// Drops every subscriber of every event.
    /// </summary>
    public void ClearAllActions()
    {
        OnValueChanged = null;
        OnValueIncreased = null;
        OnValueDecreased = null;
        OnMaxValueReached = null;
        OnMinValueReached = null;
    }

    public static implicit operator T(ReferenceValue<T> referenceValue) => referenceValue.Value;

    public override object GetValue() => _value;
    public override object GetMin() => _min;
    public override object GetMax() => _max;
    public override void SetValue(object value) => Value = (T)value;
    public override void SetMin(object value) => _min = (T)value;
    public override void SetMax(object value) => _max = (T)value;

    public override bool IsOnValueChangedSubscribedTo => OnValueChanged != null;
    public override bool IsOnMinValueReachedSubscribedTo => OnMinValueReached != null;
    public override bool IsOnMaxValueReachedSubscribedTo => OnMaxValueReached != null;
    public override bool IsOnValueDecreasedSubscribedTo => OnValueDecreased != null;
    public override bool IsOnValueIncreasedSubscribedTo => OnValueIncreased != null;

    private T Limit(T value) => Compare(value, _min) < 0 ? _min : Compare(value, _max) > 0 ? _max : value;

    /// <summary>
    /// Null sorts below any non-null value and equals null; a non-null value is compared with
    /// CompareTo.
    /// </summary>
    private static int Compare(T a, T b) => a == null ? (b == null ? 0 : -1) : a.CompareTo(b);
}
