/// <summary>
/// Saves and restores a final product: the product fills and returns the fresh record, and on load
/// gets its record (null if another type) before the base initialization.
/// </summary>
public class FinalProductSaveService : ItemAdditionalSaveService<FinalProductSaveData>
{
    [ServiceLocatorComponent(true)]
    private FinalProduct _finalProduct;
    
    protected override FinalProductSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info = _finalProduct.CollectData(info);
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _finalProduct.Initialize(save as FinalProductSaveData);
        
        base.Initialize(save);
    }
}
