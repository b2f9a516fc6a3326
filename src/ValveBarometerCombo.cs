/*
 * Links a valve to a barometer: from Awake on, each change to the valve controller's value sends
 * the current value and its maximum to the barometer. If either reference is missing, no listener
 * is added.
 */
using UnityEngine;
using UnityEngine.Events;

public class ValveBarometerCombo : MonoBehaviour
{
	[SerializeField]
	private Valve _valve;
	[SerializeField]
	private BarometerController _barometer;

	public Valve Valve => _valve;
	public BarometerController Barometer => _barometer;

    private void Awake()
    {
        if(_valve == null || _barometer == null) { return; }
        _valve.Controller.OnChangeValue.AddListener(UpdateBarometer);
    }

    private void UpdateBarometer()
    {
        if(_barometer == null) { return; }
        _barometer.SetValue(_valve.Controller.Value.Value, _valve.Controller.Value.MaxValue);
    }
}
