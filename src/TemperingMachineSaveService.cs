/*
 * Persists a tempering machine's progress and working flag: the service has the machine write into
 * freshly created data and gives it the loaded data before the base initializes.
 */
using System;
using UnityEngine;

[Serializable]
public class TemperingMachineSaveData : ItemSaveData
{
    public float Progress;
    
    public bool IsWorking;
}

public class TemperingMachineSaveService : ItemAdditionalSaveService<TemperingMachineSaveData>
{
    [ServiceLocatorComponent]
    private TemperingMachine _machine;

    protected override TemperingMachineSaveData CreateNewData(ItemSaveData data)
    {
        TemperingMachineSaveData update = base.CreateNewData(data);

        update = _machine.CollectData(update);

        return update;
    }

    public override void Initialize(ItemSaveData save)
    {
        _machine.Initialize(save as TemperingMachineSaveData);
        base.Initialize(save);
    }
}
