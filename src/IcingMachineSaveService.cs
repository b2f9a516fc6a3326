/// <summary>
/// Saves and restores an icing machine: the machine fills and returns the new record, and on load
/// gets its record (null if another type) before the base initialization.
/// </summary>
public class IcingMachineSaveService : ItemAdditionalSaveService<IcingMachineSaveData>
{
    [ServiceLocatorComponent(true)]
    private IcingMachine _machine;
    
    protected override IcingMachineSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info = _machine.CollectData(info);
        return info;
    }

    public override void Initialize(ItemSaveData save)
    {
        _machine.Initialize(save as IcingMachineSaveData);

        base.Initialize(save);
    }
}
