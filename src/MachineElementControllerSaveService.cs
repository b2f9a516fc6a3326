/// <summary>
/// Saves the controller's current Value.Value into the new record and, on load, passes the record
/// (null if another type) to the controller before the base initialization.
/// </summary>
public class MachineElementControllerSaveService : ItemAdditionalSaveService<MachineElementControllerSaveData>
{
    [ServiceLocatorComponent(true)]
    private MachineElementController _controller;
    
    protected override MachineElementControllerSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info.Value = _controller.Value.Value;
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _controller.Initialize(save as MachineElementControllerSaveData);
        
        base.Initialize(save);
    }
}
