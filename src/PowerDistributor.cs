/*
 * Machine that owns valves, each linking a controller, a gauge and a powered machine. In
 * CustomAwake it registers itself with the power manager and subscribes to every valve
 * controller's value changes. Each change refreshes every per-valve gauge and the main gauge,
 * which reads the manager's current and maximum power. TryGetControllerInfo names the machine a
 * given controller drives.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PowerDistributor : Machine
{
    [SerializeField]
    private List<Valve> _valves = new();
    [SerializeField]
    private BarometerController _barometerController;

    public List<Valve> Valves => _valves;

    public override void CustomAwake()
    {
        base.CustomAwake();

        if (_powerManager != null) _powerManager.RegisterPowerDistributor(this);
        
        if ( _valves.Count == 0 ) return;

        foreach (Valve valve in _valves)
        {
            if (valve.Controller != null)
            {
                // The listeners are added once here. Valves without a controller never trigger a
                // gauge refresh.
                valve.Controller.OnChangeValue.AddListener(UpdatePower);
            }
        }
    }

    /// <summary>
    /// Only the first valve bound to the machine is updated, and an unknown machine is ignored.
    /// Gauges are not refreshed here; they change on the next UpdatePower call.
    /// </summary>
    public void SetPowerUsageForMachine(Machine machine, float powerAmount)
    {
        if (machine == null) return;
        
        if (_valves.Count == 0) return;
            
        Valve valve = _valves.FirstOrDefault(valve => valve.Machine == machine);
        
        if (valve == null) return;

        valve.PowerAmount = powerAmount;
    }

    public void UpdatePower()
    {
        UpdateAllBarometers();
    }

    private void UpdateAllBarometers()
    {
        UpdateMachineBarometers();
        UpdateMainBarometer();
    }

    private void UpdateMachineBarometers()
    {
        foreach ( Valve valve in _valves )
        {
            if (valve.Barometer == null) continue;

            // Each gauge shows the valve's stored power against that valve's own maximum.
            valve.Barometer.SetValue(valve.PowerAmount, valve.MaxPower);
        }
    }

    private void UpdateMainBarometer()
    {
        _barometerController.SetValue(_powerManager.CurrentPowerAmount, _powerManager.MaxPowerAmount);
    }

    private void DistributePower()
    {
        if (_valves == null || _valves.Count <= 0) return;
        if (_valves.All(valve => valve.Machine.IsWorking == false)) return;
        
        foreach (Valve valve in _valves.Where(valve => valve.Machine.IsWorking.Value))
        {
            valve.Machine.TryToTurnOn();
        }
    }

    public override bool TryGetControllerInfo(MachineElementController controller, out string controllerInfo)
    {
        controllerInfo = string.Empty;

        if (_valves.Count == 0) return false;
        // Returns false when no valve uses this controller. It also returns false when the valve's
        // machine is missing or its name is empty, because the result is true only when the name
        // is not empty.
        if (_valves.All(valve => valve.Controller != controller)) return false;
        
        var valve = _valves.First(valve => valve.Controller ==  controller);
        
        controllerInfo = valve.Machine != null ? valve.Machine.Name : string.Empty;
        return controllerInfo != string.Empty;
    }
}
