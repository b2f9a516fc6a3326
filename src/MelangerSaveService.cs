/*
 * Saves and restores a Melanger item: the machine fills the save data after the base creates it,
 * and on load it receives the data before base initialization runs.
 */
using UnityEngine;

public class MelangerSaveService : ItemAdditionalSaveService<MelangerSaveData>
{
    [ServiceLocatorComponent]
    private Melanger _machine;

    protected override MelangerSaveData CreateNewData(ItemSaveData data)
    {
        MelangerSaveData update = base.CreateNewData(data);

        update = _machine.CollectData(update);

        return update;
    }

    public override void Initialize(ItemSaveData save)
    {
        _machine.Initialize(save as MelangerSaveData);
        base.Initialize(save);
    }
}
