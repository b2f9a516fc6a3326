using UnityEngine;

/// <summary>
/// Spawns items from their data and finds items by their save GUID.
/// </summary>
public class ItemsManager : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private ItemDataDatabase _itemDataDatabase;

    public ServiceLocator MyServiceLocator { get; set; }

    public ItemDataDatabase ItemDataDatabase => _itemDataDatabase;

    /// <summary>
    /// Creates the item's prefab and joins it to the scene's locator, so its components are set
    /// up. Null when the data has no prefab.
    /// </summary>
    public ServiceLocator SpawnItem(ItemData itemData, Vector3 position, Quaternion rotation, Transform parent)
    {
        if (itemData == null || itemData.Prefab == null)
            return null;

        ServiceLocator item = Instantiate(itemData.Prefab, position, rotation, parent);
        if (SceneServiceLocator.Instance != null)
            SceneServiceLocator.Instance.ConnectObject(item.transform);

        return item;
    }

    /// <summary>
    /// Finds the item whose save component carries this GUID; item stays null when none does.
    /// </summary>
    public bool GetItemByGUID(string guid, out ServiceLocator item)
    {
        item = null;
        if (string.IsNullOrEmpty(guid))
            return false;

        foreach (ItemSaveService saveService in FindObjectsOfType<ItemSaveService>(true))
        {
            if (saveService.GUID != guid)
                continue;

            item = saveService.GetComponentInParent<ServiceLocator>();
            return item != null;
        }

        return false;
    }
}
