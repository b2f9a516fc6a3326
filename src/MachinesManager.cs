/*
 * Keeps a cached list of MachineData, one per Machine in the scene that has a service locator,
 * each paired with its ItemDataContainer. The cache is built in CustomStart and rebuilt on demand
 * by Refresh. Each query also rebuilds it lazily when it is empty or not yet built, so a scene
 * with no machines triggers a fresh scan on every query.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MachinesManager : MonoBehaviour, IServiceLocatorComponent, IStartable
{
    private List<MachineData> _machines = new();
    private bool _initialized;

    public List<MachineData> Machines => _machines;

    #region IServiceLocatorComponent implementation

    public ServiceLocator MyServiceLocator { get; set; }

    #endregion
    
    #region IStartable implementation

    public void CustomStart()
    {
        Initialize();
    }
    #endregion
    
    private void Initialize(bool force = false)
    {
        if (!force && _initialized && _machines?.Count > 0)
            return;

        FindAllMachines();
        _initialized = true;
    }

    public void Refresh()
    {
        Initialize(true);
    }
    

    public bool TryGetAllMachines(out List<MachineData> machines)
    {
        machines = null;
        
        if (!_initialized || _machines == null || _machines.Count <= 0)
        {
            Initialize();
        }

        if (_machines == null || _machines.Count <= 0 ) return false;

        // Hands out the cached list itself, the same one Machines returns, so changes made by the
        // caller alter the cache.
        machines = _machines;
        
        return machines is { Count: > 0 };
    }
    
    private void FindAllMachines()
    {
        List<Machine> machines = FindObjectsByType<Machine>(FindObjectsSortMode.None).ToList();

        if (_machines is not null && _machines.Count > 0)
        {
            _machines.Clear();
        }

        // Machines without a service locator are left out, since their ItemDataContainer is looked
        // up through it.
        foreach (Machine baseMachine in machines.Where(baseMachine => baseMachine != null).Where(baseMachine => baseMachine.MyServiceLocator != null))
        {
            baseMachine.MyServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, true, true);
            MachineData machine = new(baseMachine, itemDataContainer);
            _machines.Add(machine);
        }
    }

    public MachineData GetMachineDataByType<T>() where T : Machine
    {
        if (!_initialized || _machines == null || _machines.Count <= 0)
        {
            Initialize();
        }

        if (_machines == null || _machines.Count <= 0 ) return null;
        
        // Matches with is T, so a subclass of T also matches; with several matches, the first in
        // scan order is returned.
        return _machines.FirstOrDefault(machine => machine.Machine is T);
    }

    public bool TryGetMachinesByUnlockType(UnlockType unlockType, out List<Machine> machines)
    {
        machines = new();

        if (!_initialized || _machines == null || _machines.Count <= 0)
        {
            Initialize();
        }

        if (_machines == null || _machines.Count <= 0 ) return false;
        
        foreach (MachineData machineData in _machines)
        {
            // A machine is kept if any of its unlockables has this type; one with no unlockables
            // passes All and is skipped.
            if (machineData.Machine.Unlockables.All(unlockable => unlockable.UnlockType != unlockType)) 
                continue;
            
            machines.Add(machineData.Machine);
        }
        
        return machines is { Count: > 0 };
    }
}
