/// <summary>
/// Saves and restores the ash pit: the pit fills and returns the fresh record, and on load it
/// receives its record before the base initialization runs.
/// </summary>
public class AshPitSaveService : ItemAdditionalSaveService<AshPitSaveData>
{
    [ServiceLocatorComponent(true)]
    private FurnaceAshPit _ashPit;
    
    protected override AshPitSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info = _ashPit.CollectData(info);
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _ashPit.Initialize(save as AshPitSaveData);
        
        base.Initialize(save);
    }
}
