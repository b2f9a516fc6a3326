/*
 * Puts coal fuel into the scene's furnace from a debug button generated for AddFuel. The furnace
 * is found by searching the machines manager's list and is then kept in _furnace for later calls.
 */
using UnityEngine;


public class FillFuelVisualDebugger : VisualDebugger
{
    [SerializeField] IngredientFuel _fuel;

    MachinesManager _machineManager;
    Furnace _furnace;

    public override void CustomStart()
    {
        base.CustomStart();

        AddButtonForMethod(this, nameof(AddFuel));
    }

    public void AddFuel(int count)
    {
        // The lookup runs only while no furnace is cached. If the list holds no furnace, the call
        // logs a message and returns without adding fuel.
        if (_furnace == null)
        {
            SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _machineManager, callInitInterfaces: false, searchRecursively: true);
            MachineData furnaceData = _machineManager.Machines.Find(item => item.Machine is Furnace);
            if (furnaceData == null)
            {
                Debug.Log("Furnace Data not found");
                return;
            }
            _furnace = furnaceData.Machine as Furnace;
        }

        IngredientFuel fuel = _fuel;
        fuel.SetFuelParameters(FuelType.Coal, count, 20);
        _furnace.UseIngredientOnMachine(fuel);
    }
}
