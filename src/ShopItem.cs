/*
 * Shows one shop entry. Initialize stores the item and price and shows a blocker when the item is
 * locked or unavailable. It then fills the tooltip, icon, name and price text. OnAddToCart passes
 * the stored item and price to the shop manager's cart.
 */
using TMPro;
using UnityEngine;

public class ShopItem : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent]
    private ShopManager _shopManager;
    [ServiceLocatorComponent]
    private FundsManager _fundsManager;
    [SerializeField]
    private Blocker _reputationThreshold;
    [SerializeField]
    private UIImageMipmap _itemIcon;
    [SerializeField]
    private TextMeshProUGUI _itemName;
    [SerializeField]
    private TextMeshProUGUI _itemPrice;
    [SerializeField]
    private UITooltipTrigger _tooltipTrigger;

    private ItemData _itemData;
    private int _price;

    public ServiceLocator MyServiceLocator { get; set; }

    public void Initialize(ItemData itemData, int price, bool isAvailable, bool isUnlocked)
    {
        _itemData = itemData;
        _price = price;

        // The blocker is hidden first, so an entry initialized again after becoming purchasable
        // does not keep an old blocker.
        _reputationThreshold.gameObject.SetActive(false);
        if (!isAvailable || !isUnlocked)
        {
            Block(isUnlocked, isAvailable);
        }

        // A null item leaves the tooltip, icon, name and price text as they were.
        if (_itemData == null)
        {
            return;
        }

        _tooltipTrigger.SetTooltipContent(new UITooltipContent { UseI2 = true, TitleI2 = _itemData.ShopDescription.mTerm });
        _itemIcon.SetMipmap(_itemData.Icon);
        _itemName.text = _itemData.GetItemName();

        // If the injected funds manager is missing, the scene locator is tried. If that fails too,
        // the price text is not updated.
        if (_fundsManager == null && !SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _fundsManager))
        {
            return;
        }

        // A price of 40 shows as 40, a space, then the currency's string form.
        _itemPrice.text = string.Format("{0} {1}", _price, _fundsManager.Currency);
    }

    private void Block(bool isUnlocked, bool isAvailable)
    {
        _reputationThreshold.gameObject.SetActive(true);

        // Locked takes precedence: an item that is both locked and unavailable gets the first
        // form. The two forms swap which boolean flag is true.
        if (!isUnlocked)
        {
            _reputationThreshold.Initialize(_itemData.ReputationLevel, true, false);
        }
        else if (!isAvailable)
        {
            _reputationThreshold.Initialize(_itemData.ReputationLevel, false, true);
        }
    }

    public void OnAddToCart()
    {
        // Uses the price given to Initialize, not one read again from the item data.
        _shopManager.AddToCart(_itemData, _price);
    }
}
