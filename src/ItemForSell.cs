/*
 * UI row for one shop item: shows its price and name, and Sold forwards the stored item data to
 * the shopping machine for purchase.
 */
using UnityEngine;

using TMPro;

public class ItemForSell : MonoBehaviour
{
    [SerializeField] private ShoppingMachine _shoppingMachine;
    [SerializeField] private TextMeshProUGUI _price;
    [SerializeField] private TextMeshProUGUI _productName;

    private ItemData _data;

    public void SetPrice(float price, string currency)
    {
        _price.text = price.ToString() + currency;
    }

    public void SetProductName(ItemData item)
    {
        _data = item;
        _productName.text = item.GetItemName();
    }

    /// <summary>
    /// Relies on SetProductName having stored _data first.
    /// </summary>
    public void Sold()
    {
        _shoppingMachine.SellItem(_data);
    }
}
