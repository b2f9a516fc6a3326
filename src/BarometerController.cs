/*
 * Shows a value on a gauge as text and needle angle: SetValue formats the text, works out a target
 * z rotation, and restarts a coroutine that eases the indicator toward it.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class BarometerController : MonoBehaviour
{
    [SerializeField] private Transform _indicator;
    [SerializeField] private TextMeshPro _valueText;
    [SerializeField] private bool _reverseIndicator;
    [SerializeField] private bool _hasLimitedRange;
    [SerializeField] private float _minRange;
    [SerializeField] private float _maxRange;
    [SerializeField] private DecimalPlaces _decimalPlaces;
    [SerializeField] private bool _showCustomOffValue;
    [SerializeField] private I2.Loc.LocalizedString _offValue;

    [SerializeField] private float _maxValue = 10f;
    [SerializeField] private float _indicatorUpdateSpeed = 2f;
    [SerializeField] private float _minValueToShowOff = 0.1f;

    private Coroutine _updateIndicatorCoroutine;

    /// <summary>
    /// Parses the shown text, so it holds only while that text is a number rather than the off
    /// label.
    /// </summary>
    public float GetValue => float.Parse(_valueText.text);
    
    public void SetValue(float value, float maxValue = 0)
    {
        // A maxValue of zero or less falls back to the serialized _maxValue.
        var localMaxValue = maxValue > 0 ? maxValue : _maxValue;
        var currentPercentage = Utilities.GetPercentageOf(value, localMaxValue);
        var valueToDisplay = Utilities.GetValueFromPercentage(currentPercentage, localMaxValue);

        // With the off option set, values below _minValueToShowOff (0.1 by default) show the
        // localized off text instead.
        if (_showCustomOffValue && valueToDisplay < _minValueToShowOff)
        {
            _valueText.text = _offValue;
        }
        else
        {
            // Unlisted DecimalPlaces values give an empty format, the default float formatting.
            var formatLetter = _decimalPlaces switch
            {
                DecimalPlaces.Zero => "F0",
                DecimalPlaces.One => "F1",
                DecimalPlaces.Two => "F2",
                _ => "",
            };
            _valueText.text = valueToDisplay.ToString(formatLetter);
        }

        float newRotation;
        if (_hasLimitedRange)
        {
            // The angle starts at -_minRange and goes further negative by the percentage's share
            // of the range span.
            newRotation = -_minRange - Utilities.GetValueFromPercentage(currentPercentage, _maxRange - _minRange);
        }
        else
        {
            // Without a range limit the needle spans up to 180 degrees, scaled by the percentage.
            newRotation = 180 * -Utilities.GetValueFromPercentage(currentPercentage, 1);
        }

        newRotation = _reverseIndicator ? newRotation * -1 : newRotation;
        
        if(_updateIndicatorCoroutine != null) StopCoroutine(_updateIndicatorCoroutine);
        // An inactive object cannot run coroutines, so the text updates but the needle waits for a
        // later call.
        if(!isActiveAndEnabled) return;
        _updateIndicatorCoroutine = StartCoroutine(UpdateIndicator(newRotation));
    }

    private IEnumerator UpdateIndicator(float newValue)
    {
        var defaultRotation = _indicator.localEulerAngles;
        var targetRotation = Quaternion.Euler(defaultRotation.x, defaultRotation.y, newValue); 

        // Lerp with speed times deltaTime eases in; the loop stops within 0.1 degrees and the next
        // line snaps to the exact angle.
        while (Quaternion.Angle(_indicator.localRotation, targetRotation) > 0.1f)
        {
            _indicator.localRotation = Quaternion.Lerp(_indicator.localRotation, targetRotation, _indicatorUpdateSpeed * Time.deltaTime);
            yield return null;  
        }

        _indicator.localRotation = Quaternion.Euler(defaultRotation.x, defaultRotation.y, newValue);
        _updateIndicatorCoroutine = null;
    }
}
