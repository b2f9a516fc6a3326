/*
 * Serializable link between one controller, a gauge and a machine, holding a per-valve maximum and
 * a runtime power amount.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class Valve
{
    /// <summary>
    /// The inspector limits this to 0–2. PowerDistributor passes it as the gauge maximum.
    /// </summary>
    [SerializeField]
    [Range(0f, 2f)]
    private float _maxPower;
    [SerializeField]
    private MachineElementController _controller;
    [SerializeField]
    private BarometerController _barometer;
    [SerializeField] 
    private Machine _machine;
    
    /// <summary>
    /// Reads the controller's current value, or 0 when no controller is assigned.
    /// </summary>
    public float Percentage => _controller != null ? _controller.Value : 0;
    /// <summary>
    /// Not serialized; PowerDistributor sets it at runtime for the matching machine.
    /// </summary>
    public float PowerAmount { get; set; }
    public float MaxPower => _maxPower;
    public Machine Machine => _machine;
    public MachineElementController Controller => _controller;
    public BarometerController Barometer => _barometer;
}
