/*
 * Shows one warehouse stock row. Initialize shows the icon, name and amount, stores the item and
 * its owning page, and wires two fetch buttons that ask the page to bring the item either to a
 * position or to the player. Both buttons are disabled for items flagged NougatCantBring;
 * otherwise they are enabled only when the page reports the AI upgrades as unlocked. The stock
 * overload also remembers the stock so SetItemDetails can show it on the page, and OnDestroy
 * removes the button listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WarehouseItem : MonoBehaviour
{
    [ServiceLocatorComponent]
    private WarehouseManager _warehouseManager;
    
    public WarehouseStock MyStock;
    [SerializeField]
    private Image _itemIcon;
    [SerializeField]
    private UIImageMipmap _mipmap;
    [SerializeField]
    private TextMeshProUGUI _itemName;
    [SerializeField]
    private TextMeshProUGUI _itemAmount;
    [SerializeField]
    private Button _fetchToPlayerButton;
    [SerializeField]
    private Button _fetchToPositionButton;

    private BookWarehousePage _bookWarehousePage;
    private ItemData _stackItemData;

    public void Initialize(UIMipmap icon, string stackName, int amount, ItemData itemData, BookWarehousePage bookWarehousePage)
    {
        _mipmap.SetMipmap(icon);
        _itemName.text = stackName;
        _itemAmount.text = amount.ToString();
        _stackItemData = itemData;
        _bookWarehousePage = bookWarehousePage;

        // With no position button, the method returns before wiring the player button, and neither
        // button's interactable state changes.
        if (_fetchToPositionButton == null)
            return;

        // Listeners are cleared before adding, so initializing the same row again does not stack
        // handlers: one press gives one fetch request.
        _fetchToPositionButton.onClick.RemoveAllListeners();
        _fetchToPositionButton.onClick.AddListener(FetchToPositionButtonPressed);

        if (_fetchToPlayerButton == null)
            return;

        _fetchToPlayerButton.onClick.RemoveAllListeners();
        _fetchToPlayerButton.onClick.AddListener(FetchToPlayerButtonPressed);
        
        // The flag is checked after wiring, so the handlers stay attached while both buttons are
        // made non-interactable.
        if (itemData.NougatCantBring)
        {
            _fetchToPositionButton.interactable = false;
            _fetchToPlayerButton.interactable = false;
            return;
        }

        // Both buttons follow the same check, so they are always enabled or disabled together.
        _fetchToPositionButton.interactable = _bookWarehousePage.CheckAIUpgradesIsUnlocked();
        _fetchToPlayerButton.interactable = _bookWarehousePage.CheckAIUpgradesIsUnlocked();
    }

    public void Initialize(WarehouseStock warehouseStock, BookWarehousePage bookWarehousePage)
    {
        MyStock = warehouseStock;
        // Forwards the stock's own fields, so the shown amount is the stock's amount at the time
        // of this call.
        Initialize(MyStock.Icon, MyStock.Name, MyStock.Amount, MyStock.ItemData, bookWarehousePage);
    }

    private void OnDestroy()
    {
        if (_fetchToPositionButton != null)
            _fetchToPositionButton.onClick.RemoveAllListeners();
        if (_fetchToPlayerButton != null)
            _fetchToPlayerButton.onClick.RemoveAllListeners();
    }

    public void SetItemDetails()
    {
        // MyStock is set by the stock overload or directly through the public field; the other
        // overload leaves it unchanged.
        _bookWarehousePage.SetItemDetails(MyStock);
    }

    private void FetchToPositionButtonPressed()
    {
        if (_stackItemData == null)
        {
            return;
        }
        // The boolean picks the destination: false fetches to a position, and the player button
        // below passes true.
        _bookWarehousePage.FetchItemFromWarehouse(_stackItemData, false);
    }

    private void FetchToPlayerButtonPressed()
    {
        if (_stackItemData == null)
        {
            return;
        }
        _bookWarehousePage.FetchItemFromWarehouse(_stackItemData, true);
    }
}
