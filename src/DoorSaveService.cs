/// <summary>
/// Saves and restores door state through the door info component, which gets its record on load
/// before the base initialization.
/// </summary>
public class DoorSaveService : ItemAdditionalSaveService<DoorSaveData>
{
    [ServiceLocatorComponent(true)]
    private DoorInfo _doorInfo;
    
    protected override DoorSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        // The result is not reassigned, so CollectData must write into this same instance.
        _doorInfo.CollectData(info);
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _doorInfo.Initialize(save as DoorSaveData);
        
        base.Initialize(save);
    }
}
