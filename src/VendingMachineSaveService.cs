/*
 * Saves how many chocolates a vending machine sold and whether it works. The machine writes into
 * new save data and receives loaded data, null if it is of another type, before base
 * initialization.
 */
using System;
using UnityEngine;

[Serializable]
public class VendingMachineSaveData : ItemSaveData
{
    public int SoldChocolates;
    
    public bool IsWorking;
}

public class VendingMachineSaveService : ItemAdditionalSaveService<VendingMachineSaveData>
{
    [ServiceLocatorComponent]
    private ChocolateVendingMachine _machine;

    protected override VendingMachineSaveData CreateNewData(ItemSaveData data)
    {
        VendingMachineSaveData update = base.CreateNewData(data);

        update = _machine.CollectData(update);

        return update;
    }

    public override void Initialize(ItemSaveData save)
    {
        _machine.Initialize(save as VendingMachineSaveData);
        base.Initialize(save);
    }
}
