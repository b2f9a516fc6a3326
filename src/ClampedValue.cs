global using NobleConnection.ClampedValues;
using System;
using UnityEngine;

namespace NobleConnection.ClampedValues
{
    /// <summary>
    /// A float kept between MinValue and MaxValue. Listeners hear each change (old, new value) and
    /// each arrival at a bound. Shared by reference: += and -= change this instance, so listeners
    /// stay subscribed.
    /// </summary>
    [Serializable]
    public class ClampedValue
    {
        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue;
        [SerializeField] private float _value;

        /// <summary>
        /// Old value, new value.
        /// </summary>
        [NonSerialized] public Action<float, float> OnValueChanged;
        [NonSerialized] public Action OnReachedMinValue;
        [NonSerialized] public Action OnReachedMaxValue;

        /// <summary>
        /// Bounds given the wrong way round are swapped; the value starts clamped into them.
        /// </summary>
        public ClampedValue(float minValue, float maxValue, float value = 0f)
        {
            _minValue = Math.Min(minValue, maxValue);
            _maxValue = Math.Max(minValue, maxValue);
            _value = Mathf.Clamp(value, _minValue, _maxValue);
        }

        public float MinValue => _minValue;
        public float MaxValue => _maxValue;

        /// <summary>
        /// Setting a value outside the bounds stores the bound. Nothing is told when the stored
        /// value does not change.
        /// </summary>
        public float Value
        {
            get => _value;
            set
            {
                float oldValue = _value;
                _value = Mathf.Clamp(value, _minValue, _maxValue);
                if (_value == oldValue)
                    return;
                OnValueChanged?.Invoke(oldValue, _value);
                if (_value == _maxValue)
                    OnReachedMaxValue?.Invoke();
                if (_value == _minValue)
                    OnReachedMinValue?.Invoke();
            }
        }

        /// <summary>
        /// New bounds (swapped when given the wrong way round); the value is clamped into them and
        /// listeners hear when that moves it.
        /// </summary>
        public void SetMinMax(float minValue, float maxValue)
        {
            _minValue = Math.Min(minValue, maxValue);
            _maxValue = Math.Max(minValue, maxValue);
            Value = _value;
        }

        /// <summary>
        /// The value's place between the bounds, from 0 at MinValue to 1 at MaxValue.
        /// </summary>
        public float NormalizedValue()
        {
            return _maxValue > _minValue ? (_value - _minValue) / (_maxValue - _minValue) : 0f;
        }

        public static implicit operator float(ClampedValue clampedValue) => clampedValue.Value;

        public static ClampedValue operator +(ClampedValue clampedValue, float amount)
        {
            clampedValue.Value += amount;
            return clampedValue;
        }

        public static ClampedValue operator -(ClampedValue clampedValue, float amount)
        {
            clampedValue.Value -= amount;
            return clampedValue;
        }
    }
}
