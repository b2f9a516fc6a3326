/*
 * Sets the shop availability of chosen items while an event runs. EventIn finds the ShopManager
 * through the scene service locator and sets IsAvailable to the configured flag on each listed
 * item. EventOut repeats the lookup and writes the opposite flag, so items return to their earlier
 * state only if they held that opposite value before the event.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Item Availability World Event",
    menuName = "ScriptableObjects/World Events/Item Availability World Event")]
public class ItemAvailabilityWorldEvent : BaseWorldEvent
{
    [Header("Specific Event Settings")]
    [Space(10)]
    [SerializeField]
    private ItemData[] _itemsData;
    [SerializeField]
    private bool _availability;
    
    private ShopManager _shopManager;

    protected override void EventIn()
    {
        // If no ShopManager is registered in the scene, the event does nothing.
        if (SceneServiceLocator.Instance
            .TryGetServiceLocatorComponent<ShopManager>(out _shopManager))
        {
            foreach (var itemData in _itemsData)
            {
                // Items are matched by ItemData reference, and only the first shop entry for each
                // one is changed; data with no shop entry is skipped.
                var foundItem = _shopManager.ItemsToBuy.FirstOrDefault(item => item.ItemData == itemData);
                if(foundItem != null)
                {
                    foundItem.IsAvailable = _availability;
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
                    foundItem.IsAvailable = !_availability;
                }
            }
        }
    }
}
