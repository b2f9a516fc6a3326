/// <summary>
/// Base for item save services with a typed record: CreateNewData makes a fresh T, the item service
/// fills shared fields, then the additional service extends it; loading runs them in that order.
/// </summary>
public class ItemAdditionalSaveService<T> : ItemSaveService, IAwake
    where T : ItemSaveData, new()
{
    private AdditionalSaveService<T, ItemSaveData> _additional;

    /// <summary>
    /// Must run before CollectData or Initialize, since both use the service created here.
    /// </summary>
    public void CustomAwake()
    {
        _additional = new AdditionalSaveService<T, ItemSaveData>(MyServiceLocator, this);
    }

    public override ItemSaveData CollectData(ItemSaveData data)
    {
        T info = CreateNewData(data);
        // A base result that is not a T becomes null here.
        info = base.CollectData(info) as T;
        
        return _additional.CollectData(info);
    }
    
    public override void Initialize(ItemSaveData save)
    {
        base.Initialize(save);
        _additional.Initialize(save);
    }

    protected virtual T CreateNewData(ItemSaveData data)
    {
        return new T();
    }
}
