using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Class derived from Machine that is used to manage the interaction between the shopping machine and the player.
/// </summary>
public class ShoppingMachine : Machine, IAwake
{
    [ServiceLocatorComponent] private FundsManager _fundsManager;

    [SerializeField] private Transform _itemListPanel;
    [SerializeField] private GameObject _itemForSellPrefab;
    [SerializeField] private Transform _spawnPoint;

    [SerializeField] private List<ShoppingItemList> _items;

    public override void CustomAwake()
    {
        GenerateItemsForSell();
    }

    /// <summary>
    /// The method is used to generate an UI that allows the player to purchase in-store items.
    /// </summary>
    private void GenerateItemsForSell()
    {
        foreach (ShoppingItemList item in _items)
        {
            // The prefab must carry an ItemForSell component or the setup calls below fail.
            ItemForSell itemForSell = Instantiate(_itemForSellPrefab).GetComponent<ItemForSell>();
            itemForSell.SetPrice(item.price, _fundsManager.Currency);
            itemForSell.SetProductName(item.itemData);
            itemForSell.transform.SetParent(_itemListPanel, true);
            // Keeps the panel's x and y but sets z to zero so the entry lies flat on the UI plane.
            itemForSell.transform.position = new Vector3(_itemListPanel.position.x, _itemListPanel.position.y, 0f);
            itemForSell.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The method is used to check if the player is able to purchase an item, if they are, the purchase is handled.
    /// </summary>
    /// <param name="itemData">Data about the clicked item.</param>
    public void SellItem(ItemData itemData)
    {
        foreach (ShoppingItemList item in _items)
        {
            // Items are matched by name, so two list entries with the same name are both bought in
            // one click when funds allow.
            if (item.itemData.GetItemName() == itemData.GetItemName())
            {
                // When the player cannot pay, the loop stops and nothing further is bought.
                if (!_fundsManager.CanBePurchased(item.price))
                    return;

                _fundsManager.SubtractAmount(item.price, false);
                // The purchase appears half a unit above the spawn point so it does not start
                // inside it.
                Instantiate(item.prefab,
                                new Vector3(_spawnPoint.position.x, _spawnPoint.position.y + 0.5f, _spawnPoint.position.z),
                                Quaternion.identity);
                _notificationsSystem.SendSideNotification("Zakupiłeś " + item.itemData.GetItemName(), NotificationType.Information);
            }
        }
    }
}
