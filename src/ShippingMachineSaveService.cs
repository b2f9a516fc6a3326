/*
 * Records whether a delivery machine is shipping and the list of shipped products; the machine
 * fills new save data after the base creates it and takes loaded data ahead of base
 * initialization.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShippingMachineSaveData : ItemSaveData
{
    public bool Shipping;
    public List<string> ShippedProducts = new();
}

public class ShippingMachineSaveService : ItemAdditionalSaveService<ShippingMachineSaveData>
{
    [ServiceLocatorComponent]
    private DeliveryMachine _machine;

    protected override ShippingMachineSaveData CreateNewData(ItemSaveData data)
    {
        ShippingMachineSaveData update = base.CreateNewData(data);

        update = _machine.CollectData(update);

        return update;
    }

    public override void Initialize(ItemSaveData save)
    {
        _machine.Initialize(save as ShippingMachineSaveData);
        base.Initialize(save);
    }
}
