using System;
using UnityEngine;

/// <summary>
/// Saves an item: the item asset it comes from, its GUID and where it stands. The save manager
/// initializes the scene's items before any CustomStart; an item that joins later (spawned, or
/// re-created from the save) initializes itself on its own CustomStart, with no save when it is
/// new.
/// </summary>
public class ItemSaveService : MonoBehaviour, IServiceLocatorComponent, IStartable, ISaveable<ItemSaveData>
{
    /// <summary>
    /// Set by the scene for placed items, so they keep it from run to run; a new item gets one on
    /// first use.
    /// </summary>
    [SerializeField] private string _guid;

    private bool _isInitialized;
    private ItemSaveData _save;

    public ServiceLocator MyServiceLocator { get; set; }

    public string GUID
    {
        get
        {
            if (string.IsNullOrEmpty(_guid))
            {
                _guid = Guid.NewGuid().ToString();
            }

            return _guid;
        }
    }

    public void CustomStart()
    {
        if (!_isInitialized)
        {
            Initialize(_save);
        }
    }

    /// <summary>
    /// Hands a re-created item its record before it starts: it takes the saved GUID now and the
    /// rest on CustomStart.
    /// </summary>
    public void SetSave(ItemSaveData save)
    {
        _guid = save.GUID;
        _save = save;
    }

    public virtual ItemSaveData CollectData(ItemSaveData data)
    {
        if (MyServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer) && itemDataContainer.ItemData != null)
        {
            data.ItemDataGuid = itemDataContainer.ItemData.Guid;
        }

        data.GUID = GUID;
        data.Position = new SaveVector3(transform.position);
        data.Rotation = new SaveQuaternion(transform.rotation);
        return data;
    }

    public virtual void Initialize(ItemSaveData save)
    {
        _isInitialized = true;

        if (save == null)
        {
            return;
        }

        transform.SetPositionAndRotation(save.Position.Vector3, save.Rotation.Quaternion);
    }
}
