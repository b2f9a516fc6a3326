/// <summary>
/// Saves and restores a furnace: the furnace fills and returns the new record, and on load receives
/// it (null if another type) before the base initialization runs.
/// </summary>
public class FurnaceSaveService : ItemAdditionalSaveService<FurnaceSaveData>
{
    [ServiceLocatorComponent(true)]
    private Furnace _furnace;
    
    protected override FurnaceSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info = _furnace.CollectData(info);
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _furnace.Initialize(save as FurnaceSaveData);
        
        base.Initialize(save);
    }
}
