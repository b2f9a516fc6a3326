/*
 * Tracks available power and wakes idle machines: UpdatePower clamps generated power to the new
 * maximum, notifies the registered distributor and, if any power remains, tries to turn on each
 * idle machine whose main controller value is at least 0.02. Calls that depend on the distributor
 * do nothing until one is registered.
 */
using System;
using System.Linq;
using UnityEngine;

public class PowerManager : MonoBehaviour, IServiceLocatorComponent, IUpdateable
{
    [ServiceLocatorComponent(true)] private MachinesManager _machinesManager;
    [field: SerializeField] public float MaxPowerAmount { get; private set; } = 2f;
    [SerializeField] private int _consumptionRate = 1;
    private PowerDistributor _powerDistributor;

    public float CurrentPowerAmount { get; private set; }
    public int ConsumptionRate => _consumptionRate;
    /// <summary>
    /// True for any positive amount, however small.
    /// </summary>
    public bool IsPowerAvailable => CurrentPowerAmount > 0;
    public ServiceLocator MyServiceLocator { get; set; }
    public bool Enabled { get; }
    
    public void CustomUpdate()
    {
        
    }

    public void RegisterPowerDistributor(PowerDistributor powerDistributor)
    {
        if (powerDistributor == null) return;
        // Only the first non-null distributor is kept; later registrations are ignored.
        if (_powerDistributor != null) return;
        _powerDistributor = powerDistributor;
    }

    public void SetPowerUsageForMachine(Machine machine, float powerAmount)
    {
        if (machine == null) return;
        if (powerAmount < 0) return;
        if (_powerDistributor == null) return;
        
        _powerDistributor.SetPowerUsageForMachine(machine, powerAmount);
    }

    public void UpdatePower(float generatedPower, float maxPowerGeneration)
    {
        MaxPowerAmount = maxPowerGeneration;
        if (generatedPower > 0)
        {
            // E.g. generated 3 with max 2 gives 2; a maxPowerGeneration below 0 would make
            // Math.Clamp throw.
            CurrentPowerAmount = Math.Clamp(generatedPower, 0, MaxPowerAmount);
        }
        else
        {
            CurrentPowerAmount = 0;
        }

        // Without a distributor, no machines are turned on either.
        if (_powerDistributor == null) return;
        
        _powerDistributor.UpdatePower();
        
        if (CurrentPowerAmount <= 0) return;
        TryToTurnOnMachines();
    }

    private void TryToTurnOnMachines()
    {
        if (_machinesManager == null) return;
        
        var machines = _machinesManager.Machines;
        if(machines == null || machines.Count <= 0) return;
        
        // if none can work return
        if(_machinesManager.Machines.All(machine => machine.Machine.MainController == null)) return;
        // if none have reached the minimum oil amount
        if(_machinesManager.Machines.All(machine =>
           machine.Machine.MainController?.Value.Value < 0.02f)) return;
        
        // A machine with no controller makes the lifted comparison above false, so it alone blocks
        // that early return; the loop then skips it.
        var machinesToCheck = _machinesManager.Machines.Select(machineData => machineData.Machine);
        foreach (var machine in machinesToCheck)
        {
            // turn on
            if(machine.IsWorking) continue;
            if(machine.MainController == null) continue;
            // Uses the same 0.02 threshold as the early check.
            if (machine.MainController.Value.Value >= 0.02f)
            {
                machine.TryToTurnOn();
            }
        }
    }
}
