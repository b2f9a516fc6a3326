/*
 * Extends item save data with a packaging machine's layout and working flag; the service lets the
 * machine fill new data and hands loaded data to the machine before base initialization.
 */
using System;
using UnityEngine;

[Serializable]
public class PackagingMachineSaveData : ItemSaveData
{
    [SerializeReference] public PackagingLayoutSaveInfo LayoutSaveInfo;
    public bool IsWorking;
}

public class PackagingMachineSaveService : ItemAdditionalSaveService<PackagingMachineSaveData>
{
    [ServiceLocatorComponent]
    private PackagingMachine _machine;

    protected override PackagingMachineSaveData CreateNewData(ItemSaveData data)
    {
        PackagingMachineSaveData update = base.CreateNewData(data);

        update = _machine.CollectData(update);

        return update;
    }

    public override void Initialize(ItemSaveData save)
    {
        _machine.Initialize(save as PackagingMachineSaveData);
        base.Initialize(save);
    }
}
