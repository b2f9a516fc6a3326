/*
 * Saves a press's shape layout, chocolate shape, count of made chocolates and working flag. The
 * machine fills new data, and loaded data reaches it before base initialization, as null if the
 * save is of another type.
 */
using System;
using UnityEngine;

[Serializable]
public class PressSaveData : ItemSaveData
{
    [SerializeReference] public ShapeLayoutSaveInfo LayoutSaveInfo;

    public BaseShape ChocolateShape;
    public int MadeChocolates;
    
    public bool IsWorking;
}

public class PressSaveService : ItemAdditionalSaveService<PressSaveData>
{
    [ServiceLocatorComponent]
    private Press _machine;

    protected override PressSaveData CreateNewData(ItemSaveData data)
    {
        PressSaveData update = base.CreateNewData(data);

        update = _machine.CollectData(update);

        return update;
    }

    public override void Initialize(ItemSaveData save)
    {
        _machine.Initialize(save as PressSaveData);
        base.Initialize(save);
    }
}
