/*
 * Changes the prices of chosen shop items while an event runs. EventIn finds the ShopManager
 * through the scene service locator. For each listed item found in ItemsToBuy, it computes a new
 * Price from BasePrice using the configured operation and value. EventOut sets Price back to
 * BasePrice. Both work from BasePrice, so calling EventIn twice does not stack the change.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Item Price Change World Event",
    menuName = "ScriptableObjects/World Events/Item Price Change World Event")]
public class ItemPriceChangeWorldEvent : BaseWorldEvent
{
    [Header("Specific Event Settings")]
    [Space(10)]
    [SerializeField]
    private ItemData[] _itemsData;
    [SerializeField]
    private PriceOperation _priceOperation;
    [SerializeField]
    private int _priceOperationValue;

    private enum PriceOperation {
        Add,
        Subtract,
        Multiplication,
        Division,
    }

    private ShopManager _shopManager;

    protected override void EventIn()
    {
        if (SceneServiceLocator.Instance
            .TryGetServiceLocatorComponent<ShopManager>(out _shopManager))
        {
            foreach (var itemData in _itemsData)
            {
                var foundItem = _shopManager.ItemsToBuy.FirstOrDefault(item => item.ItemData == itemData);
                if(foundItem != null)
                {
                    // Example with BasePrice 100 and a value of 20: Add gives 120, Subtract 80,
                    // Multiplication 2000 and Division 5.
                    switch (_priceOperation) {
                        case PriceOperation.Add:
                            foundItem.Price = foundItem.BasePrice + _priceOperationValue;
                            break;
                        case PriceOperation.Subtract:
                            foundItem.Price = foundItem.BasePrice - _priceOperationValue;
                            break;
                        case PriceOperation.Multiplication:
                            foundItem.Price = foundItem.BasePrice * _priceOperationValue;
                            break;
                        case PriceOperation.Division:
                            foundItem.Price = foundItem.BasePrice / _priceOperationValue;
                            break;
                    }
                }
            }
        }
    }

    protected override void EventOut()
    {
        if (SceneServiceLocator.Instance
            .TryGetServiceLocatorComponent<ShopManager>(out _shopManager))
        {
            foreach (var itemData in _itemsData)
            {
                var foundItem = _shopManager.ItemsToBuy.FirstOrDefault(item => item.ItemData == itemData);
                if(foundItem != null)
                {
                    // The price is restored from BasePrice instead of reversing the operation, so
                    // the result is the same whichever operation was applied.
                    foundItem.Price = foundItem.BasePrice;
                }
            }
        }
    }
}
