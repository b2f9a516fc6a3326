/*
 * Shows a temperature as text and as a mercury level. SetTemperature stores the value, formats the
 * text, and maps the temperature linearly onto the mercury visualization's integer Amount. Reset
 * runs in Awake: it shows a placeholder text and sets the mercury to the level of the stored
 * value's Min.
 */
using TMPro;
using UnityEngine;

public class Thermometer : MachinePart
{
    [SerializeField]
    private TMP_Text _temperatureText;

    [SerializeField]
    private UnlockType _thermometerType = UnlockType.HeaterAnalogThermometer;

    public ReferenceValue<float> CurrentTemperature => _currentTemperature;

    [SerializeField]
    [Range(60, 100)]
    private float _maxTemperature = 100;
    private float _contentMaxValue = 100;
    private float _minTemperature = 20;
    private ReferenceValue<float> _currentTemperature = new(20, true, 20, 200);
    [SerializeField]
    private MercuryVisualization _mercuryVisualization;
    private float _contentMinValue;

    public UnlockType ThermometerType => _thermometerType;

    private void Awake()
    {
        Reset();
    }

    public void SetTemperature(float temperature)
    {
        _currentTemperature.Value = temperature;

        if(_temperatureText != null)
        {
            _temperatureText.text = TextFormater.FormatTemperature(_currentTemperature, true);
        }

        UpdateVisualization(TranslateToContentValue(_currentTemperature));
    }

    /// <summary>
    /// Shifts the content range by how far minTemperature lies above _minTemperature, measured in
    /// whole-range units; called with _minTemperature, it returns the range unchanged, e.g. (0,
    /// 100).
    /// </summary>
    private (float startRange, float endRange) TranslateToContentValuesRange(float minTemperature, float maxTemperature)
    {
        float startRange = _contentMinValue;
        float endRange = _contentMaxValue;

        float rangesDifference = endRange - startRange;
        float temperaturesDifference = (maxTemperature - minTemperature);

        float scaleDifference = (minTemperature - _minTemperature) / temperaturesDifference;

        float valuesDifference = rangesDifference * scaleDifference;

        return (startRange + valuesDifference, endRange + valuesDifference);
    }

    /// <summary>
    /// Linear map of _minTemperature.._maxTemperature onto the content range; e.g. with 20..100 and
    /// 0..100, 60 °C gives (60 − 20) / 80 × 100 = 50.
    /// </summary>
    private float TranslateToContentValue(float temperature)
    {
        (float startValue, float endValue) = TranslateToContentValuesRange(_minTemperature, _maxTemperature);
        float rangeDifference = endValue - startValue;
        float temperaturesDifference = (_maxTemperature - _minTemperature);

        float scaleDifference = (temperature - _minTemperature) / temperaturesDifference;

        return startValue + rangeDifference * scaleDifference;
    }

    private void UpdateVisualization(float value)
    {
        if(_mercuryVisualization == null) return;
        if(_mercuryVisualization.Amount == null) return;

        // The cast truncates, so 49.9 becomes 49.
        _mercuryVisualization.Amount.Value = (int)value;
    }

    public void Initialize(float temperature)
    {
        _currentTemperature.Value = temperature;
        SetTemperature(_currentTemperature.Value);
    }

    public void Reset()
    {
        if(_temperatureText != null)
        {
            _temperatureText.text = "--- °C";
        }

        // Uses the reference value's Min rather than the current temperature, so the mercury sits
        // at its lowest level while the text shows the placeholder.
        UpdateVisualization(TranslateToContentValue(_currentTemperature.Min));
    }
}
