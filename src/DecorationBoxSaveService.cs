/// <summary>
/// Saves and restores a decoration box: the box fills and returns the new record, and on load it
/// gets the record (null if another type) before the base initialization.
/// </summary>
public class DecorationBoxSaveService : ItemAdditionalSaveService<DecorationBoxSaveData>
{
    [ServiceLocatorComponent(true)]
    private DecorationBox _decorationBox;
    
    protected override DecorationBoxSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info = _decorationBox.CollectData(info);
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _decorationBox.Initialize(save as DecorationBoxSaveData);
        
        base.Initialize(save);
    }
}
