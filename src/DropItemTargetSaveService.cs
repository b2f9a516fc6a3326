/// <summary>
/// Saves and restores a drop target's attached items: the target fills and returns the new record,
/// and on load receives it before the base initialization runs.
/// </summary>
public class DropItemTargetSaveService : ItemAdditionalSaveService<DropItemTargetSaveData>
{
    [ServiceLocatorComponent(true)]
    private DropItemTarget _dropItemTarget;
    
    protected override DropItemTargetSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info = _dropItemTarget.CollectData(info);
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _dropItemTarget.Initialize(save as DropItemTargetSaveData);
        
        base.Initialize(save);
    }
}
