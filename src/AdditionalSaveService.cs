using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lets the other ISaveable&lt;TData&gt; components of an object add to the record its own save
/// service collects, and get that record back on load (null when the save holds another type).
/// </summary>
public class AdditionalSaveService<TData, TBase> where TData : class, TBase
{
    private readonly List<ISaveable<TData>> _saveables;

    public AdditionalSaveService(ServiceLocator serviceLocator, ISaveable<TBase> owner)
    {
        serviceLocator.TryGetAllServiceLocatorComponentsOfType(out _saveables);
        _saveables = _saveables.Where(saveable => !ReferenceEquals(saveable, owner)).ToList();
    }

    public TData CollectData(TData data)
    {
        foreach (ISaveable<TData> saveable in _saveables)
        {
            data = saveable.CollectData(data);
        }

        return data;
    }

    public void Initialize(TBase save)
    {
        foreach (ISaveable<TData> saveable in _saveables)
        {
            saveable.Initialize(save as TData);
        }
    }
}
