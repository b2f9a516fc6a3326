using I2.Loc;
using UnityEngine;

/// <summary>
/// Asset describing one kind of item: its ids, name, icon, prefab and shop entry.
/// </summary>
[CreateAssetMenu(fileName = "Item Data", menuName = "ScriptableObjects/Items/Item Data")]
public class ItemData : ScriptableObject
{
    /// <summary>
    /// Readable id; "All" marks an entry that stands for every item.
    /// </summary>
    public string Id;
    [field: SerializeField] public string Guid { get; set; }
    public LocalizedString Name;
    public LocalizedString ShopDescription;
    public UIMipmap Icon;
    public ServiceLocator Prefab;
    public ItemType Type;
    public ItemShopType ShopType;
    public int BasePrice;
    public int ReputationLevel;
    public bool AbleToBuy;
    public bool VisibleOnWarehouseList = true;
    /// <summary>
    /// The robot cannot fetch these items from the warehouse.
    /// </summary>
    public bool NougatCantBring;

    public string GetItemName()
    {
        return Name;
    }
}
