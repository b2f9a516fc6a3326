/// <summary>
/// Saves and restores a maintenance element, handing it the record through InitializeSave on load
/// before the base initialization runs.
/// </summary>
public class MaintenanceElementSaveService : ItemAdditionalSaveService<MaintenanceElementSaveData>
{
    [ServiceLocatorComponent(true)]
    private MaintenanceElement _element;
    
    
    protected override MaintenanceElementSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        // The result is not reassigned, so values must be written into this instance.
        _element.CollectData(info);
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _element.InitializeSave(save as MaintenanceElementSaveData);
        
        base.Initialize(save);
    }
}
