/*
 * One item line in the shop cart: it shows the icon, name, quantity and line total, and lets the
 * player change the quantity between 1 and a configured maximum. Each change updates its labels
 * and asks the shop manager to recompute the overall price. Reducing the quantity to zero removes
 * the line through the manager.
 */
using TMPro;
using UnityEngine;

public class CartItem : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent] private ShopManager _shopManager;
    [ServiceLocatorComponent] private FundsManager _fundsManager;

    [SerializeField] private UIImageMipmap _itemIcon;
    [SerializeField] private TextMeshProUGUI _itemName;
    [SerializeField] private TextMeshProUGUI _itemPrice;
    [SerializeField] private TextMeshProUGUI _itemAmount;

    [SerializeField] private int _maxAmount;

    private ItemData _itemData;
    private int _price;

    public ServiceLocator MyServiceLocator { get; set; }
    public ItemData ItemData => _itemData;
    public int Amount => _amount;
    /// <summary>
    /// Unit price times quantity; for example, a price of 25 and an amount of 3 give 75.
    /// </summary>
    public int FinalPrice => _price * _amount;

    private int _amount;

    public void Initialize(ItemData itemData, int price)
    {
        _itemData = itemData;
        _price = price;
        // Every Initialize starts the line at quantity 1, even when the same item is reused.
        _amount = 1;

        // With no item the fields are still reset, but the icon, name and labels are left as they
        // were.
        if (_itemData == null)
        {
            return;
        }

        _itemIcon.SetMipmap(_itemData.Icon);
        _itemName.text = _itemData.GetItemName();

        RefreshInfo();
    }

    private void RefreshInfo()
    {
        // The total is shown with the funds manager's currency, and the manager recomputes the
        // cart total right away.
        _itemPrice.text = $"{FinalPrice} {_fundsManager.Currency}";
        _itemAmount.text = _amount.ToString();
        _shopManager.RefreshFinalPriceInfo();
    }

    public void OnRemoveFromCart()
    {
        _shopManager.RemoveFromCart(this);
    }

    public void AddAmount()
    {
        // With _maxAmount at 5, the quantity stops at 5 and further clicks do nothing.
        if (_amount >= _maxAmount)
        {
            return;
        }

        _amount++;
        RefreshInfo();
    }

    public void SubtractAmount()
    {
        if (_amount <= 0)
        {
            return;
        }

        _amount--;
        // Going from 1 to 0 removes the line instead of showing a zero quantity, and the labels
        // are not refreshed.
        if (_amount == 0)
        {
            OnRemoveFromCart();
            return;
        }

        RefreshInfo();
    }
}
