/// <summary>
/// Saves and restores an ingredient container: the container fills and returns the fresh record,
/// and on load receives its record (null if another type) before the base initialization runs.
/// </summary>
public class IngredientContainerSaveService : ItemAdditionalSaveService<IngredientContainerSaveData>
{
    [ServiceLocatorComponent(true)]
    private IngredientContainer _ingredientContainer;
    
    protected override IngredientContainerSaveData CreateNewData(ItemSaveData data)
    {
        var info = base.CreateNewData(data);
        info = _ingredientContainer.CollectData(info);
        return info;
    }
    
    public override void Initialize(ItemSaveData save)
    {
        _ingredientContainer.Initialize(save as IngredientContainerSaveData);
        
        base.Initialize(save);
    }
}
