using UnityEngine;

/// <summary>
/// Keeps an object's place in a LocalizationSaveInfo; each kind of object says how its place is
/// read and set.
/// </summary>
public abstract class Localizer : MonoBehaviour
{
    public LocalizationSaveInfo CollectData(LocalizationSaveInfo data)
    {
        GetPositionAndRotationOfObject(data);
        return data;
    }

    protected abstract void SetPositionAndRotationOfObject(LocalizationSaveInfo save);

    protected abstract void GetPositionAndRotationOfObject(LocalizationSaveInfo data);
}
