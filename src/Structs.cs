using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class represents the internal representation out of ItemData that is used in the shop.
/// </summary>
[System.Serializable]
public class ItemToBuy
{
    public ItemData ItemData;
    /// <summary>
    /// Price is set from BasePrice when the shop loads and is hidden from the inspector. The cart
    /// keeps the price passed at add time.
    /// </summary>
    [HideInInspector] public int Price;
    public int BasePrice => ItemData.BasePrice;
    public bool IsAvailable = true;
}

[System.Serializable]
public class ShopOrder
{
    public List<OrderItem> OrderItems = new();

    public void SetOrder(List<OrderItem> orderItems)
    {
        // to prevent reference bugs with delegates, we "create" new list and copy all pieces into new one
        OrderItems = new List<OrderItem>(orderItems);
    }
}

[System.Serializable]
public class OrderItem
{
    /// <summary>
    /// Only the item's Guid and amount are stored, so a saved order holds no ItemData reference.
    /// </summary>
    public string ItemDataGuid;
    public int Amount;

    public void Initialize(ItemData itemData, int amount)
    {
        Amount = amount;
        ItemDataGuid = itemData.Guid;
    }
}
